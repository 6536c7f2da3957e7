namespace torveNex.Web.nordeTiaServer.Dtos.IntelligentControl
{
    /// <summary>
    /// 编辑智能控制台入参
    /// </summary>
    public class EditIntelligentControlInput
    {
        /// <summary>
        /// 用户智能ID
        /// </summary>
        public string UserIntelligentId { get; set; }
        /// <summary>
        /// 设备名
        /// </summary>
        public string DeviceName { get; set; }
    }
}
