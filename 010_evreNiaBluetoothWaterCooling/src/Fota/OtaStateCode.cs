namespace evreNia.Bluetooth.WaterCooling.Fota
{
    /// <summary>
    /// Device OTA state codes, received via the OtaState notification.
    /// These indicate per-block send results, progress, and completion.
    /// </summary>
    public static class OtaStateCode
    {
        public const byte Ok = 0x00;
        public const byte SameFirmware = 0x01;
        public const byte KeyMismatch = 0x02;

        // Error codes
        public const byte CrcError = 0x0B;
        /// <summary>
        /// These two codes are the only ones IsRetryable accepts. Every other unknown code ends the
        /// update with OnOtaError.
        /// </summary>
        public const byte SeqError = 0x40;
        public const byte DataLenError = 0x41;
        public const byte TwsDisconnected = 0x80;

        // Control codes
        public const byte Pause = 0xFD;
        public const byte Continue = 0xFE;
        public const byte Finish = 0xFF;

        /// <summary>Returns true if this state code represents a retryable error (sequence or data-length mismatch).</summary>
        public static bool IsRetryable(byte stateCode) =>
            stateCode == SeqError || stateCode == DataLenError;

        /// <summary>Returns true if this state code represents any error that should abort the update.</summary>
        public static bool IsError(byte stateCode) =>
            stateCode != Ok && stateCode != Pause && stateCode != Continue && stateCode != Finish;
    }
}
