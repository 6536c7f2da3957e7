/*
 * A DRAM lighting view model that adds nothing to DeviceLightingBase. Its constructor only passes
 * the window manager, loggers, configuration, LED service and device info on to the base.
 */
using Castle.Core.Logging;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using Stylet;
using System.Windows;

namespace torveNex.App.ViewModels.Devices.DRAM
{
    public class LEDViewModel : DeviceLightingBase
    {
        public LEDViewModel(IWindowManager windowManager, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory,
            IServiceApi<ILEDAPIService> ledApiService, evreNia_LEDCalc_LightingDeviceInfo deviceInfo) :
            base(windowManager, logFactory, configManagerFactory, ledApiService, deviceInfo)
        {
        }
    }
}
