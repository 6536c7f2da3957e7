/*
 * Backs the spatial lighting screen. On first view load it asks the LED service for GPU,
 * motherboard and memory devices, makes an EquipmentLighModel for each lit device or motherboard
 * zone, overlays saved per-device settings and moves joined devices into GridEquipmentLighModels.
 * StartUp turns each joined device's grid coordinates into points relative to the box from
 * GetMinRect, sends them with the chosen effect to the service, starts a 100 ms timer and saves; a
 * second call stops it. The timer rebuilds the same points to refresh CanvasBackground.
 * GetMinRect, StartUp and the timer all clear and refill the shared LEDRGBDatas list.
 */
using ColorMine.ColorSpaces;
using Castle.Core.Logging;
using Stylet;
using StyletIoC;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using torveNex.App.BindingModels;
using torveNex.App.Controls;

using torveNex.App.Utils;
using torveNex.App;

using torveNex.Utils;
using System.Windows;

using System.Windows.Media;
using torveNex.Contracts.LED;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;

using evreNia.Contracts.LED;
using evreNia.Contracts;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Input;

namespace torveNex.App.ViewModels.HardwareControl.SpaceLight
{
    /// <summary>
    /// The constructor subscribes the instance to the event aggregator, so both Handle methods
    /// receive language changes and space light open/close messages for as long as it lives.
    /// </summary>
    public class SpaceLightViewModel : Screen, IHandle<LanguageHandover>,IHandle<SpaceLightControlEventMessage>
    {
        #region Field
        /// <summary>
        /// Every device or motherboard zone found at first load, joined or not; SaveConfig writes
        /// all of them to the per-screen file.
        /// </summary>
        private BindableCollection<EquipmentLighModel> _equipmentLighModels;
        /// <summary>
        /// The joined subset of EquipmentLighModels; only these are sent to the service and drawn
        /// by the timer. AddEquipment and the saved-settings merge keep each member's IsChecked
        /// true and every non-member's false.
        /// </summary>
        private BindableCollection<EquipmentLighModel> _gridEquipmentLighModels;
        /// <summary>
        /// Effect choices in display order. Names are read from Language when the list is built,
        /// which is why Handle(LanguageHandover) rebuilds it instead of editing it.
        /// </summary>
        private BindableCollection<LightingEffectModel> _lightingEffectModels = new BindableCollection<LightingEffectModel>()
        {
            new LightingEffectModel(){LightingName=Language.SpaceLight_BS0022,LightingEffect= nordeTiaSpaceCalc_LEDType.Rainbow},
            new LightingEffectModel(){LightingName=Language.SpaceLight_BS0028, LightingEffect = nordeTiaSpaceCalc_LEDType.Gradient},
            new LightingEffectModel(){LightingName=Language.SpaceLight_BS0029, LightingEffect = nordeTiaSpaceCalc_LEDType.LightBreathing },
             new LightingEffectModel(){LightingName=Language.SpaceLight_BS0030, LightingEffect = nordeTiaSpaceCalc_LEDType.FlashLighting },
            new LightingEffectModel(){LightingName=Language.SpaceLight_BS0031,  LightingEffect = nordeTiaSpaceCalc_LEDType.MusicRainbowRoll},
            new LightingEffectModel(){LightingName=Language.SpaceLight_BS0032, LightingEffect = nordeTiaSpaceCalc_LEDType.MusicFastTurn },
            new LightingEffectModel(){LightingName=Language.SpaceLight_BS0033,LightingEffect =  nordeTiaSpaceCalc_LEDType.MusicAmbient}
        };
        private IServiceApi<torveNex.Contracts.LED.ILEDAPIService> ledServiceApi;
        private IWindowManager windowManager;
        private ILogger logger;
        private IConfigManager<GlobalLightingConfig> configManager;
        /// <summary>
        /// Per-screen settings file opened at the path SpecialPath gives for SpaceLightConfig, kept
        /// apart from the shared global lighting config held in configManager.
        /// </summary>
        private IConfigManager<SpaceLightConfig> SpaceLightConfig;
        private ILanguageManager languageManager;
        /// <summary>
        /// Set once the first OnViewLoaded has finished. It stops the device lists from being
        /// rebuilt if the view loads again, and it makes SelectedLightingEffect and the *Changed
        /// handlers ignore calls made during setup.
        /// </summary>
        private bool Init;
        /// <summary>
        /// Created in OnViewLoaded before InitConfig runs, because InitConfig may start it; each
        /// elapsed tick runs TimerElapsedEventHandler.
        /// </summary>
        private System.Timers.Timer BackTimer;
        /// <summary>
        /// Saved per-device entries copied from SpaceLightConfig by InitConfig; stays null when the
        /// file holds none, and then the merge step in OnViewLoaded is skipped.
        /// </summary>
        private List<SpaceLightModel> SpaceLightModels;
        #endregion

        #region Property
        public BindableCollection<EquipmentLighModel> EquipmentLighModels
        {
            get => _equipmentLighModels;
            set
            {
                if (Equals(_equipmentLighModels, value)) return;
                _equipmentLighModels = value;
                this.OnPropertyChanged(nameof(EquipmentLighModels));
            }
        }

        public BindableCollection<EquipmentLighModel> GridEquipmentLighModels
        {
            get => _gridEquipmentLighModels;
            set
            {
                if (Equals(_gridEquipmentLighModels, value)) return;
                _gridEquipmentLighModels = value;
                this.OnPropertyChanged(nameof(GridEquipmentLighModels));
            }
        }

        public BindableCollection<LightingEffectModel> LightingEffectModels
        {
            get => _lightingEffectModels;
            set
            {
                if (Equals(_lightingEffectModels, value)) return;
                _lightingEffectModels = value;
                this.OnPropertyChanged(nameof(LightingEffectModels));
            }
        }

        #endregion
        /// <summary>
        /// Only stores dependencies and opens the per-screen config. Device discovery waits for
        /// OnViewLoaded, so the LED service is not queried until the view is shown.
        /// </summary>
        public SpaceLightViewModel(IEventAggregator eventAggregator,
                                   IServiceApi<ILEDAPIService> ledServiceApi,
                                   IWindowManager windowManager,
                                   ILoggerFactory logFactory,
                                   IConfigManager<GlobalLightingConfig> configManager,
                                   IConfigManagerFactory configManagerFactory,
                                   ILanguageManager languageManager)
        {
            eventAggregator.Subscribe(this);
            logger = logFactory.Create(GetType());
            this.ledServiceApi = ledServiceApi;
            this.windowManager = windowManager;
            this.configManager = configManager;
            this.languageManager = languageManager;
            SpaceLightConfig = configManagerFactory.CreateConfigManager<SpaceLightConfig>(SpecialPath.GetConfigPath<SpaceLightConfig>());
        }

        /// <summary>
        /// One-time setup: builds the device list from the service, loads saved settings, merges
        /// them into the devices, then applies the selected effect's UI rules. BackTimer must exist
        /// before InitConfig because InitConfig may start it, and Init is set just before
        /// SelectedLightingEffect because that method returns early while Init is false.
        /// </summary>
        protected override void OnViewLoaded()
        {
            if (Init == false)
            {
                SelectedColor = Colors.Red;
                BackTimer = new System.Timers.Timer();
                BackTimer.Elapsed += TimerElapsedEventHandler;
                // 100 ms between ticks. The timer is not started here; only InitConfig or StartUp
                // start it.
                BackTimer.Interval = 100;
                EquipmentLighModels = new BindableCollection<EquipmentLighModel>();
                GridEquipmentLighModels = new BindableCollection<EquipmentLighModel>();
                // Only the exact code zh-CN switches device name prefixes to the Chinese labels;
                // any other language gets the English prefixes.
                bool IsChinese = languageManager.CurrentLanguage == "zh-CN";
               
                // With no service object, no devices are added, but saved settings still load; the
                // merge below then finds no matching Ids.
                if (ledServiceApi != null)
                {
                    #region 显卡
                    nordeTiaGCard_Device[] nordeTiaGCardDevices = null;
                    // The null check below covers the case where the lambda does not assign the
                    // array.
                    ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                    {
                        nordeTiaGCardDevices = ledServiceApi.Service.GetiGameGCardSpaceCalc();
                    });
                    // Numbering counter for display names. It advances only for devices that have
                    // LEDs, so names stay consecutive: three cards with 0, 8 and 12 LEDs give
                    // GPU_1 and GPU_2.
                    int NordeTiaGCardIndex = 1;
                    if (nordeTiaGCardDevices != null)
                    {
                        foreach (var nordeTiaGCard in nordeTiaGCardDevices)
                        {
                            // Cards that report zero or a negative LED count have nothing to light
                            // and are left out.
                            if (nordeTiaGCard.DeviceLEDCount <= 0)
                            {
                                continue;
                            }
                            EquipmentLighModel equipmentLigh = new EquipmentLighModel();
                            // The service's DeviceID becomes the key that saved settings and
                            // AddEquipment match on.
                            equipmentLigh.Id = nordeTiaGCard.DeviceID;
                            equipmentLigh.EquipmentName = (IsChinese ? "显卡_" : "GPU_") + NordeTiaGCardIndex;
                            equipmentLigh.DeviceType = evreNia_DeviceType.DeviceType_GPU;
                            equipmentLigh.LEDMaxCount = nordeTiaGCard.DeviceLEDCount;
                            // LEDCount starts at the hardware maximum; a saved count can later
                            // lower it but never raise it past LEDMaxCount.
                            equipmentLigh.LEDCount = nordeTiaGCard.DeviceLEDCount;
                            // Default layout for a newly found device; saved settings may replace
                            // it.
                            equipmentLigh.LEDSort = (int)LEDSort.Horizontal;
                            equipmentLigh.StrokeColor = Colors.Red;
                            equipmentLigh.PropertyChanged += EquipmentLighModel_PropertyChanged;
                            EquipmentLighModels.Add(equipmentLigh);
                            NordeTiaGCardIndex++;
                        }
                    }
                    #endregion

                    #region 主板
                    nordeTiaMBoard_Device[] MBoardDevices = null;
                    ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                    {
                        MBoardDevices = ledServiceApi.Service.GetiGameMBoardSpaceCalc();
                    });
                    if (MBoardDevices != null)
                    {
                        // Each board is split into up to six zones. Each zone becomes its own
                        // entry with a suffixed Id, a fixed Index and its own stroke colour, and a
                        // zone whose count is zero or less is not listed.
                        string MBoard = IsChinese ? "主板_" : "MBoard_";
                        foreach (var MBoardDevice in MBoardDevices)
                        {
                            // A board with no LEDs across all its zones is skipped before any zone
                            // is checked.
                            if (MBoardDevice.DeviceLEDInfo.All_LEDCount <= 0)
                            {
                                continue;
                            }
                            if (MBoardDevice.DeviceLEDInfo.MBoard_LED_Count > 0)
                            {
                                EquipmentLighModel equipmentLigh = new EquipmentLighModel();
                                // The suffix keeps zone Ids unique per board, so the
                                // saved-settings merge, which needs exactly one match, can tell
                                // the zones apart.
                                equipmentLigh.Id = MBoardDevice.DeviceID + "_MBoard_LED";
                                equipmentLigh.DeviceType = evreNia_DeviceType.DeviceType_MBoard;
                                equipmentLigh.EquipmentName = MBoard + "LED";
                                equipmentLigh.LEDMaxCount = MBoardDevice.DeviceLEDInfo.MBoard_LED_Count;
                                // Index tells the service which zone of the board is meant;
                                // StartUp sends it alongside DeviceId.
                                equipmentLigh.Index = 0;
                                equipmentLigh.LEDCount = MBoardDevice.DeviceLEDInfo.MBoard_LED_Count;
                                equipmentLigh.LEDSort = (int)LEDSort.Horizontal;
                                equipmentLigh.StrokeColor = Colors.Orange;
                                equipmentLigh.PropertyChanged += EquipmentLighModel_PropertyChanged;
                                EquipmentLighModels.Add(equipmentLigh);
                            }
                            if (MBoardDevice.DeviceLEDInfo.MBoard_12V_1_BAR_LED_Count > 0)
                            {
                                EquipmentLighModel equipmentLigh = new EquipmentLighModel();
                                equipmentLigh.Id = MBoardDevice.DeviceID + "_MBoard_12V_1";
                                equipmentLigh.DeviceType = evreNia_DeviceType.DeviceType_MBoard;
                                equipmentLigh.EquipmentName = MBoard + "12V_1";
                                // Zones keep fixed indices (12V_1 is 1, 12V_2 is 2, 5V_1 to 5V_3
                                // are 3 to 5) even when earlier zones are missing, so Index is not
                                // a position in the list.
                                equipmentLigh.Index = 1;
                                equipmentLigh.LEDMaxCount = MBoardDevice.DeviceLEDInfo.MBoard_12V_1_BAR_LED_Count;
                                equipmentLigh.LEDCount = MBoardDevice.DeviceLEDInfo.MBoard_12V_1_BAR_LED_Count;
                                equipmentLigh.LEDSort = (int)LEDSort.Horizontal;
                                equipmentLigh.StrokeColor = Colors.Yellow;
                                equipmentLigh.PropertyChanged += EquipmentLighModel_PropertyChanged;
                                EquipmentLighModels.Add(equipmentLigh);
                            }
                            if (MBoardDevice.DeviceLEDInfo.MBoard_12V_2_BAR_LED_Count > 0)
                            {
                                EquipmentLighModel equipmentLigh = new EquipmentLighModel();
                                equipmentLigh.Id = MBoardDevice.DeviceID + "_MBoard_12V_2";
                                equipmentLigh.DeviceType = evreNia_DeviceType.DeviceType_MBoard;
                                equipmentLigh.EquipmentName = MBoard + "12V_2";
                                equipmentLigh.Index = 2;
                                equipmentLigh.LEDMaxCount = MBoardDevice.DeviceLEDInfo.MBoard_12V_2_BAR_LED_Count;
                                equipmentLigh.LEDCount = MBoardDevice.DeviceLEDInfo.MBoard_12V_2_BAR_LED_Count;
                                equipmentLigh.LEDSort = (int)LEDSort.Horizontal;
                                equipmentLigh.StrokeColor = Colors.Green;
                                equipmentLigh.PropertyChanged += EquipmentLighModel_PropertyChanged;
                                EquipmentLighModels.Add(equipmentLigh);
                            }
                            if (MBoardDevice.DeviceLEDInfo.MBoard_5V_1_BAR_LED_Count > 0)
                            {
                                EquipmentLighModel equipmentLigh = new EquipmentLighModel();
                                equipmentLigh.Id = MBoardDevice.DeviceID + "_MBoard_5V_1";
                                equipmentLigh.DeviceType = evreNia_DeviceType.DeviceType_MBoard;
                                equipmentLigh.EquipmentName = MBoard + "5V_1";
                                equipmentLigh.Index = 3;
                                equipmentLigh.LEDMaxCount = MBoardDevice.DeviceLEDInfo.MBoard_5V_1_BAR_LED_Count;
                                equipmentLigh.LEDCount = MBoardDevice.DeviceLEDInfo.MBoard_5V_1_BAR_LED_Count;
                                equipmentLigh.LEDSort = (int)LEDSort.Horizontal;
                                equipmentLigh.StrokeColor = Colors.Blue;
                                equipmentLigh.PropertyChanged += EquipmentLighModel_PropertyChanged;
                                EquipmentLighModels.Add(equipmentLigh);
                            }
                            if (MBoardDevice.DeviceLEDInfo.MBoard_5V_2_BAR_LED_Count > 0)
                            {
                                EquipmentLighModel equipmentLigh = new EquipmentLighModel();
                                equipmentLigh.Id = MBoardDevice.DeviceID + "_MBoard_5V_2";
                                equipmentLigh.DeviceType = evreNia_DeviceType.DeviceType_MBoard;
                                equipmentLigh.EquipmentName = MBoard + "5V_2";
                                equipmentLigh.Index = 4;
                                equipmentLigh.LEDMaxCount = MBoardDevice.DeviceLEDInfo.MBoard_5V_2_BAR_LED_Count;
                                equipmentLigh.LEDCount = MBoardDevice.DeviceLEDInfo.MBoard_5V_2_BAR_LED_Count;
                                equipmentLigh.LEDSort = (int)LEDSort.Horizontal;
                                equipmentLigh.StrokeColor = Colors.BlueViolet;
                                equipmentLigh.PropertyChanged += EquipmentLighModel_PropertyChanged;
                                EquipmentLighModels.Add(equipmentLigh);
                            }
                            if (MBoardDevice.DeviceLEDInfo.MBoard_5V_3_BAR_LED_Count > 0)
                            {
                                EquipmentLighModel equipmentLigh = new EquipmentLighModel();
                                equipmentLigh.Id = MBoardDevice.DeviceID + "_MBoard_5V_3";
                                equipmentLigh.DeviceType = evreNia_DeviceType.DeviceType_MBoard;
                                equipmentLigh.EquipmentName = MBoard + "5V_3";
                                equipmentLigh.Index = 5;
                                equipmentLigh.LEDMaxCount = MBoardDevice.DeviceLEDInfo.MBoard_5V_3_BAR_LED_Count;
                                equipmentLigh.LEDCount = MBoardDevice.DeviceLEDInfo.MBoard_5V_3_BAR_LED_Count;
                                equipmentLigh.LEDSort = (int)LEDSort.Horizontal;
                                equipmentLigh.StrokeColor = Colors.Violet;
                                equipmentLigh.PropertyChanged += EquipmentLighModel_PropertyChanged;
                                EquipmentLighModels.Add(equipmentLigh);
                            }
                        }
                    }
                    #endregion

                    #region 内存
                    nordeTiaDRAM_Device[] nordeTiaDRAM_Devices = null;
                    ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                    {
                        nordeTiaDRAM_Devices = ledServiceApi.Service.GetiGameDRAMSpaceCalc();
                    });
                    if (nordeTiaDRAM_Devices != null)
                    {
                        // Reuses the card counter reset to 1, so memory modules are numbered from
                        // Mem_1 separately from the GPUs.
                        NordeTiaGCardIndex = 1;
                        string D_Ram = IsChinese ? "内存条_" : "Mem_";
                        foreach (var nordeTiaDRAM_Device in nordeTiaDRAM_Devices)
                        {
                            // Modules without LEDs are skipped and do not use up a number.
                            if (nordeTiaDRAM_Device.DeviceLEDCount <= 0)
                            {
                                continue;
                            }
                            EquipmentLighModel equipmentLigh = new EquipmentLighModel();
                            equipmentLigh.Id = nordeTiaDRAM_Device.DeviceID;
                            equipmentLigh.EquipmentName = D_Ram + NordeTiaGCardIndex;
                            equipmentLigh.DeviceType = evreNia_DeviceType.DeviceType_DRAM;
                            equipmentLigh.LEDMaxCount = nordeTiaDRAM_Device.DeviceLEDCount;
                            equipmentLigh.LEDCount = nordeTiaDRAM_Device.DeviceLEDCount;
                            equipmentLigh.LEDSort = (int)LEDSort.Horizontal;
                            equipmentLigh.StrokeColor = Colors.Cornsilk;
                            equipmentLigh.PropertyChanged += EquipmentLighModel_PropertyChanged;
                            EquipmentLighModels.Add(equipmentLigh);
                            NordeTiaGCardIndex++;
                        }
                    }
                    #endregion
                }
                // Loads saved controls and per-device entries. It must come after device discovery
                // so the merge below has entries to match.
                InitConfig();
                if (SpaceLightModels != null)
                {
                    foreach (var item in SpaceLightModels)
                    {
                        // Matches by Id. A saved entry whose Id matches no current device, or more
                        // than one, is ignored, so missing hardware drops out without notice.
                        var equipmentLigh = EquipmentLighModels.Where(e => e.Id == item.Id).ToList();
                        if (equipmentLigh.Count == 1)
                        {
                            var E = equipmentLigh.FirstOrDefault();
                            if (E != null)
                            {
                                E.LEDSort = item.LEDSort;
                                // A negative stored layout falls back to Horizontal.
                                if (E.LEDSort < 0)
                                {
                                    E.LEDSort = (int)(LEDSort.Horizontal);
                                }
                                // An empty saved name keeps the generated name, such as GPU_1.
                                if (!string.IsNullOrEmpty(item.EquipmentName))
                                {
                                    E.EquipmentName = item.EquipmentName;
                                }
                                // Coordinates are taken as stored, with no check against the
                                // current LED count.
                                E.CoordinateDatas = item.CoordinateDatas;
                                // Zero in the file means no saved count. Otherwise the saved count
                                // is capped at the hardware maximum: saved 40 with a maximum of 30
                                // gives 30.
                                if (item.LEDCount != 0)
                                {
                                    E.LEDCount = E.LEDMaxCount < item.LEDCount ? E.LEDMaxCount : item.LEDCount;
                                }
                                // Only RGB is restored, so the colours come back fully opaque.
                                E.StrokeBrush = new SolidColorBrush(Color.FromRgb(item.StrokeBrush.R,item.StrokeBrush.G,item.StrokeBrush.B));
                                E.StrokeColor = Color.FromRgb(item.StrokeColor.R, item.StrokeColor.G,item.StrokeColor.B);
                                // Joined state is restored both as IsChecked and as grid
                                // membership, keeping the two in step as AddEquipment expects.
                                E.IsChecked = item.IsJoin;
                                if (E.IsChecked)
                                {
                                    GridEquipmentLighModels.Add(E);
                                }
                            }
                        }
                    }
                }
                // Set before SelectedLightingEffect, which does nothing while Init is false.
                Init = true;
                //默认值
                SelectedLightingEffect();
            }
        }

        /// <summary>
        /// Applies saved screen settings, but only when at least one device entry was saved.
        /// Otherwise brightness 255, speed 4, sensitivity 20 and the red colour stay as they are,
        /// no effect is selected, and the running state is not restored.
        /// </summary>
        private void InitConfig()
        {
            if (SpaceLightConfig.Config.SpaceLightModels == null || SpaceLightConfig.Config.SpaceLightModels.Count == 0)
            {
                return;
            }
            Bri = SpaceLightConfig.Config.Bri;
            Speed = SpaceLightConfig.Config.Speed;
            Sensitivity = SpaceLightConfig.Config.Sensitivity;
            // Picks the list entry with the saved effect. If none matches, the selection becomes
            // null and StartUp will refuse to start.
            SelectedLightingEffectModel = LightingEffectModels.Where(L => L.LightingEffect == SpaceLightConfig.Config.SelectEffect).FirstOrDefault();
            SpaceLightModels = SpaceLightConfig.Config.SpaceLightModels;
            SelectedColor = Color.FromRgb(SpaceLightConfig.Config.Color.R, SpaceLightConfig.Config.Color.G, SpaceLightConfig.Config.Color.B);
            BetaCheck = SpaceLightConfig.Config.BetaCheck;
            ComputerCheck = SpaceLightConfig.Config.ComputerCheck;
            BackgroundCheck = SpaceLightConfig.Config.BackgroundCheck;
            // LightingModel 2 is the value SaveConfig writes and StopSpaceCalc replaces with 1.
            // Finding it here restores the running state by starting the canvas timer and setting
            // IsStartUp; SetSpaceCalc is not called in this method.
            if (configManager.Config.LightingModel == 2)
            {
                BackTimer.Start();
                IsStartUp = true;
            }
        }

        /// <summary>
        /// Writes to two files. The global lighting config is switched on with LightingModel 2,
        /// then the per-screen file gets every control value and every discovered device. Because
        /// the name text box handlers call this too, renaming a device also sets LightingModel to
        /// 2.
        /// </summary>
        private void SaveConfig()
        {
            configManager.Config.Enable = true;
            configManager.Config.LightingModel =2;
            configManager.SaveConfig();
            SpaceLightConfig.Config.Bri = Bri;
            SpaceLightConfig.Config.Speed = Speed;
            SpaceLightConfig.Config.Sensitivity = Sensitivity;
            // With no effect selected, the effect already in the file is kept.
            if (SelectedLightingEffectModel != null)
            {
                SpaceLightConfig.Config.SelectEffect = SelectedLightingEffectModel.LightingEffect;
            }

            SpaceLightConfig.Config.ComputerCheck = ComputerCheck;
            SpaceLightConfig.Config.BackgroundCheck = BackgroundCheck;
            SpaceLightConfig.Config.BetaCheck = BetaCheck;
            // The saved device list is rebuilt from scratch, so entries for devices not found in
            // this session are dropped when saving.
            SpaceLightConfig.Config.SpaceLightModels = new List<SpaceLightModel>();
            // Colours are stored as RGB only; alpha is not saved.
            SpaceLightConfig.Config.Color = new evreNia.Contracts.LCD.Color() { R = SelectedColor.R, G = SelectedColor.G, B = SelectedColor.B };
            foreach (EquipmentLighModel EquipmentLigh in EquipmentLighModels)
            {
                SpaceLightModel spaceLightModel = new SpaceLightModel
                {
                    DeviceType = EquipmentLigh.DeviceType,
                    Id = EquipmentLigh.Id,
                    Index = EquipmentLigh.Index,
                    LEDSort = EquipmentLigh.LEDSort,
                    LEDCount = EquipmentLigh.LEDCount,
                    EquipmentName = EquipmentLigh.EquipmentName,
                    IsJoin = EquipmentLigh.IsChecked,
                    CoordinateDatas = EquipmentLigh.CoordinateDatas,
                    StrokeBrush = new evreNia.Contracts.LCD.Color() { R = EquipmentLigh.StrokeBrush.Color.R, G = EquipmentLigh.StrokeBrush.Color.G, B = EquipmentLigh.StrokeBrush.Color.B },
                    StrokeColor = new evreNia.Contracts.LCD.Color() { R = EquipmentLigh.StrokeColor.R, G = EquipmentLigh.StrokeColor.G, B = EquipmentLigh.StrokeColor.B }
                };
                SpaceLightConfig.Config.SpaceLightModels.Add(spaceLightModel);
            }
            SpaceLightConfig.SaveConfig();
        }

        /// <summary>
        /// Only records the stopped state (LightingModel 1) in the global config; callers stop the
        /// service and the timer themselves.
        /// </summary>
        private void StopSpaceCalc()
        {
            configManager.Config.LightingModel = 1;
            configManager.SaveConfig();
        }

        private void EquipmentLighModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Toggles a device into or out of the grid by Id, keeping IsChecked equal to grid
        /// membership. An unknown Id does nothing, and when Ids repeat the first match is used.
        /// </summary>
        public void AddEquipment(string Id)
        {
            var EquipmentLighModel = EquipmentLighModels.Where(e => e.Id == Id).FirstOrDefault();
            if ( EquipmentLighModel != null)
            {
                if (GridEquipmentLighModels.Contains(EquipmentLighModel))
                {
                    GridEquipmentLighModels.Remove(EquipmentLighModel);
                    EquipmentLighModel.IsChecked = false;
                }
                else
                {
                    GridEquipmentLighModels.Add(EquipmentLighModel);
                    EquipmentLighModel.IsChecked = true;
                }
            }
        }

        #region 固定颜色
        /// <summary>
        /// Default red. OnViewLoaded sets red again, and InitConfig may replace it with the saved
        /// colour.
        /// </summary>
        private Color _selectedColor = Colors.Red;
        public Color SelectedColor
        {
            get { return _selectedColor; }
            set
            {
                if (Color.Equals(_selectedColor, value))
                {
                    return;
                }
                _selectedColor = value;
                this.OnPropertyChanged("SelectedColor");
            }
        }

        /// <summary>
        /// SelectedLightingEffect sets this to true for LightBreathing and to false for the other
        /// listed effects except Rainbow, which leaves it unchanged.
        /// </summary>
        private bool _isCheckedColor = true;
        public bool IsCheckedColor
        {
            get { return _isCheckedColor; }
            set
            {
                if (_isCheckedColor == value)
                {
                    return;
                }
                _isCheckedColor = value;
                this.OnPropertyChanged("IsCheckedColor");
            }
        }

        /// <summary>
        /// Colour picker callback; a null argument is ignored and the current colour stays.
        /// </summary>
        public void ColorChangedEvent(object sender, ColorEventArgs eventArgs)
        {
            if (eventArgs == null)
            {
                return;
            }
            SelectedColor = eventArgs.Color;
        }
        #endregion

        #region Effects
        private LightingEffectModel _selectedLightingEffectModel;
        /// <summary>
        /// Pairs a localised display name with the effect value sent to the service. The selection
        /// is restored by comparing LightingEffect, because rebuilt lists hold new instances.
        /// </summary>
        public class LightingEffectModel : PropertyChangedBase
        {
            private string _lightingname;
            public string LightingName
            {
                get { return _lightingname; }
                set
                {
                    // Ordinal comparison, so only a real text change raises a notification.
                    if (string.Equals(_lightingname, value, StringComparison.Ordinal))
                        return;

                    _lightingname = value;
                    NotifyOfPropertyChange(nameof(LightingName));
                }
            }

            private nordeTiaSpaceCalc_LEDType _lightingEffect;
            public nordeTiaSpaceCalc_LEDType LightingEffect
            {
                get { return _lightingEffect; }
                set
                {
                    if (_lightingEffect == value)
                        return;
                    _lightingEffect = value;
                    NotifyOfPropertyChange(nameof(LightingEffect));
                }
            }
        }


        public LightingEffectModel SelectedLightingEffectModel
        {
            get => _selectedLightingEffectModel;
            set
            {
                if (Equals(_selectedLightingEffectModel, value)) return;
                _selectedLightingEffectModel = value;
                this.OnPropertyChanged(nameof(SelectedLightingEffectModel));
            }
        }


        /// <summary>
        /// Applies per-effect UI rules for the current selection. It does nothing before setup
        /// finishes or when nothing is selected, so calls made while loading are ignored.
        /// </summary>
        public void SelectedLightingEffect()
        {
            if (Init == false)
            {
                return;
            }
            if (SelectedLightingEffectModel == null)
            {
                return;
            }
            var lightingEffect = SelectedLightingEffectModel.LightingEffect;
            // Relies on the enum's declared order: every value from None up to MusicRainbowRoll
            // inclusive disables sensitivity, and only MusicFastTurn and MusicAmbient enable it.
            // Any other value leaves the flag unchanged.
            if (lightingEffect >= nordeTiaSpaceCalc_LEDType.None && lightingEffect <= nordeTiaSpaceCalc_LEDType.MusicRainbowRoll)
            {
                IsSensitivityEnabled = false;
            }
            else if (lightingEffect == nordeTiaSpaceCalc_LEDType.MusicFastTurn || lightingEffect == nordeTiaSpaceCalc_LEDType.MusicAmbient)
            {
                IsSensitivityEnabled = true;
            }
            // Rainbow leaves IsCheckedColor as it was; values not listed return without any
            // change.
            switch (SelectedLightingEffectModel.LightingEffect)
            {
                case nordeTiaSpaceCalc_LEDType.Rainbow:
                    break;
                case nordeTiaSpaceCalc_LEDType.LightBreathing:
                    IsCheckedColor = true;
                    break;
                case nordeTiaSpaceCalc_LEDType.Gradient:
                case nordeTiaSpaceCalc_LEDType.FlashLighting:
                case nordeTiaSpaceCalc_LEDType.MusicRainbowRoll:
                case nordeTiaSpaceCalc_LEDType.MusicFastTurn:
                case nordeTiaSpaceCalc_LEDType.MusicAmbient:
                    IsCheckedColor = false;
                    break;
                default:
                    return;
            }
        }
        #endregion

        #region 速度
        /// <summary>
        /// Sent to the service unchanged in StartUp; default 4.
        /// </summary>
        private int _speed = 4;
        public int Speed
        {
            get => _speed;
            set
            {
                if (_speed == value)
                {
                    return;
                }
                _speed = value;
                this.OnPropertyChanged(nameof(Speed));
            }
        }
        /// <summary>
        /// Returns early before setup and otherwise does nothing. A new speed reaches the service
        /// only when StartUp next sends parameters.
        /// </summary>
        public void SpeedChanged()
        {
            if (Init == false)
            {
                return;
            }
        }

        #endregion

        #region 亮度
        /// <summary>
        /// StartUp divides by 255f, so the default 255 sends a brightness of 1.0 and 128 sends
        /// about 0.502.
        /// </summary>
        private int _bri = 255;

        public int Bri
        {
            get => _bri;
            set
            {
                if (_bri == value)
                {
                    return;
                }
                _bri = value;
                this.OnPropertyChanged(nameof(Bri));
            }
        }
        public void BrightnessChanged()
        {
            if (Init == false)
            {
                return;
            }
        }
        #endregion

        #region 灵敏度

        /// <summary>
        /// True only after MusicFastTurn or MusicAmbient is applied by SelectedLightingEffect.
        /// </summary>
        private bool _isSensitivityEnabled;
        public bool IsSensitivityEnabled
        {
            get => _isSensitivityEnabled;
            set
            {
                if (_isSensitivityEnabled == value)
                {
                    return;
                }
                _isSensitivityEnabled = value;
                this.OnPropertyChanged(nameof(IsSensitivityEnabled));
            }
        }

        /// <summary>
        /// Default 20; sent unchanged as the service's Sensitivity in StartUp.
        /// </summary>
        private int _sensitivity=20;

        public int Sensitivity
        {
            get => _sensitivity;
            set
            {
                if (_sensitivity == value)
                {
                    return;
                }
                _sensitivity = value;
                this.OnPropertyChanged(nameof(Sensitivity));
            }
        }
        
        public void SensitivityChanged()
        {
            if (Init == false)
            {
                return;
            }
        }
        #endregion

        #region 开启运行
        /// <summary>
        /// True while space lighting runs; StartUp reads it to decide between starting and
        /// stopping.
        /// </summary>
        private bool _isStartUp = false;

        public bool IsStartUp
        {
            get => _isStartUp;
            set
            {
                if (_isStartUp == value)
                {
                    return;
                }
                _isStartUp = value;
                this.OnPropertyChanged(nameof(IsStartUp));
            }
        }
        /// <summary>
        /// Toggle. When stopped, it checks that an effect is selected and the grid has devices,
        /// builds point lists relative to the bounding box, sends them with the effect settings,
        /// starts the timer and saves. When running, it stops the timer, clears the canvas, records
        /// the stop and tells the service to stop.
        /// </summary>
        public void StartUp()
        {
            if (IsStartUp == false)
            {
                nordeTiaSpaceCalc_LEDParameter SpaceCalcParam;
                if (SelectedLightingEffectModel == null)
                {
                    // Each failed check shows a message and returns before anything changes, so
                    // IsStartUp stays false.
                    _ = WindowManagerEx.ShowMessageBoxEx(windowManager, Language.SpaceLight_BS0023, "",
                        MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None);
                    return;
                }
                if (GridEquipmentLighModels.Count == 0)
                {
                    _ = WindowManagerEx.ShowMessageBoxEx(windowManager, Language.SpaceLight_BS0024, "",
                        MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None);
                    return;
                }
                // Must run before the point lists are built: it fills LEDRGBDatas with absolute
                // points to find the box, and the next step clears that list for the relative
                // points. A null box means no joined device has an in-range point, and startup
                // stops without a message.
                var rect = GetMinRect();
                if (rect == null)
                {
                    return;
                }
                List<nordeTiaSpaceCalc_LEDDataParameter> LEDDataParameters = new List<nordeTiaSpaceCalc_LEDDataParameter>();
                LEDRGBDatas.Clear();
                foreach (var EquipmentLigh in GridEquipmentLighModels)
                {
                    nordeTiaSpaceCalc_LEDDataParameter SpaceLED = new nordeTiaSpaceCalc_LEDDataParameter
                    {
                        DeviceId = EquipmentLigh.Id,
                        DeviceType = EquipmentLigh.DeviceType,
                        Index = EquipmentLigh.Index,
                        PointList = new nordeTiaSpaceCalc_PointList()
                        {
                            Length = EquipmentLigh.LEDCount,
                            Points =new nordeTiaSpaceCalc_Point[100]
                        }
                    };
                    int pointIndex = 0;
                    switch ((LEDSort)EquipmentLigh.LEDSort)
                    {
                        // Horizontal: each coordinate run places LEDCount LEDs left to right along
                        // one row. With StartCol 10, StartRow 20, LEDCount 3 and a box at X 10, Y
                        // 80, the row flips to 100 - 20 = 80, giving points (0,0), (1,0) and
                        // (2,0).
                        case LEDSort.Horizontal:
                            foreach (var coordinateData in EquipmentLigh.CoordinateDatas)
                            {
                                for (int i = 0; i < coordinateData.LEDCount; i++)
                                {
                                    // Points whose column or flipped row falls outside 0 to 100
                                    // are skipped, not clamped, so a device may send fewer points
                                    // than Length.
                                    if (pointIndex < SpaceLED.PointList.Points.Length && (int)coordinateData.StartCol + i >= 0 && (int)coordinateData.StartCol + i <= 100 && 100 - (int)coordinateData.StartRow >= 0 && 100 - (int)coordinateData.StartRow <= 100)
                                    {
                                        nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new nordeTiaSpaceCalc_Point() { X = (int)coordinateData.StartCol + i - rect.X, Y = 100 - (int)coordinateData.StartRow - rect.Y };
                                        SpaceLED.PointList.Points[pointIndex++] = nordeTiaSpaceCalc_Point;
                                        LEDRGBDatas.Add(nordeTiaSpaceCalc_Point);
                                    }
                                }
                            }
                            break;
                        // Vertical: the run goes down the grid from StartRow, so the flipped Y
                        // drops by one per LED. StartCol 5, StartRow 30, LEDCount 2 gives absolute
                        // (5,70) and (5,69) before the box offset is removed.
                        case LEDSort.Vertical:
                            foreach (var coordinateData in EquipmentLigh.CoordinateDatas)
                            {
                                for (int i = 0; i < coordinateData.LEDCount; i++)
                                {
                                    if (pointIndex < SpaceLED.PointList.Points.Length && (int)coordinateData.StartCol >= 0 && (int)coordinateData.StartCol <= 100 && 100 - (int)coordinateData.StartRow - i >= 0 && 100 - (int)coordinateData.StartRow - i <= 100)
                                    {
                                        nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new nordeTiaSpaceCalc_Point() { X = (int)(coordinateData.StartCol - rect.X), Y = 100 - (int)coordinateData.StartRow - i - rect.Y };
                                        SpaceLED.PointList.Points[pointIndex++] = nordeTiaSpaceCalc_Point;
                                        LEDRGBDatas.Add(nordeTiaSpaceCalc_Point);
                                    }
                                }
                            }
                            break;
                        // Custom: each coordinate entry is a single LED at its own position, and
                        // the entry's LEDCount is not read.
                        case LEDSort.Custom:
                            // Separate counter from pointIndex; it advances only for points that
                            // pass the range check.
                            int index = 0;
                            foreach (var coordinateData in EquipmentLigh.CoordinateDatas)
                            {
                                if ((int)coordinateData.StartCol >= 0 && (int)coordinateData.StartCol <= 100 && 100 - (int)coordinateData.StartRow >= 0 && 100 - (int)coordinateData.StartRow <= 100)
                                {
                                    nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new nordeTiaSpaceCalc_Point() { X = (int)(coordinateData.StartCol - rect.X), Y = 100 - (int)coordinateData.StartRow - rect.Y };
                                    SpaceLED.PointList.Points[index] = nordeTiaSpaceCalc_Point;
                                    LEDRGBDatas.Add(nordeTiaSpaceCalc_Point);
                                    index++;
                                }
                            }
                            break;
                    }
                    LEDDataParameters.Add(SpaceLED);
                }
                // Each joined device adds one entry, so this holds whenever the grid check above
                // passed.
                if (LEDDataParameters.Count > 0)
                {
                    // X_length and Y_length give the service the box size, matching the relative
                    // coordinates built above, which run from 0 to Width - 1 and 0 to Height - 1.
                    SpaceCalcParam = new nordeTiaSpaceCalc_LEDParameter()
                    {
                        X_length = rect.Width,
                        Y_length = rect.Height,
                        LEDType = SelectedLightingEffectModel.LightingEffect,
                        Color = SelectedColor.ToColorRGB1(),
                        Brightness = Bri / 255f,
                        Speed = Speed,
                        Sensitivity = Sensitivity,
                        FPS = 40
                    };
                    // The service is called only when the API object exists; the timer still
                    // starts and settings still save either way.
                    ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                    {
                        if (ledServiceApi != null)
                        {
                            ledServiceApi.Service.SetSpaceCalc(LEDDataParameters, SpaceCalcParam);
                        }
                    });
                }
                BackTimer.Start();
                IsStartUp = true;
                // Saving writes LightingModel 2, which lets InitConfig restore the running state
                // on the next load.
                SaveConfig();
            }
            else
            {
                // Stop path: the canvas gets an empty list, whereas the close-message handler sets
                // it to null.
                BackTimer.Stop();
                IsStartUp = false;
                CanvasBackground = new List<PointRGBInfo>();
                // Records LightingModel 1, so the next load does not restore the running state.
                StopSpaceCalc();
                ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                {
                    if (ledServiceApi != null)
                    {
                        ledServiceApi.Service.StopSpaceCalc();
                    }
                });
            }
        }
        #endregion

        #region background
        /// <summary>
        /// Per-point colours for the canvas. Each tick assigns a new list, and because Equals on
        /// lists compares references, every assignment raises a change notification.
        /// </summary>
        private List<PointRGBInfo> _canvasBackground;

        public List<PointRGBInfo> CanvasBackground
        {
            get => _canvasBackground;
            set
            {
                if (Equals(_canvasBackground, value)) return;
                _canvasBackground = value;
                this.OnPropertyChanged(nameof(CanvasBackground));
            }
        }

        /// <summary>
        /// Defaults to on. Together with BackgroundCheck it decides what the timer draws, and
        /// BetaCheckClick saves it immediately.
        /// </summary>
        private bool _betaCheck = true;

        public bool BetaCheck
        {
            get => _betaCheck;
            set
            {
                if (_betaCheck == value)
                {
                    return;
                }
                _betaCheck = value;
                this.OnPropertyChanged(nameof(BetaCheck));
            }
        }

        private bool _computerCheck = true;

        public bool ComputerCheck
        {
            get => _computerCheck;
            set
            {
                if (_computerCheck == value)
                {
                    return;
                }
                _computerCheck = value;
                this.OnPropertyChanged(nameof(ComputerCheck));
            }
        }

        /// <summary>
        /// Defaults to off. When on, the timer assigns an empty canvas list instead of fetching
        /// colours.
        /// </summary>
        private bool _backgroundCheck;

        public bool BackgroundCheck
        {
            get => _backgroundCheck;
            set
            {
                if (_backgroundCheck == value)
                {
                    return;
                }
                _backgroundCheck = value;
                this.OnPropertyChanged(nameof(BackgroundCheck));
            }
        }
        #endregion

        /// <summary>
        /// System.Timers raises this on a thread-pool thread, so the handler calls itself again
        /// synchronously on the UI thread and returns. When Application.Current is null, the
        /// null-conditional yields null, which does not equal false, so the handler carries on
        /// without switching threads.
        /// </summary>
        private void TimerElapsedEventHandler(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (Application.Current?.Dispatcher.CheckAccess() == false)
            {
                Execute.OnUIThreadSync(() => TimerElapsedEventHandler(sender, e));
                return;
            }
            // With both options off, the canvas is cleared to null and no points are computed.
            if (BetaCheck == false && BackgroundCheck == false)
            {
                CanvasBackground = null;
                return;
            }
            // Skips the work while the screen's view is hidden.
            if (View.IsVisible == false)
            {
                return;
            }
            bool IsRun = true;
            // IsRun stays true when there is no main window, so only a minimised main window
            // pauses the refresh.
            Execute.OnUIThreadSync(() =>
            {
                if (Application.Current.MainWindow != null)
                {
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        IsRun = false;
                    }
                }
            });
            if (IsRun == false)
            {
                return;
            }
            // GetMinRect fills LEDRGBDatas with absolute points. The loop below then replaces them
            // with box-relative points, using the same rules as StartUp but without the 100-point
            // cap.
            var rect = GetMinRect();
            if (rect == null)
            {
                return;
            }

            LEDRGBDatas.Clear();
            foreach (var EquipmentLigh in GridEquipmentLighModels)
            {
                switch ((LEDSort)EquipmentLigh.LEDSort)
                {
                    case LEDSort.Horizontal:
                        foreach (var coordinateData in EquipmentLigh.CoordinateDatas)
                        {
                            for (int i = 0; i < coordinateData.LEDCount; i++)
                            {
                                if ((int)coordinateData.StartCol + i >= 0 && (int)coordinateData.StartCol + i <= 100 && 100 - (int)coordinateData.StartRow >= 0 && 100 - (int)coordinateData.StartRow <= 100)
                                {
                                    nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new nordeTiaSpaceCalc_Point() { X = (int)coordinateData.StartCol + i - rect.X, Y = 100 - (int)coordinateData.StartRow - rect.Y };
                                    LEDRGBDatas.Add(nordeTiaSpaceCalc_Point);
                                }
                            }
                        }
                        break;
                    case LEDSort.Vertical:
                        foreach (var coordinateData in EquipmentLigh.CoordinateDatas)
                        {
                            for (int i = 0; i < coordinateData.LEDCount; i++)
                            {
                                if ((int)coordinateData.StartCol >= 0 && (int)coordinateData.StartCol <= 100 && 100 - (int)coordinateData.StartRow - i >= 0 && 100 - (int)coordinateData.StartRow - i <= 100)
                                {
                                    nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new nordeTiaSpaceCalc_Point() { X = (int)(coordinateData.StartCol - rect.X), Y = 100 - (int)coordinateData.StartRow - i - rect.Y };
                                    LEDRGBDatas.Add(nordeTiaSpaceCalc_Point);
                                }
                            }
                        }
                        break;
                    case LEDSort.Custom:
                        foreach (var coordinateData in EquipmentLigh.CoordinateDatas)
                        {
                            if ((int)coordinateData.StartCol >= 0 && (int)coordinateData.StartCol <= 100 && 100 - (int)coordinateData.StartRow >= 0 && 100 - (int)coordinateData.StartRow <= 100)
                            {
                                nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new nordeTiaSpaceCalc_Point() { X = (int)(coordinateData.StartCol - rect.X), Y = 100 - (int)coordinateData.StartRow - rect.Y };
                                LEDRGBDatas.Add(nordeTiaSpaceCalc_Point);
                            }
                        }
                        break;
                }
            }
            // With no in-range points there is nothing to colour, and CanvasBackground keeps its
            // last value.
            if (LEDRGBDatas.Count == 0)
            {
                return;
            }
            if (rect == null)
            {
                return;
            }
            List<PointRGBInfo> pointRGBInfos = new List<PointRGBInfo>();
            // Colours are fetched only when BetaCheck is on and BackgroundCheck is off; in every
            // other case that reaches here, the canvas gets an empty list.
            if (BetaCheck && BackgroundCheck == false)
            {
                var backgroundLEDs = GetRGBData(LEDRGBDatas);
                if (backgroundLEDs != null)
                {
                    foreach (var backgroundLED in backgroundLEDs)
                    {
                        // Converts each point back to canvas coordinates by undoing the box offset
                        // and then the row flip: relative (0,0) in a box at X 10, Y 80 becomes X
                        // 10, Y 100 - 80 = 20.
                        pointRGBInfos.Add(new PointRGBInfo() { X = backgroundLED.X + rect.X, Y = 100 - (backgroundLED.Y + rect.Y), Color = Color.FromRgb(backgroundLED.rgb.r, backgroundLED.rgb.g, backgroundLED.rgb.b) });
                    }
                }
            }
            CanvasBackground = pointRGBInfos;
        }

        public List<LEDRGBData> GetRGBData(List<nordeTiaSpaceCalc_Point> nordeTiaSpaceCalc_Points)
        {
            return null;
        }
        /// <summary>
        /// Scratch list shared by GetMinRect, StartUp and the timer. Each clears and refills it, so
        /// its contents hold only until the next of those runs.
        /// </summary>
        List<nordeTiaSpaceCalc_Point> LEDRGBDatas = new List<nordeTiaSpaceCalc_Point>();
        /// <summary>
        /// Returns the smallest box covering every in-range LED point of the joined devices, in
        /// absolute grid coordinates with Y flipped to 100 - row, or null when there are no points
        /// or anything throws. Points (10,80), (11,80) and (12,80) give X 10, Y 80, Width 3, Height
        /// 1, because both sizes count cells inclusively.
        /// </summary>
        private MinRect GetMinRect()
        {
            try
            {
                LEDRGBDatas.Clear();
                foreach (var EquipmentLigh in GridEquipmentLighModels)
                {
                    switch ((LEDSort)EquipmentLigh.LEDSort)
                    {
                        case LEDSort.Horizontal:
                            foreach (var coordinateData in EquipmentLigh.CoordinateDatas)
                            {
                                for (int i = 0; i < coordinateData.LEDCount; i++)
                                {
                                    if ((int)coordinateData.StartCol + i >= 0 && (int)coordinateData.StartCol + i <= 100 && 100 - (int)coordinateData.StartRow >= 0 && 100 - (int)coordinateData.StartRow <= 100)
                                    {
                                        // Absolute coordinates with no box offset, unlike the same
                                        // loops in StartUp and the timer.
                                        nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new nordeTiaSpaceCalc_Point() { X = (int)coordinateData.StartCol + i, Y = 100 - (int)coordinateData.StartRow };
                                        LEDRGBDatas.Add(nordeTiaSpaceCalc_Point);
                                    }
                                }
                            }
                            break;
                        case LEDSort.Vertical:
                            foreach (var coordinateData in EquipmentLigh.CoordinateDatas)
                            {
                                for (int i = 0; i < coordinateData.LEDCount; i++)
                                {
                                    if ((int)coordinateData.StartCol >= 0 && (int)coordinateData.StartCol <= 100 && 100 - (int)coordinateData.StartRow - i >= 0 && 100 - (int)coordinateData.StartRow - i <= 100)
                                    {
                                        nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new nordeTiaSpaceCalc_Point() { X = (int)coordinateData.StartCol, Y = 100 - (int)coordinateData.StartRow - i };
                                        LEDRGBDatas.Add(nordeTiaSpaceCalc_Point);
                                    }
                                }
                            }
                            break;
                        case LEDSort.Custom:
                            foreach (var coordinateData in EquipmentLigh.CoordinateDatas)
                            {
                                if ((int)coordinateData.StartCol >= 0 && (int)coordinateData.StartCol <= 100 && 100 - (int)coordinateData.StartRow >= 0 && 100 - (int)coordinateData.StartRow <= 100)
                                {
                                    nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new nordeTiaSpaceCalc_Point() { X = (int)coordinateData.StartCol, Y = 100 - (int)coordinateData.StartRow };
                                    LEDRGBDatas.Add(nordeTiaSpaceCalc_Point);
                                }
                            }
                            break;
                    }
                }
                // No joined device produced an in-range point, so there is no box.
                if (LEDRGBDatas == null || LEDRGBDatas.Count == 0)
                {
                    return null;
                }
                int minX = 1, minY = 1, maxX = 1, maxY = 1;
                List<int> allX =new List<int>();
                List<int> allY = new List<int>();
                for (int i = 0; i < LEDRGBDatas.Count; i++)
                {
                    var LEDRGBData = LEDRGBDatas[i];
                    allX.Add(LEDRGBData.X);
                    allY.Add(LEDRGBData.Y);
                }
                if (allX.Count() == 0 || allY.Count() == 0)
                {
                    return null;
                }
                minX = allX.Min(); maxX = allX.Max();
                minY = allY.Min(); maxY = allY.Max();
                MinRect minRect = new MinRect()
                {
                    Width = maxX - minX + 1,
                    Height = maxY - minY + 1,
                    X = minX,
                    Y = minY
                };
                return minRect;
            }
            catch (Exception )
            {
                return null;
            }
        }

        #region 改变背景
        /// <summary>
        /// Each check box click saves only its own flag straight away; the rest of SaveConfig is
        /// not run, so the global lighting mode is left alone.
        /// </summary>
        public void BetaCheckClick()
        {
            SpaceLightConfig.Config.BetaCheck = BetaCheck;
            SpaceLightConfig.SaveConfig();
        }
        /// <summary>
        /// Saves ComputerCheck on its own, in the same way as BetaCheckClick.
        /// </summary>
        public void PCCheckClick()
        {
            SpaceLightConfig.Config.ComputerCheck = ComputerCheck;
            SpaceLightConfig.SaveConfig();
        }
        public void BackgroundCheckClick()
        {
            SpaceLightConfig.Config.BackgroundCheck = BackgroundCheck;
            SpaceLightConfig.SaveConfig();
        }
        #endregion

        #region 语言更改
        /// <summary>
        /// Rebuilds the effect list so the names pick up the new language, then reselects by effect
        /// value because the old selected object is not in the new list. With no prior selection,
        /// nothing is reselected.
        /// </summary>
        public void Handle(LanguageHandover message)
        {
            nordeTiaSpaceCalc_LEDType nordeTiaSpaceCalc_LED = nordeTiaSpaceCalc_LEDType.None;
            if (SelectedLightingEffectModel != null)
            {
                nordeTiaSpaceCalc_LED = SelectedLightingEffectModel.LightingEffect;
            }
            // The old collection is emptied before it is replaced, so anything still bound to it
            // sees it cleared.
            LightingEffectModels.Clear();
            LightingEffectModels = new BindableCollection<LightingEffectModel>()
            {
                new LightingEffectModel(){LightingName=Language.SpaceLight_BS0022,LightingEffect= nordeTiaSpaceCalc_LEDType.Rainbow},
            new LightingEffectModel(){LightingName=Language.SpaceLight_BS0028, LightingEffect = nordeTiaSpaceCalc_LEDType.Gradient},
            new LightingEffectModel(){LightingName=Language.SpaceLight_BS0029, LightingEffect = nordeTiaSpaceCalc_LEDType.LightBreathing },
            new LightingEffectModel(){LightingName=Language.SpaceLight_BS0030, LightingEffect = nordeTiaSpaceCalc_LEDType.FlashLighting },
            new LightingEffectModel(){LightingName=Language.SpaceLight_BS0031,  LightingEffect = nordeTiaSpaceCalc_LEDType.MusicRainbowRoll},
            new LightingEffectModel(){LightingName=Language.SpaceLight_BS0032, LightingEffect = nordeTiaSpaceCalc_LEDType.MusicFastTurn },
            new LightingEffectModel(){LightingName=Language.SpaceLight_BS0033,LightingEffect =  nordeTiaSpaceCalc_LEDType.MusicAmbient}
            };

            if (nordeTiaSpaceCalc_LED != nordeTiaSpaceCalc_LEDType.None)
            {
                SelectedLightingEffectModel = LightingEffectModels.Where(l => l.LightingEffect == nordeTiaSpaceCalc_LED).ToList().FirstOrDefault();
            }
        }
        #endregion

        /// <summary>
        /// A double-click unlocks the name box for editing and shows a 1-pixel border. The sender
        /// must be a TextBox, or the cast throws.
        /// </summary>
        public void TextMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            textBox.IsReadOnly = false;
            textBox.BorderThickness = new Thickness(1);
        }

        /// <summary>
        /// Leaving the box locks it again and calls SaveConfig, which also writes LightingModel 2
        /// to the global config.
        /// </summary>
        public void TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            textBox.IsReadOnly = true;
            textBox.BorderThickness = new Thickness(0);
            SaveConfig();
        }

        /// <summary>
        /// Only Return commits the edit: it locks the box, clears keyboard focus and saves. Any
        /// other key leaves the box editable.
        /// </summary>
        public void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox textBox = (TextBox)sender;
                textBox.IsReadOnly = true;
                textBox.BorderThickness = new Thickness(0);
                Keyboard.ClearFocus();
                SaveConfig();
            }
        }

        /// <summary>
        /// On a close message it stops the timer, marks space lighting as stopped, clears the
        /// canvas to null and tells the service to stop. Unlike the stop path in StartUp, it leaves
        /// LightingModel unchanged in the global config, so InitConfig on a later first load can
        /// still restore the running state.
        /// </summary>
        public void Handle(SpaceLightControlEventMessage message)
        {
            if (message != null)
            {
                if (message.IsOpen == false)
                {
                    // BackTimer is null if the view never loaded, hence the null-conditional.
                    BackTimer?.Stop();
                    IsStartUp = false;
                    CanvasBackground = null;
                    ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                    {
                        if (ledServiceApi != null)
                        {
                            ledServiceApi.Service.StopSpaceCalc();
                        }
                    });
                }
            }
        }
    }
}
