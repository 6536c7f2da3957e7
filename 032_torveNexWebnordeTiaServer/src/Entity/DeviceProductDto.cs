/*
 * Describes one device product by name, specification, model, vendor and generation, with remarks
 * and a sort rank. Instances appear nested in DeviceFamilyDto.DeviceProducts. It is a plain data
 * holder with no behaviour.
 */
namespace torveNex.Web.nordeTiaServer.Entity
{
    public class DeviceProductDto
    {
        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        /// 产品规格
        /// </summary>
        public string ProductStandard { get; set; }
        /// <summary>
        /// 产品型号
        /// </summary>
        public string ProductModel { get; set; }
        /// <summary>
        /// 厂商
        /// </summary>
        public string Vendor { get; set; }
        /// <summary>
        /// 代数
        /// </summary>
        public int GenerationNo { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }

    }
}
