/*
 * Backs a settings page for an LCD panel with eight slide slots. Each slot is an LCDBindingModel.
 * Loading the view reads the stored config into bound properties and slots, then pushes every
 * non-empty slot to the device. User actions either write the config and call the device at once,
 * or go through SetDisplayModes, BackgroundOpacityChanged or BrightnessChanged. Those three set
 * LaterAction and restart one shared 800 ms timer, so a burst of changes produces a single save
 * and device write. Every handler returns early until IsInited is set, which happens only in
 * OnViewLoaded or Loaded.
 */
using evreNia.Contracts.LCD;
using torveNex.Contracts.LCD;
using dravoLia.Lite.BindingModels;
using dravoLia.Lite.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Castle.Core.Logging;
using torveNex;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using Stylet;
using dravoLia.Lite.ViewModels.MessageBox;

namespace dravoLia.Lite.ViewModels.Hardware.LCD
{
    /// <summary>
    /// Also receives LanguageChangedEventMessage through the event aggregator it subscribes to in
    /// the constructor. That lets it retitle slots and resend the display language.
    /// </summary>
    public class LCD4ViewModel : Screen, IHandle<LanguageChangedEventMessage>
    {
        /// <summary>
        /// Slot list shown on the page. The CollectionChanged handler is attached to whichever
        /// instance is held when the view loads, so a collection assigned after that is not watched
        /// for reordering.
        /// </summary>
        public ObservableCollection<LCDBindingModel> LCDBindingModels
        {
            get { return _allDisplayContents; }
            set
            {
                if (Equals(_allDisplayContents, value)) return;
                _allDisplayContents = value;
                OnPropertyChanged(nameof(LCDBindingModels));
            }
        }


        /// <summary>
        /// Background opacity, loaded from config or from the device. It is sent together with Bri
        /// by LCDSettingChanged after the debounce.
        /// </summary>
        public int BackgroundOpacity
        {
            get { return _backgroundOpacity; }
            set
            {
                if (_backgroundOpacity == value) return;
                _backgroundOpacity = value;
                OnPropertyChanged(nameof(BackgroundOpacity));
            }
        }

        /// <summary>
        /// The toggle itself does nothing; LCDEnableChanged saves it and passes it to
        /// LCD4APIService.Enable.
        /// </summary>
        public bool IsEnableLCD
        {
            get { return _isEnableLCD; }
            set
            {
                if (_isEnableLCD == value) return;
                _isEnableLCD = value;
                OnPropertyChanged(nameof(IsEnableLCD));
            }
        }

        /// <summary>
        /// Screensaver switch. ScreenProtectionChanged saves it to config and then acts on it.
        /// </summary>
        public bool IsOpenScreenProtection
        {
            get { return _isScreenProtection; }
            set
            {
                if (_isScreenProtection == value) return;
                _isScreenProtection = value;
                OnPropertyChanged(nameof(IsOpenScreenProtection));
            }
        }

        /// <summary>
        /// True maps to the boot animation on in AnimationChanged. GetSetting sets it true only
        /// when the device reports OPType 0.
        /// </summary>
        public bool IsVulcanAnimation
        {
            get { return _isVulcanAnimation; }
            set
            {
                if (_isVulcanAnimation == value) return;
                _isVulcanAnimation = value;
                OnPropertyChanged(nameof(IsVulcanAnimation));
            }
        }

        /// <summary>
        /// Stored and sent unchanged to SetSetting as Bri; it defaults to 2 until config is read.
        /// </summary>
        public int Bri
        {
            get { return _bri; }
            set
            {
                if (_bri == value) return;
                _bri = value;
                OnPropertyChanged(nameof(Bri));
            }
        }

        /// <summary>
        /// Slide interval passed to SetSwicthSetting; it defaults to 9 until config is read.
        /// </summary>
        public int SwitchTime
        {
            get { return _switchTime; }
            set
            {
                if (_switchTime == value) return;
                _switchTime = value;
                OnPropertyChanged(nameof(SwitchTime));
            }
        }

        /// <summary>
        /// Checkbox options for a CPUGPUContorl slot. Only the first checked entry in list order is
        /// used when that slot is created.
        /// </summary>
        public ObservableCollection<CheckedBindingModel> SingleDisplay
        {
            get { return _singleDisplay; }
            set
            {
                if (Equals(_singleDisplay, value)) return;
                _singleDisplay = value;
                OnPropertyChanged(nameof(SingleDisplay));
            }
        }

        /// <summary>
        /// Options for the CPU half of a DoubleCPU slot; on creation the last checked entry wins.
        /// </summary>
        public ObservableCollection<CheckedBindingModel> CPUDoubleDisplay
        {
            get { return _cpuDoubleDisplay; }
            set
            {
                if (Equals(_cpuDoubleDisplay, value)) return;
                _cpuDoubleDisplay = value;
                OnPropertyChanged(nameof(CPUDoubleDisplay));
            }
        }

        public ObservableCollection<CheckedBindingModel> GPUDoubleDisplay
        {
            get { return _gpuDoubleDisplay; }
            set
            {
                if (Equals(_gpuDoubleDisplay, value)) return;
                _gpuDoubleDisplay = value;
                OnPropertyChanged(nameof(GPUDoubleDisplay));
            }
        }

        /// <summary>
        /// Options bound for ConcentrationType choices; the code here reads only IsVulcanGPU, not
        /// these flags.
        /// </summary>
        public ObservableCollection<ConcentrationTypeCheckedBindingModel> Concentration
        {
            get { return _concentration; }
            set
            {
                if (Equals(_concentration, value)) return;
                _concentration = value;
                OnPropertyChanged(nameof(Concentration));
            }
        }

        /// <summary>
        /// Setting null also clears IsSelected, but setting a slot does not set IsSelected to true.
        /// </summary>
        public LCDBindingModel SelectedLCDBindingModel
        {
            get { return _selectedLCDBindingModel; }
            set
            {
                if (Equals(_selectedLCDBindingModel, value)) return;
                _selectedLCDBindingModel = value;
                OnPropertyChanged(nameof(SelectedLCDBindingModel));
                // Clearing the selection hides selection-dependent UI.
                if (_selectedLCDBindingModel == null)
                {
                    IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Decides which CPU animation a new SINGLEPIC slot gets: VulcanAnimationCPU2 when true,
        /// VulcanAnimationCPU1 when false.
        /// </summary>
        public bool IsIntel
        {
            get { return _isIntel; }
            set
            {
                if (_isIntel == value) return;
                _isIntel = value;
                OnPropertyChanged(nameof(IsIntel));
            }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        /// <summary>
        /// Model type picked in the UI; SetLCDModelType writes it and nothing here reads it back.
        /// </summary>
        public LCDModelType SelectLCDModelType
        {
            get { return _selectLCDModelType; }
            set
            {
                if (_selectLCDModelType == value) return;
                _selectLCDModelType = value;
                OnPropertyChanged(nameof(SelectLCDModelType));
            }
        }

        /// <summary>
        /// Picks between VulcanAnimationGPU3 (true) and VulcanAnimationGPU4 (false) for a new
        /// VulcanAnimationGPU slot.
        /// </summary>
        public bool IsVulcanGPU
        {
            get { return _isVulcanGPU; }
            set
            {
                if (_isVulcanGPU == value) return;
                _isVulcanGPU = value;
                OnPropertyChanged(nameof(IsVulcanGPU));
            }
        }
        #region 数据
        /// <summary>
        /// Backing field for LCDBindingModels. It stays null if the config has no SingleDisplay
        /// list, and load then builds eight empty slots.
        /// </summary>
        private ObservableCollection<LCDBindingModel> _allDisplayContents;
        /// <summary>
        /// The defaults in this region hold only until InitConfig overwrites them from LCD4Config.
        /// </summary>
        private int _backgroundOpacity = 100;
        /// <summary>
        /// 启用LCD
        /// </summary>
        private bool _isEnableLCD = true;
        private bool _isScreenProtection;
        /// <summary>
        /// 火神动态展示
        /// </summary>
        private bool _isVulcanAnimation = true;
        private int _bri = 2;
        private int _switchTime = 9;

        #region LCD显示设置下拉框语言设置

        /// <summary>
        /// Sent to SetDisplaySetting; Handle sets 1 for "zh-CN" and 0 for anything else, and 1 is
        /// also the starting value.
        /// </summary>
        private int LCDLanguage = 1;

        #endregion

        #region LCD屏幕设置

        /// <summary>
        /// Default single-display options with only CPU temperature checked, so a new CPUGPUContorl
        /// slot shows that unless the user changes it.
        /// </summary>
        private ObservableCollection<CheckedBindingModel> _singleDisplay = new ObservableCollection<CheckedBindingModel>
        {
            new CheckedBindingModel(true, LCDCheckType.CPU, LCDCheckDataType.Temperature),
            new CheckedBindingModel(false, LCDCheckType.CPU, LCDCheckDataType.Power),
            new CheckedBindingModel(false, LCDCheckType.CPU, LCDCheckDataType.Frequency),
            new CheckedBindingModel(false, LCDCheckType.CPU, LCDCheckDataType.Load),
            new CheckedBindingModel(false, LCDCheckType.GPU, LCDCheckDataType.Temperature),
            new CheckedBindingModel(false, LCDCheckType.GPU, LCDCheckDataType.Power),
            new CheckedBindingModel(false, LCDCheckType.GPU, LCDCheckDataType.Frequency),
            new CheckedBindingModel(false, LCDCheckType.GPU, LCDCheckDataType.Load),
        };
        /// <summary>
        /// Frequency is the preselected metric for each half of a DoubleCPU slot.
        /// </summary>
        private ObservableCollection<CheckedBindingModel> _cpuDoubleDisplay = new ObservableCollection<CheckedBindingModel>
        {
            new CheckedBindingModel(false, LCDCheckType.CPU, LCDCheckDataType.Temperature),
            new CheckedBindingModel(false, LCDCheckType.CPU, LCDCheckDataType.Power),
            new CheckedBindingModel(true, LCDCheckType.CPU, LCDCheckDataType.Frequency),
            new CheckedBindingModel(false, LCDCheckType.CPU, LCDCheckDataType.Load),
        };
        private ObservableCollection<CheckedBindingModel> _gpuDoubleDisplay = new ObservableCollection<CheckedBindingModel>
        {
            new CheckedBindingModel(false, LCDCheckType.GPU, LCDCheckDataType.Temperature),
            new CheckedBindingModel(false, LCDCheckType.GPU, LCDCheckDataType.Power),
            new CheckedBindingModel(true, LCDCheckType.GPU, LCDCheckDataType.Frequency),
            new CheckedBindingModel(false, LCDCheckType.GPU, LCDCheckDataType.Load),
        };
        private ObservableCollection<ConcentrationTypeCheckedBindingModel> _concentration = new ObservableCollection<ConcentrationTypeCheckedBindingModel>
        {
            new ConcentrationTypeCheckedBindingModel(false, ConcentrationType.VulcanAnimationGPU3),
            new ConcentrationTypeCheckedBindingModel(false, ConcentrationType.VulcanAnimationGPU4),
        };
        private LCDBindingModel _selectedLCDBindingModel;
        private bool _isIntel = true;
        private bool _isSelected = false;
        private LCDModelType _selectLCDModelType;
        private bool _isVulcanGPU = true;
        #endregion

        #endregion

        #region 构造
        /// <summary>
        /// Single debounce timer shared by every delayed action; each action added to
        /// LaterAction since it last fired runs once when it fires.
        /// </summary>
        private System.Threading.Timer Timer;
        private readonly ILCD4APIService LCD4APIService;
        private readonly string ID;
        private readonly IWindowManager windowManager;
        private readonly IEventAggregator eventAggregator;
        private readonly ILogger logger;
        private readonly IConfigManager<LCD4Config> configManager;
        private readonly ILoggerFactory logFactory;
        private torveNex.Contracts.Hardware.IHardwareMonitor _hardwareMonitor;

        /// <summary>
        /// Only stores services and prepares state; config values are not applied to properties
        /// until the view loads.
        /// </summary>
        public LCD4ViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, torveNex.Contracts.Hardware.IHardwareMonitor _hardwareMonitor, string id, ILCD4APIService LCD4APIService)
        {

            #region 注册消息接收

            this.eventAggregator = eventAggregator;
            // Subscribing registers this instance's Handle for language change messages.
            eventAggregator.Subscribe(this);

            #endregion

            #region LOG初始化

            this.logFactory = logFactory;
            logger = logFactory.Create(GetType());

            #endregion

            #region UIformware初始化
            this.windowManager = windowManager;
            #endregion

            #region LCD控制API初始化
            this.LCD4APIService = LCD4APIService;
            #endregion

            #region 硬件监视初始化
            this._hardwareMonitor = _hardwareMonitor;
            #endregion

            #region LCD配置
            // Each id gets its own LCD4Config file, so several card instances keep separate
            // settings.
            configManager = configManagerFactory.CreateConfigManager<LCD4Config>(SpecialPath.GetConfigPath<LCD4Config>(id));
            ID = id;
            #endregion

            #region 修改配置计时器
            // Created with infinite due time and period, so it stays idle until Timer.Change arms
            // it for one 800 ms shot.
            Timer = new System.Threading.Timer(PageChangedTimerCallback, null, System.Threading.Timeout.Infinite,
                System.Threading.Timeout.Infinite);
            #endregion
            #region 判断CPU类型
            // Runs now so IsIntel is known before any SINGLEPIC slot can be added.
            LoadedCPU();
            #endregion
        }
        #endregion


        #region LCD初始化
        /// <summary>
        /// Guards every change handler and makes the load work run once, whichever of OnViewLoaded
        /// or Loaded comes first.
        /// </summary>
        private bool IsInited = false;
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            #region LCD初始化

            // InitConfig runs before IsInited is set, so handlers called from assigning loaded
            // values still return early and don't save half-loaded state.
            if (!IsInited)
            {
                InitConfig();
                IsInited = true;               
                // A null collection means the config had no slot list. Eight numbered NULLPIC
                // slots, Index 1 to 8, are created as empty placeholders.
                if (LCDBindingModels == null)
                {
                    LCDBindingModels = new ObservableCollection<LCDBindingModel>();
                    for (var i = 0; i < 8; i++)
                    {
                        var lCDBindingModel = new LCDBindingModel();
                        lCDBindingModel.Index = LCDBindingModels.Count + 1;
                        lCDBindingModel.LCDModelType = LCDModelType.NULLPIC;
                        LCDBindingModels.Add(lCDBindingModel);
                    }
                }
                //可以保证该事件在图片集合设置之后再触发
                LCDBindingModels.CollectionChanged += AllDisplayContent_CollectionChanged;

                // Pushes every non-empty slot to the device on first load; with all eight slots
                // NULLPIC the list is empty and no call is made.
                ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                {
                    // Empty slots are dropped, so the device gets only filled slides in their
                    // current order.
                    var list = CopyToLCD4DisplayMode(LCDBindingModels.Where(l=>l.LCDModelType!=LCDModelType.NULLPIC).ToList());
                    if (list != null && list.Count > 0)
                    {
                        LCD4APIService.SetDisplayModes(list);
                    }
                });
            }

            #endregion
        }
        /// <summary>
        /// CopyToLCDBindingModel resets this to false, and Loaded pushes slots to the device only
        /// when it is true.
        /// </summary>
        private bool IsChange = false;
        /// <summary>
        /// Actions the timer callback will run. Each debounced handler adds its action once, so
        /// every kind of request survives the 800 ms wait.
        /// </summary>
        private Action LaterAction;
        /// <summary>
        /// 判断CPU为Intel或AMD
        /// </summary>
        private void LoadedCPU()
        {
            // A null processor result leaves IsIntel at its default of true.
            var cpuInfo = _hardwareMonitor.LoadProcessor();
            if (cpuInfo != null)
            {
                // Both sides are upper-cased, so any casing of "intel" in the CPU name counts as
                // Intel.
                if (cpuInfo.CPUName.ToUpper().Contains("Intel".ToUpper()))
                {
                    IsIntel = true;
                }
                else
                {
                    IsIntel = false;
                }
            }
        }
        /// <summary>
        /// Alternate load entry sharing IsInited with OnViewLoaded. Unlike it, the initial device
        /// push here depends on IsChange, and the load time is written to the console.
        /// </summary>
        public void Loaded()
        {
            #region LCD初始化

            if (!IsInited)
            {
                System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
                stopwatch.Start();
                InitConfig();
                IsInited = true;               
                if (LCDBindingModels == null)
                {
                    LCDBindingModels = new ObservableCollection<LCDBindingModel>();
                    for (var i = 0; i < 8; i++)
                    {
                        var lCDBindingModel = new LCDBindingModel();
                        lCDBindingModel.Index = LCDBindingModels.Count + 1;
                        lCDBindingModel.LCDModelType = LCDModelType.NULLPIC;
                        LCDBindingModels.Add(lCDBindingModel);
                    }
                }
                if (IsChange)
                {
                    ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                    {
                        var list = CopyToLCD4DisplayMode(LCDBindingModels.Where(l => l.LCDModelType != LCDModelType.NULLPIC).ToList());
                        if (list != null && list.Count > 0)
                        {
                            LCD4APIService.SetDisplayModes(list);
                        }
                    });
                }
                //可以保证该事件在图片集合设置之后再触发
                LCDBindingModels.CollectionChanged += AllDisplayContent_CollectionChanged;
                stopwatch.Stop();
                var ts = stopwatch.Elapsed;
                // Reports load time in milliseconds on the console only.
                Console.WriteLine("Stopwatch总共花费{0}ms.", ts.TotalMilliseconds);
            }

            #endregion
        }


        /// <summary>
        /// 初始化配置
        /// </summary>
        private void InitConfig()
        {
            // Assigning through the properties raises change notifications, so bound controls show
            // the stored values.
            IsEnableLCD = configManager.Config.IsEnableLCD;
            SwitchTime = configManager.Config.SwitchTime;
            BackgroundOpacity = configManager.Config.BackgroundOpacity;
            Bri = configManager.Config.Bri;
            IsOpenScreenProtection = configManager.Config.IsOpenScreenProtection;
            IsVulcanAnimation = configManager.Config.IsVulcanAnimation;
            // Replaces the whole slot collection, which may be null if the config has no list.
            LCDBindingModels = CopyToLCDBindingModel(configManager.Config.SingleDisplay);
            //为集合设置对应的序号
            var number = 1;
            // Stored slots are renumbered 1..n in list order, so the saved Index values are never
            // trusted. Example: three stored slots get 1, 2, 3.
            if (LCDBindingModels != null)
            {
                foreach (var lcdBindingModel in LCDBindingModels)
                {
                    lcdBindingModel.Index = number;
                    number++;
                }
            }
        }


        /// <summary>
        /// 获取当前LCD设置值
        /// </summary>
        public void GetSetting()
        {
            // Reads current values back from the device and overwrites the bound properties
            // without saving them to config.
            var lcd4ADataMode = LCD4APIService.GetSetting();
            Bri = lcd4ADataMode.Bri;
            BackgroundOpacity = lcd4ADataMode.Opt;
            // Any OPType other than 0 turns the boot animation property off.
            IsVulcanAnimation = lcd4ADataMode.OPType == 0;
            //判断是否启用了屏幕保护是通过设置屏保图片获取
            IsOpenScreenProtection = lcd4ADataMode.StartIMG.ToUpper().Contains("pak".ToUpper()) ? true : false;
        }


        /// <summary>
        /// 储存配置
        /// </summary>
        private void SaveConfig()
        {
            configManager.Config.IsEnableLCD = IsEnableLCD;
            configManager.Config.SwitchTime = SwitchTime;
            // All slots are stored, empty NULLPIC ones included, so slot count and order survive a
            // restart; only device pushes filter out empty slots.
            configManager.Config.SingleDisplay = CopyToLCD4DisplayMode(LCDBindingModels.ToList());
            configManager.Config.BackgroundOpacity = BackgroundOpacity;
            configManager.Config.Bri = Bri;
            configManager.Config.IsOpenScreenProtection = IsOpenScreenProtection;
            configManager.Config.IsVulcanAnimation = IsVulcanAnimation;
            // Everything above only fills the in-memory config, which SaveConfig then writes out
            // in one step.
            configManager.SaveConfig();
        }
        #endregion




        #region 转换为绑定数据

        /// <summary>
        /// 将LCD4DisplayMode转换为LCDBindingModel
        /// </summary>
        /// <param name="lCD4DisplayModes"></param>
        /// <returns></returns>
        public ObservableCollection<LCDBindingModel> CopyToLCDBindingModel(List<LCD4DisplayMode> lCD4DisplayModes)
        {
            // The image list from the service is requested but its result is not used here.
            LCD4APIService.GetImages();
            IsChange = false;
            // A null list returns null, which makes load create the default eight empty slots.
            if (lCD4DisplayModes == null)
            {
                return null;
            }
            var lcdBindingModels = new ObservableCollection<LCDBindingModel>();
            foreach (var lCD4DisplayMode in lCD4DisplayModes)
            {
                // Entries with no LCD4DataMode are skipped, so the result can be shorter than the
                // input and indices are assigned afterwards by the caller.
                if (lCD4DisplayMode != null && lCD4DisplayMode.LCD4DataMode != null)
                {
                    var lcdBindingModel = new LCDBindingModel();
                    lcdBindingModel.ConcentrationType = lCD4DisplayMode.LCD4DataMode.ConcentrationType;
                    lcdBindingModel.CPULCDCheckDataType =
                        lCD4DisplayMode.LCD4DataMode.CPULCDCheckDataType;
                    lcdBindingModel.CPULCDCheckType =
                        lCD4DisplayMode.LCD4DataMode.CPULCDCheckType;
                    lcdBindingModel.GPULCDCheckDataType =
                        lCD4DisplayMode.LCD4DataMode.GPULCDCheckDataType;
                    lcdBindingModel.GPULCDCheckType =
                        lCD4DisplayMode.LCD4DataMode.GPULCDCheckType;
                    lcdBindingModel.ImageName = lCD4DisplayMode.LCD4DataMode.ImageName;
                    lcdBindingModel.LCDModelType = lCD4DisplayMode.LCDModelType;
                    // The stored image source becomes BackgroundBitmap, the same field
                    // GetImgNameArray reads for CPUGPUGraph slots.
                    lcdBindingModel.BackgroundBitmap = lCD4DisplayMode.LCD4DataMode.ImageSouce;
                    lcdBindingModels.Add(lcdBindingModel);
                }
            }
            return lcdBindingModels;
        }
        /// <summary>
        /// 将LCDBindingModel转换为LCD4DisplayMode
        /// </summary>
        /// <param name="lCDBindingModels"></param>
        /// <returns></returns>
        public List<LCD4DisplayMode> CopyToLCD4DisplayMode(List<LCDBindingModel> lCDBindingModels)
        {
            // Null in gives null out. Callers check for null before sending.
            if (lCDBindingModels == null)
            {
                return null;
            }
            var lCD4DisplayModes = new List<LCD4DisplayMode>();
            foreach (var lcdBindingModel in lCDBindingModels)
            {
                if (lcdBindingModel != null)
                {
                    // Fields are written through LCD4DataMode right after construction, so this
                    // expects a new LCD4DisplayMode to hold a non-null LCD4DataMode.
                    var lCD4DisplayMode = new LCD4DisplayMode();
                    lCD4DisplayMode.LCD4DataMode.ConcentrationType = lcdBindingModel.ConcentrationType;
                    lCD4DisplayMode.LCD4DataMode.CPULCDCheckDataType =
                        lcdBindingModel.CPULCDCheckDataType;
                    lCD4DisplayMode.LCD4DataMode.CPULCDCheckType =
                        lcdBindingModel.CPULCDCheckType;
                    lCD4DisplayMode.LCD4DataMode.GPULCDCheckDataType =
                        lcdBindingModel.GPULCDCheckDataType;
                    lCD4DisplayMode.LCD4DataMode.GPULCDCheckType =
                        lcdBindingModel.GPULCDCheckType;
                    lCD4DisplayMode.LCD4DataMode.ImageName = lcdBindingModel.ImageName;
                    lCD4DisplayMode.LCD4DataMode.ImageSouce = lcdBindingModel.BackgroundBitmap;
                    // Index and Title are not copied; order in the list is the only ordering the
                    // device or config receives.
                    lCD4DisplayMode.LCDModelType = lcdBindingModel.LCDModelType;
                    lCD4DisplayModes.Add(lCD4DisplayMode);
                }
            }
            return lCD4DisplayModes;
        }
        #endregion


        #region 换页延迟执行
        /// <summary>
        /// Runs on a thread pool thread 800 ms after the latest Timer.Change. Example: three slider
        /// moves 300 ms apart run LaterAction once, 800 ms after the third.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            var action = System.Threading.Interlocked.Exchange(ref LaterAction, null);
            if (action != null)
                Execute.OnUIThread(action);
        }
        #endregion

        #region 更新集合序号
        /// <summary>
        /// 更新集合序号
        /// </summary>
        public void UpdateIndex()
        {
            // Renumbers from 1 in current order, so after a drag that moves the fourth slot to the
            // top it becomes Index 1 and the old 1 to 3 become 2 to 4.
            var number = 1;
            foreach (var lcdBindingModel in LCDBindingModels)
            {
                lcdBindingModel.Index = number;
                number++;
            }
        }
        #endregion

        #region 显示内容改变事件
        /// <summary>
        /// 显示内容改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllDisplayContent_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateIndex();
            SetDisplayModes();
        }
        #endregion

        #region 绑定显示区域是单图充满或者双图
        /// <summary>
        /// 绑定双区或单区
        /// </summary>
        /// <param name="LCDModelType"></param>
        public void LCDBindingModelSelectionChanged(LCDModelType LCDModelType)
        {
            switch (LCDModelType)
            {
                case LCDModelType.SINGLEPIC:
                    // Example: with slots 1 to 3 filled, slot 4 becomes SINGLEPIC and gets the CPU
                    // animation that matches IsIntel.
                    foreach (var lcdBindingModel in LCDBindingModels)
                    {
                        if (lcdBindingModel.LCDModelType == LCDModelType.NULLPIC)
                        {
                            lcdBindingModel.LCDModelType = LCDModelType;
                            lcdBindingModel.ConcentrationType = IsIntel ? ConcentrationType.VulcanAnimationCPU2 : ConcentrationType.VulcanAnimationCPU1;
                            // Returning right after the first empty slot is filled adds exactly
                            // one slide per call; the save and push come from the debounced timer.
                            SetDisplayModes();
                            return;
                        }
                    }
                    SaveConfig();
                    break;
                case LCDModelType.STATICPIC:
                case LCDModelType.ANIMEPIC:
                case LCDModelType.VideoPIC:
                    foreach (var lcdBindingModel in LCDBindingModels)
                    {
                        if (lcdBindingModel.LCDModelType == LCDModelType.NULLPIC)
                        {
                            lcdBindingModel.LCDModelType = LCDModelType;
                            // Image-based slides become the selection, presumably so the user can
                            // pick a file for it; SINGLEPIC and VulcanAnimationGPU slots are not
                            // selected.
                            SelectedLCDBindingModel = lcdBindingModel;
                            SetDisplayModes();
                            return;
                        }
                    }
                    SaveConfig();
                    break;
                case LCDModelType.VulcanAnimationGPU:
                    foreach (var lcdBindingModel in LCDBindingModels)
                    {
                        if (lcdBindingModel.LCDModelType == LCDModelType.NULLPIC)
                        {
                            lcdBindingModel.LCDModelType = LCDModelType;
                            lcdBindingModel.ConcentrationType = IsVulcanGPU ? ConcentrationType.VulcanAnimationGPU3 : ConcentrationType.VulcanAnimationGPU4;
                            SetDisplayModes();
                            return;
                        }
                    }
                    SaveConfig();
                    break;
                case LCDModelType.CPUGPUContorl:
                    foreach (var lcdBindingModel in LCDBindingModels)
                    {
                        if (lcdBindingModel.LCDModelType == LCDModelType.NULLPIC)
                        {
                            lcdBindingModel.LCDModelType = LCDModelType;
                            // Only the first checked option is copied, and it always goes into the
                            // CPU fields even when that option is a GPU metric.
                            foreach (CheckedBindingModel checkBox in SingleDisplay)
                            {
                                if (checkBox.IsChecked)
                                {
                                    lcdBindingModel.CPULCDCheckType = checkBox.LCDCheckType;
                                    lcdBindingModel.CPULCDCheckDataType = checkBox.LCDCheckDataType;
                                    break;
                                }
                            }
                            SelectedLCDBindingModel = lcdBindingModel;
                            SetDisplayModes();
                            return;
                        }
                    }
                    SaveConfig();
                    break;
                case LCDModelType.DoubleCPU:
                    foreach (var lcdBindingModel in LCDBindingModels)
                    {
                        if (lcdBindingModel.LCDModelType == LCDModelType.NULLPIC)
                        {
                            lcdBindingModel.LCDModelType = LCDModelType;
                            // continue inside the switch goes on to the next checkbox, so with
                            // several boxes checked the last one of each type wins.
                            foreach (var checkBox in CPUDoubleDisplay)
                            {
                                if (checkBox.IsChecked)
                                {
                                    switch (checkBox.LCDCheckType)
                                    {
                                        case LCDCheckType.CPU:
                                            lcdBindingModel.CPULCDCheckType = LCDCheckType.CPU;
                                            lcdBindingModel.CPULCDCheckDataType = checkBox.LCDCheckDataType;
                                            continue;
                                        case LCDCheckType.GPU:
                                            lcdBindingModel.GPULCDCheckType = LCDCheckType.GPU;
                                            lcdBindingModel.GPULCDCheckDataType = checkBox.LCDCheckDataType;
                                            continue;
                                    }
                                }
                            }
                            // Fills the GPU half the same way; the two lists are scanned
                            // independently, so either half stays unset if none of its boxes is
                            // checked.
                            foreach (var checkBox in GPUDoubleDisplay)
                            {
                                if (checkBox.IsChecked)
                                {
                                    switch (checkBox.LCDCheckType)
                                    {
                                        case LCDCheckType.CPU:
                                            lcdBindingModel.CPULCDCheckType = LCDCheckType.CPU;
                                            lcdBindingModel.CPULCDCheckDataType = checkBox.LCDCheckDataType;
                                            continue;
                                        case LCDCheckType.GPU:
                                            lcdBindingModel.GPULCDCheckType = LCDCheckType.GPU;
                                            lcdBindingModel.GPULCDCheckDataType = checkBox.LCDCheckDataType;
                                            continue;
                                    }
                                }
                            }
                            SelectedLCDBindingModel = lcdBindingModel;
                            SetDisplayModes();
                            return;
                        }
                    }
                    SaveConfig();
                    break;
                // Any other type, CPUGPUGraph included, is not placed in a slot; the config is
                // only saved.
                default:
                    SaveConfig();
                    break;
            }
        }
        /// <summary>
        /// Records the type picked in the UI and does not add a slot;
        /// LCDBindingModelSelectionChanged does that.
        /// </summary>
        public void SetLCDModelType(LCDModelType LCDModelType)
        {
            SelectLCDModelType = LCDModelType;
        }
        #endregion
        #region 自定义图片
        public ImageClipModel ImageClipModel { get; } = new ImageClipModel();

        private string selectImageName;
        /// <summary>
        /// The picture being placed before it is uploaded.
        /// </summary>
        public string SelectImageName
        {
            get => selectImageName;
            private set
            {
                if (string.Equals(selectImageName, value, StringComparison.Ordinal)) return;
                selectImageName = value;
                OnPropertyChanged(nameof(SelectImageName));
            }
        }

        private bool editImageing;
        public bool EditImageing
        {
            get => editImageing;
            set
            {
                if (editImageing == value) return;
                editImageing = value;
                OnPropertyChanged(nameof(EditImageing));
            }
        }

        private double uploadPercentage;
        public double UploadPercentage
        {
            get => uploadPercentage;
            set
            {
                if (uploadPercentage == value) return;
                uploadPercentage = value;
                OnPropertyChanged(nameof(UploadPercentage));
            }
        }

        private bool isUploading;
        public bool IsUploading
        {
            get => isUploading;
            set
            {
                if (isUploading == value) return;
                isUploading = value;
                OnPropertyChanged(nameof(IsUploading));
            }
        }

        public void AddImageDialog()
        {
            var file = LCDImageUpload.PickImage();
            if (file != null)
            {
                SelectImageName = file;
                EditImageing = true;
            }
        }

        public void CancelEditImage()
        {
            SelectImageName = null;
            EditImageing = false;
        }

        /// <summary>
        /// Cuts the placed picture (at its own size) and uploads it to the screen; the selected
        /// slide, or else the first empty one, becomes a custom picture showing it.
        /// </summary>
        public void UploadImage()
        {
            string source = SelectImageName;
            var slot = SelectedLCDBindingModel ?? LCDBindingModels?.FirstOrDefault(l => l.LCDModelType == LCDModelType.NULLPIC);
            if (string.IsNullOrEmpty(source) || slot == null || IsUploading) return;
            System.Threading.Tasks.Task.Run(() =>
            {
                IsUploading = true;
                UploadPercentage = 0;
                try
                {
                    string name = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper() + Path.GetExtension(source).ToLower();
                    string clipped = SpecialPath.TempDir + name;
                    string thumbnail = SpecialPath.ThumbnailPath + ID + @"\LCD\" + name + ".png";
                    System.Drawing.Size size;
                    using (var image = System.Drawing.Image.FromFile(source))
                    {
                        size = image.Size;
                    }
                    string error = LCDImageUpload.Clip(source, clipped, size, ImageClipModel, thumbnail, new System.Drawing.Size(160, 90));
                    if (error != null)
                    {
                        WindowManagerEx.ShowMessageBoxEx(windowManager, error);
                        return;
                    }
                    LCD4APIService.UploadImage(name, clipped);
                    int result = LCDImageUpload.Follow(LCD4APIService.GetUploadResultInfo, percent => UploadPercentage = percent);
                    if (result > 0)
                    {
                        WindowManagerEx.ShowMessageBoxEx(windowManager, LCDImageUpload.Failed(result));
                        return;
                    }
                    Execute.OnUIThreadSync(() =>
                    {
                        slot.LCDModelType = LCDModelType.Picture;
                        slot.ImageName = name;
                        slot.BackgroundBitmap = thumbnail;
                        slot.SetTitle();
                    });
                    DisplayModesChanged();
                    CancelEditImage();
                }
                catch (Exception e)
                {
                    logger.Error(e.ToString());
                }
                finally
                {
                    IsUploading = false;
                }
            });
        }
        #endregion

        #region 删除一个图片
        /// <summary>
        /// Clears the selected slot and moves it to the end, keeping eight slots. Example: deleting
        /// slot 3 makes it an empty Index 8 while old 4 to 8 become 3 to 7.
        /// </summary>
        public void DeleteLCDModel()
        {
            if (SelectedLCDBindingModel == null)
            {
                return;
            }
            // Detaching avoids the handler running twice, once for the Remove and once for the
            // Add; one SetDisplayModes call follows the rebuild.
            LCDBindingModels.CollectionChanged -= AllDisplayContent_CollectionChanged;
            // Marking it NULLPIC first means the pushed list leaves it out, and the slot can be
            // refilled later by LCDBindingModelSelectionChanged.
            SelectedLCDBindingModel.LCDModelType = LCDModelType.NULLPIC;
            var model = SelectedLCDBindingModel;
            LCDBindingModels.Remove(SelectedLCDBindingModel);
            LCDBindingModels.Add(model);
            var number = 1;
            foreach (var lcdBindingModel in LCDBindingModels)
            {
                lcdBindingModel.Index = number;
                number++;
            }
            LCDBindingModels.CollectionChanged += AllDisplayContent_CollectionChanged;
            SetDisplayModes();
        }

        #endregion
        #region 修改事件
        /// <summary>
        /// 修改背景不透明度事件
        /// </summary>
        public void BackgroundOpacityChanged()
        {
            if (!IsInited)
            {
                return;
            }

            LaterAction -= LCDSettingChanged;
            LaterAction += LCDSettingChanged;
            // Re-arms the one-shot timer, pushing back any pending run; a pending display-mode
            // push is kept.
            Timer.Change(800, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// 修改屏幕亮度事件
        /// </summary>
        public void BrightnessChanged()
        {
            if (!IsInited)
            {
                return;
            }

            LaterAction -= LCDSettingChanged;
            LaterAction += LCDSettingChanged;
            // Same debounce as opacity, since both values go to the device in one SetSetting call.
            Timer.Change(800, System.Threading.Timeout.Infinite);
        }
        /// <summary>
        /// LCD启动状态改变事件
        /// </summary>
        public void LCDEnableChanged()
        {
            if (!IsInited)
            {
                return;
            }

            // Config is written before the device call runs, so the stored value changes even if
            // the device call does not complete.
            SaveConfig();
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD4APIService.Enable(IsEnableLCD);
            });
        }
        /// <summary>
        /// 屏幕保护开关
        /// </summary>
        public void ScreenProtectionChanged()
        {
            if (!IsInited)
            {
                return;
            }

            SaveConfig();
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                // Turning on uses the first image the service lists; with no images or an empty
                // first name, nothing is sent and the device keeps its start image.
                if (IsOpenScreenProtection)
                {
                    var FileNames = LCD4APIService.GetImages();
                    if (FileNames == null || FileNames.Count == 0)
                    {
                        return;
                    }
                    var FirstFileName = FileNames.First();
                    if (string.IsNullOrEmpty(FirstFileName.FileName))
                    {
                        return;
                    }
                    // Only the first four characters of the file name are sent, so a name shorter
                    // than four characters would throw in Substring.
                    LCD4APIService.SetStartIMG(FirstFileName.FileName.Substring(0, 4));
                }
                else
                {
                    // An empty start image name is how the screensaver is switched off, matching
                    // the "pak" check that GetSetting uses to read it back.
                    LCD4APIService.SetStartIMG("");
                }
            });
        }
        /// <summary>
        /// 设置LCD设置的参数
        /// </summary>
        public void LCDSettingChanged()
        {
            // Reached through the timer for slider changes, which hands it to the UI thread.
            if (!IsInited)
            {
                return;
            }

            SaveConfig();
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                // Brightness and opacity always travel together, so changing one resends the
                // other's current value.
                LCD4APIService.SetSetting(Bri, BackgroundOpacity);
            });
        }

        /// <summary>
        /// Schedules DisplayModesChanged 800 ms out; a later call within that window restarts the
        /// wait, and other pending actions are kept.
        /// </summary>
        public void SetDisplayModes()
        {
            if (!IsInited)
            {
                return;
            }

            LaterAction -= DisplayModesChanged;
            LaterAction += DisplayModesChanged;
            Timer.Change(800, System.Threading.Timeout.Infinite);
        }


        /// <summary>
        /// LCD显示内容设置修改事件
        /// </summary>
        public void DisplayModesChanged()
        {
            if (!IsInited)
            {
                return;
            }

            SaveConfig();
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                // Unlike the first load, an empty list is still sent here, so removing the last
                // filled slot clears the device's slides.
                var modes = CopyToLCD4DisplayMode(LCDBindingModels.Where(l => l.LCDModelType != LCDModelType.NULLPIC).ToList());
                if (modes != null)
                {
                    LCD4APIService.SetDisplayModes(modes);
                }
            });
        }

        /// <summary>
        /// 开机动画修改
        /// </summary>
        public void AnimationChanged()
        {
            if (!IsInited)
            {
                return;
            }

            SaveConfig();
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD4APIService.SetBootAnimation(IsVulcanAnimation ? 0 : 1);
            });
        }

        /// <summary>
        /// 修改LCD显示间隔时间
        /// </summary>
        public void LCDSwitchTimeChanged()
        {
            if (!IsInited)
            {
                return;
            }

            SaveConfig();
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                // The first argument is always true, so auto-switching is never turned off from
                // this method, only its interval changed.
                LCD4APIService.SetSwicthSetting(true, SwitchTime);
            });
        }
        /// <summary>
        /// LCD设置修改事件
        /// </summary>
        public void LCDDisplaySettingChanged()
        {
            if (!IsInited)
            {
                return;
            }

            SaveConfig();
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                // Sends the language code chosen by Handle: 1 or 0.
                LCD4APIService.SetDisplaySetting(LCDLanguage);
            });
        }

        #endregion

        #region 修改显示下拉框语言
        /// <summary>
        /// Retitles every slot in the new UI language and tells the device which language to use.
        /// </summary>
        public void Handle(LanguageChangedEventMessage message)
        {
            if (LCDBindingModels != null)
            {
                foreach(LCDBindingModel lCDBindingModel in LCDBindingModels)
                {
                    // Titles come from the Language resources by model type; types not listed keep
                    // their old title.
                    switch (lCDBindingModel.LCDModelType)
                    {
                        case LCDModelType.NULLPIC:
                            lCDBindingModel.Title = Language.LCD4_BS0031;
                            break;
                        case LCDModelType.SINGLEPIC:
                            lCDBindingModel.Title = Language.LCD4_BS0019;
                            break;
                        case LCDModelType.VulcanAnimationGPU:
                            lCDBindingModel.Title = Language.LCD4_BS0020;
                            break;
                        case LCDModelType.STATICPIC:
                            lCDBindingModel.Title = Language.LCD4_BS0021;
                            break;
                        case LCDModelType.ANIMEPIC:
                            lCDBindingModel.Title = Language.LCD4_BS0022;
                            break;
                        case LCDModelType.CPUGPUContorl:
                            lCDBindingModel.Title = Language.LCD4_BS0023;
                            break;
                        case LCDModelType.DoubleCPU:
                            lCDBindingModel.Title = Language.LCD4_BS0024;
                            break;
                        case LCDModelType.VideoPIC:
                            lCDBindingModel.Title = Language.LCD4_BS0025;
                            break;
                        case LCDModelType.CPUGPUGraph:
                            lCDBindingModel.Title = Language.LCD4_BS0026;
                            break;
                    }
                }
            }
            // Only the exact string "zh-CN" selects 1; every other culture, including other
            // Chinese variants, selects 0.
            if (message.CurrentLanguage == "zh-CN")
            {
                LCDLanguage = 1;
            }
            else
            {
                LCDLanguage = 0;
            }
            // If the view has not loaded yet, LCDLanguage is still updated but not sent; later
            // sends use it.
            LCDDisplaySettingChanged();
        }
        #endregion

        #region 获取所有动态图文件名


        /// <summary>
        /// 获取内容栏内容包括导入的媒体文件name
        /// </summary>
        /// <returns></returns>
        string[] GetImgNameArray()
        {

            // Returns null with no slots and an empty array when no CPUGPUGraph slot has a
            // non-empty BackgroundBitmap.
            if (LCDBindingModels == null)
            {
                return null;
            }
            var nameList = new List<string>();
            foreach (LCDBindingModel lCDBindingModel in LCDBindingModels)
            {
                if (!string.IsNullOrEmpty( lCDBindingModel.BackgroundBitmap) && lCDBindingModel.LCDModelType == LCDModelType.CPUGPUGraph)
                {
                    nameList.Add(lCDBindingModel.BackgroundBitmap);
                }
            }
            return nameList.ToArray();
        }

        #endregion

        #region 对象类
        /// <summary>
        /// One checkbox option pairing a source (CPU or GPU) with a metric; IsChecked is what the
        /// slot-creation code scans.
        /// </summary>
        public class CheckedBindingModel : PropertyChangedBase
        {
            public CheckedBindingModel() { }
            public CheckedBindingModel(bool isChecked, LCDCheckType lCDCheckType, LCDCheckDataType lCDCheckDataType)
            {
                IsChecked = isChecked;
                LCDCheckType = lCDCheckType;
                LCDCheckDataType = lCDCheckDataType;
            }
            private bool isChecked;

            public bool IsChecked
            {
                get { return isChecked; }
                set
                {
                    if (isChecked == value) return;
                    isChecked = value;
                    // Notifies under the property's own name and only on a real change, so
                    // repeated equal assignments raise no events.
                    NotifyOfPropertyChange();
                }
            }

            private LCDCheckType lCDCheckType;

            public LCDCheckType LCDCheckType
            {
                get { return lCDCheckType; }
                set
                {
                    if (lCDCheckType == value) return;
                    lCDCheckType = value;
                    NotifyOfPropertyChange();
                }
            }

            private LCDCheckDataType lCDCheckDataType;

            public LCDCheckDataType LCDCheckDataType
            {
                get { return lCDCheckDataType; }
                set
                {
                    if (lCDCheckDataType == value) return;
                    lCDCheckDataType = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Checkbox option for a ConcentrationType value, with the same notify-on-change-only
        /// setters as CheckedBindingModel.
        /// </summary>
        public class ConcentrationTypeCheckedBindingModel : PropertyChangedBase
        {
            public ConcentrationTypeCheckedBindingModel(bool isChecked, ConcentrationType concentrationType)
            {
                IsChecked = isChecked;
                ConcentrationType = concentrationType;
            }
            private bool isChecked;

            public bool IsChecked
            {
                get { return isChecked; }
                set
                {
                    if (isChecked == value) return;
                    isChecked = value;
                    NotifyOfPropertyChange();
                }
            }

            private ConcentrationType concentrationType;

            public ConcentrationType ConcentrationType
            {
                get { return concentrationType; }
                set
                {
                    if (concentrationType == value) return;
                    concentrationType = value;
                    NotifyOfPropertyChange();
                }
            }
        }    
        #endregion
    }
}
