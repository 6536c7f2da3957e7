using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace torveNex.Web.nordeTiaServer
{
    /// <summary>
    /// 网卡
    /// </summary>
    public class NetworkCardDto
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
        /// Mac地址
        /// </summary>
        [MaxLength(64)]
        public string MacAdress { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        [MaxLength(64)]
        public string Type { get; set; }
    }
}
