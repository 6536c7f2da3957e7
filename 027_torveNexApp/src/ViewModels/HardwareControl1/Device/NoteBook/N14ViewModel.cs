/*
 * Drives the notebook hardware page. The constructor loads the device API, subscribes to its
 * screen-brightness and power-resume events, and starts ReadyViewData on a worker thread.
 * ReadyViewData reads the saved config, sets the bound flags and pushes fan, keyboard, screen and
 * charging settings to the device. After that the view calls the public *Changed and SetPower*
 * methods: each sends the current bound values to the device, then SaveConfig writes every setting
 * back. sb_IsLoad gates this, so nothing is saved or resent before the first load finishes. Screen
 * brightness is debounced through a one-shot timer, and UpdatingPower stops the min and max charge
 * handlers from running inside each other.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Stylet;
using System.Windows;
using Application = System.Windows.Application;

using evreNia.N14;
using torveNex.App.BindingModels;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.App.EventMessages;
using torveNex.App.ViewModels.HardwareControl1.Base;
using Microsoft.Win32;

namespace torveNex.App.ViewModels.HardwareControl1.Device.NoteBook
{
    public class N14ViewModel : BaseDevice
    {
        #region 成员
        IN14API _n14API;
        IWindowManager _windowManager;
        IConfigManager<NoteBookConfig> _config;
        PowerEventMessage _powerEvent;

        /// <summary>
        /// One-shot System.Threading.Timer that MonitorBriChanged re-arms on every change, so
        /// TimerChanged runs on a pool thread only once changes stop.
        /// </summary>
        private Timer BriTimer;

        /// <summary>
        /// FanMode_Normal, FanMode_Max and FanMode_Custom act as one choice, but each setter only
        /// stores its own value and notifies when it differs. None of them clears the other two
        /// flags.
        /// </summary>
        private bool _fanmode_normal;
        ///<summary>
        ///常规模式
        ///</summary>
        public bool FanMode_Normal
        {
            get { return _fanmode_normal; }
            set
            {
                if (_fanmode_normal == value)
                    return;
                _fanmode_normal = value;
                NotifyOfPropertyChange("FanMode_Normal");
            }

        }

        private bool _fanmode_max;
        ///<summary>
        ///最大模式
        ///</summary>
        public bool FanMode_Max
        {
            get { return _fanmode_max; }
            set
            {
                if (_fanmode_max == value)
                    return;
                _fanmode_max = value;
                NotifyOfPropertyChange("FanMode_Max");
            }

        }

        private bool _fanmode_custom;
        ///<summary>
        ///自定义
        ///</summary>
        public bool FanMode_Custom
        {
            get { return _fanmode_custom; }
            set
            {
                if (_fanmode_custom == value)
                    return;
                _fanmode_custom = value;
                NotifyOfPropertyChange("FanMode_Custom");
            }

        }

        /// <summary>
        /// Each GPU flag stands for one device mode value: Normal 0, Only 1, Integ 3. ReadyViewData
        /// and GPUChanged read and write these values.
        /// </summary>
        private bool _gpumode_normal;
        ///<summary>
        ///GPU正常模式，关闭优化
        ///</summary>
        public bool GPUMode_Normal
        {
            get { return _gpumode_normal; }
            set
            {
                if (_gpumode_normal == value)
                    return;
                _gpumode_normal = value;
                NotifyOfPropertyChange("GPUMode_Normal");
            }

        }

        private bool _gpumode_only;
        ///<summary>
        ///独显模式
        ///</summary>
        public bool GPUMode_Only
        {
            get { return _gpumode_only; }
            set
            {
                if (_gpumode_only == value)
                    return;
                _gpumode_only = value;
                NotifyOfPropertyChange("GPUMode_Only");
            }

        }

        private bool _gpumode_integ;
        ///<summary>
        ///集显模式
        ///</summary>
        public bool GPUMode_Integ
        {
            get { return _gpumode_integ; }
            set
            {
                if (_gpumode_integ == value)
                    return;
                _gpumode_integ = value;
                NotifyOfPropertyChange("GPUMode_Integ");
            }

        }

        /// <summary>
        /// Six levels, 0 to 5, set in the constructor. The chosen KeyBoardBri is multiplied by 20
        /// before it is sent, so level 3 reaches the device as 60 and level 5 as 100.
        /// </summary>
        private List<string> _keyboardbrilist;
       /// <summary>
       /// 键盘亮度列表
       /// </summary>
        public List<string> KeyBoardBriList
        {
            get { return _keyboardbrilist; }
            set
            {
                if (Equals(_keyboardbrilist, value))
                    return;
                _keyboardbrilist = value;
                NotifyOfPropertyChange("KeyBoardBriList");
            }
        }

        private int _keyboardbri;
        ///<summary>
        ///键盘背光状态
        ///</summary>
        public int KeyBoardBri
        {
            get { return _keyboardbri; }
            set
            {
                if (_keyboardbri == value)
                    return;
                _keyboardbri = value;
                NotifyOfPropertyChange("KeyBoardBri");
            }

        }

        /// <summary>
        /// Sent to the device as a uint without scaling. It is also overwritten from the device
        /// through _n14API_BriChange.
        /// </summary>
        private int _monitorBri;
        ///<summary>
        ///屏幕背光状态
        ///</summary>
        public int MonitorBri
        {
            get { return _monitorBri; }
            set
            {
                if (_monitorBri == value)
                    return;
                _monitorBri = value;
                NotifyOfPropertyChange("MonitorBri");
            }
        }

        /// <summary>
        /// Power_Normal, Power_Max and Power_Custom select the charging policy. SaveConfig stores
        /// them as PowerModeIndex 2 for Custom, 1 for Max and 0 otherwise, testing Custom first.
        /// </summary>
        private bool _power_normal;
        ///<summary>
        ///标准模式(充电至70开始充电,充电至80后停止)
        ///</summary>
        public bool Power_Normal
        {
            get { return _power_normal; }
            set
            {
                if (_power_normal == value)
                    return;
                _power_normal = value;
                NotifyOfPropertyChange("Power_Normal");
            }

        }

        private bool _power_max;
        ///<summary>
        ///最大(立即充电并至100%)
        ///</summary>
        public bool Power_Max
        {
            get { return _power_max; }
            set
            {
                if (_power_max == value)
                    return;
                _power_max = value;
                NotifyOfPropertyChange("Power_Max");
            }

        }

        private bool _power_custom;
        ///<summary>
        ///自定义
        ///</summary>
        public bool Power_Custom
        {
            get { return _power_custom; }
            set
            {
                if (_power_custom == value)
                    return;
                _power_custom = value;
                NotifyOfPropertyChange("Power_Custom");
            }

        }

        /// <summary>
        /// Also raises a change for PowerMinData, because that value is read from this list.
        /// </summary>
        private List<int> _powerlist_min;
        public List<int> PowerList_Min
        {
            get { return _powerlist_min; }
            set
            {
                if (Equals(_powerlist_min, value))
                    return;
                _powerlist_min = value;
                NotifyOfPropertyChange("PowerMinData");
                NotifyOfPropertyChange("PowerList_Min");
            }
        }

        private List<int> _powerlist_max;
        public List<int> PowerList_Max
        {
            get { return _powerlist_max; }
            set
            {
                if (Equals(_powerlist_max, value))
                    return;
                _powerlist_max = value;
                NotifyOfPropertyChange("PowerMaxData");
                NotifyOfPropertyChange("PowerList_Max");
            }
        }

        /// <summary>
        /// IndexOf gives -1 when a stored percent is not in PowerList_Max, and PowerMaxData then
        /// returns -1.
        /// </summary>
        private int _powerlist_maxindex;
        /// <summary>
        /// 电量自定义列表_Max值下标
        /// </summary>
        public int PowerList_MaxIndex
        {
            get { return _powerlist_maxindex; }
            set
            {
                if (_powerlist_maxindex == value)
                    return;
                _powerlist_maxindex = value;
                NotifyOfPropertyChange("PowerMaxData");
                NotifyOfPropertyChange("PowerList_MaxIndex");
            }
        }

        /// <summary>
        /// Same rule as the max index: -1 makes PowerMinData return -1.
        /// </summary>
        private int _powerlist_minindex;
        /// <summary>
        /// 电量自定义列表_Min值下标
        /// </summary>
        public int PowerList_MinIndex
        {
            get { return _powerlist_minindex; }
            set
            {
                if (_powerlist_minindex == value)
                    return;
                _powerlist_minindex = value;
                NotifyOfPropertyChange("PowerMinData");
                NotifyOfPropertyChange("PowerList_MinIndex");
            }
        }
        #endregion

        /// <summary>
        /// Loads the API before subscribing, so later Loaded checks normally pass.
        /// </summary>
        public N14ViewModel(IN14API n14API,
            IWindowManager windowManager,
            IConfigManager<NoteBookConfig> config,
            PowerEventMessage powerEventMessage)
        {
            _n14API = n14API;

            if (!_n14API.Loaded)
            {
                _n14API.Load();
            }

            // Device-side brightness changes flow back into MonitorBri and the config through this
            // handler.
            _n14API.BriChange += _n14API_BriChange;

            DeviceType = DeviceType.Notebook;

            _windowManager = windowManager;
            _config = config;
            _powerEvent = powerEventMessage;

            _powerEvent.PowerAction += PowerEvent;

            // Created with no due time, so the timer stays idle until MonitorBriChanged calls
            // Change.
            BriTimer = new Timer(TimerChanged);

            KeyBoardBriList = new List<string>() { "0", "1", "2", "3", "4", "5" };

            // Config loading and the first device writes run on a Task, so the setters inside
            // ReadyViewData fire off the UI thread.
            Task.Run(() =>
            {
                ReadyViewData();
            });
        }



        /// <summary>
        /// 屏幕亮度回调
        /// </summary>
        /// <param name="obj"></param>
        private void _n14API_BriChange(int obj)
        {
            // sb_LockingBri is raised while the device value is assigned, so a MonitorBriChanged
            // call during this assignment returns at once instead of arming the timer to send the
            // same value back.
            sb_LockingBri = true;
            MonitorBri = obj;
            sb_LockingBri = false;

            // Stores only the brightness, directly and without SaveConfig, so it is written even
            // before sb_IsLoad is set.
            _config.Config.N14NoteBook.MonitorBri = obj;
            _config.SaveConfig();
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
        }

        /// <summary>
        /// 电源事件
        /// </summary>
        /// <param name="modes"></param>
        private void PowerEvent(PowerModes modes)
        {
            // On resume, reapplies the saved keyboard level from config and sets FanMode_Normal.
            // Every other power mode is ignored.
            if (modes == PowerModes.Resume)
            {
                LoadKeyBoard();
                FanMode_Normal = true;
            }
        }

        /// <summary>
        /// Becomes true only at the end of ReadyViewData. It makes that method run once and enables
        /// SaveConfig and the guarded handlers.
        /// </summary>
        bool sb_IsLoad = false;

        private void ReadyViewData()
        {
            if (sb_IsLoad)
                return;
            _config.LoadConfig();

            //风扇设置
            if (_config.Config.N14NoteBook.FanModeIndex == 0)
            {
                FanMode_Normal = true;
                _n14API.SetAutoFan();
            }
            else if (_config.Config.N14NoteBook.FanModeIndex == 1)
            {
                FanMode_Max = true;
                _n14API.SetMaxFan();
            }

            //GPU模式
            uint gppmode = _n14API.GetGPUMode();
            if (gppmode == 0)            //GPU正常模式
            {
                GPUMode_Normal = true;
            }
            else if (gppmode == 1)       //GPU独显模式
            {
                GPUMode_Only = true;
            }
            else if (gppmode == 3)       //GPU集显模式
            {
                GPUMode_Integ = true;
            }

            // The stored level is scaled by 20, so a saved 2 goes to the device as 40.
            KeyBoardBri = _config.Config.N14NoteBook.KeyBri;
            _n14API.SetKeyBri((uint)(KeyBoardBri * 20));

            MonitorBri = _config.Config.N14NoteBook.MonitorBri;
            _n14API.SetMonitorBri((uint)MonitorBri);

            // A PowerModeIndex outside 0 to 2 leaves every charging flag false, and the branch
            // below then sends no charging command.
            if (_config.Config.N14NoteBook.PowerModeIndex == 0)
            {
                Power_Normal = true;
            }
            else if (_config.Config.N14NoteBook.PowerModeIndex == 1)
            {
                Power_Max = true;
            }
            else if (_config.Config.N14NoteBook.PowerModeIndex == 2)
            {
                Power_Custom = true;
            }
            // The lists are filled only here, so PowerMinData and PowerMaxData return -1 until
            // this point. The indexes come from the stored percents: PowerMin 60 and PowerMax 90
            // give indexes 2 and 4.
            PowerList_Min = new List<int>() { 40, 50, 60, 70, 80, 90 };
            PowerList_Max = new List<int>() { 50, 60, 70, 80, 90, 100 };
            PowerList_MinIndex = PowerList_Min.IndexOf(_config.Config.N14NoteBook.PowerMin);
            PowerList_MaxIndex = PowerList_Max.IndexOf(_config.Config.N14NoteBook.PowerMax);

            // Max turns the charging mode off. Normal turns it on with fixed start 70 and stop 80.
            // Custom turns it on with the list values, and unlike PowerChanged, the pair is not
            // passed through CheckPower here.
            if (Power_Max)
            {
                _n14API.SetChargingMode(false);
            }
            else if (Power_Normal)
            {
                _n14API.SetChargingMode(true);
                _n14API.SetPowerStart(70);
                _n14API.SetPowerStop(80);
            }
            else if (Power_Custom)
            {
                _n14API.SetChargingMode(true);
                _n14API.SetPowerStart(PowerMinData);
                _n14API.SetPowerStop(PowerMaxData);
            }

            // Set last, so SaveConfig and the guarded handlers stay inactive while the setters
            // above fire.
            sb_IsLoad = true;


        }

        private void LoadKeyBoard()
        {
            // Reads the keyboard level from the config already in memory and does not reload it.
            // The same scaling by 20 applies as in ReadyViewData.
            if (!_n14API.Loaded)
                return;

            KeyBoardBri = _config.Config.N14NoteBook.KeyBri;
            _n14API.SetKeyBri((uint)(KeyBoardBri * 20));
        }


        /// <summary>
        /// 语言切换
        /// </summary>
        /// <param name="message">消息载体</param>
        public void Handle(LanguageChangedEventMessage message)
        {
        }

        #region 风扇设置


        /// <summary>
        /// 风扇自定义设置
        /// </summary>
        public void FanCustomSetting()
        {
            // Shows the fan curve dialog modally. Nothing is read back from it when it closes.
            NoteBookFanCtrlViewModel clevodev = new NoteBookFanCtrlViewModel();
            _windowManager.ShowDialog(clevodev);
        }
        #endregion


        /// <summary>
        /// True only while _n14API_BriChange assigns MonitorBri.
        /// </summary>
        bool sb_LockingBri = false;


        /// <summary>
        /// 屏幕亮度改变
        /// </summary>
        public void MonitorBriChanged()
        {
            if (sb_LockingBri)
                return;
            // Change(500, -1) restarts the one-shot timer. Each call pushes the send 500 ms
            // further out, so during a slider drag only the last value is sent. The -1 period
            // stops it from repeating.
            BriTimer.Change(500, -1);
        }

        /// <summary>
        /// Runs on a thread-pool thread. It sends MonitorBri and then persists all settings through
        /// SaveConfig, which does nothing before the initial load.
        /// </summary>
        private void TimerChanged(object state)
        {
            _n14API.SetMonitorBri((uint)MonitorBri);
            //调亮度
            SaveConfig();
        }

        #region 显卡设置

        /// <summary>
        /// GPU设置
        /// </summary>
        public void GPUChanged()
        {
            if (!_n14API.Loaded)
                return;

            // The user must confirm first. On Yes, the value for the selected flag is written, and
            // shutdown.exe restarts the machine at once with -f -r -t 0 (force, restart, no
            // delay).
            MessageBoxResult messageBoxResult = WindowManagerEx.ShowMessageBoxEx(_windowManager, Language.NoteBook_Garnelia_BS0028, "", MessageBoxButton.YesNo, MessageBoxImage.None, width: 430);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                if (GPUMode_Normal)            //GPU正常模式
                {
                    _n14API.SetGPUMode(0);
                }
                else if (GPUMode_Only)       //GPU独显模式
                {
                    _n14API.SetGPUMode(1);
                }
                else if (GPUMode_Integ)     //GPU集显模式
                {
                    _n14API.SetGPUMode(3);
                }
                System.Diagnostics.Process.Start("shutdown.exe", "-f -r -t 0");
            }
            else
            {
                // On No, the flags are set again from the device's current mode, so the matching
                // option is turned back on.
                uint gppmode = _n14API.GetGPUMode();
                if (gppmode == 0)            //GPU正常模式
                {
                    GPUMode_Normal = true;
                }
                else if (gppmode == 1)       //GPU独显模式
                {
                    GPUMode_Only = true;
                }
                else if (gppmode == 3)       //GPU集显模式
                {
                    GPUMode_Integ = true;
                }
                return;
            }
        }
        #endregion

        /// <summary>
        /// 风扇模式改变
        /// </summary>
        public void FanModeChanged()
        {
            if (!_n14API.Loaded)
                return;

            // Anything other than Max, Custom included, selects automatic fan control.
            if (FanMode_Max)
            {
                _n14API.SetMaxFan();
            }
            else
            {
                _n14API.SetAutoFan();
            }
            SaveConfig();
        }

        #region 亮度、电源


        /// <summary>
        /// 亮度切换
        /// </summary>
        public void KeyBoardBriChanged()
        {
            // Skipped until ReadyViewData finishes, so the initial KeyBoardBri assignment is not
            // resent or saved.
            if (!sb_IsLoad || !_n14API.Loaded)
                return;

            _n14API.SetKeyBri((uint)(KeyBoardBri * 20));
            SaveConfig();
        }

        /// <summary>
        /// 电源模式
        /// </summary>
        public void PowerChanged()
        {
            if (!_n14API.Loaded)
                return;

            if (Power_Max)
            {
                _n14API.SetChargingMode(false);
            }
            else if (Power_Normal)
            {
                _n14API.SetChargingMode(true);
                _n14API.SetPowerStart(70);
                _n14API.SetPowerStop(80);
            }
            else if (Power_Custom)
            {
                // Custom is checked first. When the stop level is not above the start level,
                // CheckPower moves the selections and nothing is sent or saved.
                if (!CheckPower()) return;
                _n14API.SetChargingMode(true);
                _n14API.SetPowerStart(PowerMinData);
                _n14API.SetPowerStop(PowerMaxData);
            }
            SaveConfig();
        }

        /// <summary>
        /// Returns the selected start percent. It returns -1 when the list is null or empty or the
        /// index is out of range, and SaveConfig stores that -1 as it is.
        /// </summary>
        private int PowerMinData
        {
            get
            {
                if (PowerList_Min != null && PowerList_Min.Count > 0 &&
                    PowerList_MinIndex >= 0 && PowerList_MinIndex < PowerList_Min.Count)
                {
                    return PowerList_Min[PowerList_MinIndex];
                }

                return -1;
            }

        }
        /// <summary>
        /// Returns the selected stop percent, with the same -1 rule as PowerMinData.
        /// </summary>
        private int PowerMaxData
        {
            get
            {
                if (PowerList_Max != null && PowerList_Max.Count > 0 &&
                    PowerList_MaxIndex >= 0 && PowerList_MaxIndex < PowerList_Max.Count)
                {
                    return PowerList_Max[PowerList_MaxIndex];
                }

                return -1;
            }


        }

        /// <summary>
        /// Set while SetPowerMin or SetPowerMax runs, because CheckPower can rewrite both indexes.
        /// Any call made during one of them returns at once, and every exit path clears the flag
        /// again.
        /// </summary>
        private bool UpdatingPower = false;
        /// <summary>
        /// 电量值修改_MIN
        /// </summary>
        public void SetPowerMin()
        {
            if (!sb_IsLoad)
                return;
            if (UpdatingPower)
                return;

            UpdatingPower = true;
            //检查代码合理性
            if (!CheckPower())
            {
                UpdatingPower = false;
                return;
            }

            // The device is written only in Custom mode. In other modes a valid pair is neither
            // sent nor saved here.
            if (Power_Custom)
            {
                if (!_n14API.Loaded)
                {
                    UpdatingPower = false;
                    return;
                }

                _n14API.SetChargingMode(true);
                _n14API.SetPowerStart(PowerMinData);
                _n14API.SetPowerStop(PowerMaxData);

                SaveConfig();
            }
            UpdatingPower = false;
        }

        /// <summary>
        /// 电量值修改_MAX
        /// </summary>
        public void SetPowerMax()
        {
            if (!sb_IsLoad)
                return;

            if (UpdatingPower)
                return;

            UpdatingPower = true;
            //检查代码合理性
            if (!CheckPower())
            {
                UpdatingPower = false;
                return;
            }

            // Same flow as SetPowerMin. Both handlers always send the full start/stop pair, not
            // just the changed end.
            if (Power_Custom)
            {
                if (!_n14API.Loaded)
                {
                    UpdatingPower = false;
                    return;
                }

                _n14API.SetChargingMode(true);
                _n14API.SetPowerStart(PowerMinData);
                _n14API.SetPowerStop(PowerMaxData);

                SaveConfig();
            }
            UpdatingPower = false;
        }

        /// <summary>
        /// Writes every setting from the current bound state, not just the one that changed.
        /// FanMode_Custom is stored as 0, the same as Normal.
        /// </summary>
        private void SaveConfig()
        {
            if (!sb_IsLoad)
                return;

            if (FanMode_Max)
            {
                _config.Config.N14NoteBook.FanModeIndex = 1;
            }
            else
            {
                _config.Config.N14NoteBook.FanModeIndex = 0;
            }

            _config.Config.N14NoteBook.KeyBri = KeyBoardBri;
            _config.Config.N14NoteBook.MonitorBri = MonitorBri;

            if (Power_Custom)
            {
                _config.Config.N14NoteBook.PowerModeIndex = 2;
            }
            else if (Power_Max)
            {
                _config.Config.N14NoteBook.PowerModeIndex = 1;
            }
            else
            {
                _config.Config.N14NoteBook.PowerModeIndex = 0;
            }

            _config.Config.N14NoteBook.PowerMin = PowerMinData;
            _config.Config.N14NoteBook.PowerMax = PowerMaxData;

            _config.SaveConfig();
        }

        /// <summary>
        /// Accepts only a stop level strictly above the start level. For example, min 80 with max
        /// 80 fails. On failure it moves both selections to fixed values and returns false, so
        /// callers skip the device write and the save.
        /// </summary>
        private bool CheckPower()
        {
            if (PowerMaxData > PowerMinData)
            {
                return true;
            }
            else
            {
                PowerList_MinIndex = PowerList_Min.Count - 1;
                PowerList_MaxIndex = PowerList_Max.IndexOf(100);
                return false;
            }
        }
        #endregion
    }
}
