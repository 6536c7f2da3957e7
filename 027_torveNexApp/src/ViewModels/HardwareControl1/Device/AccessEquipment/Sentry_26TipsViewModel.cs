/*
 * Decides whether a mask covers the device settings screen and offers a way to make this device
 * the default. The mask is raised at construction unless the connection way is EnumConnectway.驱动
 * and the device is the default. OnDefaultDeviceChanged, subscribed in the constructor and removed
 * in Dispose, then updates the mask as default status changes.
 */
using evreNia.Contracts.Audio;
using evreNia.Contracts.Audio.Enum;
using evreNia.Contracts.Audio.Interface;
using torveNex.App.EventMessages;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using Castle.Core.Logging;
using Stylet;
using System;

namespace torveNex.App.ViewModels.HardwareControl1.Device.AccessEquipment
{
    public class Sentry_26TipsViewModel : PropertyChangedBase, IDisposable
    {
        private readonly IAudioDeviceManager deviceManager;
        private readonly IConfigManager<Sentry_26Config> configManager;
        private readonly IViewModelFactory viewModelFactory;
        private readonly IEventAggregator eventAggregator;
        private readonly ILogger logger;

        bool _IsShowMask;
        public bool IsShowMask
        {
            get
            {
                return _IsShowMask;
            }
            set
            {
                if (_IsShowMask == value)
                    return;
                _IsShowMask = value;
                this.NotifyOfPropertyChange(nameof(IsShowMask));
            }
        }

        public Sentry_26TipsViewModel(IAudioDeviceManager deviceManager,
            ILoggerFactory loggerFactory, IEventAggregator eventAggregator)
        {
            this.deviceManager = deviceManager;
            this.eventAggregator = eventAggregator;
            logger = loggerFactory.Create(GetType());

            // The two checks can only raise the mask, so it stays hidden only when both conditions
            // hold.
            if (deviceManager.GetConnectway() != EnumConnectway.驱动)
                IsShowMask = true;

            if (!deviceManager.IsDefualtDevice())
                IsShowMask = true;

            //这个事件的更改 1)设备设置界面内操作(实际上这里的界面是针对内网版的神盾USB1.3外设设计的不会有该事件变更，所以不用考虑)
            //2)托盘菜单中的切换默认或者非默认设备
            deviceManager.OnDefaultDeviceChanged += OnDefaultDeviceChanged;

        }

        #region public

        public void Dispose()
        {
            try
            {
                // Any exception while detaching is swallowed, so Dispose never throws.
                deviceManager.OnDefaultDeviceChanged -= OnDefaultDeviceChanged;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Publishes a request on the event aggregator rather than switching the device itself.
        /// With no device manager, the product type falls back to HqcTech.
        /// </summary>
        public void SwitchDefaultCommand()
        {
            // 发送消息给Tab1 将托盘菜单中的默认音频设备切换为指定设备
            eventAggregator.Publish(new SwitchAudioDeviceToDefault
            {
                ProductType = deviceManager?.ProductType ?? EnumAudioProduct.HqcTech
            });
        }

        // 该事件的变更也可能是在设备设置界面内操作，主动变成默认设备
        public void OnDefaultDeviceChanged(string tip, bool isDefualtDevice)
        {
            // Becoming the default device hides the mask only on the 驱动 connection way, and losing
            // default status shows it. A call that matches the current state changes nothing.
            if (isDefualtDevice && IsShowMask)
            {
                if (deviceManager.GetConnectway() == EnumConnectway.驱动)
                {
                    IsShowMask = false;
                }
            }
            else if (!isDefualtDevice && !IsShowMask)
            {
                IsShowMask = true;
            }
        }

        #endregion
    }
}
