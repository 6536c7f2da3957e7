/*
 * Board fan page, shown from the home page when the board's fan service exists. It lists the fans
 * that the board's profile names (MBFanSensorHelper), and applies one of four modes to all of
 * them through the fan service: the Mute, General and FullLoad presets of MBFanConfing, each fan
 * taking the AIO, CPU/chassis or VR curve by its silk name, or Custom, where every fan keeps its
 * own saved curve or fixed speed. The fan service writes only while UseAppFanControl is on; the
 * page's switch turns it on or hands the fans back to the BIOS. The mode and the custom settings
 * are saved in MBFanConfing, and a timer shows the selected fan's operating point and each fan's
 * RPM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Castle.Core.Logging;
using dravoLia.Lite.Service;
using dravoLia.Lite.ViewModels.MessageBox;
using Stylet;
using torveNex;
using torveNex.ConfigManager;
using torveNex.Contracts.MBFan;
using torveNex.Hardware.ComputerInfo;
using MBFanMode = evreNia.Contracts.MBFan.MBFanMode;
using MBPoint = evreNia.Contracts.MBFan.Point;

namespace dravoLia.Lite.ViewModels.HomePage
{
    public class MBFanCtrlViewModel : Screen
    {
        /// <summary>
        /// 点击返回主菜单
        /// </summary>
        public Action GetBack;

        private const string AIO = "AIO";
        private const string CPU = "CPU";
        private const string CHA = "CHA";
        private const string VR = "VR";

        private readonly IMBFanAPIService MBFanAPIService;
        private readonly IConfigManager<MBFanConfing> configManager;
        private readonly IWindowManager windowManager;
        private readonly ILogger logger;
        /// <summary>
        /// 实时获取风扇点位和转速
        /// </summary>
        private readonly System.Timers.Timer timer = new System.Timers.Timer(2000);
        private bool Init;

        public MBFanCtrlViewModel(ILoggerFactory loggerFactory, IConfigManagerFactory configManagerFactory, IWindowManager windowManager, ILiteService liteService)
        {
            logger = loggerFactory.Create(GetType());
            MBFanAPIService = liteService.GetMBFanAPIService();
            configManager = configManagerFactory.CreateConfigManager<MBFanConfing>(SpecialPath.GetConfigPath<MBFanConfing>(""));
            this.windowManager = windowManager;
            MBoardName = Utils.Utils.GetMBoardInfo().Product;
            timer.Elapsed += (s, e) => Timer_Elapsed();
        }

        #region 界面绑定属性
        private BindableCollection<FanInfo> _fanInfos = new BindableCollection<FanInfo>();
        public BindableCollection<FanInfo> FanInfos
        {
            get => _fanInfos;
            set
            {
                if (Equals(_fanInfos, value)) return;
                _fanInfos = value;
                OnPropertyChanged(nameof(FanInfos));
            }
        }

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
        /// 选中风扇的临时数据: what the page shows and edits before it is saved
        /// </summary>
        public FanData TempFanData { get; } = new FanData();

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

        private int _selectedModelIndex;
        /// <summary>
        /// 风扇设置模式: 0 Mute, 1 General, 2 FullLoad, 3 Custom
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

        private int _selectedIndex;
        /// <summary>
        /// 模式或者转速: in Custom mode, 0 the curve, 1 a fixed speed for the selected fan
        /// </summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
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
            private set
            {
                if (isCustom == value) return;
                if (!value)
                {
                    IsCustomCancel = false;
                }
                isCustom = value;
                OnPropertyChanged(nameof(IsCustom));
            }
        }

        private bool isCustomCancel;
        /// <summary>
        /// The edited curve differs from the saved one, so it can be saved or undone.
        /// </summary>
        public bool IsCustomCancel
        {
            get => isCustomCancel;
            set
            {
                if (isCustomCancel == value) return;
                isCustomCancel = value;
                OnPropertyChanged(nameof(IsCustomCancel));
            }
        }

        private bool _isFixedCancel;
        /// <summary>
        /// The edited fixed speed differs from the saved one.
        /// </summary>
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

        private bool _useAppSetting;
        /// <summary>
        /// The app drives the fans (on) or the BIOS does (off).
        /// </summary>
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
        #endregion

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!Init)
            {
                Task.Run(Load);
            }
        }

        /// <summary>
        /// Lists the fans, brings the saved settings to this board and applies the saved mode.
        /// </summary>
        public void Load()
        {
            if (Init || MBFanAPIService == null || !LoadFanInfo())
            {
                return;
            }
            LoadConfig();
            SelectedModelIndex = configManager.Config.AllFanMode;
            UseAppSetting = configManager.Config.UseAppFanControl;
            SelectFanInfo = FanInfos.FirstOrDefault();
            Init = true;
            ApplyMode();
            GetFanRPM();
            timer.Start();
        }

        /// <summary>
        /// 加载风扇信息 主板风扇芯片必须支持
        /// </summary>
        private bool LoadFanInfo()
        {
            List<evreNia.Contracts.MBFan.MBoardDataModel> fanNames = null;
            for (int i = 0; i <= 10 && (fanNames == null || fanNames.Count == 0); i++)
            {
                Thread.Sleep(10);
                if (!string.IsNullOrEmpty(MBFanAPIService.GetChipName()))
                {
                    fanNames = MBFanAPIService.GetFan();
                }
            }
            if (fanNames == null || fanNames.Count == 0)
            {
                Tip(Language.MBoardFan_BS0024);
                return false;
            }
            var sensorHelper = new MBFanSensorHelper();
            foreach (var item in fanNames)
            {
                string silkName = sensorHelper.GetFanName(MBoardName, item.Name);
                if (string.IsNullOrWhiteSpace(silkName) || FanInfos.Any(p => p.FanName == item.Name))
                {
                    continue;
                }
                FanInfos.Add(new FanInfo { FanName = item.Name, FanSilkName = silkName });
            }
            return true;
        }

        /// <summary>
        /// Starts the saved settings afresh for a config from before ReConfig20231101 or from
        /// another board: General for all fans.
        /// </summary>
        private void LoadConfig()
        {
            var config = configManager.Config;
            if (!config.ReConfig20231101)
            {
                var fresh = new MBFanConfing();
                config.AllFanMode = fresh.AllFanMode;
                config.MBFanInfo = null;
                config.MBName = fresh.MBName;
                config.PresetVRData = fresh.PresetVRData;
                config.PresetData = fresh.PresetData;
                config.PresetAIOData = fresh.PresetAIOData;
                config.UseAppFanControl = fresh.UseAppFanControl;
                config.ReConfig20231101 = true;
            }
            if (config.MBName != MBoardName)
            {
                config.MBName = MBoardName;
                config.AllFanMode = 1;
                config.MBFanInfo = null;
            }
            if (config.MBFanInfo == null)
            {
                config.MBFanInfo = FanInfos.Where(f => Preset(f.FanSilkName, MBFanMode.General) != null)
                    .Select(f => new MBFanInfo { FanName = f.FanName, PointList = Preset(f.FanSilkName, MBFanMode.General).ToList() }).ToList();
            }
            configManager.SaveConfig();
        }

        /// <summary>
        /// The preset curve of the given mode for a fan by its silk name: the AIO pump, a CPU or
        /// chassis fan, or a VR fan; null for any other fan.
        /// </summary>
        private List<MBPoint> Preset(string silkName, string mode)
        {
            string name = silkName.ToUpper();
            if (name.Contains(AIO))
            {
                return configManager.Config.PresetAIOData[mode];
            }
            if (name.Contains(CPU) || name.Contains(CHA))
            {
                return configManager.Config.PresetData[mode];
            }
            if (name.Contains(VR))
            {
                return configManager.Config.PresetVRData[mode];
            }
            return null;
        }

        public void SetMute() => SetPreset(0, MBFanMode.Mute);

        public void SetGeneral() => SetPreset(1, MBFanMode.General);

        public void SetFullLoad() => SetPreset(2, MBFanMode.FullLoad);

        /// <summary>
        /// Gives every fan its curve of the preset and sends it to the fan service.
        /// </summary>
        private void SetPreset(int modeIndex, string mode)
        {
            SelectedModelIndex = modeIndex;
            IsCustom = false;
            IsFixedCancel = false;
            SelectedIndex = 0;
            foreach (var item in FanInfos)
            {
                var preset = Preset(item.FanSilkName, mode);
                if (preset == null)
                {
                    continue;
                }
                SetCurve(item.FansCurve, preset);
                SetFanSmartService(item.FanName, preset);
            }
            ShowSelectedFan();
            configManager.Config.AllFanMode = modeIndex;
            configManager.SaveConfig();
        }

        /// <summary>
        /// Sends each fan its saved custom setting: its curve, or its fixed speed (percent, sent
        /// as 0-255).
        /// </summary>
        public void SetCustom()
        {
            SelectedModelIndex = 3;
            IsCustom = true;
            IsFixedCancel = false;
            foreach (var item in FanInfos)
            {
                var saved = configManager.Config.MBFanInfo?.FirstOrDefault(p => p.FanName == item.FanName);
                if (saved != null && saved.PointList != null && saved.PointList.Count == 4)
                {
                    SetCurve(item.FansCurve, saved.PointList);
                    item.FanMode = saved.FanMode == 0;
                    item.FixedSpeed = saved.FixedSpeed;
                }
                else
                {
                    SetCurve(item.FansCurve, Preset(item.FanSilkName, MBFanMode.CustomDefault) ?? new List<MBPoint>());
                    item.FanMode = true;
                    item.FixedSpeed = 0;
                }
                if (item.FanMode)
                {
                    SetFanSmartService(item.FanName, ToMBPoints(item.FansCurve));
                }
                else
                {
                    SetFanFixedService(item.FanName, item.FixedSpeed * 255 / 100);
                }
            }
            ShowSelectedFan();
            configManager.Config.AllFanMode = 3;
            configManager.SaveConfig();
        }

        /// <summary>
        /// Applies the mode chosen on the page.
        /// </summary>
        public void ModeChanged()
        {
            if (Init)
            {
                ApplyMode();
            }
        }

        private void ApplyMode()
        {
            switch (SelectedModelIndex)
            {
                case 0:
                    SetMute();
                    break;
                case 2:
                    SetFullLoad();
                    break;
                case 3:
                    SetCustom();
                    break;
                default:
                    SetGeneral();
                    break;
            }
        }

        /// <summary>
        /// Shows another fan's setting.
        /// </summary>
        public void FanChange()
        {
            if (Init)
            {
                IsCustomCancel = IsFixedCancel = false;
                ShowSelectedFan();
            }
        }

        private void ShowSelectedFan()
        {
            if (SelectFanInfo == null)
            {
                return;
            }
            SetCurve(TempFanData.FansCurve, ToMBPoints(SelectFanInfo.FansCurve));
            TempFanData.FanMode = SelectFanInfo.FanMode;
            TempFanData.FixedSpeed = SelectFanInfo.FixedSpeed;
            SelectedIndex = SelectFanInfo.FanMode ? 0 : 1;
            GetFanCurrentPoint();
        }

        public void PointChange()
        {
            IsCustomCancel = true;
        }

        public void CancelSMART()
        {
            IsCustomCancel = false;
            ShowSelectedFan();
        }

        /// <summary>
        /// Saves the edited curve as the selected fan's custom curve and sends it.
        /// </summary>
        public void SaveSMART()
        {
            if (SelectedModelIndex != 3 || SelectFanInfo == null) return;
            IsCustomCancel = false;
            SelectFanInfo.FanMode = true;
            SetCurve(SelectFanInfo.FansCurve, ToMBPoints(TempFanData.FansCurve));
            SetFanSmartService(SelectFanInfo.FanName, ToMBPoints(SelectFanInfo.FansCurve));
            SaveListDataToConfig();
            Tip(Language.MBoardFan_BS0018);
        }

        public void ChangeFixed()
        {
            if (SelectFanInfo != null && SelectFanInfo.FixedSpeed != TempFanData.FixedSpeed)
            {
                IsFixedCancel = true;
            }
        }

        public void CancelFixed()
        {
            if (SelectFanInfo == null) return;
            IsFixedCancel = false;
            TempFanData.FixedSpeed = SelectFanInfo.FixedSpeed;
        }

        /// <summary>
        /// Saves the edited fixed speed as the selected fan's custom setting and sends it.
        /// </summary>
        public void SaveFixed()
        {
            if (SelectedModelIndex != 3 || SelectFanInfo == null) return;
            IsFixedCancel = false;
            SelectFanInfo.FanMode = false;
            SelectFanInfo.FixedSpeed = TempFanData.FixedSpeed;
            SetFanFixedService(SelectFanInfo.FanName, SelectFanInfo.FixedSpeed * 255 / 100);
            SaveListDataToConfig();
            Tip(Language.MBoardFan_BS0018);
        }

        public void FanModeChanged()
        {
            TempFanData.FanMode = SelectedIndex == 0;
        }

        /// <summary>
        /// 保存风扇数据
        /// </summary>
        private void SaveListDataToConfig()
        {
            configManager.Config.MBFanInfo = FanInfos.Select(item => new MBFanInfo
            {
                FanMode = item.FanMode ? 0 : 1,
                FanName = item.FanName,
                FixedSpeed = item.FixedSpeed,
                PointList = ToMBPoints(item.FansCurve)
            }).ToList();
            configManager.SaveConfig();
        }

        /// <summary>
        /// Hands the fans to the app, which applies the page's mode, or back to the BIOS.
        /// </summary>
        public void CheckedChange()
        {
            configManager.Config.UseAppFanControl = UseAppSetting;
            configManager.SaveConfig();
            MBFanAPIService.ReloadConfig();
            if (UseAppSetting)
            {
                ApplyMode();
                Tip(Language.MBoardFan_BS0026);
            }
            else
            {
                Tip(Language.MBoardFan_BS0019);
            }
        }

        /// <summary>
        /// 返回主页
        /// </summary>
        public void CloseSetting()
        {
            GetBack?.Invoke();
        }

        private void Timer_Elapsed()
        {
            if (!ConstConfig.ServiceState || !IsShown())
            {
                return;
            }
            GetFanCurrentPoint();
            GetFanRPM();
        }

        private bool IsShown()
        {
            bool shown = false;
            Execute.OnUIThreadSync(() => shown = View != null && View.IsVisible && Application.Current?.MainWindow?.WindowState != WindowState.Minimized);
            return shown;
        }

        private void GetFanCurrentPoint()
        {
            if (SelectFanInfo == null) return;
            var p = MBFanAPIService.GetSMARTFanPointCurrent(SelectFanInfo.FanName);
            if (p.X > 0 || p.Y > 0)
            {
                CurrentPoint = new Point(p.X, p.Y);
            }
        }

        private void GetFanRPM()
        {
            var rpms = MBFanAPIService.GetFanRPM();
            foreach (var item in FanInfos)
            {
                var rpm = rpms.FirstOrDefault(p => p.Name == item.FanName);
                // Readings of 10000 and over are the chip's "no fan" value.
                if (int.TryParse(rpm.Data, out int value) && value < 10000)
                {
                    item.CurrentRPM = rpm.Data;
                }
            }
        }

        private void SetFanSmartService(string fanName, List<MBPoint> data)
        {
            try
            {
                if (UseAppSetting)
                {
                    MBFanAPIService.SetSMARTFan(fanName, data);
                    Thread.Sleep(10);
                }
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
            try
            {
                if (UseAppSetting)
                {
                    MBFanAPIService.SetFanSpeed(fanName, (uint)speed);
                }
            }
            catch (Exception ex)
            {
                logger.Info(ex.ToString());
            }
        }

        private static void SetCurve(BindableCollection<Point> curve, IEnumerable<MBPoint> points)
        {
            var list = points.Select(p => new Point(p.X, p.Y)).ToList();
            curve.Clear();
            curve.AddRange(list);
        }

        private static List<MBPoint> ToMBPoints(IEnumerable<Point> curve) => curve.Select(p => new MBPoint(p.X, p.Y)).ToList();

        private void Tip(string text) => windowManager.ShowMessageBoxEx(text);

        public class FanData : PropertyChangedBase
        {
            private bool fanMode = true;
            /// <summary>
            /// true the curve, false a fixed speed
            /// </summary>
            public bool FanMode
            {
                get => fanMode;
                set
                {
                    if (fanMode == value) return;
                    fanMode = value;
                    NotifyOfPropertyChange();
                }
            }

            /// <summary>
            /// Changes reach the curve control on the UI thread.
            /// </summary>
            public BindableCollection<Point> FansCurve { get; } = new BindableCollection<Point>();

            private int _fixedSpeed;
            /// <summary>
            /// 固定转速 [0,100]
            /// </summary>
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
            private string _fanName;
            /// <summary>
            /// The chip's name for the fan, which the fan service is addressed by.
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

            private string _fanSilkName;
            /// <summary>
            /// The header's name printed on the board.
            /// </summary>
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
