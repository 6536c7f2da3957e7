/*
 * Holds game-log preferences: upload opt-in off, first-show plan flag and load-time flag on, and
 * an optional phone number.
 */
namespace torveNex.ConfigManager.Configs
{
    public class GameLogConfig : IConfig
    {
        /// <summary>
        /// 是否上传个人游戏数据
        /// </summary>
        public bool IsUploadGameData { get; set; } = false;
        /// <summary>
        /// 是否第一次启动游玩计划
        /// </summary>
        public bool IsFirstShowIridescencePlan { get; set; } = true;
        /// <summary>
        /// 是否加载时间
        /// </summary>
        public bool IsLoadGameTime { get; set; } = true;

        public string Phone { get; set; }
    }
}
