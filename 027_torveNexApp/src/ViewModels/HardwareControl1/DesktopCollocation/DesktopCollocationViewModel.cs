/*
 * A view model for a desktop setup page that shows pictures of the main machine, keyboard, mouse
 * and headphones, flags which peripherals are present, and gives its view an index that changes at
 * most once per calendar day. It subscribes to the event aggregator so that user-info and logout
 * messages decide IsVisibilityToHelmet. When the view loads, it copies the upload flag from
 * GameLogConfig. Init has to be called once the view is attached: it picks the index or reuses the
 * saved one, stores it in DesktopCollocationConfig and passes it to the view. Outside callers use
 * the Inited methods to push detected devices, images and names into the bound properties.
 */
using evreNia.Contracts.Audio.Enum;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using System;
using System.Windows.Media.Imaging;
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl1.DesktopCollocation
{
    public class DesktopCollocationViewModel : Screen, IHandle<UserInfoEventMessage>, IHandle<LoginOutEventMessage>
    {
        /// <summary>
        /// configManager supplies the game-log upload flag. desktopCollocationConfigManager stores
        /// the chosen index together with the time it was created.
        /// </summary>
        private IConfigManager<GameLogConfig> configManager;
        private IConfigManager<DesktopCollocationConfig> desktopCollocationConfigManager;
        private bool _isVisibilityToHelmet;
        private bool _isUploadGameData;
        private bool _isEarphone;
        private bool _isKeyboard;
        private string _deviceName;
        private string _earphoneName;
        /// <summary>
        /// The same ConstConfig.IsNoteBook flag sets the starting IsNotebook value and picks the
        /// starting main image. InitedNotebook can replace the image later but never changes this
        /// flag.
        /// </summary>
        private bool _isNotebook = ConstConfig.IsNoteBook ? true : false;
        /// <summary>
        /// These are relative resource URIs, so each image is resolved against the application's
        /// packaged resources and not the file system.
        /// </summary>
        private BitmapImage mainDevice = ConstConfig.IsNoteBook ? new BitmapImage(new Uri("/Resource/Images/HardwareControl/DesktopCollocation/Notebook.png", UriKind.Relative)) : new BitmapImage(new Uri("/Resource/Images/HardwareControl/DesktopCollocation/ColorfulComputer.png", UriKind.Relative));
        private BitmapImage keyboardDevice = new BitmapImage(new Uri("/Resource/Images/HardwareControl/DesktopCollocation/ColorfulKeyboard.png", UriKind.Relative));
        private BitmapImage mouseDevice = new BitmapImage(new Uri("/Resource/Images/HardwareControl/DesktopCollocation/ColorfulMouse.png", UriKind.Relative));
        private BitmapImage headphonesDevice = new BitmapImage(new Uri("/Resource/Images/HardwareControl/DesktopCollocation/ColorfulHeadphones.png", UriKind.Relative));

        public DesktopCollocationViewModel(IEventAggregator eventAggregator, IConfigManagerFactory configManagerFactory, IConfigManager<GameLogConfig> configManager)
        {
            // Subscribing registers both IHandle implementations. Without this call, neither
            // Handle method would run.
            eventAggregator.Subscribe(this);
            this.configManager = configManager;
            // The factory binds this manager to the per-type config path that SpecialPath returns,
            // so the index survives restarts.
            this.desktopCollocationConfigManager = configManagerFactory.CreateConfigManager<DesktopCollocationConfig>(SpecialPath.GetConfigPath<DesktopCollocationConfig>());
        }

        protected override void OnViewLoaded()
        {
            // The upload flag is read again on every view load, so it reflects the config as it is
            // at that moment.
            InitConfig();
        }

        public bool IsVisibilityToHelmet
        {
            get
            {
                return _isVisibilityToHelmet;
            }
            set
            {
                // The equality guard stops a PropertyChanged event from firing when the same value
                // is assigned again. Every setter below uses the same pattern.
                if (_isVisibilityToHelmet == value)
                    return;

                _isVisibilityToHelmet = value;
                OnPropertyChanged(nameof(IsVisibilityToHelmet));
            }
        }

        public bool IsUploadGameData
        {
            get
            {
                return _isUploadGameData;
            }
            set
            {
                if (_isUploadGameData == value)
                    return;

                _isUploadGameData = value;
                OnPropertyChanged(nameof(IsUploadGameData));
            }
        }

        private void InitConfig()
        {
            IsUploadGameData = configManager.Config.IsUploadGameData;
        }

        /// <summary>
        /// Returns 0, 1 or 2. A new value is drawn when none has been saved yet (Index is -1) or
        /// when the saved one was created on an earlier calendar day.
        /// </summary>
        private int InitConfig1()
        {
            int index = desktopCollocationConfigManager.Config.Index;
            DateTime dateTime = desktopCollocationConfigManager.Config.CreateTime;
            if (index == -1)
            {
                // Next(0, 3) excludes its upper bound, so only 0 to 2 can come out. The value is
                // saved at once, so later calls on the same day return it unchanged.
                index = new Random().Next(0, 3);
                SaveConfig(index);
            }
            else if ((DateTime.Now.Date - dateTime.Date).TotalDays >= 1)
            {
                // Only the date parts are compared. A pick created yesterday at 23:50 and checked
                // today at 00:10 gives 1 day, so a new value is drawn. One created today at 08:00
                // gives 0, so the saved value is kept. A CreateTime later than today gives a
                // negative result, which also keeps the saved value.
                index = new Random().Next(0, 3);
                SaveConfig(index);
            }
            return index;
        }

        /// <summary>
        /// Writes the index and the current time together, so the daily check in InitConfig1
        /// measures from this save, and then persists both to disk.
        /// </summary>
        private void SaveConfig(int Index)
        {
            desktopCollocationConfigManager.Config.Index = Index;
            desktopCollocationConfigManager.Config.CreateTime = DateTime.Now;
            desktopCollocationConfigManager.SaveConfig();
        }

        public bool IsEarphone
        {
            get
            {
                return _isEarphone;
            }
            set
            {
                if (_isEarphone == value)
                    return;

                _isEarphone = value;
                OnPropertyChanged(nameof(IsEarphone));
            }
        }

        public bool IsKeyboard
        {
            get
            {
                return _isKeyboard;
            }
            set
            {
                if (_isKeyboard == value)
                    return;

                _isKeyboard = value;
                OnPropertyChanged(nameof(IsKeyboard));
            }
        }

        public bool IsNotebook
        {
            get
            {
                return _isNotebook;
            }
            set
            {
                if (_isNotebook == value)
                    return;

                _isNotebook = value;
                OnPropertyChanged(nameof(IsNotebook));
            }
        }

        public BitmapImage MainDevice
        {
            get
            {
                return mainDevice;
            }
            set
            {
                // The static object.Equals also copes with null on either side before it compares
                // the images.
                if (Equals(mainDevice, value)) return;
                mainDevice = value;
                OnPropertyChanged(nameof(MainDevice));
            }
        }

        public BitmapImage KeyboardDevice
        {
            get
            {
                return keyboardDevice;
            }
            set
            {
                if (Equals(keyboardDevice, value)) return;
                keyboardDevice = value;
                OnPropertyChanged(nameof(KeyboardDevice));
            }
        }

        public BitmapImage MouseDevice
        {
            get
            {
                return mouseDevice;
            }
            set
            {
                if (Equals(mouseDevice, value)) return;
                mouseDevice = value;
                OnPropertyChanged(nameof(MouseDevice));
            }
        }

        public BitmapImage HeadphonesDevice
        {
            get
            {
                return headphonesDevice;
            }
            set
            {
                if (Equals(headphonesDevice, value)) return;
                headphonesDevice = value;
                OnPropertyChanged(nameof(HeadphonesDevice));
            }
        }

        public string DeviceName
        {
            get
            {
                return _deviceName;
            }
            set
            {
                // Ordinal comparison treats two nulls as equal and is case-sensitive, so a change
                // in letter case alone still raises the notification.
                if (string.Equals(_deviceName, value, StringComparison.Ordinal))
                    return;

                _deviceName = value;
                OnPropertyChanged(nameof(DeviceName));
            }
        }

        public string EarphoneName
        {
            get
            {
                return _earphoneName;
            }
            set
            {
                if (string.Equals(_earphoneName, value, StringComparison.Ordinal))
                    return;

                _earphoneName = value;
                OnPropertyChanged(nameof(EarphoneName));
            }
        }

        private bool _isRun = false;
        /// <summary>
        /// Stays false until Init has reached an attached view and handed it the index.
        /// </summary>
        public bool IsRun
        {
            get { return _isRun; }
            set
            {
                if (_isRun == value) return;
                _isRun = value;
                OnPropertyChanged(nameof(IsRun));
            }
        }

        public void Init()
        {
            // The index is chosen and saved before the View check, so the config is updated even
            // when no view is attached yet.
            int index = InitConfig1();
            if (View == null) return;
            // This cast assumes the attached view is DesktopCollocationView. Any other view type
            // throws InvalidCastException here.
            var view = (Views.HardwareControl1.DesktopCollocation.DesktopCollocationView)View;
            view?.SetHidden();
            // The view is hidden first and only then receives the index.
            view.Index = index;
            IsRun = true;
        }

        public void InitedEarphone(EnumAudioProduct earphoneType, System.Windows.Media.Imaging.BitmapImage headphonesDevice)
        {
            // Every product other than NoProduct counts as an earphone being present. The image is
            // replaced whatever the product type.
            IsEarphone = earphoneType != EnumAudioProduct.NoProduct;
            HeadphonesDevice = headphonesDevice;
        }

        public void InitedKeyboard(bool isKeyboard, System.Windows.Media.Imaging.BitmapImage keyboardDevice)
        {
            // Only IsKeyboard is updated here. KeyboardDevice keeps whatever image it already has.
            IsKeyboard = isKeyboard;
        }

        public void InitedNotebook(System.Windows.Media.Imaging.BitmapImage mainDevice, string deviceName)
        {
            // Sets only the main image and the device name. IsNotebook keeps the value it got from
            // ConstConfig.
            MainDevice = mainDevice;
            DeviceName = deviceName;
        }

        public void Handle(LoginOutEventMessage message)
        {
            IsVisibilityToHelmet = false;
        }

        public void Handle(UserInfoEventMessage message)
        {
            // Resetting to false first means a message without a qualifying user always hides the
            // item. It is shown only when the message is non-null and the current UserDto has a
            // UserLevel of at least 5.
            IsVisibilityToHelmet = false;

            if (message != null && ConstConfig.UserDto != null && ConstConfig.UserDto.UserLevel >= 5)
            {
                IsVisibilityToHelmet = true;
            }
        }
    }
}
