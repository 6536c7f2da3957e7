/*
 * Names three page choices, SystemInfo, Driver and MBFan, with default values 0–2.
 */
namespace dravoLia.Lite.Common
{
    public enum SystemInfoPagEnum
    {
        SystemInfo,
        Driver,
        MBFan,
    }
}
