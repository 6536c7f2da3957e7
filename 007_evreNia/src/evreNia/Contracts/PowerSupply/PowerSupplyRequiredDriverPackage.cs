/*
 * Keeps static metadata for each driver package: where its INF lives relative to the application
 * directory, and the keyword pnputil output must contain once it is installed.
 * PowerSupplyDriverInstaller reads this metadata through GetPackage.
 */
using System.Collections.Generic;

namespace evreNia.Contracts.PowerSupply
{
    /// <summary>
    /// 电源配套驱动安装包的静态元数据。
    /// 用来判断当前电源是否需要安装 CH340 USB-UART 驱动，
    /// 以及如何通过 pnputil 检测/静默安装。
    /// </summary>
    public sealed class PowerSupplyRequiredDriverPackage
    {
        /// <summary>对应的配套驱动类型（电源当前仅有 CH340 一种需求）。</summary>
        public EnumPowerSupplyRequiredDriver DriverType { get; set; }
        /// <summary>相对于运行目录的 INF 路径。</summary>
        public string RelativeInfPath { get; set; }
        /// <summary>通过 pnputil /enum-drivers 检测已安装时查找的关键字。</summary>
        public string PnputilDetectKeyword { get; set; }

        /// <summary>
        /// Only one driver type has an entry; any other value, including None, makes GetPackage
        /// return null.
        /// </summary>
        private static readonly Dictionary<EnumPowerSupplyRequiredDriver, PowerSupplyRequiredDriverPackage> Packages =
            new Dictionary<EnumPowerSupplyRequiredDriver, PowerSupplyRequiredDriverPackage>
            {
                {
                    EnumPowerSupplyRequiredDriver.CH340,
                    new PowerSupplyRequiredDriverPackage
                    {
                        DriverType = EnumPowerSupplyRequiredDriver.CH340,
                        RelativeInfPath = @"Driver\PowerSupply\CH340\CH341SER.INF",
                        PnputilDetectKeyword = "CH341SER.INF"
                    }
                },
            };

        /// <summary>
        /// 按配套驱动类型取包描述。返回 null 表示该类型没有预置驱动包。
        /// </summary>
        public static PowerSupplyRequiredDriverPackage GetPackage(EnumPowerSupplyRequiredDriver driverType)
        {
            // Returns the shared instance, not a copy, so setting its properties changes what
            // every later caller of GetPackage sees.
            if (Packages.TryGetValue(driverType, out var pkg))
            {
                return pkg;
            }
            return null;
        }
    }
}
