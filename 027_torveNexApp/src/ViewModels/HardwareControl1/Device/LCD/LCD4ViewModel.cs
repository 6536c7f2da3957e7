/*
 * Edits the layout and settings of one LCD device reached through a pipe service: a list of
 * display slots, each with a content type and its options, plus brightness, background opacity,
 * switch time, a start image and a boot animation choice. On first load the saved LCD4Config for
 * the device id is read, its LCD4DisplayMode records are turned into LCDBindingModel slots, and
 * the service is queried to settle the boot animation flags. Each later change saves the config
 * first and then calls the ILCD4APIService proxy inside ExceptionTool.ServiceFuncExcute. Slot
 * edits and brightness or opacity edits are debounced through LaterAction and an 800 ms one-shot
 * timer, while the other settings are sent at once. Language and system-info messages from the
 * event aggregator refresh slot titles, the LCD language code and the Intel or AMD choice.
 */
using EasyPipes;
using Castle.Core.Logging;
using evreNia.Contracts;
using evreNia.Contracts.LCD;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.LCD;
using Newtonsoft.Json;
using Stylet;
using StyletIoC;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.IO;
using System.Windows;
using System.Collections.Specialized;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections;
using System.Windows.Media.Animation;
using System.Diagnostics.Eventing.Reader;
using CusImage = torveNex.Contracts.LCD.CusImage;

namespace torveNex.App.ViewModels.HardwareControl1.Device.LCD
{
    public class LCD4ViewModel : Screen, IHandle<SystemInfoEventMessage>, IHandle<LanguageChangedEventMessage>
    {
        #region 更新项
        /// <summary>
        /// Sent to the service together with Bri by LCDSettingChanged. The default of 100 holds
        /// only until InitConfig copies the saved value in.
        /// </summary>
        private int _BackgroundOpacity = 100;

        /// <summary>
        /// 更新背景不透明度
        /// </summary>
        public int BackgroundOpacity
        {
            get { return _BackgroundOpacity; }
            set
            {
                // Every property setter in this class returns early on an equal value, so
                // assigning the current value raises no PropertyChanged notification.
                if (_BackgroundOpacity == value)
                {
                    return;
                }
                _BackgroundOpacity = value;
                OnPropertyChanged(nameof(BackgroundOpacity));
            }
        }

        /// <summary>
        /// Sent to the service through Enable by LCDEnableChanged, after the config is saved.
        /// </summary>
        private bool _IsEnableLCD = true;

        /// <summary>
        /// 更新LCD状态
        /// </summary>
        public bool IsEnableLCD
        {
            get { return _IsEnableLCD; }
            set
            {
                if (_IsEnableLCD == value)
                {
                    return;
                }
                _IsEnableLCD = value;
                OnPropertyChanged(nameof(IsEnableLCD));
            }
        }


        /// <summary>
        /// When this is turned on, ScreenProtectionChanged picks a start image to send. When it is
        /// turned off, an empty image name is sent instead.
        /// </summary>
        private bool isOpenScreenProtection = false;
        /// <summary>
        /// 更新屏幕防抖
        /// </summary>
        public bool IsOpenScreenProtection
        {
            get { return isOpenScreenProtection; }
            set
            {
                if (isOpenScreenProtection == value)
                {
                    return;
                }
                isOpenScreenProtection = value;
                OnPropertyChanged(nameof(IsOpenScreenProtection));
            }
        }

        /// <summary>
        /// One of three boot animation flags that CheckOpType keeps exclusive, and it has the
        /// highest priority there. GetOpType maps it to 0, which is also the result when neither of
        /// the other two flags is set. It starts true, but GetSetting clears it when the service
        /// reports Major 3.
        /// </summary>
        private bool _IsVulcanAnimation = true;
        /// <summary>
        /// 更新激活动画控制
        /// </summary>
        public bool IsVulcanAnimation
        {
            get => _IsVulcanAnimation;
            set
            {
                if (_IsVulcanAnimation == value)
                {
                    return;
                }
                _IsVulcanAnimation = value;
                OnPropertyChanged(nameof(IsVulcanAnimation));
            }
        }

        /// <summary>
        /// Boot animation flag that GetOpType maps to 1. GetOpType tests it before IsWuShanWuXing,
        /// so it wins if both flags are set.
        /// </summary>
        private bool isKudanAnimation = false;

        /// <summary>
        /// 激活动画控制属性
        /// </summary>
        public bool IsKudanAnimation
        {
            get { return isKudanAnimation; }
            set
            {
                if (isKudanAnimation == value)
                {
                    return;
                }
                isKudanAnimation = value;
                OnPropertyChanged(nameof(IsKudanAnimation));

            }
        }

        /// <summary>
        /// Passed to SetSetting along with BackgroundOpacity. The default of 2 is replaced from the
        /// config in InitConfig, and no range check is made here.
        /// </summary>
        private int bri = 2;
        /// <summary>
        /// LCD屏幕亮度
        /// </summary>
        public int Bri
        {
            get { return bri; }
            set
            {
                if (bri == value)
                {
                    return;
                }
                bri = value;
                OnPropertyChanged(nameof(Bri));
            }
        }

        /// <summary>
        /// Passed to SetSwicthSetting by LCDSwitchTimeChanged. The default of 9 is replaced from
        /// the config in InitConfig.
        /// </summary>
        private int switchTime = 9;
        /// <summary>
        /// 切换时间
        /// </summary>
        public int SwitchTime
        {
            get { return switchTime; }
            set
            {
                if (switchTime == value)
                {
                    return;
                }
                switchTime = value;
                OnPropertyChanged(nameof(SwitchTime));
            }
        }
        /// <summary>
        /// Lcd语言
        /// </summary>
        int LCDLanguage = 1;

        /// <summary>
        /// Set to true by GetSetting when the service reports Major 3, and nothing in this class
        /// sets it back to false. When a new LCD4ScreenViewModel is created, this value is copied
        /// into it.
        /// </summary>
        private bool showWuShanWuXing;

        /// <summary>
        /// 是否显示吾山五行设备
        /// </summary>
        public bool ShowWuShanWuXing
        {
            get { return showWuShanWuXing; }
            set
            {
                if (showWuShanWuXing == value)
                {
                    return;
                }
                showWuShanWuXing = value;
                OnPropertyChanged(nameof(ShowWuShanWuXing));
            }
        }

        /// <summary>
        /// Boot animation flag that GetOpType maps to 2. GetSetting sets it when the saved OpType
        /// is 2, or when OpType is -1 and the service reports Major 3.
        /// </summary>
        private bool isWuShanWuXing;

        /// <summary>
        /// 是否使用吾山五行设备
        /// </summary>
        public bool IsWuShanWuXing
        {
            get { return isWuShanWuXing; }
            set
            {
                if (isWuShanWuXing == value)
                {
                    return;
                }
                isWuShanWuXing = value;
                OnPropertyChanged(nameof(IsWuShanWuXing));
            }
        }

        #endregion
        #region 数据项

        /// <summary>
        /// The slot list the view binds to. InitConfig replaces it as a whole, and the load paths
        /// attach AllDisplayContent_CollectionChanged to whichever collection is current at that
        /// moment. Assigning a new collection here later does not move that handler to it.
        /// </summary>
        private ObservableCollection<LCDBindingModel> lCDBindingModels;
        /// <summary>
        /// 所有项的模型
        /// </summary>
        public ObservableCollection<LCDBindingModel> LCDBindingModels
        {
            get { return lCDBindingModels; }
            set
            {
                if (Equals(lCDBindingModels, value))
                {
                    return;
                }
                lCDBindingModels = value;
                OnPropertyChanged(nameof(LCDBindingModels));
            }
        }

        /// <summary>
        /// Options for a CpuSingle slot: each entry pairs a device with a reading.
        /// SingleDisplayCheckClick copies the checked entry into the selected slot's CPU fields,
        /// even for the GPU entries. CPU Usage is checked by default.
        /// </summary>
        private ObservableCollection<CheckedBindingModel> singleDisplay = new ObservableCollection<CheckedBindingModel> {
            new CheckedBindingModel(false,LCDCheckType.CPU,LCDCheckDataType.Temperature),
            new CheckedBindingModel(false,LCDCheckType.CPU,LCDCheckDataType.Frequency),
            new CheckedBindingModel(true,LCDCheckType.CPU,LCDCheckDataType.Usage),
            new CheckedBindingModel(false,LCDCheckType.CPU,LCDCheckDataType.Wattage),
            new CheckedBindingModel(false,LCDCheckType.GPU,LCDCheckDataType.Temperature),
            new CheckedBindingModel(false,LCDCheckType.GPU,LCDCheckDataType.Frequency),
            new CheckedBindingModel(false,LCDCheckType.GPU,LCDCheckDataType.Usage),
            new CheckedBindingModel(false,LCDCheckType.GPU,LCDCheckDataType.Wattage),
        };
        /// <summary>
        /// 单画面
        /// </summary>
        public ObservableCollection<CheckedBindingModel> SingleDisplay
        {
            get { return singleDisplay; }
            set
            {
                if (Equals(singleDisplay, value))
                {
                    return;
                }
                singleDisplay = value;
                OnPropertyChanged(nameof(SingleDisplay));
            }
        }

        /// <summary>
        /// Options for the CPU reading of a GpuSingle slot. LCDBindingModelSelectionChanged marks
        /// the entry that matches the slot, and CPUDoubleDisplayCheckClick writes the chosen entry
        /// back.
        /// </summary>
        private ObservableCollection<CheckedBindingModel> cpuDoubleDisplay = new ObservableCollection<CheckedBindingModel> {
            new CheckedBindingModel(false,LCDCheckType.CPU,LCDCheckDataType.Temperature),
            new CheckedBindingModel(false,LCDCheckType.CPU,LCDCheckDataType.Frequency),
            new CheckedBindingModel(true,LCDCheckType.CPU,LCDCheckDataType.Usage),
            new CheckedBindingModel(false,LCDCheckType.CPU,LCDCheckDataType.Wattage),
        };
        /// <summary>
        /// CPU双画面
        /// </summary>
        public ObservableCollection<CheckedBindingModel> CPUDoubleDisplay
        {
            get { return cpuDoubleDisplay; }
            set
            {
                if (Equals(cpuDoubleDisplay, value))
                {
                    return;
                }
                cpuDoubleDisplay = value;
                OnPropertyChanged(nameof(CPUDoubleDisplay));
            }
        }

        /// <summary>
        /// Options for the GPU reading of a GpuSingle slot. Only CPUDoubleDisplayCheckClick's
        /// counterpart, GPUDoubleDisplayCheckClick, writes these into the slot's GPU fields. GPU
        /// Usage is checked by default.
        /// </summary>
        private ObservableCollection<CheckedBindingModel> gpuDoubleDisplay = new ObservableCollection<CheckedBindingModel> {
            new CheckedBindingModel(false,LCDCheckType.GPU,LCDCheckDataType.Temperature),
            new CheckedBindingModel(false,LCDCheckType.GPU,LCDCheckDataType.Frequency),
            new CheckedBindingModel(true,LCDCheckType.GPU,LCDCheckDataType.Usage),
            new CheckedBindingModel(false,LCDCheckType.GPU,LCDCheckDataType.Wattage),
        };
        /// <summary>
        /// GPU双画面
        /// </summary>
        public ObservableCollection<CheckedBindingModel> GPUDoubleDisplay
        {
            get { return gpuDoubleDisplay; }
            set
            {
                if (Equals(gpuDoubleDisplay, value))
                {
                    return;
                }
                gpuDoubleDisplay = value;
                OnPropertyChanged(nameof(GPUDoubleDisplay));
            }
        }

        /// <summary>
        /// Options for the ConcentrationType of a VIPLightning slot, both unchecked at start.
        /// ConcentrationCheckClick copies the checked one into the selected slot.
        /// </summary>
        private ObservableCollection<ConcentrationTypeCheckedBindingModel> concentration = new ObservableCollection<ConcentrationTypeCheckedBindingModel> {
            new ConcentrationTypeCheckedBindingModel(false,ConcentrationType.SingleGPU),
            new ConcentrationTypeCheckedBindingModel(false,ConcentrationType.DoubleGPU),
        };
        /// <summary>
        /// 集中式
        /// </summary>
        public ObservableCollection<ConcentrationTypeCheckedBindingModel> Concentration
        {
            get { return concentration; }
            set
            {
                if (Equals(concentration, value))
                {
                    return;
                }
                concentration = value;
                OnPropertyChanged(nameof(Concentration));
            }
        }

        public void SingleDisplayCheckClick()
        {
            // Copies the checked entry's device and reading into the selected slot's CPU fields,
            // then schedules a debounced push. If several entries are checked, the last one in
            // list order wins. If none is checked, the slot keeps its values, though the push is
            // still scheduled.
            if (SelectedLCDBindingModel == null)
            {
                return;
            }
            foreach (CheckedBindingModel checkedBindingModel in SingleDisplay)
            {
                if (checkedBindingModel.IsChecked)
                {
                    SelectedLCDBindingModel.CPULCDCheckType = checkedBindingModel.LCDCheckType;
                    SelectedLCDBindingModel.CPULCDCheckDataType = checkedBindingModel.LCDCheckDataType;
                }
            }
            SetDisplayModes();
        }

        public void CPUDoubleDisplayCheckClick()
        {
            // Works like SingleDisplayCheckClick, but reads CPUDoubleDisplay. The result still
            // goes into the CPU fields of the selected slot.
            if (SelectedLCDBindingModel == null)
            {
                return;
            }
            foreach (CheckedBindingModel checkedBindingModel in CPUDoubleDisplay)
            {
                if (checkedBindingModel.IsChecked)
                {
                    SelectedLCDBindingModel.CPULCDCheckType = checkedBindingModel.LCDCheckType;
                    SelectedLCDBindingModel.CPULCDCheckDataType = checkedBindingModel.LCDCheckDataType;
                }
            }
            SetDisplayModes();
        }

        public void GPUDoubleDisplayCheckClick()
        {
            // Same pattern, but it writes the GPU check type and data type. This is the only
            // method that changes a slot's GPU fields after the slot is created.
            if (SelectedLCDBindingModel == null)
            {
                return;
            }
            foreach (CheckedBindingModel checkedBindingModel in GPUDoubleDisplay)
            {
                if (checkedBindingModel.IsChecked)
                {
                    SelectedLCDBindingModel.GPULCDCheckType = checkedBindingModel.LCDCheckType;
                    SelectedLCDBindingModel.GPULCDCheckDataType = checkedBindingModel.LCDCheckDataType;
                }
            }
            SetDisplayModes();
        }

        public void ConcentrationCheckClick()
        {
            // Copies the checked concentration type into the selected slot, with the last checked
            // entry winning, then schedules the debounced push.
            if (SelectedLCDBindingModel == null)
            {
                return;
            }
            foreach (ConcentrationTypeCheckedBindingModel concentrationTypeCheckedBindingModel in Concentration)
            {
                if (concentrationTypeCheckedBindingModel.IsChecked)
                {
                    SelectedLCDBindingModel.ConcentrationType = concentrationTypeCheckedBindingModel.ConcentrationType;
                }
            }
            SetDisplayModes();
        }

        /// <summary>
        /// 当前选择项的模型
        /// </summary>
        public LCDBindingModel SelectedLCDBindingModel
        {
            get { return selectedLCDBindingModel; }
            set
            {
                if (Equals(selectedLCDBindingModel, value))
                {
                    return;
                }
                selectedLCDBindingModel = value;
                OnPropertyChanged(nameof(SelectedLCDBindingModel));
                // Clearing the selection also clears IsSelected. A non-null selection does not set
                // IsSelected here; LCDBindingModelSelectionChanged does that.
                if (selectedLCDBindingModel == null)
                {
                    IsSelected = false;
                }
            }
        }

        /// <summary>
        /// 显示项的ViewModel
        /// </summary>
        public LCD4ScreenViewModel LCD4ScreenViewModel
        {
            // Created on first use by LCDBindingModelSelectionChanged and then kept, so the same
            // dialog object is shown each time. Its LCDModelType is reset after every dialog so
            // the next one starts empty.
            get { return lCD4ScreenViewModel; }
            set
            {
                if (Equals(lCD4ScreenViewModel, value))
                {
                    return;
                }
                lCD4ScreenViewModel = value;
                OnPropertyChanged(nameof(LCD4ScreenViewModel));
            }
        }

        /// <summary>
        /// 图片选择项的ViewModel
        /// </summary>
        public LCD4ImgViewModel LCD4ImgViewModel
        {
            // Created on first use by LCDBindingModelSelectionChanged or SetImage, and it shares
            // this class's service proxy and config manager. If it exists, ScreenProtectionChanged
            // also reads its CusImages.
            get { return lCD4ImgViewModel; }
            set
            {
                if (Equals(lCD4ImgViewModel, value))
                {
                    return;
                }
                lCD4ImgViewModel = value;
                OnPropertyChanged(nameof(LCD4ImgViewModel));
            }
        }

        private bool isIntel = true;
        /// <summary>
        /// 是否为Intel
        /// </summary>
        public bool IsIntel
        {
            // Set from the CPU name in Handle(SystemInfoEventMessage). It picks
            // ConcentrationType.Intel or AMD when a new CpuDouble slot is filled, and it stays
            // true if no system info arrives.
            get => isIntel;
            set
            {
                if (isIntel == value)
                {
                    return;
                }
                isIntel = value;
                OnPropertyChanged(nameof(IsIntel));
            }
        }

        /// <summary>
        /// Preview of the custom-picture slot that was just added, selected or given a new image,
        /// taken from that slot's BackgroundImageSource.
        /// </summary>
        private BitmapImage imageSource;
        /// <summary>
        /// LCD预览图
        /// </summary>
        public BitmapImage ImageSource
        {
            get { return imageSource; }
            set
            {
                if (Equals(imageSource, value))
                {
                    return;
                }
                imageSource = value;
                OnPropertyChanged(nameof(ImageSource));
            }
        }

        private bool isSelected;

        /// <summary>
        /// 指示是否已经选中单项
        /// </summary>
        public bool IsSelected
        {
            // True once a slot click gets past the null check in LCDBindingModelSelectionChanged.
            // False again when SelectedLCDBindingModel becomes null.
            get { return isSelected; }
            set
            {
                if (isSelected == value)
                {
                    return;
                }
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        #endregion
        #region 方法项

        public LCD4ViewModel(IWindowManager windowManager,
            IEventAggregator eventAggregator,
            ILoggerFactory logFactory,
            IConfigManagerFactory configManagerFactory,
            string id
            )
        {
            // Subscribing is what routes SystemInfoEventMessage and LanguageChangedEventMessage to
            // the two Handle methods below.
            this.eventAggregator = eventAggregator;
            this.eventAggregator.Subscribe(this);

            this.logFactory = logFactory;

            this.logger = this.logFactory.Create(this.GetType());

            this.windowManager = windowManager;

            // The pipe name joins the service prefix and the device id. ClientLCDDevice is static,
            // so the field holds the client of the most recent construction, while each instance
            // keeps its own proxy in LCD4APIService.
            ClientLCDDevice = new Client("torveNex.LCDService." + id);

            LCD4APIService = ClientLCDDevice.GetServiceProxy<ILCD4APIService>();
            // The config path also comes from the id, so each device reads and writes its own
            // LCD4Config file.
            configManager = configManagerFactory.CreateConfigManager<LCD4Config>(SpecialPath.GetConfigPath<LCD4Config>(id));
            // With only a callback, the timer starts with no due time. It stays idle until
            // ScheduleLaterAction calls Change.
            this.Timer = new Timer(PageChangedTimerCallback);
        }


        protected override void OnViewLoaded()
        {
            // OnViewLoaded and Loaded both run the same first-time setup behind IsInited.
            // Whichever runs first does the work, and the other one skips it.
            base.OnViewLoaded();
            if (!IsInited)
            {
                // InitConfig runs while IsInited is still false. Any change handler the view fires
                // while the loaded values are applied therefore returns early and neither saves
                // nor calls the service.
                InitConfig();
                IsInited = true;
                // When the config held no slot list, CopyToLCDBindingModel returned null. Eight
                // empty slots are then created, and Index = Count + 1 numbers them 1 through 8.
                if (LCDBindingModels == null)
                {
                    LCDBindingModels = new ObservableCollection<LCDBindingModel>();
                    for (int i = 0; i < 8; i++)
                    {
                        LCDBindingModel lCDBindingModel = new LCDBindingModel();
                        lCDBindingModel.Index = LCDBindingModels.Count + 1;
                        lCDBindingModel.LCDModelType = LCDModelType.None;
                        LCDBindingModels.Add(lCDBindingModel);
                    }
                }
                // The handler is attached only after the list is filled, so the adds above neither
                // renumber the slots nor schedule a push.
                LCDBindingModels.CollectionChanged += AllDisplayContent_CollectionChanged;

                ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                {
                    // Sends every slot whose type is not None right away. If there are no such
                    // slots, the call is skipped.
                    List<LCD4DisplayMode> DisplayModes = CopyToLCD4DisplayMode(LCDBindingModels.Where(l => l.LCDModelType != LCDModelType.None).ToList());
                    if (DisplayModes != null && DisplayModes.Count > 0)
                    {
                        LCD4APIService.SetDisplayModes(DisplayModes);
                    }
                });

            }
        }

        public void Loaded()
        {
            // Same setup as OnViewLoaded, with two differences. The slots are pushed only when
            // CopyToLCDBindingModel emptied a slot, and the elapsed setup time is written to the
            // console in milliseconds.
            if (!IsInited)
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                InitConfig();
                IsInited = true;
                if (LCDBindingModels == null)
                {
                    LCDBindingModels = new ObservableCollection<LCDBindingModel>();
                    for (int i = 0; i < 8; i++)
                    {
                        LCDBindingModel lCDBindingModel = new LCDBindingModel();
                        lCDBindingModel.Index = LCDBindingModels.Count + 1;
                        lCDBindingModel.LCDModelType = LCDModelType.None;
                        LCDBindingModels.Add(lCDBindingModel);
                    }
                }
                // CopyToLCDBindingModel sets IsChange when it turns a custom-picture slot into
                // None. The device then needs the reduced list.
                if (IsChange)
                {
                    ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                    {
                        List<LCD4DisplayMode> DisplayModes = CopyToLCD4DisplayMode(LCDBindingModels.Where(l => l.LCDModelType != LCDModelType.None).ToList());
                        if (DisplayModes != null && DisplayModes.Count > 0)
                        {
                            LCD4APIService.SetDisplayModes(DisplayModes);
                        }
                    });
                }
                LCDBindingModels.CollectionChanged += AllDisplayContent_CollectionChanged;
                stopwatch.Stop();
                TimeSpan timeSpan = stopwatch.Elapsed;
                Console.WriteLine("Stopwatch总共花费{0}ms.", timeSpan.TotalMilliseconds);
            }
        }


        #region 方法项
        private void InitConfig()
        {
            // Copies the saved settings into the properties and rebuilds the slot list from the
            // config. It then asks the service for its settings, which decides the boot animation
            // flags.
            IsEnableLCD = configManager.Config.IsEnableLCD;
            SwitchTime = configManager.Config.SwitchTime;
            BackgroundOpacity = configManager.Config.BackgroundOpacity;
            Bri = configManager.Config.Bri;
            IsOpenScreenProtection = configManager.Config.IsOpenScreenProtection;
            // CopyToLCDBindingModel calls the service for its image list first, so this step
            // depends on the pipe being reachable.
            LCDBindingModels = CopyToLCDBindingModel(configManager.Config.SingleDisplay);

            // CopyToLCD4DisplayMode does not store Index, so positions are rebuilt from list
            // order. Three saved slots get 1, 2 and 3.
            int i = 1;
            if (LCDBindingModels != null)
            {
                foreach (LCDBindingModel LCDBindingModel in LCDBindingModels)
                {
                    LCDBindingModel.Index = i;
                    i++;
                }
            }
            GetSetting();
           
        }

        public void GetSetting()
        {
            // All of this runs inside ServiceFuncExcute. If GetSetting fails, the animation flags
            // keep their field defaults.
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
            var result=LCD4APIService.GetSetting();
            // Major 3 makes the ShowWuShanWuXing option visible and clears the default animation
            // flag before the saved OpType is applied.
            if(result.Major==3)
            {
                ShowWuShanWuXing=true;
                IsVulcanAnimation = false;
            }
            // -1 is treated as unset and replaced by 2 when Major is 3, otherwise by 0. The value
            // changes only the in-memory config until the next SaveConfig writes it out.
            if (configManager.Config.OpType == -1)
            {
                if (result.Major == 3)
                    configManager.Config.OpType = 2;
                else
                    configManager.Config.OpType = 0;
            }
            // Trace: OpType 1 clears IsVulcanAnimation and sets IsKudanAnimation. OpType 2 sets
            // IsWuShanWuXing instead. Values outside 0 to 2 change no flag here.
            if (configManager.Config.OpType == 0)
                IsVulcanAnimation = true;
            else if (configManager.Config.OpType == 1)
            {
                IsVulcanAnimation = false;
                IsKudanAnimation = true;
            }
            else if (configManager.Config.OpType == 2)
            {
                IsVulcanAnimation = false;
                IsWuShanWuXing = true;
            }
            // Clears the flags of lower priority, so at most one animation flag stays set after
            // loading.
            CheckOpType();
            });
        }

        /// <summary>
        /// 保存配置文件
        /// </summary>
        private void SaveConfig()
        {
            // Writes every persisted setting from the current properties and then saves the file.
            // Each change handler calls this before its service call, so the file follows the UI
            // even when the service call fails.
            configManager.Config.IsEnableLCD = IsEnableLCD;
            configManager.Config.SwitchTime = SwitchTime;
            // All slots are stored, including the None ones, so empty positions survive a restart.
            // The service is only ever sent the slots that are not None.
            configManager.Config.SingleDisplay = CopyToLCD4DisplayMode(LCDBindingModels.ToList());
            configManager.Config.BackgroundOpacity = BackgroundOpacity;
            configManager.Config.Bri = Bri;
            configManager.Config.IsOpenScreenProtection = IsOpenScreenProtection;
            // OpType is recalculated from the flags rather than kept in a field. Kudan gives 1,
            // WuShanWuXing gives 2, and anything else gives 0.
            configManager.Config.OpType=GetOpType();
            configManager.SaveConfig();
        }

        /// <summary>
        /// 将模型从业务层模型转换为UI层模型
        /// </summary>
        /// <param name="lCD4DisplayModes"></param>
        /// <returns></returns>
        public ObservableCollection<LCDBindingModel> CopyToLCDBindingModel(List<LCD4DisplayMode> lCD4DisplayModes)
        {
            // The image list is fetched and IsChange is reset on every call, so IsChange describes
            // only the latest conversion. A null input returns null. Null records, and records
            // without LCD4DataMode, are dropped, so the result can be shorter than the input.
            List<LCD4AFileInfo> lCD4As = LCD4APIService.GetImages();
            IsChange = false;
            if (lCD4DisplayModes == null)
            {
                return null;
            }
            ObservableCollection<LCDBindingModel> result = new ObservableCollection<LCDBindingModel>();
            foreach (LCD4DisplayMode lCD4DisplayMode in lCD4DisplayModes)
            {
                if (lCD4DisplayMode != null && lCD4DisplayMode.LCD4DataMode != null)
                {
                    LCDBindingModel LCDBindingModel = new LCDBindingModel();
                    LCDBindingModel.ConcentrationType = lCD4DisplayMode.LCD4DataMode.ConcentrationType;
                    LCDBindingModel.CPULCDCheckDataType = lCD4DisplayMode.LCD4DataMode.CPULCDCheckDataType;
                    LCDBindingModel.CPULCDCheckType = lCD4DisplayMode.LCD4DataMode.CPULCDCheckType;
                    LCDBindingModel.GPULCDCheckDataType = lCD4DisplayMode.LCD4DataMode.GPULCDCheckDataType;
                    LCDBindingModel.GPULCDCheckType = lCD4DisplayMode.LCD4DataMode.GPULCDCheckType;
                    LCDBindingModel.ImageName = lCD4DisplayMode.LCD4DataMode.ImageName;
                    LCDBindingModel.LCDModelType = lCD4DisplayMode.LCDModelType;
                    // A custom picture is kept only if its source file exists on disk and the
                    // service lists a file whose name contains ImageName. Because the test is
                    // Contains, ImageName "A" also matches a listed file named "A1".
                    if (lCD4DisplayMode.LCDModelType == LCDModelType.CustomPicture)
                    {
                        if (File.Exists(lCD4DisplayMode.LCD4DataMode.ImageSouce))
                        {
                            // The result is null when the service returned no list. The check
                            // below tests lCD4As first, so Count is never called on null.
                            IEnumerable<LCD4AFileInfo> lCD4AFileInfos = lCD4As?.Where(l => l.FileName.Contains(lCD4DisplayMode.LCD4DataMode.ImageName));

                            if (lCD4As != null && lCD4AFileInfos.Count() > 0)
                            {
                                LCDBindingModel.BackgroundBitmap = lCD4DisplayMode.LCD4DataMode.ImageSouce;
                            }
                            else
                            {
                                // The file exists locally but the service does not list it. The
                                // slot is emptied and IsChange is set, so the load path pushes the
                                // reduced list.
                                LCDBindingModel.LCDModelType = LCDModelType.None;
                                IsChange = true;
                            }
                        }
                        else
                        {
                            // The local file is missing. After a 100 ms pause, the service is
                            // asked to delete the image by name, and any failure goes through
                            // ExceptionTool. The slot is then emptied and marked as a change.
                            Thread.Sleep(100);
                            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                            {
                                LCD4APIService.DeleteMov(LCDBindingModel.ImageName);
                            });
                            LCDBindingModel.LCDModelType = LCDModelType.None;
                            IsChange = true;
                        }
                    }
                    else
                    {
                        // Slots of other types keep whatever ImageSouce was saved, without any
                        // existence check.
                        LCDBindingModel.BackgroundBitmap = lCD4DisplayMode.LCD4DataMode.ImageSouce;
                    }
                    result.Add(LCDBindingModel);
                }
            }
            return result;
        }

        /// <summary>
        /// 将模型从UI层模型转换为业务层模型
        /// </summary>
        /// <param name="lCDBindingModels"></param>
        /// <returns></returns>
        public List<LCD4DisplayMode> CopyToLCD4DisplayMode(List<LCDBindingModel> lCDBindingModels)
        {
            // The reverse of CopyToLCDBindingModel. A null list gives null, and null entries are
            // skipped. Index and Title are not copied, so a slot's position is carried only by its
            // place in the list.
            if (lCDBindingModels == null)
            {
                return null;
            }
            List<LCD4DisplayMode> result = new List<LCD4DisplayMode>();
            foreach (LCDBindingModel LCDBindingModel in lCDBindingModels)
            {
                if (LCDBindingModel != null)
                {
                    LCD4DisplayMode lCD4DisplayMode = new LCD4DisplayMode();
                    lCD4DisplayMode.LCD4DataMode.ConcentrationType = LCDBindingModel.ConcentrationType;
                    lCD4DisplayMode.LCD4DataMode.CPULCDCheckDataType = LCDBindingModel.CPULCDCheckDataType;
                    lCD4DisplayMode.LCD4DataMode.CPULCDCheckType = LCDBindingModel.CPULCDCheckType;
                    lCD4DisplayMode.LCD4DataMode.GPULCDCheckDataType = LCDBindingModel.GPULCDCheckDataType;
                    lCD4DisplayMode.LCD4DataMode.GPULCDCheckType = LCDBindingModel.GPULCDCheckType;
                    lCD4DisplayMode.LCD4DataMode.ImageName = LCDBindingModel.ImageName;
                    lCD4DisplayMode.LCD4DataMode.ImageSouce = LCDBindingModel.BackgroundBitmap;
                    lCD4DisplayMode.LCDModelType = LCDBindingModel.LCDModelType;
                    result.Add(lCD4DisplayMode);
                }
            }
            return result;
        }

        /// <summary>
        /// 页面切换时延时操作回调
        /// </summary>
        /// <param name="state"></param>
        public void PageChangedTimerCallback(Object state)
        {
            // Interlocked.Exchange takes the pending delegate and leaves null in one atomic step.
            // An action scheduled after this point waits for the next timer run; it is neither
            // lost nor run twice.
            Action action = Interlocked.Exchange(ref LaterAction, null);
            if (action != null)
            {
                // The combined delegate runs its actions in the order they were first added. For
                // example, BrightnessChanged followed by SetDisplayModes runs LCDSettingChanged
                // and then DisplayModesChanged.
                Execute.OnUIThread(action);
            }
        }

        /// <summary>
        /// Adds the action to the pending delayed actions once and restarts the wait.
        /// </summary>
        private void ScheduleLaterAction(Action action)
        {
            Action pending = LaterAction;
            // GetInvocationList().Contains compares delegates by target and method. Five quick
            // SetDisplayModes calls therefore queue DisplayModesChanged only once.
            if (pending == null || !pending.GetInvocationList().Contains(action))
            {
                LaterAction = pending + action;
            }
            // Each call moves the due time. Changes at 0 ms and 500 ms make the callback fire at
            // about 1300 ms, not at 800 ms.
            Timer.Change(800, Timeout.Infinite);
        }

        /// <summary>
        /// 更新所有项的Index
        /// </summary>
        public void UpdateIndex()
        {
            // Numbers the slots 1 to n in their current list order, so Index always matches the
            // position shown.
            int i = 1;
            foreach (LCDBindingModel lCDBindingModel in LCDBindingModels)
            {
                lCDBindingModel.Index = i;
                i++;
            }
        }
        #endregion
        #region 事件

        /// <summary>
        /// 所有项集合改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllDisplayContent_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove, move or replace on the slot list renumbers the slots and schedules
            // a debounced push. Before IsInited is set, the push is skipped.
            UpdateIndex();
            SetDisplayModes();
        }


        /// <summary>
        /// 点击LCD显示项
        /// </summary>
        public void LCDBindingModelSelectionChanged()
        {
            // An empty slot opens the type dialog. A chosen type then fills the first empty slot
            // in list order, which may not be the clicked slot, and selects that slot. A filled
            // slot instead marks the matching options so the editor shows its current reading. The
            // add paths return after scheduling a push, and the other paths end in SaveConfig.
            if (SelectedLCDBindingModel == null)
            {
                return;
            }
            IsSelected = true;
            LCDModelType type;
            switch (SelectedLCDBindingModel.LCDModelType)
            {
                case LCDModelType.None:
                    if (LCD4ScreenViewModel == null)
                    {
                        LCD4ScreenViewModel = new LCD4ScreenViewModel();
                        if (ShowWuShanWuXing)
                        {
                            LCD4ScreenViewModel.ShowWuShanWuXing = true;
                        }
                    }
                    windowManager.ShowDialog(LCD4ScreenViewModel);
                    // The chosen type is read and then reset, so the shared dialog opens blank
                    // next time. A default value means the dialog closed without a choice, which
                    // also clears the selection.
                    type = LCD4ScreenViewModel.LCDModelType;
                    LCD4ScreenViewModel.LCDModelType = default(LCDModelType);
                    if (type == default(LCDModelType))
                    {
                        SelectedLCDBindingModel = null;
                        return;
                    }

                    if (type == LCDModelType.CustomPicture)
                    {
                        if (LCD4ImgViewModel == null)
                        {
                            LCD4ImgViewModel = new LCD4ImgViewModel(eventAggregator, windowManager, logFactory, LCD4APIService, configManager);
                        }
                        // Passes the BackgroundBitmap paths of the current custom-picture slots to
                        // SetNotDeleteImage before the image dialog opens.
                        LCD4ImgViewModel.SetNotDeleteImage(GetImgNameArray());
                        windowManager.ShowDialog(LCD4ImgViewModel);
                        if (LCD4ImgViewModel.SelectedCusImage != null)
                        {
                            CusImage cusImage = LCD4ImgViewModel.SelectedCusImage;
                            // A missing thumbnail is replaced by a placeholder under the app's
                            // Resource folder, so the slot still has a picture path to show.
                            if (!File.Exists(cusImage.ThumbnailPath))
                            {
                                cusImage.ThumbnailPath = "\\Resource\\Images\\HardwareControl\\LCD4\\NotFound .png";
                            }
                            // The first slot in list order whose type is None receives the
                            // picture, and it becomes the selected slot and the preview. If no
                            // slot is free, the method falls through and clears the selection.
                            foreach (LCDBindingModel LCDBindingModel in LCDBindingModels)
                            {
                                if (LCDBindingModel.LCDModelType == LCDModelType.None)
                                {
                                    LCDBindingModel.LCDModelType = type;
                                    LCDBindingModel.BackgroundBitmap = cusImage.ThumbnailPath;
                                    ImageSource = LCDBindingModel.BackgroundImageSource;
                                    LCDBindingModel.ImageName = cusImage.Name;
                                    SelectedLCDBindingModel = LCDBindingModel;
                                    SetDisplayModes();
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-picture types also go to the first empty slot. They then get default
                        // options for their type before the push is scheduled.
                        foreach (LCDBindingModel LCDBindingModel in LCDBindingModels)
                        {
                            if (LCDBindingModel.LCDModelType == LCDModelType.None)
                            {
                                LCDBindingModel.LCDModelType = type;
                                SelectedLCDBindingModel = LCDBindingModel;
                                switch (SelectedLCDBindingModel.LCDModelType)
                                {
                                    case LCDModelType.CpuDouble:
                                        // The CpuDouble concentration comes from the CPU vendor
                                        // last reported by Handle(SystemInfoEventMessage).
                                        if (IsIntel)
                                        {
                                            SelectedLCDBindingModel.ConcentrationType = ConcentrationType.Intel;
                                        }
                                        else
                                        {
                                            SelectedLCDBindingModel.ConcentrationType = ConcentrationType.AMD;
                                        }
                                        break;
                                    // VIPLightning starts as SingleGPU and that option is checked.
                                    // Other options are not unchecked here.
                                    case LCDModelType.VIPLightning:
                                        SelectedLCDBindingModel.ConcentrationType = ConcentrationType.SingleGPU;
                                        foreach (ConcentrationTypeCheckedBindingModel concentrationTypeCheckedBindingModel in Concentration)
                                        {
                                            if (SelectedLCDBindingModel.ConcentrationType == concentrationTypeCheckedBindingModel.ConcentrationType)
                                            {
                                                concentrationTypeCheckedBindingModel.IsChecked = true;
                                            }
                                        }
                                        break;
                                    // CpuSingle starts on CPU Usage, and the matching
                                    // SingleDisplay entry is checked.
                                    case LCDModelType.CpuSingle:
                                        SelectedLCDBindingModel.CPULCDCheckType = LCDCheckType.CPU;
                                        SelectedLCDBindingModel.CPULCDCheckDataType = LCDCheckDataType.Usage;
                                        foreach (CheckedBindingModel checkedBindingModel in SingleDisplay)
                                        {
                                            if (SelectedLCDBindingModel.CPULCDCheckType == checkedBindingModel.LCDCheckType
                                                && SelectedLCDBindingModel.CPULCDCheckDataType == checkedBindingModel.LCDCheckDataType)
                                            {
                                                checkedBindingModel.IsChecked = true;
                                            }
                                        }
                                        break;
                                    // GpuSingle starts with CPU Usage and GPU Usage. Only the CPU
                                    // list is marked here, and the GPU list keeps its own default,
                                    // which is also Usage.
                                    case LCDModelType.GpuSingle:
                                        SelectedLCDBindingModel.CPULCDCheckType = LCDCheckType.CPU;
                                        SelectedLCDBindingModel.CPULCDCheckDataType = LCDCheckDataType.Usage;
                                        SelectedLCDBindingModel.GPULCDCheckType = LCDCheckType.GPU;
                                        SelectedLCDBindingModel.GPULCDCheckDataType = LCDCheckDataType.Usage;
                                        foreach (CheckedBindingModel checkedBindingModel in CPUDoubleDisplay)
                                        {
                                            if (SelectedLCDBindingModel.CPULCDCheckType == checkedBindingModel.LCDCheckType
                                                && SelectedLCDBindingModel.CPULCDCheckDataType == checkedBindingModel.LCDCheckDataType)
                                            {
                                                checkedBindingModel.IsChecked = true;
                                            }
                                        }
                                        break;
                                    default:
                                        break;
                                }
                                SetDisplayModes();
                                return;
                            }
                        }
                    }
                    // Reached when no slot is free, or when the image dialog returned no image.
                    // The selection and IsSelected are cleared, and the config is then saved.
                    SelectedLCDBindingModel = null;
                    break;
                // For an existing slot, the option matching its stored values is set to checked.
                // Options are only ever set to true on this path.
                case LCDModelType.VIPLightning:
                    foreach (ConcentrationTypeCheckedBindingModel concentrationTypeCheckedBindingModel in Concentration)
                    {
                        if (SelectedLCDBindingModel.ConcentrationType == concentrationTypeCheckedBindingModel.ConcentrationType)
                        {
                            concentrationTypeCheckedBindingModel.IsChecked = true;
                        }
                    }
                    break;
                case LCDModelType.CpuSingle:
                    foreach (CheckedBindingModel checkedBindingModel in SingleDisplay)
                    {
                        if (SelectedLCDBindingModel.CPULCDCheckType == checkedBindingModel.LCDCheckType
                            && SelectedLCDBindingModel.CPULCDCheckDataType == checkedBindingModel.LCDCheckDataType)
                        {
                            checkedBindingModel.IsChecked = true;
                        }
                    }
                    break;
                case LCDModelType.GpuSingle:
                    // A GpuSingle slot syncs both lists: its CPU fields into CPUDoubleDisplay and
                    // its GPU fields into GPUDoubleDisplay.
                    foreach (CheckedBindingModel checkedBindingModel in CPUDoubleDisplay)
                    {
                        if (SelectedLCDBindingModel.CPULCDCheckType == checkedBindingModel.LCDCheckType
                            && SelectedLCDBindingModel.CPULCDCheckDataType == checkedBindingModel.LCDCheckDataType)
                        {
                            checkedBindingModel.IsChecked = true;
                        }
                    }
                    foreach (CheckedBindingModel checkedBindingModel in GPUDoubleDisplay)
                    {
                        if (SelectedLCDBindingModel.GPULCDCheckType == checkedBindingModel.LCDCheckType
                            && SelectedLCDBindingModel.GPULCDCheckDataType == checkedBindingModel.LCDCheckDataType)
                        {
                            checkedBindingModel.IsChecked = true;
                        }
                    }
                    break;
                // A custom-picture slot only updates the preview, and its image is not changed
                // here.
                case LCDModelType.CustomPicture:
                    ImageSource = SelectedLCDBindingModel.BackgroundImageSource;
                    break;
                default:
                    break;
            }
            // Saves the config but does not call the service. Changes to the device go through the
            // check-click methods and SetDisplayModes.
            SaveConfig();
        }

        /// <summary>
        /// 选择每个项的图片背景
        /// </summary>
        /// <param name="obj"></param>
        public void SetImage(object obj)
        {
            // The argument is a slot Index from the view; Convert.ToInt32 accepts both 3 and "3".
            // If several slots share that Index, the last match in the list is used. Slots that
            // are not custom pictures are ignored.
            int index = Convert.ToInt32(obj);
            LCDBindingModel LCDBindingModel = null;
            foreach (LCDBindingModel item in LCDBindingModels)
            {
                if (item.Index == index)
                {
                    LCDBindingModel = item;
                }
            }
            if (LCDBindingModel == null)
            {
                return;
            }
            if (LCDBindingModel.LCDModelType == LCDModelType.CustomPicture)
            {
                if (LCD4ImgViewModel == null)
                {
                    LCD4ImgViewModel = new LCD4ImgViewModel(eventAggregator, windowManager, logFactory, LCD4APIService, configManager);
                }
                LCD4ImgViewModel.SetNotDeleteImage(GetImgNameArray());
                windowManager.ShowDialog(LCD4ImgViewModel);
                if (LCD4ImgViewModel.SelectedCusImage != null)
                {
                    // Picking the image the slot already has changes nothing. A new image is
                    // applied only if its thumbnail file exists.
                    if (LCD4ImgViewModel.SelectedCusImage.Name != LCDBindingModel.ImageName)
                    {
                        string path = LCD4ImgViewModel.SelectedCusImage.ThumbnailPath;
                        if (File.Exists(path))
                        {
                            LCDBindingModel.ImageName = LCD4ImgViewModel.SelectedCusImage.Name;
                            LCDBindingModel.BackgroundBitmap = path;
                            // The preview is updated only when the edited slot is the
                            // selected one.
                            if (LCDBindingModel == SelectedLCDBindingModel)
                            {
                                ImageSource = LCDBindingModel.BackgroundImageSource;
                            }
                            SetDisplayModes();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 删除项
        /// </summary>
        public void DeleteLCDModel()
        {
            // The deleted slot is not removed. Its type becomes None and it moves to the end of
            // the list, so with slots 1 to 4 filled, deleting 2 gives the order 1, 3, 4, then the
            // old 2, renumbered from 1. Its ImageName and BackgroundBitmap stay, but a None slot
            // is never sent.
            if (SelectedLCDBindingModel == null)
            {
                return;
            }
            // The handler is detached so that the remove and the add do not each renumber and
            // schedule a push. A single SetDisplayModes call follows once the order is final.
            LCDBindingModels.CollectionChanged -= AllDisplayContent_CollectionChanged;
            SelectedLCDBindingModel.LCDModelType = LCDModelType.None;
            LCDBindingModel lCDBindingModel = SelectedLCDBindingModel;
            LCDBindingModels.Remove(SelectedLCDBindingModel);
            LCDBindingModels.Add(lCDBindingModel);
            var index = 1;
            foreach (LCDBindingModel LCDBindingModel in LCDBindingModels)
            {
                LCDBindingModel.Index = index;
                index++;
            }
            LCDBindingModels.CollectionChanged += AllDisplayContent_CollectionChanged;
            SetDisplayModes();

        }

        /// <summary>
        /// 背景不透明度改变
        /// </summary>
        public void BackgroundOpacityChanged()
        {
            // Shares the debounced LCDSettingChanged with BrightnessChanged. Rapid changes to
            // either value end in one SetSetting call carrying both current values.
            if (!IsInited)
            {
                return;
            }
            ScheduleLaterAction(LCDSettingChanged);
        }

        /// <summary>
        /// 亮度改变
        /// </summary>
        public void BrightnessChanged()
        {
            // Same debounce as BackgroundOpacityChanged. Once the timer fires, whichever of the
            // two values was set last is sent together with the other.
            if (!IsInited)
            {
                return;
            }
            ScheduleLaterAction(LCDSettingChanged);
        }


        /// <summary>
        /// LCD使能
        /// </summary>
        public void LCDEnableChanged()
        {
            // Not debounced: the config is saved and Enable is sent on every change after
            // initialization.
            if (!IsInited)
            {
                return;
            }
            SaveConfig();
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD4APIService.Enable(IsEnableLCD);
            });
        }


        /// <summary>
        /// 启动画面防抖启用改变
        /// </summary>
        public void ScreenProtectionChanged()
        {
            // When turned on, it uses the first image of an existing LCD4ImgViewModel. Otherwise
            // it falls back to the service's image list and sends the first four characters of the
            // first file name. If neither source has an image, nothing is sent, although the
            // config is already saved.
            if (!IsInited)
            {
                return;
            }
            SaveConfig();
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                if (IsOpenScreenProtection)
                {
                    if (LCD4ImgViewModel != null && LCD4ImgViewModel.CusImages != null && LCD4ImgViewModel.CusImages.Count > 0)
                    {
                        CusImage cusImage = LCD4ImgViewModel.CusImages.First();
                        if (cusImage != null && !string.IsNullOrEmpty(cusImage.Name))
                        {
                            LCD4APIService.SetStartIMG(cusImage.Name);
                            return;
                        }
                    }
                    List<LCD4AFileInfo> lCD4As = LCD4APIService.GetImages();
                    if (lCD4As == null || lCD4As.Count == 0)
                    {
                        return;
                    }
                    LCD4AFileInfo lCD4AFileInfo = lCD4As.First();
                    if (string.IsNullOrEmpty(lCD4AFileInfo.FileName))
                    {
                        return;
                    }
                    LCD4APIService.SetStartIMG(lCD4AFileInfo.FileName.Substring(0, 4));
                }
                else
                {
                    // An empty name is what the service receives when the start image option is
                    // off.
                    LCD4APIService.SetStartIMG("");
                }
            });
        }

        /// <summary>
        /// 设置值改变
        /// </summary>
        public void LCDSettingChanged()
        {
            // Runs from the debounce timer through the UI thread and sends brightness and opacity
            // in one call.
            if (!IsInited)
            {
                return;
            }
            SaveConfig();
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD4APIService.SetSetting(Bri, BackgroundOpacity);
            }
            );
        }

        /// <summary>
        /// 延时改变内容显示改变
        /// </summary>
        public void SetDisplayModes()
        {
            // The common debounced entry point for every slot edit. The actual push happens in
            // DisplayModesChanged about 800 ms after the last call.
            if (!IsInited)
            {
                return;
            }
            ScheduleLaterAction(DisplayModesChanged);
        }


        /// <summary>
        /// 内容显示改变
        /// </summary>
        public void DisplayModesChanged()
        {
            // Sends the slots that are not None in list order. Unlike the load path, it sends even
            // an empty list, so clearing every slot reaches the device.
            if (!IsInited)
            {
                return;
            }
            SaveConfig();
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                // The Where filter runs on the list at push time, so edits made during the 800 ms
                // wait are included.
                List<LCD4DisplayMode> DisplayModes = CopyToLCD4DisplayMode(LCDBindingModels.Where(l => l.LCDModelType != LCDModelType.None).ToList());
                if (DisplayModes != null)
                {
                    LCD4APIService.SetDisplayModes(DisplayModes);
                }
            });
        }
        /// <summary>
        /// 动画改变
        /// </summary>
        public void AnimationChanged()
        {
            // CheckOpType runs before SaveConfig so that GetOpType sees exclusive flags. Vulcan
            // set gives OpType 0; Vulcan clear with Kudan set gives 1.
            if (!IsInited)
            {
                return;
            }
            CheckOpType();
            SaveConfig();
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD4APIService.SetBootAnimation(GetOpType());
            });
        }

        private int GetOpType()
        {
            // The order matters: Kudan is tested before WuShanWuXing. If both are set, 1 is
            // returned.
            if (IsKudanAnimation)
                return 1;
            else if (IsWuShanWuXing)
                return 2;
            return 0;
        }
        private void CheckOpType()
        {
            // The priority is Vulcan, then Kudan, then WuShanWuXing, and the highest flag that is
            // set clears the others. With no flag set, nothing changes.
            if (IsVulcanAnimation)
            {
                IsKudanAnimation = false;
                IsWuShanWuXing = false;
            }
            else if (IsKudanAnimation)
            {
                IsVulcanAnimation = false;
                IsWuShanWuXing = false;
            }
            else if (IsWuShanWuXing)
            {
                IsVulcanAnimation = false;
                IsKudanAnimation = false;
            }
        }

        /// <summary>
        /// 切换时间改变
        /// </summary>
        public void LCDSwitchTimeChanged()
        {
            // Not debounced: the config is saved and the switch setting is sent with true and the
            // current SwitchTime.
            if (!IsInited)
            {
                return;
            }
            SaveConfig();
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD4APIService.SetSwicthSetting(true, SwitchTime);
            });
        }

        /// <summary>
        /// 语言改变
        /// </summary>
        public void LCDDisplaySettingChanged()
        {
            // Sends the LCDLanguage code set by Handle(LanguageChangedEventMessage). The config
            // save here stores no language value.
            if (!IsInited)
            {
                return;
            }
            SaveConfig();
            ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
            {
                LCD4APIService.SetDisplaySetting(LCDLanguage);
            });
        }

        public void Handle(LanguageChangedEventMessage message)
        {
            // Each slot title is reloaded from the resource strings for its type. A slot of any
            // type not listed keeps its current title.
            if (LCDBindingModels != null)
            {
                foreach (var item in LCDBindingModels)
                {
                    switch (item.LCDModelType)
                    {
                        case LCDModelType.None:
                            item.Title = Language.LCD4_BS0031;
                            break;
                        case LCDModelType.CpuDouble:
                            item.Title = Language.LCD4_BS0019;
                            break;
                        case LCDModelType.VIPLightning:
                            item.Title = Language.LCD4_BS0020;
                            break;
                        case LCDModelType.Netowork:
                            item.Title = Language.LCD4_BS0021;
                            break;
                        case LCDModelType.Ram:
                            item.Title = Language.LCD4_BS0022;
                            break;
                        case LCDModelType.CpuSingle:
                            item.Title = Language.LCD4_BS0023;
                            break;
                        case LCDModelType.GpuSingle:
                            item.Title = Language.LCD4_BS0024;
                            break;
                        case LCDModelType.Time:
                            item.Title = Language.LCD4_BS0025;
                            break;
                        case LCDModelType.CustomPicture:
                            item.Title = Language.LCD4_BS0026;
                            break;
                        default:
                            break;
                    }
                }
            }


            // The match is exact, so only "zh-CN" gives 1 and every other culture gives 0. The
            // code is sent at once, unless initialization has not happened yet.
            if (message.CurrentLanguage == "zh-CN")
            {
                LCDLanguage = 1;
            }
            else
            {
                LCDLanguage = 0;
            }
            LCDDisplaySettingChanged();
        }


        /// <summary>
        /// 系统信息改变
        /// </summary>
        /// <param name="message"></param>
        public void Handle(SystemInfoEventMessage message)
        {
            // A null message, or a blank CPU name, leaves IsIntel unchanged. The test is a
            // case-insensitive search for "Intel" in the name. It affects only CpuDouble slots
            // filled afterward, not existing ones.
            if (message == null || message.SystemInfo == null)
            {
                return;
            }
            String CPUName = message.SystemInfo.CPUName;
            if (!string.IsNullOrWhiteSpace(CPUName))
            {
                if (CPUName.ToUpper().Contains("Intel".ToUpper()))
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
        /// 获取不能删除的图片名称
        /// </summary>
        /// <returns></returns>
        private String[] GetImgNameArray()
        {
            // Returns the BackgroundBitmap paths, not the ImageName values, of custom-picture
            // slots that have a path. It returns null only when the slot list does not exist yet.
            if (LCDBindingModels == null)
            {
                return null;
            }
            List<string> result = new List<string>();
            foreach (LCDBindingModel item in LCDBindingModels)
            {
                if (!string.IsNullOrEmpty(item.BackgroundBitmap)
                    && item.LCDModelType == LCDModelType.CustomPicture)
                {
                    result.Add(item.BackgroundBitmap);
                }
            }

            return result.ToArray();
        }

        #endregion

        #endregion

        #region 绑定类

        /// <summary>
        /// One selectable option pairing a device type with a reading. IsChecked is two-way bound,
        /// and the check-click methods read it to fill the selected slot.
        /// </summary>
        public class CheckedBindingModel : PropertyChangedBase
        {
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
                    if (isChecked == value)
                    {
                        return;
                    }
                    isChecked = value;
                    NotifyOfPropertyChange(nameof(IsChecked));
                }
            }

            private LCDCheckType lCDCheckType;

            public LCDCheckType LCDCheckType
            {
                get { return lCDCheckType; }
                set
                {
                    if (lCDCheckType == value)
                    {
                        return;
                    }
                    lCDCheckType = value;
                    NotifyOfPropertyChange(nameof(LCDCheckType));
                }
            }

            private LCDCheckDataType lCDCheckDataType;

            public LCDCheckDataType LCDCheckDataType
            {
                get { return lCDCheckDataType; }
                set
                {
                    if (lCDCheckDataType == value)
                    {
                        return;
                    }
                    lCDCheckDataType = value;
                    NotifyOfPropertyChange(nameof(LCDCheckDataType));
                }
            }

        }

        /// <summary>
        /// One selectable concentration option. The VIPLightning paths set its IsChecked, and
        /// ConcentrationCheckClick reads it back.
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
                    if (isChecked == value)
                    {
                        return;
                    }
                    isChecked = value;
                    NotifyOfPropertyChange(nameof(IsChecked));
                }
            }

            private ConcentrationType concentrationType;

            public ConcentrationType ConcentrationType
            {
                get { return concentrationType; }
                set
                {
                    if (concentrationType == value)
                    {
                        return;
                    }
                    concentrationType = value;
                    NotifyOfPropertyChange(nameof(ConcentrationType));
                }
            }

        }
        #endregion
        #region 字段
        /// <summary>
        /// Set once by whichever load path runs first and never cleared. Every change handler and
        /// SetDisplayModes return early until it is set.
        /// </summary>
        bool IsInited;
        /// <summary>
        /// One-shot debounce timer shared by every delayed change. Each Timer.Change(800,
        /// Timeout.Infinite) restarts the 800 ms wait, so a burst of changes fires the callback
        /// once. Each distinct action stored in LaterAction since the last callback runs once. The callback runs on a
        /// thread-pool thread and hands the actions to the UI thread.
        /// </summary>
        Timer Timer;/// <summary>
                    /// Client
                    /// </summary>
        static Client ClientLCDDevice;

        /// <summary>
        /// ILCD4APIService
        /// </summary>
        private ILCD4APIService LCD4APIService;
        private IWindowManager windowManager;

        private IEventAggregator eventAggregator;

        private ILogger logger;
        /// <summary>
        /// Shared with LCD4ImgViewModel. Its Config object is changed in place, and SaveConfig
        /// writes the whole object.
        /// </summary>
        private IConfigManager<LCD4Config> configManager;

        private ILoggerFactory logFactory;

        /// <summary>
        /// 是否修改了设置
        /// </summary>
        bool IsChange = false;
        /// <summary>
        /// 延时操作
        /// </summary>
        Action LaterAction;

        /// <summary>
        /// 当前选择项的模型
        /// </summary>
        private LCDBindingModel selectedLCDBindingModel;

        /// <summary>
        /// 显示项的ViewModel
        /// </summary>
        private LCD4ScreenViewModel lCD4ScreenViewModel;

        /// <summary>
        /// 图片选择项的ViewModel
        /// </summary>
        private LCD4ImgViewModel lCD4ImgViewModel;
        #endregion
    }
}
