/*
 * Converts numeric mode codes to and from the EnumSysMode and EnumGPUMode values through extension
 * methods, one pair of overloads for each enum. Each pair maps in opposite directions over the
 * same codes. Inputs outside the mapped set fall back to a default instead of throwing: Balanced
 * for system mode, Discrete for GPU mode.
 */
using evreNia.Notebook.Contracts;
using System;

namespace evreNia.N14
{
    public static class N14Enum
    {
        #region 硬件系统切换枚举转换

        /// <summary>
        /// 转换各SDK与硬件的系统切换枚举
        /// </summary>
        /// <param name="mode">SDK接口下发模式</param>
        /// <returns>硬件相应模式</returns>
        public static EnumSysMode ConvertSysMode(this UInt32 mode)
        {
            // Codes 0, 1 and 2 map to Quiet, Balanced and Extreme; any other value, such as 7,
            // falls through to Balanced.
            switch (mode)
            {
                case 0:
                    //办公模式
                    return EnumSysMode.Quiet;
                case 1:
                    //均衡类型
                    return EnumSysMode.Balanced;
                case 2:
                    //性能模式
                    return EnumSysMode.Extreme;
                default:
                    //默认使用均衡模式
                    return EnumSysMode.Balanced;
            }
        }

        /// <summary>
        /// 转换各SDK与硬件的系统切换枚举
        /// </summary>
        /// <param name="mode">硬件下发模式</param>
        /// <returns>SDK定义返回值</returns>
        public static UInt32 ConvertSysMode(this EnumSysMode mode)
        {
            // Reverses the UInt32 overload, so 0, 1 or 2 converted to the enum and back returns
            // the same number; an unlisted enum value gives 1.
            switch (mode)
            {
                case EnumSysMode.Quiet:
                    return 0;
                case EnumSysMode.Balanced:
                    return 1;
                case EnumSysMode.Extreme:
                    return 2;
                default:
                    return 1;
            }
        }
        #endregion


        #region 显卡模式枚举转换

        /// <summary>
        /// 转换SDK调用与硬件显卡模式状态
        /// </summary>
        /// <param name="mode">硬件下发模式</param>
        /// <returns>硬件定义的显卡模式</returns>
        public static Int32 ConvertGPUMode(this EnumGPUMode mode)
        {
            // The GPU codes skip 2: Amd maps to 3, and every value other than Optino and Amd
            // yields 0, the same code as Discrete.
            switch (mode)
            {
                case EnumGPUMode.Discrete:
                    return 0;
                case EnumGPUMode.Optino:
                    return 1;
                case EnumGPUMode.Amd:
                    return 3;
                default:
                    return 0;
            }
        }


        /// <summary>
        /// 转换SDK调用与硬件显卡模式状态
        /// </summary>
        /// <param name="mode">SDK中的硬件显卡模式</param>
        /// <returns>硬件下发模式</returns>
        public static EnumGPUMode ConvertGPUMode(this UInt32 mode)
        {
            // Recognises 0, 1 and 3, matching the Int32 overload; 2 or any other code becomes
            // Discrete, which converts back to 0 rather than to the original number.
            switch (mode)
            {
                case 0:
                    return EnumGPUMode.Discrete;
                case 1:
                    return EnumGPUMode.Optino;
                case 3:
                    return EnumGPUMode.Amd;
                default:
                    return EnumGPUMode.Discrete;
            }
        }
        #endregion
    }
}
