using System.ComponentModel.DataAnnotations;

namespace torveNex.Web.nordeTiaServer
{
    /// <summary>
    /// 内存
    /// </summary>
    public class DramDto
    {
        /// <summary>
        /// 硬件编号
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 厂商
        /// </summary>
        [MaxLength(64)]
        public string Name { get; set; }
        /// <summary>
        /// 硬件容量（G）
        /// </summary>
        public uint Capacity { get; set; }
        /// <summary>
        /// 内存类型
        /// </summary>
        [MaxLength(64)]
        public string MemoryType { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        [MaxLength(64)]
        public string SerialNumber { get; set; }
        /// <summary>
        /// 生产商
        /// </summary>
        [MaxLength(64)]
        public string Manufacturer { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [MaxLength(128)]
        public string Description { get; set; }
        /// <summary>
        /// 频率
        /// </summary>
        public int Speed { get; set; }
    }
}
