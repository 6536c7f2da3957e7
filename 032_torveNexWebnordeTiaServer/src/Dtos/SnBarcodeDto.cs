namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 产品条码
    /// </summary>
    public class SnBarcodeDto
    {
        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 产品型号/产品编码
        /// </summary>
        public string ProductCode { get; set; }

        /// <summary>
        /// 产品保养时间/天
        /// </summary>
        public bool IsKeep { get; set; }

        /// <summary>
        /// 产品到期时间
        /// </summary>
        public string ProductDate { get; set; }

    }
}
