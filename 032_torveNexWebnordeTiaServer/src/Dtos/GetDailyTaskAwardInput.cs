namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 获取每日任务奖励
    /// </summary>
    public class GetDailyTaskAwardInput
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
