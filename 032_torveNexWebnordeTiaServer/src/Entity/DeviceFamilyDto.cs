/*
 * Groups device products under one family, with the family's name, vendor, generation, remarks and
 * sort rank, and its products nested in DeviceProducts.
 */
using System.Collections.Generic;

namespace torveNex.Web.nordeTiaServer.Entity
{
    public class DeviceFamilyDto
    {

        /// <summary>
        /// 家族名称
        /// </summary>
        public string FamilyName { get; set; }
        /// <summary>
        /// 型号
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
        /// <summary>
        /// The list has no initializer and is null until assigned, so check it before iterating.
        /// </summary>
        public List<DeviceProductDto> DeviceProducts { get; set; }

    }
}
