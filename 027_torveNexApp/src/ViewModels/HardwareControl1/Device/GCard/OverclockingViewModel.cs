/*
 * Backs the overclocking page for one graphics card. It reads the card's clock, voltage, thermal,
 * power and fan limits through NvCard into slider models, restores saved settings from a per-card
 * OCConfig, and writes user changes back to both the card and that config. Core clock, memory
 * clock and voltage are kept in the config as offsets from the card defaults, and Apply turns
 * slider values back into those offsets before calling NvCard. Fan changes are debounced through a
 * one-shot 500 ms timer that runs ApplyFan and SaveConfig, and they go either to the card's own
 * fan-curve interface or, when that is unsupported, to an OC service reached through an EasyPipes
 * client proxy. A safe-window timer and the config's OCState value mark settings as on trial until
 * they have lasted OCSafeSecond seconds, so a startup after an unfinished trial does not reapply
 * them.
 */
using EasyPipes;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.ViewModelInterface;
using torveNex.ConfigManager;
using Newtonsoft.Json;
using NLog;
using Panuon.UI.Silver.Core;
using evreNia.NVAPI.CSharp;
using Stylet;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using torveNex.App.ViewModels.HardwareControl1.Device.GCard;
using torveNex.Contracts.OC;
using Panuon.UI.Silver;
using System.Windows.Input;
using torveNex.App.ViewModels.HardwareControl1.Device;
using evreNia.UpdateDevice.CSharp;
using Newtonsoft.Json.Linq;
using torveNex.PresentMonInterface;
using static torveNex.Utils.ProcessHelper;
using torveNex.App;
using Timer = System.Timers.Timer;
using Point = System.Windows.Point;

namespace torveNex.App.ViewModels.HardwareControl1.Device.GCard
{
    public partial class OverclockingViewModel : Screen, IOverclockingViewModel, IHandle<ClientExitEventMessage>, IHandle<GPUOCEventMessage>
    {
        #region CoreClock
        /// <summary>
        /// Snapshot of the slider values and lock flags as last loaded or applied. InitOldValue
        /// fills it and Cancel reads it back. Fan levels and modes are not part of it.
        /// </summary>
        private OldValue _OldValue = new OldValue();
        /// <summary>
        /// 设备图片
        /// </summary>
        private string _DeviceImage;

        /// <summary>
        /// Uses an ordinal comparison, so a notification is raised only when the image string
        /// really changes.
        /// </summary>
        public string DeviceImage
        {
            get => _DeviceImage;
            set
            {
                if (!string.Equals(_DeviceImage, value, StringComparison.Ordinal))
                {
                    _DeviceImage = value;
                    this.OnPropertyChanged();
                }
            }
        }


        /// <summary>
        /// Holds the absolute core clock. LoadNVInfo sets Minimum and Maximum to the default clock
        /// plus the card's lowest and highest allowed offset, and Apply sends Value minus Default
        /// as the offset. For example, a default of 1500 with offsets of -200 and +300 gives a
        /// range of 1300 to 1800, and a value of 1650 is sent as +150.
        /// </summary>
        private SliderBindingModel _CoreFre = new SliderBindingModel();

        public SliderBindingModel CoreFre
        {
            get => _CoreFre;
            set
            {
                if (Equals(_CoreFre, value))
                {
                    return;
                }
                _CoreFre = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Target for the core clock lock, with Minimum and Default both 0. Apply passes Value to
        /// LockGPUFrequency only while IsLockCoreFre is set and passes 0 otherwise. Default() puts
        /// Value back to 0.
        /// </summary>
        private SliderBindingModel _LockCoreFre = new SliderBindingModel();

        public SliderBindingModel LockCoreFre
        {
            get => _LockCoreFre;
            set
            {
                if (Equals(_LockCoreFre, value))
                {
                    return;
                }
                _LockCoreFre = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Mem
        /// <summary>
        /// 显存频率（绝对值）
        /// </summary>
        private SliderBindingModel _MemFre = new SliderBindingModel();

        /// <summary>
        /// Works like CoreFre for memory: the range is the memory default plus its offset limits,
        /// and Apply and SaveConfig both use Value minus Default.
        /// </summary>
        public SliderBindingModel MemFre
        {
            get => _MemFre;
            set
            {
                if (Equals(_MemFre, value))
                {
                    return;
                }
                _MemFre = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// 锁定显存频率（绝对值）
        /// </summary>
        private SliderBindingModel _LockMemFre = new SliderBindingModel();

        /// <summary>
        /// Same scheme as LockCoreFre, but its value is passed to LockMemFrequency.
        /// </summary>
        public SliderBindingModel LockMemFre
        {
            get => _LockMemFre;
            set
            {
                if (Equals(_LockMemFre, value))
                {
                    return;
                }
                _LockMemFre = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Vol
        /// <summary>
        /// 电压偏移值
        /// </summary>
        private SliderBindingModel _Vol = new SliderBindingModel();

        /// <summary>
        /// Range and starting value come straight from the card's voltage info. Apply writes Value
        /// minus Default through SetVoltages, and only when VolPercentage is also supported.
        /// </summary>
        public SliderBindingModel Vol
        {
            get => _Vol;
            set
            {
                if (Equals(_Vol, value))
                {
                    return;
                }
                _Vol = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A 0 to 100 slider whose value Apply writes directly to NvCard.VolPercentageDelta.
        /// LoadNVInfo marks it unsupported for cards whose name contains the series string it
        /// checks.
        /// </summary>
        private SliderBindingModel _VolPercentage = new SliderBindingModel();

        public SliderBindingModel VolPercentage
        {
            get => _VolPercentage;
            set
            {
                if (Equals(_VolPercentage, value))
                {
                    return;
                }
                _VolPercentage = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// 锁定GPU频率
        /// </summary>
        private bool _IsLockCoreFre;

        /// <summary>
        /// LoadNVInfo sets this true only when the card reports a lock with both its upper and
        /// lower limit active. InitConfig may then overwrite it from the saved config.
        /// </summary>
        public bool IsLockCoreFre
        {
            get => _IsLockCoreFre;
            set
            {
                if (_IsLockCoreFre != value)
                {
                    _IsLockCoreFre = value;
                    OnPropertyChanged();
                }
            }

        }
        /// <summary>
        /// 锁定显存
        /// </summary>
        private bool _IsLockMemFre;

        public bool IsLockMemFre
        {
            get => _IsLockMemFre;
            set
            {
                if (_IsLockMemFre != value)
                {
                    _IsLockMemFre = value;
                    OnPropertyChanged();
                }
            }

        }
        #endregion

        #region Temp
        /// <summary>
        /// 温度墙
        /// </summary>
        private SliderBindingModel _Temp = new SliderBindingModel();

        /// <summary>
        /// Absolute thermal limit, which Apply sends together with the card's thermal policy.
        /// PowerChanged may recompute it while IsConnectTempAndPower is set.
        /// </summary>
        public SliderBindingModel Temp
        {
            get => _Temp;
            set
            {
                if (Equals(_Temp, value))
                {
                    return;
                }
                _Temp = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Power
        /// <summary>
        /// 功耗上限
        /// </summary>
        private SliderBindingModel _Power = new SliderBindingModel();

        /// <summary>
        /// Absolute power limit, which Apply sends with the card's power policy id and the config
        /// stores unchanged.
        /// </summary>
        public SliderBindingModel Power
        {
            get => _Power;
            set
            {
                if (Equals(_Power, value))
                {
                    return;
                }
                _Power = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Fan
        /// <summary>
        /// 是否自动调节风扇
        /// </summary>
        private bool _IsAutoFan = true;
        /// <summary>
        /// Decides whether SetAutoFan turns the card's fan-stop feature on (true) or off (false)
        /// for each fan group that supports it.
        /// </summary>
        public bool IsAutoFan
        {
            get => _IsAutoFan;
            set
            {
                if (_IsAutoFan != value)
                {
                    _IsAutoFan = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// 是否有自动调风扇转速功能
        /// </summary>
        private bool _ShowAutoFan;
        /// <summary>
        /// LoadNVInfo raises this when any fan arbiter reports fan-stop support. It keeps its
        /// current value when the arbiter query itself fails.
        /// </summary>
        public bool ShowAutoFan
        {
            get => _ShowAutoFan;
            private set
            {
                if (_ShowAutoFan != value)
                {
                    _ShowAutoFan = value;
                    OnPropertyChanged();
                }
            }

        }
        /// <summary>
        /// 是否连带温度与功耗上限
        /// </summary>
        private bool _IsConnectTempAndPower;

        /// <summary>
        /// While true, PowerChanged derives the thermal limit from the chosen power limit.
        /// </summary>
        public bool IsConnectTempAndPower
        {
            get => _IsConnectTempAndPower;
            set
            {
                if (_IsConnectTempAndPower != value)
                {
                    _IsConnectTempAndPower = value;
                    OnPropertyChanged();
                }
            }
        }

        private NvCard _NvCard;

        /// <summary>
        /// Driver wrapper for the card this page controls. The constructor assigns it before any
        /// hardware call.
        /// </summary>
        private NvCard NvCard
        {
            get => _NvCard;
            set
            {
                if (Equals(_NvCard, value))
                {
                    return;
                }
                _NvCard = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// 是否有多个风扇
        /// </summary>
        private bool _ShowMutilFan;

        /// <summary>
        /// True when the card reports more than one fan. SingleFanApply drives fans after the first
        /// only while this is set.
        /// </summary>
        public bool ShowMutilFan
        {
            get => _ShowMutilFan;
            private set
            {
                if (_ShowMutilFan != value)
                {
                    _ShowMutilFan = value;
                    OnPropertyChanged();
                }
            }

        }
        /// <summary>
        /// 硬件是否支持风扇曲线
        /// </summary>
        private bool _HardwareFanCurveSupported;

        /// <summary>
        /// Taken from the first fan-curve entry the card reports. It decides whether curves are
        /// written to the card directly or sent to the OC service.
        /// </summary>
        public bool HardwareFanCurveSupported
        {
            get => _HardwareFanCurveSupported;
            private set
            {
                if (_HardwareFanCurveSupported != value)
                {
                    _HardwareFanCurveSupported = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Number of fans the card reports, set in LoadNVInfo. Loops that drive fans stop at this
        /// count, and SingleFanApply also stays within the four-slot Fans array.
        /// </summary>
        private uint FanCount = 1;
        /// <summary>
        /// 是否存在风扇
        /// </summary>
        private bool _ExistFan;
        /// <summary>
        /// False when the card reports no fans.
        /// </summary>
        public bool ExistFan
        {
            get => _ExistFan;
            set
            {
                if (_ExistFan != value)
                {
                    _ExistFan = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// 风扇一风扇二转速
        /// </summary>
        /// 
        private SliderBindingModel[] _Fans = new SliderBindingModel[]
        {
            new SliderBindingModel(),
            new SliderBindingModel(),
            new SliderBindingModel(),
            new SliderBindingModel()
        };
        /// <summary>
        /// Four per-fan level sliders. LoadNVInfo fills only the first FanCount of them,
        /// GetFanTimer_Elapsed refreshes the level of fans left in Auto, and SaveConfig stores all
        /// four values.
        /// </summary>
        public SliderBindingModel[] Fans
        {
            get => _Fans;
            set
            {
                if (Equals(_Fans, value))
                {
                    return;
                }
                _Fans = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// 风扇转速（固定风扇模式，全部风扇）
        /// </summary>
        private SliderBindingModel _AllFans = new SliderBindingModel();
        /// <summary>
        /// Level used for every fan when the all-fans option is in Manual mode. ApplyFan copies its
        /// value into each entry of Fans.
        /// </summary>
        public SliderBindingModel AllFans
        {
            get => _AllFans;
            set
            {
                if (Equals(_AllFans, value))
                {
                    return;
                }
                _AllFans = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// 风扇曲线
        /// </summary>
        /// 
        private BindableCollection<Point>[] _FansCurve = new BindableCollection<Point>[] { new BindableCollection<Point>(), new BindableCollection<Point>(), new BindableCollection<Point>(), new BindableCollection<Point>() };

        /// <summary>
        /// Per-fan curves of (temperature, level) points, in four slots matching Fans. Only the
        /// first three points of a curve are sent to the card, and the service path receives only
        /// the first two curves.
        /// </summary>
        public BindableCollection<Point>[] FansCurve
        {
            get => _FansCurve;
            set
            {
                if (Equals(_FansCurve, value))
                {
                    return;
                }
                _FansCurve = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// 风扇曲线(全部风扇)
        /// </summary>
        private BindableCollection<Point> _AllFansCurve = new BindableCollection<Point>();
        /// <summary>
        /// Shared curve that ApplyFan copies point by point into each per-fan curve while the
        /// all-fans option is on and not in Manual mode.
        /// </summary>
        public BindableCollection<Point> AllFansCurve
        {
            get => _AllFansCurve;
            set
            {
                if (Equals(_AllFansCurve, value))
                {
                    return;
                }
                _AllFansCurve = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// 安全时间
        /// </summary>
        private int _OCSafeSecond;
        /// <summary>
        /// Editable length of the safe window. OCSafeTimer_Elapsed compares against the copy in the
        /// config, so a new value counts only after SaveSafeTime stores it.
        /// </summary>
        public int OCSafeSecond
        {
            get => _OCSafeSecond;
            set
            {
                if (_OCSafeSecond != value)
                {
                    _OCSafeSecond = value;
                    OnPropertyChanged();
                }

            }
        }
        /// <summary>
        /// 超频状态，false正常，true超频
        /// </summary>
        private bool _OCState;
        /// <summary>
        /// Apply sets this true, and InitConfig sets it false when the last trial did not finish.
        /// </summary>
        public bool OCState
        {
            get => _OCState;
            set
            {
                if (_OCState != value)
                {
                    _OCState = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// 正在超频的秒计数
        /// </summary>
        private int _OCSecondCount;
        /// <summary>
        /// Seconds since the last Apply. OCSafeTimer_Elapsed counts them, and each Apply resets the
        /// count to 0.
        /// </summary>
        public int OCSecondCount
        {
            get => _OCSecondCount;
            set
            {
                if (_OCSecondCount != value)
                {
                    _OCSecondCount = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// 是否显示正在超频的秒计数
        /// </summary>
        private bool _ShowOCSecond;
        public bool ShowOCSecond
        {
            get => _ShowOCSecond;
            set
            {
                if (_ShowOCSecond != value)
                {
                    _ShowOCSecond = value;
                    OnPropertyChanged();
                }

            }
        }
        /// <summary>
        /// 定时器，显示进度
        /// </summary>
        private Timer _OCSafeTimer;
        /// <summary>
        /// Created on the first Apply and reused afterwards. It ticks once a second until
        /// OCSecondCount reaches the saved safe time.
        /// </summary>
        public Timer OCSafeTimer
        {
            get => _OCSafeTimer;
            set
            {
                if (Equals(_OCSafeTimer, value))
                {
                    return;
                }
                _OCSafeTimer = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// 统一转速模式
        /// </summary>
        private Dictionary<FanMode, CheckedBindingModel>[] _FansModes = new Dictionary<FanMode, CheckedBindingModel>[]
        {
            new Dictionary<FanMode, CheckedBindingModel>
            {
               {FanMode.Auto,new CheckedBindingModel{ IsChecked = true} },
               {FanMode.Manual,new CheckedBindingModel{ IsChecked = false} },
               {FanMode.Custom,new CheckedBindingModel{ IsChecked = false} }
            },
            new Dictionary<FanMode, CheckedBindingModel>
            {
               {FanMode.Auto,new CheckedBindingModel{ IsChecked = true} },
               {FanMode.Manual,new CheckedBindingModel{ IsChecked = false} },
               {FanMode.Custom,new CheckedBindingModel{ IsChecked = false} }
            },
            new Dictionary<FanMode, CheckedBindingModel>
            {
               {FanMode.Auto,new CheckedBindingModel{ IsChecked = true} },
               {FanMode.Manual,new CheckedBindingModel{ IsChecked = false} },
               {FanMode.Custom,new CheckedBindingModel{ IsChecked = false} }
            },

            new Dictionary<FanMode, CheckedBindingModel>
            {
               {FanMode.Auto,new CheckedBindingModel{ IsChecked = true} },
               {FanMode.Manual,new CheckedBindingModel{ IsChecked = false} },
               {FanMode.Custom,new CheckedBindingModel{ IsChecked = false} }
            }
        };

        /// <summary>
        /// One radio group per fan, with Auto, Manual and Custom entries. The setter also notifies
        /// FansMode, because that list is computed from these flags on every read.
        /// </summary>
        public Dictionary<FanMode, CheckedBindingModel>[] FansModes
        {
            get => _FansModes;
            set
            {
                if (Equals(_FansModes, value))
                {
                    return;
                }
                _FansModes = value;
                OnPropertyChanged(nameof(FansMode));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// 统一风扇模式(全部风扇)
        /// </summary>
        private Dictionary<FanMode, CheckedBindingModel> _AllFansModes = new Dictionary<FanMode, CheckedBindingModel>()
        {
            {FanMode.Auto,new CheckedBindingModel{ IsChecked = true} },
            {FanMode.Manual,new CheckedBindingModel{ IsChecked = false} },
            {FanMode.Custom,new CheckedBindingModel{ IsChecked = false} }
        };

        /// <summary>
        /// Mode group for the all-fans option. InitConfig rebuilds it from the saved AllFansMode,
        /// and SaveConfig writes back the first checked entry.
        /// </summary>
        public Dictionary<FanMode, CheckedBindingModel> AllFansModes
        {
            get => _AllFansModes;
            set
            {
                if (Equals(_AllFansModes, value))
                {
                    return;
                }
                _AllFansModes = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// 风扇模式
        /// </summary>
        public List<FanMode> FansMode
        {
            // Builds a new list on every read, with one mode per fan. Each fan takes the first
            // checked entry in its dictionary's enumeration, or Auto when none is checked. So a
            // fan with Manual checked and the rest cleared reads Manual, and a fan with nothing
            // checked reads Auto.
            get
            {
                List<FanMode> fanMode = new List<FanMode>();
                for (int i = 0; i < FansModes.Count(); i++)
                {
                    var modes = FansModes[i];
                    FanMode fan = FanMode.Auto;
                    foreach (var kv in FansModes[i])
                    {
                        if (kv.Value.IsChecked)
                        {
                            fan = kv.Key;
                            break;
                        }
                    }
                    fanMode.Add(fan);
                }
                return fanMode;
            }
        }
        /// <summary>
        /// 组合风扇停转
        /// </summary>
        private bool _IsConnectFan = false;
        /// <summary>
        /// Links fans one and two. The drag handlers copy one fan's level onto the other, and
        /// IsConnectFanChanged copies fan one's mode and curve to fan two.
        /// </summary>
        public bool IsConnectFan
        {
            get => _IsConnectFan;
            set
            {
                if (_IsConnectFan != value)
                {
                    _IsConnectFan = value;
                    OnPropertyChanged();
                }
            }
        }


        /// <summary>
        /// 每个风扇设置的复选框状态[0左 1右]
        /// </summary>
        private ObservableCollection<int> _FanStateList = new ObservableCollection<int> { 0, 0, 0, 0 }; public ObservableCollection<int> FanStateList
        {
            get => _FanStateList;
            set
            {
                if (Equals(_FanStateList, value))
                {
                    return;
                }
                _FanStateList = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// 每个风扇设置的显示控制
        /// </summary>
        private ObservableCollection<bool> _ShowFanControlList = new ObservableCollection<bool> { false, false, false, false };
        /// <summary>
        /// One visibility flag per fan slot. LoadNVInfo sets the first FanCount of them to true.
        /// </summary>
        public ObservableCollection<bool> ShowFanControlList
        {
            get => _ShowFanControlList;
            set
            {
                if (Equals(_ShowFanControlList, value))
                {
                    return;
                }
                _ShowFanControlList = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// 每个风扇设置的复选框状态
        /// </summary>
        private ObservableCollection<bool> _CheckFanSingleList = new ObservableCollection<bool> { false, false, false, false };
        /// <summary>
        /// Per-fan tick boxes for the single-fan option. CheckFanAll clears them, and
        /// CheckFanSingleGroup ticks the first one when none is ticked.
        /// </summary>
        public ObservableCollection<bool> CheckFanSingleList
        {
            get => _CheckFanSingleList;
            set
            {
                if (Equals(_CheckFanSingleList, value))
                {
                    return;
                }
                _CheckFanSingleList = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// 使用统一风扇设置复选框状态
        /// </summary>
        private bool _IsCheckFanAll;
        /// <summary>
        /// Chooses the all-fans path in ApplyFan and is stored in the config as IsCheckAllFans.
        /// </summary>
        public bool IsCheckFanAll
        {
            get => _IsCheckFanAll;
            set
            {
                if (_IsCheckFanAll != value)
                {
                    _IsCheckFanAll = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// 单独风扇设置的复选框状态
        /// </summary>
        private bool _IsCheckFanSingleGroup;
        public bool IsCheckFanSingleGroup
        {
            get => _IsCheckFanSingleGroup;
            set
            {
                if (_IsCheckFanSingleGroup != value)
                {
                    _IsCheckFanSingleGroup = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion

        private bool _Loading;

        /// <summary>
        /// True while the debounced fan callback runs ApplyFan and SaveConfig. A finally block
        /// resets it even when they throw.
        /// </summary>
        public bool Loading
        {
            get => _Loading;
            set
            {
                if (_Loading != value)
                {
                    _Loading = value;
                    OnPropertyChanged();
                }
            }

        }

        /// <summary>
        /// 是否显示底部按钮
        /// </summary>
        private bool _IsShowButtons;

        /// <summary>
        /// PageChanged shows the buttons once the page has loaded, and Apply and Cancel hide them
        /// again.
        /// </summary>
        public bool IsShowButtons
        {
            get => _IsShowButtons;
            set
            {
                if (_IsShowButtons != value)
                {
                    _IsShowButtons = value;
                    OnPropertyChanged();
                }
            }
        }        
        /// <summary>
        /// Pipe client for this card's OC service, named with the card ID. The field is static, and
        /// each constructor assigns a new client to it.
        /// </summary>
        private static Client ClientOCDevice;
        private IOCAPIService OCAPIService;
        /// <summary>
        /// One-shot debounce timer. Each Change(500, -1) call restarts a single 500 ms wait with no
        /// repeat, so a burst of slider or mode changes ends in one PageChangedTimerCallbackFan run
        /// on a thread-pool thread.
        /// </summary>
        private System.Threading.Timer FanTimer;
        /// <summary>
        /// Polls fan levels once a second; the constructor starts it.
        /// </summary>
        private Timer GetFanTimer;
        private IConfigManager<OCConfig> configManager;
        private IWindowManager windowManager;
        private Castle.Core.Logging.ILogger logger;
        /// <summary>
        /// Stays false through construction and becomes true when the view loads. Handlers check
        /// it, so property changes made while loading neither show the buttons nor schedule fan
        /// writes.
        /// </summary>
        private bool IsInited = false;

        /// <summary>
        /// The order of steps matters here. The config manager, card, timers and service proxy must
        /// all exist before LoadNVInfo, InitConfig and InitOldValue run, because InitConfig may
        /// call Apply, DefaultFan or ApplyFan, which use every one of them. A failure in those
        /// three steps is logged and leaves whatever values were already set.
        /// </summary>
        public OverclockingViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, Castle.Core.Logging.ILoggerFactory logFactory, IConfigManagerFactory configManagerFactory, NvCard nvCard)
        {
            eventAggregator.Subscribe(this);
            this.windowManager = windowManager;
            logger = logFactory.Create(GetType());
            // Gives every fan a fresh mode group with Auto checked, so each fan starts in Auto
            // until LoadNVInfo or the config says otherwise.
            for (int i = 0; i < FansModes.Count(); i++)
            {
                FansModes[i] = new Dictionary<FanMode, CheckedBindingModel>
                {
                    {FanMode.Auto,new CheckedBindingModel{ IsChecked = true} },
                    {FanMode.Manual,new CheckedBindingModel{ IsChecked = false} },
                    {FanMode.Custom,new CheckedBindingModel{ IsChecked = false} }
                };
            }
            AllFansModes = new Dictionary<FanMode, CheckedBindingModel>()
            {
                {FanMode.Auto,new CheckedBindingModel{ IsChecked = true} },
                {FanMode.Manual,new CheckedBindingModel{ IsChecked = false} },
                {FanMode.Custom,new CheckedBindingModel{ IsChecked = false} }
            };
            for (int i = 0; i < FansCurve.Count(); i++)
            {
                FansCurve[i] = new BindableCollection<Point>();
            }
            // The config path is derived from the card ID, so each card keeps its own settings.
            configManager = configManagerFactory.CreateConfigManager<OCConfig>(SpecialPath.GetConfigPath<OCConfig>(nvCard.ID));
            NvCard = nvCard;
            FanTimer = new System.Threading.Timer(PageChangedTimerCallbackFan);
            GetFanTimer = new Timer();
            GetFanTimer.Interval = 1000;
            GetFanTimer.Elapsed += GetFanTimer_Elapsed;
            GetFanTimer.Start();
            // The service name carries the card ID, so the proxy talks to the OC service for this
            // card.
            ClientOCDevice = new Client("torveNex.OCAPIService." + nvCard.ID);
            OCAPIService = ClientOCDevice.GetServiceProxy<IOCAPIService>();
            try
            {
                LoadNVInfo();
                InitConfig();
                // Runs after InitConfig, so the snapshot for Cancel holds the loaded and applied
                // values rather than the raw hardware ones.
                InitOldValue();
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 页面加载完成
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // Marks the page as initialised the first time the view loads. Loaded does the same
            // for callers that use it instead.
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
        /// 加载显卡的基本信息
        /// </summary>
        public void LoadNVInfo()
        {
            //频率
            evreNia_GpuAndMemoryClock clocks = new evreNia_GpuAndMemoryClock();
            // Reads the current clocks by reference into the struct; they become the starting
            // slider values.
            NvCard.GetNvClock(ref clocks);
            var gpuFrequencyLimit = NvCard.GPUFrequencyLimit;
            var memoryFrequencyyLimit = NvCard.MemoryFrequencyyLimit;
            evreNia_FrequencyLockInfo gpuFrequencyLockInfo = new evreNia_FrequencyLockInfo();
            var gpuFrequencyLock = NvCard.GetGPUFrequencyLockInfo(ref gpuFrequencyLockInfo);
            evreNia_FrequencyLockInfo memoryFrequencyLockInfo = new evreNia_FrequencyLockInfo();
            var memoryFrequencyLock = NvCard.GetMemFrequencyLockInfo(ref memoryFrequencyLockInfo);
            CoreFre.Maximum = gpuFrequencyLimit.defaultFreq + gpuFrequencyLimit.maxOverFreq;
            CoreFre.Default = gpuFrequencyLimit.defaultFreq;
            CoreFre.Minimum = gpuFrequencyLimit.defaultFreq + gpuFrequencyLimit.minOverFreq;
            CoreFre.IsSupported = gpuFrequencyLimit.isSupported;
            CoreFre.Value = clocks.gpuClock;
            LockCoreFre.Maximum = gpuFrequencyLimit.defaultFreq + gpuFrequencyLimit.maxOverFreq;
            LockCoreFre.Default = 0;
            LockCoreFre.Minimum = 0;
            LockCoreFre.IsSupported = gpuFrequencyLock;
            // The lock slider starts at the upper bound of the current lock, whether or not a lock
            // is active.
            LockCoreFre.Value = gpuFrequencyLockInfo.freqMHzMax;
            if (gpuFrequencyLock && gpuFrequencyLockInfo.limitMax && gpuFrequencyLockInfo.limitMin)
            {
                IsLockCoreFre = true;
            }
            MemFre.Maximum = memoryFrequencyyLimit.defaultFreq + memoryFrequencyyLimit.maxOverFreq;
            MemFre.Default = memoryFrequencyyLimit.defaultFreq;
            MemFre.Minimum = memoryFrequencyyLimit.defaultFreq + memoryFrequencyyLimit.minOverFreq;
            MemFre.IsSupported = memoryFrequencyyLimit.isSupported;
            MemFre.Value = clocks.memoryClock;
            LockMemFre.Maximum = memoryFrequencyyLimit.defaultFreq + memoryFrequencyyLimit.maxOverFreq;
            LockMemFre.Default = 0;
            LockMemFre.Minimum = 0;
            LockMemFre.IsSupported = memoryFrequencyLock;
            LockMemFre.Value = memoryFrequencyLockInfo.freqMHzMax;
            if (memoryFrequencyLock && memoryFrequencyLockInfo.limitMax && memoryFrequencyLockInfo.limitMin)
            {
                IsLockMemFre = true;
            }
            var VolPercentageDelta = NvCard.VolPercentageDelta;
            VolPercentage.Maximum = 100;
            VolPercentage.Default = 0;
            VolPercentage.Minimum = 0;
            // Cards whose name contains this string get VolPercentage disabled. Apply then skips
            // both the percentage and the voltage offset, since SetVoltages also needs
            // VolPercentage support.
            if (NvCard.Name.Contains("RTX 50"))
            {
                VolPercentage.IsSupported = false;
            }
            else
            {
                VolPercentage.IsSupported = true;
            }
            VolPercentage.Value = (int)VolPercentageDelta;
            //电压
            var volInfo = NvCard.VolInfo;
            Vol.Maximum = (int)volInfo.maxVol;
            Vol.Default = (int)volInfo.defaultVol;
            Vol.Minimum = (int)volInfo.minVol;
            Vol.IsSupported = volInfo.isSupport;
            Vol.Value = (int)volInfo.targetVol;
            //温度
            var thermalLimitInfo = NvCard.ThermalLimitInfo;
            Temp.Maximum = thermalLimitInfo.thermalLimitMax;
            Temp.Default = thermalLimitInfo.thermalLimitDefault;
            Temp.Minimum = thermalLimitInfo.thermalLimitMin;
            Temp.IsSupported = thermalLimitInfo.isSupport;
            Temp.Value = thermalLimitInfo.thermalLimitCurrent;
            //功耗
            var powerInfo = NvCard.PowerInfo;
            Power.Maximum = (int)powerInfo.powerLimitMax;
            Power.Default = (int)powerInfo.powerLimitDefault;
            Power.Minimum = (int)powerInfo.powerLimitMin;
            Power.IsSupported = powerInfo.isSupport;
            Power.Value = (int)powerInfo.powerLimitCurrent;
            //风扇
            var FanInfo = NvCard.FanInfoEx1;
            // Only the first FanInfo.count slots of Fans are filled; the other slots keep their
            // default model values.
            FanCount = FanInfo.count;
            for (int i = 0; i < FanInfo.count; i++)
            {
                var Fanui = Fans[i];
                Fanui.Maximum = (int)FanInfo.fanInfo[i].DefaultMaxLevel;
                Fanui.Default = (int)FanInfo.fanInfo[i].DefaultminLevel;
                Fanui.Minimum = (int)FanInfo.fanInfo[i].DefaultminLevel;
                Fanui.IsSupported = FanInfo.fanInfo[i].isSupport;
                // A driver fan mode of 1 is shown as Manual with the fan's target level. Any other
                // value leaves Auto checked, and GetFanTimer_Elapsed fills in the level later.
                if (FanInfo.fanInfo[i].fanMode == 1)
                {
                    Fanui.Value = (int)FanInfo.fanInfo[i].targetLevel;

                    FansModes[i][FanMode.Auto].IsChecked = false;
                    FansModes[i][FanMode.Manual].IsChecked = true;
                }
                else
                {
                    FansModes[i][FanMode.Auto].IsChecked = true;
                }
            }
            ShowMutilFan = FanInfo.count > 1;
            ExistFan = FanInfo.count != 0;
            //硬件风扇曲线
            var curveInfo = new evreNia_FansCurveAdjInfo();
            if (NvCard.GetFanCurveAdjInfo(ref curveInfo))
            {
                if (curveInfo.count > 0)
                {
                    // Support is decided from the first curve entry only.
                    HardwareFanCurveSupported = curveInfo.curveAdjInfos[0].fanCurveAdjSupported != 0;
                }
            }
            // Short pauses separate consecutive driver queries here and in the arbiter loop below.
            Thread.Sleep(10);
            //风扇停转功能
            var fanArbitersInfo = new evreNia_FanArbitersInfo();
            // If the arbiter query itself fails, ShowAutoFan keeps its current value.
            if (NvCard.GetFanArbiterInfo(ref fanArbitersInfo))
            {
                if (fanArbitersInfo.supported)
                {
                    for (uint i = 0; i < fanArbitersInfo.count; i++)
                    {
                        Thread.Sleep(10);
                        if (fanArbitersInfo.arbiterInfos[i].fanStopFeatureSupported)
                        {
                            ShowAutoFan = true;
                            break;
                        }
                    }
                }
                else
                {
                    ShowAutoFan = false;
                }
            }
            // Shows a control for each fan the card reports, reading the count again from
            // FanInfoEx1.
            for (int i = 0; i < NvCard.FanInfoEx1.count; i++)
            {
                ShowFanControlList[i] = true;
            }
        }
        /// <summary>
        /// 初始化原始值
        /// </summary>
        private void InitOldValue()
        {
            // Fan levels and modes are not captured, so Cancel leaves fan settings as they are.
            _OldValue.CoreFre = CoreFre.Value;
            _OldValue.MemFre = MemFre.Value;
            _OldValue.Vol = Vol.Value;
            _OldValue.Temp = Temp.Value;
            _OldValue.Power = Power.Value;
            _OldValue.LockCoreFre = LockCoreFre.Value;
            _OldValue.LockMemFre = LockMemFre.Value;
            _OldValue.IsLockCoreFre = IsLockCoreFre;
            _OldValue.IsLockMemFre = IsLockMemFre;
            _OldValue.VolPercentage = VolPercentage.Value;
        }

        public void SetAutoFan()
        {
            try
            {
                // When the card reports an arbiter count of 0, no arbiter is touched.
                var fanArbitersInfo = new evreNia_FanArbitersInfo();
                NvCard.GetFanArbiterInfo(ref fanArbitersInfo);
                for (ushort i = 0; i < fanArbitersInfo.count; ++i)
                {
                    Thread.Sleep(10);
                    if (fanArbitersInfo.arbiterInfos[i].fanStopFeatureSupported)
                    {
                        if (IsAutoFan)
                        {
                            logger.Info(string.Format("设置显卡风扇组 {0} 停转功能：开启", i + 1));
                            // A value of 1 enables fan stop for this arbiter, and 0 disables it.
                            NvCard.SetFanArbiterControl((uint)(ushort)i, 1);
                        }
                        else
                        {
                            logger.Info(string.Format("设置显卡风扇组 {0} 停转功能：关闭", i + 1));
                            NvCard.SetFanArbiterControl((uint)(ushort)i, 0);
                        }
                    }
                    else
                    {
                        logger.Info(string.Format("此显卡风扇组 {0} 不支持风扇停转功能", i + 1));
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Info(ex.ToString());
            }

            // Schedules a debounced fan apply 500 ms later; this sits after the catch, so it runs
            // even when the loop above threw.
            FanTimer.Change(500, -1);
        }

        /// <summary>
        /// 应用
        /// </summary>
        public void Apply()
        {
            //写入超频状态
            configManager.Config.OCState = 2;
            // State 2 with the tip flag cleared is saved before any hardware write. If the program
            // stops before the safe window ends, the next InitConfig finds state 2, skips
            // reapplying these settings and shows its warning once.
            configManager.Config.OCFieldTipFlag = false;
            configManager.SaveConfig();
            //正在超频
            OCState = true;
            ShowOCSecond = true;
            OCSecondCount = 0;
            // The timer is built only once. Removing the handler before adding it keeps exactly
            // one subscription.
            if (OCSafeTimer == null)
            {
                OCSafeTimer = new Timer();
                OCSafeTimer.Interval = 1000;
                OCSafeTimer.Elapsed -= OCSafeTimer_Elapsed;
                OCSafeTimer.Elapsed += OCSafeTimer_Elapsed;
            }
            // Starting the timer begins counting from the OCSecondCount of 0 set above.
            // OCSafeTimer_Elapsed ends the trial after the saved number of seconds.
            OCSafeTimer.Start();
            if (CoreFre.IsSupported)
            {
                // Offsets, not absolute clocks, go to the card: a Value of 1650 with a Default of
                // 1500 sends +150.
                NvCard.SetGpuOverClock(CoreFre.Value - CoreFre.Default);
            }
            if (MemFre.IsSupported)
            {
                NvCard.SetMemOverClock(MemFre.Value - MemFre.Default);
            }

            if (Temp.IsSupported)
            {
                // Temperature and power limits are sent as absolute values, together with the
                // policy the card reported.
                NvCard.SetThermalCap(NvCard.ThermalLimitInfo.policy, Temp.Value);
            }
            if (Power.IsSupported)
            {
                NvCard.SetPowerCap(NvCard.PowerInfo.policyId, Power.Value);
            }
            // The voltage offset is written only when both voltage and VolPercentage are
            // supported.
            if (Vol.IsSupported && VolPercentage.IsSupported)
            {
                NvCard.SetVoltages(Vol.Value - Vol.Default);
            }
            if (VolPercentage.IsSupported)
            {
                NvCard.VolPercentageDelta = VolPercentage.Value;
            }
            // A lock value of 0 is sent when locking is off; this is the same value Default() puts
            // in the lock sliders.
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
            // After the hardware writes, the settings are saved, the Cancel snapshot is updated
            // and the buttons are hidden, so a later Cancel returns to these applied values.
            SaveConfig();
            InitOldValue();
            IsShowButtons = false;
        }
        /// <summary>
        /// Once a second, a fan left to the card (automatic mode) shows the level the card runs
        /// it at.
        /// </summary>
        private void GetFanTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Reads fan info on the timer's thread-pool thread and updates the sliders only on
                // the UI thread.
                var fanInfo = NvCard.FanInfoEx1;
                Execute.OnUIThread(() =>
                {
                    // The loop is bounded by the reported count and by both arrays, so a card
                    // reporting more than four fans updates only the first four.
                    for (int i = 0; i < fanInfo.count && i < Fans.Count() && i < FansModes.Length; i++)
                    {
                        if (FansModes[i][FanMode.Auto].IsChecked)
                        {
                            Fans[i].Value = (int)fanInfo.fanInfo[i].currentLevel;
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }

        private void OCSafeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread once a second. The limit is read from the saved config,
            // so an unsaved OCSafeSecond edit does not change it.
            OCSecondCount++;
            // When the limit is reached, the trial ends: for example, after 10 ticks with a saved
            // value of 10. A saved value of 0 or less ends it on the first tick. The counter is
            // then hidden, the timer stops, and state 1 with the tip flag set is saved, so the
            // next start reapplies these settings.
            if (OCSecondCount >= configManager.Config.OCSafeSecond)
            {
                //显示界面超频完成
                ShowOCSecond = false;
                OCSafeTimer.Stop();
                //写入超频状态
                configManager.Config.OCState = 1;
                configManager.Config.OCFieldTipFlag = true;
                configManager.SaveConfig();
            }
        }

        /// <summary>
        /// 还原所有值
        /// </summary>
        public void Default()
        {
            // Resets every slider and lock to its Default, which is 0 for the lock sliders. It
            // then applies at once, so this writes the stock values to the card and starts a new
            // safe window.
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
        /// 取消所有值
        /// </summary>
        public void Cancel()
        {
            // Only the view model is rolled back to the snapshot; nothing is sent to the card
            // here.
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

        public void PageChanged()
        {
            // Ignored until the view has loaded, so values set during construction do not show the
            // Apply and Cancel buttons.
            if (IsInited)
            {
                IsShowButtons = true;
            }
        }

        public void PowerChanged()
        {
            // With linking on, the card wrapper computes a thermal limit for the chosen power
            // value into temp, which is truncated to int: for example, 83.7 becomes 83. Only the
            // view model changes; the new limit reaches the card on the next Apply.
            if (IsConnectTempAndPower)
            {
                var powerInfo = NvCard.PowerInfo;
                //联动
                var thermalLimitInfo = NvCard.ThermalLimitInfo;
                float temp = 0f;
                NvCard.CalcLinkedPowerCap(powerInfo, thermalLimitInfo, Power.Value, ref temp);
                Temp.Value = (int)temp;
            }
        }

        public void TempChanged()
        {

        }

        /// <summary>
        /// Returns fan settings to stock. The levels of the first three fans go to their defaults,
        /// every fan is set to Auto, and curves are restored from the card or emptied. The service
        /// and the card's fan state are then reset, and the result is saved.
        /// </summary>
        public void DefaultFan()
        {
            Fans[0].Value = Fans[0].Default;
            Fans[1].Value = Fans[1].Default;
            Fans[2].Value = Fans[2].Default;
            // AllFans takes the first fan's default level.
            if (AllFans != null)
            {
                AllFans.Value = Fans[0].Default;
            }
            foreach (var item in FansModes)
            {
                item[FanMode.Auto].IsChecked = true;
                item[FanMode.Manual].IsChecked = false;
                item[FanMode.Custom].IsChecked = false;
            }
            // With hardware curves, the card's own curve is restored first and then read back, so
            // FansCurve shows the card's stock points. AllFansCurve copies the first fan's curve.
            if (HardwareFanCurveSupported)
            {
                NvCard.RestoreFanCurve();
                var curveInfo = new evreNia_FansCurveAdjInfo();
                NvCard.GetFanCurveAdjInfo(ref curveInfo);
                for (int i = 0; i < curveInfo.count; i++)
                {
                    // Curve entries beyond the four slots are ignored.
                    if (i < FansCurve.Count())
                    {
                        FansCurve[i].Clear();
                        foreach (var item in curveInfo.curveAdjInfos[i].fanCurvePts)
                        {
                            FansCurve[i].Add(new Point { X = item.fanTj, Y = item.fanPwm });
                        }
                    }
                }
                if (curveInfo.curveAdjInfos.Count() > 0)
                {
                    AllFansCurve.Clear();
                    foreach (var item in curveInfo.curveAdjInfos[0].fanCurvePts)
                    {
                        AllFansCurve.Add(new Point { X = item.fanTj, Y = item.fanPwm });
                    }
                }
            }
            else
            {
                // Without hardware curves, all four curves are replaced by empty ones through the
                // setter, which notifies the view of the new array.
                var newFanCurv = new BindableCollection<Point>[] { new BindableCollection<Point>(), new BindableCollection<Point>(), new BindableCollection<Point>(), new BindableCollection<Point>() };
                FansCurve = newFanCurv;
            }

            try
            {
                // Only the first two fans' curves and modes are sent to the service. Errors are
                // logged, so the card reset and the save below still run.
                OCAPIService.SetFanCurve(FansCurve[0].Select(x => new Contracts.OC.Point(x.X, x.Y)).ToList(), FansCurve[1].Select(x => new Contracts.OC.Point(x.X, x.Y)).ToList());
                OCAPIService.SetFanMode(FansMode[0], FansMode[1]);
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }

            NvCard.RestoreFan1();
            SaveConfig();

        }

        /// <summary>
        /// Debounced fan callback that FanTimer fires on a thread-pool thread. It applies the fan
        /// settings and saves the whole config, logging any error.
        /// </summary>
        public void PageChangedTimerCallbackFan(object state)
        {
            try
            {
                Loading = true;
                ApplyFan();
                SaveConfig();
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
            finally
            {
                Loading = false;
            }
        }
        /// <summary>
        /// With the all-fans option on, the shared settings are first pushed into the per-fan
        /// models. Manual copies the AllFans level and the Manual mode to every fan, while any
        /// other all-fans mode copies the shared curve and checks Auto. SingleFanApply then sends
        /// the per-fan state in both cases.
        /// </summary>
        private void ApplyFan()
        {
            if (IsCheckFanAll)
            {
                if (AllFansModes[FanMode.Manual].IsChecked)
                {
                    foreach (var Fan in Fans)
                    {
                        Fan.Value = AllFans.Value;

                    }
                    foreach (var item in FansModes)
                    {
                        // Manual is checked and the other entries are cleared, so FansMode
                        // reads Manual for every fan.
                        item[FanMode.Auto].IsChecked = false;
                        item[FanMode.Custom].IsChecked = false;
                        item[FanMode.Manual].IsChecked = true;
                    }
                }
                else
                {
                    foreach (var item in FansCurve)
                    {
                        // Every curve, including an empty or shorter one, receives the shared
                        // curve's points.
                        if (AllFansCurve.Count != 0)
                        {
                            for (int i = 0; i < AllFansCurve.Count; i++)
                            {
                                // Existing points are replaced in place by index, and missing
                                // points are appended.
                                if (i < item.Count)
                                {
                                    item[i] = AllFansCurve[i];
                                }
                                else
                                {
                                    item.Add(AllFansCurve[i]);
                                }
                            }
                        }
                    }
                    // Auto is checked without clearing Manual or Custom; FansMode reports the
                    // first checked entry it enumerates.
                    foreach (var item in FansModes)
                    {
                        item[FanMode.Auto].IsChecked = true;
                    }
                }
            }
            SingleFanApply();
        }
        /// <summary>
        /// Sends curves first, then levels and modes. When the card supports hardware curves,
        /// curves go to the card per fan; otherwise they go to the OC service for fans one and two.
        /// Fans in Custom mode get no SetFanLevel call.
        /// </summary>
        private void SingleFanApply()
        {
            if (HardwareFanCurveSupported)
            {
                // Each fan up to FanCount and within the four slots gets its own curve control,
                // indexed by fan.
                for (int i = 0; i < (int)FanCount; i++)
                {
                    if (i < Fans.Count())
                    {
                        var curveControl = new evreNia_FanCurveAdjControl();
                        curveControl.policyIdx = (uint)i;
                        // Exactly three points are sent. A curve with fewer than three points
                        // copies none of them, and SetFanCurve is still called.
                        curveControl.fanCurvePts = new evreNia_FanCurvePts[3];
                        for (int j = 0; j < 3; j++)
                        {
                            if (FansCurve[i].Count < 3)
                            {
                                break;
                            }
                            var point = FansCurve[i][j];
                            curveControl.fanCurvePts[j].fanTj = (float)point.X;
                            curveControl.fanCurvePts[j].fanPwm = (uint)point.Y;

                            // The speed is the fan's maxSpeed scaled by the level percentage: for
                            // example, 3000 at a level of 60 gives 1800.
                            curveControl.fanCurvePts[j].fanRpm = (uint)(NvCard.FanInfoEx1.fanInfo[i].maxSpeed * point.Y / 100);

                        }
                        NvCard.SetFanCurve(curveControl);
                        // Waits 100 ms after each fan's curve write.
                        Thread.Sleep(100);
                    }
                }
            }
            else
            {
                // ServiceFuncExcute runs the service calls and receives the window manager and
                // logger.
                ExceptionTool.ServiceFuncExcute(windowManager, logger, () =>
                {
                    OCAPIService.SetFanCurve(FansCurve[0].Select(x => new Contracts.OC.Point(x.X, x.Y)).ToList(), FansCurve[1].Select(x => new Contracts.OC.Point(x.X, x.Y)).ToList());
                    OCAPIService.SetFanMode(FansMode[0], FansMode[1]);
                    Thread.Sleep(500);
                });

            }

            // The second argument is 0 for Auto and 1 for Manual. Single-fan cards use
            // SetFanLevel, and multi-fan cards address the first fan with cooler ID 1.
            if (FansMode[0] == FanMode.Auto)
            {
                if (NvCard.FanInfoEx1.fanType == evreNia_FanType.Single)
                {
                    NvCard.SetFanLevel(Fans[0].Value, 0);
                }
                else if (NvCard.FanInfoEx1.fanType == evreNia_FanType.Multi)
                {
                    NvCard.SetFanLevel1(Fans[0].Value, 0, NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID.NV_GPU_COOLER_ID_1);
                }
            }
            else if (FansMode[0] == FanMode.Manual)
            {
                if (NvCard.FanInfoEx1.fanType == evreNia_FanType.Single)
                {
                    NvCard.SetFanLevel(Fans[0].Value, 1);
                }
                else if (NvCard.FanInfoEx1.fanType == evreNia_FanType.Multi)
                {
                    NvCard.SetFanLevel1(Fans[0].Value, 1, NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID.NV_GPU_COOLER_ID_1);
                }
            }
            // Fans after the first are driven only on multi-fan cards. Fan index i is addressed as
            // cooler enum value i + 1, so the second fan (i = 1) uses value 2.
            if (ShowMutilFan)
            {
                if (NvCard.FanInfoEx1.fanType == evreNia_FanType.Multi)
                {
                    //根据不同风扇的设置情况分别处理
                    for (int i = 1; i < FanCount; i++)
                    {
                        //判断当前风扇是手动模式还是自动模式
                        if (FansMode[i] == FanMode.Auto)
                        {
                            NvCard.SetFanLevel1(Fans[i].Value, 0, (NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID)i + 1);
                        }
                        else if (FansMode[i] == FanMode.Manual)
                        {
                            NvCard.SetFanLevel1(Fans[i].Value, 1, (NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID)i + 1);
                        }

                    }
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
                if (FansMode[0] == FanMode.Auto)
                {
                    NvCard.SetFanLevel(Fans[0].Value, 0);
                }
                else if (FansMode[0] == FanMode.Manual)
                {
                    NvCard.SetFanLevel(Fans[0].Value, 1);
                }
            }
            else if (NvCard.FanInfoEx1.fanType == evreNia_FanType.Multi)
            {
                //根据不同风扇的设置情况分别处理
                for (int i = 0; i < FanCount; i++)
                {
                    if (i < Fans.Count())
                    {
                        var fanID = (NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID)(i + 1);
                        if (FansMode[i] == FanMode.Auto)
                        {
                            NvCard.SetFanLevel1(Fans[i].Value, 0, fanID);
                        }
                        else if (FansMode[i] == FanMode.Manual)
                        {
                            NvCard.SetFanLevel1(Fans[i].Value, 1, fanID);
                        }
                        else if (FansMode[i] == FanMode.Custom)
                        {
                            var curveControl = new evreNia_FanCurveAdjControl();
                            curveControl.policyIdx = (uint)i;
                            curveControl.fanCurvePts = new evreNia_FanCurvePts[3];
                            for (int j = 0; j < 3; j++)
                            {
                                if (FansCurve[i].Count < 3)
                                {
                                    break;
                                }
                                var point = FansCurve[i][j];
                                curveControl.fanCurvePts[j].fanTj = (float)point.X;
                                curveControl.fanCurvePts[j].fanPwm = (uint)point.Y;

                                curveControl.fanCurvePts[j].fanRpm = (uint)(NvCard.FanInfoEx1.fanInfo[i].maxSpeed * point.Y / 100);

                            }
                            NvCard.SetFanCurve(curveControl);

                        }
                    }

                }
            }

        }
        /// <summary>
        /// When the fans are linked, dragging fan one's slider copies its level to fan two; it then
        /// restarts the 500 ms debounce. Unlike the mode handlers, it does not check IsInited.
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
        /// Mirror of Fan1DragDelta: it copies fan two's level to fan one.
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
        /// Routes through IsConnectFanChanged, so a linked fan two follows fan one's new mode.
        /// </summary>
        public void Fan1ModeChanged()
        {
            IsConnectFanChanged();
        }
        /// <summary>
        /// A mode change on fan two only schedules an apply; nothing is copied back to fan one.
        /// </summary>
        public void Fan2ModeChanged()
        {
            if (IsInited)
            {
                FanTimer.Change(500, -1);
            }
        }

        /// <summary>
        /// When the fans are linked, fan two's three mode flags and its curve points are replaced
        /// by fan one's, and then an apply is scheduled. When they are not linked, only the apply
        /// is scheduled.
        /// </summary>
        public void IsConnectFanChanged()
        {
            if (IsInited)
            {
                if (IsConnectFan)
                {
                    FansModes[1][FanMode.Auto].IsChecked = FansModes[0][FanMode.Auto].IsChecked;
                    FansModes[1][FanMode.Manual].IsChecked = FansModes[0][FanMode.Manual].IsChecked;
                    FansModes[1][FanMode.Custom].IsChecked = FansModes[0][FanMode.Custom].IsChecked;
                    FansCurve[1].Clear();
                    foreach (var item in FansCurve[0])
                    {
                        FansCurve[1].Add(item);
                    }
                }

                FanTimer.Change(500, -1);
            }

        }

        /// <summary>
        /// A curve edit always triggers an apply when the card takes hardware curves. On the
        /// service path it triggers one only while fan one is in Custom mode.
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
            else
            {
                if (FansMode[0] == FanMode.Custom)
                {
                    FanTimer.Change(500, -1);
                }
            }
        }

        /// <summary>
        /// Same rule as FanCurve1Changed, checked against fan two's mode.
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
            else
            {
                if (FansMode[1] == FanMode.Custom)
                {
                    FanTimer.Change(500, -1);
                }
            }
        }
        /// <summary>
        /// 选择了单独风扇
        /// </summary>
        public void CheckFanSingleGroup()
        {
            // Both branches set IsCheckFanSingleGroup, so it always ends true. When no fan box was
            // ticked, the first one is ticked, so at least one fan stays selected.
            int count = CheckFanSingleList.Where(p => p).Count();
            if (count == 0)
            {
                if (CheckFanSingleList.Count > 0)
                {
                    CheckFanSingleList[0] = true;
                }
                IsCheckFanSingleGroup = true;
            }
            if (count > 0)
            {
                IsCheckFanSingleGroup = true;
            }
        }
        /// <summary>
        /// 选择了单独风扇
        /// </summary>
        public void CheckFanSingle()
        {
            // Ticking any single fan box turns the single-fan group on.
            IsCheckFanSingleGroup = true;
        }
        /// <summary>
        /// 选择了全部风扇
        /// </summary>
        public void CheckFanAll()
        {
            // Clears the single-fan group and all per-fan boxes; IsCheckFanAll is not changed
            // here.
            IsCheckFanSingleGroup = false;
            for (int i = 0; i < CheckFanSingleList.Count; i++)
            {
                CheckFanSingleList[i] = false;
            }
        }

        /// <summary>
        /// Loads saved settings in a fixed order: fan modes and the all-fans state, then curves,
        /// then clocks, limits and fan levels. Last, it either applies them or, for a default
        /// config, resets the fans. The whole sequence sits in one try, so a failure is logged and
        /// the remaining steps are skipped.
        /// </summary>
        private void InitConfig()
        {
            try
            {
                OCSafeSecond = configManager.Config.OCSafeSecond;
                // These two values are read before the IsDefaultConfig checks, so they come from
                // the config even when it is the default one.
                IsCheckFanAll = configManager.Config.IsCheckAllFans;

                //加载风扇模式
                if (!configManager.IsDefaultConfig)
                {
                    var fansMode = configManager.Config.FansMode;
                    if (fansMode != null)
                    {
                        for (int i = 0; i < fansMode.Count; i++)
                        {
                            if (i < FansModes.Count())
                            {
                                // A saved mode is used only if the fan's group has that key; it
                                // then becomes the only checked entry.
                                if (FansModes[i].ContainsKey(fansMode[i]))
                                {
                                    foreach (var item in FansModes[i])
                                    {
                                        item.Value.IsChecked = false;
                                    }
                                    FansModes[i][fansMode[i]].IsChecked = true;
                                }
                            }
                        }
                    }
                    //加载统一风扇模式
                    if (configManager.Config.IsCheckAllFans)
                    {
                        IsCheckFanAll = true;
                        // In Auto or Custom all-fans mode, every per-fan curve is rebuilt from the
                        // saved shared curve. Saved per-fan curves read further down replace them
                        // again.
                        if (configManager.Config.AllFansMode == FanMode.Auto || configManager.Config.AllFansMode == FanMode.Custom)
                        {
                            //加载统一风扇曲线
                            for (int i = 0; i < FansCurve.Count(); i++)
                            {
                                var points = configManager.Config.AllFansCurve;
                                FansCurve[i] = new BindableCollection<Point>();
                                for (int j = 0; j < points.Count(); j++)
                                {
                                    FansCurve[i].Add(new Point { X = points[j].X, Y = points[j].Y });
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without the all-fans option, the single-fan group is chosen with the
                        // first fan ticked.
                        IsCheckFanAll = false;
                        IsCheckFanSingleGroup = true;
                        if (CheckFanSingleList.Count > 0)
                        {
                            CheckFanSingleList[0] = true;
                        }
                    }
                    AllFans.Value = configManager.Config.AllFanPWM;
                    // Assigning a new dictionary goes through the setter, which notifies the view;
                    // exactly the saved AllFansMode is checked.
                    AllFansModes = new Dictionary<FanMode, CheckedBindingModel>();
                    AllFansModes.Add(FanMode.Auto, new CheckedBindingModel() { IsChecked = configManager.Config.AllFansMode == FanMode.Auto });
                    AllFansModes.Add(FanMode.Manual, new CheckedBindingModel() { IsChecked = configManager.Config.AllFansMode == FanMode.Manual });
                    AllFansModes.Add(FanMode.Custom, new CheckedBindingModel() { IsChecked = configManager.Config.AllFansMode == FanMode.Custom });
                }

                //加载风扇曲线
                if (!configManager.IsDefaultConfig)
                {
                    var fansCurve = configManager.Config.FansCurve;
                    if (fansCurve != null)
                    {
                        for (int i = 0; i < fansCurve.Count; i++)
                        {
                            if (i < FansCurve.Count())
                            {
                                // The loop stops at the first saved curve with more than three
                                // points, so that curve and any after it keep their current
                                // points.
                                if (fansCurve[i].Count > 3)
                                {
                                    break;
                                }
                                FansCurve[i].Clear();
                                foreach (var point in fansCurve[i])
                                {
                                    FansCurve[i].Add(new Point { X = point.X, Y = point.Y });
                                }
                            }
                        }
                    }
                    //加载统一风扇曲线
                    var allFansCurve = configManager.Config.AllFansCurve;
                    // Saved shared points are appended to AllFansCurve without clearing it first.
                    foreach (var point in allFansCurve)
                    {
                        AllFansCurve.Add(new Point { X = point.X, Y = point.Y });
                    }
                }
                if (!configManager.IsDefaultConfig)
                {
                    //频率
                    IsLockCoreFre = configManager.Config.IsLockGpuFre;
                    IsLockMemFre = configManager.Config.IsLockMemFre;
                    LockCoreFre.Value = configManager.Config.LockGpuFre;
                    LockMemFre.Value = configManager.Config.LockMemFre;
                    // Clocks and voltage are saved as offsets and rebuilt on the current defaults:
                    // a saved GpuClockOffset of 150 with a Default of 1500 gives 1650.
                    CoreFre.Value = configManager.Config.GpuClockOffset + CoreFre.Default;
                    MemFre.Value = configManager.Config.MemClockOffset + MemFre.Default;
                    //电压
                    Vol.Value = configManager.Config.VolOffset + Vol.Default;
                    //温度
                    Temp.Value = configManager.Config.Temp;
                    //功耗
                    Power.Value = configManager.Config.Power;
                    VolPercentage.Value = configManager.Config.VolPercentage;
                    //风扇
                    IsAutoFan = configManager.Config.IsAutoFan;
                    //加载风扇手动转速
                    var fansLevel = configManager.Config.FansLevel;
                    if (fansLevel != null)
                    {
                        for (int i = 0; i < fansLevel.Count; i++)
                        {
                            if (i < Fans.Count())
                            {
                                Fans[i].Value = fansLevel[i];
                            }
                        }
                    }
                    // State 2 means the last Apply never finished its safe window, or the client
                    // exited during it, so the saved settings are not sent to the card. The
                    // warning appears only while the tip flag is false, and setting the flag first
                    // keeps later starts from showing it again.
                    if (configManager.Config.OCState == 2)
                    {
                        //上次正在超频，则不应用
                        OCState = false;
                        if (!configManager.Config.OCFieldTipFlag)
                        {
                            configManager.Config.OCFieldTipFlag = true;
                            configManager.SaveConfig();
                            // The message box is shown synchronously on the UI thread, so loading
                            // waits until it is closed.
                            Execute.OnUIThreadSync(() =>
                            {
                                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Overclocking_BS0026, "");
                            });
                        }
                    }
                    else
                    {
                        // Any other state reapplies the saved settings, which also starts a new
                        // safe window.
                        Apply();
                    }
                    // In both OCState cases, fan settings are applied on a background task after a
                    // 50 ms delay.
                    Task.Run(() =>
                    {
                        Thread.Sleep(50);
                        ApplyFan();
                    });
                }
                else
                {
                    // A default config gets stock fan settings, and DefaultFan saves them as well.
                    DefaultFan();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }

        }

        /// <summary>
        /// Copies the whole page state into the config and saves it. Clocks and voltage go in as
        /// offsets from their defaults, while temperature, power and lock values go in as
        /// absolutes. Errors are logged instead of thrown.
        /// </summary>
        private void SaveConfig()
        {
            //保存配置
            try
            {
                configManager.Config.FansMode = FansMode.ToList();
                List<List<Contracts.OC.Point>> curve = new List<List<Contracts.OC.Point>>();
                for (int i = 0; i < FansCurve.Count(); i++)
                {
                    curve.Add(FansCurve[i].Select(x => new Contracts.OC.Point { X = x.X, Y = x.Y }).ToList());
                }
                configManager.Config.FansCurve = curve;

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
                configManager.Config.IsCheckAllFans = IsCheckFanAll;
                List<Contracts.OC.Point> allFansCurve = new List<Contracts.OC.Point>();
                for (int i = 0; i < AllFansCurve.Count; i++)
                {
                    allFansCurve.Add(new Contracts.OC.Point { X = AllFansCurve[i].X, Y = AllFansCurve[i].Y });
                }
                configManager.Config.AllFansCurve = allFansCurve;
                configManager.Config.AllFanPWM = AllFans.Value;
                // AllFansMode takes the first checked entry; if none is checked, the previously
                // saved mode is kept.
                if (AllFansModes != null)
                {
                    foreach (var item in AllFansModes)
                    {
                        if (item.Value.IsChecked)
                        {
                            configManager.Config.AllFansMode = item.Key;
                            break;
                        }
                    }
                }
                // All four fan levels are saved, including slots beyond FanCount.
                List<int> fanLevels = new List<int>();
                for (int i = 0; i < Fans.Count(); i++)
                {
                    fanLevels.Add(Fans[i].Value);
                }
                configManager.Config.FansLevel = fanLevels;
                configManager.Config.IsAutoFan = IsAutoFan;
                configManager.SaveConfig();
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 保存安全时间
        /// </summary>
        public void SaveSafeTime()
        {
            // Only the safe time is written, and it is the value OCSafeTimer_Elapsed compares
            // against.
            configManager.Config.OCSafeSecond = OCSafeSecond;
            configManager.SaveConfig();
        }

        /// <summary>
        /// Plain holder for the values Cancel restores; its fields match the slider and lock
        /// properties one to one.
        /// </summary>
        public class OldValue
        {
            public int CoreFre;
            public int MemFre;
            public int Vol;
            public int Temp;
            public int Power;
            public int LockCoreFre;
            public int LockMemFre;
            public bool IsLockCoreFre;
            public bool IsLockMemFre;
            public int VolPercentage;
        }

        /// <summary>
        /// If the safe-window timer is still running when the client exits, state 2 is saved with
        /// the tip flag already set. The next start then skips reapplying these settings without
        /// showing the warning.
        /// </summary>
        public void Handle(ClientExitEventMessage message)
        {
            if (OCSafeTimer != null)
            {
                if (OCSafeTimer.Enabled)
                {
                    configManager.Config.OCState = 2;
                    configManager.Config.OCFieldTipFlag = true;
                    configManager.SaveConfig();
                }
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread and handles three preset modes; any other mode value
        /// does nothing. Modes 1 and 3 rewrite only curve points that already exist, up to three
        /// per curve, and then apply. Mode 2 restores stock fans.
        /// </summary>
        public void Handle(GPUOCEventMessage message)
        {
            Execute.OnUIThreadSync(() =>
            {
                // Mode 1 enables fan stop and sets the points to (30, 30), (65, 30) and (80, 80).
                if (message.Mode == 1)
                {
                    IsAutoFan = true;
                    // SetAutoFan also schedules a debounced apply, so fan settings are applied by
                    // ApplyFan below and again about 500 ms later.
                    SetAutoFan();
                    for (int i = 0; i < FansCurve.Count(); i++)
                    {
                        if (FansCurve[i].Count > 0)
                        {
                            FansCurve[i][0] = new Point { X = 30, Y = 30 };
                        }
                        if (FansCurve[i].Count > 1)
                        {
                            FansCurve[i][1] = new Point { X = 65, Y = 30 };
                        }
                        if (FansCurve[i].Count > 2)
                        {
                            FansCurve[i][2] = new Point { X = 80, Y = 80 };
                        }
                    }
                    ApplyFan();
                }
                else if (message.Mode == 2)
                {
                    // Mode 2 enables fan stop and leaves the rest to DefaultFan, which also saves.
                    IsAutoFan = true;
                    SetAutoFan();
                    DefaultFan();
                }
                else if (message.Mode == 3)
                {
                    // Mode 3 disables fan stop and sets every existing point to level 100, at
                    // temperatures of 30, 65 and 80.
                    IsAutoFan = false;
                    SetAutoFan();
                    for (int i = 0; i < FansCurve.Count(); i++)
                    {
                        if (FansCurve[i].Count > 0)
                        {
                            FansCurve[i][0] = new Point { X = 30, Y = 100 };
                        }
                        if (FansCurve[i].Count > 1)
                        {
                            FansCurve[i][1] = new Point { X = 65, Y = 100 };
                        }
                        if (FansCurve[i].Count > 2)
                        {
                            FansCurve[i][2] = new Point { X = 80, Y = 100 };
                        }
                    }
                    ApplyFan();
                }
            });
        }
    }
}
