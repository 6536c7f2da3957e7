namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 用户每日任务列表
    /// </summary>
    public class UserDailyTaskDto
    {
        /// <summary>
        /// 每日任务Id
        /// </summary>
        public string DailyTaskId { get; set; }

        /// <summary>
        /// 任务类型值
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 任务类型描述
        /// </summary>
        public string TypeText { get; set; }

        /// <summary>
        /// 任务标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 任务描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 任务完成情况
        /// </summary>
        public bool CompletionStatus { get; set; }
    }
}
