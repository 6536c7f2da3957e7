using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace torveNex.Web.nordeTiaServer
{
    /// <summary>
    ///显卡
    /// </summary>
    public class GraphicsCardDto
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
        public uint MemoryCapacity { get; set; }
        /// <summary>
        /// 内存类型
        /// </summary>
        [MaxLength(64)]
        public string MemoryType { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        [MaxLength(64)]
        public string Manufacturer { get; set; }

        public int SubSystemId { get; set; }
        public int VenderId { get; set; }
        public string VenderName { get; set; }
    }
}
