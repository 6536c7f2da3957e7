/*
 * Drives the settings page for one LCD device: a list of display slots, each holding a mode and
 * that mode's parameters, plus device-wide brightness, switch time, enable, start image and
 * animation settings. Loaded must run first; it reads the per-id config and sets IsInited, and
 * every change handler returns early without saving or calling the service until then. Five nested
 * check-model editors (CPU, GPU1, GPU3, two general pages and time) are loaded from the selected
 * slot by SetItem2Param and written back by SetParam2Item. Slot-list and brightness changes are
 * debounced through the shared LaterAction delegate and one 800 ms one-shot Timer. Other settings
 * save the config and call the ILCD5AAPIService proxy at once.
 */
namespace torveNex.App.ViewModels.HardwareControl1.Device.LCD
{
    using EasyPipes;
    using evreNia.Contracts.LCD;
    using torveNex.App.BindingModels;
    using torveNex.App.EventMessages;
    using torveNex.Contracts.LCD;
    using torveNex.ConfigManager;
    using torveNex.ConfigManager.Configs;
    using Castle.Core.Logging;
    using Stylet;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using System.Windows.Resources;
    using torveNex.Utils;
    using CusImage = torveNex.Contracts.LCD.CusImage;

    /// <summary>
    /// Receives two messages from the event aggregator it subscribes to in the constructor. A
    /// SystemInfoEventMessage sets IsIntel from the CPU name. A LanguageChangedEventMessage
    /// retitles every slot and sends the language code to the service.
    /// </summary>
    public class LCD5ViewModel : Screen, IHandle<SystemInfoEventMessage>, IHandle<LanguageChangedEventMessage>
    {

        /// <summary>
        /// The ordered slot list. The order of this collection is the order written to the config's
        /// SingleDisplay and sent to the service. Index is kept 1-based and equal to list position
        /// by UpdateIndex and the loops in InitConfig and DeleteLCDModel; SetImage looks slots up
        /// by that Index.
        /// </summary>
        private ObservableCollection<LCD5BindingModel> lcdBindingModels;

        private bool isSelected;

        /// <summary>
        /// The slot currently being edited. SetItem2Param and SetParam2Item copy the shared editor
        /// state between this slot's SelectItem and the Display_* models, so the slot behind this
        /// field decides what the editors show.
        /// </summary>
        private LCD5BindingModel selectedLCDBindingModel;

        /// <summary>
        /// Mode-picker dialog, created on first use and then reused. After each ShowDialog its
        /// LCDModelType is read and then reset to NoSignal, so the next opening starts with no mode
        /// chosen.
        /// </summary>
        private LCD5ScreenViewModel lcd5ScreenViewModel;



        private bool isOpenScreenProtection;

        /// <summary>
        /// Read only by GetOpType: true gives operation type 1, false gives 0. That value goes to
        /// the config's OpType and to SetOP.
        /// </summary>
        private bool isKudanAnimation;

        /// <summary>
        /// Preview bitmap for the selected slot. UpdateMyScreenImg and SetImage take it from the
        /// slot's BackgroundImageSource, and it is meant to be visible while IsShowImg is true.
        /// </summary>
        private BitmapImage imageSource;

        private bool isShowImg;
        //LCD5 选择展示类型

        #region CPU页面

        public CheckModel_CPU1 Display_CPU1
        {
            get
            {
                return display_CPU1;
            }

            set
            {
                if (Equals(display_CPU1, value))
                {
                    return;
                }

                display_CPU1 = value;
                this.OnPropertyChanged(nameof(Display_CPU1));
            }
        }

        /// <summary>
        /// A single editor instance is shared by all Cpu_1 slots, not one per slot. Selecting a
        /// Cpu_1 slot loads its data into this model, and MyScreenParamClick writes the model back
        /// into whichever slot is selected.
        /// </summary>
        private CheckModel_CPU1 display_CPU1 = new CheckModel_CPU1();

        public CheckModel_GPU1 Display_GPU1
        {
            get
            {
                return display_GPU1;
            }

            set
            {
                if (Equals(display_GPU1, value))
                {
                    return;
                }

                display_GPU1 = value;
                this.OnPropertyChanged(nameof(Display_GPU1));
            }
        }

        private CheckModel_GPU1 display_GPU1 = new CheckModel_GPU1();

        public CheckModel_GPU3 Display_GPU3
        {
            get
            {
                return display_GPU3;
            }

            set
            {
                if (Equals(display_GPU3, value))
                {
                    return;
                }

                display_GPU3 = value;
                this.OnPropertyChanged(nameof(Display_GPU3));
            }
        }

        private CheckModel_GPU3 display_GPU3 = new CheckModel_GPU3();

        public CheckModel_General Display_General1
        {
            get
            {
                return display_General1;
            }

            set
            {
                if (Equals(display_General1, value))
                {
                    return;
                }

                display_General1 = value;
                this.OnPropertyChanged(nameof(Display_General1));
            }
        }

        /// <summary>
        /// The constructor argument 1 makes Default preselect only the CPU load entry.
        /// Display_General2 below passes 2, which also preselects GPU load, because General_2 slots
        /// store one CPU and one GPU value.
        /// </summary>
        private CheckModel_General display_General1 = new CheckModel_General(1);

        public CheckModel_General Display_General2
        {
            get
            {
                return display_General2;
            }

            set
            {
                if (Equals(display_General2, value))
                {
                    return;
                }

                display_General2 = value;
                this.OnPropertyChanged(nameof(Display_General2));
            }
        }

        private CheckModel_General display_General2 = new CheckModel_General(2);

        public CheckModel_Time Display_Time
        {
            get
            {
                return display_Time;
            }

            set
            {
                if (Equals(display_Time, value))
                {
                    return;
                }

                display_Time = value;
                this.OnPropertyChanged(nameof(Display_Time));
            }
        }

        private CheckModel_Time display_Time = new CheckModel_Time();

        /// <summary>
        /// Starts as true and is overwritten by Handle(SystemInfoEventMessage). The value is only
        /// passed to the LCD5BindingModel constructor, so slots that already exist keep the flag
        /// they were built with when this changes.
        /// </summary>
        private bool isIntel = true;

        public ObservableCollection<LCD5BindingModel> LCDBindingModels
        {
            get
            {
                return lcdBindingModels;
            }

            set
            {
                if (Equals(lcdBindingModels, value))
                {
                    return;
                }

                lcdBindingModels = value;
                this.OnPropertyChanged(nameof(LCDBindingModels));
            }
        }

        /// <summary>
        /// LCDBindingModelSelectionChanged sets this to true when a slot is selected. Clearing
        /// SelectedLCDBindingModel sets it back to false.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }

            set
            {
                if (isSelected == value)
                {
                    return;
                }

                isSelected = value;
                this.OnPropertyChanged(nameof(IsSelected));
            }
        }

        public LCD5BindingModel SelectedLCDBindingModel
        {
            get
            {
                return selectedLCDBindingModel;
            }

            set
            {
                if (Equals(selectedLCDBindingModel, value))
                {
                    return;
                }

                selectedLCDBindingModel = value;
                this.OnPropertyChanged(nameof(SelectedLCDBindingModel));

                // Setting a non-null slot does not set IsSelected to true here; only
                // LCDBindingModelSelectionChanged does that. A null selection always forces it to
                // false.
                if (selectedLCDBindingModel == null)
                {
                    IsSelected = false;
                }
            }
        }

        public LCD5ScreenViewModel LCD5ScreenViewModel
        {
            get
            {
                return lcd5ScreenViewModel;
            }

            set
            {
                if (Equals(lcd5ScreenViewModel, value))
                {
                    return;
                }

                lcd5ScreenViewModel = value;
                this.OnPropertyChanged(nameof(LCD5ScreenViewModel));
            }
        }

        public bool IsIntel
        {
            get
            {
                return isIntel;
            }
            set
            {
                if (isIntel == value)
                {
                    return;
                }

                isIntel = value;
                NotifyOfPropertyChange(nameof(IsIntel));
            }
        }

        /// <summary>
        /// The default of 10 holds only until InitConfig copies Bri from the config. Changes reach
        /// the device through BrightnessChanged, which debounces them, and then LCDSettingChanged.
        /// </summary>
        private int bri = 10;

        public int Bri
        {
            get
            {
                return bri;
            }
            set
            {
                if (bri == value)
                {
                    return;
                }

                bri = value;
                NotifyOfPropertyChange(nameof(Bri));
            }
        }

        /// <summary>
        /// The default of 9 is replaced by the config value in InitConfig. LCDSwitchTimeChanged
        /// saves it and sends it through SetSwicthTime without debouncing.
        /// </summary>
        private int switchTime = 9;
        public int SwitchTime
        {
            get
            {
                return switchTime;
            }
            set
            {
                if (switchTime == value)
                {
                    return;
                }

                switchTime = value;
                NotifyOfPropertyChange(nameof(SwitchTime));
            }
        }

        /// <summary>
        /// Loaded from the config in InitConfig. LCDEnableChanged saves it and passes it to the
        /// service's Enable call.
        /// </summary>
        private bool isEnableLCD = true;
        public bool IsEnableLCD
        {
            get
            {
                return isEnableLCD;
            }
            set
            {
                if (isEnableLCD == value)
                {
                    return;
                }

                isEnableLCD = value;
                NotifyOfPropertyChange(nameof(IsEnableLCD));
            }
        }

        public bool IsOpenScreenProtection
        {
            get
            {
                return isOpenScreenProtection;
            }

            set
            {
                if (isOpenScreenProtection == value)
                {
                    return;
                }

                isOpenScreenProtection = value;
                this.OnPropertyChanged(nameof(IsOpenScreenProtection));
            }
        }

        public bool IsKudanAnimation
        {
            get
            {
                return isKudanAnimation;
            }

            set
            {
                if (isKudanAnimation == value)
                {
                    return;
                }

                isKudanAnimation = value;
                this.OnPropertyChanged(nameof(IsKudanAnimation));
            }
        }


        private bool isVulcanAnimation = true;
        public bool IsVulcanAnimation
        {
            get
            {
                return isVulcanAnimation;
            }
            set
            {
                if (isVulcanAnimation == value)
                {
                    return;
                }

                isVulcanAnimation = value;
                NotifyOfPropertyChange(nameof(IsVulcanAnimation));
            }
        }
        public BitmapImage ImageSource
        {
            get
            {
                return imageSource;
            }

            set
            {
                if (Equals(imageSource, value))
                {
                    return;
                }

                imageSource = value;
                this.OnPropertyChanged(nameof(ImageSource));
            }
        }
        public bool IsShowImg
        {
            get
            {
                return isShowImg;
            }

            set
            {
                if (isShowImg == value)
                {
                    return;
                }

                isShowImg = value;
                this.OnPropertyChanged(nameof(IsShowImg));
            }
        }
        #endregion

        /// <summary>
        /// One checkbox tied to one LCD5DataType. Editors hold these in fixed-order lists.
        /// GetSelectedParamType returns the type of the first checked entry in list order, so when
        /// several entries are checked, the lowest index decides what is stored.
        /// </summary>
        public class CheckModel : PropertyChangedBase
        {
            private bool isChecked;
            private LCD5DataType lcd5DataType;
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
            public LCD5DataType LCD5DataType
            {
                get { return lcd5DataType; }
                set
                {
                    if (lcd5DataType == value)
                    {
                        return;
                    }
                    lcd5DataType = value;
                    NotifyOfPropertyChange(nameof(LCD5DataType));
                }
            }



        }

        /// <summary>
        /// Gpu/ CPU
        /// </summary>
        public class CheckModel_CPU1 : PropertyChangedBase, ILCDParamDefault
        {
            public ObservableCollection<CheckModel> Model
            {
                get { return model; }

                set
                {
                    if (Equals(model, value))
                    {
                        return;
                    }

                    model = value;
                    NotifyOfPropertyChange(nameof(Model));
                }
            }

            /// <summary>
            /// The list order must match Cpu1Check, which maps CPU_Temp, CPU_Load, CPU_Power,
            /// CPU_Freq and Fan1_RPM to indices 0 to 4. Reordering here without changing Cpu1Check
            /// would tick the wrong box.
            /// </summary>
            private ObservableCollection<CheckModel> model = new ObservableCollection<CheckModel>
            {
                new CheckModel{LCD5DataType =LCD5DataType.CPU_Temp},
                new CheckModel{LCD5DataType =LCD5DataType.CPU_Load},
                new CheckModel{LCD5DataType =LCD5DataType.CPU_Power},
                new CheckModel{LCD5DataType =LCD5DataType.CPU_Freq},
                new CheckModel{LCD5DataType =LCD5DataType.Fan1_RPM},
            };
            /// <summary>
            /// Ticks index 1 (CPU_Load) and leaves the other entries unchanged. If CPU_Temp at
            /// index 0 was still ticked, GetSelectedParamType would return CPU_Temp rather than
            /// CPU_Load.
            /// </summary>
            public void Default()
            {
                Model[1].IsChecked = true;
            }

        }

        /// <summary>
        /// GPU1 页面
        /// </summary>
        public class CheckModel_GPU1 : PropertyChangedBase, ILCDParamDefault
        {
            /// <summary>
            /// SetParam2Item stores true as GPUThemeModeype 0 and false as 1. SetItem2Param reads
            /// the value back the same way, treating only 0 as true.
            /// </summary>
            public bool IsVulcan
            {
                get { return isVulcan; }
                set
                {
                    if (isVulcan == value)
                    {
                        return;
                    }

                    isVulcan = value;
                    NotifyOfPropertyChange(nameof(IsVulcan));
                }
            }
            private bool isVulcan = true;

            public ObservableCollection<CheckModel> Model
            {
                get { return model; }

                set
                {
                    if (Equals(model, value))
                    {
                        return;
                    }

                    model = value;
                    NotifyOfPropertyChange(nameof(Model));
                }
            }

            /// <summary>
            /// Unlike the CPU list, GPU_Load starts checked here. The index order matches
            /// Gpu1Check: GPU_Temp 0, GPU_Load 1, GPU_Power 2, Fan2_RPM 3, Memory_freq 4 and FPS 5.
            /// </summary>
            private ObservableCollection<CheckModel> model = new ObservableCollection<CheckModel>
            {
                new CheckModel{LCD5DataType =LCD5DataType.GPU_Temp},
                new CheckModel{LCD5DataType =LCD5DataType.GPU_Load,IsChecked=true},
                new CheckModel{LCD5DataType =LCD5DataType.GPU_Power},
                new CheckModel{LCD5DataType =LCD5DataType.Fan2_RPM},
                new CheckModel{LCD5DataType =LCD5DataType.Memory_freq},
                new CheckModel{LCD5DataType =LCD5DataType.FPS}
            };

            /// <summary>
            /// Resets the theme to true and ticks GPU_Load without clearing the other boxes. It
            /// runs when a new Gpu_4 slot is created in LCDBindingModelSelectionChanged.
            /// </summary>
            public void Default()
            {
                IsVulcan = true;
                this.Model[1].IsChecked = true;
            }
        }

        /// <summary>
        /// GPU3 页面
        /// </summary>
        public class CheckModel_GPU3 : PropertyChangedBase, ILCDParamDefault
        {
            public bool IsVulcan
            {
                get { return isVulcan; }
                set
                {
                    if (isVulcan == value)
                    {
                        return;
                    }

                    isVulcan = value;
                    NotifyOfPropertyChange(nameof(IsVulcan));
                }
            }
            private bool isVulcan = true;

            /// <summary>
            /// Stored as GPU3ModeType: 0 when true, 1 when false. It is read back in SetItem2Param
            /// with 0 meaning true.
            /// </summary>
            public bool IsCore
            {
                get { return isCore; }
                set
                {
                    if (isCore == value)
                    {
                        return;
                    }

                    isCore = value;
                    NotifyOfPropertyChange(nameof(IsCore));
                }
            }
            private bool isCore = true;

            public void Default()
            {
                IsVulcan = true;
                IsCore = true;
            }

        }

        /// <summary>
        /// 时间 页面
        /// </summary>
        public class CheckModel_Time : PropertyChangedBase, ILCDParamDefault
        {
            /// <summary>
            /// SetParam2Item checks the three flags in order. General gives TimeModeType 0,
            /// otherwise Vulcan gives 1, and anything else gives 2, including the case where all
            /// three are false. SetItem2Param does not read TimeModeType back into these flags.
            /// </summary>
            public bool General
            {
                get { return general; }
                set
                {
                    if (general == value)
                    {
                        return;
                    }

                    general = value;
                    NotifyOfPropertyChange(nameof(General));
                }
            }
            private bool general = true;

            public bool Vulcan
            {
                get { return vulcan; }
                set
                {
                    if (vulcan == value)
                    {
                        return;
                    }

                    vulcan = value;
                    NotifyOfPropertyChange(nameof(Vulcan));
                }
            }
            private bool vulcan;

            public bool Kudan
            {
                get { return kudan; }
                set
                {
                    if (kudan == value)
                    {
                        return;
                    }

                    kudan = value;
                    NotifyOfPropertyChange(nameof(Kudan));
                }
            }
            private bool kudan;

            /// <summary>
            /// Only sets General. If Vulcan or Kudan is still true, General still wins in
            /// SetParam2Item, because it is checked first.
            /// </summary>
            public void Default()
            {
                General = true;
            }
        }

        /// <summary>
        /// 自定义 页面
        /// </summary>
        public class CheckModel_General : PropertyChangedBase, ILCDParamDefault
        {
            /// <summary>
            /// The three fan flags become Fan 0, 1 and 2 in SetParam2Item, and the first true flag
            /// in order Fan1, Fan2, Fan3 is the one stored. If none is true, the slot's previous
            /// Fan value is left unchanged.
            /// </summary>
            public bool Fan1
            {
                get { return fan1; }
                set
                {
                    if (fan1 == value)
                    {
                        return;
                    }

                    fan1 = value;
                    NotifyOfPropertyChange(nameof(Fan1));
                }
            }
            private bool fan1 = true;

            public bool Fan2
            {
                get { return fan2; }
                set
                {
                    if (fan2 == value)
                    {
                        return;
                    }

                    fan2 = value;
                    NotifyOfPropertyChange(nameof(Fan2));
                }
            }
            private bool fan2;

            public bool Fan3
            {
                get { return fan3; }
                set
                {
                    if (fan3 == value)
                    {
                        return;
                    }

                    fan3 = value;
                    NotifyOfPropertyChange(nameof(Fan3));
                }
            }
            private bool fan3;
            /// <summary>
            /// Set only by the constructor, to 1 or 2. It selects which boxes Default ticks.
            /// </summary>
            private int _type = 1;

            public ObservableCollection<CheckModel> ModelGpu
            {
                get { return modelGpu; }

                set
                {
                    if (Equals(modelGpu, value))
                    {
                        return;
                    }

                    modelGpu = value;
                    NotifyOfPropertyChange(nameof(ModelGpu));
                }
            }
            /// <summary>
            /// The index order must match the GPU branch of GeneralCheck. SetParam2Item reads this
            /// list second for General_1 and as Data2 for General_2.
            /// </summary>
            private ObservableCollection<CheckModel> modelGpu = new ObservableCollection<CheckModel>
            {
                new CheckModel{LCD5DataType =LCD5DataType.GPU_Temp},
                new CheckModel{LCD5DataType =LCD5DataType.GPU_Load},
                new CheckModel{LCD5DataType =LCD5DataType.GPU_Power},
                new CheckModel{LCD5DataType =LCD5DataType.Fan2_RPM},
                new CheckModel{LCD5DataType =LCD5DataType.Memory_freq},
                new CheckModel{LCD5DataType =LCD5DataType.FPS}
            };


            public ObservableCollection<CheckModel> ModelCpu
            {
                get { return modelCpu; }

                set
                {
                    if (Equals(modelCpu, value))
                    {
                        return;
                    }

                    modelCpu = value;
                    NotifyOfPropertyChange(nameof(ModelCpu));
                }
            }
            /// <summary>
            /// The index order must match the CPU branch of GeneralCheck. For General_1 a checked
            /// entry here takes priority over any checked GPU entry.
            /// </summary>
            private ObservableCollection<CheckModel> modelCpu = new ObservableCollection<CheckModel>
            {
                new CheckModel{LCD5DataType =LCD5DataType.CPU_Temp},
                new CheckModel{LCD5DataType =LCD5DataType.CPU_Load},
                new CheckModel{LCD5DataType =LCD5DataType.CPU_Power},
                new CheckModel{LCD5DataType =LCD5DataType.CPU_Freq},
                new CheckModel{LCD5DataType =LCD5DataType.Fan1_RPM}
            };

            /// <summary>
            /// Calls Default from the constructor, so the CPU load box is already ticked when the
            /// owning view model's field initialiser runs.
            /// </summary>
            public CheckModel_General(int type)
            {
                _type = type;
                Default();
            }

            //自定义默认参数
            public void Default()
            {
                // Index 1 is CPU_Load in ModelCpu. With type 2, index 1 of ModelGpu (GPU_Load) is
                // also ticked, so a new General_2 slot has both Data and Data2 set. Other boxes
                // are not cleared.
                this.ModelCpu[1].IsChecked = true;
                if (_type == 2)
                    this.ModelGpu[1].IsChecked = true;
            }
        }



        /// <summary>
        /// Implemented by all five editor models. Default puts an editor into the state a newly
        /// created slot of that mode starts from.
        /// </summary>
        public interface ILCDParamDefault
        {
            void Default();
        }


        /// <summary>
        /// The service proxy comes from a Client named "torveNex.LCDService." plus the id; an id of
        /// "3", for example, gives "torveNex.LCDService.3". ClientLCDDevice is a static field, so
        /// each new instance replaces the Client stored there, while this instance keeps its own
        /// proxy in _lcd5AAPIService. The config file path is also derived from the id.
        /// </summary>
        public LCD5ViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, string id)
        {


            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);
            this._logFactory = logFactory;
            _logger = _logFactory.Create(this.GetType());
            _windowManager = windowManager;
            ClientLCDDevice = new Client("torveNex.LCDService." + id);
            _lcd5AAPIService = ClientLCDDevice.GetServiceProxy<ILCD5AAPIService>();
            _configManager = configManagerFactory.CreateConfigManager<LCD5Config>(SpecialPath.GetConfigPath<LCD5Config>(id));
            _id = id;
            // Created with only a callback, so under System.Threading.Timer rules its due time and
            // period are infinite and it does not fire until SetDisplayModes or BrightnessChanged
            // calls Change.
            Timer = new Timer(new TimerCallback(PageChangedTimerCallback));
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
        }

        /// <summary>
        /// 1 for "zh-CN" and 0 for any other language, as set in
        /// Handle(LanguageChangedEventMessage). The default of 1 is what ToServiceLangchanged sends
        /// if no language message has arrived.
        /// </summary>
        private int LCDLanguage = 1;


        /// <summary>
        /// Runs its body only once per instance. InitConfig is called while IsInited is still
        /// false, so any change handler reached while config values are applied returns without
        /// saving or calling the service. Loaded does not push any setting to the device itself.
        /// </summary>
        public void Loaded()
        {
            if (!IsInited)
            {
                InitConfig();



                IsInited = true;
                // A config that yields fewer than 8 slots is discarded rather than padded. For
                // example, 5 loaded slots, or entries dropped for null data in
                // CopyToLCD5BindingModel, are replaced by 8 new NoSignal slots with Index 1 to 8,
                // taken from Count + 1 before each Add.
                if (LCDBindingModels == null || LCDBindingModels.Count < 8)
                {
                    LCDBindingModels = new ObservableCollection<LCD5BindingModel>();
                    for (int i = 0; i < 8; i++)
                    {
                        LCD5BindingModel model = new LCD5BindingModel(IsIntel);
                        model.Index = (this.LCDBindingModels.Count + 1);
                        model.LCDModelType = LCD5ModeType.NoSignal;

                        this.LCDBindingModels.Add(model);
                    }
                }

                // Subscribed only after the list is built, so the initial Adds do not renumber or
                // schedule a push. Later adds, removes and moves trigger
                // AllDisplayContent_CollectionChanged. The handler stays attached to this
                // collection instance; if LCDBindingModels is later replaced, the new collection
                // has no handler.
                this.LCDBindingModels.CollectionChanged += AllDisplayContent_CollectionChanged;
            }
        }



        private static Client ClientLCDDevice;

        /// <summary>
        /// Image-picker dialog, created on first use in LCDBindingModelSelectionChanged or SetImage
        /// and then reused. ScreenProtectionChanged reads its CusImages only once it exists.
        /// </summary>
        private LCD5ImgViewModel lcd5ImgViewModel;

        /// <summary>
        /// One-shot debounce timer; every Change(800, Infinite) call restarts the 800 ms wait.
        /// </summary>
        private Timer Timer;

        private ILCD5AAPIService _lcd5AAPIService;
        private IWindowManager _windowManager;
        private IEventAggregator _eventAggregator;
        private ILogger _logger;
        private IConfigManager<LCD5Config> _configManager;
        private ILoggerFactory _logFactory;
        /// <summary>
        /// Multicast delegate of pending pushes. Handlers are added without duplicates by
        /// SetDisplayModes and BrightnessChanged, and the timer callback takes and clears the whole
        /// delegate.
        /// </summary>
        private Action LaterAction;
        private string _id;

        /// <summary>
        /// Set true at the end of Loaded's first run. Every service-facing handler checks it first.
        /// </summary>
        private bool IsInited;

        /// <summary>
        /// Runs whenever the 800 ms timer elapses; it invokes the stored actions on the UI thread
        /// and does nothing if none was stored.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            // Timer callbacks run on a thread-pool thread, so the work is sent to the UI thread.
            // The delegate is copied and cleared before it is invoked, so a push requested while
            // it runs waits for the next timer round rather than being lost or run twice.
            Execute.OnUIThread(() =>
            {
                Action action = LaterAction;
                LaterAction = null;
                if (action != null)
                {
                    action();
                }
            });
        }


        /// <summary>
        /// Copies config values into the bound properties. If SingleDisplay is null,
        /// CopyToLCD5BindingModel returns null and Loaded then builds 8 empty slots. Index
        /// numbering restarts at 1 in list order because the config does not supply it.
        /// </summary>
        private void InitConfig()
        {
            IsEnableLCD = _configManager.Config.IsEnableLCD;
            SwitchTime = _configManager.Config.SwitchTime;
            Bri = _configManager.Config.Bri;
            IsOpenScreenProtection = _configManager.Config.IsOpenScreenProtection;
            LCDBindingModels = CopyToLCD5BindingModel(_configManager.Config.SingleDisplay);

            int index = 1;
            if (this.LCDBindingModels != null)
            {
                foreach (var item in LCDBindingModels)
                {
                    item.Index = index;
                    index++;
                }
            }

            GetSetting();
        }


        /// <summary>
        /// Runs when the list selection changes. An empty slot opens the mode picker and, for
        /// images, the image picker; the new mode is then put into the first empty slot. A
        /// configured slot has its data loaded into the matching editor. Paths that complete a new
        /// slot return early and rely on SetDisplayModes for saving. Cancelled picks clear the
        /// selection. All other paths reach the immediate SaveConfig at the end.
        /// </summary>
        public void LCDBindingModelSelectionChanged()
        {
            if (SelectedLCDBindingModel == null)
                return;
            IsSelected = true;
            IsShowImg = false;

            LCD5ModeType oldType;//先储存原来LCD界面

            // Holds the slot's current mode for the switch below. In the NoSignal branch it is
            // overwritten with the mode picked in the dialog.
            oldType = SelectedLCDBindingModel.LCDModelType;

            //LCD图片选择
            switch (SelectedLCDBindingModel.LCDModelType)
            {
                case LCD5ModeType.NoSignal://选择LCD模式
                    {
                        if (LCD5ScreenViewModel == null)
                        {
                            LCD5ScreenViewModel = new LCD5ScreenViewModel();
                        }

                        // ShowDialog blocks until the picker closes, so the dialog's LCDModelType
                        // is final when it is read on the next line.
                        _windowManager.ShowDialog(LCD5ScreenViewModel);

                        oldType = LCD5ScreenViewModel.LCDModelType;//换成新选中的模式
                        LCD5ScreenViewModel.LCDModelType = LCD5ModeType.NoSignal;

                        //重新选择模式
                        if (oldType == LCD5ModeType.NoSignal)
                        {
                            // The picker was closed without choosing a mode. The selection is
                            // cleared, which also clears IsSelected, and the method returns before
                            // SaveConfig.
                            this.SelectedLCDBindingModel = null;
                            return;
                        }
                        else if (oldType == LCD5ModeType.Img)
                        {
                            if (lcd5ImgViewModel == null)
                                lcd5ImgViewModel = new LCD5ImgViewModel(_eventAggregator, _windowManager, _logFactory, _lcd5AAPIService, _configManager, _id);
                            // Passes the BackgroundBitmap paths of all Img slots from
                            // GetImgNameArray to the picker's SetNotDeleteImage.
                            lcd5ImgViewModel.SetNotDeleteImage(GetImgNameArray());
                            _windowManager.ShowDialog(lcd5ImgViewModel);

                            if (lcd5ImgViewModel.SelectedCusImage != null)
                            {
                                var item = lcd5ImgViewModel.SelectedCusImage;

                                // A thumbnail path that no longer exists on disk is replaced by
                                // the bundled NotFound image path before being stored in the slot.
                                if (!File.Exists(item.ThumbnailPath))
                                {
                                    item.ThumbnailPath = @"\Resource\Images\HardwareControl\LCD4\NotFound .png";
                                }
                                //图片被选中了其他的情况
                                foreach (LCD5BindingModel modle in LCDBindingModels)
                                {
                                    // The first NoSignal slot in list order is filled, not
                                    // necessarily the one clicked. With slots 1 and 2 configured
                                    // and empty slot 6 clicked, slot 3 receives the image and
                                    // becomes the selection.
                                    if (modle.LCDModelType == LCD5ModeType.NoSignal)
                                    {
                                        modle.LCDModelType = oldType;
                                        modle.BackgroundBitmap = item.ThumbnailPath;
                                        {
                                            ImageSource = modle.BackgroundImageSource;
                                            modle.ImageName = item.Name;
                                            SelectedLCDBindingModel = modle;
                                            // Saving happens through the debounced
                                            // DisplayModesChanged, since the return below skips
                                            // the SaveConfig at the end of the method.
                                            SetDisplayModes();
                                            UpdateMyScreenImg();
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            //重新选择模式
                            foreach (LCD5BindingModel model in LCDBindingModels)
                            {
                                // Same rule as the image branch: the chosen mode goes into the
                                // first NoSignal slot in list order, and that slot becomes the
                                // selection.
                                if (model.LCDModelType == LCD5ModeType.NoSignal)
                                {
                                    model.LCDModelType = oldType;
                                    SelectedLCDBindingModel = model;
                                    // Each case assigns the mode the slot already has, so only the
                                    // Default calls change anything. Defaults must run before
                                    // SetParam2Item below, so the new slot is filled from a
                                    // freshly reset editor. Gpu_2, Img, Mov and Gif have no editor
                                    // to reset.
                                    switch (SelectedLCDBindingModel.LCDModelType)
                                    {
                                        case LCD5ModeType.Cpu_1:
                                            {
                                                SelectedLCDBindingModel.LCDModelType = LCD5ModeType.Cpu_1;
                                                Display_CPU1.Default();
                                                break;
                                            }
                                        case LCD5ModeType.Gpu_2:
                                            {
                                                SelectedLCDBindingModel.LCDModelType = LCD5ModeType.Gpu_2;
                                                break;
                                            }
                                        case LCD5ModeType.Gpu_4:
                                            {
                                                SelectedLCDBindingModel.LCDModelType = LCD5ModeType.Gpu_4;
                                                Display_GPU1.Default();
                                                break;
                                            }
                                        case LCD5ModeType.Gpu_5:
                                            {
                                                SelectedLCDBindingModel.LCDModelType = LCD5ModeType.Gpu_5;
                                                Display_GPU3.Default();
                                                break;
                                            }
                                        case LCD5ModeType.General_1:
                                            {
                                                SelectedLCDBindingModel.LCDModelType = LCD5ModeType.General_1;
                                                Display_General1.Default();
                                                break;
                                            }
                                        case LCD5ModeType.General_2:
                                            {
                                                SelectedLCDBindingModel.LCDModelType = LCD5ModeType.General_2;
                                                Display_General2.Default();
                                                break;
                                            }
                                        case LCD5ModeType.Time:
                                            {
                                                SelectedLCDBindingModel.LCDModelType = LCD5ModeType.Time;
                                                Display_Time.Default();
                                                break;
                                            }
                                        case LCD5ModeType.Img:
                                            {
                                                SelectedLCDBindingModel.LCDModelType = LCD5ModeType.Img;
                                                break;
                                            }
                                        case LCD5ModeType.Mov:
                                            {
                                                SelectedLCDBindingModel.LCDModelType = LCD5ModeType.Mov;
                                                break;
                                            }
                                        case LCD5ModeType.Gif:
                                            {
                                                SelectedLCDBindingModel.LCDModelType = LCD5ModeType.Gif;
                                                break;
                                            }
                                    }
                                    // Order matters here: the title is set from the new mode, then
                                    // SetParam2Item copies the editor defaults into SelectItem,
                                    // and only then is the push scheduled.
                                    SelectedLCDBindingModel.SetTitle();
                                    UpdateMyScreenImg();
                                    SetParam2Item(SelectedLCDBindingModel, SelectedLCDBindingModel.LCDModelType);
                                    SetDisplayModes();
                                    return;
                                }
                            }
                        }
                        // Reached when the image picker closed without a choice, or when no
                        // NoSignal slot was left to fill. The selection is dropped and the method
                        // falls through to the SaveConfig below.
                        this.SelectedLCDBindingModel = null;
                        break;
                    }
                case LCD5ModeType.Cpu_1:
                case LCD5ModeType.Gpu_2:
                case LCD5ModeType.Gpu_4:
                case LCD5ModeType.Gpu_5:
                case LCD5ModeType.General_1:
                case LCD5ModeType.General_2:
                case LCD5ModeType.Time:
                    {
                        // An already configured slot shows its stored values: SetItem2Param ticks
                        // the matching editor entries and nothing is sent to the service.
                        SetItem2Param(SelectedLCDBindingModel);
                        break;
                    }

                // Image-backed modes have no editor; their preview is handled by UpdateMyScreenImg
                // below.
                case LCD5ModeType.Img:
                    {
                        break;
                    }
                case LCD5ModeType.Gif:
                    {
                        break;
                    }
                case LCD5ModeType.Mov:
                    {
                        break;
                    }

            }
            // Saves immediately without a service push, since selecting an existing slot does not
            // change what the device shows.
            UpdateMyScreenImg();
            //最后将参数保存给当前结构体
            SaveConfig();
        }

        /// <summary>
        /// Shows the slot's background image for Gif, Img, Mov and Gpu_2 slots. For other modes
        /// with a selection, IsShowImg stays as it was; LCDBindingModelSelectionChanged sets it to
        /// false before calling this.
        /// </summary>
        private void UpdateMyScreenImg()
        {
            if (SelectedLCDBindingModel != null)
            {
                if (SelectedLCDBindingModel.LCDModelType == LCD5ModeType.Gif ||
                    SelectedLCDBindingModel.LCDModelType == LCD5ModeType.Img ||
                    SelectedLCDBindingModel.LCDModelType == LCD5ModeType.Mov ||
                    SelectedLCDBindingModel.LCDModelType == LCD5ModeType.Gpu_2)
                {
                    IsShowImg = true;
                    ImageSource = SelectedLCDBindingModel.BackgroundImageSource;
                }
            }
            else
            {
                IsShowImg = false;
            }
        }

        public void SetImage(object obj)
        {
            // The argument is the slot's 1-based Index and is converted with Convert.ToInt32. A
            // null argument gives 0, which matches no slot, and a non-numeric string throws.
            int setIndex = Convert.ToInt32(obj);
            LCD5BindingModel tempModel = null;
            // Keeps the last slot whose Index matches. With Index kept unique by UpdateIndex, at
            // most one slot can match.
            foreach (LCD5BindingModel model in LCDBindingModels)
            {
                if (model.Index == setIndex)
                {
                    tempModel = model;
                }
            }
            if (tempModel == null)
            {
                return;
            }

            // Only Img slots can have their picture swapped; SetImage does nothing for slots of
            // any other mode.
            if (tempModel.LCDModelType == LCD5ModeType.Img)
            {
                if (lcd5ImgViewModel == null)
                    lcd5ImgViewModel = new LCD5ImgViewModel(_eventAggregator, _windowManager, _logFactory, _lcd5AAPIService, _configManager, _id);
                lcd5ImgViewModel.SetNotDeleteImage(GetImgNameArray());
                _windowManager.ShowDialog(lcd5ImgViewModel);

                // Nothing changes if the picker was cancelled or the same image name was picked
                // again.
                if (lcd5ImgViewModel.SelectedCusImage != null && lcd5ImgViewModel.SelectedCusImage.Name != tempModel.ImageName)
                {
                    string bitmapPath = lcd5ImgViewModel.SelectedCusImage.ThumbnailPath;
                    // Unlike the new-slot path, a missing thumbnail here is not replaced by the
                    // NotFound image; the slot simply keeps its old picture.
                    if (File.Exists(bitmapPath))
                    {
                        tempModel.ImageName = lcd5ImgViewModel.SelectedCusImage.Name;
                        tempModel.BackgroundBitmap = bitmapPath;
                        // The preview is refreshed only when the edited slot is the selected one.
                        if (tempModel == SelectedLCDBindingModel)
                        {
                            ImageSource = tempModel.BackgroundImageSource;
                        }
                        SetDisplayModes();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the selected slot and moves it to the end of the list, so configured slots stay
        /// packed at the front. For example, with slots [A, B, C, empty×5], deleting B gives [A, C,
        /// empty×5, cleared B], numbered 1 to 8.
        /// </summary>
        public void DeleteLCDModel()
        {


            if (SelectedLCDBindingModel == null)
            {
                return;
            }

            // The collection handler is detached so the Remove and Add below do not each renumber
            // and schedule a push. It is reattached afterwards, and a single explicit
            // SetDisplayModes follows.
            LCDBindingModels.CollectionChanged -= AllDisplayContent_CollectionChanged;
            LCD5BindingModel oldData = SelectedLCDBindingModel;
            // The old SelectItem object is also referenced by the config's SingleDisplay after
            // SaveConfig, because CopyToLCD5DisplayMode stores the same instance. Its image path
            // is cleared before the slot gets a fresh LCD5ModeData.
            if (oldData.SelectItem.ImageSouce != null)
                oldData.SelectItem.ImageSouce = null;
            oldData.LCDModelType = LCD5ModeType.NoSignal;
            oldData.SelectItem = new LCD5ModeData();
            // The same object is removed and added back, so SelectedLCDBindingModel still refers
            // to the cleared slot, which is now at the end of the list.
            this.LCDBindingModels.Remove(SelectedLCDBindingModel);
            this.LCDBindingModels.Add(oldData);



            int index = 1;

            foreach (var item in LCDBindingModels)
            {
                item.Index = index;
                index++;
            }


            LCDBindingModels.CollectionChanged += AllDisplayContent_CollectionChanged;
            SetDisplayModes();
            UpdateIndex();
        }


        /// <summary>
        /// Renumbers slots from 1 in their current list order; SetImage and the slot display rely
        /// on Index matching position.
        /// </summary>
        public void UpdateIndex()
        {
            int index = 1;

            foreach (var item in LCDBindingModels)
            {
                item.Index = index;
                index++;
            }
        }

        /// <summary>
        /// Any change to the slot collection (add, remove, move or replace) renumbers the slots and
        /// schedules a debounced push with a save.
        /// </summary>
        private void AllDisplayContent_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateIndex();

            SetDisplayModes();
        }

        /// <summary>
        /// LCD有更新再发送
        /// </summary>
        public void DisplayModesChanged()
        {
            // Runs from the timer through LaterAction. It first saves every slot, empty ones
            // included, to the config, then sends only slots whose mode is neither NoSignal nor
            // Null, in list order. With 8 slots of which 3 are configured, the service receives a
            // list of 3.
            if (!IsInited)
            {
                return;
            }
            SaveConfig();
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger,
                () =>
                {
                    List<LCD5DisplayMode> lCD5DisplayModes = CopyToLCD5DisplayMode(LCDBindingModels.Where(l => l.LCDModelType != LCD5ModeType.NoSignal && l.LCDModelType != LCD5ModeType.Null).ToList());
                    if (lCD5DisplayModes != null)
                    {
                        _lcd5AAPIService.SetDisplayModes(lCD5DisplayModes);
                    }
                });
        }

        /// <summary>
        /// Requests a display-mode push. Nothing is sent here; the push happens on the UI thread
        /// 800 ms after the last call.
        /// </summary>
        public void SetDisplayModes()
        {
            if (!IsInited)
            {
                return;
            }
            // LaterAction is shared with BrightnessChanged; each pending push is kept once, so
            // both run when both were requested within the 800 ms window.
            LaterAction -= DisplayModesChanged;
            LaterAction += DisplayModesChanged;
            // Restarts a single one-shot timer, so several edits within 800 ms collapse into one
            // service call; the callback hands the work to the UI thread.
            Timer.Change(800, Timeout.Infinite);
        }
        private void GetSetting()
        {

        }
        /// <summary>
        /// Writes the current settings into the config object and saves it. CopyToLCD5DisplayMode
        /// also writes each slot's BackgroundBitmap and ImageName into that slot's own SelectItem,
        /// so the in-memory slots change along with the config.
        /// </summary>
        private void SaveConfig()
        {
            _configManager.Config.IsEnableLCD = IsEnableLCD;
            _configManager.Config.SwitchTime = SwitchTime;
            _configManager.Config.SingleDisplay = CopyToLCD5DisplayMode(LCDBindingModels.ToList());
            _configManager.Config.Bri = Bri;
            _configManager.Config.IsOpenScreenProtection = IsOpenScreenProtection;
            _configManager.Config.OpType = GetOpType();
            _configManager.SaveConfig();
        }

        /// <summary>
        /// The only input is IsKudanAnimation.
        /// </summary>
        private int GetOpType()
        {
            if (IsKudanAnimation)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// Saves, then sends the operation type from GetOpType through SetOP right away, without
        /// going through the debounce timer.
        /// </summary>
        public void AnimationChanged()
        {
            if (!IsInited)
            {
                return;
            }
            SaveConfig();
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger,
                () =>
                {
                    _lcd5AAPIService.SetOP(GetOpType());
                });
        }
        /// <summary>
        /// When enabled, the start image is the first entry of the image picker's CusImages with
        /// ".pak" appended, provided the picker exists and that entry has a name. Otherwise the
        /// first FileName from the service's GetImages is used. If neither yields a name, no call
        /// is made. Disabling sends an empty string.
        /// </summary>
        public void ScreenProtectionChanged()
        {
            if (!IsInited)
            {
                return;
            }
            SaveConfig();
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger,
                () =>
                {
                    if (IsOpenScreenProtection)
                    {
                        // lcd5ImgViewModel is null until the image picker has been opened once, so
                        // before that the service's image list is the only source.
                        if (lcd5ImgViewModel != null && lcd5ImgViewModel.CusImages != null && lcd5ImgViewModel.CusImages.Count > 0)
                        {
                            CusImage cusImage = lcd5ImgViewModel.CusImages.First();
                            if (cusImage != null && !string.IsNullOrEmpty(cusImage.Name))
                            {
                                _lcd5AAPIService.SetStartIMG(cusImage.Name + ".pak");
                                return;
                            }
                        }
                        List<LCD5AFileInfo> fileInfos = _lcd5AAPIService.GetImages();

                        if (fileInfos != null && fileInfos.Count > 0)
                        {
                            LCD5AFileInfo fileInfo = fileInfos.First();
                            if (!string.IsNullOrEmpty(fileInfo.FileName))
                            {
                                _lcd5AAPIService.SetStartIMG(fileInfo.FileName);
                                return;
                            }
                        }
                    }
                    else
                    {
                        _lcd5AAPIService.SetStartIMG("");
                    }
                });

        }

        /// <summary>
        /// 界面设置参数都从这里回应到模式结构上
        /// </summary>
        /// <param name="type"></param>
        public void MyScreenParamClick(LCD5ModeType type)
        {
            // Copies the editor state into the selected slot, schedules the push, and refreshes
            // the slot title. SetParam2Item chooses its branch from the slot's own LCDModelType.
            SetParam2Item(SelectedLCDBindingModel, type);
            SetDisplayModes();
            selectedLCDBindingModel.SetTitle();
        }

        /// <summary>
        /// 从Item参数转到ViewModel界面
        /// </summary>
        /// <param name="model"></param>
        private void SetItem2Param(LCD5BindingModel model)
        {
            // The reverse of SetParam2Item: stored slot data is turned into ticked editor entries.
            // Values are only ever set to true here; boxes ticked earlier in the shared editor are
            // not cleared.
            switch (model.LCDModelType)
            {
                case LCD5ModeType.Cpu_1:
                    {
                        Cpu1Check(model.SelectItem.Data);
                        break;

                    }
                case LCD5ModeType.Gpu_4:
                    {
                        // Theme value 0 means IsVulcan is true; any other stored value means
                        // false.
                        Display_GPU1.IsVulcan = model.SelectItem.GPUThemeModeype == 0;
                        Gpu1Check(model.SelectItem.Data);
                        break;
                    }
                case LCD5ModeType.Gpu_5:
                    {
                        // GPU3ModeType 0 sets IsCore, and GPUThemeModeype 0 sets IsVulcan; other
                        // values clear them.
                        Display_GPU3.IsCore = model.SelectItem.GPU3ModeType == 0;
                        Display_GPU3.IsVulcan = model.SelectItem.GPUThemeModeype == 0;
                        break;
                    }
                case LCD5ModeType.General_1:
                    {
                        GeneralCheck(model.SelectItem.Data, 1);
                        // Fan 0, 1 and 2 map to Fan1, Fan2 and Fan3.
                        if (model.SelectItem.Fan == 0)
                        {
                            Display_General1.Fan1 = true;
                        }
                        else if (model.SelectItem.Fan == 1)
                        {
                            Display_General1.Fan2 = true;
                        }
                        else if (model.SelectItem.Fan == 2)
                        {
                            Display_General1.Fan3 = true;
                        }
                        break;
                    }
                case LCD5ModeType.General_2:
                    {
                        // General_2 stores two values, so both are ticked in the same general
                        // editor. The fan choice is restored only when Data2 is Fan2_RPM.
                        GeneralCheck(model.SelectItem.Data, 2);
                        GeneralCheck(model.SelectItem.Data2, 2);
                        if (model.SelectItem.Data2 == LCD5DataType.Fan2_RPM && model.SelectItem.Fan == 0)
                        {
                            Display_General2.Fan1 = true;
                        }
                        else if (model.SelectItem.Data2 == LCD5DataType.Fan2_RPM && model.SelectItem.Fan == 1)
                        {
                            Display_General2.Fan2 = true;
                        }
                        else if (model.SelectItem.Data2 == LCD5DataType.Fan2_RPM && model.SelectItem.Fan == 2)
                        {
                            Display_General2.Fan3 = true;
                        }
                        break;
                    }
                case LCD5ModeType.Time:
                    {

                        break;
                    }
            }
        }


        /// <summary>
        /// Maps a data type to its fixed index in the CPU or GPU list of one general editor. An i
        /// of 1 selects Display_General1, and any other value selects Display_General2. Types not
        /// listed leave the editor unchanged.
        /// </summary>
        private void GeneralCheck(LCD5DataType type, int i)
        {
            CheckModel_General display_General = i == 1 ? Display_General1 : Display_General2;
            switch (type)
            {
                case LCD5DataType.GPU_Temp:
                    display_General.ModelGpu[0].IsChecked = true;
                    break;
                case LCD5DataType.GPU_Load:
                    display_General.ModelGpu[1].IsChecked = true;
                    break;
                case LCD5DataType.GPU_Power:
                    display_General.ModelGpu[2].IsChecked = true;
                    break;
                case LCD5DataType.Fan2_RPM:
                    display_General.ModelGpu[3].IsChecked = true;
                    break;
                case LCD5DataType.Memory_freq:
                    display_General.ModelGpu[4].IsChecked = true;
                    break;
                case LCD5DataType.FPS:
                    display_General.ModelGpu[5].IsChecked = true;
                    break;
                case LCD5DataType.CPU_Temp:
                    display_General.ModelCpu[0].IsChecked = true;
                    break;
                case LCD5DataType.CPU_Load:
                    display_General.ModelCpu[1].IsChecked = true;
                    break;
                case LCD5DataType.CPU_Power:
                    display_General.ModelCpu[2].IsChecked = true;
                    break;
                case LCD5DataType.CPU_Freq:
                    display_General.ModelCpu[3].IsChecked = true;
                    break;
                case LCD5DataType.Fan1_RPM:
                    display_General.ModelCpu[4].IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Ticks the Display_CPU1 entry whose index matches the type, using the order fixed in
        /// CheckModel_CPU1. Non-CPU types are ignored.
        /// </summary>
        private void Cpu1Check(LCD5DataType type)
        {
            switch (type)
            {
                case LCD5DataType.CPU_Temp:
                    Display_CPU1.Model[0].IsChecked = true;
                    break;
                case LCD5DataType.CPU_Load:
                    Display_CPU1.Model[1].IsChecked = true;
                    break;
                case LCD5DataType.CPU_Power:
                    Display_CPU1.Model[2].IsChecked = true;
                    break;
                case LCD5DataType.CPU_Freq:
                    Display_CPU1.Model[3].IsChecked = true;
                    break;
                case LCD5DataType.Fan1_RPM:
                    Display_CPU1.Model[4].IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Ticks the Display_GPU1 entry for the type, using the order fixed in CheckModel_GPU1. CPU
        /// types are ignored.
        /// </summary>
        private void Gpu1Check(LCD5DataType type)
        {
            switch (type)
            {
                case LCD5DataType.GPU_Temp:
                    Display_GPU1.Model[0].IsChecked = true;
                    break;
                case LCD5DataType.GPU_Load:
                    Display_GPU1.Model[1].IsChecked = true;
                    break;
                case LCD5DataType.GPU_Power:
                    Display_GPU1.Model[2].IsChecked = true;
                    break;
                case LCD5DataType.Fan2_RPM:
                    Display_GPU1.Model[3].IsChecked = true;
                    break;
                case LCD5DataType.Memory_freq:
                    Display_GPU1.Model[4].IsChecked = true;
                    break;
                case LCD5DataType.FPS:
                    Display_GPU1.Model[5].IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Writes the editor state into the slot's SelectItem. Precondition: for Cpu_1 and Gpu_4,
        /// and for both lists of General_2, at least one entry must be checked, because .Value on a
        /// null result from GetSelectedParamType throws InvalidOperationException. The type
        /// argument does not choose the branch; the slot's own LCDModelType does.
        /// </summary>
        private void SetParam2Item(LCD5BindingModel model, LCD5ModeType type)
        {
            switch (model.LCDModelType)
            {
                case LCD5ModeType.Cpu_1://CPU页面
                    {
                        model.SelectItem.Data = GetSelectedParamType(Display_CPU1.Model).Value;
                        break;
                    }
                case LCD5ModeType.Gpu_4://GPU页面
                    {
                        model.SelectItem.Data = GetSelectedParamType(Display_GPU1.Model).Value;
                        model.SelectItem.GPUThemeModeype = Display_GPU1.IsVulcan ? 0 : 1;
                        break;
                    }
                case LCD5ModeType.Gpu_5:
                    {
                        model.SelectItem.GPU3ModeType = Display_GPU3.IsCore ? 0 : 1;
                        model.SelectItem.GPUThemeModeype = Display_GPU3.IsVulcan ? 0 : 1;

                        break;
                    }
                case LCD5ModeType.General_1:
                    {
                        // The CPU list is read first and the GPU list is used only when no CPU
                        // entry is checked. If both lists have a checked entry, the slot stores
                        // the CPU value.
                        LCD5DataType? type1 = null;
                        type1 = GetSelectedParamType(Display_General1.ModelCpu);
                        if (type1 == null)
                            type1 = GetSelectedParamType(Display_General1.ModelGpu);
                        model.SelectItem.Data = type1.Value;
                        if (Display_General1.Fan1)
                            model.SelectItem.Fan = 0;
                        else if (Display_General1.Fan2)
                            model.SelectItem.Fan = 1;
                        else if (Display_General1.Fan3)
                            model.SelectItem.Fan = 2;
                        break;
                    }
                case LCD5ModeType.General_2:
                    {
                        // Data comes from the CPU list and Data2 from the GPU list; each takes the
                        // first checked entry in its own list.
                        model.SelectItem.Data = GetSelectedParamType(Display_General2.ModelCpu).Value;
                        model.SelectItem.Data2 = GetSelectedParamType(Display_General2.ModelGpu).Value;
                        if (Display_General2.Fan1)
                            model.SelectItem.Fan = 0;
                        else if (Display_General2.Fan2)
                            model.SelectItem.Fan = 1;
                        else if (Display_General2.Fan3)
                            model.SelectItem.Fan = 2;

                        break;
                    }
                case LCD5ModeType.Time:
                    {
                        // Maps the three time flags to 0, 1 or 2 in priority order General,
                        // Vulcan, and then anything else.
                        int time = 0;
                        if (Display_Time.General)
                        {
                            time = 0;
                        }
                        else if (Display_Time.Vulcan)
                        {
                            time = 1;
                        }
                        else
                        {
                            time = 2;
                        }
                        model.SelectItem.TimeModeType = time;
                        break;
                    }
            }
        }


        /// <summary>
        /// Returns the type of the first checked entry. It returns null when nothing is checked or
        /// the list is empty; a null list throws.
        /// </summary>
        public LCD5DataType? GetSelectedParamType(ObservableCollection<CheckModel> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].IsChecked)
                {
                    return list[i].LCD5DataType;
                }
            }
            return null;
        }


        /// <summary>
        /// Builds the config and service form of the slots. Null slots are skipped, and a null list
        /// returns null. Each LCD5DisplayMode reuses the slot's SelectItem instance rather than a
        /// copy, and the slot's image path and name are written into that shared object.
        /// </summary>
        public List<LCD5DisplayMode> CopyToLCD5DisplayMode(List<LCD5BindingModel> lCD5BindingModels)
        {
            if (lCD5BindingModels == null)
                return null;
            List<LCD5DisplayMode> lcd5DisplayModes = new List<LCD5DisplayMode>();
            foreach (LCD5BindingModel item in lCD5BindingModels)
            {
                if (item != null)
                {
                    LCD5DisplayMode lcd5DisplayMode = new LCD5DisplayMode();
                    lcd5DisplayMode.LCD5ModeType = item.LCDModelType;
                    lcd5DisplayMode.LCD5ModeData = item.SelectItem;
                    lcd5DisplayMode.LCD5ModeData.ImageSouce = item.BackgroundBitmap;

                    lcd5DisplayMode.LCD5ModeData.ImageName = item.ImageName;
                    lcd5DisplayModes.Add(lcd5DisplayMode);
                }
            }
            return lcd5DisplayModes;
        }


        /// <summary>
        /// Rebuilds slots from the config. The service's image list is fetched first and used to
        /// check Img slots. Entries that are null or have null data are dropped. An Img slot whose
        /// local file is missing, or whose image name matches no service file, becomes NoSignal and
        /// sets IsChange.
        /// </summary>
        public ObservableCollection<LCD5BindingModel> CopyToLCD5BindingModel(List<LCD5DisplayMode> lCD5DisplayMode)
        {
            List<LCD5AFileInfo> LCD5AFileInfos = null;
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger,
                () =>
                {
                    LCD5AFileInfos = _lcd5AAPIService.GetImages();
                });

            // Reset on each call; set to true below whenever an Img slot from the config is turned
            // into NoSignal.
            IsChange = false;
            if (lCD5DisplayMode == null)
                return null;
            else
            {
                ObservableCollection<LCD5BindingModel> lCD5ModeDatas = new ObservableCollection<LCD5BindingModel>();


                foreach (LCD5DisplayMode item in lCD5DisplayMode)
                {
                    if (item != null && item.LCD5ModeData != null)
                    {
                        LCD5BindingModel lCD5BindingModel = new LCD5BindingModel(IsIntel);
                        lCD5BindingModel.SelectItem = item.LCD5ModeData;
                        lCD5BindingModel.ImageName = item.LCD5ModeData.ImageName;
                        lCD5BindingModel.LCDModelType = item.LCD5ModeType;
                        if (item.LCD5ModeType == LCD5ModeType.Img)
                        {
                            // The stored ImageSouce is checked on the local disk first; the
                            // service's file list is checked second.
                            if (File.Exists(item.LCD5ModeData.ImageSouce))
                            {
                                // Matching is by substring of the service file name. If the
                                // GetImages call failed, LCD5AFileInfos is null and the slot is kept.
                                var IfNotChange = LCD5AFileInfos?.Where(p => p.FileName.Contains(item.LCD5ModeData.ImageName));
                                // The slot keeps its image when the service list could not be
                                // fetched or at least one service file name contains the image
                                // name. For example, ImageName "sky" matches a service file named
                                // "sky.pak".
                                if (LCD5AFileInfos == null || (IfNotChange != null && IfNotChange.Count() > 0))
                                {
                                    lCD5BindingModel.BackgroundBitmap = item.LCD5ModeData.ImageSouce;
                                }
                                else//1.服务器没有参数中的图片
                                {
                                    // The slot stays in the list as NoSignal. It keeps its
                                    // SelectItem data but gets no background image.
                                    lCD5BindingModel.LCDModelType = LCD5ModeType.NoSignal;//这里界面会跳过
                                    IsChange = true;
                                }
                            }
                            else//文件不存在，删除服务端文件
                            {
                                // Pauses the calling thread for 100 ms before each delete request,
                                // once for every Img slot whose local file is missing.
                                Thread.Sleep(100);

                                ExceptionTool.ServiceFuncExcute(_windowManager, _logger,
                                   () =>
                                   {
                                       // Asks the service to remove the entry stored under the
                                       // slot's ImageName, then downgrades the slot to NoSignal.
                                       _lcd5AAPIService.DeleteMov(lCD5BindingModel.ImageName);
                                   });
                                lCD5BindingModel.LCDModelType = LCD5ModeType.NoSignal;
                                IsChange = true;
                            }
                        }
                        else
                        {
                            // Non-image slots take the stored ImageSouce as their background
                            // without any existence check.
                            lCD5BindingModel.BackgroundBitmap = item.LCD5ModeData.ImageSouce;
                        }
                        lCD5BindingModel.SetTitle();

                        lCD5ModeDatas.Add(lCD5BindingModel);
                    }

                }
                return lCD5ModeDatas;
            }
        }

        bool IsChange = false;


        /// <summary>
        /// Despite the name, this returns the BackgroundBitmap paths of Img slots. Slots with an
        /// empty path are skipped. The result is null when there is no slot list and an empty array
        /// when no slot qualifies.
        /// </summary>
        private string[] GetImgNameArray()
        {
            if (LCDBindingModels == null)
                return null;
            List<string> longs = new List<string>();
            foreach (LCD5BindingModel item in LCDBindingModels)
            {
                if (!string.IsNullOrEmpty(item.BackgroundBitmap) && item.LCDModelType == LCD5ModeType.Img)
                {
                    longs.Add(item.BackgroundBitmap);
                }
            }
            return longs.ToArray();
        }
        /// <summary>
        /// Run from the timer through LaterAction. It saves the config, then sends a settings
        /// object whose only field set here is Bri.
        /// </summary>
        public void LCDSettingChanged()
        {
            if (!IsInited)
            {
                return;
            }
            SaveConfig();

            ExceptionTool.ServiceFuncExcute(_windowManager, _logger,
                   () =>
                   {
                       _lcd5AAPIService.SetSetting(new LCD5ASetting() { Bri = Bri });
                   });
        }



        /// <summary>
        /// 亮度改变
        /// </summary>
        public void BrightnessChanged()
        {
            // Brightness changes are debounced like display-mode changes, so dragging a slider
            // sends only the value present 800 ms after the last change.
            if (!IsInited)
            {
                return;
            }
            // Shares LaterAction and the timer with SetDisplayModes; a pending display-mode push
            // is kept alongside the brightness push.
            LaterAction -= LCDSettingChanged;
            LaterAction += LCDSettingChanged;
            Timer.Change(800, Timeout.Infinite);
        }



        /// <summary>
        /// Saves and calls Enable at once; there is no debounce for this setting.
        /// </summary>
        public void LCDEnableChanged()
        {
            if (!IsInited)
            {
                return;
            }
            SaveConfig();

            ExceptionTool.ServiceFuncExcute(_windowManager, _logger,
                () =>
                {
                    _lcd5AAPIService.Enable(IsEnableLCD);
                });
        }


        /// <summary>
        /// 模式更新时间
        /// </summary>
        public void LCDSwitchTimeChanged()
        {
            // Saves, then sends SwitchTime right away without debouncing.
            if (!IsInited)
            {
                return;
            }
            SaveConfig();
            ExceptionTool.ServiceFuncExcute(_windowManager, _logger,
                () =>
                {
                    _lcd5AAPIService.SetSwicthTime(SwitchTime);
                });
        }


        /// <summary>
        /// Retitles every slot from the Language resources by mode. Modes without a case here, such
        /// as Null, keep their current title. After that, the language code is set and sent.
        /// </summary>
        public void Handle(LanguageChangedEventMessage message)
        {
            if (this.LCDBindingModels != null)
            {
                foreach (var lcdBindingModel in LCDBindingModels)
                {
                    switch (lcdBindingModel.LCDModelType)
                    {
                        case LCD5ModeType.NoSignal:
                            lcdBindingModel.Title = Language.LCD4_BS0031;
                            break;
                        case LCD5ModeType.Cpu_1:
                            lcdBindingModel.Title = Language.LCD4_BS0019;
                            break;
                        case LCD5ModeType.Gpu_2:
                            lcdBindingModel.Title = Language.LCD5_BS0001;
                            break;
                        case LCD5ModeType.Gpu_4:
                            lcdBindingModel.Title = Language.LCD4_BS0020;
                            break;
                        case LCD5ModeType.Gpu_5:
                            lcdBindingModel.Title = Language.LCD5_BS0002;
                            break;
                        case LCD5ModeType.General_1:
                            lcdBindingModel.Title = Language.LCD4_BS0023;
                            break;
                        case LCD5ModeType.General_2:
                            lcdBindingModel.Title = Language.LCD4_BS0024;
                            break;
                        case LCD5ModeType.Time:
                            lcdBindingModel.Title = Language.LCD4_BS0025;
                            break;
                        case LCD5ModeType.Img:
                            lcdBindingModel.Title = Language.LCD4_BS0026;
                            break;
                        case LCD5ModeType.Mov:
                            lcdBindingModel.Title = Language.LCD4_BS0021;
                            break;
                        case LCD5ModeType.Gif:
                            lcdBindingModel.Title = Language.LCD4_BS0022;
                            break;
                    }
                }
            }

            // Only the exact string "zh-CN" gives code 1; every other value, including other
            // Chinese variants, gives 0.
            if (message.CurrentLanguage == "zh-CN")
            {
                LCDLanguage = 1;
            }
            else
            {
                LCDLanguage = 0;
            }
            // Before Loaded has run, this call returns without sending. The code stays in
            // LCDLanguage, and Loaded does not send it later.
            ToServiceLangchanged();
        }

        public void Handle(SystemInfoEventMessage message)
        {
            // A missing message or SystemInfo leaves IsIntel unchanged, as does an empty CPU name
            // below.
            if (message == null || message.SystemInfo == null)
            {
                return;
            }

            string CPUName = message.SystemInfo.CPUName;
            if (!string.IsNullOrEmpty(message.SystemInfo.CPUName))
            {
                // Both strings are upper-cased, so the match ignores case: "intel(R) core" counts
                // as Intel, while any other non-empty name sets IsIntel to false.
                if (CPUName.ToUpper().Contains("Intel".ToUpper()))
                {
                    this.IsIntel = true;
                }
                else
                    this.IsIntel = false;
            }
        }


        /// <summary>
        /// Saves the config, then sends LCDLanguage (1 or 0) through SetLang right away.
        /// </summary>
        public void ToServiceLangchanged()
        {
            if (!IsInited)
            {
                return;
            }
            SaveConfig();

            ExceptionTool.ServiceFuncExcute(_windowManager, _logger,
                () =>
                {
                    _lcd5AAPIService.SetLang(LCDLanguage);
                });
        }
    }
}
