using System.ComponentModel.DataAnnotations;

namespace torveNex.Web.nordeTiaServer
{
    /// <summary>
    /// 主板
    /// </summary>
    public class MainBoardDto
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
        /// 序列号
        /// </summary>
        [MaxLength(64)]
        public string SerialNumber { get; set; }
        /// <summary>
        /// 制造商
        /// </summary>
        [MaxLength(64)]
        public string Manufacturer { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [MaxLength(128)]
        public string Description { get; set; }
        /// <summary>
        /// 版本
        /// </summary>
        [MaxLength(64)]
        public string Version { get; set; }
        /// <summary>
        /// UUID
        /// </summary>
        [MaxLength(128)]
        public string UUID { get; set; }
    }
}
