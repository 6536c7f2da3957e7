/*
 * Backs the game-log screen. It keeps the upload and first-show settings in a GameLogConfig, and
 * it starts or stops game recording through NordeTiaLogDispose as system-info and detection
 * messages arrive. It also lists recorded sessions by date. Recording is started with
 * CloseGameRecord and GameState as callbacks: the end of a session refreshes the date list, loads
 * that date's sessions and may upload the finished session to the server. Date lists come from
 * NordeTiaLogDispose, are trimmed to the newest six and are passed to a callback set through Load.
 * Detail queries run on worker tasks, and their callbacks switch to the view's dispatcher before
 * touching bound properties.
 */
#region using

using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.ViewModels.GameLog;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.PresentMon;
using torveNex.DB;
using torveNex.DB.Model;
using torveNex.Hardware.ComputerInfo.HwInfo;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;
using torveNex.Web.nordeTiaServer.GanePP;
using Newtonsoft.Json;
using Stylet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;

#endregion

namespace torveNex.App.ViewModels
{
    /// <summary>
    /// 游戏日志
    /// </summary>
    public class GameLogViewModel : Screen
        , IHandle<GameDetectionEventMessage>
        , IHandle<SystemInfoEventMessage>
        , IHandle<LoginOutEventMessage>
        , IHandle<UserInfoEventMessage>
    {
        private Castle.Core.Logging.ILogger logger;
        private NordeTiaLogDispose nordeTiaLogDispose;
        private IHardwareMonitor _hardwareMonitor;
        private IEventAggregator eventAggregator;
        private IPresentMonCaptureService presentMonCaptureService;
        /// <summary>
        /// A fresh GUID per view-model instance, so each run of the program sends a different id to
        /// AddUserGameExp after a successful upload.
        /// </summary>
        private string deviceId = Guid.NewGuid().ToString();
        private IiGameServerClient iiGameServerClient;
        private IWindowManager windowManager;

        /// <summary>
        /// 彩虹计划内容区域
        /// </summary>
        private IridescencePlanViewModel _IridescencePlanViewModel;
        /// <summary>
        /// 彩虹计划内容区域
        /// </summary>
        public IridescencePlanViewModel IridescencePlanViewModel
        {
            set
            {
                // Equal values return early, so assigning the same panel again raises no change
                // notification.
                if (Equals(_IridescencePlanViewModel, value))
                {
                    return;
                }

                _IridescencePlanViewModel = value;
                NotifyOfPropertyChange();
            }
            get { return _IridescencePlanViewModel; }
        }
        public GameLogViewModel(IWindowManager windowManager,
                                Castle.Core.Logging.ILoggerFactory logFactory,
                                NordeTiaLogDispose nordeTiaLogDispose,
                                IEventAggregator eventAggregator,
                                IHardwareMonitor _hardwareMonitor,
                                IPresentMonCaptureService presentMonCaptureService,
                                IiGameServerClient iiGameServerClient,
                                IConfigManagerFactory configManagerFactory,
                                IConfigManager<GameLogConfig> configManager,
                                ISmartMonitorController monitorController)
        {
            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;
            this._hardwareMonitor = _hardwareMonitor;
            this.iiGameServerClient = iiGameServerClient;
            this.configManager = configManager;
            this.monitorController = monitorController;

            // Subscribing in the constructor means messages can reach the Handle methods before
            // OnViewLoaded has run InitConfig, so those handlers may see the default field values
            // rather than the saved ones.
            eventAggregator.Subscribe(this);

            //获得日志
            logger = logFactory.Create(GetType());

            this.nordeTiaLogDispose = nordeTiaLogDispose;
            this.presentMonCaptureService = presentMonCaptureService;

            // The plan panel raises CloseIridescencePlan when it is dismissed, and the handler
            // below uses that event to clear the first-show flag.
            IridescencePlanViewModel = new IridescencePlanViewModel();
            IridescencePlanViewModel.CloseIridescencePlan += IridescencePlanViewModel_CloseIridescencePlan;
        }

        private void IridescencePlanViewModel_CloseIridescencePlan(object sender, RoutedEventArgs e)
        {
            // Only the first close is persisted. The flag goes false and is saved, so Show stops
            // opening the panel on its own during later visits.
            if (IsFirstShowIridescencePlan)
            {
                IsFirstShowIridescencePlan = false;
                SaveConfig();
            }
        }
        private bool Loaded = false;
        private readonly ISmartMonitorController monitorController;
        private IConfigManager<GameLogConfig> configManager;
        protected override void OnViewLoaded()
        {
            // The Loaded flag lets the saved config be read only once, so later in-memory changes
            // are not overwritten if the view loads again.
            if (!Loaded)
            {
                InitConfig();
                Loaded = true;
            }
        }
        #region 属性绑定

        /// <summary>
        /// 是否上传游戏日志
        /// </summary>
        private bool _IsUploadGameData = false;
        /// <summary>
        /// 是否上传游戏日志
        /// </summary>
        public bool IsUploadGameData
        {
            get { return _IsUploadGameData; }
            set
            {
                // Equal values return early, so bindings are notified only on a real change.
                if (_IsUploadGameData == value)
                {
                    return;
                }

                _IsUploadGameData = value;
                NotifyOfPropertyChange();

            }
        }


        /// <summary>
        /// 是否是第一次展开彩虹计划
        /// </summary>
        private bool _IsFirstShowIridescencePlan = true;
        /// <summary>
        /// 是否是第一次展开彩虹计划
        /// </summary>
        public bool IsFirstShowIridescencePlan
        {
            get { return _IsFirstShowIridescencePlan; }
            set
            {
                if (_IsFirstShowIridescencePlan == value)
                {
                    return;
                }

                _IsFirstShowIridescencePlan = value;
                NotifyOfPropertyChange();

            }
        }

        /// <summary>
        /// 用户手机号
        /// </summary>
        private string _Phone;
        /// <summary>
        /// 用户手机号
        /// </summary>
        private string Phone
        {
            get { return _Phone; }
            set
            {
                // Compared ordinally, so phone numbers that differ only by case or culture rules
                // still count as different.
                if (string.Equals(_Phone, value, StringComparison.Ordinal))
                {
                    return;
                }

                _Phone = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion
        #region  初始化

        private void InitConfig()
        {
            // Reads the three persisted values, then pushes the upload switch to
            // NordeTiaLogDispose so recording starts with the saved upload choice.
            IsFirstShowIridescencePlan = configManager.Config.IsFirstShowIridescencePlan;
            IsUploadGameData = configManager.Config.IsUploadGameData;
            Phone = configManager.Config.Phone;
            nordeTiaLogDispose.SetUpload(IsUploadGameData);
        }
        #endregion

        #region  保存配置

        private void SaveConfig()
        {
            // Copies the in-memory values into the config object before SaveConfig persists them.
            // Callers that change one of these values must call this for the change to survive a
            // restart.
            configManager.Config.IsFirstShowIridescencePlan = IsFirstShowIridescencePlan;
            configManager.Config.IsUploadGameData = IsUploadGameData;
            configManager.Config.Phone = Phone;
            configManager.SaveConfig();

        }
        #endregion

        #region 彩虹计划打开时页面展开

        /// <summary>
        /// 彩虹计划打开时页面展开
        /// </summary>
        public void Show()
        {
            // Opens the plan panel automatically only while the first-show flag is still set.
            // ShowIridescencePlan opens it every time and also turns on the experience part.
            if (IsFirstShowIridescencePlan)
            {
                IridescencePlanViewModel.IsShowIdescencePlan = true;
            }
        }

        #endregion

        #region 打开彩虹计划
        /// <summary>
        /// 打开彩虹计划
        /// </summary>
        public void ShowIridescencePlan()
        {
            IridescencePlanViewModel.IsShowIdescencePlan = true;
            IridescencePlanViewModel.IsShowExperience = true;
        }

        #endregion

        #region 检查上传游戏日志和用户是否登录

        public void CheckUpload()
        {
            // A null ConstConfig.UserDto means no user is logged in. Upload is then forced off and
            // a message box is shown, while a logged-in user keeps the value the toggle set.
            if (ConstConfig.UserDto == null)
            {
                IsUploadGameData = false;
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.IridescencePlan_BS0012, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430);
            }
            // Applied and saved in both branches, so a logged-in user's choice is persisted as
            // well.
            nordeTiaLogDispose.SetUpload(IsUploadGameData);
            SaveConfig();

        }
        #endregion

        #region 游戏日志数据

        private List<DataTimeInfo> _DataTimeInfos;
        public List<DataTimeInfo> DataTimeInfos
        {
            set
            {
                if (Equals(_DataTimeInfos, value))
                {
                    return;
                }
                _DataTimeInfos = value;
                NotifyOfPropertyChange();
            }
            get { return _DataTimeInfos; }
        }
      
        private List<DataTimeInfo> _AllDataTimeInfos;
        public List<DataTimeInfo> AllDataTimeInfos
        {
            set
            {
                if (Equals(_AllDataTimeInfos, value))
                {
                    return;
                }
                _AllDataTimeInfos = value;
                NotifyOfPropertyChange();
            }
            get { return _AllDataTimeInfos; }
        }

        private DataTimeInfo _DataTimeInfoed;
        public DataTimeInfo DataTimeInfoed
        {
            set
            {
                if (Equals(_DataTimeInfoed, value))
                {
                    return;
                }
                _DataTimeInfoed = value;
                NotifyOfPropertyChange();
            }
            get { return _DataTimeInfoed; }
        }

        /// <summary>
        /// Set by Load. GetDate and LoadDate call it without a null check, so Load must run before
        /// either of them. It receives null when there are no dates, and otherwise the list of
        /// every date.
        /// </summary>
        private GetDateTimeCallBackFunc CallBackFunc;
        public void Load(GetDateTimeCallBackFunc CallBackFunc)
        {
            this.CallBackFunc = CallBackFunc;
        }

        private bool _IsShowTitle = false;
        public bool IsShowTitle
        {
            set
            {
                if (Equals(_IsShowTitle, value))
                {
                    return;
                }
                _IsShowTitle = value;
                NotifyOfPropertyChange();
            }
            get { return _IsShowTitle; }
        }


        private bool _Loading = false;
        public bool Loading
        {
            set
            {
                if (Equals(_Loading, value))
                {
                    return;
                }
                _Loading = value;
                NotifyOfPropertyChange();
            }
            get { return _Loading; }
        }


        public void GetDate()
        {
            List<DataTimeInfo> DataTimeInfos = nordeTiaLogDispose.GetGameDate();
            // A null or empty result hides the title and reports null to the callback, and it
            // leaves the previously held lists as they were.
            if (DataTimeInfos == null || DataTimeInfos.Count == 0)
            {
                IsShowTitle = false;
                CallBackFunc(null);
                return;
            }
            AllDataTimeInfos = DataTimeInfos;
            // Example: 10 dates come back. All 10 go to AllDataTimeInfos and to the callback,
            // while the visible list keeps only the last 6, taken from index 4 through 9.
            if (DataTimeInfos.Count > MaxDateCount)
            {
                // Uses 6 directly, the same value MaxDateCount starts with, so the tail of six
                // entries is kept.
                DataTimeInfo[] array = new DataTimeInfo[6];
                DataTimeInfos.CopyTo(DataTimeInfos.Count - 6, array, 0, 6);
                this.DataTimeInfos = array.ToList();
            }
            else
            {
                this.DataTimeInfos = DataTimeInfos;
            }


            if (AllDataTimeInfos.Count > 0)
            {
                // dateTimes1 is cleared and refilled in place, and the same list object is handed
                // to the callback, so anyone holding it sees later refills too.
                dateTimes1.Clear();
                foreach (DataTimeInfo item in AllDataTimeInfos)
                {
                    dateTimes1.Add(item.DateTime);
                }
                CallBackFunc(dateTimes1);
            }
            // DataTimeInfos here is the local full list, so dateTimes receives every date. Its
            // last element is also the last element of the trimmed list, so the newest date
            // becomes the selection.
            if (DataTimeInfos.Count > 0)
            {
                dateTimes.Clear();
                foreach (DataTimeInfo item in DataTimeInfos)
                {
                    dateTimes.Add(item.DateTime);
                }
                // Mirroring the selected entry's date into SelectedDate makes
                // SelectDataTimeInfoedToDate return early, because it compares the two before
                // reloading.
                DataTimeInfoed = DataTimeInfos.Last();
                SelectedDate = DataTimeInfoed.DateTime;
            }
            IsShowTitle = true;
        }

        /// <summary>
        /// LoadDate does its full work only on its first call. Later calls only report whether
        /// dates are known.
        /// </summary>
        private bool Init = false;
        public bool LoadDate()
        {
            if (!Init)
            {
                Init = true;
                List<DataTimeInfo> DataTimeInfos = nordeTiaLogDispose.GetGameDate();
                if (DataTimeInfos == null || DataTimeInfos.Count == 0)
                {
                    CallBackFunc(null);
                    IsShowTitle = false;
                    return false;
                }


                AllDataTimeInfos = DataTimeInfos;
                if (DataTimeInfos.Count > MaxDateCount)
                {
                    // Same trimming as GetDate. For example, 9 dates copy from index 3, keeping
                    // the newest MaxDateCount entries.
                    DataTimeInfo[] array = new DataTimeInfo[MaxDateCount];
                    DataTimeInfos.CopyTo(DataTimeInfos.Count - MaxDateCount, array, 0, MaxDateCount);
                    this.DataTimeInfos = array.ToList();
                }
                else
                {
                    this.DataTimeInfos = DataTimeInfos;
                }

                if (AllDataTimeInfos.Count > 0)
                {
                    dateTimes1.Clear();
                    foreach (DataTimeInfo item in AllDataTimeInfos)
                    {
                        dateTimes1.Add(item.DateTime);
                    }
                    CallBackFunc(dateTimes1);
                }

                if (DataTimeInfos.Count > 0)
                {
                    dateTimes.Clear();
                    // The trimmed list is walked inside the view's dispatcher, so View must be
                    // attached when LoadDate first runs. Invoke waits for the UI thread before
                    // IsShowTitle is set.
                    View.Dispatcher.Invoke(() =>
                    {
                        foreach (DataTimeInfo item in this.DataTimeInfos)
                        {
                            dateTimes.Add(item.DateTime);
                        }
                        DataTimeInfoed = this.DataTimeInfos.Last();
                        SelectedDate = DataTimeInfoed.DateTime;
                    });
                }
                IsShowTitle = true;
                return true;
            }
            else
            {
                // Repeat calls answer from dateTimes1, which GetDate also refills, so the answer
                // follows the latest GetDate rather than the first load.
                if (dateTimes1 != null && dateTimes1.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion
        #region  选择的日期
        /// <summary>
        /// 选择的日期
        /// </summary>
        private DateTime _SelectedDate;
        /// <summary>
        /// 选择的日期
        /// </summary>
        public DateTime SelectedDate
        {
            get { return _SelectedDate; }
            set
            {
                if (DateTime.Equals(_SelectedDate, value))
                {
                    return;
                }

                _SelectedDate = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion
        #region 关闭游戏记录

        /// <summary>
        /// Passed to StartRecord as the session-end callback. GetDate runs on the UI thread first,
        /// so DataTimeInfoed below already points at the newest date when its sessions are fetched.
        /// </summary>
        public void CloseGameRecord(GameDetailedInfo GameDetailedInfo)
        {
            View.Dispatcher.Invoke(() =>
            {
                GetDate();
            });
            if (DataTimeInfoed != null)
            {
                // The newest date's sessions load on a worker task.
                // GetGameDetailedInfosToGameClose receives them and marks the last one checked.
                Task.Run(() =>
                {
                    nordeTiaLogDispose.GetGameDetailedInfoToDateTime(DataTimeInfoed.DateTime, GetGameDetailedInfosToGameClose);
                });
            }

            //上传游戏数据
            if (IsUploadGameData)
            {
                // If the user has logged out, the toggle goes off. The upload task still starts,
                // and UploadingGameLogs then returns at its own UserDto check.
                if (ConstConfig.UserDto == null)
                {
                    IsUploadGameData = false;
                }

                Task.Run(() =>
                {
                    UploadingGameLogs(GameDetailedInfo);
                });
            }

            // Clears the recording input on the monitor controller, which GameState also does when
            // it sees a close event.
            monitorController.UpdateInput("IsStartGameRecord", false);
        }

        /// <summary>
        /// Declared async void, so callers cannot await it or see its failures. Any exception from
        /// building or sending the report lands in the catch at the end, and that session is not
        /// uploaded.
        /// </summary>
        private async void UploadingGameLogs(GameDetailedInfo GameDetailedInfo)
        {
            // Returns without sending when the report, the hardware info or the logged-in user is
            // missing. The CPU and graphics-card names are checked next, so a snapshot lacking
            // either is not sent.
            if (GameDetailedInfo == null || GameDetailedInfo.GameReportInfo == null
                || ConstConfig.UserDto == null
                || GameDetailedInfo.HardwareConfigInfo == null)
            {
                return;
            }
            try
            {
                if (string.IsNullOrEmpty(GameDetailedInfo.HardwareConfigInfo.CPUName) || string.IsNullOrEmpty(GameDetailedInfo.HardwareConfigInfo.GraphicsCardName))
                {
                    return;
                }
                //创建用户游戏日志
                UserGameDto userGameDto = new UserGameDto();
                userGameDto.UserId = ConstConfig.UserDto.UserId;
                userGameDto.NickName = ConstConfig.UserDto.NickName;
                userGameDto.GameName = GameDetailedInfo.GameInfo.GameName;
                userGameDto.GameProcess = GameDetailedInfo.GameInfo.GameProcess;
                // Convert.ToDateTime throws on values it cannot convert, and the catch below then
                // ends the upload.
                userGameDto.StartTime = Convert.ToDateTime(GameDetailedInfo.GameInfo.CreateTime);


                userGameDto.EndTime = Convert.ToDateTime(GameDetailedInfo.GameInfo.EndTime);
                UserGameHardwareConfigDto userGameHardwareConfigDto = new UserGameHardwareConfigDto();
                userGameHardwareConfigDto.SystemName = GameDetailedInfo.HardwareConfigInfo.SystemName;
                userGameHardwareConfigDto.SystemVersions = GameDetailedInfo.HardwareConfigInfo.SystemVersions;
                userGameHardwareConfigDto.CPUName = GameDetailedInfo.HardwareConfigInfo.CPUName;
                userGameHardwareConfigDto.DramSeries = GameDetailedInfo.HardwareConfigInfo.DramSeries;
                // Numeric hardware values travel as text produced by ToString, with no rounding or
                // unit change here.
                userGameHardwareConfigDto.TotalMemory = GameDetailedInfo.HardwareConfigInfo.TotalMemory.ToString();
                userGameHardwareConfigDto.MemoryManufacturer = GameDetailedInfo.HardwareConfigInfo.MemoryManufacturer;
                userGameHardwareConfigDto.DIMMCount = GameDetailedInfo.HardwareConfigInfo.DIMMCount.ToString();
                userGameHardwareConfigDto.ConfiguredClockSpeed = GameDetailedInfo.HardwareConfigInfo.ConfiguredClockSpeed;
                userGameHardwareConfigDto.SMBIOSMemoryType = GameDetailedInfo.HardwareConfigInfo.SMBIOSMemoryType;
                userGameHardwareConfigDto.GraphicsCardName = GameDetailedInfo.HardwareConfigInfo.GraphicsCardName;
                userGameHardwareConfigDto.NVCardSeries = GameDetailedInfo.HardwareConfigInfo.NVCardSeries;
                userGameHardwareConfigDto.NVCardManufacturer = GameDetailedInfo.HardwareConfigInfo.NVCardManufacturer;
                userGameHardwareConfigDto.VideoMemory = GameDetailedInfo.HardwareConfigInfo.VideoMemory.ToString();
                userGameHardwareConfigDto.Manufacturer = GameDetailedInfo.HardwareConfigInfo.Manufacturer;
                userGameHardwareConfigDto.DisplayName = GameDetailedInfo.HardwareConfigInfo.DisplayName;
                userGameHardwareConfigDto.ResolutionRatioX = GameDetailedInfo.HardwareConfigInfo.ResolutionRatioX.ToString();
                userGameHardwareConfigDto.ResolutionRatioY = GameDetailedInfo.HardwareConfigInfo.ResolutionRatioY.ToString();
                userGameHardwareConfigDto.CurrentRefreshRate = GameDetailedInfo.HardwareConfigInfo.CurrentRefreshRate;
                userGameHardwareConfigDto.DiskName = GameDetailedInfo.HardwareConfigInfo.DiskName;
                userGameHardwareConfigDto.DiskSize = GameDetailedInfo.HardwareConfigInfo.DiskSize.ToString();
                userGameDto.UserGameHardwareConfig = userGameHardwareConfigDto;
                UserGameReportDto userGameReportDto = new UserGameReportDto();
                // Every report statistic is sent as text, with its maximum, minimum and mean
                // copied exactly as the report computed them.
                userGameReportDto.FPSMax = GameDetailedInfo.GameReportInfo.FPSMax.ToString();
                userGameReportDto.FPSMin = GameDetailedInfo.GameReportInfo.FPSMin.ToString();
                userGameReportDto.FPSMean = GameDetailedInfo.GameReportInfo.FPSMean.ToString();
                userGameReportDto.CPUMax = GameDetailedInfo.GameReportInfo.CPUMax.ToString();
                userGameReportDto.CPUMin = GameDetailedInfo.GameReportInfo.CPUMin.ToString();
                userGameReportDto.CPUMean = GameDetailedInfo.GameReportInfo.CPUMean.ToString();
                userGameReportDto.CPUTemMax = GameDetailedInfo.GameReportInfo.CPUTemMax.ToString();
                userGameReportDto.CPUTemMin = GameDetailedInfo.GameReportInfo.CPUTemMin.ToString();
                userGameReportDto.CPUTemMean = GameDetailedInfo.GameReportInfo.CPUTemMean.ToString();
                userGameReportDto.GPUMax = GameDetailedInfo.GameReportInfo.GPUMax.ToString();
                userGameReportDto.GPUMin = GameDetailedInfo.GameReportInfo.GPUMin.ToString();
                userGameReportDto.GPUMean = GameDetailedInfo.GameReportInfo.GPUMean.ToString();
                userGameReportDto.GPUTemMax = GameDetailedInfo.GameReportInfo.GPUTemMax.ToString();
                userGameReportDto.GPUTemMin = GameDetailedInfo.GameReportInfo.GPUTemMin.ToString();
                userGameReportDto.GPUTemMean = GameDetailedInfo.GameReportInfo.GPUTemMean.ToString();
                userGameReportDto.GPUMemoryMax = GameDetailedInfo.GameReportInfo.GPUMemoryMax.ToString();
                userGameReportDto.GPUMemoryMin = GameDetailedInfo.GameReportInfo.GPUMemoryMin.ToString();
                userGameReportDto.GPUMemoryMean = GameDetailedInfo.GameReportInfo.GPUMemoryMean.ToString();
                userGameReportDto.RAMMax = GameDetailedInfo.GameReportInfo.RAMMax.ToString();

                userGameReportDto.RAMMin = GameDetailedInfo.GameReportInfo.RAMMin.ToString();
                userGameReportDto.RAMMean = GameDetailedInfo.GameReportInfo.RAMMean.ToString();
                userGameReportDto.MemoryUsed = GameDetailedInfo.GameReportInfo.MemoryUsed.ToString();
                userGameReportDto.MemoryFootprint = GameDetailedInfo.GameReportInfo.MemoryFootprint.ToString();


                userGameDto.UserGameReport = userGameReportDto;

                // Success needs a non-null response with Code 0 and Success set to true, and only
                // then is experience requested.
                var responseInfo = await iiGameServerClient.UploadingGameLogs(userGameDto);
                if (responseInfo != null && responseInfo.Code == 0 && responseInfo.Success)
                {
                    if (ConstConfig.UserDto != null && !string.IsNullOrEmpty(ConstConfig.UserDto.Phone))
                    {
                        // Users whose LoginWay equals the email login value are identified by
                        // UserId, everyone else by Phone. The check above still requires a
                        // non-empty Phone in both cases.
                        string phone = ConstConfig.UserDto.LoginWay == "邮箱" ? ConstConfig.UserDto.UserId : ConstConfig.UserDto.Phone;
                        var responseInfo1 = await iiGameServerClient.AddUserGameExp("torveNex", phone, deviceId);
                        if (responseInfo1 != null && responseInfo1.Code == 0 && responseInfo1.Success && responseInfo1.Data != null)
                        {
                            UserInfoEventMessage UserInfoEventMessage = new UserInfoEventMessage();
                            // Publishing the updated user also reaches this class through
                            // Handle(UserInfoEventMessage), which may turn upload on and store the
                            // phone.
                            eventAggregator.Publish(new UserInfoEventMessage() { UserDto = responseInfo1.Data });
                        }
                    }

                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

        /// <summary>
        /// 游戏日志信息
        /// </summary>
        private List<GameDetailedInfo> _GameDetailedInfos;

        /// <summary>
        /// 游戏日志信息
        /// </summary>
        public List<GameDetailedInfo> GameDetailedInfos
        {
            get { return _GameDetailedInfos; }
            set
            {
                if (Equals(_GameDetailedInfos, value))
                {
                    return;
                }

                _GameDetailedInfos = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// 根据选中的游戏日志日期记录获得游戏日志信息
        /// </summary>
        public void SelectDataTimeInfoed()
        {
            // Acts only when a date entry is selected. The date is stored in SelectedDateTime so
            // that later reloads can find the same entry again.
            if (DataTimeInfoed != null)
            {
                SelectedDateTime = DataTimeInfoed.DateTime;
                Task.Run(() =>
                {
                    // Loading is raised from the worker task and cleared in GetGameDetailedInfos
                    // on the UI thread.
                    Loading = true;
                    nordeTiaLogDispose.GetGameDetailedInfoToDateTime(DataTimeInfoed.DateTime, GetGameDetailedInfos);
                });

            }
        }

        public void SelectDataTimeInfoedToDate()
        {
            if (DataTimeInfoed == null)
            {
                return;
            }
            // Equal ticks mean the picked date is already the selected entry, so no reload
            // happens. This also stops the loop when GetDate or the date callback set SelectedDate
            // themselves.
            if (SelectedDate.Ticks == DataTimeInfoed.DateTime.Ticks)
            {
                return;
            }
            if (DataTimeInfoed != null)
            {
                Task.Run(() =>
                {
                    Loading = true;
                    // SelectedDateTime is set before the query so that GetGameDetailedInfosToDate
                    // can reselect the matching entry when results arrive.
                    SelectedDateTime = SelectedDate;
                    nordeTiaLogDispose.GetGameDetailedInfoToDateTime(SelectedDate, GetGameDetailedInfosToDate);
                });

            }
        }

        /// <summary>
        /// Callback for GetGameDetailedInfoToDateTime, which is started from a worker task. Every
        /// bound property is set inside Dispatcher.Invoke.
        /// </summary>
        public void GetGameDetailedInfos(List<GameDetailedInfo> gameDetailedInfos)
        {
            View.Dispatcher.Invoke(() =>
            {
                Loading = false;
                this.GameDetailedInfos = gameDetailedInfos;
                GetGameLoge(this.GameDetailedInfos);
            });
        }

        public void GetGameDetailedInfosToDate(List<GameDetailedInfo> gameDetailedInfos)
        {
            View.Dispatcher.Invoke(() =>
            {
                Loading = false;
                this.GameDetailedInfos = gameDetailedInfos;
                GetGameLoge(this.GameDetailedInfos);

                // After the sessions are shown, the date strip is rebuilt around SelectedDate. A
                // null result keeps the old strip.
                List<DataTimeInfo> DataTimeInfos = nordeTiaLogDispose.GetGameDate(SelectedDate);

                if (DataTimeInfos == null)
                {
                    return;
                }
                // More than MaxDateCount entries are cut down to the last MaxDateCount entries, as
                // in LoadDate.
                if (DataTimeInfos.Count > MaxDateCount)
                {
                    DataTimeInfo[] array = new DataTimeInfo[MaxDateCount];
                    DataTimeInfos.CopyTo(DataTimeInfos.Count - MaxDateCount, array, 0, MaxDateCount);
                    this.DataTimeInfos = array.ToList();
                }
                else
                {
                    this.DataTimeInfos = DataTimeInfos;
                }
                if (this.DataTimeInfos.Count > 0)
                {
                    dateTimes.Clear();
                    foreach (DataTimeInfo item in this.DataTimeInfos)
                    {
                        dateTimes.Add(item.DateTime);
                    }
                    // Reselects the entry whose date equals SelectedDateTime exactly. If none
                    // matches, DataTimeInfoed becomes null and SelectDataTimeInfoed does nothing
                    // until a new pick is made.
                    DataTimeInfoed = this.DataTimeInfos.Where(d => d.DateTime == SelectedDateTime).FirstOrDefault();
                    SelectedDate = SelectedDateTime;
                }
            });
        }
        /// <summary>
        /// Cap on the number of dates shown at once.
        /// </summary>
        int MaxDateCount = 6;
        /// <summary>
        /// dateTimes mirrors the listed dates, while dateTimes1 holds every date and is the list
        /// handed to the callback.
        /// </summary>
        List<DateTime> dateTimes = new List<DateTime>();
        List<DateTime> dateTimes1 = new List<DateTime>();
        /// <summary>
        /// The date most recently requested, which the date callback uses to find the matching
        /// entry.
        /// </summary>
        DateTime SelectedDateTime = DateTime.Now;
        public void GetGameDetailedInfosToGameClose(List<GameDetailedInfo> gameDetailedInfos)
        {
            View.Dispatcher.Invoke(() =>
            {
                this.GameDetailedInfos = gameDetailedInfos;
                GetGameLoge(this.GameDetailedInfos);
                // After a game closes, the newest session, last in the list, is marked checked.
                if (this.GameDetailedInfos.Count > 0)
                {
                    this.GameDetailedInfos.Last().IsChecked = true;
                }
            });
        }

        /// <summary>
        /// Set in GameState at game start and read again at game close, so the pet is asked to
        /// return only if it was running when the game began.
        /// </summary>
        private bool IsRunVPet = false;
        /// <summary>
        /// 虚拟宠物进程名字
        /// </summary>
        private string AppName = "IGCVPet";
        /// <summary>
        /// 虚拟宠物文件位置
        /// </summary>
        private string VPetFilePath = Directory.GetCurrentDirectory() + "\\Plugin\\iGCVPet\\IGCVPet.exe";

        private async Task<int> GetGameGatherList()
        {
            // GameGatherList is set only on a successful response. On failure it stays null, and
            // the next start of recording tries the fetch again. The return value is always 0.
            var responseInfo = await iiGameServerClient.GetCheckGameList();
            if (responseInfo != null && responseInfo.Code == 0 && responseInfo.Success)
            {
                GameGatherList = responseInfo.Data;
            }
            return 0;
        }

        public void GameState(GameStateInfo GameState)
        {
            if (GameState != null)
            {

                if (GameState.StartGame)
                {
                    monitorController.UpdateInput("IsStartGameRecord", true);

                    IsRunVPet = false;
                    // The loop only records whether any process named AppName exists. When one
                    // does, a CloseVPetEventMessage asks for the pet to close while the game runs.
                    Process[] processes = Process.GetProcessesByName(AppName);
                    foreach (Process proc in processes)
                    {
                        IsRunVPet = true;
                    }

                    if (IsRunVPet)
                    {
                        eventAggregator.Publish(new CloseVPetEventMessage() { Close = true });
                    }
                }

                // A close event clears the recording input, and it sends Close false only if the
                // pet was seen at the last start.
                if (GameState.CloseGame)
                {
                    monitorController.UpdateInput("IsStartGameRecord", false);
                    if (IsRunVPet)
                    {
                        eventAggregator.Publish(new CloseVPetEventMessage() { Close = false });
                    }
                }
            }
        }

        /// <summary>
        /// 游戏平台信息
        /// </summary>
        private List<GameDto> GameGatherList;
        /// <summary>
        /// 获得游戏图标
        /// </summary>
        /// <param name="gameDetailedInfos"></param>
        private void GetGameLoge(List<GameDetailedInfo> gameDetailedInfos)
        {
            foreach (var item in gameDetailedInfos)
            {
                if (GameGatherList != null)
                {
                    // The first entry whose GameNameEn appears inside the game's name wins,
                    // compared case-sensitively. For example, a GameName of "X Game Remastered"
                    // matches a GameNameEn of "X Game" and takes its logo. Without a loaded
                    // GameGatherList, no logo is set.
                    var GameInfo = GameGatherList.Where(g => item.GameInfo.GameName.Contains(g.GameNameEn)).FirstOrDefault();
                    if (GameInfo != null)
                    {
                        item.GameInfo.GameLogo = GameInfo.Logo;
                    }
                }
            }
        }

        /// <summary>
        /// 硬件配置信息
        /// </summary>
        private HardwareConfigInfo HardwareConfigInfo;
        /// <summary>
        /// 当前开关状态
        /// </summary>
        private bool IsOpen = true;

        /// <summary>
        /// The hardware snapshot built here is reused by every later StartRecord call.
        /// Handle(GameDetectionEventMessage) acts only once this snapshot exists.
        /// </summary>
        public async void Handle(SystemInfoEventMessage message)
        {
            if (message != null && message.SystemInfo != null)
            {
                SystemInfo SystemInfo = message.SystemInfo;
                HardwareConfigInfo = new HardwareConfigInfo();
                HardwareConfigInfo.Manufacturer = SystemInfo.MainboardName;
                HardwareConfigInfo.CPUName = SystemInfo.CPUName;
                HardwareConfigInfo.DiskName = SystemInfo.DiskName;
                HardwareConfigInfo.DiskSize = SystemInfo.DiskSize;
                HardwareConfigInfo.DisplayName = SystemInfo.DisplayName;
                HardwareConfigInfo.ResolutionRatioX = SystemInfo.ResolutionRatioX;
                HardwareConfigInfo.ResolutionRatioY = SystemInfo.ResolutionRatioY;
                HardwareConfigInfo.CurrentRefreshRate = SystemInfo.CurrentRefreshRate;
                HardwareConfigInfo.MemoryManufacturer = SystemInfo.MemoryManufacturer;
                HardwareConfigInfo.DIMMCount = SystemInfo.DIMMCount;
                HardwareConfigInfo.DramSeries = SystemInfo.DramSeries;
                HardwareConfigInfo.TotalMemory = SystemInfo.TotalMemory;
                HardwareConfigInfo.ConfiguredClockSpeed = SystemInfo.ConfiguredClockSpeed.ToString();
                HardwareConfigInfo.GraphicsCardName = SystemInfo.GraphicsCardName;
                HardwareConfigInfo.NVCardSeries = SystemInfo.NVCardSeries;
                HardwareConfigInfo.NVCardManufacturer = SystemInfo.NVCardManufacturer;
                HardwareConfigInfo.SystemName = SystemInfo.SystemName;
                HardwareConfigInfo.SystemVersions = SystemInfo.SystemVersions;
                // TotalMemory is assigned again, rounded to a whole number, and replaces the raw
                // value set above.
                HardwareConfigInfo.TotalMemory = Math.Round(SystemInfo.TotalMemory, 0);
                HardwareConfigInfo.VideoMemory = SystemInfo.VideoMemory;
                if (IsOpen)
                {
                    // Capture starts before the game list is fetched. Because of the await,
                    // StartRecord runs only after the fetch ends, with a null list if the fetch
                    // failed.
                    presentMonCaptureService.StartCaptureService();

                    if (GameGatherList == null)
                    {
                        //从服务器获取游戏信息
                        await GetGameGatherList();
                    }
                    // CloseGameRecord and GameState are handed over as callbacks, so session end
                    // and game start or stop come back into this class.
                    nordeTiaLogDispose.StartRecord(HardwareConfigInfo, CloseGameRecord, GameState, GameGatherList);

                }
                else
                {
                    nordeTiaLogDispose.StopRecord();
                }
            }
        }

        public async void Handle(GameDetectionEventMessage message)
        {
            if (message != null)
            {
                // IsOpen is stored even before any hardware info exists, so the switch takes
                // effect when the first system-info message arrives.
                IsOpen = message.IsOpen;
                if (HardwareConfigInfo != null)
                {
                    if (IsOpen)
                    {
                        presentMonCaptureService.StartCaptureService();

                        if (GameGatherList==null)
                        {
                            //从服务器获取游戏信息
                            await GetGameGatherList();
                        }
                        nordeTiaLogDispose.StartRecord(HardwareConfigInfo, CloseGameRecord, GameState, GameGatherList);

                    }
                    else
                    {
                        nordeTiaLogDispose.StopRecord();
                        // Capture is shared with other features. It is stopped only when neither
                        // the game-log flag nor the OSD flag in ConstConfig is set.
                        if (!ConstConfig.IsOpenGameLog && !ConstConfig.IsOpenOSD)
                        {
                            presentMonCaptureService.StopCaptureService();
                        }
                    }
                }
            }
        }


        public void Handle(LoginOutEventMessage message)
        {

            // On logout, upload goes off and the stored phone is cleared, so the next login turns
            // upload back on through Handle(UserInfoEventMessage).
            if (ConstConfig.UserDto == null)
            {
                IsUploadGameData = false;
                Phone = "";
            }
            // Applied and saved even when a user is still present, so the current state is
            // persisted either way.
            nordeTiaLogDispose.SetUpload(IsUploadGameData);
            SaveConfig();
        }

        public void Handle(UserInfoEventMessage message)
        {
            if (message != null && message.UserDto != null && !string.IsNullOrEmpty(message.UserDto.Phone))
            {
                // Upload is turned on automatically only when the phone differs from the stored
                // one. Repeat messages for the same user leave a manual opt-out in place.
                if (string.IsNullOrEmpty(Phone) || Phone != message.UserDto.Phone)
                {
                    IsUploadGameData = true;
                    Phone = message.UserDto.Phone;
                    nordeTiaLogDispose.SetUpload(IsUploadGameData);
                    SaveConfig();
                }
            }
        }
    }
}
