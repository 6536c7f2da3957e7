/*
 * Holds the operating system name, version and display version strings, with no logic.
 */
namespace torveNex.Contracts.Hardware.StaticData
{
    /// <summary>
    /// 系统信息
    /// </summary>
    public class SystemInfo
    {
        public string SystemName { get; set; }

        public string SystemVersions { get; set; }

        public string DisplayVersion { get; set; }

    }
}
