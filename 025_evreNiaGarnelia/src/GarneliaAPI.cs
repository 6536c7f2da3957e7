using evreNia.Notebook.Common;
using evreNia.Notebook.Common.Util;
using evreNia.Notebook.Contracts;
using GalvaLia;
using System;
using System.Collections.Generic;
using System.Drawing;
using static evreNia.Garnelia.GarneliaEnum;

namespace evreNia.Garnelia
{
    /// <summary>
    /// IGarneliaAPI over the GalvaLia SDK (GARNELIA.Instance); monitor brightness and the driver go
    /// through the notebook layer (WMIUtils, GarneliaDriverManager).
    /// </summary>
    public class GarneliaAPI : IGarneliaAPI
    {
        private static readonly List<ColorInfo> KeyboardColors = new List<ColorInfo>
        {
            new ColorInfo("Sea Green", Color.SeaGreen),
            new ColorInfo("Spring Green", Color.SpringGreen),
            new ColorInfo("Lime", Color.Lime),
            new ColorInfo("Chartreuse", Color.Chartreuse),
            new ColorInfo("Spring Bud", Color.FromArgb(255, 170, 255, 0)),
            new ColorInfo("Yellow", Color.Yellow),
            new ColorInfo("Coral", Color.Coral),
            new ColorInfo("Orange", Color.Orange),
            new ColorInfo("Red", Color.Red),
            new ColorInfo("Bright Pink", Color.FromArgb(255, 255, 0, 127)),
            new ColorInfo("Shocking Pink", Color.FromArgb(255, 255, 0, 200)),
            new ColorInfo("French Violet", Color.FromArgb(255, 127, 0, 200)),
            new ColorInfo("Medium Blue", Color.MediumBlue),
            new ColorInfo("Ocean Boat Blue", Color.FromArgb(255, 0, 127, 200)),
            new ColorInfo("Ming", Color.FromArgb(255, 63, 127, 63)),
        };

        private readonly GarneliaDriverManager _driverManager = new GarneliaDriverManager();

        private static GARNELIA SDK => GARNELIA.Instance;

        public bool Loaded { get; set; }

        public bool DriverExist { get; set; }

        /// <summary>
        /// The SDK is started only when the ACPI bridge driver is installed; otherwise Loaded stays false.
        /// </summary>
        public void Load()
        {
            DriverExist = IsInstallGarnelia();
            if (!DriverExist) return;
            SDK.Initial();
            Loaded = true;
        }

        public bool CheckUseGalvaLia() => SDK.CheckUseGalvaLia();

        public GarneliaDeviceInfo GetGarneliaDeviceInfo() => new GarneliaDeviceInfo();

        public List<ColorInfo> Get15ColorLEDKeyboardColor() => KeyboardColors;

        public bool Set15ColorLEDKeyboardColor(ColorInfo colorInfo)
        {
            if (colorInfo == null) return false;
            SDK.Set15ColorLEDKeyboardColor(colorInfo.Color.ToArgb());
            return true;
        }

        /// <summary>
        /// The SDK gives the number of levels; the highest level is one less.
        /// </summary>
        public int GetKeyboardMaxBrightness() => SDK.Get15ColorLEDKeyboardBrightnessScale() - 1;

        public void SetKeyboardBrightness(int Brightness) => SDK.Set15ColorLEDKeyboardBrightness(Brightness);

        public int GetPerkeykeyboardLEDMaxSpeed() => SDK.GetPerkeyKeyboardLEDSpeedScale() - 1;

        public void SetPerkeykeyboardLEDSpeed(int Speed) => SDK.SetPerkeyKeyboardLEDSpeed(Speed);

        public void SetPerkeyKeyboardEffect(EffectMode effectMode) => SDK.SetPerkeyKeyboardEffect((Features.EffectMode)effectMode);

        public BreatheMode GetBreatheMode() => (BreatheMode)SDK.GetBreatheMode();

        public void SetBreatheMode(BreatheMode breatheMode, byte? R = null, byte? G = null, byte? B = null) => SDK.SetBreatheMode((Features.BreatheMode)breatheMode, R, G, B);

        public FadeInAndOutMode GetFadeInAndOutMode() => (FadeInAndOutMode)SDK.GetFadeInAndOutMode();

        public byte[] GetFadeInAndOutCustomColor() => SDK.GetFadeInAndOutCustomColor();

        public void SetFadeInAndOutMode(FadeInAndOutMode fadeInAndOutMode, byte? R = null, byte? G = null, byte? B = null) => SDK.SetFadeInAndOutMode((Features.FadeInAndOutMode)fadeInAndOutMode, R, G, B);

        public BlinkMode GetBlinkMode() => (BlinkMode)SDK.GetBlinkMode();

        public byte[] GetBlinkCustomColor() => SDK.GetBlinkCustomColor();

        public void SetBlinkMode(BlinkMode blinkMode, byte? R = null, byte? G = null, byte? B = null) => SDK.SetBlinkMode((Features.BlinkMode)blinkMode, R, G, B);

        public RippleMode GetRippleMode() => (RippleMode)SDK.GetRippleMode();

        public byte[] GetRippleCustomColor() => SDK.GetRippleCustomColor();

        public void SetRippleMode(RippleMode rippleMode, byte? R = null, byte? G = null, byte? B = null) => SDK.SetRippleMode((Features.RippleMode)rippleMode, R, G, B);

        public byte[] GetFnCustomColor() => SDK.GetFnCustomColor();

        public void SetFnCustomColor(byte R, byte G, byte B) => SDK.SetFnCustomColor(R, G, B);

        /// <summary>
        /// Monitor brightness; below 0 when it cannot be read.
        /// </summary>
        public int GetBrightness() => WMIUtils.GetMonitorBri(out _);

        public void SetBrightness(int CurrentBrightness) => WMIUtils.SetMonitorBri((uint)CurrentBrightness, out _);

        public void SetFanMode(FanMode fanMode) => SDK.SetFanMode((Features.FanMode)fanMode);

        public void SetSituationalMode(SituationalMode situationalMode) => SDK.SetSituationalMode((Features.SituationalMode)situationalMode);

        public bool GetFlexiChargerStatus() => SDK.GetFlexiChargerStatus();

        public List<int> GetFlexiChargerStartChargeEnumValues() => SDK.GetFlexiChargerStartChargeEnumValues();

        public int GetFlexiChargerCurrentStartChargeValue() => SDK.GetFlexiChargerCurrentStartChargeValue();

        public List<int> GetFlexiChargerStopChargeEnumValues() => SDK.GetFlexiChargerStopChargeEnumValues();

        public int GetFlexiChargerCurrentStopChargeValue() => SDK.GetFlexiChargerCurrentStopChargeValue();

        public int SetFlexiChargerSettings(int StartCharge, int StopCharge) => SDK.SetFlexiChargerSettings(true, StartCharge, StopCharge);

        /// <summary>
        /// Turns the charge limit off (the levels passed with it are not used).
        /// </summary>
        public void SetMaxCharger() => SDK.SetFlexiChargerSettings(false, 90, 100);

        public GarneliaGPUStatus GetSupportGPUStatus() => new GarneliaGPUStatus();

        public bool IsSupportGPUStatus(GPUStatusType gPUStatusType) => SDK.IsSupportGPUStatus((Features.GPUStatusType)gPUStatusType);

        public GPUStatusType GetCurrentGPUStatus() => (GPUStatusType)SDK.GetCurrentGPUStatus();

        public void SetGPUSwitchStatus(GPUStatusType gPUStatusType) => SDK.SetGPUSwitchStatus((Features.GPUStatusType)gPUStatusType);

        public void SetWinFnSwitch(bool isWinFnSwitch) => SDK.SetWinFnSwitch(isWinFnSwitch);

        public void SetFnKeyLock(bool isWinFnSwitch) => SDK.SetFnKeyLock(isWinFnSwitch);

        public void SetWinKeyEnable(bool isWinkeyEnable) => SDK.SetWinKeyEnable(isWinkeyEnable);

        public bool GetCameraStatus() => SDK.GetCameraStatus();

        public void SetCameraStatus(bool CameraStatus) => SDK.SetCameraStatus(CameraStatus);

        public bool GetTouchPadStatus() => SDK.GetTouchPadStatus();

        public void SetTouchPadStatus(bool TouchPadStatus) => SDK.SetTouchPadStatus(TouchPadStatus);

        public void InstallGarnelia() => _driverManager.Execute(@"cd /d """ + AppDomain.CurrentDomain.BaseDirectory + @"evreNia\Notebook\NotebookSDK\Garnelia\GarneliaDCHUDriver"" && InstallDCHUDriver.exe -i");

        public void UnInstallGarnelia() => _driverManager.Execute(@"cd /d """ + AppDomain.CurrentDomain.BaseDirectory + @"evreNia\Notebook\NotebookSDK\Garnelia\GarneliaDCHUDriver"" && InstallDCHUDriver.exe -u");

        public bool IsInstallGarnelia(string deviceName = "Acpi Bridge") => _driverManager.IsInstallGarnelia(deviceName);

        public bool IsSupportFlexiCharger() => SDK.IsSupportFlexiCharger();
    }
}
