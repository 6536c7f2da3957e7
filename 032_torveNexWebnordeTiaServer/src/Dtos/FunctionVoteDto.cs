namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// app功能投票
    /// </summary>
    public class FunctionVoteDto
    {

        /// <summary>
        /// 功能投票列表ID
        /// </summary>
        public string FunctionVoteId { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 图标URL--标准大小
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// 小程序图标
        /// </summary>
        public string XcxIcon { get; set; }

        /// <summary>
        /// 默认最大投票数（总票数）
        /// </summary>
        public int MaxValue { get; set; }

        /// <summary>
        /// 默认投票数（已有票数）
        /// </summary>
        public int VoteNumber { get; set; }

        /// <summary>
        /// 用户是否投票
        /// </summary>
        public bool IsVote { get; set; }

        /// <summary>
        ///  排序
        /// </summary>
        public int Sort { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 今日是否已投票
        /// </summary>
        public bool IsToDayVote { get; set; }
    }
}
