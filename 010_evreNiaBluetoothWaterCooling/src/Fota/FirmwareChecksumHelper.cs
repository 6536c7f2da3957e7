namespace evreNia.Bluetooth.WaterCooling.Fota
{
    /// <summary>
    /// 固件校验和工具类，从固件镜像中读取偏移 0x38 处的 CRC32（大端序）
    /// </summary>
    public static class FirmwareChecksumHelper
    {
        /// <summary>
        /// 尝试从固件字节流偏移 0x38 处读取 CRC32（大端序 uint32）
        /// </summary>
        /// <param name="firmware">完整固件字节数组</param>
        /// <param name="checksum">读取到的 CRC32 值；读取失败时为 0</param>
        /// <returns>读取成功返回 true；数据不足返回 false</returns>
        public static bool TryReadChecksum(byte[] firmware, out uint checksum)
        {
            checksum = 0;
            const int checksumOffset = OtaCommandCode.FirmwareChecksumOffset;
            // The checksum is 4 bytes at 0x38, so the image needs at least 0x3C (60) bytes.
            if (firmware == null || firmware.Length < checksumOffset + 4)
            {
                return false;
            }

            // Big-endian: bytes 12 34 56 78 give 0x12345678.
            checksum = ((uint)firmware[checksumOffset] << 24) |
                       ((uint)firmware[checksumOffset + 1] << 16) |
                       ((uint)firmware[checksumOffset + 2] << 8) |
                       firmware[checksumOffset + 3];
            return true;
        }

        /// <summary>
        /// 判断设备返回的 CRC32 是否与固件镜像一致
        /// </summary>
        /// <param name="deviceCrc">OTA_GET_INFO 返回的设备 CRC32</param>
        /// <param name="firmware">本地固件镜像</param>
        public static bool IsSameChecksum(uint deviceCrc, byte[] firmware)
        {
            if (!TryReadChecksum(firmware, out uint firmwareChecksum))
            {
                // An image too short to hold a checksum never counts as matching, even when
                // deviceCrc is 0.
                return false;
            }

            return deviceCrc == firmwareChecksum;
        }
    }
}
