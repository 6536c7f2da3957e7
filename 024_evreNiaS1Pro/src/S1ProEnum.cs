/*
 * Translates between the numeric system-mode codes and EnumSysMode values, with a separate pair of
 * methods for the E14 code set, where code 1 is resolved by the current AC power state.
 */
using evreNia.Notebook.Common;
using evreNia.Notebook.Contracts;

namespace evreNia.S1Pro
{
    public class S1ProEnum
    {
        public static EnumSysMode ConvertSysMode(uint mode)
        {
            switch (mode)
            {
                // Code 1 stands for two modes, so the result depends on power at call time: on
                // battery 1 gives PowerMiser, on AC it gives HighPerformance.
                case 1:
                    return (!PowerMonitor.IsACStatus()) ? EnumSysMode.PowerMiser : EnumSysMode.HighPerformance;
                case 2:
                    return EnumSysMode.GameMode;
                case 3:
                    return EnumSysMode.Onekey;
                default:
                    return EnumSysMode.Unknown;
            }
        }

        public static uint ConvertSysMode(EnumSysMode mode)
        {
            switch (mode)
            {
                // Both power-dependent modes map back to 1, so converting 1 to a mode and back
                // returns 1 either way.
                case EnumSysMode.HighPerformance:
                case EnumSysMode.PowerMiser:
                    return 1u;
                case EnumSysMode.GameMode:
                    return 2u;
                case EnumSysMode.Onekey:
                    return 3u;
                // Any other mode, Unknown included, is sent as 2, which reads back as GameMode.
                default:
                    return 2u;
            }
        }

        public static EnumSysMode ConvertSysMode_E14(uint mode)
        {
            switch (mode)
            {
                // The E14 set has no code 2, so 2 gives Unknown here.
                case 1:
                    return (!PowerMonitor.IsACStatus()) ? EnumSysMode.PowerMiser : EnumSysMode.HighPerformance;
                case 3:
                    return EnumSysMode.GamingAccessorie;
                default:
                    return EnumSysMode.Unknown;
            }
        }

        public static uint ConvertSysMode_E14(EnumSysMode mode)
        {
            switch (mode)
            {
                case EnumSysMode.HighPerformance:
                case EnumSysMode.PowerMiser:
                    return 1u;
                case EnumSysMode.GamingAccessorie:
                    return 3u;
                // Unmatched modes fall back to 1 here, unlike the 2 used by the base code set.
                default:
                    return 1u;
            }
        }
    }
}
