using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 系统模式
    /// </summary>
    [Flags]
    public enum EnumSysMode
    {
        /// <summary>
        /// 不支持
        /// </summary>
        UnSupported = 0,
        /// <summary>
        /// 安静
        /// </summary>
        安静模式 = 1 << 0,
        /// <summary>
        /// 省电
        /// </summary>
        省电模式 = 1 << 1,
        /// <summary>
        /// 长效
        /// </summary>
        超长续航 = 1 << 2,
        /// <summary>
        /// 平衡
        /// </summary>
        平衡模式 = 1 << 3,
        /// <summary>
        /// 静音游戏
        /// </summary>
        静音游戏 = 1 << 4,
        /// <summary>
        /// 娱乐
        /// </summary>
        娱乐模式 = 1 << 5,
        /// <summary>
        /// 强劲
        /// </summary>
        性能模式 = 1 << 6,
        /// <summary>
        /// 极致
        /// </summary>
        狂暴性能 = 1 << 7,
        /// <summary>
        /// 超强
        /// </summary>
        超能模式 = 1 << 8,
        None = UnSupported,
        Quiet = 安静模式,
        PowerSave = 省电模式,
        UltraLife = 超长续航,
        Balance = 平衡模式,
        SilentGame = 静音游戏,
        Entertainment = 娱乐模式,
        Performance = 性能模式,
        Rage = 狂暴性能,
        Super = 超能模式,
        HyperSys = 1 << 9,
        EM_ENTER_HYPER = HyperSys,
        Mode = 1 << 10,
        EM_EXIT_HOT_COM = Mode,
        Silent = Quiet,
        Smart = Balance,
        Turbo = Rage,
        Saving = PowerSave,
        PowerSaving = PowerSave,
        MemoryBalance = PowerSave,
        Hyper = Super,
        HighPerformance = Performance,
        Sport = Performance,
        Static = 1 << 11,
        Custom = 1 << 12,
        BatteryGame = Quiet,
        BalanceGame = Balance,
        PerformanceGame = Turbo,
        none = UnSupported,
        Balanced = Balance,
        Extreme = Performance,
        PowerMiser = Balance,
        GameMode = Custom,
        Onekey = Quiet,
        UserDivert = 1 << 13,
        GamingAccessorie = UserDivert,
        Unknown = UnSupported,
        // 027's notebook pages: the system modes under the names the notebook wrapper uses
        // (on an ultrabook, SilentMode is its power-saving mode), and the water cooler page's nine
        // modes in the same order as the nine modes above
        Unspecified = UnSupported,
        SilentMode = PowerSave,
        NormalMode = Balance,
        PowerSaveMode = PowerSave,
        SuperMode = Super,
        CustomMode = Custom,
        Mute = 安静模式,
        AntiBlue = 省电模式,
        Powerful = 超长续航,
        Uniform = 平衡模式,
        Comfort = 静音游戏,
        Quite = 娱乐模式,
        Heavy = 性能模式,
        Burst = 狂暴性能,
        Dominating = 超能模式
    }

}
