/*
 * View model for a memory-controller device page. It marks the device as DRAM, builds an embedded
 * lighting view model from the injected services and device info, and listens for a custom picture
 * message. When a message names a file that exists, that path becomes both this page's thumbnail
 * and the lighting panel's device image.
 */
using Castle.Core.Logging;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using torveNex.Utils;
using Stylet;
using System;
using System.IO;

namespace torveNex.App.ViewModels.HardwareControl1.Device.Controller
{
    public class ControllerViewModel : BaseDevice, IHandle<ClientMemOutEventMessage>
    {
        #region Properties
        #region LED
        private LEDViewModel myLEDViewModel;

        public LEDViewModel LEDViewModel
        {
            get { return myLEDViewModel; }
            set
            {
                if (Equals(myLEDViewModel, value)) return;
                myLEDViewModel = value;
                OnPropertyChanged(nameof(LEDViewModel));
            }
        }
        #endregion
        #endregion
        #region Construction Function       
        private ILogger logger;
        private IEventAggregator _eventAggregator;
        public ControllerViewModel(IWindowManager windowManager, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory,
            IServiceApi<ILEDAPIService> ledServiceApi,
            IEventAggregator eventAggregator,
            Contracts.LED.evreNia_LEDCalc_LightingDeviceInfo deviceInfo) : base()
        {
            DeviceType = BindingModels.DeviceType.DRAM;
            _eventAggregator = eventAggregator;
            // Registers this instance so the event aggregator delivers ClientMemOutEventMessage to
            // Handle.
            eventAggregator.Subscribe(this);
            logger = logFactory.Create(GetType());
            // If building the lighting view model throws, the error is logged and construction
            // still succeeds, with LEDViewModel left null.
            try
            {
                DisplayName = "Controller";
                LEDViewModel = new LEDViewModel(windowManager, logFactory, configManagerFactory, ledServiceApi, deviceInfo);
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }
        #endregion


        public void Handle(ClientMemOutEventMessage message)
        {
            // An empty path, or one that does not exist on disk, is ignored and the current
            // picture stays.
            if (!string.IsNullOrEmpty(message.FileUri) && File.Exists(message.FileUri))
            {
                Thumbnail = message.FileUri;
                LEDViewModel.DeviceImage = message.FileUri;
            }

        }
    }
}
