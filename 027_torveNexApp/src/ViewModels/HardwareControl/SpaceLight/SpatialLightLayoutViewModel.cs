/*
 * Builds an editable spatial layout of the LED strips found on the graphics card, motherboard and
 * memory devices, and turns that layout into point lists for the LED service. On first load,
 * Loaded asks ledServiceApi for each device group and creates one EquipmentLighModel per strip or
 * channel that has LEDs. It then overlays the saved SpaceLightConfig entries by Id, or, if nothing
 * is saved, places every strip at a built-in default position and saves that. EquipmentLighModels
 * holds every detected strip, and GridEquipmentLighModels holds only those taking part. GetMinRect
 * and GetLEDDataParameters walk the taking-part strips on a 0–100 grid, and both write the shared
 * LEDRGBDatas list. Exit and PCCheckClick write the state back to the config.
 */
using Castle.Core.Logging;
using evreNia.Contracts;
using evreNia.Contracts.LCD;
using evreNia.Contracts.LED;
using torveNex.App.BindingModels;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts;
using torveNex.Contracts.LED;
using torveNex.Utils;
using MvvmDialogs;
using Stylet;
using StyletIoC;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using static evreNia.Contracts.LED.LED;
using System.Windows.Threading;
using torveNex.Share.Utils;

namespace torveNex.App.ViewModels.HardwareControl.SpaceLight
{
    /// <summary>
    /// Subscribes to LanguageHandover so strip names can be rebuilt when the UI language changes.
    /// </summary>
    public class SpatialLightLayoutViewModel : Screen, IHandle<LanguageHandover>
    {
        /// <summary>
        /// LED服务接口
        /// </summary>
        IServiceApi<ILEDAPIService> ledServiceApi;

        /// <summary>
        /// 窗口管理器
        /// </summary>
        IWindowManager windowManager;

        /// <summary>
        /// 日志
        /// </summary>
        ILogger logger;

        /// <summary>
        /// 配置管理程序
        /// </summary>
        IConfigManager<SpaceLightConfig> SpaceLightConfig;

        /// <summary>
        /// 语言服务
        /// </summary>
        ILanguageManager languageManager;

        /// <summary>
        /// LED试亮视图模型
        /// </summary>
        private LEDBetaViewModel _LEDBetaViewModel;
        /// <summary>
        /// LED试亮视图模型
        /// </summary>
        public LEDBetaViewModel LEDBetaViewModel
        {
            get { return _LEDBetaViewModel; }
            set
            {
                // Skips the change notification when the same instance is assigned again, so
                // bindings are not refreshed needlessly.
                if (Equals(_LEDBetaViewModel, value)) return;
                _LEDBetaViewModel = value;
                NotifyOfPropertyChange(() => LEDBetaViewModel);
            }
        }

        /// <summary>
        /// 设备集合
        /// </summary>
        private BindableCollection<EquipmentLighModel> _EquipmentLighModels;
        /// <summary>
        /// 设备集合
        /// </summary>
        public BindableCollection<EquipmentLighModel> EquipmentLighModels
        {
            get { return _EquipmentLighModels; }
            set
            {
                // Loaded assigns a new collection here on first run, and the notification makes
                // bound views pick up the new instance rather than the old one.
                if (Equals(_EquipmentLighModels, value)) return;
                _EquipmentLighModels = value;
                NotifyOfPropertyChange(() => EquipmentLighModels);
            }
        }

        /// <summary>
        /// 已参与的设备集合
        /// </summary>
        private BindableCollection<EquipmentLighModel> _GridEquipmentLighModels;
        /// <summary>
        /// 已参与的设备集合
        /// </summary>
        public BindableCollection<EquipmentLighModel> GridEquipmentLighModels
        {
            get { return _GridEquipmentLighModels; }
            set
            {
                // This collection only ever holds instances that are also in EquipmentLighModels.
                // AddEquipment and Loaded add the same model objects rather than copies, so edits
                // made through either list show in both.
                if (Equals(_GridEquipmentLighModels, value)) return;
                _GridEquipmentLighModels = value;
                NotifyOfPropertyChange(() => GridEquipmentLighModels);
            }
        }

        /// <summary>
        /// 是否初始化
        /// </summary>
        private bool Init = false;

        /// <summary>
        /// 灯效配置集合
        /// </summary>
        List<SpaceLightModel> SpaceLightModels;

        /// <summary>
        /// 电脑所有视图选项
        /// </summary>
        private bool _ComputerCheck = true;

        /// <summary>
        /// 电脑所有视图选项
        /// </summary>
        public bool ComputerCheck
        {
            get { return _ComputerCheck; }
            set
            {
                // The value comes from the config in InitConfig, and PCCheckClick and SaveConfig
                // write it back.
                if (_ComputerCheck == value) return;
                _ComputerCheck = value;
                this.NotifyOfPropertyChange(() => this.ComputerCheck);
            }
        }

        /// <summary>
        /// LED的RGB数据集合
        /// </summary>
        public List<nordeTiaSpaceCalc_Point> LEDRGBDatas = new List<nordeTiaSpaceCalc_Point>();

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="eventAggregator">订阅事件</param>
        /// <param name="languageManager">语言服务</param>
        /// <param name="ledServiceApi">LED服务API</param>
        /// <param name="windowManager">窗口管理器</param>
        /// <param name="logFactory">日志服务</param>
        /// <param name="configManagerFactory">配置管理程序工厂</param>
        /// <param name="SpaceLightConfig">空间灯效配置管理程序</param>
        public SpatialLightLayoutViewModel(IEventAggregator eventAggregator,
            ILanguageManager languageManager, 
            IServiceApi<ILEDAPIService> ledServiceApi,
            IWindowManager windowManager, ILoggerFactory logFactory,
            IConfigManagerFactory configManagerFactory,
            IConfigManager<SpaceLightConfig> SpaceLightConfig)
        {
            //订阅语言处理接口
            eventAggregator.Subscribe(this);

            // One logger is created for this view model and passed on to the LED test view model,
            // so both write under this type's name.
            logger = logFactory.Create(GetType());
            this.ledServiceApi = ledServiceApi;
            this.windowManager = windowManager;
            this.languageManager = languageManager;
            this.SpaceLightConfig = SpaceLightConfig;
            // The child view model gets the same service, window manager and logger. LEDBeta later
            // re-targets it to a chosen strip through its Init call.
            LEDBetaViewModel = new LEDBetaViewModel(ledServiceApi, windowManager, logger);
        }

        /// <summary>
        /// 显示后处理
        /// </summary>
        protected override void OnViewLoaded()
        {
            // Loaded checks Init again itself, so a direct call to Loaded after the view has
            // loaded does nothing either.
            if (!Init)
                Loaded();
        }

        /// <summary>
        /// 显示后处理
        /// </summary>
        public void Loaded()
        {
            // Everything below runs once per instance. Init is set only at the very end, so strips
            // detected here are not rebuilt when the view is shown again.
            if (!Init)
            {
                EquipmentLighModels = new BindableCollection<EquipmentLighModel>();
                GridEquipmentLighModels = new BindableCollection<EquipmentLighModel>();
                // The language is read once here to choose the name prefixes. Handle rebuilds the
                // names later using the same patterns.
                bool isCN = languageManager.CurrentLanguage == "zh-CN";

                #region GPU
                if (ledServiceApi != null)
                {
                    nordeTiaGCard_Device[] gdevices = null;
                    // The service call runs inside ExceptionTool.ServiceFuncExcute. If gdevices is
                    // still null afterwards, this group adds no strips and loading goes on with
                    // the next group.
                    ExceptionTool.ServiceFuncExcute(windowManager, logger, new System.Action(() =>
                    {
                        gdevices = ledServiceApi.Service.GetiGameGCardSpaceCalc();
                    }));
                    int i = 1;
                    // GPUs are numbered from 1, counting only cards that report LEDs. With three
                    // cards where the second has 0 LEDs, the result is GPU_1 (Index 1) and GPU_2
                    // (Index 2), and Handle rebuilds the names from that Index.
                    if (gdevices != null)
                    {
                        foreach (var item in gdevices)
                        {
                            // Devices that report no LEDs are left out entirely, so they never
                            // appear in the layout or the saved config.
                            if (item.DeviceLEDCount > 0)
                            {
                                EquipmentLighModel eq = new EquipmentLighModel();
                                eq.Id = item.DeviceID;
                                eq.Index = i;
                                eq.EquipmentName = (isCN ? "显卡_" : "GPU_") + i.ToString();
                                eq.DeviceType = evreNia_DeviceType.nordeTiaGCard;
                                eq.LEDMaxCount = item.DeviceLEDCount;
                                eq.LEDCount = item.DeviceLEDCount;
                                // Every new strip starts as a horizontal run using all its LEDs. A
                                // saved entry or the default layout below may change the direction
                                // and the count.
                                eq.LEDSort = (int)LEDSort.Horizontal;
                                eq.StrokeColor = Colors.Red;
                                EquipmentLighModels.Add(eq);
                                i++;
                            }
                        }
                    }
                }
                #endregion
                #region 主板
                if (ledServiceApi != null)
                {
                    nordeTiaMBoard_Device[] MBoardDevices = null;
                    ExceptionTool.ServiceFuncExcute(windowManager, logger, new System.Action(() =>
                    {
                        MBoardDevices = ledServiceApi.Service.GetiGameMBoardSpaceCalc();
                    }));
                    if (MBoardDevices != null)
                    {
                        // Each motherboard can give up to six entries, one per channel whose LED
                        // count is above zero. Its Index 0–5 marks the channel, and both the
                        // default layout and Handle switch on that Index.
                        string name = isCN ? "主板_" : "MBoard_";
                        foreach (var item in MBoardDevices)
                        {
                            var device = item;
                            // All_LEDCount guards the whole board; each channel is still checked
                            // on its own below.
                            if (device.DeviceLEDInfo.All_LEDCount > 0)
                            {
                                //主板LED
                                if (device.DeviceLEDInfo.MBoard_LED_Count > 0)
                                {
                                    EquipmentLighModel eq = new EquipmentLighModel();
                                    // The Id gets a channel suffix so that several channels of one
                                    // board stay distinct. Saved config entries are matched
                                    // against this exact string.
                                    eq.Id = device.DeviceID + "_MBoard_LED";
                                    eq.DeviceType = evreNia_DeviceType.nordeTiaMBoard;
                                    eq.EquipmentName = name + "LED";
                                    eq.LEDMaxCount = device.DeviceLEDInfo.MBoard_LED_Count;
                                    eq.Index = 0;
                                    eq.LEDCount = device.DeviceLEDInfo.MBoard_LED_Count;
                                    eq.LEDSort = (int)LEDSort.Horizontal;
                                    eq.StrokeColor = Colors.Orange;
                                    EquipmentLighModels.Add(eq);
                                }

                                if (device.DeviceLEDInfo.MBoard_12V_1_BAR_LED_Count > 0)
                                {
                                    //12V_1
                                    EquipmentLighModel eq = new EquipmentLighModel();
                                    // Index 1 is the first 12V bar, placed by the default layout
                                    // as a horizontal run at row 14.
                                    eq.Id = device.DeviceID + "_MBoard_12V_1";
                                    eq.DeviceType = evreNia_DeviceType.nordeTiaMBoard;
                                    eq.EquipmentName = name + "12V_1";
                                    eq.Index = 1;
                                    eq.LEDMaxCount = device.DeviceLEDInfo.MBoard_12V_1_BAR_LED_Count;
                                    eq.LEDCount = device.DeviceLEDInfo.MBoard_12V_1_BAR_LED_Count;
                                    eq.LEDSort = (int)LEDSort.Horizontal;
                                    eq.StrokeColor = Colors.Yellow;
                                    EquipmentLighModels.Add(eq);
                                }
                                // Index 2 is the second 12V bar, placed by default as a vertical
                                // run in column 62.
                                if (device.DeviceLEDInfo.MBoard_12V_2_BAR_LED_Count > 0)
                                {
                                    //12V_2
                                    EquipmentLighModel eq = new EquipmentLighModel();
                                    eq.Id = device.DeviceID + "_MBoard_12V_2";
                                    eq.DeviceType = evreNia_DeviceType.nordeTiaMBoard;
                                    eq.EquipmentName = name + "12V_2";
                                    eq.Index = 2;
                                    eq.LEDMaxCount = device.DeviceLEDInfo.MBoard_12V_2_BAR_LED_Count;
                                    eq.LEDCount = device.DeviceLEDInfo.MBoard_12V_2_BAR_LED_Count;
                                    eq.LEDSort = (int)LEDSort.Horizontal;
                                    eq.StrokeColor = Colors.Green;
                                    EquipmentLighModels.Add(eq);
                                }
                                // Index 3 is the first 5V bar. The default layout keeps the
                                // horizontal sort it was given here and places it at row 16.
                                if (device.DeviceLEDInfo.MBoard_5V_1_BAR_LED_Count > 0)
                                {

                                    //5V_1
                                    EquipmentLighModel eq = new EquipmentLighModel();
                                    eq.Id = device.DeviceID + "_MBoard_5V_1";
                                    eq.DeviceType = evreNia_DeviceType.nordeTiaMBoard;
                                    eq.EquipmentName = name + "5V_1";
                                    eq.Index = 3;
                                    eq.LEDMaxCount = device.DeviceLEDInfo.MBoard_5V_1_BAR_LED_Count;
                                    eq.LEDCount = device.DeviceLEDInfo.MBoard_5V_1_BAR_LED_Count;
                                    eq.LEDSort = (int)LEDSort.Horizontal;
                                    eq.StrokeColor = Colors.Blue;
                                    EquipmentLighModels.Add(eq);
                                }
                                // Index 4 is the second 5V bar, placed by default as a vertical
                                // run in column 64.
                                if (device.DeviceLEDInfo.MBoard_5V_2_BAR_LED_Count > 0)
                                {

                                    //5V_2
                                    EquipmentLighModel eq = new EquipmentLighModel();
                                    eq.Id = device.DeviceID + "_MBoard_5V_2";
                                    eq.DeviceType = evreNia_DeviceType.nordeTiaMBoard;
                                    eq.EquipmentName = name + "5V_2";
                                    eq.Index = 4;
                                    eq.LEDMaxCount = device.DeviceLEDInfo.MBoard_5V_2_BAR_LED_Count;
                                    eq.LEDCount = device.DeviceLEDInfo.MBoard_5V_2_BAR_LED_Count;
                                    eq.LEDSort = (int)LEDSort.Horizontal;
                                    eq.StrokeColor = Colors.BlueViolet;
                                    EquipmentLighModels.Add(eq);
                                }
                                // Index 5 is the third 5V bar, placed by default as a vertical run
                                // in column 18.
                                if (device.DeviceLEDInfo.MBoard_5V_3_BAR_LED_Count > 0)
                                {

                                    //5V_3
                                    EquipmentLighModel eq = new EquipmentLighModel();
                                    eq.Id = device.DeviceID + "_MBoard_5V_3";
                                    eq.DeviceType = evreNia_DeviceType.nordeTiaMBoard;
                                    eq.EquipmentName = name + "5V_3";
                                    eq.Index = 5;
                                    eq.LEDMaxCount = device.DeviceLEDInfo.MBoard_5V_3_BAR_LED_Count;
                                    eq.LEDCount = device.DeviceLEDInfo.MBoard_5V_3_BAR_LED_Count;
                                    eq.LEDSort = (int)LEDSort.Horizontal;
                                    eq.StrokeColor = Colors.Violet;
                                    EquipmentLighModels.Add(eq);
                                }
                            }
                        }
                    }
                }
                #endregion
                #region DRAM
                if (ledServiceApi != null)
                {
                    nordeTiaDRAM_Device[] gdevices = null;
                    ExceptionTool.ServiceFuncExcute(windowManager, logger, new System.Action(() =>
                    {
                        gdevices = ledServiceApi.Service.GetiGameDRAMSpaceCalc();
                    }));
                    int i = 1;
                    if (gdevices != null)
                    {
                        // Memory modules are counted from 0, unlike GPUs. The name shows Index +
                        // 1, so the first module with LEDs is Mem_1 with Index 0. The default
                        // column formula 49 + Index * 2 relies on this zero base.
                        i = 0;
                        string name = isCN ? "内存条_" : "Mem_";
                        foreach (var item in gdevices)
                        {
                            if (item.DeviceLEDCount > 0)
                            {
                                EquipmentLighModel eq = new EquipmentLighModel();
                                eq.Id = item.DeviceID;
                                eq.Index = i;
                                eq.EquipmentName = name + (i + 1).ToString();
                                eq.DeviceType = evreNia_DeviceType.nordeTiaDRAM;
                                eq.LEDMaxCount = item.DeviceLEDCount;
                                eq.LEDCount = item.DeviceLEDCount;
                                eq.LEDSort = (int)LEDSort.Horizontal;
                                eq.StrokeColor = Colors.Cornsilk;
                                EquipmentLighModels.Add(eq);
                                i++;
                            }
                        }
                    }
                }
                #endregion

                // Saved entries must be read before the branch below, which picks between
                // restoring them and building defaults depending on whether any were loaded.
                InitConfig();

                #region 默认屏幕数据
                // Saved entries are used only when InitConfig found a non-empty list. Otherwise
                // SpaceLightModels keeps its earlier value, which stays null on first load.
                if (SpaceLightModels != null && SpaceLightModels.Count > 0)
                {
                    foreach (var item in SpaceLightModels)
                    {
                        // Entries are matched by Id, and an entry is applied only when exactly one
                        // detected strip has that Id. Entries for hardware that is no longer
                        // detected are ignored. Strips with no entry keep their creation values
                        // and stay out of the grid.
                        var sender = EquipmentLighModels.Where(e => e.Id == item.Id).ToList();
                        if (sender.Count == 1)
                        {
                            var model = sender.FirstOrDefault();
                            if (model != null)
                            {
                                model.LEDSort = item.LEDSort;
                                // A negative saved direction falls back to horizontal, so the cast
                                // to LEDSort in the point builders gets a defined value.
                                if (model.LEDSort < 0)
                                    model.LEDSort = (int)LEDSort.Horizontal;
                                model.CoordinateDatas = item.CoordinateDatas;
                                if (item.LEDCount != 0)
                                {
                                    // A saved count of 0 keeps the detected count. Any other value
                                    // is capped at what the hardware reports: saved 40 with a
                                    // maximum of 30 gives 30, and saved 20 gives 20.
                                    model.LEDCount = model.LEDMaxCount < item.LEDCount ? model.LEDMaxCount : item.LEDCount;
                                }
                                model.StrokeBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(item.StrokeBrush.R, item.StrokeBrush.G, item.StrokeBrush.B));
                                model.StrokeColor = System.Windows.Media.Color.FromRgb(item.StrokeColor.R, item.StrokeColor.G, item.StrokeColor.B);
                                // Only strips saved as taking part go into the grid. The others
                                // remain in EquipmentLighModels, where the user can tick them
                                // later through AddEquipment.
                                model.IsChecked = item.IsJoin;
                                if (model.IsChecked)
                                    GridEquipmentLighModels.Add(model);
                            }
                        }
                    }
                }
                else
                {
                    // Default layout on the 0–100 grid. Each strip gets one coordinate segment,
                    // starts at a fixed position and moves back when it would run past 100.
                    int X0 = 0;
                    int Y0 = 0;
                    foreach (var item in EquipmentLighModels)
                    {
                        //默认布局
                        switch (item.DeviceType)
                        {
                            case evreNia_DeviceType.nordeTiaGCard:
                                item.LEDSort = (int)LEDSort.Horizontal;
                                item.CoordinateDatas.Clear();
                                // A GPU strip goes on row 56, starting at column 30 when it has
                                // fewer than 70 LEDs. With 20 LEDs it starts at 30 and ends at 49.
                                // With 80 LEDs it starts at 100 - 80 = 20, so the run ends at 99.
                                X0 = 70 > item.LEDCount ? 30 : 100 - item.LEDCount;
                                item.CoordinateDatas.Add(new CoordinateData() { Index = 0, LEDCount = item.LEDCount, StartCol = X0, StartRow = 56 });
                                break;
                            case evreNia_DeviceType.nordeTiaMBoard:
                                // Motherboard channels are placed by their channel Index. Any
                                // other Index gets no coordinates here but still joins the grid
                                // below.
                                switch (item.Index)
                                {
                                    case 0:
                                        item.LEDSort = (int)LEDSort.Vertical;
                                        item.CoordinateDatas.Clear();
                                        // The board's own LEDs run vertically in column 55 from
                                        // row 56. With 44 or more LEDs the start moves up to 100 -
                                        // count; for 50 LEDs that is row 50.
                                        Y0 = 44 > item.LEDCount ? 56 : 100 - item.LEDCount;
                                        item.CoordinateDatas.Add(new CoordinateData() { Index = 1, LEDCount = item.LEDCount, StartCol = 55, StartRow = Y0 });
                                        break;
                                    case 1:
                                        item.LEDSort = (int)LEDSort.Horizontal;
                                        item.CoordinateDatas.Clear();
                                        // With fewer than 80 LEDs the bar starts at column 20;
                                        // otherwise it starts at 100 - count, so it stays inside
                                        // the grid.
                                        X0 = 80 > item.LEDCount ? 20 : 100 - item.LEDCount;
                                        item.CoordinateDatas.Add(new CoordinateData() { Index = 1, LEDCount = item.LEDCount, StartCol = X0, StartRow = 14 });
                                        break;
                                    case 2:
                                        item.LEDSort = (int)LEDSort.Vertical;
                                        item.CoordinateDatas.Clear();
                                        // Vertical channels start at row 14 unless they have 86 or
                                        // more LEDs. With 90 LEDs the start is 100 - 90 = 10.
                                        Y0 = 86 > item.LEDCount ? 14 : 100 - item.LEDCount;
                                        item.CoordinateDatas.Add(new CoordinateData() { Index = 1, LEDCount = item.LEDCount, StartCol = 62, StartRow = Y0 });
                                        break;
                                    case 3:
                                        item.CoordinateDatas.Clear();
                                        X0 = 80 > item.LEDCount ? 20 : 100 - item.LEDCount;
                                        item.CoordinateDatas.Add(new CoordinateData() { Index = 1, LEDCount = item.LEDCount, StartCol = X0, StartRow = 16 });
                                        break;
                                    case 4:
                                        item.LEDSort = (int)LEDSort.Vertical;
                                        item.CoordinateDatas.Clear();
                                        Y0 = 86 > item.LEDCount ? 14 : 100 - item.LEDCount;
                                        item.CoordinateDatas.Add(new CoordinateData() { Index = 1, LEDCount = item.LEDCount, StartCol = 64, StartRow = Y0 });
                                        break;
                                    case 5:
                                        item.LEDSort = (int)LEDSort.Vertical;
                                        item.CoordinateDatas.Clear();
                                        Y0 = 86 > item.LEDCount ? 14 : 100 - item.LEDCount;
                                        item.CoordinateDatas.Add(new CoordinateData() { Index = 1, LEDCount = item.LEDCount, StartCol = 18, StartRow = Y0 });
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case evreNia_DeviceType.nordeTiaDRAM:
                                item.LEDSort = (int)LEDSort.Vertical;
                                item.CoordinateDatas.Clear();
                                // Memory modules sit side by side, two columns apart, from column
                                // 49. For Index 2, x = 53, and 10 LEDs give 47 > 10, so the start
                                // is column 53. If the count is 47 or more, the start becomes 100
                                // - count.
                                int x = 49 + item.Index * 2;
                                X0 = 100 - x > item.LEDCount ? x : 100 - item.LEDCount;
                                item.CoordinateDatas.Add(new CoordinateData() { Index = 1, LEDCount = item.LEDCount, StartCol = X0, StartRow = 26 });
                                break;
                            default:
                                break;
                        }

                        // With no saved layout, every detected strip takes part by default.
                        item.IsChecked = true;
                        GridEquipmentLighModels.Add(item);
                    }
                    // The defaults are saved at once, so the next load takes the restore branch
                    // above instead of rebuilding.
                    SaveConfig();
                }
                #endregion

                // Set last, so a load that stopped part way is not marked as done.
                Init = true;
            }
        }

        /// <summary>
        /// 添加设备
        /// </summary>
        /// <param name="Id">设备Id</param>
        public void AddEquipment(string Id)
        {
            // Called after a strip's IsChecked has changed; it brings grid membership in line with
            // the flag. The Contains checks make repeated calls harmless, and an unknown Id does
            // nothing.
            var ison = EquipmentLighModels.Where(e => e.Id == Id).FirstOrDefault();
            if (ison != null)
            {
                if (ison.IsChecked)
                {
                    if (!GridEquipmentLighModels.Contains(ison))
                        GridEquipmentLighModels.Add(ison);
                }
                else
                {
                    if (GridEquipmentLighModels.Contains(ison))
                        GridEquipmentLighModels.Remove(ison);
                }
            }
        }

        /// <summary>
        /// 修改设备
        /// </summary>
        /// <param name="Id">设备Id</param>
        public void LEDBeta(string Id)
        {
            var equ = EquipmentLighModels.Where(e => e.Id == Id).FirstOrDefault();
            if (equ != null)
            {
                // Strips with no LEDs are not passed to the test view model.
                if (equ.LEDCount <= 0)
                    return;
                // The test view model gets the strip's current count, which can be lower than
                // LEDMaxCount after a restored layout.
                this.LEDBetaViewModel.Init(equ.EquipmentName, equ.LEDCount, equ.Id, equ.Index, equ.DeviceType);
            }
        }

        /// <summary>
        /// 电脑所有视图复选框点击操作
        /// </summary>
        public void PCCheckClick()
        {
            // Only this flag is changed before saving. The saved strip list stays as it was last
            // written by SaveConfig.
            SpaceLightConfig.Config.ComputerCheck = ComputerCheck;
            SpaceLightConfig.SaveConfig();
        }

        /// <summary>
        /// 初始化配置信息
        /// </summary>
        private void InitConfig()
        {
            // With no saved strips, this returns before ComputerCheck is read, so the checkbox
            // keeps its default of true even if the config stores false.
            if (SpaceLightConfig.Config.SpaceLightModels == null
                || SpaceLightConfig.Config.SpaceLightModels.Count == 0)
            {
                return;
            }
            // The config's own list is kept, not a copy; SaveConfig later replaces the config list
            // with a new one.
            SpaceLightModels = SpaceLightConfig.Config.SpaceLightModels;
            ComputerCheck = SpaceLightConfig.Config.ComputerCheck;
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        private void SaveConfig()
        {
            SpaceLightConfig.Config.ComputerCheck = ComputerCheck;
            // The saved list is rebuilt from every detected strip, not only the grid. Strips that
            // do not take part are kept with IsJoin false, so their placement survives the next
            // load.
            SpaceLightConfig.Config.SpaceLightModels = new System.Collections.Generic.List<SpaceLightModel>();
            foreach (var item in EquipmentLighModels)
            {
                SpaceLightModel model = new SpaceLightModel();
                model.DeviceType = item.DeviceType;
                model.Id = item.Id;
                model.Index = item.Index;
                model.LEDSort = item.LEDSort;
                model.LEDCount = item.LEDCount;
                model.EquipmentName = item.EquipmentName;
                model.IsJoin = item.IsChecked;
                model.CoordinateDatas = item.CoordinateDatas;
                // Both colours are stored as plain RGB; the alpha channel is not saved, and Loaded
                // rebuilds them with FromRgb.
                model.StrokeBrush = new evreNia.Contracts.LCD.Color() { R = item.StrokeBrush.Color.R, G = item.StrokeBrush.Color.G, B = item.StrokeBrush.Color.B };
                model.StrokeColor = new evreNia.Contracts.LCD.Color() { R = item.StrokeColor.R, G = item.StrokeColor.G, B = item.StrokeColor.B };
                SpaceLightConfig.Config.SpaceLightModels.Add(model);
            }
            SpaceLightConfig.SaveConfig();
        }

        /// <summary>
        /// 获取LED的数据参数
        /// </summary>
        public List<nordeTiaSpaceCalc_LEDDataParameter> GetLEDDataParameters()
        {

            // GetMinRect fills LEDRGBDatas with absolute points and returns their bounding box. A
            // null result means no point fell inside the grid, and an empty list is returned.
            var MinRect = GetMinRect();
            if (MinRect == null)
                return new List<nordeTiaSpaceCalc_LEDDataParameter>();

            List<nordeTiaSpaceCalc_LEDDataParameter> list = new List<nordeTiaSpaceCalc_LEDDataParameter>();
            // The absolute points from GetMinRect are thrown away here. From this point
            // LEDRGBDatas is refilled with the same points shifted by the box origin.
            LEDRGBDatas.Clear();
            try
            {
                foreach (var item in GridEquipmentLighModels)
                {
                    nordeTiaSpaceCalc_LEDDataParameter data = new nordeTiaSpaceCalc_LEDDataParameter();
                    data.DeviceId = item.Id;
                    data.DeviceType = item.DeviceType;
                    data.Index = item.Index;
                    data.PointList = new nordeTiaSpaceCalc_PointList();
                    // Length is the strip's LED count, while Points is a fixed array of 100
                    // entries. Slots not filled by the loops below stay at their default value.
                    data.PointList.Length = item.LEDCount;
                    data.PointList.Points = new nordeTiaSpaceCalc_Point[100];
                    int pointIndex = 0;
                    LEDSort lEDSort = (LEDSort)item.LEDSort;
                    switch (lEDSort)
                    {
                        //横向
                        case LEDSort.Horizontal:
                            foreach (var cData in item.CoordinateDatas)
                            {

                                for (int i = 0; i < cData.LEDCount; i++)
                                {
                                    // A point is kept only while array slots remain and the column
                                    // and flipped row both fall within 0–100. Points outside are
                                    // dropped without taking a slot, so later LEDs move up.
                                    if (pointIndex < data.PointList.Points.Length && (int)cData.StartCol + i >= 0 && (int)cData.StartCol + i <= 100 && 100 - (int)cData.StartRow >= 0 && 100 - (int)cData.StartRow <= 100)
                                    {
                                        // Horizontal runs step along X from StartCol. Y is flipped
                                        // with 100 - StartRow so that row 0 is the top of the
                                        // grid. Both are shifted by the box origin. For StartCol
                                        // 30, StartRow 56 and a box at (30, 44), LED 0 maps to (0,
                                        // 0) and LED 5 to (5, 0).
                                        nordeTiaSpaceCalc_Point point = new nordeTiaSpaceCalc_Point() { X = (int)cData.StartCol + i - MinRect.X, Y = (100 - (int)cData.StartRow) - MinRect.Y };
                                        data.PointList.Points[pointIndex++] = point;
                                        LEDRGBDatas.Add(point);
                                    }
                                }
                            }
                            break;
                        //纵向
                        case LEDSort.Vertical:
                            foreach (var cData in item.CoordinateDatas)
                            {
                                for (int i = 0; i < cData.LEDCount; i++)
                                {
                                    if (pointIndex < data.PointList.Points.Length && (int)cData.StartCol >= 0 && (int)cData.StartCol <= 100 && 100 - (int)cData.StartRow - i >= 0 && 100 - (int)cData.StartRow - i <= 100)
                                    {
                                        // Vertical runs keep X fixed and step Y down by one for
                                        // each LED from 100 - StartRow. StartRow 14 gives Y values
                                        // 86, 85, 84 and so on before the origin is subtracted.
                                        nordeTiaSpaceCalc_Point point = new nordeTiaSpaceCalc_Point() { X = (int)(cData.StartCol - MinRect.X), Y = 100 - (int)cData.StartRow - i - MinRect.Y };
                                        data.PointList.Points[pointIndex++] = point;
                                        LEDRGBDatas.Add(point);
                                    }
                                }
                            }
                            break;
                        //自定义
                        case LEDSort.Custom:
                            // Custom strips give one point per coordinate entry rather than one
                            // per LED, using a separate counter for the array slot.
                            int j = 0;
                            foreach (var cData in item.CoordinateDatas)
                            {
                                if ((int)cData.StartCol >= 0 && (int)cData.StartCol <= 100 && 100 - (int)cData.StartRow >= 0 && 100 - (int)cData.StartRow <= 100)
                                {
                                    nordeTiaSpaceCalc_Point point = new nordeTiaSpaceCalc_Point() { X = (int)(cData.StartCol - MinRect.X), Y = 100 - (int)cData.StartRow - MinRect.Y };
                                    data.PointList.Points[j] = point;
                                    LEDRGBDatas.Add(point);
                                    j++;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    // Each strip taking part adds one parameter entry, even when none of its
                    // points fell inside the grid.
                    list.Add(data);
                }
            }
            catch (System.Exception ex)
            {
                // If an exception is thrown, it is logged and the strips converted so far are
                // returned.
                logger.Error("GetLEDDataParameters failed", ex);
            }

            return list;
        }

        /// <summary>
        /// 获取最小矩形
        /// </summary>
        public MinRect GetMinRect()
        {
            try
            {
                // Uses the same direction rules and bounds checks as GetLEDDataParameters, but
                // collects absolute grid points so their bounding box can be found.
                LEDRGBDatas.Clear();
                foreach (var item in GridEquipmentLighModels)
                {
                    LEDSort lEDSort = (LEDSort)item.LEDSort;
                    switch (lEDSort)
                    {
                        //横向
                        case LEDSort.Horizontal:
                            foreach (var cData in item.CoordinateDatas)
                            {

                                for (int i = 0; i < cData.LEDCount; i++)
                                {
                                    if ((int)cData.StartCol + i >= 0 && (int)cData.StartCol + i <= 100 && 100 - (int)cData.StartRow >= 0 && 100 - (int)cData.StartRow <= 100)
                                    {
                                        nordeTiaSpaceCalc_Point point = new nordeTiaSpaceCalc_Point()
                                        {
                                            X = (int)cData.StartCol + i,
                                            Y = (100 - (int)cData.StartRow)
                                        };
                                        LEDRGBDatas.Add(point);
                                    }
                                }
                            }
                            break;
                        //纵向
                        case LEDSort.Vertical:
                            foreach (var cData in item.CoordinateDatas)
                            {
                                for (int i = 0; i < cData.LEDCount; i++)
                                {
                                    if ((int)cData.StartCol >= 0 && (int)cData.StartCol <= 100 && 100 - (int)cData.StartRow - i >= 0 && 100 - (int)cData.StartRow - i <= 100)
                                    {
                                        nordeTiaSpaceCalc_Point point = new nordeTiaSpaceCalc_Point()
                                        {
                                            X = (int)cData.StartCol,
                                            Y = 100 - (int)cData.StartRow - i
                                        };
                                        LEDRGBDatas.Add(point);
                                    }
                                }
                            }
                            break;
                        //自定义
                        case LEDSort.Custom:
                            foreach (var cData in item.CoordinateDatas)
                            {
                                if ((int)cData.StartCol >= 0 && (int)cData.StartCol <= 100 && 100 - (int)cData.StartRow >= 0 && 100 - (int)cData.StartRow <= 100)
                                {
                                    nordeTiaSpaceCalc_Point point = new nordeTiaSpaceCalc_Point()
                                    {
                                        X = (int)cData.StartCol,
                                        Y = 100 - (int)cData.StartRow
                                    };
                                    LEDRGBDatas.Add(point);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }

                // An empty grid, or one where every point falls outside 0–100, gives null.
                if (LEDRGBDatas == null || LEDRGBDatas.Count == 0)
                    return null;
                int minX = 1;
                int minY = 1;
                int maxX = 1;
                int maxY = 1;
                var X = new List<int>();
                var Y = new List<int>();
                for (int i = 0; i < LEDRGBDatas.Count; i++)
                {
                    var point = LEDRGBDatas[i];
                    X.Add(point.X);
                    Y.Add(point.Y);
                }

                if (X.Count() == 0 || Y.Count() == 0)
                    return null;

                // The box runs over the flipped coordinates. Points (30, 44) and (49, 44) give X =
                // 30, Y = 44, Width = 49 - 30 + 1 = 20 and Height = 1. The +1 counts both end
                // cells.
                minX = X.Min();
                maxX = X.Max();
                minY = Y.Min();
                maxY = Y.Max();
                return new MinRect() { Width = maxX - minX + 1, Height = maxY - minY + 1, X = minX, Y = minY };
            }
            catch (System.Exception)
            {
            }
            // Reached only when an exception was thrown above; the caller treats null as "no
            // points".
            return null;
        }

        /// <summary>
        /// 是否显示
        /// </summary>
        private bool _IsShow;
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsShow
        {
            get { return _IsShow; }
            set
            {
                // Exit sets this to false; the bound view uses it for visibility.
                if (_IsShow == value) return;
                _IsShow = value;
                NotifyOfPropertyChange(() => IsShow);
            }
        }

        /// <summary>
        /// 退出编辑模式
        /// </summary>
        public System.Action ExitEdit;

        /// <summary>
        /// 退出编辑模式
        /// </summary>
        public void Exit()
        {
            // The layout is hidden first, then saved, then the owner's callback runs.
            IsShow = false;
            // Saving here writes the full strip list, including coordinates changed during
            // editing.
            SaveConfig();
            // The callback is optional and set by the owner; when it is null, exiting just hides
            // and saves.
            ExitEdit?.Invoke();
        }

        /// <summary>
        /// 依赖文本处理接口
        /// </summary>
        /// <param name="message">事件消息类</param>
        public void Handle(LanguageHandover message)
        {
            // Names are rebuilt from DeviceType and Index using the same patterns as Loaded, so
            // both must be kept in step.
            bool isCN = languageManager.CurrentLanguage == "zh-CN";
            if (EquipmentLighModels != null)
            {
                foreach (var item in EquipmentLighModels)
                {
                    switch (item.DeviceType)
                    {
                        case evreNia_DeviceType.nordeTiaGCard:
                            // GPU names use Index directly because GPU indexes start at 1.
                            item.EquipmentName = (isCN ? "显卡_" : "GPU_") + item.Index;
                            break;
                        case evreNia_DeviceType.nordeTiaMBoard:
                            string name = isCN ? "主板_" : "MBoard_";
                            // Motherboard channel names follow the channel Index set in Loaded; an
                            // unknown Index keeps its current name.
                            switch (item.Index)
                            {
                                case 0:
                                    item.EquipmentName = name + "LED";
                                    break;
                                case 1:
                                    item.EquipmentName = name + "12V_1";
                                    break;
                                case 2:
                                    item.EquipmentName = name + "12V_2";
                                    break;
                                case 3:
                                    item.EquipmentName = name + "5V_1";
                                    break;
                                case 4:
                                    item.EquipmentName = name + "5V_2";
                                    break;
                                case 5:
                                    item.EquipmentName = name + "5V_3";
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case evreNia_DeviceType.nordeTiaDRAM:
                            string nameMem = isCN ? "内存条_" : "Mem_";
                            // Memory indexes start at 0, so the shown number is Index + 1, as in
                            // Loaded.
                            item.EquipmentName = nameMem + (item.Index + 1);
                            break;
                        default:
                            break;
                    }

                }
            }
        }
    }
}
