/*
 * Provides one creation method per screen: splash, lighting, device, settings, system info,
 * monitor, two firmware update pages, and the overlay with its settings. Callers obtain these view
 * models through the factory without constructing them.
 */
using torveNex.App.ViewModels;
using torveNex.App.ViewModels.UpdateFW;

namespace torveNex.App
{
    public interface IViewModelFactory
    {
        SplashViewModel CreateSplashViewModel();

        GlobalLightingViewModel CreateGlobalLightingViewModel();

        DeviceViewModel CreateDeviceViewModel();

        SettingViewModel CreateSettingViewModel();

        SystemInfoViewModel CreateSystemInfoViewModel();

        MonitorViewModel CreateMonitorViewModel();

        LCD3UpdateViewModel CreateLCD3UpdateViewModel();

        LEDUpdateViewModel CreateLEDUpdateViewModel();

        OSDViewModel CreateOSDViewModel();

        OSDSettingViewModel CreateOSDSettingViewModel();

        // notebook pages (HardwareControl1)
        ViewModels.HardwareControl1.Device.NoteBook.NotebookViewModel CreateNotebookViewModel();

        ViewModels.HardwareControl1.Device.NoteBook.NotebookWaterCoolingViewModel CreateNotebookWaterCoolingViewModel();

        ViewModels.HardwareControl1.AIComputingPower.AIMessageBoxViewModel CreateAIMessageBoxViewModel();
    }
}
