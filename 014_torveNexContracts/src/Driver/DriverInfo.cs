/*
 * Plain field holder describing one device driver: hardware ID, class GUID, version, provider,
 * device name and class.
 */
namespace torveNex.Contracts.Driver
{
    public class DriverInfo
    {
        public string HardWareID;
        public string ClassGuid;
        public string DriverVersion;
        public string DriverProviderName;
        public string DeviceName;
        public string DeviceClass;
    }
}
