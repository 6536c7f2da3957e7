namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// APP端广告统计参数
    /// </summary>
    public class AdvertisingStatisticsDto
    {
        /// <summary>
        /// 广告Id
        /// </summary>
        public string AdvertisingId { get; set; }
        /// <summary>
        /// 用户Id
        /// </summary>       
        public string UserId { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

    }
}
