using System.ComponentModel.DataAnnotations;

namespace torveNex.Web.nordeTiaServer
{
    /// <summary>
    /// 磁盘配置
    /// </summary>
    public class DiskDto
    {
        /// <summary>
        /// 硬件编号
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 硬件名
        /// </summary>
        [MaxLength(64)]
        public string Name { get; set; }
        /// <summary>
        /// 硬件容量（G）
        /// </summary>
        public uint Capacity { get; set; }
        /// <summary>
        /// 磁盘序列号
        /// </summary>
        [MaxLength(128)]
        public string SerialNumber { get; set; }
        /// <summary>
        /// 厂商
        /// </summary>
        [MaxLength(64)]
        public string Manufacturer { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        [MaxLength(64)]
        public string Model { get; set; }
        /// <summary>
        /// 接口
        /// </summary>
        [MaxLength(64)]
        public string InterfaceType { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [MaxLength(128)]
        public string Description { get; set; }
    }
}
