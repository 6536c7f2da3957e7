/*
 * Pairs a driver name with its version string and has no behaviour.
 */
namespace torveNex.Contracts.Driver
{
    public class DriverSoftwareInfo
    {
        public string DriverName;
        public string DriverVersion;
    }
}
