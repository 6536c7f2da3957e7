namespace evreNia.Contracts.PowerSupply
{
    /// <summary>
    /// 电源设备的完整属性实体（对应 Command 0x03 帧）
    /// </summary>
    public class PowerSupplyDeviceInfo
    {
        /// <summary>
        /// 设备型号 (例如 "P80H50KC")
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// MCU 固件版本 (例如 "V02")
        /// </summary>
        public string McuVersion { get; set; }

        /// <summary>
        /// 设备序列号
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// 交流输入最大电流 (原始类型 uint8_t)
        /// </summary>
        public byte AcInMaxCurrent { get; set; }

        /// <summary>
        /// 直流输出最大电流 (原始类型 uint8_t)
        /// </summary>
        public byte DcOutMaxCurrent { get; set; }

        /// <summary>
        /// 交流输入最低电压 (原始类型 uint8_t)
        /// </summary>
        public byte AcInMinVoltage { get; set; }

        /// <summary>
        /// 交流输入最高电压 (原始类型 uint8_t)
        /// </summary>
        public byte AcInMaxVoltage { get; set; }

        /// <summary>
        /// 产品额定功率
        /// </summary>
        public ushort RatedPower { get; set; }

        /// <summary>
        /// 保修年限
        /// </summary>
        public byte WarrantyYears { get; set; }

        /// <summary>
        /// 设备系统认证等级枚举
        /// </summary>
        public EnumPowerSupplyCertificate CertificateLevel { get; set; }

        /// <summary>
        /// 设备返回的原始十六进制字符串
        /// </summary>
        public string RawHex { get; set; }

        /// <summary>
        /// 品牌标识 (ASCII)
        /// </summary>
        public string BrandIdentifier { get; set; }

        /// <summary>
        /// 根据级别字符转认证等级枚举
        /// </summary>
        public static EnumPowerSupplyCertificate ParseCertificateLevel(char level)
        {
            // Level letters map to the certificate enum; a zero byte means the device reports no
            // certificate, and any other value gives Unknown.
            switch (level)
            {
                case 'T': return EnumPowerSupplyCertificate.Titanium;
                case 'P': return EnumPowerSupplyCertificate.Platinum;
                case 'G': return EnumPowerSupplyCertificate.Gold;
                case 'S': return EnumPowerSupplyCertificate.Silver;
                case 'B': return EnumPowerSupplyCertificate.Bronze;
                case '\0': return EnumPowerSupplyCertificate.None;
                default: return EnumPowerSupplyCertificate.Unknown;
            }
        }
    }
}
