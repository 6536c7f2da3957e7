/*
 * Registers one shared profile for two BATTLE-AX B550 boards, labeling the NCT5567D-B CPU and
 * system fan channels CPU_FAN and CHA_FAN.
 */
using evreNia.Contracts.MBFan;

namespace torveNex.Hardware.ComputerInfo.MBFanProfiles
{
    /// <summary>
    /// Fan profile provider for NCT5567D-B chip.
    /// </summary>
    public class Nct5567dBProfileProvider : MbFanProfileProviderBase
    {
        protected override string ChipName => SuperIO_NCT5567D_B.Name;

        public Nct5567dBProfileProvider()
        {
            // Fills the table during construction, so GetProfile works as soon as the provider
            // exists.
            InitProfiles();
        }

        private void InitProfiles()
        {
            // BATTLE-AX B550
            AddProfile(["BATTLE-AX B550M-T PRO V14", "BATTLE-AX B550M-D PRO V14"], FanMap(
                (SuperIO_NCT5567D_B.CPUFan, "CPU_FAN"), (SuperIO_NCT5567D_B.SYSFan, "CHA_FAN")));
        }
    }
}
