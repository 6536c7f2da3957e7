using evreNia.Contracts.MBFan;

namespace torveNex.Hardware.ComputerInfo.MBFanProfiles
{
    /// <summary>
    /// Fan profile provider for IT8613E chip. The tree holds no board table for this chip, so it
    /// registers no profile.
    /// </summary>
    public class It8613eProfileProvider : MbFanProfileProviderBase
    {
        protected override string ChipName => SuperIO_IT8613E.Name;
    }
}
