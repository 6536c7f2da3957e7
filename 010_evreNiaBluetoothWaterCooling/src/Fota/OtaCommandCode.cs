namespace evreNia.Bluetooth.WaterCooling.Fota
{
    /// <summary>
    /// OTA sub-commands and frame constants.
    /// </summary>
    public static class OtaCommandCode
    {
        public const byte CmdTypeRequest = 0x01;
        public const byte CmdTypeResponse = 0x02;
        public const byte CmdTypeNotify = 0x03;

        // OTA sub-commands
        public const byte OtaGetInfo = 0xA0;
        public const byte OtaStart = 0xA1;
        public const byte OtaSendData = 0xA2;
        public const byte OtaState = 0xA3;

        // Undefined sentinels
        public const uint UndefinedFirmwareVersion = 0xFFFFFFFF;
        /// <summary>
        /// When read as int, this value is -1, the "whole file" block size used by FotaManager.
        /// </summary>
        public const uint UndefinedBlockSize = 0xFFFFFFFF;
        public const int DefaultBlockSize = 4096;
        /// <summary>
        /// This limits consecutive retries of retryable errors.
        /// </summary>
        public const int MaxRetryCount = 10;
        public const int NotifyTimeoutMs = 10_000;

        // Byte offsets inside OtaStart payload: [StartAddress:4][BlockSize:4][FirstDataBlock:N]
        public const int OtaStartHeaderSize = 8; // StartAddress (4) + BlockSize (4)
        public const int FirmwareChecksumOffset = 56; // main MCU firmware checksum (0x38)
    }
}
