namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// OSD 类型
    /// </summary>
    public enum EnumOSDType
    {
        /// <summary>
        /// 大写锁定开启
        /// </summary>
        CapsOn,
        /// <summary>
        /// 大写锁定关闭
        /// </summary>
        CapsOff,

        /// <summary>
        /// 小键盘开启
        /// </summary>
        NumOn,
        /// <summary>
        /// 小键盘关闭
        /// </summary>
        NumOff,

        /// <summary>
        /// 滚动锁定开启
        /// </summary>
        ScrOn,
        /// <summary>
        /// 滚动锁定关闭
        /// </summary>
        ScrOff,
        /// <summary>
        /// 触摸板开启
        /// </summary>
        TouchpadOn,
        /// <summary>
        /// 触摸板关闭
        /// </summary>
        TouchpadOff,
        /// <summary>
        /// 摄像头开启
        /// </summary>
        CameraOn,
        /// <summary>
        /// 摄像头关闭
        /// </summary>
        CameraOff,
        /// <summary>
        /// 智能风扇
        /// </summary>
        FanAuto,
        /// <summary>
        /// 强劲风扇
        /// </summary>
        FanMax,
        /// <summary>
        /// 键盘背光开启
        /// </summary>
        BacklightOn,
        /// <summary>
        /// 键盘背光关闭
        /// </summary>
        BacklightOff,
        /// <summary>
        /// 键盘背光高亮度
        /// </summary>
        BacklightHigh,
        /// <summary>
        /// 键盘背光低亮度
        /// </summary>
        BacklightLow,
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
        /// <summary>
        /// 媒体停止
        /// </summary>
        MediaStop,
        /// <summary>
        /// Fn锁开启
        /// </summary>
        FnLockOn,
        /// <summary>
        /// Fn锁关闭
        /// </summary>
        FnLockOff,
        /// <summary>
        /// 麦克风开启
        /// </summary>
        MicphoneOn,
        /// <summary>
        /// 麦克风关闭
        /// </summary>
        MicphoneOff,
        /// <summary>
        /// These names mirror EnumSysMode members, but the numbers differ. EnumSysMode uses bit
        /// flags and this enum counts sequentially, so convert by name, not by casting the number.
        /// </summary>
        安静模式,
        省电模式,
        超长续航,
        平衡模式,
        静音游戏,
        娱乐模式,
        性能模式,
        狂暴性能,
        /// <summary>
        /// Inserting members above ControlCenter shifts every later value.
        /// </summary>
        超能模式,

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
        /// Appended last, so earlier values stay unchanged.
        /// </summary>
        ColorHub,
        CapsLockOn = CapsOn,
        CapsLockOff = CapsOff,
        NumLockOn = NumOn,
        NumLockOff = NumOff,
        ScrollLockOn = ScrOn,
        ScrollLockOff = ScrOff,
        TouchPadOn = TouchpadOn,
        TouchPadOff = TouchpadOff,
        MediaNext = MediaNextTrack,
        MediaPrevious = MediaPrevTrack,
        KeyboardPlus = BacklightHigh,
        KeyboardMinus = BacklightLow,
        KeyboardOn = BacklightOn,
        KeyboardOff = BacklightOff,
        KeyboardLEDOn = BacklightOn,
        KeyboardLEDOff = BacklightOff,
        NOTEBOOK_HOTKEY_TYPE_KEYBOARD_ON = BacklightOn,
        NOTEBOOK_HOTKEY_TYPE_KEYBOARD_OFF = BacklightOff,
        Camera = 37,
        AirPlane = 38,
        Sys = 39,
        InstantPerformanceSwitch = 40,
        IncreaseFanPower = 41,
        DecreaseFanPower = 42,
        FanNormal = FanAuto,
        FanFullSpeed = FanMax,
        KeyboardLightUp = BacklightHigh,
        KeyboardLightDown = BacklightLow,
        KeyboardLightMax = BacklightOn,
        KeyboardLightMin = BacklightOff,
        M1 = 43,
        FnStar = 44,
        F16Key = 45,
        F17Key = 46,
        KeyboardBrightnessUp = BacklightHigh,
        KeyboardBrightnessDown = BacklightLow,
        RGBBrightnessUp = BacklightOn,
        RGBBrightnessDown = BacklightOff,
        FanMode_Off = 47,
        FanMode_SmartQuiet = 48,
        KeyBacklightOff = BacklightOff,
        KeyBacklightMiddle = 49,
        KeyBacklightHigh = BacklightHigh,
        MediaPlay = MediaPlayPause,
        // 027's notebook wrapper: its own hotkeys (open the app, the colour plug-in, the lighting page)
        BatteryMode = 50,
        TouchOff = 51,
        NotebookKBGWOff = 52
    }
}
