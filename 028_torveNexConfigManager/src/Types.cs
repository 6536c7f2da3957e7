/*
 * Declares two plain settings enums that hold no behavior of their own.
 */
using torveNex.Contracts;
using Newtonsoft.Json;

namespace torveNex.ConfigManager
{
    public enum RGBSystemMode
    {
        /// <summary>
        /// 整体模式
        /// </summary>
        Overall,
        /// <summary>
        /// 分区模式
        /// </summary>
        Space,
        SpaceLight = Space,
    }

    public enum BaseStateTemp
    {
        /// <summary>
        /// Implicit values make CPU 0 and GPU 1, so an unset field reads as CPU.
        /// </summary>
        CPU,
        GPU,
    }
}
