namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 抽奖说明返回
    /// </summary>
    public class LotteryExplainOut
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 描述/内容
        /// </summary>
        public string Description { get; set; }
    }
}
