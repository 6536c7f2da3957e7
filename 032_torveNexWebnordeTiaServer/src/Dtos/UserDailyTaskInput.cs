namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 用户每日任务列表描述
    /// </summary>
    public class UserDailyTaskInput
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 任务类型
        /// </summary>
        public int Type { get; set; }
    }
}
