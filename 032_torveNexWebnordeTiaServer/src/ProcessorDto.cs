using System.ComponentModel.DataAnnotations;

namespace torveNex.Web.nordeTiaServer
{
    /// <summary>
    /// 处理器
    /// </summary>
    public class ProcessorDto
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
        /// 核数
        /// </summary>
        public int NumberOfCores { get; set; }
        /// <summary>
        /// 线程数
        /// </summary>
        public int NumberOfLogicalProcessors { get; set; }
        /// <summary>
        /// 处理器ID
        /// </summary>
        [MaxLength(64)]
        public string ProcessorId { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        [MaxLength(64)]
        public string SerialNumber { get; set; }
    }
}
