/*
 * Gives the keyboard a lighting view model that adds nothing to DeviceLightingBase. Its
 * constructor only forwards the window manager, logging, config, LED service and device info to
 * the base.
 */
using Castle.Core.Logging;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl1.Device.Keyboard
{
    public class LEDViewModel : DeviceLightingBase
    {
        public LEDViewModel(IWindowManager windowManager, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, IServiceApi<ILEDAPIService> ledApiService, evreNia_LEDCalc_LightingDeviceInfo deviceInfo) : base(windowManager, logFactory, configManagerFactory, ledApiService, deviceInfo)
        {
        }
    }
}
