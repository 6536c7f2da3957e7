/*
 * Registers fan header labels for two NCT6793D boards. The constructor fills the profiles at once,
 * so an instance is ready as soon as it is created.
 */
using evreNia.Contracts.MBFan;

namespace torveNex.Hardware.ComputerInfo.MBFanProfiles;

public class Nct6793dProfileProvider : MbFanProfileProviderBase
{
    protected override string ChipName => SuperIO_NCT6793D.Name;

    public Nct6793dProfileProvider()
    {
        InitProfiles();
    }

    private void InitProfiles()
    {
        AddProfile([
                "BATTLE-AX B550M-GAMING WIFI6E V14"
            ],
            FanMap(
                (SuperIO_NCT6793D.CPUFan, "CPU_FAN"),
                (SuperIO_NCT6793D.SYSFan, "CHA_FAN1"),
                (SuperIO_NCT6793D.AUXFan0, "AIO_PUMP"),
                (SuperIO_NCT6793D.AUXFan1, "CHA_FAN2")
            ));
        
        // Same channel-to-label pairs as the profile above, plus AUXFan2 as CHA_FAN3, giving five
        // headers instead of four.
        AddProfile([
                "CVN B550M GAMING FROZEN V15"
            ],
            FanMap(
                (SuperIO_NCT6793D.CPUFan, "CPU_FAN"),
                (SuperIO_NCT6793D.SYSFan, "CHA_FAN1"),
                (SuperIO_NCT6793D.AUXFan0, "AIO_PUMP"),
                (SuperIO_NCT6793D.AUXFan1, "CHA_FAN2"),
                (SuperIO_NCT6793D.AUXFan2, "CHA_FAN3")
            ));
    }
}
