/*
 * Builds the earphone device entry. It sets the device type, turns off the LED-support and
 * global-lighting flags, names the device, and creates the LED, settings and equalizer child view
 * models from the shared config manager and audio devices. When a USB HID device is supplied, PID
 * 512 or 513 picks one of two display names; otherwise the name stays "Earphone". The thumbnail is
 * set once the children have been built.
 */
using torveNex.App.BindingModels;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.LED;
using Stylet;
using System;

namespace torveNex.App.ViewModels.HardwareControl1.Device.AccessEquipment
{
    /// <summary>
    /// 耳机
    /// </summary>
    public class EarphoneViewModel : BaseDevice
    {
        #region 灯效
        /// <summary>
        /// These are public fields rather than notifying properties, and each is assigned once in
        /// the constructor.
        /// </summary>
        public EarphoneLEDViewModel EarphoneLEDViewModel = null;
        #endregion

        #region 设备设置
        public DeviceSettingsViewModel DeviceSettingsViewModel = null;
        #endregion

        #region 均衡器
        public EqualizerViewModel EqualizerViewModel = null;
        #endregion  

        public EarphoneViewModel(IConfigManager<EarphoneConfig> configManager,
            IEventAggregator eventAggregator,
            nordeTiaAudioDevice nordeTiaAudioDevice = null,
            nordeTiaAudioDevice MicPhone = null,
            USBHIDDevice USBHIDDevice = null)
        {
            IsSupportLED = false;
            IsGlobalLighting = false;
            this.DeviceType = BindingModels.DeviceType.Earphone;
            // A failure while building the child view models is passed on to the caller, so no
            // half-built device is returned.
            try
            {
                DisplayName = "Earphone";
                Series = "DNA基音";
                Epithet = "疾速声擎";
                // The first nordeTiaAudioDevice argument acts as the earphone for both the
                // settings and equalizer view models, while MicPhone goes only to the settings
                // view model.
                EarphoneLEDViewModel = new EarphoneLEDViewModel(configManager, eventAggregator, USBHIDDevice);
                DeviceSettingsViewModel = new DeviceSettingsViewModel(nordeTiaAudioDevice, MicPhone);
                EqualizerViewModel = new EqualizerViewModel(configManager, nordeTiaAudioDevice);
                if (USBHIDDevice != null)
                {
                    if (USBHIDDevice.VID == 13635 && USBHIDDevice.PID == 512)
                    {
                        DisplayName = "nordeTia DNA系列耳机";
                    }
                    else if (USBHIDDevice.VID == 13635 && USBHIDDevice.PID == 513)
                    {
                        DisplayName = "nordeTia DNAs系列耳机";
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            // Runs outside the try block once the child view models are built.
            InitDeviceImage();
        }

        /// <summary>
        /// Always points at the same packaged image, whatever the PID.
        /// </summary>
        private void InitDeviceImage()
        {
            Thumbnail = "/Resource/Images/HardwareControl/AccessEquipment/Earphone/Earphone.png";
        }
    }
}
