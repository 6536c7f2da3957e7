/*
 * Holds one backlight switch used by the sound card, off by default.
 */
namespace torveNex.ConfigManager.Configs
{
    public class OtherConfig : IConfig
    {
        /// <summary>
        /// 是否开启背光
        /// </summary>
        /// <remarks>
        /// 声卡使用，B460天选主板关闭，指示灯将会变灰
        /// </remarks>
        public bool IsBLG { get; set; }
    }
}
