/*
 * Lists NCT6796D boards and, for each group sharing a layout, which SuperIO fan channel drives
 * which labelled header. The constructor calls InitProfiles, which hands each board-name list and
 * its FanMap of (channel, label) pairs to the base class's AddProfile, and ChipName ties every
 * profile to this chip. All names in one list share one map, so a board added to a list takes that
 * exact layout.
 */
using evreNia.Contracts.MBFan;

namespace torveNex.Hardware.ComputerInfo.MBFanProfiles;

public class Nct6796dProfileProvider : MbFanProfileProviderBase
{
    protected override string ChipName => SuperIO_NCT6796D.Name;

    public Nct6796dProfileProvider()
    {
        InitProfiles();
    }

    private void InitProfiles()
    {
        // Seven channels here: AUXFan0 is the pump and chassis headers 1 to 4 sit on AUXFan1
        // through AUXFan4, one channel later than in the profiles below.
        AddProfile([
                "CVN Z890 ARK FROZEN V20",
                "CVN Z890 GAMING PRO WIFI V20"
            ],
            FanMap(
                (SuperIO_NCT6796D.CPUFan, "CPU_FAN1"),
                (SuperIO_NCT6796D.SYSFan, "CPU_FAN2"),
                (SuperIO_NCT6796D.AUXFan0, "AIO_PUMP"),
                (SuperIO_NCT6796D.AUXFan1, "CHA_FAN1"),
                (SuperIO_NCT6796D.AUXFan2, "CHA_FAN2"),
                (SuperIO_NCT6796D.AUXFan3, "CHA_FAN3"),
                (SuperIO_NCT6796D.AUXFan4, "CHA_FAN4")
            ));

        // SYSFan is the second CPU header, not a chassis header, in every map in this file that
        // includes it. Here the pump moves to AUXFan3 and only three chassis headers are mapped.
        AddProfile([
                "nordeTia Z890 ULTRA-S W V20",
                "nordeTia Z890 FLOW V20",
                "nordeTia Z890 ULTRA V20"
            ],
            FanMap(
                (SuperIO_NCT6796D.CPUFan, "CPU_FAN1"),
                (SuperIO_NCT6796D.SYSFan, "CPU_FAN2"),
                (SuperIO_NCT6796D.AUXFan0, "CHA_FAN1"),
                (SuperIO_NCT6796D.AUXFan1, "CHA_FAN2"),
                (SuperIO_NCT6796D.AUXFan2, "CHA_FAN3"),
                (SuperIO_NCT6796D.AUXFan3, "AIO_PUMP")
            ));

        // Same channels as the profile above, but AUXFan3 is labelled CHA_FAN4 instead of the
        // pump.
        AddProfile([
                "nordeTia Z890 VULCAN X V20",
                "nordeTia Z890 VULCAN W V20",
            ],
            FanMap(
                (SuperIO_NCT6796D.CPUFan, "CPU_FAN1"),
                (SuperIO_NCT6796D.SYSFan, "CPU_FAN2"),
                (SuperIO_NCT6796D.AUXFan0, "CHA_FAN1"),
                (SuperIO_NCT6796D.AUXFan1, "CHA_FAN2"),
                (SuperIO_NCT6796D.AUXFan2, "CHA_FAN3"),
                (SuperIO_NCT6796D.AUXFan3, "CHA_FAN4")
            ));

        // No SYSFan pair is given, so this board gets no CPU_FAN2 entry and SYSFan stays
        // unlabelled.
        AddProfile([
                "nordeTia B860 ULTRA V20",
            ],
            FanMap(
                (SuperIO_NCT6796D.CPUFan, "CPU_FAN1"),
                (SuperIO_NCT6796D.AUXFan0, "CHA_FAN1"),
                (SuperIO_NCT6796D.AUXFan1, "CHA_FAN2"),
                (SuperIO_NCT6796D.AUXFan2, "CHA_FAN3"),
                (SuperIO_NCT6796D.AUXFan3, "AIO_PUMP")
            ));
        
        AddProfile([
                "nordeTia Z790D5 ULTRA V20",
                "nordeTia Z790D5 FLOW V20",
                "nordeTia Z790D5 GAMING WIFI",
                "nordeTia Z790D5 Loong Edition V20",
                "CVN Z790D5 ARK FROZEN V20",
            ],
            FanMap(
                (SuperIO_NCT6796D.CPUFan, "CPU_FAN1"),
                (SuperIO_NCT6796D.SYSFan, "CPU_FAN2"),
                (SuperIO_NCT6796D.AUXFan0, "CHA_FAN1"),
                (SuperIO_NCT6796D.AUXFan1, "CHA_FAN2"),
                (SuperIO_NCT6796D.AUXFan2, "CHA_FAN3"),
                (SuperIO_NCT6796D.AUXFan3, "AIO_PUMP")
            ));
        
        // The pump label here is AIO_PUMP1, not AIO_PUMP, so a lookup by the exact string AIO_PUMP
        // will not match it.
        AddProfile([
                "nordeTia Z790D5 VULCAN W V20",
                "nordeTia Z790D5 VULCAN X V20",
            ],
            FanMap(
                (SuperIO_NCT6796D.CPUFan, "CPU_FAN1"),
                (SuperIO_NCT6796D.SYSFan, "CPU_FAN2"),
                (SuperIO_NCT6796D.AUXFan0, "AIO_PUMP1"),
                (SuperIO_NCT6796D.AUXFan1, "CHA_FAN2"),
                (SuperIO_NCT6796D.AUXFan2, "CHA_FAN3"),
                (SuperIO_NCT6796D.AUXFan3, "CHA_FAN4")
            ));

        // Unlike the first profile, AUXFan3 is the pump and AUXFan4 carries CHA_FAN4, so the
        // chassis numbering does not follow channel order.
        AddProfile([
                "WS W790E PRO V20",
            ],
            FanMap(
                (SuperIO_NCT6796D.CPUFan, "CPU_FAN1"),
                (SuperIO_NCT6796D.SYSFan, "CPU_FAN2"),
                (SuperIO_NCT6796D.AUXFan0, "CHA_FAN1"),
                (SuperIO_NCT6796D.AUXFan1, "CHA_FAN2"),
                (SuperIO_NCT6796D.AUXFan2, "CHA_FAN3"),
                (SuperIO_NCT6796D.AUXFan3, "AIO_PUMP"),
                (SuperIO_NCT6796D.AUXFan4, "CHA_FAN4")
            ));
    }
}
