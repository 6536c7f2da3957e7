using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// LED Device Status
    /// </summary>
    [Flags]
    public enum EnumLEDModule
    {
        /// <summary>
        /// 不支持
        /// </summary>
        UnSupported = 0,
        /// <summary>
        /// 键盘
        /// </summary>
        Keyboard = 1,
        /// <summary>
        /// Logo
        /// </summary>
        Logo = 2,
        /// <summary>
        /// 键盘 A 区
        /// </summary>
        KeyboardAZone = 4,

        /// <summary>
        /// 键盘 B 区
        /// </summary>
        KeyboardBZone = 8,

        /// <summary>
        /// 键盘 C 区
        /// </summary>
        KeyboardCZone = 16,

        /// <summary>
        /// 键盘 D 区
        /// </summary>
        KeyboardDZone = 32,
        KeyboardLED = Keyboard,
        AuraSyncKeyboard = Keyboard,
        KeyBacklightA = KeyboardAZone,
        KeyBacklightB = KeyboardBZone,
        KeyBacklightC = KeyboardCZone,
        MultiZone_LightBar_ZoneA = KeyboardAZone,
        MultiZone_LightBar_ZoneB = KeyboardBZone,
        MultiZone_LightBar_ZoneC = KeyboardCZone,
        MultiZone_LightBar_ZoneD = KeyboardDZone,
        LightBar = 64,
        LeftKeyboard = Keyboard,
        KEYBOARD = Keyboard,
        LEDLight1 = 128,
        LEDLight2 = 256,
        LEDLight3 = 512,
        Ambient = Logo,
        None = UnSupported
    }
}
