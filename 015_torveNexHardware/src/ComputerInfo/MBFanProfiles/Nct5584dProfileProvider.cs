/*
 * Fills the NCT5584D profile table at construction, with one AddProfile call per board or per
 * group of boards that share a fan layout. Each call builds its label map with the five-argument
 * FanMap below, whose positions are CPU, SYS, AUX0, AUX3 and AUX4, and a null there leaves that
 * channel out. Some boards add channel temperature overrides, the Std_Custom standard, or a
 * software smart-fan policy. Within a group, every board gets its own copy of the label and policy
 * maps but the same detail object, as with the two D Series boards. A name registered twice keeps
 * the later call's profile.
 */
using evreNia.Contracts.MBFan;
using torveNex.Hardware.ComputerInfo.MBFanProfiles.Models;
using System.Collections.Generic;

namespace torveNex.Hardware.ComputerInfo.MBFanProfiles
{
    /// <summary>
    /// Fan profile provider for NCT5584D chip.
    /// </summary>
    public class Nct5584dProfileProvider : MbFanProfileProviderBase
    {
        /// <summary>
        /// AddProfile stamps this value on every profile it stores, so every board here reports the
        /// NCT5584D chip name.
        /// </summary>
        protected override string ChipName => SuperIO_NCT5584D.Name;

        public Nct5584dProfileProvider()
        {
            // ChipName only reads a static name, so AddProfile can use it while the constructor is
            // still running.
            InitProfiles();
        }

        /// <summary>
        /// Tracing the first entry for nordeTia B850I MINI OC V14: the label map gets four entries
        /// because AUX3 is null. CPU, SYS and AUX0 get (0, 39, null) overrides. AUX4, labeled
        /// VR_FAN, gets a software policy whose MBoardExtendTempName is VR and whose FailSafeDuty
        /// is 70.
        /// </summary>
        private void InitProfiles()
        {
            // nordeTia B850I MINI OC V14
            AddProfile(["nordeTia B850I MINI OC V14"], FanMap("CPU_FAN", "CHA_FAN", "AIO_PUMP", null, "VR_FAN"), new MbSioDetailInfo
            {
                ChannelTempOverrides = new Dictionary<string, ChannelTempOverride>
                {
                    [SuperIO_NCT5584D.CPUFan] = new (0, 39, null),
                    [SuperIO_NCT5584D.SYSFan] = new (0, 39, null),
                    [SuperIO_NCT5584D.AUXFan0] = new (0, 39, null)
                }
            },
            smartStd: SmartFanStd.Std_Custom,
            softwareSmartFanPolicies: SoftwareSmartMap(new SoftwareSmartFanPolicy
            {
                FanName = SuperIO_NCT5584D.AUXFan4,
                MBoardExtendTempName = "VR",
                FailSafeDuty = 70
            }));

            // nordeTia B850M ULTRA-S V14
            AddProfile(["nordeTia B850M ULTRA-S V14"],
                FanMap("CPU_FAN", "CHA_FAN1", null, "CHA_FAN2", "CHA_FAN3"), new MbSioDetailInfo
                {
                    ChannelTempOverrides = new Dictionary<string, ChannelTempOverride>
                    {
                        [SuperIO_NCT5584D.CPUFan] = new (0, 39, null),
                        [SuperIO_NCT5584D.SYSFan] = new (0, 39, null),
                        [SuperIO_NCT5584D.AUXFan3] = new (0, 39, null),
                        [SuperIO_NCT5584D.AUXFan4] = new (0, 39, null)
                    }
                });

            // iCafe B650M-G DELUXE V14A
            var b650mg = new MbSioDetailInfo();
            // All four labeled channels here, including AUX4 with the pump label, take (4, 9,
            // null), where most other boards in this file use (0, 39, null).
            b650mg.ChannelTempOverrides = new Dictionary<string, ChannelTempOverride>
            {
                [SuperIO_NCT5584D.CPUFan] = new (4, 9, null),
                [SuperIO_NCT5584D.SYSFan] = new (4, 9, null),
                [SuperIO_NCT5584D.AUXFan0] = new (4, 9, null),
                [SuperIO_NCT5584D.AUXFan4] = new (4, 9, null)
            };

            // The arguments are passed by position, so b650mg is the detail info and Std_Custom is
            // the standard. With no policies given, the stored profile gets an empty
            // case-insensitive policy map.
            AddProfile(["iCafe B650M-G DELUXE V14A"],
                FanMap("CPU_FAN", "CHA_FAN1", "CHA_FAN2", null, "AIO_PUMP"), b650mg, SmartFanStd.Std_Custom);

            // iCafe B850M-G DELUXE V14A
            var b850mg = new MbSioDetailInfo();
            // This is a separate detail object with the same overrides as b650mg, so the two
            // boards do not share one instance.
            b850mg.ChannelTempOverrides = new Dictionary<string, ChannelTempOverride>
            {
                [SuperIO_NCT5584D.CPUFan] = new (4, 9, null),
                [SuperIO_NCT5584D.SYSFan] = new (4, 9, null),
                [SuperIO_NCT5584D.AUXFan0] = new (4, 9, null),
                [SuperIO_NCT5584D.AUXFan4] = new (4, 9, null)
            };

            // It uses the same label order and custom standard as the B650 V14A board, and differs
            // only in board name and detail object.
            AddProfile(["iCafe B850M-G DELUXE V14A"],
                FanMap("CPU_FAN", "CHA_FAN1", "CHA_FAN2", null, "AIO_PUMP"), b850mg, SmartFanStd.Std_Custom);

            // BATTLE-AX A520M-T WIFI V15
            AddProfile(["BATTLE-AX A520M-T WIFI V15"], FanMap("CPU_FAN", "CHA_FAN", null, null, null));

            // LY Series
            AddProfile(["COLORFIRE B850M-MEOW WIFI7 V14", "BATTLE-AX B850M-PLUS PRO WIFI V14", "BATTLE-AX B850M-PLUS S WIFI7 V14"],
                FanMap("CPU_FAN", "CHA_FAN1", "CHA_FAN3", "CHA_FAN2", "AIO_PUMP"));

            // CVN B850M ARK FROZEN V14
            AddProfile(["CVN B850M ARK FROZEN V14"],
                FanMap("CPU_FAN", "CHA_FAN1", null, "CHA_FAN2", "CHA_FAN3"), new MbSioDetailInfo
                {
                    ChannelTempOverrides = new Dictionary<string, ChannelTempOverride>
                    {
                        [SuperIO_NCT5584D.CPUFan] = new (0, 39, null),
                        [SuperIO_NCT5584D.SYSFan] = new (0, 39, null),
                        [SuperIO_NCT5584D.AUXFan3] = new (0, 39, null),
                        [SuperIO_NCT5584D.AUXFan4] = new (0, 39, null)
                    }
                });

            // BATTLE-AX X870A-GHA WIFI V14
            AddProfile(["BATTLE-AX X870A-GHA WIFI V14"],
                FanMap("CHA_FAN3", "CHA_FAN1", "CHA_FAN2", "CPU_FAN1", "AIO_PUMP"));

            // BATTLE-AX B650M-T V14
            AddProfile(["BATTLE-AX B650M-T V14", "BATTLE-AX B650M-T WIFI V14", "COLORFIRE B850M-A MEOW WIFI ORANGE", "iCafe B650M-G DELUXE V15", "BATTLE-AX B850M-GHA WIFI V14", "iCafe B850M-G DELUXE V15", "BATTLE-AX B850M-T WIFI V14"],
                FanMap("CPU_FAN", "CHA_FAN", "AIO_PUMP", null, null));

            // BATTLE-AX B650A-GHA WIFI V14
            AddProfile(["BATTLE-AX B650A-GHA WIFI V14"], FanMap("CPU_FAN", "CHA_FAN1", "CHA_FAN3", "CHA_FAN2", "AIO_PUMP"));

            // BATTLE-AX B840M-D PRO V14
            AddProfile(["BATTLE-AX B840M-D PRO V14", "BATTLE-AX B840M-GHA WIFI V14", "BATTLE-AX B850M-E WIFI V14", "BATTLE-AX B650M-E WIFI V14", "BATTLE-AX B650M-E PRO V14"],
                FanMap("CPU_FAN", "CHA_FAN1", "CHA_FAN2", null, "AIO_PUMP"));

            // CVN B850I FROZEN WIFI V14
            AddProfile(["CVN B850I FROZEN WIFI V14"], FanMap("CPU_FAN", "CHA_FAN", null, "AIO_PUMP", null));

            // CVN B850I GAMING FROZEN V14
            var cvb850i = new MbSioDetailInfo();
            // Only CPU, SYS and AUX3 get overrides, and AUX3 carries the AIO_PUMP label on this
            // board. AUX0 and AUX4 get neither a label nor an override.
            cvb850i.ChannelTempOverrides = new Dictionary<string, ChannelTempOverride>
            {
                [SuperIO_NCT5584D.CPUFan] = new (0, 39, null),
                [SuperIO_NCT5584D.SYSFan] = new (0, 39, null),
                [SuperIO_NCT5584D.AUXFan3] = new (0, 39, null)
            };

            // With no smartStd argument, this profile falls back to Std_Auto.
            AddProfile(["CVN B850I GAMING FROZEN V14"],
                FanMap("CPU_FAN", "CHA_FAN", null, "AIO_PUMP", null), cvb850i);

            // D Series (iCafe B850M-PLUS DELUXE V15 / CVN B850M GAMING FROZEN V14)
            AddProfile(["iCafe B850M-PLUS DELUXE V15", "CVN B850M GAMING FROZEN V14"],
                FanMap("CPU_FAN", "CHA_FAN1", "AIO_PUMP", "CHA_FAN2", "CHA_FAN3"), new MbSioDetailInfo
                {
                    ChannelTempOverrides = new Dictionary<string, ChannelTempOverride>
                    {
                        [SuperIO_NCT5584D.CPUFan] = new(0, 39, null),
                        [SuperIO_NCT5584D.SYSFan] = new(0, 39, null),
                        [SuperIO_NCT5584D.AUXFan0] = new(0, 39, null),
                        [SuperIO_NCT5584D.AUXFan3] = new(0, 39, null),
                        [SuperIO_NCT5584D.AUXFan4] = new(0, 39, null)
                    }
                });

            // CVN B850 GAMING PRO WIFI7 V14
            AddProfile(["CVN B850 GAMING PRO WIFI7 V14"],
                FanMap("CPU_FAN", "CHA_FAN1", "AIO_PUMP", "CHA_FAN2", "CHA_FAN3"));

            // W-Frozen M AIO Series
            AddProfile(["iCafe B650M-PLUS DELUXE V14", "CVN X870 GAMING FROZEN V14", "CVN B650 GAMING FROZEN V14"],
                FanMap("CPU_FAN1", "CHA_FAN1", "CHA_FAN2", "CPU_FAN2", "AIO_PUMP"));

            // M Series
            AddProfile(["BATTLE-AX B650M-PLUS WIFI V15", "BATTLE-AX B650M-PLUS V15", "BATTLE-AX B650M-WHITE WIFI V15", "CVN B650M GAMING FROZEN V14", "BATTLE-AX B650M-PLUS V14", "BATTLE-AX B650M-WHITE WIFI V14", "COLORFIRE B650M-MEOW WIFI ORANGE", "BATTLE-AX B650M-A PLUS V14", "BATTLE-AX B850M-PLUS WIFI V14"],
                FanMap("CPU_FAN", "CHA_FAN1", "CHA_FAN3", "CHA_FAN2", "AIO_PUMP"));

            // H Series
            AddProfile(["BATTLE-AX A620M-GHA WIFI V14", "BATTLE-AX A620M-D PRO V14", "iCafe B650M-G DELUXE V14", "BATTLE-AX B650M-D PRO V14", "BATTLE-AX B650M-GHA WIFI V14", "BATTLE-AX A620AM-GHA WIFI V14", "BATTLE-AX A620AM-D PRO V14"],
                FanMap("CPU_FAN", "CHA_FAN1", "CHA_FAN2", null, "AIO_PUMP"));
        }

        /// <summary>
        /// This overload of the base tuple FanMap maps its arguments by position to channel keys,
        /// so FanMap("CPU_FAN", "CHA_FAN", null, null, null) yields two entries.
        /// </summary>
        private Dictionary<string, string> FanMap(string cpuFan, string sysFan, string auxFan0, string auxFan3, string auxFan4)
        {
            // The map uses the default case-sensitive comparer, and the copy that AddProfile makes
            // does too. Channel keys in stored label maps therefore match exactly, unlike
            // board-name lookups.
            var dict = new Dictionary<string, string>();
            // A null or blank label is skipped by AddFanSilkName, so that channel gets no key at
            // all rather than an empty value.
            AddFanSilkName(dict, SuperIO_NCT5584D.CPUFan, cpuFan);
            AddFanSilkName(dict, SuperIO_NCT5584D.SYSFan, sysFan);
            AddFanSilkName(dict, SuperIO_NCT5584D.AUXFan0, auxFan0);
            AddFanSilkName(dict, SuperIO_NCT5584D.AUXFan3, auxFan3);
            AddFanSilkName(dict, SuperIO_NCT5584D.AUXFan4, auxFan4);
            return dict;
        }
    }
}
