/*
 * Declares the contract a hardware-control backend must implement, covering keyboard lighting and
 * effects, brightness, fan and situational modes, charge thresholds, GPU switching, Win/Fn keys,
 * camera, touchpad and driver install state. It holds no logic. The Loaded and DriverExist flags
 * and Load() let callers track and start initialization before using the other members.
 */
using evreNia.Notebook.Contracts;
using System.Collections.Generic;
using static evreNia.Garnelia.GarneliaEnum;

namespace evreNia.Garnelia
{
    public interface IGarneliaAPI
    {
        bool CheckUseGalvaLia();

        /// <summary>
        /// Both flags have public setters, so callers as well as implementers can change them, and
        /// the contract does not link either one to Load().
        /// </summary>
        bool Loaded { get; set; }

        bool DriverExist { get; set; }

        void Load();

        GarneliaDeviceInfo GetGarneliaDeviceInfo();

        List<ColorInfo> Get15ColorLEDKeyboardColor();

        bool Set15ColorLEDKeyboardColor(ColorInfo colorInfo);

        int GetKeyboardMaxBrightness();

        void SetKeyboardBrightness(int Brightness);

        int GetPerkeykeyboardLEDMaxSpeed();

        void SetPerkeykeyboardLEDSpeed(int Speed);

        void SetPerkeyKeyboardEffect(EffectMode effectMode);

        BreatheMode GetBreatheMode();

        /// <summary>
        /// R, G and B are nullable and default to null, so a caller may pass only a mode. What an
        /// omitted channel means is left to each implementation.
        /// </summary>
        void SetBreatheMode(BreatheMode breatheMode, byte? R = null, byte? G = null, byte? B = null);

        FadeInAndOutMode GetFadeInAndOutMode();

        byte[] GetFadeInAndOutCustomColor();

        void SetFadeInAndOutMode(FadeInAndOutMode fadeInAndOutMode, byte? R = null, byte? G = null, byte? B = null);

        BlinkMode GetBlinkMode();

        byte[] GetBlinkCustomColor();

        void SetBlinkMode(BlinkMode blinkMode, byte? R = null, byte? G = null, byte? B = null);

        RippleMode GetRippleMode();

        byte[] GetRippleCustomColor();

        void SetRippleMode(RippleMode rippleMode, byte? R = null, byte? G = null, byte? B = null);

        byte[] GetFnCustomColor();

        /// <summary>
        /// Unlike the mode setters, this one requires all three color channels.
        /// </summary>
        void SetFnCustomColor(byte R, byte G, byte B);

        int GetBrightness();

        void SetBrightness(int CurrentBrightness);

        void SetFanMode(FanMode fanMode);

        void SetSituationalMode(SituationalMode situationalMode);

        bool GetFlexiChargerStatus();

        List<int> GetFlexiChargerStartChargeEnumValues();

        int GetFlexiChargerCurrentStartChargeValue();

        List<int> GetFlexiChargerStopChargeEnumValues();

        int GetFlexiChargerCurrentStopChargeValue();

        /// <summary>
        /// Returns an int, unlike most setters here. The contract does not define what the value
        /// means.
        /// </summary>
        int SetFlexiChargerSettings(int StartCharge, int StopCharge);

        void SetMaxCharger();

        GarneliaGPUStatus GetSupportGPUStatus();

        bool IsSupportGPUStatus(GPUStatusType gPUStatusType);

        GPUStatusType GetCurrentGPUStatus();

        void SetGPUSwitchStatus(GPUStatusType gPUStatusType);

        void SetWinFnSwitch(bool isWinFnSwitch);
        
        void SetFnKeyLock(bool isWinFnSwitch);
        
        void SetWinKeyEnable(bool isWinkeyEnable);
        
        bool GetCameraStatus();

        void SetCameraStatus(bool CameraStatus);

        bool GetTouchPadStatus();

        void SetTouchPadStatus(bool TouchPadStatus);

        void InstallGarnelia();

        void UnInstallGarnelia();

        /// <summary>
        /// A caller that omits deviceName checks for "Acpi Bridge".
        /// </summary>
        bool IsInstallGarnelia(string deviceName = "Acpi Bridge");

        bool IsSupportFlexiCharger();
    }
}
