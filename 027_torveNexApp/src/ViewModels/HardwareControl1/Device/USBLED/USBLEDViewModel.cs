/*
 * Composite view model for one USB LED device. The constructor asks the LED service for its device
 * list, and when the matching device has flag 0x2 it renames itself and publishes a resource
 * message. It then builds the LED, LED order and RGB correction child view models and sets a
 * default image. The Handle methods swap in a custom image file and refresh the localized type
 * name after a language change.
 */
using evreNia.Contracts;
using evreNia.Contracts.LED;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.Contracts.LED;
using torveNex.Web.nordeTiaServer;
using Castle.Core.Logging;
using Stylet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace torveNex.App.ViewModels.HardwareControl1.Device.USBLED
{
    public class USBLEDViewModel : BaseDevice, IHandle<ClientUSBLEDOutEventMessage>, IHandle<LanguageHandover>
    {
        #region Data

        private ILogger logger;
        private LEDViewModel _lEDViewModel;
        private LEDOrderViewModel _lEDOrderViewModel;
        private RGBCorrectionViewModel _rgbCorrectionViewModel;
        private IEventAggregator _eventAggregator;

        public LEDViewModel LEDViewModel
        {
            get { return _lEDViewModel; }
            set
            {
                if (Equals(_lEDViewModel, value))
                    return;
                _lEDViewModel = value;
                this.OnPropertyChanged(nameof(LEDViewModel));
            }
        }

        /// <summary>
        /// 顺序设置控制模块
        /// </summary>
        public LEDOrderViewModel LEDOrderViewModel
        {
            get { return _lEDOrderViewModel; }
            set
            {
                if (Equals(_lEDOrderViewModel, value))
                    return;
                _lEDOrderViewModel = value;
                this.OnPropertyChanged(nameof(LEDOrderViewModel));
            }
        }

        /// <summary>
        /// RGB校正控制模块
        /// </summary>
        public RGBCorrectionViewModel RGBCorrectionViewModel
        {
            get { return _rgbCorrectionViewModel; }
            set
            {
                if (Equals(_rgbCorrectionViewModel, value))
                    return;
                _rgbCorrectionViewModel = value;
                this.OnPropertyChanged(nameof(RGBCorrectionViewModel));
            }
        }

        #endregion

        public USBLEDViewModel(IWindowManager windowManager,
           ILoggerFactory logFactory,
           ConfigManager.IConfigManagerFactory configManagerFactory,
           IServiceApi<ILEDAPIService> ledServiceApi,
           IEventAggregator eventAggregator,
           IiGameServerClient iiGameServerClient,
           evreNia_LEDCalc_LightingDeviceInfo deviceInfo)
        {
            DeviceType = BindingModels.DeviceType.USBLED;
            _eventAggregator = eventAggregator;
            // Subscribes before any other setup so both Handle methods are active for the view
            // model's whole lifetime.
            eventAggregator.Subscribe(this);
            logger = logFactory.Create(GetType());
            // If building a child view model throws, the error is logged and the remaining
            // children stay null. InitDeviceImage still runs and checks LEDViewModel for null.
            try
            {
                try
                {
                    List<evreNia_LEDCalc_LightingDeviceInfo> deviceInfos = null;
                    if (ledServiceApi != null)
                    {
                        // Locks on the same Service object as LEDViewModel so device queries do
                        // not overlap.
                        lock (ledServiceApi.Service)
                        {
                            deviceInfos = ledServiceApi.Service.GetDeviceInfos();
                        }
                    }

                    if (deviceInfos != null)
                    {
                        // Matching is by substring on ID, and only the first match is checked.
                        var dInfo = deviceInfos.Where(x => x.ID.Contains(deviceInfo.ID));
                        if (dInfo.Count() > 0)
                        {
                            // When the first matching device reports LightingDeviceFlag 0x2, the
                            // display name and type name are replaced and other view models are
                            // told the resource's name.
                            if (dInfo.First().LightingDeviceFlag == 0x2)
                            {
                                DisplayName = "nordeTia LQ360-LCD Vulcan X";
                                DeviceTypeName = $"CPU {Language.PowerSupply_BS0029}";

                                _eventAggregator.Publish(new ClientResInEventMessage()
                                {
                                    clientResourceEnum = ClientResourceEnum.USBLED,
                                    Name = DisplayName
                                });
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
                LEDViewModel = new LEDViewModel(windowManager, logFactory, configManagerFactory, ledServiceApi, deviceInfo);
                LEDOrderViewModel = new LEDOrderViewModel(windowManager, eventAggregator, logFactory, configManagerFactory, ledServiceApi, DeviceType, deviceInfo.ID);
                var list = new List<evreNia_LEDCalc_LightingDeviceInfo>();
                list.Add(deviceInfo);
                // The RGB correction view model receives a one-element device list and the
                // DisplayName as set above, which may already be renamed.
                RGBCorrectionViewModel = new RGBCorrectionViewModel(windowManager, logFactory, configManagerFactory, ledServiceApi, list, iiGameServerClient, evreNia_DeviceType.USBLED, ProductIdentifyId, DisplayName);
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
            InitDeviceImage();
        }

        /// <summary>
        /// 初始化设备图片
        /// </summary>
        private void InitDeviceImage()
        {
            var img = $@"/torveNex.Resource;component/Images/Devices/USB/Normal.png";
            // The default image is set only when LEDViewModel exists and has no image yet. The
            // Thumbnail and the LED view share the same path.
            if (LEDViewModel != null && string.IsNullOrEmpty(LEDViewModel.DeviceImage))
            {
                if (LEDViewModel != null)
                {
                    Thumbnail = img;
                    LEDViewModel.DeviceImage = img;
                }
            }
        }

        public void Handle(ClientUSBLEDOutEventMessage message)
        {
            // Only an existing file is used. The message carries no device check, so every
            // subscribed USB LED view model takes the new image.
            if (!string.IsNullOrEmpty(message.FileUri) && File.Exists(message.FileUri))
            {
                Thumbnail = message.FileUri;
                LEDViewModel.DeviceImage = message.FileUri;
            }
        }

        public void Handle(LanguageHandover message)
        {
            // The renamed display name marks the flagged device. Only that device rebuilds its
            // type name in the new language.
            if (DisplayName == "nordeTia LQ360-LCD Vulcan X")
            {
                DeviceTypeName = $"CPU {Language.PowerSupply_BS0029}";
            }
        }
    }
}
