namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 用户绑定mac地址模型
    /// </summary>
    public class UpdateUserMacInput
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Mac地址
        /// </summary>
        public string MacAddress { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName { get; set; }
    }
}
