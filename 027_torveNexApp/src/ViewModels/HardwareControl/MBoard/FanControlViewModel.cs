/*
 * Drives a motherboard fan control screen. It discovers the board's fans through IMBFanAPIService,
 * groups them by whether the upper-cased FanSilkName contains AIO, CPU/CHA or VR, and applies one
 * of four modes (0 Mute, 1 General, 2 FullLoad, 3 Custom) by sending preset curves, user curves or
 * fixed speeds to the service. OnViewLoaded must run first: it loads the fans on a worker thread,
 * migrates the stored MBFanConfing, applies the saved mode and starts a 2-second timer that
 * refreshes the selected fan's live point and every fan's RPM. FanInfos holds the applied state of
 * each fan, while TempFanData is an edit buffer for the selected fan that only SaveSMART or
 * SaveFixed copy back into FanInfos and the config. Hardware writes happen only while
 * UseAppSetting is on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Castle.Core.Logging;
using EasyPipes;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.ConfigManager;
using torveNex.Contracts.MBFan;
using MBFanMode = evreNia.Contracts.MBFan.MBFanMode;
using torveNex.Hardware.ComputerInfo;
using Microsoft.Win32;
using Stylet;
using WindowState = System.Windows.WindowState;
using System.Timers;
using Timer = System.Timers.Timer;

namespace torveNex.App.ViewModels.HardwareControl.MBoard
{
    /// <summary>
    /// A Stylet Screen whose lifecycle events drive the polling: loading the view initializes once,
    /// and activation and deactivation start and stop the refresh timer.
    /// </summary>
    public class FanControlViewModel : Screen
    {
        /// <summary>
        /// 点击返回主菜单
        /// </summary>
        public Action GetBack;

        //初始化是否完成

        private bool Init;


        #region 界面绑定属性

        #region listbox list
        /// <summary>
        /// Fans shown in the list, one per hardware fan name. LoadFanInfo fills it on the UI thread
        /// and never adds a second entry with a FanName that is already listed.
        /// </summary>
        private ObservableCollection<FanInfo> _fanInfos = new ObservableCollection<FanInfo>();

        public ObservableCollection<FanInfo> FanInfos
        {
            get => _fanInfos;
            set
            {
                if (Equals(_fanInfos, value)) return;
                _fanInfos = value;
                OnPropertyChanged(nameof(FanInfos));
            }
        }
        #endregion

        #region 选中风扇
        private int _selectedFanIndex;

        public int SelectedFanIndex
        {
            get => _selectedFanIndex;
            set
            {
                if (_selectedFanIndex == value) return;
                _selectedFanIndex = value;
                OnPropertyChanged(nameof(SelectedFanIndex));
            }
        }

        /// <summary>
        /// Most actions read FanName and FanSilkName from this. FanChange, SetCustomData, the save
        /// methods and the cancel methods return early or do nothing while it is null.
        /// </summary>
        private FanInfo _selectFanInfo;
        /// <summary>
        /// 选中的风扇
        /// </summary>
        public FanInfo SelectFanInfo
        {
            get => _selectFanInfo;
            set
            {
                if (Equals(_selectFanInfo, value)) return;
                _selectFanInfo = value;
                OnPropertyChanged(nameof(SelectFanInfo));
            }
        }

        /// <summary>
        /// Edit buffer for the selected fan. The view edits it, and only SaveSMART or SaveFixed
        /// copy it back into the matching FanInfos entry. CancelSMART and CancelFixed restore it
        /// from SelectFanInfo.
        /// </summary>
        private FanData _tempFanData = new FanData();


        /// <summary>
        /// 选中风扇的临时数据
        /// </summary>
        public FanData TempFanData
        {
            get => _tempFanData;
            set
            {
                if (Equals(_tempFanData, value)) return;
                _tempFanData = value;
                OnPropertyChanged(nameof(TempFanData));
            }
        }

        /// <summary>
        /// Only GetFanCurrentPoint sets this. It keeps its last value whenever the service returns
        /// a point with both coordinates at or below zero.
        /// </summary>
        private Point _currentPoint;
        /// <summary>
        /// 当前点位
        /// </summary>
        public Point CurrentPoint
        {
            get => _currentPoint;
            private set
            {
                if (Point.Equals(_currentPoint, value)) return;
                _currentPoint = value;
                OnPropertyChanged(nameof(CurrentPoint));
            }
        }

        /// <summary>
        /// Global mode index: 0 Mute, 1 General, 2 FullLoad, 3 Custom, as dispatched by
        /// PowerChanged and FirstInitFanData. Each Set method saves the same number as AllFanMode,
        /// and SaveSMART and SaveFixed act only when it is 3.
        /// </summary>
        private int _selectedModelIndex;

        /// <summary>
        /// 风扇设置模式
        /// </summary>
        public int SelectedModelIndex
        {
            get => _selectedModelIndex;
            set
            {
                if (_selectedModelIndex == value) return;
                _selectedModelIndex = value;
                OnPropertyChanged(nameof(SelectedModelIndex));
            }
        }
        private string _mBoardName;
        
        public string MBoardName
        {
            get => _mBoardName;
            set
            {
                if (string.Equals(_mBoardName, value, StringComparison.Ordinal)) return;
                _mBoardName = value;
                OnPropertyChanged(nameof(MBoardName));
            }
        }
        private bool _isExist;
    
        public bool IsExist 
        { 
            get => _isExist; 
            private set
            {
                if (_isExist == value) return;
                _isExist = value;
                OnPropertyChanged(nameof(IsExist));
            }
        }
        /// <summary>
        /// Per-fan choice between a curve (0) and a fixed speed (1). FanModeChanged maps it into
        /// TempFanData.FanMode, SetCustomData sets it from the selected fan, and the preset modes
        /// reset it to 0.
        /// </summary>
        private int _selectedIndex;
        /// <summary>
        /// 模式或者转速
        /// </summary>
        public int SelectedIndex { get => _selectedIndex; set  {
                if (_selectedIndex == value) return;
                _selectedIndex = value;
                OnPropertyChanged(nameof(SelectedIndex));
            }
        }
             
        private bool isCustom;
        /// <summary>
        /// 是否自定义
        /// </summary>
        public bool IsCustom 
        { 
            get => isCustom; 
            // Turning custom mode off also clears IsCustomCancel, so no pending curve edit stays
            // flagged after leaving mode 3.
            private set
            {
                if (isCustom == value) return;
                if (value == false)
                {
                    IsCustomCancel = false;
                }
                isCustom = value;
                OnPropertyChanged(nameof(IsCustom));
            }
        }
        /// <summary>
        /// Set only by SetFanTypeNotArea, from the selected fan's label.
        /// </summary>
        private MBFanType fanType;
        /// <summary>
        /// 风扇类型
        /// </summary>
        public MBFanType FanType { get => fanType; set {
                if (fanType == value) return;
                fanType = value;
                OnPropertyChanged(nameof(FanType));
            }           
        }
        /// <summary>
        /// True while the curve in TempFanData has been edited but not saved. PointChange sets it;
        /// CancelSMART, SaveSMART, FanChange and IsCustom becoming false clear it.
        /// </summary>
        private bool isCustomCancel;
        /// <summary>
        /// 智能调速取消
        /// </summary>
        public bool IsCustomCancel 
        { 
            get => isCustomCancel;
            set {
                if (isCustomCancel == value) return;
                isCustomCancel = value;
                OnPropertyChanged(nameof(IsCustomCancel));
            } 
        }

        /// <summary>
        /// True while a fixed speed edit is pending. ChangeFixed sets it when the buffered speed
        /// differs from the applied one. CancelFixed, SaveFixed, FanChange, SetGeneral, SetFullLoad
        /// and SetCustom clear it.
        /// </summary>
        private bool _isFixedCancel;
        public bool IsFixedCancel 
        {
            get => _isFixedCancel;
            set 
            {
                if (_isFixedCancel == value) return;
                _isFixedCancel = value;
                OnPropertyChanged(nameof(IsFixedCancel));
            }
        }

        /// <summary>
        /// Gate for every hardware write: SetFanSmartService and SetFanFixedService return without
        /// calling the service while it is false. It is loaded from UseAppFanControl and saved back
        /// by CheckedChange.
        /// </summary>
        private bool _useAppSetting;

        public bool UseAppSetting 
        {
            get => _useAppSetting; 
            set 
            {
                if (_useAppSetting == value) return;
                _useAppSetting = value;
                OnPropertyChanged(nameof(UseAppSetting));
            }
        }

        /// <summary>
        /// Set by FanRoundUpdate; it is true only when the mode index is outside 0 to 2.
        /// </summary>
        private bool _isShowRound;

        public bool IsShowRound
        {
            get => _isShowRound;
            set
            {
                if (_isShowRound == value) return;
                _isShowRound = value;
                OnPropertyChanged(nameof(IsShowRound));
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Static, so every instance shares it, and each construction overwrites it with the
        /// injected client.
        /// </summary>
        private static Client ClientMBFan;

        private IMBFanAPIService MBFanAPIService;
        /// <summary>
        /// 实时获取风扇点位和转速
        /// </summary>
        private Timer timer;
        private ILogger logger;
        /// <summary>
        /// All mode, preset and per-fan data is read from and saved through this single manager
        /// instance.
        /// </summary>
        private IConfigManager<MBFanConfing> configManager;
        private IWindowManager _windowManager;
        /// <summary>
        /// Last power mode seen by PowerChanged, stored whatever its kind.
        /// </summary>
        private PowerModes powerModes;

        /// <summary>
        /// Replaced wholesale by each GetFanRPM call.
        /// </summary>
        private List<evreNia.Contracts.MBFan.MBoardDataModel> tempRPM = new List<evreNia.Contracts.MBFan.MBoardDataModel>();

        /// <summary>
        /// Substrings matched against the upper-cased FanSilkName to pick a preset family. Every
        /// check tests AIO first, then CPU or CHA (which share PresetData), then VR, so a label
        /// such as CPU_AIO counts as AIO.
        /// </summary>
        private readonly string AIO = "AIO";
        private readonly string CPU = "CPU";
        private readonly string CHA = "CHA";
        private readonly string VR = "VR";

        /// <summary>
        /// Only wires up dependencies. It reads the board product name, builds the config manager
        /// and prepares a timer that does not start until OnViewLoaded finishes.
        /// </summary>
        public FanControlViewModel(ILoggerFactory loggerFactory, IConfigManagerFactory configManagerFactory, IWindowManager windowManager
            ,IMBFanAPIService mbFanAPIService,Client Client, PowerEventMessage powerEventMessage)
        {
            logger = loggerFactory.Create(GetType());
            ClientMBFan = Client;
            MBFanAPIService = mbFanAPIService;
            // The config file location comes from SpecialPath for the MBFanConfing type, with an
            // empty string argument.
            configManager = configManagerFactory.CreateConfigManager<MBFanConfing>(SpecialPath.GetConfigPath<MBFanConfing>(""));
            _windowManager = windowManager;
            // MBoardName is used both to look up fan labels and to detect in LoadConfig that the
            // board changed.
            string name = Utils.Utils.GetMBoardInfo().Product;
            MBoardName = name;

            timer = new Timer();
            //注册定时器事件
            timer.Elapsed += Timer_Elapsed;
            //定时器时间，毫秒单位
            timer.Interval = 2000;
            Activated += FanControlViewModel_Activated;
            Deactivated += FanControlViewModel_Deactivated;
            // Lets the view model re-apply the fan mode after the system resumes.
            powerEventMessage.PowerAction += PowerChanged;
        }

        /// <summary>
        /// Runs its setup once, guarded by Init. Order matters: the stored mode is read first so
        /// FanRoundUpdate can set IsShowRound, LoadFanInfo must fill FanInfos before LoadConfig
        /// builds per-fan defaults from it, and FirstInitFanData applies the mode before the timer
        /// starts. If the service is missing or fan loading fails, Init stays false, so activation
        /// never restarts the timer and FanChange does nothing.
        /// </summary>
        protected override async void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!Init)
            {
              
                if (MBFanAPIService == null) return;
               
                SelectedModelIndex = configManager.Config.AllFanMode;
               
                if (SelectedModelIndex == 3)
                {
                    IsCustom = true;
                }
                FanRoundUpdate();
                // LoadFanInfo sleeps while polling, so it runs on a pool thread to keep the UI
                // responsive; it marshals its own list updates back to the UI thread.
                var result = await Task.Run(LoadFanInfo);
             
                if(!result) return;
           
                // LoadConfig may change SelectedModelIndex to 1 when the board changed, and
                // FirstInitFanData then applies that mode.
                LoadConfig();
                UseAppSetting = configManager.Config.UseAppFanControl;               
                FirstInitFanData();                
                GetFanRPM();
                timer.Start();
                Init = true;
               
            }
        }

        /// <summary>
        /// Records every power mode but acts only on Resume. It re-sends the current mode's curves
        /// or speeds through the same Set methods the mode buttons use, so the saved index 0 to 3
        /// is applied again.
        /// </summary>
        private void PowerChanged(PowerModes modes)
        {
            powerModes = modes;
            switch (modes)
            {
                case PowerModes.Resume:
                    logger.Info("系统电源事件:唤醒，主板风扇配置重载");
                    switch (SelectedModelIndex)
                    {
                        case 0:
                            SetMute();
                            break;
                        case 1:
                            SetGeneral();
                            break;
                        case 2:
                            SetFullLoad();
                            break;                       
                        case 3:
                            SetCustom();
                            break;
                            
                    }
                    break;                          
            }
        }

        /// <summary>
        /// 加载风扇信息 主板风扇芯片必须支持
        /// </summary>
        private bool LoadFanInfo()
        {
            // Polls GetChipName with 10 ms sleeps. The check runs after each sleep, so it makes 11
            // attempts (counter 0 to 10) and returns false on the twelfth pass, after roughly 110
            // ms, leaving FanInfos untouched.
            var forCunt = 0;
            do
            {
                if (forCunt > 10) return false;
                Thread.Sleep(10);
                forCunt++;

            } while (string.IsNullOrEmpty(MBFanAPIService.GetChipName()));
            // GetFan is polled the same way, but running out of attempts only breaks the loop. An
            // empty or null result is then reported in a localized message box on the UI thread,
            // and the method returns false.
            forCunt = 0;
            List<evreNia.Contracts.MBFan.MBoardDataModel> fanNames = null;
            do
            {
                if (forCunt > 10) break;
                Thread.Sleep(10);
                fanNames = MBFanAPIService.GetFan();
                forCunt++;

            } while (fanNames == null || fanNames.Count == 0);
            
            if(fanNames == null ||  fanNames.Count == 0)
            {
                Execute.OnUIThreadSync(() => 
                {
                     WindowManagerEx.ShowMessageBoxEx(_windowManager, Language.MBoardFan_BS0024);
                });                
                return false;
            }

            // Each hardware fan name is mapped to a board-specific label using MBoardName and a
            // fixed chip string. Fans for which no label comes back are left out, so FanInfos can
            // be shorter than the service's fan list.
            MBFanSensorHelper SensorHelper = new MBFanSensorHelper();

            foreach (var item in fanNames)
            {
                FanInfo info = new FanInfo();
                info.FanName = item.Name;
                info.FanSilkName = SensorHelper.GetFanName(MBoardName, "nct5585d", item.Name);

                if (string.IsNullOrEmpty(info.FanSilkName) || string.IsNullOrWhiteSpace(info.FanSilkName)) continue;

                // Names already listed are skipped, so a repeated load never duplicates entries.
                // Add runs synchronously on the UI thread because FanInfos is bound to the view.
                if (FanInfos.Count(p => p.FanName == item.Name) == 0)
                     Execute.OnUIThreadSync(() => 
                     {                        
                         FanInfos.Add(info);
                     });
            }

            return true;
        }

        private void LoadConfig()
        {
            // One-time migration. While the reset flag is false, the mode, board name, per-fan
            // data, all three preset tables and the app-control switch are replaced with the
            // defaults of a fresh MBFanConfing. The flag is then set and the file saved, so later
            // loads skip this step.
            if (configManager.Config.ReConfig20231101 == false)
            {
                MBFanConfing config = new MBFanConfing();
                configManager.Config.AllFanMode = config.AllFanMode;
                configManager.Config.MBFanInfo = null;
                configManager.Config.MBName = config.MBName;
                configManager.Config.PresetVRData = config.PresetVRData;
                configManager.Config.PresetData = config.PresetData;
                configManager.Config.PresetAIOData = config.PresetAIOData;
                configManager.Config.UseAppFanControl = config.UseAppFanControl;
                configManager.Config.ReConfig20231101 = true;
                configManager.SaveConfig();
            }

            // A board name different from the stored one discards the per-fan settings and forces
            // mode 1 (General) in both the view and the config. Saved entries keyed by another
            // board's fan names are therefore not reused.
            if (configManager.Config.MBName != MBoardName)
            {
                SelectedModelIndex = 1;
                configManager.Config.MBName = MBoardName;
                configManager.Config.AllFanMode = 1;
                configManager.Config.MBFanInfo = null;
                configManager.SaveConfig();
            }

            // Builds default per-fan entries from the General preset of each fan's family. Fans
            // whose label matches none of AIO, CPU, CHA or VR get no entry. The new list is only
            // assigned here and reaches disk with the next SaveConfig, such as the one each mode
            // method makes.
            if (configManager.Config.MBFanInfo == null)
            {
               
                
                var list = new List<MBFanInfo>();
                for (int i = 0; i < FanInfos.Count; i++)
                {
                    MBFanInfo mBFanInfo = new MBFanInfo();
                    mBFanInfo.FanName = FanInfos[i].FanName;

                    if (FanInfos[i].FanSilkName.ToUpper().Contains(AIO))
                    {
                        mBFanInfo.PointList = configManager.Config.PresetAIOData[MBFanMode.General];
                        list.Add(mBFanInfo);
                        continue;
                    }
                    
                    if (FanInfos[i].FanSilkName.ToUpper().Contains(CPU) || FanInfos[i].FanSilkName.ToUpper().Contains(CHA))
                    {
                        mBFanInfo.PointList = configManager.Config.PresetData[MBFanMode.General];
                        list.Add(mBFanInfo);
                        continue;
                    }

                    if (FanInfos[i].FanSilkName.ToUpper().Contains(VR))
                    {
                        mBFanInfo.PointList = configManager.Config.PresetVRData[MBFanMode.General];
                        list.Add(mBFanInfo);
                        continue;
                    }
                }
               
                configManager.Config.MBFanInfo = list;
            }
        }
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A refresh is skipped while the view is hidden or the main window is minimized. The
            // window state is read synchronously on the UI thread and passed back through IsRun.
            if(!View.IsVisible) return;
            bool IsRun = true;
            Execute.OnUIThreadSync(() =>
            {
                if (Application.Current.MainWindow != null && Application.Current.MainWindow.WindowState == WindowState.Minimized)
                {
                    IsRun = false;
                }
            });
            if (!IsRun) return;
            GetFanCurrentPoint();
            GetFanRPM();
        }

        private void GetFanCurrentPoint()
        {
            // Returns while ConstConfig.ServiceState is false. After a 50 ms pause it asks the
            // service for the selected fan's current curve point. A reply such as (0, 0) or (-1,
            // 0) is ignored and the last CurrentPoint stays, while (45, 60) replaces it.
            if (!ConstConfig.ServiceState) return;

            Thread.Sleep(50);
            if (MBFanAPIService == null || SelectFanInfo == null) return;
            var p = MBFanAPIService.GetSMARTFanPointCurrent(SelectFanInfo.FanName);

            if (p.X <= 0 && p.Y <= 0) return;
            CurrentPoint = new Point(p.X, p.Y);

        }

        private void FanControlViewModel_Deactivated(object sender, DeactivationEventArgs e)
        {
            // Stops background polling while the screen is inactive. The Activated handler
            // restarts it only after initialization has completed.
            timer.Enabled = false;
        }

        private void FanControlViewModel_Activated(object sender, ActivationEventArgs e)
        {
            if (Init)
                timer.Start();
        }
        /// <summary>
        /// 返回选择驱动页面
        /// </summary>
        public void CloseSetting()
        {
            // GetBack is an optional callback; nothing happens when no caller has assigned it.
            if (GetBack != null)
            {
                GetBack();
            }
        }

        public void FanChange()
        {
            // Reloads the edit buffer for a newly selected fan and is ignored before
            // initialization and when nothing is selected. The timer is paused while the buffer
            // changes and both cancel flags are cleared. In mode 3 only the selected fan is
            // reloaded from the saved config (isAll false); otherwise its applied curve is copied
            // into TempFanData. If an exception occurs, it is logged and the timer stays disabled.
            if (!Init) return;
            try
            {
                if (SelectFanInfo == null) return;
                timer.Enabled = false;
                IsCustomCancel = false;
                IsFixedCancel = false;
                if (SelectedModelIndex == 3)
                {
                    SetCustomData(false);
                }
                else
                {
                    // Converts the bound System.Windows points into contract points, the type
                    // SetTempData accepts.
                    List<evreNia.Contracts.MBFan.Point> data = new List<evreNia.Contracts.MBFan.Point>();
                    foreach (var item in SelectFanInfo.FansCurve)
                    {
                        data.Add(new evreNia.Contracts.MBFan.Point(item.X, item.Y));
                    }
                    SetTempData(data);                  
                }
                SetFanTypeNotArea(SelectFanInfo.FanSilkName);
                GetFanCurrentPoint();
                timer.Enabled = true;               
                
            }
            catch (Exception ex)
            {

                logger.Info(ex.ToString());
            }
          
        }

        private void SetTempData(List<evreNia.Contracts.MBFan.Point> data)
        {
            // Replaces the buffer's curve with copies of the given points, converting contract
            // points to System.Windows.Point. The passed list itself is not kept.
            TempFanData.FansCurve.Clear();
            foreach (var item in data)
            {
                TempFanData.FansCurve.Add(new Point(item.X, item.Y));
            }
        }
        /// <summary>
        /// 设置风扇曲线
        /// </summary>
        private void SetFanListData(List<evreNia.Contracts.MBFan.Point> cpuData
            , List<evreNia.Contracts.MBFan.Point> aioData, List<evreNia.Contracts.MBFan.Point> vrData)
        {
            try
            {
                // Every fan's applied curve is cleared first and then refilled from the array for
                // its family: AIO gets aioData, CPU or CHA get cpuData, and VR gets vrData. A fan
                // matching none keeps an empty curve. An exception is logged at Info level and
                // leaves the remaining fans unprocessed.
                for (int i = 0; i < FanInfos.Count; i++)
                {
                    FanInfos[i].FansCurve.Clear();
                    if (FanInfos[i].FanSilkName.ToUpper().Contains(AIO))
                    {
                        foreach (var item in aioData)
                        {
                            FanInfos[i].FansCurve.Add(new Point(item.X, item.Y));
                        }
                        continue;
                    }

                    if (FanInfos[i].FanSilkName.ToUpper().Contains(CPU) || FanInfos[i].FanSilkName.ToUpper().Contains(CHA))
                    {
                        foreach (var item in cpuData)
                        {
                            FanInfos[i].FansCurve.Add(new Point(item.X, item.Y));
                        }
                        continue;
                    }

                    if (FanInfos[i].FanSilkName.ToUpper().Contains(VR))
                    {
                        foreach (var item in vrData)
                        {
                            FanInfos[i].FansCurve.Add(new Point(item.X, item.Y));
                        }
                        continue;
                    }
                }
            }
            catch (Exception ex)
            {

                logger.Info(ex.ToString());
            }
 
        }
        /// <summary>
        /// Sends a curve for one fan only while UseAppSetting is on; otherwise the call is skipped
        /// silently. Service exceptions are logged rather than rethrown, so one failing fan does
        /// not stop the loops that call this.
        /// </summary>
        private void SetFanSmartService(string fanName, List<evreNia.Contracts.MBFan.Point> data)
        {
            try
            {
                if (!UseAppSetting) return;                             
                MBFanAPIService.SetSMARTFan(fanName, data);
            }
            catch (Exception ex)
            {

                logger.Info(ex.ToString());
            }

           
        }

        /// <summary>
        /// Fix模式风扇转速值从0到255
        /// </summary>
        private void SetFanFixedService(string fanName, int speed)
        {
            // Uses the same UseAppSetting gate and logging as SetFanSmartService, but for fixed
            // speeds already scaled to 0–255.
            try
            {
                if (!UseAppSetting) return;
               
                MBFanAPIService.SetFanSpeed(fanName, (uint)speed);
            }
            catch (Exception ex)
            {

                logger.Info(ex.ToString());
            }
          

        }

        /// <summary>
        /// Applies preset mode 0. It leaves custom mode, selects the curve view, pauses the timer
        /// and refills every fan's applied curve. Then, on the UI thread, it copies the selected
        /// fan's preset into TempFanData and sends each fan its family preset. Afterwards it
        /// refreshes the live point and FanType, restarts the timer, updates IsShowRound and saves
        /// AllFanMode 0.
        /// </summary>
        public async void SetMute()
        {
            IsCustom = false;
            SelectedIndex = 0;
            timer.Enabled = false;

            SetFanListData(configManager.Config.PresetData[MBFanMode.Mute],
                           configManager.Config.PresetAIOData[MBFanMode.Mute],
                           configManager.Config.PresetVRData[MBFanMode.Mute]);
            // Task.Run moves the wait off the UI thread, but the work inside is posted back
            // through Execute.OnUIThread, where SetTempData can change the bound buffer.
            await Task.Run(() =>
            {
                Execute.OnUIThread(() => 
                {

                    if (SelectFanInfo.FanSilkName.ToUpper().Contains(AIO))
                    {
                        SetTempData(configManager.Config.PresetAIOData[MBFanMode.Mute]);
                    }
                    else if (SelectFanInfo.FanSilkName.ToUpper().Contains(CPU) || SelectFanInfo.FanSilkName.ToUpper().Contains(CHA))
                    {
                        SetTempData(configManager.Config.PresetData[MBFanMode.Mute]);
                    }
                    else if (SelectFanInfo.FanSilkName.ToUpper().Contains(VR))
                    {
                        SetTempData(configManager.Config.PresetVRData[MBFanMode.Mute]);
                    }

                    foreach (var item in FanInfos)
                    {
                        // The 10 ms sleep spaces out consecutive service calls. A fan whose label
                        // matches no family is sent nothing.
                        Thread.Sleep(10);
                        if (item.FanSilkName.ToUpper().Contains(AIO))
                        {
                            SetFanSmartService(item.FanName, configManager.Config.PresetAIOData[MBFanMode.Mute]);
                        }
                        else if (item.FanSilkName.ToUpper().Contains(CPU) || item.FanSilkName.ToUpper().Contains(CHA))
                        {
                            SetFanSmartService(item.FanName, configManager.Config.PresetData[MBFanMode.Mute]);
                        }
                        else if (item.FanSilkName.ToUpper().Contains(VR))
                        {
                            SetFanSmartService(item.FanName, configManager.Config.PresetVRData[MBFanMode.Mute]);
                        }
                    }

                });

            });
           
           


            GetFanCurrentPoint();
            SetFanTypeNotArea(SelectFanInfo.FanSilkName);


            timer.Enabled = true;
            FanRoundUpdate();
            // Persisting AllFanMode lets OnViewLoaded and PowerChanged apply this mode again
            // later.
            configManager.Config.AllFanMode = 0;
            configManager.SaveConfig();
        }

        /// <summary>
        /// Mode 1, also the mode forced when the board changes. It follows the same sequence as
        /// SetMute with the General presets and also clears IsFixedCancel.
        /// </summary>
        public async void SetGeneral()
        {
            IsCustom = false;
            IsFixedCancel = false;
            SelectedIndex = 0;
            timer.Enabled = false;

            SetFanListData(configManager.Config.PresetData[MBFanMode.General],
                           configManager.Config.PresetAIOData[MBFanMode.General],
                           configManager.Config.PresetVRData[MBFanMode.General]);

            await Task.Run(() =>
            {
                Execute.OnUIThread(() =>
                {

                    if (SelectFanInfo.FanSilkName.ToUpper().Contains(AIO))
                    {
                        SetTempData(configManager.Config.PresetAIOData[MBFanMode.General]);
                    }
                    else if (SelectFanInfo.FanSilkName.ToUpper().Contains(CPU) || SelectFanInfo.FanSilkName.ToUpper().Contains(CHA))
                    {
                        SetTempData(configManager.Config.PresetData[MBFanMode.General]);
                    }
                    else if (SelectFanInfo.FanSilkName.ToUpper().Contains(VR))
                    {
                        SetTempData(configManager.Config.PresetVRData[MBFanMode.General]);
                    }

                    foreach (var item in FanInfos)
                    {
                        Thread.Sleep(10);
                        if (item.FanSilkName.ToUpper().Contains(AIO))
                        {
                            SetFanSmartService(item.FanName, configManager.Config.PresetAIOData[MBFanMode.General]);
                        }
                        else if (item.FanSilkName.ToUpper().Contains(CPU) || item.FanSilkName.ToUpper().Contains(CHA))
                        {
                            SetFanSmartService(item.FanName, configManager.Config.PresetData[MBFanMode.General]);
                        }
                        else if (item.FanSilkName.ToUpper().Contains(VR))
                        {
                            SetFanSmartService(item.FanName, configManager.Config.PresetVRData[MBFanMode.General]);
                        }
                    }

                });

            });
            SetFanTypeNotArea(SelectFanInfo.FanSilkName);
            GetFanCurrentPoint();


            timer.Enabled = true;
            FanRoundUpdate();
            configManager.Config.AllFanMode = 1;
            configManager.SaveConfig();

        }

        /// <summary>
        /// Mode 2 follows the same sequence as SetGeneral with the FullLoad presets, except that
        /// the timer is re-enabled before FanType is refreshed.
        /// </summary>
        public async void SetFullLoad()
        {
            IsCustom = false;
            IsFixedCancel = false;
            SelectedIndex = 0;
            timer.Enabled = false;

            SetFanListData(configManager.Config.PresetData[MBFanMode.FullLoad],
                          configManager.Config.PresetAIOData[MBFanMode.FullLoad],
                          configManager.Config.PresetVRData[MBFanMode.FullLoad]);

            await Task.Run(() =>
            {
                Execute.OnUIThread(() =>
                {

                    if (SelectFanInfo.FanSilkName.ToUpper().Contains(AIO))
                    {
                        SetTempData(configManager.Config.PresetAIOData[MBFanMode.FullLoad]);
                    }
                    else if (SelectFanInfo.FanSilkName.ToUpper().Contains(CPU) || SelectFanInfo.FanSilkName.ToUpper().Contains(CHA))
                    {
                        SetTempData(configManager.Config.PresetData[MBFanMode.FullLoad]);
                    }
                    else if (SelectFanInfo.FanSilkName.ToUpper().Contains(VR))
                    {
                        SetTempData(configManager.Config.PresetVRData[MBFanMode.FullLoad]);
                    }

                    foreach (var item in FanInfos)
                    {
                        Thread.Sleep(10);
                        if (item.FanSilkName.ToUpper().Contains(AIO))
                        {
                            SetFanSmartService(item.FanName, configManager.Config.PresetAIOData[MBFanMode.FullLoad]);
                        }
                        else if (item.FanSilkName.ToUpper().Contains(CPU) || item.FanSilkName.ToUpper().Contains(CHA))
                        {
                            SetFanSmartService(item.FanName, configManager.Config.PresetData[MBFanMode.FullLoad]);
                        }
                        else if (item.FanSilkName.ToUpper().Contains(VR))
                        {
                            SetFanSmartService(item.FanName, configManager.Config.PresetVRData[MBFanMode.FullLoad]);
                        }
                    }

                });

            });
            
            GetFanCurrentPoint();
       
            timer.Enabled = true;
            SetFanTypeNotArea(SelectFanInfo.FanSilkName);
            FanRoundUpdate();
            configManager.Config.AllFanMode = 2;
            configManager.SaveConfig();

        }

        /// <summary>
        /// Mode 3 takes each fan's settings from the config instead of presets. SetCustomData
        /// reloads every fan and the edit buffer, then each fan is sent either its curve (FanMode
        /// true) or its fixed speed, and AllFanMode 3 is saved.
        /// </summary>
        public async void SetCustom()
        {

            IsCustom = true;
            IsFixedCancel = false;

            timer.Enabled = false;
            SetCustomData();
           

            await Task.Run(() => 
            {
                Execute.OnUIThread(() => 
                {

                    foreach (var item in FanInfos)
                    {
                        List<evreNia.Contracts.MBFan.Point> data = new List<evreNia.Contracts.MBFan.Point>();
                        foreach (var item1 in item.FansCurve)
                        {
                            data.Add(new evreNia.Contracts.MBFan.Point(item1.X, item1.Y));
                        }
                        Thread.Sleep(10);
                        if (item.FanMode)
                        {
                            SetFanSmartService(item.FanName, data);
                        }
                        else
                        {
                            // FixedSpeed is a percentage scaled to 0–255 with integer division: 50
                            // gives 12750/100 = 127, 100 gives 255 and 0 gives 0.
                            SetFanFixedService(item.FanName, item.FixedSpeed * 255 / 100);
                        }
                    }
                    // The live point is read inside the same UI callback, after every fan has been
                    // sent its setting.
                    GetFanCurrentPoint();
                });
            });
           

    
            timer.Enabled = true;
            SetFanTypeNotArea(SelectFanInfo.FanSilkName);
            FanRoundUpdate();
            configManager.Config.AllFanMode = 3;
            configManager.SaveConfig();
        }

        /// <summary>
        /// With isAll true every fan is reloaded; with false only the entry equal to SelectFanInfo
        /// is, and nothing happens without a selection. A saved entry is used only when it has
        /// exactly four points. Otherwise the fan gets its family's CustomDefault preset, curve
        /// mode and FixedSpeed 0.
        /// </summary>
        private void SetCustomData(bool isAll = true)
        {
            if(!isAll && SelectFanInfo == null) return;
            for (int i = 0; i < FanInfos.Count; i++)
            {
               if(isAll || FanInfos[i] == SelectFanInfo)
                {
                    // Saved entries are matched by hardware FanName; if names repeat,
                    // FirstOrDefault takes the first.
                    var fanInfo = configManager.Config.MBFanInfo.Where(p => p.FanName == FanInfos[i].FanName).FirstOrDefault();
                    if (fanInfo != null && fanInfo.PointList.Count == 4)
                    {
                        FanInfos[i].FansCurve.Clear();
                        foreach (var item in fanInfo.PointList)
                        {
                            FanInfos[i].FansCurve.Add(new Point(item.X, item.Y));
                        }
                        // The config stores FanMode as an int where 0 means curve. Any other
                        // value, such as the 1 written by SaveListDataToConfig, means fixed speed.
                        FanInfos[i].FanMode = fanInfo.FanMode == 0;
                        FanInfos[i].FixedSpeed = fanInfo.FixedSpeed;
                      
                    }
                    else
                    {
                        FanInfos[i].FansCurve.Clear();
                        if (FanInfos[i].FanSilkName.ToUpper().Contains(AIO))
                        {
                            foreach (var item in configManager.Config.PresetAIOData[MBFanMode.CustomDefault])
                            {
                                FanInfos[i].FansCurve.Add(new Point(item.X, item.Y));
                            }
                        }
                        else if (FanInfos[i].FanSilkName.ToUpper().Contains(CPU) || FanInfos[i].FanSilkName.ToUpper().Contains(CHA))
                        {
                            foreach (var item in configManager.Config.PresetData[MBFanMode.CustomDefault])
                            {
                                FanInfos[i].FansCurve.Add(new Point(item.X, item.Y));
                            }
                        }
                        else if (FanInfos[i].FanSilkName.ToUpper().Contains(VR))
                        {
                            foreach (var item in configManager.Config.PresetVRData[MBFanMode.CustomDefault])
                            {
                                FanInfos[i].FansCurve.Add(new Point(item.X, item.Y));
                            }
                        }
                        FanInfos[i].FanMode = true;
                        FanInfos[i].FixedSpeed = 0;
                    }
                    // For the selected fan the edit buffer mirrors the applied state:
                    // SelectedIndex becomes 0 for curve and 1 for fixed, and the curve points and
                    // speed are copied.
                    if(SelectFanInfo != null && SelectFanInfo.FanName == FanInfos[i].FanName)
                    {
                        TempFanData.FanMode = FanInfos[i].FanMode;
                        SelectedIndex = FanInfos[i].FanMode ? 0 : 1;

                        TempFanData.FansCurve.Clear();
                        for (int j = 0; j < FanInfos[i].FansCurve.Count; j++)
                        {
                            TempFanData.FansCurve.Add(new Point(SelectFanInfo.FansCurve[j].X, SelectFanInfo.FansCurve[j].Y));
                        }
                        TempFanData.FixedSpeed = FanInfos[i].FixedSpeed;
                    }                                                          
                }
            }

        } 
       

        
        public void SetIntellect()
        {

        }
        /// <summary>
        /// 保存风扇数据
        /// </summary>
        public void SaveListDataToConfig()
        {
            // Rewrites the whole per-fan list from FanInfos, not just the changed fan, and then
            // saves the file. FanMode true becomes 0 and false becomes 1, the inverse of the
            // mapping in SetCustomData. The point lists are new copies, so the stored entries do
            // not share points with FanInfos.
            configManager.Config.MBFanInfo.Clear();
            foreach (var item in FanInfos)
            {

                MBFanInfo mBFanInfo = new MBFanInfo()
                {
                    FanMode = item.FanMode ? 0 : 1,
                    FanName = item.FanName,
                    FixedSpeed = item.FixedSpeed,
                    PointList = new List<evreNia.Contracts.MBFan.Point>()

                };
                for (int i = 0; i < item.FansCurve.Count; i++)
                {
                    mBFanInfo.PointList.Add(new evreNia.Contracts.MBFan.Point(item.FansCurve[i].X,item.FansCurve[i].Y));
                }
                configManager.Config.MBFanInfo.Add(mBFanInfo);
            }
            configManager.SaveConfig();
        }

        public void SetRPM()
        {

        }

        /// <summary>
        /// Called when the curve is edited. It only raises IsCustomCancel and never clears it.
        /// </summary>
        public void PointChange()
        {
            if (IsCustomCancel) return;
            IsCustomCancel = true;
        }

        /// <summary>
        /// Discards curve edits by copying the selected fan's applied curve back into TempFanData.
        /// The cancel flag is cleared even when nothing is selected.
        /// </summary>
        public void CancelSMART()
        {
            IsCustomCancel = false;
            if (SelectFanInfo == null) return;
            TempFanData.FansCurve.Clear();
            foreach (var item in SelectFanInfo.FansCurve)
            {
                TempFanData.FansCurve.Add(new Point(item.X, item.Y));
            }
        }

        /// <summary>
        /// Works only in mode 3 with a fan selected. The matching fan switches to curve mode and
        /// receives a copy of the edited curve, which is also sent to the service. Then every fan
        /// is saved and a localized confirmation is shown.
        /// </summary>
        public void SaveSMART()
        {
            if (SelectedModelIndex != 3 || SelectFanInfo == null) return;
            IsCustomCancel = false;
            configManager.Config.MBFanInfo.Clear();

            for (int i = 0; i < FanInfos.Count; i++)
            {
                if (FanInfos[i].FanName == SelectFanInfo.FanName)
                {
                    FanInfos[i].FanMode = true;
                    FanInfos[i].FansCurve.Clear();                   

               
                    List<evreNia.Contracts.MBFan.Point> data = new List<evreNia.Contracts.MBFan.Point>();
                    foreach (var item in TempFanData.FansCurve)
                    {
                        FanInfos[i].FansCurve.Add(new Point(item.X, item.Y));
                        data.Add(new evreNia.Contracts.MBFan.Point(item.X, item.Y));
                    }

                    SetFanSmartService(FanInfos[i].FanName, data);
                    break;
                }
            }

            SaveListDataToConfig();
            WindowManagerEx.ShowMessageBoxEx(_windowManager, Language.MBoardFan_BS0018);

        }

        /// <summary>
        /// Fixed-speed counterpart of SaveSMART, also limited to mode 3. The matching fan switches
        /// to fixed mode and takes the buffered percentage, scaled to 0–255 for the service, before
        /// all fans are saved and the same confirmation is shown.
        /// </summary>
        public void SaveFixed()
        {
            if (SelectedModelIndex != 3 || SelectFanInfo == null) return;
            IsFixedCancel = false;
            for (int i = 0; i < FanInfos.Count; i++)
            {
                if (FanInfos[i].FanName == SelectFanInfo.FanName)
                {
                    FanInfos[i].FanMode = false;
                    FanInfos[i].FixedSpeed = TempFanData.FixedSpeed;

                    SetFanFixedService(FanInfos[i].FanName, FanInfos[i].FixedSpeed * 255 / 100);
                    break;
                }
            }
            SaveListDataToConfig();
            WindowManagerEx.ShowMessageBoxEx(_windowManager, Language.MBoardFan_BS0018);


        }

        /// <summary>
        /// Restores the buffered speed from the selected fan and clears the pending flag; without a
        /// selection the flag is left as it is.
        /// </summary>
        public void CancelFixed()
        {
            if (SelectFanInfo == null) return;
            IsFixedCancel = false;
            TempFanData.FixedSpeed = SelectFanInfo.FixedSpeed;
        }

        /// <summary>
        /// Raises IsFixedCancel only when the buffered speed differs from the selected fan's
        /// applied one; for example, 40 buffered against 40 applied leaves it false. Once raised,
        /// it stays set until a save, a cancel, a fan change or a mode change.
        /// </summary>
        public void ChangeFixed() 
        {
            if(IsFixedCancel) return;
            if(SelectFanInfo != null && SelectFanInfo.FixedSpeed != TempFanData.FixedSpeed)
            {
                IsFixedCancel = true;
            }
        }

        public void FanModeChanged()
        {
            // Maps SelectedIndex into the buffer only: 0 selects the curve and any other value
            // selects fixed speed. FanInfos and the hardware stay unchanged until SaveSMART or
            // SaveFixed.
            if(SelectedIndex == 0)
            {
                TempFanData.FanMode = true;
            }
            else
            {
                TempFanData.FanMode = false;
            }
        }

        public void CheckedChange()
        {
            // Persists the toggle first, waits 10 ms and asks the service to reload its
            // configuration. When app control is turned on, the current mode is applied again so
            // the fans receive this app's values; in either case a localized message is shown.
            configManager.Config.UseAppFanControl = UseAppSetting;
            configManager.SaveConfig();
            Thread.Sleep(10);       

            MBFanAPIService.ReloadConfig();

            if (UseAppSetting)
            {

                FirstInitFanData();


                WindowManagerEx.ShowMessageBoxEx(_windowManager, Language.MBoardFan_BS0026);
            }
            else
            {
                WindowManagerEx.ShowMessageBoxEx(_windowManager, Language.MBoardFan_BS0019);
            }
           
        }

        private void FirstInitFanData()
        {
            // Dispatches SelectedModelIndex to the matching Set method; an index outside 0 to 3
            // applies nothing. The Set methods are async void, so this returns before their
            // awaited part completes.
            switch (SelectedModelIndex)
            {
                case 0:
                    SetMute();
                    break;
                case 1:
                    SetGeneral();
                    break;
                case 2:
                    SetFullLoad();
                    break;
                case 3:
                    SetCustom();
                    break;
            }
        }

        private void FanRoundUpdate()
        {

            // Modes 0 to 2 hide the indicator; any other index, in practice mode 3, shows it.
            if (SelectedModelIndex == 0 || SelectedModelIndex == 1 || SelectedModelIndex == 2) 
            {
                IsShowRound = false;
                return;
            }
            IsShowRound = true;
        }

        private void GetFanRPM()
        {
            // Fetches every RPM reading and copies it into FanInfos by matching hardware name; a
            // null result skips the update. Readings of 10000 or more are ignored and the previous
            // value stays, so 1250 is shown but 65535 is not.
            tempRPM = MBFanAPIService.GetFanRPM();
            if (tempRPM == null) return;
            for (int i = 0; i < FanInfos.Count; i++)
            {
                var rpm = tempRPM.Where(p => p.Name == FanInfos[i].FanName).FirstOrDefault();
                if (Convert.ToInt32(rpm.Data) >= 10000) continue;
                FanInfos[i].CurrentRPM = rpm.Data;
            }



        }

        private void SetFanTypeNotArea(string fanName)
        {
            // AIO is decided from the argument, and CPU from the selected fan's label, which is
            // what every caller passes. Anything else, including a label with none of the
            // substrings, becomes VR.
            if (fanName.ToUpper().Contains(AIO))
            {
                FanType = MBFanType.AIO;
            }
            else if (SelectFanInfo.FanSilkName.ToUpper().Contains(CPU) || SelectFanInfo.FanSilkName.ToUpper().Contains(CHA))
            {
                FanType = MBFanType.CPU;
            }
            else
            {
                FanType = MBFanType.VR;
            }
        }


        /// <summary>
        /// Change-notifying holder for a fan's mode (true means curve, false means fixed), its
        /// curve points and a fixed speed percentage. It serves as the edit buffer and as the base
        /// of FanInfo.
        /// </summary>
        public class FanData : Stylet.PropertyChangedBase
        {
            /// <summary>
            /// Defaults to true, so a new buffer or fan starts in curve mode.
            /// </summary>
            private bool fanMode = true;

            public bool FanMode
            {
                get => fanMode;
                set 
                {
                    if(fanMode == value) return;
                    fanMode = value;
                    NotifyOfPropertyChange();
                }
            }

           
            private ObservableCollection<Point> _fansCurve = new ObservableCollection<Point>();


            /// <summary>
            /// Callers clear and refill this collection rather than assigning a new one, so
            /// bindings to the existing instance see the changes.
            /// </summary>
            public ObservableCollection<Point> FansCurve
            {
                get => _fansCurve;
                set
                {
                    if (Equals(_fansCurve, value)) return;
                    _fansCurve = value;
                    NotifyOfPropertyChange();
                }
            }

            /// <summary>
            /// Percentage from 0 to 100 as edited; it is scaled to 0–255 only when sent to the
            /// service.
            /// </summary>
            private int _fixedSpeed;

            public int FixedSpeed
            {
                get => _fixedSpeed;
                set
                {
                    if (_fixedSpeed == value) return;
                    _fixedSpeed = value;
                    NotifyOfPropertyChange();
                }
            }
            

        }

        /// <summary>
        /// 风扇信息
        /// </summary>
        public class FanInfo : FanData
        { 
            /// <summary>
            /// Hardware fan name from the service. It is the key for config entries, RPM readings
            /// and every service call.
            /// </summary>
            private string _fanName;
       

            /// <summary>
            /// 风扇名称
            /// </summary>
            public string FanName
            {
                get => _fanName;
                set
                {
                    if (string.Equals(_fanName, value, StringComparison.Ordinal)) return;
                    _fanName = value;
                    NotifyOfPropertyChange();

                }
            }

            /// <summary>
            /// Label looked up from MBoardName. It is never empty for listed fans, and its
            /// upper-cased text decides the preset family and FanType.
            /// </summary>
            private string _fanSilkName;

            public string FanSilkName
            {
                get => _fanSilkName;
                set
                {
                    if (string.Equals(_fanSilkName, value, StringComparison.Ordinal)) return;
                    _fanSilkName = value;
                        
                    NotifyOfPropertyChange();
                }
            }
            private string _currentRPM;
         
            /// <summary>
            /// Text of the last accepted RPM reading. GetFanRPM updates it, including from the
            /// timer callback.
            /// </summary>
            public string CurrentRPM
            {
                get => _currentRPM;
                set
                {
                    if (string.Equals(_currentRPM, value, StringComparison.Ordinal)) return;
                    _currentRPM = value;
                    NotifyOfPropertyChange();
                }
            }

           
        }
    }
}
