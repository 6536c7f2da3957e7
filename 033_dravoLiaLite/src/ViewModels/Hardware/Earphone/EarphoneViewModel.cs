/*
 * Earphone page for one headset: its lighting (EarphoneLEDViewModel, over the matching USB HID
 * device), its settings (EarphoneSettingsViewModel, over the earphone and matching microphone
 * endpoints) and its equalizer (EqualizerViewModel, over the earphone endpoint). The two known
 * models are named by their USB product id.
 */
using System;
using Stylet;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;

namespace dravoLia.Lite.ViewModels.Hardware.Earphone
{
    public class EarphoneViewModel : Screen
    {
        public EarphoneViewModel(IConfigManager<EarphoneConfig> configManager, IEventAggregator eventAggregator, nordeTiaAudioDevice ear, nordeTiaAudioDevice mic, USBHIDDevice usbHidDevice)
        {
            DisplayName = "Earphone";
            EarphoneLEDViewModel = new EarphoneLEDViewModel(configManager, eventAggregator, usbHidDevice);
            EarphoneSettingsViewModel = new EarphoneSettingsViewModel(ear, mic);
            EqualizerViewModel = new EqualizerViewModel(configManager, ear);
            if (usbHidDevice != null && usbHidDevice.VID == 13635 && usbHidDevice.PID == 512)
            {
                DisplayName = "nordeTia DNA系列耳机";
            }
            else if (usbHidDevice != null && usbHidDevice.VID == 13635 && usbHidDevice.PID == 513)
            {
                DisplayName = "nordeTia DNAs系列耳机";
            }
        }

        #region 灯效
        public EarphoneLEDViewModel EarphoneLEDViewModel { get; }
        #endregion

        #region 设备设置
        public EarphoneSettingsViewModel EarphoneSettingsViewModel { get; }
        #endregion

        #region 均衡器
        public EqualizerViewModel EqualizerViewModel { get; }
        #endregion
    }
}
