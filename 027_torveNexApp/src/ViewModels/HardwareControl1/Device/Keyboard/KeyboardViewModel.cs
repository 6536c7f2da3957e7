/*
 * Sets up a keyboard entry in the device list. The constructor asks the LED service whether the
 * keyboard has lighting and which control flag it reports, then builds the matching lighting and
 * control view models. It also requests the keyboard's image and other resources by display name
 * through the event aggregator. Two handlers take the resulting file messages: one sets the
 * thumbnail image, and the other unpacks a matching zip archive next to itself.
 */
using Castle.Core.Logging;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using torveNex.DB;
using Stylet;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows;

namespace torveNex.App.ViewModels.HardwareControl1.Device.Keyboard
{
    /// <summary>
    /// 键盘灯
    /// </summary>
    public class KeyboardViewModel : BaseDevice, IHandle<KeyboardBackgroundOutEventMessage>, IHandle<OtherOutEventMessage>
    {
        private LEDViewModel _LEDViewModel;
        /// <summary>
        /// Stays null unless the LED service reports lighting for this keyboard.
        /// </summary>
        public LEDViewModel LEDViewModel
        {
            get
            {
                return _LEDViewModel;
            }
            set
            {
                if (Equals(_LEDViewModel, value))
                {
                    return;
                }

                _LEDViewModel = value;
                OnPropertyChanged(nameof(LEDViewModel));
            }
        }

        private ControlsViewModel _KeyboardControlsViewModel;
        /// <summary>
        /// Stays null when the flag is 0 or outside 1 to 7.
        /// </summary>
        public ControlsViewModel KeyboardControlsViewModel
        {
            get
            {
                return _KeyboardControlsViewModel;
            }
            set
            {
                if (Equals(_KeyboardControlsViewModel, value))
                {
                    return;
                }

                _KeyboardControlsViewModel = value;
                OnPropertyChanged(nameof(KeyboardControlsViewModel));
            }
        }

        private ILogger logger;

        private Stylet.IEventAggregator _eventAggregator;

        public KeyboardViewModel(Stylet.IWindowManager windowManager, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, IServiceApi<ILEDAPIService> ledServiceApi, Stylet.IEventAggregator eventAggregator, ILanguageManager languageManager, evreNia_LEDCalc_LightingDeviceInfo deviceInfo)
        {
            DeviceType = BindingModels.DeviceType.Keyboard;
            _eventAggregator = eventAggregator;
            // Subscribing here is what routes the two file messages to the Handle methods below.
            eventAggregator.Subscribe(this);
            logger = logFactory.Create(GetType());
            try
            {
                DisplayName = deviceInfo.Name;
                // When the service or its wrapper is null, the null-conditional gives null, which
                // does not equal true, so no LEDViewModel is created.
                if (ledServiceApi?.Service?.Get_KeyBoardLEDState(deviceInfo.ID) == true)
                {
                    LEDViewModel = new LEDViewModel(windowManager, logFactory, configManagerFactory, ledServiceApi, deviceInfo);
                }
                // A missing service gives flag 0, which no case matches.
                int Flag = ledServiceApi?.Service?.Get_KeyBoardFlag(deviceInfo.ID) ?? 0;
                // Flags 1 and 2 share one link, and so do 3 and 4. Flags 5 and 7 pass the same
                // string, and each flag value is also passed to ControlsViewModel.
                switch (Flag)
                {
                    case 1:
                    case 2:
                        string url1 = "https://www.usevia.app/";
                        KeyboardControlsViewModel = new ControlsViewModel(configManagerFactory, languageManager, windowManager, eventAggregator, ledServiceApi, deviceInfo, Flag, url1);
                        break;

                    case 3:
                    case 4:
                        string url3 = "https://kb-driver.example";
                        KeyboardControlsViewModel = new ControlsViewModel(configManagerFactory, languageManager, windowManager, eventAggregator, ledServiceApi, deviceInfo, Flag, url3);
                        break;

                    case 5:
                        string url5 = "https://kb-portal.example/";
                        KeyboardControlsViewModel = new ControlsViewModel(configManagerFactory, languageManager, windowManager, eventAggregator, ledServiceApi, deviceInfo, Flag, url5);
                        break;

                    case 6:
                        string url6 = "https://kb-firmware.example/";
                        KeyboardControlsViewModel = new ControlsViewModel(configManagerFactory, languageManager, windowManager, eventAggregator, ledServiceApi, deviceInfo, Flag, url6);
                        break;
                    case 7:
                        string url7 = "https://kb-portal.example/";
                        KeyboardControlsViewModel = new ControlsViewModel(configManagerFactory, languageManager, windowManager, eventAggregator, ledServiceApi, deviceInfo, Flag, url7);
                        break;
                }
                // Both requests are keyed by DisplayName, and the Handle methods later match
                // returned files against that same name.
                _eventAggregator.Publish(new ClientResInEventMessage { Name = DisplayName, clientResourceEnum = ClientResourceEnum.KeyboardImage });
                _eventAggregator.Publish(new ClientResInEventMessage { Name = DisplayName, clientResourceEnum = ClientResourceEnum.Other });
            }
            catch (Exception ex)
            {

                // Any failure is logged and not rethrown. Members set before the failure keep
                // their values, and later steps are skipped.
                logger.Error(ex.ToString());
            }
        }

        public void Handle(KeyboardBackgroundOutEventMessage message)
        {
            // The file must exist and its full path must contain the display name, so a folder
            // named after the device also matches.
            if (!string.IsNullOrEmpty(message.FileUri) && File.Exists(message.FileUri) && !string.IsNullOrEmpty(DisplayName) && message.FileUri.Contains(DisplayName))
            {
                Thumbnail = message.FileUri;
                if (LEDViewModel != null)
                {
                    // The lighting page, when there is one, shows the same image as the device
                    // thumbnail.
                    LEDViewModel.DeviceImage = message.FileUri;
                }
            }
        }

        public void Handle(OtherOutEventMessage message)
        {
            // Unlike the image handler, this one matches the name against the file name only, and
            // accepts only a .zip extension in any letter case.
            if (!string.IsNullOrEmpty(message.FileUri) && File.Exists(message.FileUri) && !string.IsNullOrEmpty(DisplayName) && Path.GetFileName(message.FileUri).Contains(DisplayName)
                && Path.GetExtension(message.FileUri).ToLower() == ".zip")
            {
                // For an archive at C:\res\K1.zip with display name K1, this gives C:\res\, and
                // the check below looks for C:\res\K1.pdf.
                string strDirName = Path.GetDirectoryName(message.FileUri) + "\\";
                // An existing PDF named after the device is taken to mean the archive was already
                // unpacked, so extraction is skipped.
                if (!File.Exists(strDirName + DisplayName + ".pdf"))
                {
                    try
                    {
                        // Entry names are decoded as GBK. This overload throws if a target file
                        // already exists, and that failure, like any other, is swallowed.
                        ZipFile.ExtractToDirectory(message.FileUri, strDirName, Encoding.GetEncoding("GBK"));
                    }
                    catch (Exception)
                    { }
                }
            }
        }


    }
}
