namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 用户每日新增抽奖
    /// </summary>
    public class UserDailyTaskLotteryInput
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 抽奖数量
        /// </summary>
        public int LotteryNum { get; set; }

        /// <summary>
        /// 来源(0说明 1新增抽奖)
        /// </summary>
        public int Source { get; set; }
    }
}
