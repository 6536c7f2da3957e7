/*
 * Runs a color-order calibration for one LED channel of a device. The user picks a channel, and
 * the channel is lit red and then green. After each test the user reports which color actually
 * appeared. Each answer is stored in ColorCompare as a seen-color to sent-color pair. The third
 * pair is inferred from the two answers and the one sent color that are left, and the result is
 * merged into the LED order config before the lighting effect is reinitialized. OderStart must be
 * called first and OrderCheck once per answer, with OrderingIndex, OrderChannelIndex and
 * ColorCompare carrying state between the calls.
 */
using System.Linq;
using System;
using MvvmDialogs;
using System.Text;
using torveNex.Contracts;
using torveNex.ConfigManager;
using torveNex.App.BindingModels;
using evreNia.Contracts.LED;
using torveNex.ConfigManager.Configs;
using torveNex.App.EventMessages;

using System.Collections.ObjectModel;
using Castle.Core.Logging;
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl1.Device
{
    /// <summary>
    /// Subscribes to language-change messages so the channel labels built in LoadDevicesData can be
    /// rebuilt in the new language.
    /// </summary>
    public class LEDOrderViewModel : Screen, IHandle<LanguageChangedEventMessage>
    {
        private readonly IWindowManager _windowManager;
        private readonly ILogger _logger;
        private readonly IConfigManager<ConfigManager.Configs.LEDOrderConfig> _config;
        private readonly IServiceApi<torveNex.Contracts.LED.ILEDAPIService> _ledServiceApi;
        private ObservableCollection<LEDOrderCustomCollection> _devices = new ObservableCollection<LEDOrderCustomCollection>();
        public ObservableCollection<LEDOrderCustomCollection> Devices { get => _devices; set { if (Equals(_devices, value)) { return; } _devices = value; OnPropertyChanged(nameof(Devices)); } }

        /// <summary>
        /// Starts true; ShowOrderPage flips it each time it is called.
        /// </summary>
        private bool _isTipPage = true;
        public bool IsTipPage { get => _isTipPage; set { if (_isTipPage == value) { return; } _isTipPage = value; OnPropertyChanged(nameof(IsTipPage)); } }
        private bool _isOrdering;
        public bool IsOrdering { get => _isOrdering; set { if (_isOrdering == value) { return; } _isOrdering = value; OnPropertyChanged(nameof(IsOrdering)); } }
        /// <summary>
        /// IsOrderingR, IsOrderingG and IsOrderingB are each true while that answer has not been
        /// given. ColorCheck clears the chosen one, and LastColorCheck gives the leftover mapping
        /// to the flag still set.
        /// </summary>
        private bool _isOrderingR;
        public bool IsOrderingR { get => _isOrderingR; set { if (_isOrderingR == value) { return; } _isOrderingR = value; OnPropertyChanged(nameof(IsOrderingR)); } }
        private bool _isOrderingG;
        public bool IsOrderingG { get => _isOrderingG; set { if (_isOrderingG == value) { return; } _isOrderingG = value; OnPropertyChanged(nameof(IsOrderingG)); } }
        private bool _isOrderingB;
        public bool IsOrderingB { get => _isOrderingB; set { if (_isOrderingB == value) { return; } _isOrderingB = value; OnPropertyChanged(nameof(IsOrderingB)); } }
        /// <summary>
        /// Set to 1 while red is shown and 2 while green is shown. Reaching 3 completes the run,
        /// and 0 means no test is running.
        /// </summary>
        private int _orderingIndex;
        public int OrderingIndex { get => _orderingIndex; set { if (_orderingIndex == value) { return; } _orderingIndex = value; OnPropertyChanged(nameof(OrderingIndex)); } }

        /// <summary>
        /// The device whose DeviceID equals _id. It stays a fresh empty instance if nothing matched
        /// or the device type is not one of the three queried.
        /// </summary>
        private evreNia.Contracts.LED.nordeTiaLEDDevice DevicesInfo;



        /// <summary>
        /// Position in Devices of the channel under test. It is passed to SetOrderTest and saved as
        /// ChannelInfo.Index.
        /// </summary>
        private int OrderChannelIndex;

        /// <summary>
        /// Key is the color the user saw, and value is the color that was sent. For example, if red
        /// is sent and the user reports green, the entry is "g" → "r".
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> ColorCompare = new System.Collections.Generic.Dictionary<string, string>();
        private DeviceType _deviceType = DeviceType.MotherBoard;

        public LEDOrderViewModel(
            IWindowManager windowManager, IEventAggregator eventAggregator, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, IServiceApi<torveNex.Contracts.LED.ILEDAPIService> ledServiceApi,
            DeviceType deviceType, string id)
        {
            _windowManager = windowManager;
            this._logger = logFactory.Create(this.GetType());
            this._ledServiceApi = ledServiceApi;
            this._deviceType = deviceType;
            // Must be set before LoadDevices below, because the device lookup compares each
            // DeviceID against _id.
            this._id = id;
            eventAggregator.Subscribe(this);
            _config = configManagerFactory.CreateConfigManager<ConfigManager.Configs.LEDOrderConfig>(torveNex.SpecialPath.GetConfigPath<ConfigManager.Configs.LEDOrderConfig>(""));
            // Fills Devices during construction, so the channel list is ready before the view
            // binds.
            LoadDevices(deviceType);
        }
        /// <summary>
        /// Begins a calibration run on the channel at index. The other channels are locked via
        /// CheckIn, the prompt is shown, and the red test is lit.
        /// </summary>
        public void OderStart(int index)
        {
            IsOrdering = true;
            IsOrderingR = true;
            IsOrderingG = true;
            IsOrderingB = true;
            // An OrderingIndex of 1 makes LightingTest send red.
            OrderingIndex = 0 + 1;
            CheckIn(index);
            WindowManagerEx.ShowMessageBoxEx(_windowManager, Language.LEDOrder_BS003 + " " + Devices[index].ViewChannelName + " " + Language.LEDOrder_BS004, "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None, System.Windows.MessageBoxResult.None, System.Windows.MessageBoxResult.None, default, default, 430);
            // OrderChannelIndex must be set before LightingTest, which targets that channel.
            OrderChannelIndex = index;
            // A fresh dictionary is needed because ColorCheck and LastColorCheck use Add, which
            // would collide with keys left from an earlier run.
            ColorCompare = new System.Collections.Generic.Dictionary<string, string>();
            LightingTest();
        }
        /// <summary>
        /// Receives the user's answer for the color just shown.
        /// </summary>
        public void OrderCheck(string rgbIndex)
        {
            if (rgbIndex == "r")
            {
                ColorCheck(rgbIndex);
            }
            else if (rgbIndex == "g")
            {
                ColorCheck(rgbIndex);
            }
            else if (rgbIndex == "b")
            {
                ColorCheck(rgbIndex);
            }
            else
            {
                // Any value other than "r", "g" or "b" aborts the run. State is reset, every
                // channel is re-enabled, nothing is saved, and the lighting is reinitialized.
                IsOrdering = false;
                IsOrderingR = false;
                IsOrderingG = false;
                IsOrderingB = false;
                OrderingIndex = 0;
                CheckOut();
                WindowManagerEx.ShowMessageBoxEx(_windowManager, Language.LEDOrder_BS005, "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None, System.Windows.MessageBoxResult.None, System.Windows.MessageBoxResult.None, default, default, 430);
                ReloadLED();
                return;
            }
            // The first answer moves the index to 2, so LightingTest shows green. The second
            // answer moves it to 3, where LightingTest sends nothing and the block below finishes
            // the run.
            OrderingIndex += 1;
            LightingTest();
            if (OrderingIndex >= 0 + 3)
            {
                // Adds the third mapping, which must exist before the summary and SaveConfig read
                // all three keys.
                LastColorCheck();
                IsOrdering = false;
                IsOrderingR = false;
                IsOrderingG = false;
                IsOrderingB = false;
                OrderingIndex = 0;
                StringBuilder builder = new StringBuilder();
                // Builds one line per seen color, each showing the sent color it maps to. For
                // example, "R : G" means green was sent when red was seen.
                for (var i = 0; i < 3; i++)
                {
                    if (i == 0)
                    {
                        builder.AppendLine("R : " + ColorCompare["r"].ToUpper());
                    }
                    else if (i == 1)
                    {
                        builder.AppendLine("G : " + ColorCompare["g"].ToUpper());
                    }
                    else if (i == 2)
                    {
                        builder.AppendLine("B : " + ColorCompare["b"].ToUpper());
                    }
                }
                CheckOut();
                // Saved only on a completed run; CheckOut first re-enables the channel list.
                SaveConfig();
                WindowManagerEx.ShowMessageBoxEx(_windowManager, string.Format("{0} {1}\r{2}\r{3}", Devices[OrderChannelIndex].ViewChannelName, Language.LEDOrder_BS006, Language.LEDOrder_BS007, builder), "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None, System.Windows.MessageBoxResult.None, System.Windows.MessageBoxResult.None, default, default, 430);
                ReloadLED();
            }
        }
        /// <summary>
        /// Queries the LED service for all devices of the given category and keeps the one matching
        /// _id.
        /// </summary>
        public void LoadDevices(DeviceType deviceType)
        {
            DevicesInfo = new evreNia.Contracts.LED.nordeTiaLEDDevice();

            evreNia.Contracts.LED.nordeTiaLEDDevice[] deviceInfos = new evreNia.Contracts.LED.nordeTiaLEDDevice[] { };
            if (deviceType == DeviceType.MotherBoard || deviceType == DeviceType.ControlBox || deviceType == DeviceType.USBLED)
            {
                if (deviceType == DeviceType.MotherBoard)
                {
                    // The three queries differ only in device category; every other device type
                    // leaves deviceInfos empty.
                    deviceInfos = _ledServiceApi.Service.GetiGameMBoardSpaceCalc();
                }
                else if (deviceType == DeviceType.ControlBox)
                {
                    deviceInfos = _ledServiceApi.Service.GetiGameControlBoxSpaceCalc();
                }
                else if (deviceType == DeviceType.USBLED)
                {
                    deviceInfos = _ledServiceApi.Service.GetiGameUSBLEDSpaceCalc();
                }
                // The first device with a matching DeviceID wins.
                for (int i = 0; i < deviceInfos.Length; i++)
                {
                    if (deviceInfos[i].DeviceID == this._id)
                    {
                        DevicesInfo = deviceInfos[i];
                        break;
                    }
                }
                // Runs only for the three queried types. For any other type, Devices keeps its
                // current contents.
                LoadDevicesData();
            }
        }
        /// <summary>
        /// Rebuilds Devices with one entry per channel, up to ChannelCount, in channel order.
        /// Handle relies on this order.
        /// </summary>
        private void LoadDevicesData()
        {
            Devices.Clear();
            for (int i = 0; i < this.DevicesInfo.ChannelCount; i++)
            {
                LEDOrderCustomCollection device = new LEDOrderCustomCollection
                {
                    Index = i,
                };
                if (DevicesInfo.DeviceType == evreNia.Contracts.LED.nordeTiaLEDDeviceType.nordeTiaLEDDeviceType_MotherBoard)
                {
                    byte[] byteArray = DevicesInfo.Channel[i].Name;
                    // The name is a NUL-terminated byte buffer. Bytes 'A', 'B', 0, 'x' decode to
                    // "AB", and a buffer with no 0 is decoded whole.
                    int nullIndex = Array.IndexOf(byteArray, (byte)0);
                    string nameStr = System.Text.Encoding.ASCII.GetString(byteArray, 0, nullIndex >= 0 ? nullIndex : byteArray.Length);
                    device.ViewChannelName = Language.LEDOrder_BS002 + "( " + nameStr + " )";
                }
                else if (DevicesInfo.DeviceType == evreNia.Contracts.LED.nordeTiaLEDDeviceType.nordeTiaLEDDeviceType_USBLED)
                {
                    device.ViewChannelName = string.Format("{0}( {1} )", Language.LEDOrder_BS001, device.Index + 1);
                }
                else if (DevicesInfo.DeviceType == evreNia.Contracts.LED.nordeTiaLEDDeviceType.nordeTiaLEDDeviceType_nordeTiaController)
                {
                    // This label is not localized, and Handle does not rebuild it.
                    device.ViewChannelName = string.Format("USB( {0} )", device.Index + 1);
                }
                Devices.Add(device);
            }
        }
        public void ShowOrderPage()
        {
            IsTipPage = !IsTipPage;
        }
        /// <summary>
        /// Sends one test pattern to OrderChannelIndex at full brightness. Red is sent for index 1
        /// and green for index 2; any other index sends nothing.
        /// </summary>
        private void LightingTest()
        {
            evreNia.Contracts.LED.nordeTiaEasyCalc_LEDParameter Parameter = new evreNia.Contracts.LED.nordeTiaEasyCalc_LEDParameter()
            {
                Brightness = 255f,
                Color = new evreNia.Contracts.LED.RGB()
                {
                    R = 0,
                },
                Speed = 5,
                Direction = 0,
                LEDType = evreNia.Contracts.LED.nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LEDType_SIGN,
                LEDCount = 100,
                Sensitivity = 10,
            };

            if (OrderingIndex == 1)
            {
                Parameter.Color.R = 255;
                _ledServiceApi.Service.SetOrderTest(DevicesInfo.DeviceID, OrderChannelIndex, Parameter);
            }
            else if (OrderingIndex == 2)
            {
                Parameter.Color.G = 255;
                _ledServiceApi.Service.SetOrderTest(DevicesInfo.DeviceID, OrderChannelIndex, Parameter);
            }
        }
        /// <summary>
        /// Clears the flag for the answered color. It then records that the answered color was
        /// produced by the color sent in this step: red at index 1, green at index 2.
        /// </summary>
        private void ColorCheck(string rgbIndex)
        {
            if (rgbIndex == "r")
            {
                IsOrderingR = false;
            }
            else if (rgbIndex == "g")
            {
                IsOrderingG = false;
            }
            else if (rgbIndex == "b")
            {
                IsOrderingB = false;
            }

            // OrderingIndex has not been advanced yet when this runs, so it still names the color
            // being shown.
            if (OrderingIndex == 1)
            {
                ColorCompare.Add(rgbIndex, "r");
            }
            else if (OrderingIndex == 2)
            {
                ColorCompare.Add(rgbIndex, "g");
            }
        }
        /// <summary>
        /// Infers the third mapping. The unused sent color goes to the answer flag that is still
        /// set.
        /// </summary>
        private void LastColorCheck()
        {
            bool hasR = false;
            bool hasG = false;
            bool hasB = false;

            string lastStringColor = "";
            foreach (var item in ColorCompare)
            {
                if (item.Value == "r")
                {
                    hasR = true;
                }
                else if (item.Value == "g")
                {
                    hasG = true;
                }
                else if (item.Value == "b")
                {
                    hasB = true;
                }
            }

            // Example: if the values are "r" and "g", then "b" is the missing sent color.
            if (!hasR)
            {
                lastStringColor = "r";
            }
            else if (!hasG)
            {
                lastStringColor = "g";
            }
            else if (!hasB)
            {
                lastStringColor = "b";
            }

            // Continuing the example: if answers "g" and "r" were given, only IsOrderingB is still
            // true, so "b" → "b" is added.
            if (IsOrderingR)
            {
                ColorCompare.Add("r", lastStringColor);
            }
            else if (IsOrderingG)
            {
                ColorCompare.Add("g", lastStringColor);
            }
            else if (IsOrderingB)
            {
                ColorCompare.Add("b", lastStringColor);
            }
        }
        /// <summary>
        /// Locks every channel entry for a run. When index is 0 or more, only that entry is marked
        /// as ordering.
        /// </summary>
        private void CheckIn(int index = -1)
        {
            if (index >= 0)
            {
                for (int i = 0; i < Devices.Count; i++)
                {
                    Devices[i].IsEnable = false;
                    Devices[i].IsOrdering = index == i ? true : false;
                }
            }
            else
            {
                for (int i = 0; i < Devices.Count; i++)
                {
                    Devices[i].IsEnable = false;
                }
            }
        }
        /// <summary>
        /// Undoes CheckIn: every channel is enabled again and none is marked as ordering.
        /// </summary>
        private void CheckOut()
        {
            for (int i = 0; i < Devices.Count; i++)
            {
                Devices[i].IsEnable = true;
                Devices[i].IsOrdering = false;
            }
        }
        /// <summary>
        /// Reinitializes the lighting effect on the device after a test, whether it was completed
        /// or aborted.
        /// </summary>
        private void ReloadLED()
        {
            this._ledServiceApi.Service.InitLightingEffect();
        }
        private void ReloadConfig()
        {
            this._config.LoadConfig();
        }
        /// <summary>
        /// Merges the completed mapping into the LED order config, keyed by device ID and then by
        /// channel index.
        /// </summary>
        private void SaveConfig()
        {
            var deviceOrderConfig = new DeviceOrderModel();
            deviceOrderConfig.DeviceID = DevicesInfo.DeviceID;
            // Multi-channel is true only for motherboard and USB LED devices.
            deviceOrderConfig.IsMultiChannel = DevicesInfo.DeviceType == evreNia.Contracts.LED.nordeTiaLEDDeviceType.nordeTiaLEDDeviceType_MotherBoard || DevicesInfo.DeviceType == evreNia.Contracts.LED.nordeTiaLEDDeviceType.nordeTiaLEDDeviceType_USBLED;

            var channelInfo = new ChannelInfo()
            {
                Index = OrderChannelIndex,
                R = this.ColorCompare["r"],
                G = this.ColorCompare["g"],
                B = this.ColorCompare["b"],
            };
            // Reloads from storage before editing, so the save builds on the latest stored config.
            ReloadConfig();
            var deviceOrders = _config.Config.DeviceOrders;

            var deviceOrderConfigItem = deviceOrders.Where(p => p.DeviceID == DevicesInfo.DeviceID).FirstOrDefault();
            // A new device entry is added only when none has this DeviceID. Its IsMultiChannel
            // value is therefore set only on first save.
            if (deviceOrderConfigItem == null)
            {
                deviceOrderConfigItem = deviceOrderConfig;
                deviceOrders.Add(deviceOrderConfigItem);
            }
            // An existing channel entry gets its R, G and B overwritten; otherwise the new
            // ChannelInfo is appended.
            var channelInfoItem = deviceOrderConfigItem.DeviceChannel.Where(p => p.Index == OrderChannelIndex).FirstOrDefault();

            if (channelInfoItem != null)
            {
                channelInfoItem.R = this.ColorCompare["r"];
                channelInfoItem.G = this.ColorCompare["g"];
                channelInfoItem.B = this.ColorCompare["b"];
            }
            else
            {
                deviceOrderConfigItem.DeviceChannel.Add(channelInfo);
            }
            _config.SaveConfig();
        }

        private string _id;
        /// <summary>
        /// Rebuilds the motherboard and USB LED labels in the current language. Devices[i] is
        /// paired with DevicesInfo.Channel[i], which matches the order LoadDevicesData created.
        /// </summary>
        public void Handle(LanguageChangedEventMessage message)
        {
            for (int i = 0; i < this.Devices.Count; i++)
            {
                if (this.DevicesInfo.DeviceType == evreNia.Contracts.LED.nordeTiaLEDDeviceType.nordeTiaLEDDeviceType_MotherBoard)
                {
                    byte[] byteArray = this.DevicesInfo.Channel[i].Name;
                    int nullIndex = Array.IndexOf(byteArray, (byte)0);
                    string nameStr = System.Text.Encoding.ASCII.GetString(byteArray, 0, nullIndex >= 0 ? nullIndex : byteArray.Length);
                    this.Devices[i].ViewChannelName = Language.LEDOrder_BS002 + "( " + nameStr + " )";
                }
                else if (this.DevicesInfo.DeviceType == evreNia.Contracts.LED.nordeTiaLEDDeviceType.nordeTiaLEDDeviceType_USBLED)
                {
                    this.Devices[i].ViewChannelName = string.Format("{0}( {1} )", Language.LEDOrder_BS001, Devices[i].Index + 1);
                }
            }
        }
    }
}
