namespace torveNex.Web.nordeTiaServer.User
{
    /// <summary>
    /// 任务状态
    /// </summary>
    public enum TaskStatu
    {
        /// <summary>
        /// 未领取
        /// </summary>
        Unclaimed = 0,
        /// <summary>
        /// 已完成
        /// </summary>
        Completed=1,
        /// <summary>
        /// 已领取
        /// </summary>
        IsUnlock=2,
    }
}
