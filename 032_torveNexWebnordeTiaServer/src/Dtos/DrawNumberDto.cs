namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 绘画次数返回数据模型
    /// </summary>
    public class DrawNumberDto
    {
        /// <summary>
        /// 默认绘图次数
        /// </summary>
        public int DrawNumber { get; set; }

        /// <summary>
        /// 用户默认绘图次数
        /// </summary>
        public int UserDrawNumber { get; set; }

        /// <summary>
        /// 用户vip绘图剩余次数
        /// </summary>
        public int UserVipAiPlotNum { get; set; }
    }
}
