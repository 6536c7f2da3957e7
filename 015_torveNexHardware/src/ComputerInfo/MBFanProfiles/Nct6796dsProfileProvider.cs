/*
 * Registers fan header labels for NCT6796DS boards, grouped under one region. The constructor
 * fills them through the base class's AddProfile as soon as an instance exists.
 */
using evreNia.Contracts.MBFan;

namespace torveNex.Hardware.ComputerInfo.MBFanProfiles;

public class Nct6796dsProfileProvider : MbFanProfileProviderBase
{
    protected override string ChipName => SuperIO_NCT6796DS.Name;

    public Nct6796dsProfileProvider()
    {
        InitProfiles();
    }

    private void InitProfiles()
    {
        #region 800H

        // SYSFan is labelled CPU_FAN2, the second CPU header, in every profile of this region.
        AddProfile([
                "CVN X870E ARK FROZEN V14",
                "nordeTia X870E VULCAN OC V14",
            ],
            FanMap(
                (SuperIO_NCT6796DS.CPUFan, "CPU_FAN1"),
                (SuperIO_NCT6796DS.SYSFan, "CPU_FAN2"),
                (SuperIO_NCT6796DS.AUXFan0, "CHA_FAN1"),
                (SuperIO_NCT6796DS.AUXFan1, "CHA_FAN2"),
                (SuperIO_NCT6796DS.AUXFan2, "CHA_FAN3"),
                (SuperIO_NCT6796DS.AUXFan3, "CHA_FAN4")
            ));

        // Same fan map as the profile above. The only difference is the D5Next smart-fan standard,
        // while the other profiles leave smartStd at AddProfile's default.
        AddProfile([
                "nordeTia X870E VULCAN X OC V14",
                "nordeTia X870E VULCAN W OC V14"
            ],
            FanMap(
                (SuperIO_NCT6796DS.CPUFan, "CPU_FAN1"),
                (SuperIO_NCT6796DS.SYSFan, "CPU_FAN2"),
                (SuperIO_NCT6796DS.AUXFan0, "CHA_FAN1"),
                (SuperIO_NCT6796DS.AUXFan1, "CHA_FAN2"),
                (SuperIO_NCT6796DS.AUXFan2, "CHA_FAN3"),
                (SuperIO_NCT6796DS.AUXFan3, "CHA_FAN4")
            ), smartStd: SmartFanStd.D5Next);
        
        // Five channels only: there is no AUXFan3 entry, so neither a fourth chassis header nor a
        // pump is mapped on this board.
        AddProfile([
                "nordeTia B850M ULTRA-OC V14"
            ],
            FanMap(
                (SuperIO_NCT6796DS.CPUFan, "CPU_FAN1"),
                (SuperIO_NCT6796DS.SYSFan, "CPU_FAN2"),
                (SuperIO_NCT6796DS.AUXFan0, "CHA_FAN1"),
                (SuperIO_NCT6796DS.AUXFan1, "CHA_FAN2"),
                (SuperIO_NCT6796DS.AUXFan2, "CHA_FAN3")
            ));

        // AUXFan3 is labelled AIO_PUMP here, where the first two profiles in this region use it
        // for CHA_FAN4.
        AddProfile([
                "nordeTia X870 Senna V14",
                "CVN X870 ARK FROZEN V14"
            ],
            FanMap(
                (SuperIO_NCT6796DS.CPUFan, "CPU_FAN1"),
                (SuperIO_NCT6796DS.SYSFan, "CPU_FAN2"),
                (SuperIO_NCT6796DS.AUXFan0, "CHA_FAN1"),
                (SuperIO_NCT6796DS.AUXFan1, "CHA_FAN2"),
                (SuperIO_NCT6796DS.AUXFan2, "CHA_FAN3"),
                (SuperIO_NCT6796DS.AUXFan3, "AIO_PUMP")
            ));
        
        #endregion
    }
}
