/*
 * Backs a graphics card tuning page: it reads clock, voltage, thermal, power and fan limits from
 * the NvCard into SliderBindingModel objects, lets the view edit them, and writes them back to the
 * card and to a per-card OCConfig file. The constructor builds the fan mode tables and curves and
 * opens a named-pipe proxy to an IOCAPIService for this card. It then runs LoadNVInfo, InitConfig
 * and InitOldValue in that order, so saved settings overwrite the values just read from the card
 * and the snapshot is taken last. Clock, voltage, power and thermal edits wait for Apply, Default
 * or Cancel. Fan edits instead rearm FanTimer, so ApplyFan and SaveConfig run on a timer thread
 * about 500 ms after the last change.
 */
using EasyPipes;
using evreNia.NVAPI.CSharp;
using torveNex.App.BindingModels;
using torveNex.Contracts.OC;
using torveNex.ConfigManager;
using Stylet;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Logging;
using System.Windows;
using System;
using Point = System.Windows.Point;

namespace torveNex.App.ViewModels.HardwareControl.GCard
{
    public class OverclockingViewModel : Screen
    {
        /// <summary>
        /// Snapshot of the non-fan settings, filled by InitOldValue after construction and after
        /// each Apply; Cancel copies it back into the sliders. Fan levels, modes and curves are not
        /// kept here, so Cancel never touches them.
        /// </summary>
        public class OldValue
        {
            public int CoreFre, MemFre, Vol, Temp, Power,LockCoreFre,LockMemFre,VolPercentage;
            public bool IsLockCoreFre, IsLockMemFre;
        }

        private OldValue _OldValue = new OldValue();

        public string DeviceImage
        {
            get => _deviceImage;
            set
            {
                if (string.Equals(_deviceImage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _deviceImage = value;
                OnPropertyChanged("DeviceImage");
            }
        }

        /// <summary>
        /// Core clock slider in absolute frequency: Default is the card's default frequency, and
        /// Minimum and Maximum are Default plus the card's signed min and max offsets. Apply and
        /// SaveConfig use only Value minus Default. Like every setter here, it raises a change only
        /// when the whole model object is replaced; edits to CoreFre.Value go through the model
        /// itself, not through this setter.
        /// </summary>
        public SliderBindingModel CoreFre
        {
            get => _coreFre;
            set
            {
                if (Equals(_coreFre, value))
                {
                    return;
                }

                _coreFre = value;
                OnPropertyChanged("CoreFre");
            }
        }

        /// <summary>
        /// Frequency to pin the core to when IsLockCoreFre is set. Its range is 0 up to the same
        /// maximum as CoreFre, and Apply sends it as an absolute value, not as an offset.
        /// </summary>
        public SliderBindingModel LockCoreFre
        {
            get => _lockCoreFre;
            set
            {
                if (Equals(_lockCoreFre, value))
                {
                    return;
                }

                _lockCoreFre = value;
                OnPropertyChanged("LockCoreFre");
            }
        }

        /// <summary>
        /// Memory clock slider, built the same way as CoreFre from the memory limits and applied as
        /// Value minus Default.
        /// </summary>
        public SliderBindingModel MemFre
        {
            get => _memFre;
            set
            {
                if (Equals(_memFre, value))
                {
                    return;
                }

                _memFre = value;
                OnPropertyChanged("MemFre");
            }
        }

        /// <summary>
        /// Memory lock frequency, sent as an absolute value only while IsLockMemFre is set;
        /// otherwise Apply sends 0.
        /// </summary>
        public SliderBindingModel LockMemFre
        {
            get => _lockMemFre;
            set
            {
                if (Equals(_lockMemFre, value))
                {
                    return;
                }

                _lockMemFre = value;
                OnPropertyChanged("LockMemFre");
            }
        }

        /// <summary>
        /// Absolute voltage target; Apply and SaveConfig both work with Value minus Default as the
        /// offset.
        /// </summary>
        public SliderBindingModel Vol
        {
            get => _vol;
            set
            {
                if (Equals(_vol, value))
                {
                    return;
                }

                _vol = value;
                OnPropertyChanged("Vol");
            }
        }

        /// <summary>
        /// Fixed 0 to 100 range with Default 0; Apply writes Value straight to
        /// NvCard.VolPercentageDelta with no offset.
        /// </summary>
        public SliderBindingModel VolPercentage
        {
            get => _volPercentage;
            set
            {
                if (Equals(_volPercentage, value))
                {
                    return;
                }

                _volPercentage = value;
                OnPropertyChanged("VolPercentage");
            }
        }

        /// <summary>
        /// Thermal limit, applied as an absolute value; PowerChanged overwrites Value when
        /// IsConnectTempAndPower is set.
        /// </summary>
        public SliderBindingModel Temp
        {
            get => _temp;
            set
            {
                if (Equals(_temp, value))
                {
                    return;
                }

                _temp = value;
                OnPropertyChanged("Temp");
            }
        }

        /// <summary>
        /// Power limit, applied as an absolute value under the card's current power policy id.
        /// </summary>
        public SliderBindingModel Power
        {
            get => _power;
            set
            {
                if (Equals(_power, value))
                {
                    return;
                }

                _power = value;
                OnPropertyChanged("Power");
            }
        }

        /// <summary>
        /// When false, Apply calls LockGPUFrequency with 0 instead of the LockCoreFre value.
        /// </summary>
        public bool IsLockCoreFre
        {
            get => _isLockCoreFre;
            set
            {
                if (_isLockCoreFre == value)
                {
                    return;
                }

                _isLockCoreFre = value;
                OnPropertyChanged("IsLockCoreFre");
            }
        }

        public bool IsLockMemFre
        {
            get => _isLockMemFre;
            set
            {
                if (_isLockMemFre == value)
                {
                    return;
                }

                _isLockMemFre = value;
                OnPropertyChanged("IsLockMemFre");
            }
        }

        /// <summary>
        /// Starts true; SetAutoFan turns the stop feature on each supporting arbiter on or off from
        /// it, and SaveConfig persists it.
        /// </summary>
        public bool IsAutoFan
        {
            get => _isAutoFan;
            set
            {
                if (_isAutoFan == value)
                {
                    return;
                }

                _isAutoFan = value;
                OnPropertyChanged("IsAutoFan");
            }
        }

        /// <summary>
        /// Set only by LoadNVInfo from the card's arbiter report, so the view cannot change it.
        /// </summary>
        public bool ShowAutoFan
        {
            get => _showAutoFan;
            private set
            {
                if (_showAutoFan == value)
                {
                    return;
                }

                _showAutoFan = value;
                OnPropertyChanged("ShowAutoFan");
            }
        }

        /// <summary>
        /// Gates PowerChanged: when false, power edits leave Temp alone.
        /// </summary>
        public bool IsConnectTempAndPower
        {
            get => _isConnectTempAndPower;
            set
            {
                if (_isConnectTempAndPower == value)
                {
                    return;
                }

                _isConnectTempAndPower = value;
                OnPropertyChanged("IsConnectTempAndPower");
            }
        }

        /// <summary>
        /// True when the card reports more than one fan; ApplyFan drives the second cooler only
        /// when this is set and the card type is Multi.
        /// </summary>
        public bool ShowMutilFan
        {
            get => _showMutilFan;
            private set
            {
                if (_showMutilFan == value)
                {
                    return;
                }

                _showMutilFan = value;
                OnPropertyChanged("ShowMutilFan");
            }
        }

        /// <summary>
        /// Chooses how curves reach the card: when true, ApplyFan writes them with
        /// NvCard.SetFanCurve and DefaultFan restores them from the card; when false, they go
        /// through OCAPIService.
        /// </summary>
        public bool HardwareFanCurveSupported
        {
            get => _hardwareFanCurveSupported;
            private set
            {
                if (_hardwareFanCurveSupported == value)
                {
                    return;
                }

                _hardwareFanCurveSupported = value;
                OnPropertyChanged("HardwareFanCurveSupported");
            }
        }

        public bool ExistFan
        {
            get => _existFan;
            set
            {
                if (_existFan == value)
                {
                    return;
                }

                _existFan = value;
                OnPropertyChanged("ExistFan");
            }
        }

        /// <summary>
        /// Always three slots, whatever the card reports; LoadNVInfo fills only the first FanCount,
        /// and the rest keep their constructed values.
        /// </summary>
        public SliderBindingModel[] Fans
        {
            get => _fans;
            set
            {
                if (Equals(_fans, value))
                {
                    return;
                }

                _fans = value;
                OnPropertyChanged("Fans");
            }
        }

        /// <summary>
        /// One dictionary per fan slot, mapping each FanMode to a check box model. FansMode is
        /// derived from these, so the setter raises FansMode as well as FansModes.
        /// </summary>
        public Dictionary<FanMode, CheckedBindingModel>[] FansModes
        {
            get => _fansModes;
            set
            {
                if (Equals(_fansModes, value))
                {
                    return;
                }

                _fansModes = value;
                OnPropertyChanged("FansMode");
                OnPropertyChanged("FansModes");
            }
        }


        /// <summary>
        /// Picks, per fan slot, the first checked entry in dictionary enumeration order and falls
        /// back to DEFAULT when none is checked. For example, a slot with only MANUAL checked
        /// yields MANUAL. The list is rebuilt on every read, so callers get a fresh copy each time.
        /// </summary>
        public List<FanMode> FansMode
        {
            get
            {
                List<FanMode> modes = new List<FanMode>();
                for (int i = 0; i < FansModes.Count(); i++)
                {
                    FanMode mode = FanMode.DEFAULT;
                    foreach (KeyValuePair<FanMode, CheckedBindingModel> pair in FansModes[i])
                    {
                        if (pair.Value.IsChecked)
                        {
                            mode = pair.Key;
                            break;
                        }
                    }

                    modes.Add(mode);
                }

                return modes;
            }
        }

        /// <summary>
        /// Per-fan curves whose X goes to fanTj and Y to fanPwm when sent to the card. ApplyFan
        /// uses only the first three points of each curve.
        /// </summary>
        public BindableCollection<Point>[] FansCurve
        {
            get => _fansCurve;
            set
            {
                if (Equals(_fansCurve, value))
                {
                    return;
                }

                _fansCurve = value;
                OnPropertyChanged("FansCurve");
            }
        }

        /// <summary>
        /// When set, fan 1 and fan 2 are kept in step: dragging either slider copies its value to
        /// the other, and changing fan 1's mode or curve copies both to fan 2.
        /// </summary>
        public bool IsConnectFan
        {
            get => _isConnectFan;
            set
            {
                if (_isConnectFan == value)
                {
                    return;
                }

                _isConnectFan = value;
                OnPropertyChanged("IsConnectFan");
            }
        }

        /// <summary>
        /// Set by PageChanged once the view is initialised, and cleared by Apply and Cancel.
        /// </summary>
        public bool IsShowButtons
        {
            get => _isShowButtons;
            set
            {
                if (_isShowButtons == value)
                {
                    return;
                }

                _isShowButtons = value;
                OnPropertyChanged("IsShowButtons");
            }
        }

        /// <summary>
        /// Set on the first OnViewLoaded or Loaded call. Until then, PageChanged and most fan
        /// change handlers ignore events, so values pushed in during construction neither show the
        /// buttons nor start the fan timer.
        /// </summary>
        private bool IsInited;

        /// <summary>
        /// True while the fan timer callback applies and saves fan settings.
        /// </summary>
        public bool Loading
        {
            get => _loading;
            set
            {
                if (_loading == value)
                {
                    return;
                }

                _loading = value;
                OnPropertyChanged("Loading");
            }
        }

        /// <summary>
        /// Static, so each new instance replaces it with a client for its own card's pipe;
        /// OCAPIService keeps the proxy obtained from it at construction.
        /// </summary>
        private static EasyPipes.Client ClientOCDevice;

        private torveNex.Contracts.OC.IOCAPIService OCAPIService;

        private NvCard NvCard
        {
            get => _nvCard;
            set
            {
                if (Equals(_nvCard, value))
                {
                    return;
                }

                _nvCard = value;
                OnPropertyChanged("NvCard");
            }
        }

        /// <summary>
        /// Created with no due time, so it stays idle until a handler calls Change(500, -1). Each
        /// further call pushes the single firing out again, which means a burst of fan edits leads
        /// to one apply.
        /// </summary>
        private Timer FanTimer;

        /// <summary>
        /// Bound to a path built from the card ID, so each card keeps its own saved settings.
        /// </summary>
        private IConfigManager<OCConfig> configManager;

        private IWindowManager windowManager;

        private ILogger logger;

        private string _deviceImage;

        private SliderBindingModel _coreFre = new SliderBindingModel();

        private SliderBindingModel _lockCoreFre = new SliderBindingModel();

        private SliderBindingModel _memFre = new SliderBindingModel();

        private SliderBindingModel _lockMemFre = new SliderBindingModel();

        private SliderBindingModel _vol = new SliderBindingModel();

        private SliderBindingModel _volPercentage = new SliderBindingModel();

        private SliderBindingModel _temp = new SliderBindingModel();

        private SliderBindingModel _power = new SliderBindingModel();

        private bool _isLockCoreFre;

        private bool _isLockMemFre;

        private bool _isAutoFan = true;

        private bool _showAutoFan;

        private bool _isConnectTempAndPower;

        private bool _showMutilFan;

        private bool _hardwareFanCurveSupported;

        private bool _existFan;

        /// <summary>
        /// Starts at 1 and is replaced by the card's fan count in LoadNVInfo. Loops that index Fans
        /// in ApplyFan also check the index against the length of Fans.
        /// </summary>
        private uint FanCount = 1u;

        private SliderBindingModel[] _fans = new SliderBindingModel[3]
        {
            new SliderBindingModel(),
            new SliderBindingModel(),
            new SliderBindingModel()
        };

        /// <summary>
        /// Three null slots until the constructor fills each one with a mode dictionary.
        /// </summary>
        private Dictionary<FanMode, CheckedBindingModel>[] _fansModes = new Dictionary<FanMode, CheckedBindingModel>[3];

        /// <summary>
        /// Three null slots until the constructor gives each one an empty collection.
        /// </summary>
        private BindableCollection<Point>[] _fansCurve = new BindableCollection<Point>[3];

        private bool _isConnectFan;

        private bool _isShowButtons;

        private bool _loading;

        private NvCard _nvCard;

        public OverclockingViewModel(IWindowManager windowManager, ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, NvCard nvCard)
        {
            this.windowManager = windowManager;
            logger = logFactory.Create(GetType());
            // Each slot starts with only DEFAULT checked, so FansMode reads DEFAULT for every fan
            // until the card or the saved config says otherwise.
            for (int i = 0; i < FansModes.Count(); i++)
            {
                FansModes[i] = new Dictionary<FanMode, CheckedBindingModel>
                {
                    {
                        FanMode.DEFAULT,
                        new CheckedBindingModel
                        {
                            IsChecked = true
                        }
                    },
                    {
                        FanMode.MANUAL,
                        new CheckedBindingModel
                        {
                            IsChecked = false
                        }
                    },
                    {
                        FanMode.CURVE,
                        new CheckedBindingModel
                        {
                            IsChecked = false
                        }
                    }
                };
            }

            for (int j = 0; j < FansCurve.Count(); j++)
            {
                FansCurve[j] = new BindableCollection<Point>();
            }

            configManager = configManagerFactory.CreateConfigManager<OCConfig>(SpecialPath.GetConfigPath<OCConfig>(nvCard.ID));

            NvCard = nvCard;

            // PageChangedTimerCallbackFan runs on a thread pool thread, not on the UI thread.
            FanTimer = new Timer(PageChangedTimerCallbackFan);

            // The pipe name is a fixed prefix plus the card ID, so each card talks to its own
            // service endpoint.
            ClientOCDevice = new EasyPipes.Client("torveNex.OCAPIService." + nvCard.ID);

            OCAPIService = ClientOCDevice.GetServiceProxy<IOCAPIService>();

            // LoadNVInfo must run first because InitConfig adds the saved offsets to the Default
            // values it reads. InitOldValue runs last so the snapshot includes the restored
            // config. Any exception is only logged, so a failure in LoadNVInfo skips the config
            // load and the snapshot.
            try
            {
                LoadNVInfo();
                InitConfig();
                InitOldValue();
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
        }


        /// <summary>
        /// Either this or Loaded flips IsInited once; later calls do nothing.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!IsInited)
            {
                IsInited = true;
            }
        }

        public void Loaded()
        {
            if (!IsInited)
            {
                IsInited = true;
            }
        }

        /// <summary>
        /// Reads the card's current clocks, limits, lock state, voltage, thermal, power and fan
        /// information into the slider models and fan flags. It changes nothing on the card.
        /// </summary>
        public void LoadNVInfo()
        {
            evreNia_GpuAndMemoryClock currentClock=new evreNia_GpuAndMemoryClock();

            evreNia_FanInfoEx1 currentFans = NvCard.FanInfoEx1;

            evreNia_ThermalLimitInfo currentTcc = NvCard.ThermalLimitInfo;

            evreNia_PowerInfo currentPowerLimit = NvCard.PowerInfo;

            evreNia_VolInfo currentVol = NvCard.VolInfo;

            // Fills currentClock with the current core and memory clocks, which become the CoreFre
            // and MemFre values.
            NvCard.GetNvClock(ref currentClock, false);

            evreNia_FrequenceLimit currentGpufreLimit;

            currentGpufreLimit = NvCard.GPUFrequencyLimit;

            evreNia_FrequencyLockInfo memoryFrequencyLockInfo;
            evreNia_FrequencyLockInfo gpuFrequencyLockInfo;

            evreNia_FrequenceLimit currentMemfreLimit;

            currentMemfreLimit = NvCard.MemoryFrequencyyLimit;

            gpuFrequencyLockInfo = new evreNia_FrequencyLockInfo();
            var gpuFrequencyLock = NvCard.GetGPUFrequencyLockInfo(ref gpuFrequencyLockInfo);

            memoryFrequencyLockInfo = new evreNia_FrequencyLockInfo();
            var memoryFrequencyLock = NvCard.GetMemFrequencyLockInfo(ref memoryFrequencyLockInfo);

            // Ranges are the default plus signed offsets. For example, a default of 1500 with a
            // min offset of -200 and a max offset of 300 gives Minimum 1300 and Maximum 1800.
            CoreFre.Maximum = currentGpufreLimit.defaultFreq + currentGpufreLimit.maxOverFreq;
            CoreFre.Default = currentGpufreLimit.defaultFreq;
            CoreFre.Minimum = currentGpufreLimit.defaultFreq + currentGpufreLimit.minOverFreq;
            CoreFre.IsSupported = currentGpufreLimit.isSupported;
            CoreFre.Value = currentClock.gpuClock;

            LockCoreFre.Maximum = currentGpufreLimit.defaultFreq + currentGpufreLimit.maxOverFreq;
            // Lock sliders use 0 as Default and Minimum, and Value starts at the card's current
            // upper lock frequency.
            LockCoreFre.Default = 0;
            LockCoreFre.Minimum =0;
            LockCoreFre.IsSupported = gpuFrequencyLock;
            LockCoreFre.Value = gpuFrequencyLockInfo.freqMHzMax;
            // The lock shows as on only when the query succeeded and both the upper and lower
            // limits are reported active. Otherwise IsLockCoreFre keeps its previous value.
            if (gpuFrequencyLock&& gpuFrequencyLockInfo.limitMax&& gpuFrequencyLockInfo.limitMin)
            {
                IsLockCoreFre = true;
            }

            MemFre.Maximum = currentMemfreLimit.defaultFreq + currentMemfreLimit.maxOverFreq;
            MemFre.Default = currentMemfreLimit.defaultFreq;
            MemFre.Minimum = currentMemfreLimit.defaultFreq + currentMemfreLimit.minOverFreq;
            MemFre.IsSupported = currentMemfreLimit.isSupported;
            MemFre.Value = currentClock.memoryClock;

            LockMemFre.Maximum = currentMemfreLimit.defaultFreq + currentMemfreLimit.maxOverFreq;
            LockMemFre.Default = 0;
            LockMemFre.Minimum = 0;
            LockMemFre.IsSupported = memoryFrequencyLock;
            LockMemFre.Value = memoryFrequencyLockInfo.freqMHzMax;
            if (memoryFrequencyLock && memoryFrequencyLockInfo.limitMax && memoryFrequencyLockInfo.limitMin)
            {
                IsLockMemFre = true;
            }

            VolPercentage.Maximum = 100;
            VolPercentage.Default = 0;
            VolPercentage.Minimum = 0;
            VolPercentage.IsSupported = true;
            VolPercentage.Value = NvCard.VolPercentageDelta;

            // Voltage and power figures are cast to int for the slider models.
            Vol.Maximum = (int)currentVol.maxVol;
            Vol.Default = (int)currentVol.defaultVol;
            Vol.Minimum = (int)currentVol.minVol;
            Vol.IsSupported = currentVol.isSupport;
            Vol.Value = (int)currentVol.targetVol;

            Temp.Maximum = currentTcc.thermalLimitMax;
            Temp.Default = currentTcc.thermalLimitDefault;
            Temp.Minimum = currentTcc.thermalLimitMin;
            Temp.IsSupported = currentTcc.isSupport;
            Temp.Value = currentTcc.thermalLimitCurrent;

            Power.Maximum = (int)currentPowerLimit.powerLimitMax;
            Power.Default = (int)currentPowerLimit.powerLimitDefault;
            Power.Minimum = (int)currentPowerLimit.powerLimitMin;
            Power.IsSupported = currentPowerLimit.isSupport;
            Power.Value = (int)currentPowerLimit.powerLimitCurrent;

            // The loop indexes Fans[l] and FansModes[l] directly, and both arrays have three
            // slots.
            FanCount = currentFans.count;
            for (int l = 0; l < FanCount; l++)
            {
                SliderBindingModel fanBindingModel = Fans[l];
                fanBindingModel.Maximum = (int)currentFans.fanInfo[l].DefaultMaxLevel;
                // Default is the card's minimum level, so DefaultFan puts each slider at the
                // bottom of its range.
                fanBindingModel.Default = (int)currentFans.fanInfo[l].DefaultminLevel;
                fanBindingModel.Minimum = (int)currentFans.fanInfo[l].DefaultminLevel;
                fanBindingModel.IsSupported = currentFans.fanInfo[l].isSupport;
                // A fanMode of 1 is treated as manual: the slider takes the card's target level
                // and MANUAL replaces DEFAULT as the checked box. Any other mode checks DEFAULT
                // and leaves Value as it was.
                if (currentFans.fanInfo[l].fanMode == 1)
                {
                    fanBindingModel.Value = (int)currentFans.fanInfo[l].targetLevel;
                    FansModes[l][FanMode.DEFAULT].IsChecked = false;
                    FansModes[l][FanMode.MANUAL].IsChecked = true;
                }
                else
                {
                    FansModes[l][FanMode.DEFAULT].IsChecked = true;
                }
            }
            ShowMutilFan = currentFans.count > 1u;
            ExistFan = currentFans.count != 0u;
            evreNia_FansCurveAdjInfo fansCurveAdjInfo = default(evreNia_FansCurveAdjInfo);
            // Only the first curve entry decides hardware curve support for every fan. If the
            // query fails or reports no entries, the flag stays false.
            if (NvCard.GetFanCurveAdjInfo(ref fansCurveAdjInfo) && fansCurveAdjInfo.count > 0)
            {
                HardwareFanCurveSupported = fansCurveAdjInfo.curveAdjInfos[0].fanCurveAdjSupported != 0;
            }
            Thread.Sleep(10);

            evreNia_FanArbitersInfo fanArbiterInfo=default(evreNia_FanArbitersInfo);
            // ShowAutoFan becomes true at the first arbiter with fan stop support. If arbiters are
            // supported but none has the feature, the method returns without touching ShowAutoFan.
            // Only a report of no support sets it false, and a failed query leaves it unchanged.
            if (NvCard.GetFanArbiterInfo(ref fanArbiterInfo))
            {
                if (fanArbiterInfo.supported)
                {
                    for (int k = 0; k < fanArbiterInfo.count; k++)
                    {
                        Thread.Sleep(10);
                        if (fanArbiterInfo.arbiterInfos[k].fanStopFeatureSupported)
                        {
                            ShowAutoFan = true;
                            return;
                        }
                    }
                    return;
                }
                ShowAutoFan = false;
            }
            
        }
        /// <summary>
        /// Copies the current non-fan values into _OldValue, making them the state Cancel returns
        /// to.
        /// </summary>
        private void InitOldValue()
        {
            _OldValue.CoreFre = CoreFre.Value;
            _OldValue.MemFre = MemFre.Value;
            _OldValue.Vol = Vol.Value;
            _OldValue.Temp = Temp.Value;
            _OldValue.Power =  Power.Value;
            _OldValue.LockCoreFre = LockCoreFre.Value;
            _OldValue.LockMemFre = LockMemFre.Value;
            _OldValue.IsLockCoreFre = IsLockCoreFre;
            _OldValue.IsLockMemFre = IsLockMemFre;
            _OldValue.VolPercentage = VolPercentage.Value;
        }

        /// <summary>
        /// For each arbiter reported by the card, writes the stop feature on or off if that arbiter
        /// supports it, and only logs when it does not. The arbiter index is used as the control
        /// index.
        /// </summary>
        public void SetAutoFan()
        {
            try
            {
                evreNia_FanArbitersInfo fanArbiterInfo=default(evreNia_FanArbitersInfo);
                NvCard.GetFanArbiterInfo(ref fanArbiterInfo);
                for (int i = 0; i < fanArbiterInfo.count; i++)
                {
                    Thread.Sleep(10);
                    if (fanArbiterInfo.arbiterInfos[i].fanStopFeatureSupported)
                    {
                        if (IsAutoFan)
                        {
                            logger.Info($"设置显卡风扇组 {i + 1} 停转功能：开启");
                            // The index is narrowed to 16 bits and then widened to uint; the
                            // second argument is 1 when IsAutoFan is set and 0 otherwise.
                            NvCard.SetFanArbiterControl((uint)(ushort)i, 1);
                        }
                        else
                        {
                            logger.Info($"设置显卡风扇组 {i + 1} 停转功能：关闭");
                            NvCard.SetFanArbiterControl((uint)(ushort)i, 0);
                        }
                    }
                    else
                    {
                        logger.Info($"此显卡风扇组 {i + 1} 不支持风扇停转功能");
                    }
                }
            }
            catch (Exception e)
            {
                logger.Info(e.ToString());
            }

            // The timer is rearmed even after an error, so ApplyFan and SaveConfig run 500 ms
            // later, which also persists IsAutoFan.
            FanTimer.Change(500, -1);
        }

        /// <summary>
        /// Sends each supported slider in the form its card call takes: core clock, memory clock
        /// and voltage as offsets from Default, and thermal and power caps as absolute values under
        /// the card's current policy ids. For example, CoreFre.Value 1650 with Default 1500 sends
        /// an offset of 150.
        /// </summary>
        public void Apply()
        {
            if (CoreFre.IsSupported)
            {
                NvCard.SetGpuOverClock(CoreFre.Value - (int)CoreFre.Default);
            }
            if (MemFre.IsSupported)
            {
                NvCard.SetMemOverClock(MemFre.Value - (int)MemFre.Default);
            }
            if (Temp.IsSupported)
            {
                NvCard.SetThermalCap(NvCard.ThermalLimitInfo.policy, Temp.Value, true);
            }
            if (Power.IsSupported)
            {
                NvCard.SetPowerCap(NvCard.PowerInfo.policyId, Power.Value);
            }
            if (Vol.IsSupported)
            {
                NvCard.SetVoltages(Vol.Value - Vol.Default);
            }
            if (VolPercentage.IsSupported)
            {
                NvCard.VolPercentageDelta = VolPercentage.Value;
            }
            
            // Lock frequencies are sent on every Apply, whatever the slider's IsSupported says,
            // and 0 is sent when the lock is off.
            if (IsLockCoreFre)
            {
                NvCard.LockGPUFrequency((uint)LockCoreFre.Value);
            }
            else
            {
                NvCard.LockGPUFrequency(0);
            }

            if (IsLockMemFre)
            {
                NvCard.LockMemFrequency((uint)LockMemFre.Value);
            }
            else
            {
                NvCard.LockMemFrequency(0);
            }

            // Saves before taking the snapshot, so the new _OldValue matches both the card and the
            // file, and Cancel now returns to these values.
            SaveConfig();
            InitOldValue();
            IsShowButtons = false;
        }

        /// <summary>
        /// Resets every non-fan slider and both lock flags, then runs Apply, which also writes them
        /// to the card, saves them, takes a new snapshot and hides the buttons.
        /// </summary>
        public void Default()
        {
            CoreFre.Value = CoreFre.Default;
            MemFre.Value = MemFre.Default;
            Vol.Value = Vol.Default;
            Temp.Value = Temp.Default;
            Power.Value = Power.Default;
            LockCoreFre.Value = LockCoreFre.Default;
            LockMemFre.Value = LockMemFre.Default;
            IsLockCoreFre = false;
            IsLockMemFre = false;
            VolPercentage.Value = VolPercentage.Default;
            Apply();
        }

        /// <summary>
        /// Calls nothing on the card, so it only undoes edits made since the last Apply or since
        /// construction.
        /// </summary>
        public void Cancel()
        {
            CoreFre.Value = _OldValue.CoreFre;
            MemFre.Value = _OldValue.MemFre;
            Vol.Value = _OldValue.Vol;
            Temp.Value = _OldValue.Temp;
            Power.Value = _OldValue.Power;
            LockCoreFre.Value = _OldValue.LockCoreFre;
            LockMemFre.Value = _OldValue.LockMemFre;
            IsLockCoreFre = _OldValue.IsLockCoreFre;
            IsLockMemFre = _OldValue.IsLockMemFre;
            IsShowButtons = false;
            VolPercentage.Value = _OldValue.VolPercentage;
        }

        /// <summary>
        /// Before the view has loaded, change events from bindings are ignored, so the initial fill
        /// does not show the Apply and Cancel buttons.
        /// </summary>
        public void PageChanged()
        {
            if (!IsInited)
            {
                return;
            }
            IsShowButtons = true;
        }

        /// <summary>
        /// Asks the card for the thermal limit linked to the new power value and writes it,
        /// truncated to int, into Temp. For example, an outTemp of 83.7 becomes 83. Nothing reaches
        /// the card until Apply.
        /// </summary>
        public void PowerChanged()
        {
            if (!IsConnectTempAndPower)
            {
                return;
            }
            evreNia_PowerInfo currentPowerLimit = NvCard.PowerInfo;

            evreNia_ThermalLimitInfo currentTcc = NvCard.ThermalLimitInfo;

            float outTemp = 0f;
            NvCard.CalcLinkedPowerCap(currentPowerLimit, currentTcc, Power.Value, ref outTemp);
            Temp.Value = (int)outTemp;
        }

        public void TempChanged()
        {

        }

        /// <summary>
        /// Resets all three fan slots to their Default level and DEFAULT mode, even when the card
        /// reports fewer fans.
        /// </summary>
        public void DefaultFan()
        {
            Fans[0].Value = Fans[0].Default;
            Fans[1].Value = Fans[1].Default;
            Fans[2].Value = Fans[2].Default;
            foreach (Dictionary<FanMode, CheckedBindingModel> mode in FansModes)
            {
                mode[FanMode.DEFAULT].IsChecked = true;
                mode[FanMode.MANUAL].IsChecked = false;
                mode[FanMode.CURVE].IsChecked = false;
            }

            // With hardware curves, the card's curve is restored and read back, so FansCurve shows
            // the card's own points. Entries beyond the three local slots are ignored.
            if (HardwareFanCurveSupported)
            {
                NvCard.RestoreFanCurve();
                evreNia_FansCurveAdjInfo fansCurveAdjInfo = default(evreNia_FansCurveAdjInfo);
                NvCard.GetFanCurveAdjInfo(ref fansCurveAdjInfo);
                for (int i = 0; i < fansCurveAdjInfo.count; i++)
                {
                    if (i < FansCurve.Count())
                    {
                        FansCurve[i].Clear();
                        foreach (evreNia_FanCurvePts pt in fansCurveAdjInfo.curveAdjInfos[i].fanCurvePts)
                        {
                            FansCurve[i].Add(new Point(pt.fanTj, pt.fanPwm));
                        }
                    }
                }
            }
            else
            {
                // Without hardware curves, FansCurve is replaced with three new empty collections,
                // which raises the property change so the view rebinds.
                BindableCollection<Point>[] points = new BindableCollection<Point>[3];
                for (int i = 0; i < FansCurve.Count(); i++)
                {
                    points[i] = new BindableCollection<Point>();
                }

                FansCurve = points;
            }

            // The service receives the curves and modes of the first two fans only. Failures are
            // logged, and the reset and save below still run.
            try
            {
                OCAPIService.SetFanCurve(FansCurve[0].Select(x => new Contracts.OC.Point(x.X, x.Y)).ToList(), FansCurve[1].Select(x => new Contracts.OC.Point(x.X, x.Y)).ToList());
                OCAPIService.SetFanMode(FansMode[0], FansMode[1]);
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
            NvCard.RestoreFan1();
            SaveConfig();
        }

        /// <summary>
        /// Runs when FanTimer fires; each error is logged, and Loading is cleared in every case.
        /// </summary>
        public void PageChangedTimerCallbackFan(object state)
        {
            try
            {
                Loading = true;
                ApplyFan();
                SaveConfig();
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
            finally
            {
                Loading = false;
            }

        }

        /// <summary>
        /// With hardware curves, every reported fan's curve is written to the card whatever mode is
        /// selected; otherwise the first two curves and modes go through the service. Fan 1, and
        /// fan 2 on multi-fan cards, then get their level with mode flag 0 for DEFAULT or 1 for
        /// MANUAL. CURVE sets no level here.
        /// </summary>
        private void ApplyFan()
        {
            if (HardwareFanCurveSupported)
            {
                for (int i = 0; i < FanCount; i++)
                {
                    if (i < Fans.Count())
                    {
                        evreNia_FanCurveAdjControl fanCurveAdjControl = default(evreNia_FanCurveAdjControl);
                        fanCurveAdjControl.policyIdx = (uint)i;
                        // Three points are always sent. A curve with fewer than three points
                        // breaks out at once and leaves all three at zero values, and a longer
                        // curve sends only its first three.
                        fanCurveAdjControl.fanCurvePts = new evreNia_FanCurvePts[3];
                        for (int j = 0; j < 3; j++)
                        {
                            if (FansCurve[i].Count < 3)
                                break;
                            Point pt = FansCurve[i][j];
                            fanCurveAdjControl.fanCurvePts[j].fanTj = (float)pt.X;
                            fanCurveAdjControl.fanCurvePts[j].fanPwm = (uint)pt.Y;
                            // fanRpm scales the card's max speed by Y as a percentage: a maxSpeed
                            // of 3000 and a Y of 40 give 1200.
                            fanCurveAdjControl.fanCurvePts[j].fanRpm = (uint)(NvCard.FanInfoEx1.fanInfo[i].maxSpeed * pt.Y / 100d);
                        }
                        NvCard.SetFanCurve(fanCurveAdjControl);
                        Thread.Sleep(100);
                    }
                }
            }
            else
            {
                ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                {
                    OCAPIService.SetFanCurve(FansCurve[0].Select(x => new Contracts.OC.Point(x.X, x.Y)).ToList(), FansCurve[1].Select(x => new Contracts.OC.Point(x.X, x.Y)).ToList());
                    OCAPIService.SetFanMode(FansMode[0], FansMode[1]);
                    Thread.Sleep(500);
                });
            }

            // Single-fan cards take the level through SetFanLevel with an int cast, and multi-fan
            // cards take it through SetFanLevel1 with cooler id 1.
            if (FansMode[0] == FanMode.DEFAULT)
            {
                if (NvCard.FanInfoEx1.fanType == evreNia_FanType.Single)
                {
                    NvCard.SetFanLevel((int)Fans[0].Value, 0);
                }
                else if (NvCard.FanInfoEx1.fanType == evreNia_FanType.Multi)
                {
                    NvCard.SetFanLevel1(Fans[0].Value, 0, NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID.NV_GPU_COOLER_ID_1);
                }
            }
            else if (FansMode[0] == FanMode.MANUAL)
            {
                if (NvCard.FanInfoEx1.fanType == evreNia_FanType.Single)
                {
                    NvCard.SetFanLevel((int)Fans[0].Value, 1);
                }
                else if (NvCard.FanInfoEx1.fanType == evreNia_FanType.Multi)
                {
                    NvCard.SetFanLevel1(Fans[0].Value, 1, NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID.NV_GPU_COOLER_ID_1);
                }
            }

            // The second cooler is driven only on Multi cards that report more than one fan.
            if (NvCard.FanInfoEx1.fanType == evreNia_FanType.Multi && ShowMutilFan)
            {
                if (FansMode[1] == FanMode.DEFAULT)
                {
                    NvCard.SetFanLevel1(Fans[1].Value, 0, NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID.NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID_2);
                }
                else if (FansMode[1] == FanMode.MANUAL)
                {
                    NvCard.SetFanLevel1(Fans[1].Value, 1, NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID.NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID_2);
                }
            }
        }

        private void ApplyFan1()
        {
            if (NvCard.FanInfoEx1.fanType == evreNia_FanType.Single)
            {
                ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                {
                    OCAPIService.SetFanCurve(FansCurve[0].Select(x => new Contracts.OC.Point(x.X, x.Y)).ToList(), FansCurve[1].Select(x => new Contracts.OC.Point(x.X, x.Y)).ToList());
                    OCAPIService.SetFanMode(FansMode[0], FansMode[1]);
                    Thread.Sleep(500);
                });
                if (FansMode[0] == FanMode.DEFAULT)
                {
                    NvCard.SetFanLevel((int)Fans[0].Value, 0);
                    return;
                }

                if (FansMode[0] == FanMode.MANUAL)
                {
                    NvCard.SetFanLevel((int)Fans[0].Value, 1);
                    return;
                }
            }
            
            if (NvCard.FanInfoEx1.fanType == evreNia_FanType.Multi)
            {
                for (int i = 0; i < FanCount; i++)
                {
                    if (i < Fans.Count())
                    {
                        NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID coolerid = (NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID)(i + 1);
                        if (FansMode[i] == FanMode.DEFAULT)
                        {
                            NvCard.SetFanLevel1(Fans[i].Value, 0, coolerid);
                            continue;
                        }

                        if (FansMode[i] == FanMode.MANUAL)
                        {
                            NvCard.SetFanLevel1(Fans[i].Value, 1, coolerid);
                            continue;
                        }

                        if (FansMode[i] == FanMode.CURVE)
                        {
                            evreNia_FanCurveAdjControl fanCurveAdjControl = default(evreNia_FanCurveAdjControl);
                            fanCurveAdjControl.policyIdx = (uint)i;
                            fanCurveAdjControl.fanCurvePts = new evreNia_FanCurvePts[3];
                            for (int j = 0; j < 3; j++)
                            {
                                if (FansCurve[i].Count < 3)
                                    break;
                                Point pt = FansCurve[i][j];
                                fanCurveAdjControl.fanCurvePts[j].fanTj = (float)pt.X;
                                fanCurveAdjControl.fanCurvePts[j].fanPwm = (uint)pt.Y;
                                fanCurveAdjControl.fanCurvePts[j].fanRpm = (uint)(NvCard.FanInfoEx1.fanInfo[i].maxSpeed * pt.Y / 100d);
                            }
                            NvCard.SetFanCurve(fanCurveAdjControl);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the fans are linked, fan 2 follows fan 1. This handler rearms the timer without
        /// checking IsInited, so each drag step pushes the apply another 500 ms out.
        /// </summary>
        public void Fan1DragDelta()
        {
            if (IsConnectFan)
            {
                Fans[1].Value = Fans[0].Value;
            }
            FanTimer.Change(500, -1);
        }

        /// <summary>
        /// Mirror of Fan1DragDelta: when the fans are linked, fan 1 follows fan 2.
        /// </summary>
        public void Fan2DragDelta()
        {
            if (IsConnectFan)
            {
                Fans[0].Value = Fans[1].Value;
            }
            FanTimer.Change(500, -1);
        }

        /// <summary>
        /// Routes through IsConnectFanChanged, so a linked fan 2 picks up fan 1's new mode before
        /// the timer fires.
        /// </summary>
        public void Fan1ModeChanged()
        {
            IsConnectFanChanged();
        }

        public void Fan2ModeChanged()
        {
            if (!IsInited)
            {
                return;
            }
            FanTimer.Change(500, -1);
        }

        /// <summary>
        /// When the fans are linked, copies fan 1's mode flags and curve points onto fan 2. Point
        /// is a struct, so fan 2 gets its own copies of the points. Unlinking leaves fan 2 as it
        /// is, and the timer is rearmed in both cases.
        /// </summary>
        public void IsConnectFanChanged()
        {
            if (!IsInited)
            {
                return;
            }
            if (IsConnectFan)
            {
                FansModes[1][FanMode.DEFAULT].IsChecked = FansModes[0][FanMode.DEFAULT].IsChecked;
                FansModes[1][FanMode.MANUAL].IsChecked = FansModes[0][FanMode.MANUAL].IsChecked;
                FansModes[1][FanMode.CURVE].IsChecked = FansModes[0][FanMode.CURVE].IsChecked;

                FansCurve[1].Clear();
                foreach (Point p in FansCurve[0])
                {
                    FansCurve[1].Add(p);
                }
            }
            FanTimer.Change(500, -1);
        }

        /// <summary>
        /// With hardware curves, any change to fan 1's curve schedules an apply. On the service
        /// path, an apply is scheduled only while fan 1 is in CURVE mode.
        /// </summary>
        public void FanCurve1Changed()
        {
            if (!IsInited)
            {
                return;
            }
            if (HardwareFanCurveSupported)
            {
                FanTimer.Change(500, -1);
            }
            else if (FansMode[0] == FanMode.CURVE)
            {
                FanTimer.Change(500, -1);
            }
        }

        /// <summary>
        /// Same rule as FanCurve1Changed, but for fan 2.
        /// </summary>
        public void FanCurve2Changed()
        {
            if (!IsInited)
            {
                return;
            }
            if (HardwareFanCurveSupported)
            {
                FanTimer.Change(500, -1);
            }
            else if (FansMode[1] == FanMode.CURVE)
            {
                FanTimer.Change(500, -1);
            }
        }

        /// <summary>
        /// Each section runs only when the file is not the default config. A saved mode missing
        /// from a slot's dictionary leaves that slot untouched; otherwise all its boxes are cleared
        /// and the saved mode checked.
        /// </summary>
        private void InitConfig()
        {
            try
            {

                if (!configManager.IsDefaultConfig)
                {
                    List<FanMode> fanMode = configManager.Config.FansMode;
                    if (fanMode != null)
                    {
                        for (int i = 0; i < fanMode.Count; i++)
                        {
                            if (i < FansModes.Count() && FansModes[i].ContainsKey(fanMode[i]))
                            {
                                foreach (KeyValuePair<FanMode, CheckedBindingModel> pair2 in FansModes[i])
                                {
                                    pair2.Value.IsChecked = false;
                                }

                                FansModes[i][fanMode[i]].IsChecked = true;
                            }
                        }
                    }
                }

                if (!configManager.IsDefaultConfig)
                {
                    List<List<Contracts.OC.Point>> fanCurve = configManager.Config.FansCurve;
                    if (fanCurve != null)
                    {
                        for (int i = 0; i < fanCurve.Count; i++)
                        {
                            if (i < FansCurve.Count())
                            {
                                // Loading stops at the first saved curve with more than three
                                // points, so that curve and every later one stay empty.
                                if (fanCurve[i].Count > 3)
                                    break;
                                FansCurve[i].Clear();
                                foreach (Contracts.OC.Point value in fanCurve[i])
                                {
                                    FansCurve[i].Add(new Point(value.X, value.Y));
                                }
                            }
                        }
                    }
                }

                if (!configManager.IsDefaultConfig)
                {
                    IsLockCoreFre = configManager.Config.IsLockGpuFre;
                    IsLockMemFre = configManager.Config.IsLockMemFre;
                    LockCoreFre.Value = configManager.Config.LockGpuFre;
                    LockMemFre.Value = configManager.Config.LockMemFre;
                    // Clock and voltage are stored as offsets and rebuilt on the defaults just
                    // read from the card. For example, a saved GpuClockOffset of 100 over a
                    // Default of 1500 gives 1600.
                    CoreFre.Value = configManager.Config.GpuClockOffset + CoreFre.Default;
                    MemFre.Value = configManager.Config.MemClockOffset + MemFre.Default;
                    Vol.Value = configManager.Config.VolOffset + Vol.Default;
                    Temp.Value = configManager.Config.Temp;
                    Power.Value = configManager.Config.Power;
                    VolPercentage.Value = configManager.Config.VolPercentage;
                    IsAutoFan = configManager.Config.IsAutoFan;
                    List<int> fanLevel = configManager.Config.FansLevel;
                    if (fanLevel != null)
                    {
                        for (int i = 0; i < fanLevel.Count; i++)
                        {
                            if (i < Fans.Count())
                            {
                                Fans[i].Value = fanLevel[i];
                            }
                        }
                    }
                    // Apply writes the restored values to the card, saves them and takes a
                    // snapshot. Fans are then applied on a pool thread after a 50 ms pause, so the
                    // constructor returns without waiting for them.
                    Apply();
                    Task.Run(() =>
                    {
                        Thread.Sleep(50);
                        ApplyFan();
                    });
                }
            }
            catch (System.Exception e)
            {
                logger.Error(e.ToString());
            }

        }

        /// <summary>
        /// Copies every setting into configManager.Config and writes it out. Clocks and voltage are
        /// stored relative to Default, while levels and curves are stored for all three slots. It
        /// is called both from the UI thread and from the timer thread. An exception before the
        /// final call leaves Config partly updated in memory without writing it.
        /// </summary>
        private void SaveConfig()
        {
            try
            {
                configManager.Config.FansMode = FansMode.ToList();
                List<List<Contracts.OC.Point>>  list = new List<List<Contracts.OC.Point>>();
                for (int i = 0; i < FansCurve.Count(); i++)
                {
                    list.Add(FansCurve[i].Select(x => new Contracts.OC.Point(x.X, x.Y)).ToList());
                }

                configManager.Config.FansCurve = list;
                configManager.Config.IsLockGpuFre = IsLockCoreFre;
                configManager.Config.IsLockMemFre = IsLockMemFre;
                configManager.Config.LockGpuFre = LockCoreFre.Value;
                configManager.Config.LockMemFre = LockMemFre.Value;
                configManager.Config.GpuClockOffset = CoreFre.Value - CoreFre.Default;
                configManager.Config.MemClockOffset = MemFre.Value - MemFre.Default;
                configManager.Config.VolOffset = Vol.Value - Vol.Default;
                configManager.Config.Temp = Temp.Value;
                configManager.Config.Power = Power.Value;
                configManager.Config.VolPercentage = VolPercentage.Value;
                List<int> list2 = new List<int>();
                for (int k = 0; k < Fans.Count(); k++)
                {
                    list2.Add(Fans[k].Value);
                }

                configManager.Config.FansLevel = list2;
                configManager.Config.IsAutoFan = IsAutoFan;
                configManager.SaveConfig();
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }
    }
}
