namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// GpuHashRate上传参数
    /// </summary>
    public class GpuHashRateDto
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// GPU名称
        /// </summary>
        public string GpuName { get; set; }

        /// <summary>
        /// 算力
        /// </summary>
        public float HashRate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public float Remarks { get; set; }
    }
}
