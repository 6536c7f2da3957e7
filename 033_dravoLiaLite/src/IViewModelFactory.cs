/*
 * Declares one parameterless creation method per screen view model, covering system info, driver,
 * monitor, general settings, feedback, login and registration, protocol, avatar, hardware,
 * firmware update, LED, OSD and taskbar screens. Each method returns a concrete view model class
 * rather than an interface, so callers can reach members specific to that class. Whether a call
 * builds a fresh instance or hands back a shared one is not fixed here and depends on the
 * implementing class.
 */
using dravoLia.Lite.ViewModels;
using dravoLia.Lite.ViewModels.HomePage;
using dravoLia.Lite.ViewModels.Setting;
using dravoLia.Lite.ViewModels.Setting.Login;
using dravoLia.Lite.ViewModels.Setting.UpdateFW;
using dravoLia.Lite.ViewModels.Hardware.LED;
using dravoLia.Lite.ViewModels.Monitor;

namespace dravoLia.Lite
{
    public interface IViewModelFactory
    {
        SystemInfoViewModel CreateSystemInfoViewModel();

        DriverReviverViewModel CreateDriverReviverViewModel();

        MonitorViewModel CreateMonitorViewModel();

        SettingViewModel CreateSettingViewModel();

        GeneralSettingViewModel CreateGeneralSettingViewModel();

        FeedbackViewModel CreateFeedbackViewModel();

        LoginViewModel CreateLoginViewModel();

        WeChatLoginViewModel CreateWeChatLoginViewModel();

        ProtocolViewModel CreateProtocolViewModel();

        HeadPortraitsViewModel CreateHeadPortraitsViewModel();

        HardwareViewModel CreateHardwareViewModel();

        RegisterEmailViewModel CreateRegisterEmailViewModel();

        LoginEmailViewModel CreateLoginEmailViewModel();

        LoginMainViewModel CreateLoginMainViewModel();

        LoginPageViewModel CreateLoginPageViewModel();

        LCD3UpdateViewModel CreateLCD3UpdateViewModel();

        LEDUpdateViewModel CreateLEDUpdateViewModel();

        LEDViewModel CreateLEDViewModel();

        GlobalLEDViewModel CreateGlobalLEDViewModel();

        OSDSettingViewModel CreateOSDSettingViewModel();

        TaskbarSettingViewModel CreateTaskbarSettingViewModel();

        OSDViewModel CreateOSDViewModel();
    }
}
