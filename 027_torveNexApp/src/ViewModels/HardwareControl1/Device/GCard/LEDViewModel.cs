/*
 * Standard LED page for a graphics card; it adds nothing to DeviceLightingBase and only forwards
 * the window manager, logger factory, config factory, LED service and device info to it.
 */
using Castle.Core.Logging;
using Stylet;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;

namespace torveNex.App.ViewModels.HardwareControl1.Device.GCard
{
    public class LEDViewModel : DeviceLightingBase
    {
        public LEDViewModel(IWindowManager windowManager, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory,
            IServiceApi<ILEDAPIService> ledApiService,
            evreNia_LEDCalc_LightingDeviceInfo deviceInfo):base(windowManager,logFactory,
            configManagerFactory, ledApiService, deviceInfo)
        {
            
        }
    }
}
