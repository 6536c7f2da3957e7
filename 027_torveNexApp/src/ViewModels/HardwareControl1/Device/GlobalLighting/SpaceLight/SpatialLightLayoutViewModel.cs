/*
 * Builds the spatial lighting layout: it collects the LED channels the LED service reports for
 * graphics cards, motherboards, memory, controllers, keyboards and USB devices, and places them on
 * a 0 to 100 grid. Loaded runs once per instance. It restores each channel's position, sort,
 * colours and checked state from SpaceLightConfig, or lays out default positions and saves them
 * when no layout is stored. AddEquipment keeps GridEquipmentLighModels matched to the checked
 * channels. GetLEDDataParameters turns the checked channels into point lists shifted to the corner
 * of their bounding box, which GetMinRect finds. Both collections stay null until Loaded has run,
 * so the other members rely on that call coming first.
 */
using Castle.Core.Logging;
using evreNia.Contracts;
using evreNia.Contracts.LED;
using torveNex.App.BindingModels;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using Stylet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace torveNex.App.ViewModels.HardwareControl1.Device.GlobalLighting.SpaceLight
{

    /// <summary>
    /// Receives LanguageHandover messages through the event aggregator, which the constructor
    /// subscribes it to, and renames some channels when the language changes.
    /// </summary>
    public class SpatialLightLayoutViewModel : Screen, IHandle<LanguageHandover>
    {
        /// <summary>
        /// Shared point list. GetMinRect clears and refills it with grid coordinates, then
        /// GetLEDDataParameters clears it again and refills it with the shifted coordinates. After
        /// a full export it holds only the points of that export.
        /// </summary>
        public List<nordeTiaSpaceCalc_Point> LEDRGBDatas = new List<nordeTiaSpaceCalc_Point>();

        private IServiceApi<torveNex.Contracts.LED.ILEDAPIService> ledServiceApi;

        private IWindowManager windowManager;

        private ILogger logger;

        private IConfigManager<SpaceLightConfig> SpaceLightConfig;

        private ILanguageManager languageManager;

        /// <summary>
        /// The layout read from SpaceLightConfig by InitConfig. It stays null when the stored list
        /// is null or empty, and Loaded then takes the default-layout path.
        /// </summary>
        private List<SpaceLightModel> SpaceLightModels;

        /// <summary>
        /// Child view model that LEDBeta hands a single channel to. The constructor creates it
        /// once, with the same service, window manager and logger.
        /// </summary>
        private LEDBetaViewModel _LEDBetaViewModel;
        public LEDBetaViewModel LEDBetaViewModel
        {
            get { return _LEDBetaViewModel; }
            set
            {
                if (Equals(_LEDBetaViewModel, value)) return;
                _LEDBetaViewModel = value;
                NotifyOfPropertyChange(() => LEDBetaViewModel);
            }
        }

        /// <summary>
        /// Every LED channel found by Loaded, checked or not. SaveConfig writes all of them, and
        /// AddEquipment and LEDBeta look channels up here by Id.
        /// </summary>
        private BindableCollection<EquipmentLighModel> _EquipmentLighModels;
        public BindableCollection<EquipmentLighModel> EquipmentLighModels
        {
            get { return _EquipmentLighModels; }
            set
            {
                if (Equals(_EquipmentLighModels, value)) return;
                _EquipmentLighModels = value;
                NotifyOfPropertyChange(() => EquipmentLighModels);
            }
        }

        /// <summary>
        /// The checked subset of EquipmentLighModels, holding the same object instances. GetMinRect
        /// and GetLEDDataParameters read only this collection, so a channel leaves the export as
        /// soon as it is removed here.
        /// </summary>
        private BindableCollection<EquipmentLighModel> _GridEquipmentLighModels;
        public BindableCollection<EquipmentLighModel> GridEquipmentLighModels
        {
            get { return _GridEquipmentLighModels; }
            set
            {
                if (Equals(_GridEquipmentLighModels, value)) return;
                _GridEquipmentLighModels = value;
                NotifyOfPropertyChange(() => GridEquipmentLighModels);
            }
        }
        /// <summary>
        /// Set at the very end of Loaded, so a second view load, or a second direct call, does not
        /// rebuild the lists or add channels twice.
        /// </summary>
        private bool Init = false;

        public SpatialLightLayoutViewModel(IEventAggregator eventAggregator, ILanguageManager languageManager,
            IServiceApi<torveNex.Contracts.LED.ILEDAPIService> ledServiceApi, IWindowManager windowManager, ILoggerFactory logFactory,
            IConfigManagerFactory configManagerFactory, IConfigManager<SpaceLightConfig> SpaceLightConfig)
        {
            // Subscribing registers Handle for LanguageHandover messages.
            eventAggregator.Subscribe(this);

            this.logger = logFactory.Create(GetType());

            this.ledServiceApi = ledServiceApi;

            this.windowManager = windowManager;

            this.languageManager = languageManager;

            this.SpaceLightConfig = SpaceLightConfig;

            LEDBetaViewModel = new LEDBetaViewModel(ledServiceApi, windowManager, logger);
        }

        /// <summary>
        /// A view that loads again after the first successful Loaded keeps the existing collections
        /// and their edits.
        /// </summary>
        protected override void OnViewLoaded()
        {
            if (!Init)
            {
                Loaded();
            }
        }
        /// <summary>
        /// Fills EquipmentLighModels one device family at a time, in a fixed order: GPU,
        /// motherboard, DRAM, control box, keyboard, USB. It then applies either the stored layout
        /// or the defaults. When ledServiceApi is null, no channels are added, but the config step
        /// still runs on the empty lists.
        /// </summary>
        public void Loaded()
        {
            if (!Init)
            {
                EquipmentLighModels = new BindableCollection<EquipmentLighModel>();
                GridEquipmentLighModels = new BindableCollection<EquipmentLighModel>();

                // The language is checked once here, so names use Chinese prefixes only when
                // CurrentLanguage is exactly "zh-CN". Any other culture gets the English prefixes.
                var res = this.languageManager.CurrentLanguage == "zh-CN" ? true : false;

                //显卡
                if (ledServiceApi != null)
                {
                    nordeTiaLEDDevice[] nordeTiaGCardDevices = null;

                    // The array starts as null and is only replaced if the lambda runs and the
                    // service returns a value. The null check below covers a call that assigns
                    // nothing.
                    ExceptionTool.ServiceFuncExcute(windowManager, logger, () => { nordeTiaGCardDevices = ledServiceApi.Service.GetiGameGCardSpaceCalc(); });

                    // This counter numbers GPU channels across all cards, starting at 1. For
                    // example, two cards with two channels each give GPU_1 to GPU_4.
                    int i = 1;

                    if (nordeTiaGCardDevices != null)
                    {
                        foreach (var item in nordeTiaGCardDevices)
                        {
                            // Only the first ChannelCount entries of Channel are read. A device
                            // reporting zero channels adds nothing.
                            if (item.ChannelCount > 0)
                            {
                                for (int j = 0; j < item.ChannelCount; j++)
                                {
                                    var nordeTiaLEDChannel = item.Channel[j];

                                    EquipmentLighModel EquipmentLighModel = new EquipmentLighModel();
                                    // The Id is the device ID concatenated with the channel
                                    // index's text. It is the key used to match stored layouts,
                                    // AddEquipment and LEDBeta calls, and exported DeviceId
                                    // values.
                                    EquipmentLighModel.Id = item.DeviceID + nordeTiaLEDChannel.ChannelIndex.ToString();
                                    EquipmentLighModel.Index = nordeTiaLEDChannel.ChannelIndex;
                                    EquipmentLighModel.EquipmentName = (res ? "显卡_" : "GPU_") + i.ToString();
                                    EquipmentLighModel.DeviceType = evreNia_DeviceType.GPU;
                                    EquipmentLighModel.LEDMaxCount = nordeTiaLEDChannel.MaxLength;
                                    EquipmentLighModel.LEDCount = nordeTiaLEDChannel.Length;
                                    // Every new channel starts as a horizontal strip. The stored
                                    // layout or the default-layout switch below may change this.
                                    EquipmentLighModel.LEDSort = (int)LEDSort.Horizontal;
                                    EquipmentLighModel.StrokeColor = System.Windows.Media.Colors.Red;
                                    EquipmentLighModels.Add(EquipmentLighModel);
                                    i++;
                                }
                            }
                        }
                    }

                    //主板
                    nordeTiaLEDDevice[] MBoardDevices = null;

                    ExceptionTool.ServiceFuncExcute(windowManager, logger, () => { MBoardDevices = ledServiceApi.Service.GetiGameMBoardSpaceCalc(); });

                    if (MBoardDevices != null)
                    {
                        // Motherboard channels take their name from the channel's own Name bytes
                        // rather than from the counter, which keeps counting up from the GPU loop
                        // without being used here.
                        string HttpMBoard = res ? "主板_" : "MBoard_";

                        foreach (var item in MBoardDevices)
                        {
                            if (item.ChannelCount > 0)
                            {
                                for (int j = 0; j < item.ChannelCount; j++)
                                {
                                    var nordeTiaLEDChannel = item.Channel[j];

                                    EquipmentLighModel EquipmentLighModel = new EquipmentLighModel();
                                    EquipmentLighModel.Id = item.DeviceID + nordeTiaLEDChannel.ChannelIndex.ToString();
                                    EquipmentLighModel.Index = nordeTiaLEDChannel.ChannelIndex;
                                    byte[] bytes = item.Channel[j].Name;
                                    // The name is decoded as ASCII up to the first zero byte, or
                                    // over the whole array when there is none.
                                    int nullIndex = Array.IndexOf(bytes, (byte)0);
                                    var name = System.Text.Encoding.ASCII.GetString(bytes, 0, nullIndex >= 0 ? nullIndex : bytes.Length);
                                    EquipmentLighModel.EquipmentName = HttpMBoard + name.Trim('\0');
                                    EquipmentLighModel.DeviceType = evreNia_DeviceType.MBoardLED;
                                    EquipmentLighModel.LEDMaxCount = nordeTiaLEDChannel.MaxLength;
                                    EquipmentLighModel.LEDCount = nordeTiaLEDChannel.Length;
                                    EquipmentLighModel.LEDSort = (int)LEDSort.Horizontal;
                                    EquipmentLighModel.StrokeColor = System.Windows.Media.Colors.Yellow;
                                    EquipmentLighModels.Add(EquipmentLighModel);
                                    i++;
                                }
                            }
                        }
                    }

                    //内存条
                    nordeTiaLEDDevice[] nordeTiaDRAM_Devices = null;

                    ExceptionTool.ServiceFuncExcute(windowManager, logger, () => { nordeTiaDRAM_Devices = ledServiceApi.Service.GetiGameDRAMSpaceCalc(); });

                    if (nordeTiaDRAM_Devices != null)
                    {
                        // Memory numbering restarts at 1, independent of how many GPU channels
                        // came before.
                        i = 1;

                        string HttpDRAM = res ? "内存条_" : "Mem_";

                        foreach (var item in nordeTiaDRAM_Devices)
                        {
                            if (item.ChannelCount > 0)
                            {
                                for (int j = 0; j < item.ChannelCount; j++)
                                {
                                    var nordeTiaLEDChannel = item.Channel[j];

                                    EquipmentLighModel EquipmentLighModel = new EquipmentLighModel();
                                    EquipmentLighModel.Id = item.DeviceID + nordeTiaLEDChannel.ChannelIndex.ToString();
                                    EquipmentLighModel.Index = nordeTiaLEDChannel.ChannelIndex;
                                    EquipmentLighModel.EquipmentName = HttpDRAM + i.ToString();
                                    EquipmentLighModel.DeviceType = evreNia_DeviceType.DRAM;
                                    EquipmentLighModel.LEDMaxCount = nordeTiaLEDChannel.MaxLength;
                                    EquipmentLighModel.LEDCount = nordeTiaLEDChannel.Length;
                                    EquipmentLighModel.LEDSort = (int)LEDSort.Horizontal;
                                    EquipmentLighModel.StrokeColor = System.Windows.Media.Colors.Blue;
                                    EquipmentLighModels.Add(EquipmentLighModel);
                                    i++;
                                }
                            }
                        }
                    }

                    //控制器
                    nordeTiaLEDDevice[] nordeTiaControlBox_Devices = null;

                    ExceptionTool.ServiceFuncExcute(windowManager, logger, () => { nordeTiaControlBox_Devices = ledServiceApi.Service.GetiGameControlBoxSpaceCalc(); });

                    if (nordeTiaControlBox_Devices != null)
                    {
                        // The control box counter starts at 0, and names add 1, so the first one
                        // is ControlBox_1.
                        i = 0;

                        string HttpControlBox = res ? "控制器_" : "ControlBox_";

                        foreach (var item in nordeTiaControlBox_Devices)
                        {
                            if (item.ChannelCount > 0)
                            {
                                for (int j = 0; j < item.ChannelCount; j++)
                                {
                                    var nordeTiaLEDChannel = item.Channel[j];

                                    EquipmentLighModel EquipmentLighModel = new EquipmentLighModel();
                                    EquipmentLighModel.Id = item.DeviceID + nordeTiaLEDChannel.ChannelIndex.ToString();
                                    // IsSupport is set to true for control box and USB channels
                                    // and false for keyboard channels. GPU, motherboard and memory
                                    // channels never set it in this method.
                                    EquipmentLighModel.IsSupport = true;
                                    EquipmentLighModel.Index = nordeTiaLEDChannel.ChannelIndex;
                                    EquipmentLighModel.EquipmentName = HttpControlBox + (i + 1).ToString();
                                    EquipmentLighModel.DeviceType = evreNia_DeviceType.ControlBox;
                                    EquipmentLighModel.LEDMaxCount = nordeTiaLEDChannel.MaxLength;
                                    EquipmentLighModel.LEDCount = nordeTiaLEDChannel.Length;
                                    EquipmentLighModel.LEDSort = (int)LEDSort.Horizontal;
                                    EquipmentLighModel.StrokeColor = System.Windows.Media.Colors.Cornsilk;

                                    EquipmentLighModels.Add(EquipmentLighModel);
                                    i++;
                                }
                            }
                        }
                    }

                    //键盘
                    nordeTiaLEDDevice[] nordeTiaKeyBoard_Devices = null;

                    ExceptionTool.ServiceFuncExcute(windowManager, logger, () => { nordeTiaKeyBoard_Devices = ledServiceApi.Service.GetiGameKeyBoardSpaceCalc(); });

                    if (nordeTiaKeyBoard_Devices != null)
                    {
                        // Keyboards use the same 0-based counter plus 1 in the name, giving
                        // KeyBoard_1, KeyBoard_2 and so on.
                        i = 0;

                        string HttpKeyBoard = res ? "键盘_" : "KeyBoard_";

                        foreach (var item in nordeTiaKeyBoard_Devices)
                        {
                            if (item.ChannelCount > 0)
                            {
                                for (int j = 0; j < item.ChannelCount; j++)
                                {
                                    var nordeTiaLEDChannel = item.Channel[j];

                                    EquipmentLighModel EquipmentLighModel = new EquipmentLighModel();
                                    EquipmentLighModel.Id = item.DeviceID + nordeTiaLEDChannel.ChannelIndex.ToString();
                                    EquipmentLighModel.IsSupport = false;
                                    EquipmentLighModel.Index = nordeTiaLEDChannel.ChannelIndex;
                                    EquipmentLighModel.EquipmentName = HttpKeyBoard + (i + 1).ToString();
                                    EquipmentLighModel.DeviceType = evreNia_DeviceType.KeyboardLED;
                                    EquipmentLighModel.LEDMaxCount = nordeTiaLEDChannel.MaxLength;
                                    EquipmentLighModel.LEDCount = nordeTiaLEDChannel.Length;
                                    EquipmentLighModel.LEDSort = (int)LEDSort.Horizontal;
                                    EquipmentLighModel.StrokeColor = System.Windows.Media.Colors.LightSeaGreen;

                                    EquipmentLighModels.Add(EquipmentLighModel);

                                    i++;
                                }
                            }
                        }
                    }


                    //USB设备
                    nordeTiaLEDDevice[] USBLEDDevices = null;

                    ExceptionTool.ServiceFuncExcute(windowManager, logger, () => { USBLEDDevices = ledServiceApi.Service.GetiGameUSBLEDSpaceCalc(); });

                    if (USBLEDDevices != null)
                    {
                        // USB numbering starts at 0 and the counter is appended without adding 1,
                        // so names run USB_0, USB_1. The decoded channel name is not used in the
                        // name.
                        i = 0;

                        var USBStr = res ? "USB_" : "USB_";

                        foreach (var item in USBLEDDevices)
                        {
                            if (item.ChannelCount > 0)
                            {
                                for (int j = 0; j < item.ChannelCount; j++)
                                {
                                    var nordeTiaLEDChannel = item.Channel[j];

                                    EquipmentLighModel EquipmentLighModel = new EquipmentLighModel();
                                    EquipmentLighModel.Id = item.DeviceID + nordeTiaLEDChannel.ChannelIndex.ToString();
                                    EquipmentLighModel.Index = nordeTiaLEDChannel.ChannelIndex;
                                    byte[] bytes = item.Channel[j].Name;
                                    int nullIndex = Array.IndexOf(bytes, (byte)0);
                                    var name = System.Text.Encoding.ASCII.GetString(bytes, 0, nullIndex >= 0 ? nullIndex : bytes.Length);
                                    EquipmentLighModel.IsSupport = true;
                                    EquipmentLighModel.EquipmentName =  USBStr  + i;
                                    EquipmentLighModel.DeviceType = evreNia_DeviceType.USBLED;
                                    EquipmentLighModel.LEDMaxCount = nordeTiaLEDChannel.MaxLength;
                                    EquipmentLighModel.LEDCount = nordeTiaLEDChannel.Length;
                                    EquipmentLighModel.LEDSort = (int)LEDSort.Horizontal;
                                    EquipmentLighModel.StrokeColor = System.Windows.Media.Colors.Yellow;
                                    EquipmentLighModels.Add(EquipmentLighModel);
                                    i++;
                                }
                            }
                        }
                    }
                }

                // InitConfig must run after the device lists are built and before the branch
                // below, because it sets SpaceLightModels, which decides which path is taken.
                InitConfig();

                if (SpaceLightModels != null && SpaceLightModels.Count > 0)
                {
                    foreach (var item in SpaceLightModels)
                    {
                        // A stored entry is applied only when exactly one current channel has its
                        // Id. Entries for devices that are gone, or Ids matching several channels,
                        // are skipped. Channels with no stored entry keep their defaults and are
                        // not added to the grid.
                        var EquipmentLighModelList = EquipmentLighModels.Where(e => e.Id == item.Id).ToList();

                        if (EquipmentLighModelList.Count == 1)
                        {
                            var EquipmentLighModel = EquipmentLighModelList.FirstOrDefault();
                            if (EquipmentLighModel != null)
                            {
                                EquipmentLighModel.LEDSort = item.LEDSort;
                                // A negative stored sort value falls back to Horizontal.
                                if (EquipmentLighModel.LEDSort < 0)
                                {
                                    EquipmentLighModel.LEDSort = (int)LEDSort.Horizontal;
                                }
                                EquipmentLighModel.CoordinateDatas = item.CoordinateDatas;
                                // A stored count of 0 keeps the device-reported count. Otherwise
                                // the stored count is capped at LEDMaxCount. For example, a stored
                                // 120 with a maximum of 100 gives 100.
                                if (item.LEDCount != 0)
                                {
                                    EquipmentLighModel.LEDCount = EquipmentLighModel.LEDMaxCount < item.LEDCount ? EquipmentLighModel.LEDMaxCount : item.LEDCount;
                                }
                                // The stored colours hold only R, G and B, and Color.FromRgb
                                // rebuilds them fully opaque.
                                EquipmentLighModel.StrokeBrush = new SolidColorBrush(Color.FromRgb(item.StrokeBrush.R, item.StrokeBrush.G, item.StrokeBrush.B));
                                EquipmentLighModel.StrokeColor = Color.FromRgb(item.StrokeColor.R, item.StrokeColor.G, item.StrokeColor.B);
                                // The stored IsJoin flag decides both the checkbox and whether the
                                // channel goes onto the grid.
                                EquipmentLighModel.IsChecked = item.IsJoin;
                                if (EquipmentLighModel.IsChecked)
                                {
                                    GridEquipmentLighModels.Add(EquipmentLighModel);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Default layout: each known device type gets one coordinate run placed so
                    // that it stays inside the 0 to 100 grid. Then every channel is checked, put
                    // on the grid, and the result is saved at once.
                    foreach (var item in EquipmentLighModels)
                    {
                        switch (item.DeviceType)
                        {
                            case evreNia_DeviceType.GPU:
                                item.LEDSort = (int)LEDSort.Horizontal;
                                item.CoordinateDatas.Clear();
                                // A GPU strip starts at column 30 when it has fewer than 70 LEDs.
                                // Otherwise it starts at 100 minus the count. For example, 20 LEDs
                                // cover columns 30 to 49, and 80 LEDs start at column 20.
                                int GPULEDCount = 70 > item.LEDCount ? 30 : (100 - item.LEDCount);
                                item.CoordinateDatas.Add(new CoordinateData { Index = 1, LEDCount = item.LEDCount, StartCol = GPULEDCount, StartRow = 56 });
                                break;
                            case evreNia_DeviceType.MBoardLED:
                                // Motherboard placement depends on the channel index, 0 to 5. Any
                                // other index gets no coordinates here but is still checked and
                                // added to the grid.
                                var count = item.Index;
                                switch (count)
                                {
                                    case 0:
                                        item.LEDSort = (int)LEDSort.Vertical;
                                        item.CoordinateDatas.Clear();
                                        // Vertical strip at column 55, starting at row 56 when it
                                        // has fewer than 44 LEDs, otherwise at row 100 minus the
                                        // count. For example, 50 LEDs start at row 50.
                                        int MBoardLED0 = 44 > item.LEDCount ? 56 : (100 - item.LEDCount);
                                        item.CoordinateDatas.Add(new CoordinateData { Index = 1, LEDCount = item.LEDCount, StartCol = 55, StartRow = MBoardLED0 });
                                        break;
                                    case 1:
                                        item.LEDSort = (int)LEDSort.Horizontal;
                                        item.CoordinateDatas.Clear();
                                        // Same rule as the GPU: start at column 20 below 80 LEDs,
                                        // otherwise at 100 minus the count. The strip sits on row
                                        // 14.
                                        int MBoardLED1 = 80 > item.LEDCount ? 20 : (100 - item.LEDCount);
                                        item.CoordinateDatas.Add(new CoordinateData { Index = 1, LEDCount = item.LEDCount, StartCol = MBoardLED1, StartRow = 14 });
                                        break;
                                    case 2:
                                        item.LEDSort = (int)LEDSort.Vertical;
                                        item.CoordinateDatas.Clear();
                                        int MBoardLED2 = 86 > item.LEDCount ? 14 : (100 - item.LEDCount);
                                        item.CoordinateDatas.Add(new CoordinateData { Index = 1, LEDCount = item.LEDCount, StartCol = 62, StartRow = MBoardLED2 });
                                        break;
                                    case 3:
                                        // Index 3 keeps the Horizontal sort set when the channel
                                        // was created, since this case does not assign one.
                                        item.CoordinateDatas.Clear();
                                        int MBoardLED3 = 80 > item.LEDCount ? 20 : (100 - item.LEDCount);
                                        item.CoordinateDatas.Add(new CoordinateData { Index = 1, LEDCount = item.LEDCount, StartCol = MBoardLED3, StartRow = 16 });
                                        break;
                                    case 4:
                                        item.LEDSort = (int)LEDSort.Vertical;
                                        item.CoordinateDatas.Clear();
                                        int MBoardLED4 = 86 > item.LEDCount ? 14 : (100 - item.LEDCount);
                                        item.CoordinateDatas.Add(new CoordinateData { Index = 1, LEDCount = item.LEDCount, StartCol = 64, StartRow = MBoardLED4 });
                                        break;
                                    case 5:
                                        item.LEDSort = (int)LEDSort.Vertical;
                                        item.CoordinateDatas.Clear();
                                        int MBoardLED5 = 86 > item.LEDCount ? 14 : (100 - item.LEDCount);
                                        item.CoordinateDatas.Add(new CoordinateData { Index = 1, LEDCount = item.LEDCount, StartCol = 18, StartRow = MBoardLED5 });
                                        break;
                                }
                                break;
                            case evreNia_DeviceType.DRAM:
                                item.LEDSort = (int)LEDSort.Vertical;
                                item.CoordinateDatas.Clear();
                                // Memory channels are spaced two columns apart by index, starting
                                // at 49. The column is kept when the remaining width exceeds the
                                // LED count, otherwise it becomes 100 minus the count. For
                                // example, index 2 gives column 53, and with 10 LEDs 47 > 10, so
                                // the column stays 53.
                                int DRAMLED = 49 + item.Index * 2;
                                int DRAMLEDCount = (100 - DRAMLED) > item.LEDCount ? DRAMLED : (100 - item.LEDCount);
                                item.CoordinateDatas.Add(new CoordinateData { Index = 1, LEDCount = item.LEDCount, StartCol = DRAMLEDCount, StartRow = 26 });
                                break;
                        }

                        // Applies to every channel in this path, including types the switch does
                        // not place, such as control boxes, keyboards and USB.
                        item.IsChecked = true;
                        GridEquipmentLighModels.Add(item);
                    }
                    // Saving here means the next load finds a stored layout and takes the restore
                    // branch instead.
                    SaveConfig();
                }
                Init = true;
            }
        }

        /// <summary>
        /// Brings grid membership in line with the channel's current IsChecked value, which the
        /// view is expected to have changed already. An unknown Id does nothing.
        /// </summary>
        public void AddEquipment(string Id)
        {
            var EquipmentLighModel = EquipmentLighModels.Where(e => e.Id == Id).FirstOrDefault();
            if (EquipmentLighModel != null)
            {
                if (EquipmentLighModel.IsChecked)
                {
                    // The Contains checks keep the grid free of duplicates when this is called
                    // again for a channel already in the right state.
                    if (!GridEquipmentLighModels.Contains(EquipmentLighModel))
                    {
                        GridEquipmentLighModels.Add(EquipmentLighModel);
                    }
                }
                else
                {
                    if (GridEquipmentLighModels.Contains(EquipmentLighModel))
                    {
                        GridEquipmentLighModels.Remove(EquipmentLighModel);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the single-channel test in LEDBetaViewModel for the channel with this Id. Unknown
        /// Ids are ignored.
        /// </summary>
        public void LEDBeta(string Id)
        {
            var EquipmentLighModel = EquipmentLighModels.Where(e => e.Id == Id).FirstOrDefault();
            if (EquipmentLighModel != null)
            {
                // Channels reporting no LEDs, or a negative count, are not passed on.
                if (EquipmentLighModel.LEDCount <= 0)
                {
                    return;
                }
                
                LEDBetaViewModel.Init(EquipmentLighModel.EquipmentName, EquipmentLighModel.LEDCount, EquipmentLighModel.Id, EquipmentLighModel.Index, EquipmentLighModel.DeviceType);
            }
        }

        private bool _ComputerCheck = true;
        /// <summary>
        /// 电脑自检
        /// </summary>
        public bool ComputerCheck
        {
            get { return _ComputerCheck; }
            set
            {
                if (_ComputerCheck == value) return;
                _ComputerCheck = value;
                NotifyOfPropertyChange(() => ComputerCheck);

            }
        }

        /// <summary>
        /// Writes the flag and saves the config file at once. The layout is not touched, because
        /// SpaceLightModels in the config is not rebuilt here.
        /// </summary>
        public void PCCheckClick()
        {
            SpaceLightConfig.Config.ComputerCheck = ComputerCheck;
            SpaceLightConfig.SaveConfig();
        }

        /// <summary>
        /// When no layout is stored, it returns before reading ComputerCheck, so the property keeps
        /// its current value, true on a new instance.
        /// </summary>
        private void InitConfig()
        {
            if (SpaceLightConfig.Config.SpaceLightModels == null || SpaceLightConfig.Config.SpaceLightModels.Count == 0)
            {
                return;
            }

            // This list is the config's own object, so the restore loop in Loaded reads what the
            // config manager holds.
            SpaceLightModels = SpaceLightConfig.Config.SpaceLightModels;
            ComputerCheck = SpaceLightConfig.Config.ComputerCheck;
        }

        /// <summary>
        /// Replaces the stored layout with a new list built from every channel in
        /// EquipmentLighModels, including unchecked ones, then saves the file.
        /// </summary>
        private void SaveConfig()
        {
            SpaceLightConfig.Config.ComputerCheck = ComputerCheck;
            SpaceLightConfig.Config.SpaceLightModels = new List<SpaceLightModel>();
            foreach (var item in EquipmentLighModels)
            {
                SpaceLightModel SpaceLightModel = new SpaceLightModel();
                SpaceLightModel.DeviceType = item.DeviceType;
                SpaceLightModel.Id = item.Id;
                SpaceLightModel.Index = item.Index;
                SpaceLightModel.LEDSort = item.LEDSort;
                SpaceLightModel.LEDCount = item.LEDCount;
                SpaceLightModel.EquipmentName = item.EquipmentName;
                // Unchecked channels are stored with IsJoin false, so Loaded keeps their positions
                // but leaves them off the grid.
                SpaceLightModel.IsJoin = item.IsChecked;
                SpaceLightModel.CoordinateDatas = item.CoordinateDatas;
                // Only R, G and B are written. Loaded rebuilds both colours as opaque.
                SpaceLightModel.StrokeBrush = new evreNia.Contracts.LCD.Color { R = item.StrokeBrush.Color.R, G = item.StrokeBrush.Color.G, B = item.StrokeBrush.Color.B };
                SpaceLightModel.StrokeColor = new evreNia.Contracts.LCD.Color { R = item.StrokeColor.R, G = item.StrokeColor.G, B = item.StrokeColor.B };
                SpaceLightConfig.Config.SpaceLightModels.Add(SpaceLightModel);
            }
            SpaceLightConfig.SaveConfig();
        }

        /// <summary>
        /// Builds one parameter per channel on the grid, in grid order. Each holds up to 100 points
        /// shifted so that the bounding box from GetMinRect starts at 0,0. An empty list comes back
        /// when no grid point falls inside 0 to 100.
        /// </summary>
        public List<nordeTiaSpaceCalc_LEDDataParameter> GetLEDDataParameters()
        {
            // This call also fills LEDRGBDatas, which is cleared right after, so the shared list
            // ends up with the shifted points only.
            var minRect = GetMinRect();
            if (minRect == null)
            {
                return new List<nordeTiaSpaceCalc_LEDDataParameter>();
            }


            List<nordeTiaSpaceCalc_LEDDataParameter> nordeTiaSpaceCalc_LEDDataParameters = new List<nordeTiaSpaceCalc_LEDDataParameter>();

            LEDRGBDatas.Clear();

            try
            {
                foreach (EquipmentLighModel item in GridEquipmentLighModels)
                {
                    nordeTiaSpaceCalc_LEDDataParameter nordeTiaSpaceCalc_LEDDataParameter = new nordeTiaSpaceCalc_LEDDataParameter();
                    nordeTiaSpaceCalc_LEDDataParameter.DeviceId = item.Id;
                    nordeTiaSpaceCalc_LEDDataParameter.DeviceType = item.DeviceType;
                    nordeTiaSpaceCalc_LEDDataParameter.Index = item.Index;
                    nordeTiaSpaceCalc_LEDDataParameter.PointList = new nordeTiaSpaceCalc_PointList();
                    // Length carries the channel's LED count, not the number of points written,
                    // which can be smaller when points are skipped.
                    nordeTiaSpaceCalc_LEDDataParameter.PointList.Length = item.LEDCount;
                    // There are always 100 slots. Horizontal and vertical points past them are
                    // dropped; a custom channel with more than 100 points indexes past the end. The
                    // exception is logged below and passed on to the caller.
                    nordeTiaSpaceCalc_LEDDataParameter.PointList.Points = new nordeTiaSpaceCalc_Point[100];
                    // The next free slot. It only moves forward for a point that is actually
                    // written.
                    int pointIndex = 0;

                    switch ((LEDSort)item.LEDSort)
                    {
                        case LEDSort.Horizontal:
                            foreach (var CoordinateData in item.CoordinateDatas)
                            {
                                for (int i = 0; i < CoordinateData.LEDCount; i++)
                                {
                                    // Grid rows run downward and Y runs upward, so Y = 100 -
                                    // StartRow. For example, row 14 becomes Y 86. LEDs outside
                                    // columns 0 to 100 are skipped and take no slot.
                                    if (pointIndex < nordeTiaSpaceCalc_LEDDataParameter.PointList.Points.Length && (int)CoordinateData.StartCol + i >= 0 && (int)CoordinateData.StartCol + i <= 100 && 100 - (int)CoordinateData.StartRow >= 0 && 100 - (int)CoordinateData.StartRow <= 100)
                                    {
                                        // Subtracting the bounding box corner moves the points to
                                        // 0,0. For example, with minRect.X 30, a point at column
                                        // 30 gets X 0.
                                        nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new nordeTiaSpaceCalc_Point
                                        {
                                            X = (int)CoordinateData.StartCol + i - minRect.X,
                                            Y = 100 - (int)CoordinateData.StartRow - minRect.Y
                                        };
                                        nordeTiaSpaceCalc_LEDDataParameter.PointList.Points[pointIndex++] = nordeTiaSpaceCalc_Point;
                                        LEDRGBDatas.Add(nordeTiaSpaceCalc_Point);
                                    }
                                }
                            }
                            break;
                        case LEDSort.Vertical:
                            foreach (var CoordinateData in item.CoordinateDatas)
                            {
                                for (int i = 0; i < CoordinateData.LEDCount; i++)
                                {
                                    // The strip's Y values run from 100 minus (StartRow plus
                                    // LEDCount) upward, with i added. For example, StartRow 14 and
                                    // 10 LEDs give Y 76 for i 0 and Y 85 for i 9. Columns and Y
                                    // values outside 0 to 100 are skipped.
                                    if (pointIndex < nordeTiaSpaceCalc_LEDDataParameter.PointList.Points.Length && (int)CoordinateData.StartCol >= 0 && (int)CoordinateData.StartCol <= 100 && 100 - (int)(CoordinateData.StartRow + CoordinateData.LEDCount) + i >= 0 && 100 - (int)(CoordinateData.StartRow + CoordinateData.LEDCount) + i <= 100)
                                    {
                                        nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new nordeTiaSpaceCalc_Point
                                        {
                                            X = (int)(CoordinateData.StartCol - minRect.X),
                                            Y = 100 - (int)(CoordinateData.StartRow + CoordinateData.LEDCount) + i - minRect.Y
                                        };
                                        nordeTiaSpaceCalc_LEDDataParameter.PointList.Points[pointIndex++] = nordeTiaSpaceCalc_Point;
                                        LEDRGBDatas.Add(nordeTiaSpaceCalc_Point);
                                    }
                                }
                            }
                            break;
                        case LEDSort.Custom:
                            // Custom channels take one point per coordinate entry and ignore that
                            // entry's LEDCount. Entries outside the grid are skipped without using
                            // a slot.
                            int index = 0;
                            foreach (var CoordinateData in item.CoordinateDatas)
                            {
                                if ((int)CoordinateData.StartCol >= 0 && (int)CoordinateData.StartCol <= 100 && 100 - (int)CoordinateData.StartRow >= 0 && 100 - (int)CoordinateData.StartRow <= 100)
                                {
                                    nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new nordeTiaSpaceCalc_Point
                                    {
                                        X = (int)(CoordinateData.StartCol - minRect.X),
                                        Y = 100 - (int)CoordinateData.StartRow - minRect.Y
                                    };
                                    nordeTiaSpaceCalc_LEDDataParameter.PointList.Points[index] = nordeTiaSpaceCalc_Point;
                                    LEDRGBDatas.Add(nordeTiaSpaceCalc_Point);
                                    index++;
                                }
                            }
                            break;
                    }

                    // A parameter is added even when none of its points were in range. Its Length
                    // still shows the channel's LED count.
                    nordeTiaSpaceCalc_LEDDataParameters.Add(nordeTiaSpaceCalc_LEDDataParameter);
                }
            }
            catch (Exception ex)
            {
                // The error is logged here, and the original exception is then thrown on to the
                // caller, so no partial list is returned.
                logger.Error("Building LED point lists failed.", ex);
                throw;
            }

            return nordeTiaSpaceCalc_LEDDataParameters;
        }

        /// <summary>
        /// Finds the bounding box of every in-range point on the grid, using the same per-sort
        /// rules as GetLEDDataParameters but without the 100-slot limit. Width and Height count
        /// both edges. Any exception, and a grid with no in-range points, both give null.
        /// </summary>
        public MinRect GetMinRect()
        {
            try
            {
                // Writes the unshifted points into the shared list, which GetLEDDataParameters
                // then clears and reuses.
                LEDRGBDatas.Clear();
                foreach (EquipmentLighModel item in GridEquipmentLighModels)
                {
                    switch ((LEDSort)item.LEDSort)
                    {
                        // Horizontal strips keep their row and step along the columns, with Y
                        // equal to 100 minus StartRow.
                        case LEDSort.Horizontal:
                            foreach (var CoordinateData in item.CoordinateDatas)
                            {
                                for (int i = 0; i < CoordinateData.LEDCount; i++)
                                {
                                    if ((int)CoordinateData.StartCol + i >= 0 && (int)CoordinateData.StartCol + i <= 100 && 100 - (int)CoordinateData.StartRow >= 0 && 100 - (int)CoordinateData.StartRow <= 100)
                                    {
                                        nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new nordeTiaSpaceCalc_Point
                                        {
                                            X = (int)CoordinateData.StartCol + i,
                                            Y = 100 - (int)CoordinateData.StartRow
                                        };
                                        LEDRGBDatas.Add(nordeTiaSpaceCalc_Point);
                                    }
                                }
                            }
                            break;
                        case LEDSort.Vertical:
                            foreach (var CoordinateData in item.CoordinateDatas)
                            {
                                for (int i = 0; i < CoordinateData.LEDCount; i++)
                                {
                                    // Vertical strips keep their column and step Y upward from 100
                                    // minus (StartRow plus LEDCount).
                                    if ((int)CoordinateData.StartCol >= 0 && (int)CoordinateData.StartCol <= 100 && 100 - (int)(CoordinateData.StartRow + CoordinateData.LEDCount) + i >= 0 && 100 - (int)(CoordinateData.StartRow + CoordinateData.LEDCount) + i <= 100)
                                    {
                                        nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new nordeTiaSpaceCalc_Point
                                        {
                                            X = (int)(CoordinateData.StartCol),
                                            Y = 100 - (int)(CoordinateData.StartRow + CoordinateData.LEDCount) + i
                                        };
                                        LEDRGBDatas.Add(nordeTiaSpaceCalc_Point);
                                    }
                                }
                            }
                            break;
                        // Custom entries give one point each, whatever their LEDCount.
                        case LEDSort.Custom:
                            foreach (var CoordinateData in item.CoordinateDatas)
                            {
                                if ((int)CoordinateData.StartCol >= 0 && (int)CoordinateData.StartCol <= 100 && 100 - (int)CoordinateData.StartRow >= 0 && 100 - (int)CoordinateData.StartRow <= 100)
                                {
                                    nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new nordeTiaSpaceCalc_Point
                                    {
                                        X = (int)(CoordinateData.StartCol),
                                        Y = 100 - (int)CoordinateData.StartRow
                                    };
                                    LEDRGBDatas.Add(nordeTiaSpaceCalc_Point);
                                }
                            }
                            break;
                    }
                }

                // An empty grid, or a grid whose points are all out of range, ends here with null,
                // which GetLEDDataParameters turns into an empty list.
                if (LEDRGBDatas == null || LEDRGBDatas.Count == 0)
                    return null;

                int minX = 1, minY = 1, maxX = 1, maxY = 1;

                List<int> xArry = new List<int>();
                List<int> yArry = new List<int>();
                for (int i = 0; i < LEDRGBDatas.Count; i++)
                {
                    nordeTiaSpaceCalc_Point NewPoints = LEDRGBDatas[i];
                    xArry.Add(NewPoints.X);
                    yArry.Add(NewPoints.Y);
                }
                if (xArry.Count() == 0 || yArry.Count() == 0)
                    return null;

                // For example, points from X 30 to 49, all at Y 86, give X 30, Y 86, Width 20,
                // Height 1.
                minX = xArry.Min();
                maxX = xArry.Max();

                minY = yArry.Min();
                maxY = yArry.Max();

                return new MinRect
                {
                    Width = maxX - minX + 1,
                    Height = maxY - minY + 1,
                    X = minX,
                    Y = minY
                };
            }
            catch (Exception ex)
            {
                // Errors are swallowed here. The caller cannot tell them apart from an empty grid.
                return null;
            }
        }

        private bool _IsShow = false;
        public bool IsShow
        {
            get { return _IsShow; }
            set
            {
                if (_IsShow == value) return;
                _IsShow = value;
                NotifyOfPropertyChange(() => IsShow);
            }
        }
        /// <summary>
        /// Callback that Exit runs after saving. It is not run while it is null.
        /// </summary>
        public Action ExitEdit;
        /// <summary>
        /// Hides the editor and saves the layout of every channel before running ExitEdit, so the
        /// callback sees the saved config.
        /// </summary>
        public void Exit()
        {
            IsShow = false;

            SaveConfig();

            if (ExitEdit != null)
            {
                ExitEdit();
            }
        }


        /// <summary>
        /// Rebuilds names for GPU, motherboard, memory and control box channels from their Index.
        /// Keyboard and USB channels keep the names given in Loaded.
        /// </summary>
        public void Handle(LanguageHandover message)
        {
            // Same rule as in Loaded: only "zh-CN" selects the Chinese prefixes.
            var res = this.languageManager.CurrentLanguage == "zh-CN" ? true : false;

            if (EquipmentLighModels != null)
            {
                foreach (EquipmentLighModel item in EquipmentLighModels)
                {
                    switch (item.DeviceType)
                    {
                        case evreNia_DeviceType.GPU:
                            // The number here is the channel index plus 1, not the running counter
                            // Loaded used. For example, index 0 becomes GPU_1.
                            item.EquipmentName = (res ? "显卡_" : "GPU_")  + (item.Index + 1).ToString();
                            break;
                        case evreNia_DeviceType.MBoardLED:
                            var HttpMBoard = res ? "主板_" : "MBoard_";

                            var count = item.Index;
                            // Motherboard names come from a fixed label per index, 0 to 5. Other
                            // indexes keep their current name.
                            switch (count)
                            {
                                case 0:
                                    item.EquipmentName = HttpMBoard + "LED";
                                    break;
                                case 1:
                                    item.EquipmentName = HttpMBoard + "12V_1";
                                    break;
                                case 2:
                                    item.EquipmentName = HttpMBoard + "12V_2";
                                    break;
                                case 3:
                                    item.EquipmentName = HttpMBoard + "5V_1";
                                    break;
                                case 4:
                                    item.EquipmentName = HttpMBoard + "5V_2";
                                    break;
                                case 5:
                                    item.EquipmentName = HttpMBoard + "5V_3";
                                    break;
                            }
                            break;
                        case evreNia_DeviceType.DRAM:
                            var HttpDRAM = res ? "内存条_" : "Mem_";
                            // Memory names use the channel index plus 1, so index 2 becomes Mem_3
                            // in English.
                            item.EquipmentName = HttpDRAM + (item.Index + 1).ToString();
                            break;
                        case evreNia_DeviceType.ControlBox:
                            var HttpControlBox= res ? "控制器_" : "ControlBox_";
                            // Control box names also use the channel index plus 1.
                            item.EquipmentName = HttpControlBox + (item.Index + 1).ToString();
                            break;
                    }
                }
            }

        }
    }
}
