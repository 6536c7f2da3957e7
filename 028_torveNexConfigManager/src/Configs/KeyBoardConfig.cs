/*
 * Holds the keyboard's single saved mode switch, off by default.
 */
namespace torveNex.ConfigManager.Configs
{
    public class KeyBoardConfig : IConfig
    {
        /// <summary>
        /// 是否开启VIAMode(VialMode下，软件不发送LED数据给键盘，仅发送灯效协议)
        /// </summary>
        public bool IsVIAMode { get; set; }
    }
}
