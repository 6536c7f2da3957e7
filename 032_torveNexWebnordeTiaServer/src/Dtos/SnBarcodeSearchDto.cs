namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// SN码查询参数
    /// </summary>
    public class SnBarcodeSearchDto
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Sn码
        /// </summary>
        public string Sn { get; set; }

        /// <summary>
        /// 验证码
        /// </summary>
        public string CheckNumber { get; set; }
    }
}
