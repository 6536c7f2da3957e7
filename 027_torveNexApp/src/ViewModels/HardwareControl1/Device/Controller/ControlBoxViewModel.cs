/*
 * Represents the 5V ARGB control box. The constructor creates an LED effect view model and an LED
 * order view model for the given lighting device, then publishes a message naming the control-box
 * image resource. A construction failure is logged and not rethrown, so the object is still
 * returned. As an event handler, it takes a file path from ControlBoxEventMessage and, when that
 * file exists, uses it as both the thumbnail and the LED page image.
 */
using Castle.Core.Logging;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.LED;
using torveNex.Web;
using System;

namespace torveNex.App.ViewModels.HardwareControl1.Device.Controller
{
    /// <summary>
    /// 控制箱
    /// </summary>
    public class ControlBoxViewModel : BaseDevice, Stylet.IHandle<ControlBoxEventMessage>
    {
        #region 灯效
        LEDViewModel _ledViewModel;
        public LEDViewModel LEDViewModel
        {
            get => _ledViewModel;
            set
            {
                if (Equals(_ledViewModel, value))
                    return;
                _ledViewModel = value;
                NotifyOfPropertyChange();
            }
        }

        LEDOrderViewModel _LEDOrderViewModel;

        public LEDOrderViewModel LEDOrderViewModel
        {
            get => _LEDOrderViewModel;
            set
            {
                if (Equals(_LEDOrderViewModel, value))
                    return;
                _LEDOrderViewModel = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion  
        ILogger logger;
        Stylet.IEventAggregator eventAggregator;
        public ControlBoxViewModel(Stylet.IWindowManager windowManager, ILoggerFactory logFactory,
            IConfigManagerFactory configManagerFactory,
            IServiceApi<ILEDAPIService> ledServiceApi,
            Stylet.IEventAggregator eventAggregator,
            evreNia_LEDCalc_LightingDeviceInfo deviceInfo)
        {
            DeviceType = BindingModels.DeviceType.ControlBox;
            this.eventAggregator = eventAggregator;
            // Subscription happens before the try block, so it stays in place even if building the
            // children throws.
            eventAggregator.Subscribe(this);
            logger = logFactory.Create(GetType());
            try
            {
                DisplayName = "nordeTia 5V ARGB 控制器";
                Epithet = "聚光器";
                Series = "星球中枢";
                LEDViewModel = new LEDViewModel(windowManager, logFactory, configManagerFactory, ledServiceApi, deviceInfo);
                // The order view model is keyed by this device type and by the lighting device's
                // ID.
                LEDOrderViewModel = new LEDOrderViewModel(windowManager, eventAggregator, logFactory, configManagerFactory, ledServiceApi, DeviceType, deviceInfo.ID);
                this.eventAggregator.Publish(new ClientResInEventMessage()
                {
                    Name = "nordeTia ControlBox",
                    clientResourceEnum = ClientResourceEnum.ControlBoxImage
                });
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }


        #region 事件处理
        public void Handle(ControlBoxEventMessage message)
        {
            // Empty paths and paths to files that do not exist are ignored, which leaves the
            // current thumbnail in place.
            if (!string.IsNullOrEmpty(message.FileUri) && System.IO.File.Exists(message.FileUri))
            {
                Thumbnail = message.FileUri;
                LEDViewModel.DeviceImage= message.FileUri;
            }
        }
        #endregion       


    }
}
