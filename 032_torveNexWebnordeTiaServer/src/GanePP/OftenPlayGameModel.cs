namespace torveNex.Web.nordeTiaServer.GanePP
{
    /// <summary>
    /// 常玩游戏实体类
    /// </summary>
    public class OftenPlayGameModel
    {
        /// <summary>
        /// 游戏进程
        /// </summary>
        public string GameProcess { get; set; }
        /// <summary>
        /// 运行次数
        /// </summary>
        public int PlayCount { get; set; }
    }
}
