using torveNex.Hardware.ComputerInfo.MBFanProfiles.Models;

namespace torveNex.Hardware.ComputerInfo.MBFanProfiles
{
    public interface IMbFanProfileProvider
    {
        MbFanProfile GetProfile(string mbName);
    }
}
