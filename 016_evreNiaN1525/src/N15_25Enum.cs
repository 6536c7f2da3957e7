/*
 * Converts between the contract enums for system mode, GPU mode and lighting and the numeric codes
 * used for them. System and GPU mode convert both ways, lighting only to a byte. Unknown input
 * falls back to a fixed value instead of throwing.
 */
using evreNia.Notebook.Contracts;

namespace evreNia.N15_25
{
    public class N15_25Enum
    {
        /// <summary>
        /// Codes 0 to 2 map to battery, balance and performance; any other code, such as 7, yields
        /// BalanceGame.
        /// </summary>
        public static EnumSysMode ConvertSysMode(uint mode)
        {
            switch (mode)
            {
                case 0: return EnumSysMode.BatteryGame;
                case 1: return EnumSysMode.BalanceGame;
                case 2: return EnumSysMode.PerformanceGame;
                default: return EnumSysMode.BalanceGame;
            }
        }
        /// <summary>
        /// Inverse of the uint overload; unlisted enum values return 1, the BalanceGame code.
        /// </summary>
        public static uint ConvertSysMode(EnumSysMode mode)
        {
            switch (mode)
            {
                case EnumSysMode.BatteryGame: return 0;
                case EnumSysMode.BalanceGame: return 1;
                case EnumSysMode.PerformanceGame: return 2;
                default: return 1;
            }
        }
        /// <summary>
        /// The codes skip 2, so Eco is 3; unlisted values return 0.
        /// </summary>
        public static int ConvertGPUMode(EnumGPUMode mode)
        {
            switch (mode)
            {
                case EnumGPUMode.Standard: return 0;
                case EnumGPUMode.Advanced: return 1;
                case EnumGPUMode.Eco: return 3;
                default: return 0;
            }
        }
        /// <summary>
        /// Code 2 or any unlisted code returns default(EnumGPUMode), the enum's zero value.
        /// </summary>
        public static EnumGPUMode ConvertGPUMode(uint mode)
        {
            switch (mode)
            {
                case 0: return EnumGPUMode.Standard;
                case 1: return EnumGPUMode.Advanced;
                case 3: return EnumGPUMode.Eco;
                default: return default(EnumGPUMode);
            }
        }

        /// <summary>
        /// The codes skip 1; unlisted modes fall back to 2, the Breath code.
        /// </summary>
        public static byte ConvertLEDMode(EnumAura mode)
        {
            switch (mode)
            {
                case EnumAura.White: return 0;
                case EnumAura.Breath: return 2;
                case EnumAura.MultiColor: return 3;
                case EnumAura.Smart: return 4;
                default: return 2;
            }
        }
    }
}
