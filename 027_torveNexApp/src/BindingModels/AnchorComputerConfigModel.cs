/*
 * Groups one anchor's computer setup for binding: a serial number, the per-device configurations,
 * one extra product and the user's custom devices. Setters skip equal values and notify through
 * lambda expressions, so a renamed property stays in step with its notification.
 */
using torveNex.Web.nordeTiaServer.Dtos;
using Stylet;
using System;
using System.Collections.Generic;

namespace torveNex.App.BindingModels
{
    public class AnchorComputerConfigModel : PropertyChangedBase
    {
        private string _anchorSerialNo;
        private BindableCollection<DeviceConfigModel> _deviceConfigModels;
        private LiveProductModel _otherLiveProductModel;
        private List<CustomDeviceConfigModel> _customDeviceConfigModels;

        /// <summary>
        /// 编号
        /// </summary>
        public string AnchorSerialNo
        {
            get => _anchorSerialNo;
            set
            {
                if (string.Equals(_anchorSerialNo, value, StringComparison.Ordinal))
                    return;

                _anchorSerialNo = value;
                NotifyOfPropertyChange(() => AnchorSerialNo);
            }
        }

        /// <summary>
        /// 设备配置信息
        /// </summary>
        public BindableCollection<DeviceConfigModel> DeviceConfigModels
        {
            get => _deviceConfigModels;
            set
            {
                // Equals here is reference equality, so changes inside the same collection never
                // pass through this setter; the collection raises its own change events.
                if (Equals(_deviceConfigModels, value))
                    return;

                _deviceConfigModels = value;
                NotifyOfPropertyChange(() => DeviceConfigModels);
            }
        }

        public LiveProductModel OtherLiveProductModel
        {
            get => _otherLiveProductModel;
            set
            {
                // Uses LiveProductModel's own Equals, so an equal but distinct instance is not
                // stored.
                if (Equals(_otherLiveProductModel, value))
                    return;


                _otherLiveProductModel = value;
                NotifyOfPropertyChange(() => OtherLiveProductModel);
            }
        }

        public List<CustomDeviceConfigModel> CustomDeviceConfigModels
        {
            get => _customDeviceConfigModels;
            set
            {
                // A List raises no change events, so items added to the current list stay unseen
                // by bindings until a different list instance is assigned.
                if (Equals(_customDeviceConfigModels, value))
                    return;


                _customDeviceConfigModels = value;
                NotifyOfPropertyChange(() => CustomDeviceConfigModels);
            }
        }
    }
}
