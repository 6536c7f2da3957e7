using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// Win锁
    /// </summary>
    [Flags]
    public enum EnumWinLock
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
        Locked = On,
        Unlocked = Off,
        Unsupported = UnSupported,
        WinLockOn = On,
        WinLockOff = Off,
        None = UnSupported,
        Lock = On,
        Unlock = Off
    }
}
