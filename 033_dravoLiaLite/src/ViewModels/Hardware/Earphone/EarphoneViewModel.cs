/*
 * Earphone page for one headset: its config, the earphone and matching microphone endpoints and the
 * matching USB HID device. The page content is not in the tree.
 */
using Stylet;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;

namespace dravoLia.Lite.ViewModels.Hardware.Earphone
{
    public class EarphoneViewModel : Screen
    {
        public EarphoneViewModel(IConfigManager<EarphoneConfig> configManager, IEventAggregator eventAggregator, nordeTiaAudioDevice ear, nordeTiaAudioDevice mic, USBHIDDevice usbHidDevice)
        {
            ConfigManager = configManager;
            Ear = ear;
            Mic = mic;
            USBHIDDevice = usbHidDevice;
        }

        public IConfigManager<EarphoneConfig> ConfigManager { get; }
        public nordeTiaAudioDevice Ear { get; }
        public nordeTiaAudioDevice Mic { get; }
        public USBHIDDevice USBHIDDevice { get; }
    }
}
