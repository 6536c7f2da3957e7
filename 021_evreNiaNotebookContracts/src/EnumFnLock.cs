using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// FnLock
    /// </summary>
    [Flags]
    public enum EnumFnLock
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
        Enable = On,
        Disable = Off,
        NULL = UnSupported,
        ON = On,
        OFF = Off,
        FnLockOn = On,
        FnLockOff = Off,
        None = UnSupported,
        UNSUPPORTED = UnSupported
    }

}
