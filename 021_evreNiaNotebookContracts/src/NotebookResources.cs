/*
 * Looks up localized UI strings by key from an embedded resource set, and never throws to callers:
 * a missing key or any failed lookup returns the key itself. Each named property calls GetString
 * on every read, so results follow the thread's current UI culture at read time. Nothing is cached
 * here apart from the single ResourceManager. ConfigConst.SysModeMap wraps several of these
 * properties in delegates so that they are read lazily in the same way.
 */
namespace evreNia.Notebook.Contracts
{
    public static class NotebookResources
    {
        /// <summary>
        /// Created once when the type initializes. The base name must match the embedded resource's
        /// full name in the assembly that defines NotebookMappings. If it does not, every lookup
        /// throws inside GetString and callers see raw keys. ResourceManager caches each culture's
        /// resource set after its first use.
        /// </summary>
        private static readonly System.Resources.ResourceManager _resourceManager = new System.Resources.ResourceManager(
            "evreNia.Notebook.Contracts.Mappings.Resources", typeof(evreNia.Notebook.Contracts.Mappings.NotebookMappings).Assembly);

        /// <summary>
        /// Works for any key, not only the keys exposed as properties below. Example:
        /// GetString("FanControl") returns the text for the current UI culture, falling back
        /// through parent cultures to the neutral resources. If no resource has that key,
        /// ResourceManager returns null and the ?? turns the result into "FanControl". A null key
        /// makes ResourceManager throw ArgumentNullException, which the catch turns into a null
        /// return.
        /// </summary>
        public static string GetString(string key)
        {
            try
            {
                return _resourceManager.GetString(key) ?? key;
            }
            catch
            {
                return key;
            }
        }

        /// <summary>
        /// Each property passes a literal that matches its own name. If a literal is changed
        /// without the matching resource entry, that property returns the literal text.
        /// </summary>
        public static string FanControl => GetString("FanControl");

        public static string FanStandard => GetString("FanStandard");

        public static string FanFullLoad => GetString("FanFullLoad");

        public static string FanCustom => GetString("FanCustom");

        public static string FanSettings => GetString("FanSettings");

        public static string FanControlTip => GetString("FanControlTip");

        public static string GPUConnect => GetString("GPUConnect");

        public static string MSHybrid => GetString("MSHybrid");

        public static string GPUOnly => GetString("GPUOnly");

        public static string KeyboardLED => GetString("KeyboardLED");

        public static string ColorSelection => GetString("ColorSelection");

        public static string BrightnessSelection => GetString("BrightnessSelection");

        public static string Brightness => GetString("Brightness");

        public static string MonitorBrightness => GetString("MonitorBrightness");

        public static string Shortcut => GetString("Shortcut");

        public static string IncreaseBrightness => GetString("IncreaseBrightness");

        public static string DecreaseBrightness => GetString("DecreaseBrightness");

        public static string FlexiCharger => GetString("FlexiCharger");

        public static string BatteryChargeMaximum => GetString("BatteryChargeMaximum");

        public static string BatteryChargeMaximumTip => GetString("BatteryChargeMaximumTip");

        public static string BatteryChargeRecommended => GetString("BatteryChargeRecommended");

        public static string BatteryChargeRecommendedTip => GetString("BatteryChargeRecommendedTip");

        public static string BatteryChargeCustom => GetString("BatteryChargeCustom");

        public static string BatteryChargeCustomTip => GetString("BatteryChargeCustomTip");

        public static string BatteryChargeStartValue => GetString("BatteryChargeStartValue");

        public static string BatteryChargeStopValue => GetString("BatteryChargeStopValue");

        public static string BatteryChargeLimitError => GetString("BatteryChargeLimitError");

        public static string GPUConnectSwitchRestartTip => GetString("GPUConnectSwitchRestartTip");

        public static string NotebookDriverNotInstalledTip => GetString("NotebookDriverNotInstalledTip");

        public static string DriverInstallRestartTip => GetString("DriverInstallRestartTip");

        public static string GPUInteg => GetString("GPUInteg");

        public static string SwitchOff => GetString("SwitchOff");

        public static string SwitchOn => GetString("SwitchOn");

        public static string LEDBreath => GetString("LEDBreath");

        public static string LEDGradual => GetString("LEDGradual");

        public static string AmbientLED => GetString("AmbientLED");

        public static string WinKeyLock => GetString("WinKeyLock");

        public static string AutoTurnOff => GetString("AutoTurnOff");

        public static string AutoTurnOffTip => GetString("AutoTurnOffTip");

        public static string FnLock => GetString("FnLock");

        public static string FnLockOn => GetString("FnLockOn");

        public static string FnLockOff => GetString("FnLockOff");

        public static string WinFnSwap => GetString("WinFnSwap");

        public static string CameraControl => GetString("CameraControl");

        public static string SystemPerformance => GetString("SystemPerformance");

        /// <summary>
        /// QuietMode through SuperMode, except CustomConfig, back the entries of
        /// ConfigConst.SysModeMap, so renaming or removing any of them breaks that table.
        /// </summary>
        public static string QuietMode => GetString("QuietMode");

        public static string PowerSavingMode => GetString("PowerSavingMode");

        public static string UltraLongBatteryLifeMode => GetString("UltraLongBatteryLifeMode");

        public static string BalanceMode => GetString("BalanceMode");

        public static string CustomConfig => GetString("CustomConfig");

        public static string SilentGameMode => GetString("SilentGameMode");

        public static string EntertainmentMode => GetString("EntertainmentMode");

        public static string PerformanceMode => GetString("PerformanceMode");

        public static string RageMode => GetString("RageMode");

        public static string SuperMode => GetString("SuperMode");

        public static string BatteryChargeTitle => GetString("BatteryChargeTitle");

        public static string AirPlane => GetString("AirPlane");

        public static string NumLock => GetString("NumLock");

        public static string ScrollLock => GetString("ScrollLock");

        public static string CapsLock => GetString("CapsLock");

        public static string Touchpad => GetString("Touchpad");

        public static string KeyboardAZone => GetString("KeyboardAZone");

        public static string KeyboardBZone => GetString("KeyboardBZone");

        public static string KeyboardCZone => GetString("KeyboardCZone");

        public static string KeyboardDZone => GetString("KeyboardDZone");

        public static string LightBarLED => GetString("LightBarLED");

        public static string Dance => GetString("Dance");

        public static string Tempo => GetString("Tempo");

        public static string AuraSelection => GetString("AuraSelection");

        public static string AuraSync => GetString("AuraSync");

        public static string Loop => GetString("Loop");

        public static string Flash => GetString("Flash");

        public static string Wave => GetString("Wave");

        public static string Scan => GetString("Scan");

        public static string Blink => GetString("Blink");

        public static string Random => GetString("Random");

        public static string Ripple => GetString("Ripple");

        public static string Snake => GetString("Snake");

        public static string Fn => GetString("Fn");

        public static string FadeInFadeOut => GetString("FadeInFadeOut");

        public static string ScreenRefreshRate => GetString("ScreenRefreshRate");

        public static string FixedRefreshRate => GetString("FixedRefreshRate");

        public static string AdaptiveRefreshRate => GetString("AdaptiveRefreshRate");

        public static string RefreshRateHighTip => GetString("RefreshRateHighTip");

        public static string RefreshRateAdaptiveTip => GetString("RefreshRateAdaptiveTip");

        public static string OnAC => GetString("OnAC");

        public static string OnDC => GetString("OnDC");

        public static string HotkeyOSD => GetString("HotkeyOSD");

        /// <summary>
        /// Paired on and off labels follow, one property per state.
        /// </summary>
        public static string CapsOn => GetString("CapsOn");

        public static string CapsOff => GetString("CapsOff");

        public static string NumOn => GetString("NumOn");

        public static string NumOff => GetString("NumOff");

        public static string ScrOn => GetString("ScrOn");

        public static string ScrOff => GetString("ScrOff");

        public static string TouchpadOn => GetString("TouchpadOn");

        public static string TouchpadOff => GetString("TouchpadOff");

        public static string CameraOn => GetString("CameraOn");

        public static string CameraOff => GetString("CameraOff");

        public static string FanAuto => GetString("FanAuto");

        public static string FanMax => GetString("FanMax");

        public static string BacklightOn => GetString("BacklightOn");

        public static string BacklightOff => GetString("BacklightOff");

        public static string BacklightHigh => GetString("BacklightHigh");

        public static string BacklightLow => GetString("BacklightLow");

        public static string ControlCenter => GetString("ControlCenter");

        public static string ColorHub => GetString("ColorHub");

        public static string AI => GetString("AI");

        public static string LEDControl => GetString("LEDControl");

        public static string MediaPlayPause => GetString("MediaPlayPause");

        public static string MediaPrevTrack => GetString("MediaPrevTrack");

        public static string MediaNextTrack => GetString("MediaNextTrack");
    }
}
