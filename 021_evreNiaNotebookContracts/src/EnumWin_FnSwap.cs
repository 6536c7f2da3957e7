using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// Win 下 Fn 互换
    /// </summary>
    [Flags]
    public enum EnumWin_FnSwap
    {
        /// <summary>
        /// 不支持
        /// </summary>
        UnSupported = 0,
        /// <summary>
        /// 开启
        /// </summary>
        On = 1,
        /// <summary>
        /// 关闭
        /// </summary>
        Off = 2,
        Swapped = On,
        Normal = Off,
        Unsupported = UnSupported,
        Win_FnSwapOn = On,
        Win_FnSwapOff = Off,
        None = UnSupported
    }
}
