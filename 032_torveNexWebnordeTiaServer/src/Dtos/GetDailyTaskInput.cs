namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 领取每日任务
    /// </summary>
    public class GetDailyTaskInput
    {

        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 任务Id
        /// </summary>
        public string DailyTaskId { get; set; }

    }
}
