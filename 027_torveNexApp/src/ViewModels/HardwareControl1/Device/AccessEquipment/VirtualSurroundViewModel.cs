/*
 * Binds the headset's virtual-surround on/off switch, mode and room size to the UI, and passes
 * user changes to the device when the shared manager implements IHasSurroundHeadphone. InitUI
 * reads the current device values while _isLoading is set, so those assignments update the UI
 * without writing back to the device. It runs on view load when the manager is already
 * initialised, and again from Sentry_26ViewModel after the device has been switched and
 * re-initialised.
 */
using evreNia.Contracts.Audio;
using evreNia.Contracts.Audio.Enum;
using evreNia.Contracts.Audio.Interface;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using Castle.Core.Logging;
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl1.Device.AccessEquipment
{
    public class VirtualSurroundViewModel : Screen
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IAudioDeviceManager deviceManager;
        private readonly IConfigManager<Sentry_26Config> configManager;
        private readonly ILogger logger;

        public VirtualSurroundViewModel(
            IEventAggregator eventAggregator,
            IAudioDeviceManager deviceManager,
            IConfigManager<Sentry_26Config> configManager,
            ILoggerFactory logFactory,
            Sentry_26TipsViewModel tipsViewModel
            )
        {
            this.eventAggregator = eventAggregator;
            this.deviceManager = deviceManager;
            this.configManager = configManager;
            TipsViewModel = tipsViewModel;

            this.logger = logFactory.Create(GetType());
        }

        /// <summary>
        /// True only while InitUI runs. It stops values read from the device from being written
        /// straight back to it.
        /// </summary>
        private bool _isLoading;

        private bool _enableSurroundHeadphone = false;

        private EnumSurroundHeadphoneMode _surroundHeadphoneMode;
        private EnumSurroundHeadphoneRoomSize _surroundHeadphoneRoomSize;

        public bool Enable_SurroundHeadphone
        {
            get => _enableSurroundHeadphone;
            set
            {
                if (_enableSurroundHeadphone == value)
                    return;

                // Stylet's SetAndNotify assigns the field, raises the change notification and
                // returns false when the value is already equal.
                if (!SetAndNotify(ref _enableSurroundHeadphone, value))
                    return;

                // Managers without IHasSurroundHeadphone keep only the local value. While loading,
                // the device write is skipped.
                if (!_isLoading && deviceManager is IHasSurroundHeadphone hasSurroundHeadphone)
                {
                    hasSurroundHeadphone.SetEnable_SurroundHeadphone(value);
                }
                OnPropertyChanged(nameof(Enable_SurroundHeadphone));
            }
        }

        public EnumSurroundHeadphoneMode SurroundHeadphoneMode
        {
            get => _surroundHeadphoneMode;
            set
            {
                if (_surroundHeadphoneMode == value)
                    return;

                if (!SetAndNotify(ref _surroundHeadphoneMode, value))
                    return;

                if (!_isLoading && deviceManager is IHasSurroundHeadphone hasSurroundHeadphone)
                {
                    // Sends the chosen mode to the device only for user changes, not during
                    // InitUI.
                    hasSurroundHeadphone.Set_Mode(value);
                }
                OnPropertyChanged(nameof(SurroundHeadphoneMode));
            }
        }

        public EnumSurroundHeadphoneRoomSize SurroundHeadphoneRoomSize
        {
            get => _surroundHeadphoneRoomSize;
            set
            {
                if (_surroundHeadphoneRoomSize == value)
                    return;

                if (!SetAndNotify(ref _surroundHeadphoneRoomSize, value))
                    return;

                if (!_isLoading && deviceManager is IHasSurroundHeadphone hasSurroundHeadphone)
                {
                    // Sends the chosen room size to the device only for user changes, not during
                    // InitUI.
                    hasSurroundHeadphone.Set_RoomSize_SurroundHeadphone(value);
                }
                OnPropertyChanged(nameof(SurroundHeadphoneRoomSize));
            }
        }

        /// <summary>
        /// This is the tips instance shared with the parent and the other children, so a mask
        /// change made by the parent also applies here.
        /// </summary>
        public Sentry_26TipsViewModel TipsViewModel { get; }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            // If the manager is not initialised, the properties keep their defaults until the
            // parent calls InitUI after a successful initialisation.
            if (!deviceManager.IsInit)
                return;

            InitUI();
        }

        public void InitUI()
        {
            // The finally block clears the flag even if a device getter throws. If it stayed set,
            // later user edits would never reach the device.
            _isLoading = true;
            try
            {
                if (deviceManager is IHasSurroundHeadphone hasSurroundHeadphone)
                {
                    // Values are read in the order enable, room size, mode. Each is assigned while
                    // loading, so each only raises notifications.
                    Enable_SurroundHeadphone = hasSurroundHeadphone.GetEnable_SurroundHeadphone();
                    SurroundHeadphoneRoomSize = hasSurroundHeadphone.Get_RoomSize_SurroundHeadphone();
                    SurroundHeadphoneMode = hasSurroundHeadphone.Get_Mode();
                }
            }
            finally { _isLoading = false; }
        }
    }
}
