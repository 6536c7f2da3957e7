namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 键盘热键类型
    /// </summary>
    public enum EnumHotKeyAction
    {
        /// <summary>
        /// 唤出控制中心
        /// </summary>
        ControlCenter,
        /// <summary>
        /// 打开AI
        /// </summary>
        AI,
        /// <summary>
        /// 打开控灯
        /// </summary>
        LEDControl,
        /// <summary>
        /// 开关背光灯
        /// </summary>
        KeyboardBacklightToggle,
        /// <summary>
        /// 键盘背光亮度调节
        /// </summary>
        KeyboardBrightnessChange,
        /// <summary>
        /// 切换系统模式
        /// </summary>
        SysModeChange,
        /// <summary>
        /// 滚动锁定
        /// </summary>
        ScrollLock,
        /// <summary>
        /// 触摸板
        /// </summary>
        TouchpadToggle,
        /// <summary>
        /// 大小写锁定
        /// </summary>
        CapsLock,
        /// <summary>
        /// 数字锁定
        /// </summary>
        NumLock,
        /// <summary>
        /// 媒体播放/暂停
        /// </summary>
        MediaPlayPause,
        /// <summary>
        /// 媒体上一曲
        /// </summary>
        MediaPrevTrack,
        /// <summary>
        /// 媒体下一曲
        /// </summary>
        MediaNextTrack,
        GShift = 13,
        Shortcuts = 14,
        ONPowerSaveBase = 15,
        OffPowerSaveBase = 16,
    }
}
