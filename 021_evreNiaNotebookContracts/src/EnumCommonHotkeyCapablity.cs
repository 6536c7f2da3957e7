/*
 * Bit flags for the common hotkey features a notebook supports, one bit per feature from 1 up to
 * 2048, with alias names sharing those bits.
 */
using System;

namespace evreNia.Notebook.Contracts
{

    [Flags]
    public enum EnumCommonHotkeyCapablity
    {
        /// <summary>
        /// 不支持
        /// </summary>
        UnSupported = 0,
        /// <summary>
        /// 锁定数字键
        /// </summary>
        NumLk = 1,

        /// <summary>
        /// 锁定滚屏键
        /// </summary>
        ScrLk = 2,
        /// <summary>
        /// 锁定大小写
        /// </summary>
        CapsLk = 4,
        /// <summary>
        /// 开关触摸板
        /// </summary>
        TouchPad = 8,
        NumLock = NumLk,
        NUM_LOCK = NumLk,
        Number_Lock_State = NumLk,
        ScrollLock = ScrLk,
        SCROLL_LOCK = ScrLk,
        Scroll_Lock = ScrLk,
        CapsLock = CapsLk,
        CAPS_LOCK = CapsLk,
        CAPS_Lock_State = CapsLk,
        Touchpad = TouchPad,
        TOUCHPAD = TouchPad,
        Touchpad_status = TouchPad,
        System = 16,
        Lighting = 32,
        Camera = 64,
        AirPlane = 128,
        SysMode = System,
        KeyboardLight = Lighting,
        FanMode = 256,
        MediaControl = 512,
        /// <summary>
        /// All covers only the four lock and touchpad bits, 1+2+4+8 = 15. System (16) and every
        /// later bit are outside it.
        /// </summary>
        All = NumLk | ScrLk | CapsLk | TouchPad,
        SupportCommonHotkeyOSD = 1024,
        SupportCpuOCHotkeyAction = 2048,
        /// <summary>
        /// These two reuse FanMode (256) and TouchPad (8), so testing either name tests the same
        /// bit as the original.
        /// </summary>
        SupportFanModeHotkeyAction = FanMode,
        SupportTouchpadHotkeyAction = TouchPad
    }
}
