/*
 * Represents the memory modules as one device entry. The LED service reports each lit module as a
 * device info of its own; each gets a lighting page (LEDViewModels), and the first one is the page
 * shown (LEDViewModel); each page is named after its module. Thumbnail and the pages' DeviceImage
 * share one picture.
 */
using Castle.Core.Logging;
using torveNex.App.BindingModels;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using DeviceType = torveNex.App.BindingModels.DeviceType;
using Stylet;
using System;
using System.Collections.Generic;
using System.Linq;

namespace torveNex.App.ViewModels.Devices.DRAM
{
    public class DRAMViewModel : BaseDevice
    {
        private ILogger logger;

        public BindableCollection<LEDViewModel> LEDViewModels { get; } = new BindableCollection<LEDViewModel>();

        public LEDViewModel LEDViewModel => LEDViewModels.FirstOrDefault();

        public DRAMViewModel(IWindowManager windowManager, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory,
            IServiceApi<ILEDAPIService> ledServiceApi, List<evreNia_LEDCalc_LightingDeviceInfo> deviceInfos)
        {
            this.logger = logFactory.Create(GetType());
            this.DeviceType = DeviceType.DRAM;
            this.DisplayName = "DRAM";
            string image = "/torveNex.Resource;component/Images/Devices/DRAM/Normal.png";
            this.Thumbnail = image;
            foreach (var deviceInfo in deviceInfos)
            {
                try
                {
                    LEDViewModels.Add(new LEDViewModel(windowManager, logFactory, configManagerFactory, ledServiceApi, deviceInfo) { DeviceImage = image, DisplayName = deviceInfo.Name });
                }
                catch (Exception ex)
                {
                    logger.Error(ex.ToString());
                }
            }
        }
    }
}
