namespace torveNex.Web.nordeTiaServer.Other
{
    /// <summary>
    /// 电源卡绑定入参
    /// </summary>
    public class PowerCardBindInput
    {
        /// <summary>
        /// 用户id
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 电源卡名称
        /// </summary>
        public string PowerCardName { get; set; }
        /// <summary>
        /// 设备MAC
        /// </summary>
        public string DeviceMac { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
    }
}
