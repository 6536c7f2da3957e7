namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 用户每日新增抽奖次数返回参数模型
    /// </summary>
    public class UserDailyTaskLotteryOut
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
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
    }
}
