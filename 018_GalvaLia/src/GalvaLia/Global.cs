namespace GalvaLia
{
    /// <summary>
    /// State shared across the SDK: the keyboard module and the feature flags read at start.
    /// </summary>
    public static class Global
    {
        public static KBModule KB;
        public static byte[] DataWmi13 = new byte[256];
        public static bool IsSupportFnLockHotkey;
        public static bool IsSupportPowerSavingMode;
        public static bool LightBar_new2025;
        public static byte LightBar_status;
        public static bool Logo_ACover_zone;
    }

    /// <summary>
    /// The airplane-mode key and the event logs Features.CheckEventLog creates.
    /// </summary>
    public static class Globle
    {
        public const string AirplaneModeKeyPath = @"HKEY_CURRENT_USER\Software\AirplaneModeHID";
        public const string G15xxSDKEventAppName = "Galvalia_debug";
        public const string G15xxSDKEventAppSourceName = "Galvalia";
        public const string G15xxSDKEventServiceAppName = "WmiRetry_debug";
        public const string G15xxSDKEventServiceName = "WmiRetry";
    }

    /// <summary>
    /// The EC driver library EcAccess loads, and its exports.
    /// </summary>
    public static class DriverName
    {
        public const string GarneliaDll = "GarneliaDCHU.dll";
    }

    public static class DriverApiName
    {
        public const string WMIREcall = "WMIREcall";
        public const string WMIVirtualFlashGetByte = "WMIVirtualFlashGetByte";
        public const string WMIVirtualFlashGetByte2 = "WMIVirtualFlashGetByte2";
        public const string WMIVirtualFlashGetByte3 = "WMIVirtualFlashGetByte3";
        public const string WMIVirtualFlashSetByte = "WMIVirtualFlashSetByte";
        public const string WMIVirtualFlashSetByte3 = "WMIVirtualFlashSetByte3";
    }
}
