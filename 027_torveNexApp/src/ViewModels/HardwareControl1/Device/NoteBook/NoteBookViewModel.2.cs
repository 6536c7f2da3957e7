/*
 * Backs the laptop settings page by keeping fan mode, graphics mode, keyboard backlight, screen
 * brightness and battery charge limits as bindable flags and values. It sends those values to the
 * laptop hardware API and keeps them in the notebook config. The constructor loads the API and
 * builds the keyboard colour list. ReadyViewData runs once, when the view first loads: it reads
 * the config, applies it to the hardware and then sets IsLoad. The public handlers each write the
 * current values to the hardware and call SaveConfig, which copies every value back into the
 * config.
 */
using Castle.Core.Logging;
using evreNia.Garnelia;
using evreNia.Notebook.Contracts;
using static evreNia.Garnelia.GarneliaEnum;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.App.ViewModelInterface;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using Stylet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows;

namespace torveNex.App.ViewModels.HardwareControl1.Device.NoteBook
{
    /// <summary>
    /// Each choice (fan, graphics, charge mode) is a group of bool flags. The handlers test the
    /// flags in a fixed order and act on the first one that is true.
    /// </summary>
    public class NoteBookViewModel : BaseDevice
    {
        #region Properties
        #region Fan
        /// <summary>
        /// Only Normal and Max ever reach the hardware. With only Custom set, FanModeChanged still
        /// applies Normal, and SaveConfig stores index 0 unless Max is set.
        /// </summary>
        private bool myFanMode_Normal;

        public bool FanMode_Normal
        {
            get { return myFanMode_Normal; }
            set
            {
                if (myFanMode_Normal == value) return;
                myFanMode_Normal = value;
                OnPropertyChanged(nameof(FanMode_Normal));
            }
        }
        private bool myFanMode_Max;

        public bool FanMode_Max
        {
            get { return myFanMode_Max; }
            set
            {
                if (myFanMode_Max == value) return;
                myFanMode_Max = value;
                OnPropertyChanged(nameof(FanMode_Max));
            }
        }
        private bool myFanMode_Custom;

        public bool FanMode_Custom
        {
            get { return myFanMode_Custom; }
            set
            {
                if (myFanMode_Custom == value) return;
                myFanMode_Custom = value;
                OnPropertyChanged(nameof(FanMode_Custom));
            }
        }
        #endregion
        #region GPU
        /// <summary>
        /// GPUMode_* hold the mode the hardware reports or the user picked. ShowGPUMode_* below
        /// hold which modes the hardware reports as supported.
        /// </summary>
        private bool myGPUMode_Normal;

        public bool GPUMode_Normal
        {
            get { return myGPUMode_Normal; }
            set
            {
                if (myGPUMode_Normal == value) return;
                myGPUMode_Normal = value;
                OnPropertyChanged(nameof(GPUMode_Normal));
            }
        }
        private bool myGPUMode_Only;

        public bool GPUMode_Only
        {
            get { return myGPUMode_Only; }
            set
            {
                if (myGPUMode_Only == value) return;
                myGPUMode_Only = value;
                OnPropertyChanged(nameof(GPUMode_Only));
            }
        }
        /// <summary>
        /// ReadyViewData sets this to true only when IsSupportGPUStatus reports the mode. Nothing
        /// here sets it back to false.
        /// </summary>
        private bool myShowGPUMode_Normal;

        public bool ShowGPUMode_Normal
        {
            get { return myShowGPUMode_Normal; }
            set
            {
                if (myShowGPUMode_Normal == value) return;
                myShowGPUMode_Normal = value;
                OnPropertyChanged(nameof(ShowGPUMode_Normal));
            }
        }

        private bool myShowGPUMode_Only;

        public bool ShowGPUMode_Only
        {
            get { return myShowGPUMode_Only; }
            set
            {
                if (myShowGPUMode_Only == value) return;
                myShowGPUMode_Only = value;
                OnPropertyChanged(nameof(ShowGPUMode_Only));
            }
        }
        #endregion
        #region KeyBoard
        /// <summary>
        /// Five backlight levels, offered to the view as the labels "0" to "4".
        /// </summary>
        private List<string> myKeyBoardBriList;

        public List<string> KeyBoardBriList
        {
            get { return myKeyBoardBriList; }
            set
            {
                if (Equals(myKeyBoardBriList, value)) return;
                myKeyBoardBriList = value;
                OnPropertyChanged(nameof(KeyBoardBriList));
            }
        }
        private int myKeyBoardBri;

        public int KeyBoardBri
        {
            get { return myKeyBoardBri; }
            set
            {
                if (myKeyBoardBri == value) return;
                myKeyBoardBri = value;
                OnPropertyChanged(nameof(KeyBoardBri));
            }
        }
        /// <summary>
        /// Filled once in the constructor from the API's keyboard colour table. The constructor
        /// builds every Color string itself, so ColorTranslator.FromHtml can parse it later.
        /// </summary>
        private List<NoteBookKeyColorBindingModel> myKeyBoardColorList;
        /// <summary>
        /// 颜色字符:#RRGGBB
        /// </summary>
        public List<NoteBookKeyColorBindingModel> KeyBoardColorList
        {
            get { return myKeyBoardColorList; }
            set
            {
                if (Equals(myKeyBoardColorList, value)) return;
                myKeyBoardColorList = value;
                OnPropertyChanged(nameof(KeyBoardColorList));
            }
        }

        /// <summary>
        /// Position in KeyBoardColorList, saved in the config as KeyColorIndex. ReadyViewData
        /// indexes the list with the stored value directly, so that value must lie within the list.
        /// </summary>
        private int myKeyBoardColorIdx;

        public int KeyBoardColorIdx
        {
            get { return myKeyBoardColorIdx; }
            set
            {
                if (myKeyBoardColorIdx == value) return;
                myKeyBoardColorIdx = value;
                OnPropertyChanged(nameof(KeyBoardColorIdx));
            }
        }
        #endregion
        #region Monitor
        private int myMonitorBri;

        public int MonitorBri
        {
            get { return myMonitorBri; }
            set
            {
                if (myMonitorBri == value) return;
                myMonitorBri = value;
                OnPropertyChanged(nameof(MonitorBri));
            }
        }
        #endregion
        #region Power
        /// <summary>
        /// Normal means charge limits 70 to 80, Max means a full charge, and Custom uses the two
        /// values picked from PowerList_Min and PowerList_Max.
        /// </summary>
        private bool myPower_Normal;
        public bool Power_Normal
        {
            get { return myPower_Normal; }
            set
            {
                if (myPower_Normal == value) return;
                myPower_Normal = value;
                OnPropertyChanged(nameof(Power_Normal));
            }
        }
        private bool myPower_Max;
        public bool Power_Max
        {
            get { return myPower_Max; }
            set
            {
                if (myPower_Max == value) return;
                myPower_Max = value;
                OnPropertyChanged(nameof(Power_Max));
            }
        }
        private bool myPower_Custom;
        public bool Power_Custom
        {
            get { return myPower_Custom; }
            set
            {
                if (myPower_Custom == value) return;
                myPower_Custom = value;
                OnPropertyChanged(nameof(Power_Custom));
            }
        }
        /// <summary>
        /// Set to true only when the hardware reports flexible charging support. Nothing here sets
        /// it back to false.
        /// </summary>
        private bool myEnablePower;

        public bool EnablePower
        {
            get { return myEnablePower; }
            set
            {
                if (myEnablePower == value) return;
                myEnablePower = value;
                OnPropertyChanged(nameof(EnablePower));
            }
        }
        /// <summary>
        /// Replacing the list also raises a change for PowerMinData, because that value is read
        /// from this list at PowerList_MinIndex.
        /// </summary>
        private List<int> myPowerList_Min;

        public List<int> PowerList_Min
        {
            get { return myPowerList_Min; }
            set
            {
                if (Equals(myPowerList_Min, value)) return;
                myPowerList_Min = value;
                OnPropertyChanged(nameof(PowerMinData));
                OnPropertyChanged(nameof(PowerList_Min));
            }
        }
        /// <summary>
        /// Works like PowerList_Min, but for the stop-charge value PowerMaxData.
        /// </summary>
        private List<int> myPowerList_Max;

        public List<int> PowerList_Max
        {
            get { return myPowerList_Max; }
            set
            {
                if (Equals(myPowerList_Max, value)) return;
                myPowerList_Max = value;
                OnPropertyChanged(nameof(PowerMaxData));
                OnPropertyChanged(nameof(PowerList_Max));
            }
        }
        /// <summary>
        /// Changing either index also raises a change for the value that index selects,
        /// PowerMaxData or PowerMinData.
        /// </summary>
        private int myPowerList_MaxIndex;

        public int PowerList_MaxIndex
        {
            get { return myPowerList_MaxIndex; }
            set
            {
                if (myPowerList_MaxIndex == value) return;
                myPowerList_MaxIndex = value;
                OnPropertyChanged(nameof(PowerMaxData));
                OnPropertyChanged(nameof(PowerList_MaxIndex));
            }
        }
        private int myPowerList_MinIndex;

        public int PowerList_MinIndex
        {
            get { return myPowerList_MinIndex; }
            set
            {
                if (myPowerList_MinIndex == value) return;
                myPowerList_MinIndex = value;
                OnPropertyChanged(nameof(PowerMinData));
                OnPropertyChanged(nameof(PowerList_MinIndex));
            }
        }
        #endregion
        #endregion

        #region construction function
        private IGarneliaAPI _garneliaAPI;
        private IWindowManager _windowManager;
        private IConfigManager<NoteBookConfig> _config;
        private PowerEventMessage _powerEvent;
        /// <summary>
        /// Set at the end of ReadyViewData. Until then SaveConfig and the guarded handlers return
        /// early. Once it is set, ReadyViewData never runs again.
        /// </summary>
        private bool IsLoad;
        public NoteBookViewModel(IGarneliaAPI garneliaAPI, IWindowManager windowManager, IConfigManager<NoteBookConfig> config, PowerEventMessage powerEventMessage)
        {
            // The API is loaded before its colour table is read below.
            if (!garneliaAPI.Loaded)
                garneliaAPI.Load();
            DeviceType = BindingModels.DeviceType.Notebook;
            _garneliaAPI = garneliaAPI;
            _windowManager = windowManager;
            _config = config;
            _powerEvent = powerEventMessage;
            // Subscribes to power-mode events so that PowerEvent can reapply keyboard settings
            // after resume.
            _powerEvent.PowerAction += PowerEvent;
            // Created with no due time, so it does not fire until MonitorBriChanged schedules it.
            BriTimer = new Timer(TimerChanged);
            KeyBoardBriList = new List<string>() { "0", "1", "2", "3", "4" };
            KeyBoardColorList = new List<NoteBookKeyColorBindingModel>();
            // For example, R=255, G=0, B=128 gives "#FF0080" through the two-digit upper-case hex
            // format.
            foreach (var item in _garneliaAPI.Get15ColorLEDKeyboardColor())
            {
                KeyBoardColorList.Add(new NoteBookKeyColorBindingModel()
                {
                    Name = item.Text,
                    Color = string.Format("#{0:X2}{1:X2}{2:X2}", item.Color.R, item.Color.G, item.Color.B),
                });
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Calls ReadyViewData every time the view loads. The IsLoad guard means only the first
        /// call does any work.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            ReadyViewData();
        }
        /// <summary>
        /// On resume from sleep, the keyboard colour and brightness are written again from the
        /// config and the Normal fan flag is set. No fan mode call is made here.
        /// </summary>
        private void PowerEvent(Microsoft.Win32.PowerModes modes)
        {
            if (modes == Microsoft.Win32.PowerModes.Resume)
            {
                LoadKeyBoard();
                FanMode_Normal = true;
            }
        }
        /// <summary>
        /// 配置参数初始化
        /// </summary>
        private void ReadyViewData()
        {
            // Returns at once after the first full run, so reopening the view neither rereads nor
            // reapplies the config.
            if (IsLoad)
                return;
            _config.LoadConfig();
            if (_garneliaAPI.IsSupportFlexiCharger())//支持电源充电控制
                EnablePower = true;

            #region Fan
            // Index 0 selects Normal and index 1 selects Max, and each is also sent to the
            // hardware. Any other index leaves every fan flag false and sends nothing.
            if (_config.Config.GarneliaNotebook.FanModeIndex == 0)//普通风扇
            {
                FanMode_Normal = true;
                _garneliaAPI.SetFanMode(FanMode.Normal);
            }
            else if (_config.Config.GarneliaNotebook.FanModeIndex == 1)//强力风扇
            {
                FanMode_Max = true;
                _garneliaAPI.SetFanMode(FanMode.Max);
            }
            #endregion
            #region GPU
            // The availability flags are set first, then the current status is read back. A status
            // other than the two handled ones leaves both mode flags false.
            if (_garneliaAPI.IsSupportGPUStatus(GPUStatusType.MSMUX))//双显卡
                ShowGPUMode_Normal = true;
            if (_garneliaAPI.IsSupportGPUStatus(GPUStatusType.DGPU))//独显直连
                ShowGPUMode_Only = true;
            if (_garneliaAPI.GetCurrentGPUStatus() == GPUStatusType.MSMUX)//双显卡
                GPUMode_Normal = true;
            else if (_garneliaAPI.GetCurrentGPUStatus() == GPUStatusType.DGPU)//独显直连
                GPUMode_Only = true;
            #endregion
            #region KeyBoard
            // The colour index and brightness come from the config before any hardware write.
            // Brightness is sent both before and after the two colour writes.
            KeyBoardColorIdx = _config.Config.GarneliaNotebook.KeyColorIndex;
            KeyBoardBri = _config.Config.GarneliaNotebook.KeyBri;
            _garneliaAPI.SetKeyboardBrightness(KeyBoardBri);
            // The keyboard is set to black first and then to the stored colour. LoadKeyBoard
            // repeats the same pair on resume.
            _garneliaAPI.Set15ColorLEDKeyboardColor(new ColorInfo("", System.Drawing.ColorTranslator.FromHtml("#000000")));
            if (KeyBoardColorIdx > -1 && KeyBoardColorIdx < KeyBoardColorList.Count)
                _garneliaAPI.Set15ColorLEDKeyboardColor(new ColorInfo("", System.Drawing.ColorTranslator.FromHtml(KeyBoardColorList[KeyBoardColorIdx].Color)));
            _garneliaAPI.SetKeyboardBrightness(KeyBoardBri);

            #endregion
            #region Monitor
            MonitorBri = _config.Config.GarneliaNotebook.MonitorBri;
            _garneliaAPI.SetBrightness(MonitorBri);
            #endregion
            #region Power
            // Index 0 means limits 70 to 80, 1 a full charge and 2 custom limits. These flags only
            // decide which charge call is made below, after the lists are loaded.
            if (_config.Config.GarneliaNotebook.PowerModeIndex == 0)//70-80
            {
                Power_Normal = true;
            }
            else if (_config.Config.GarneliaNotebook.PowerModeIndex == 1)//100
            {
                Power_Max = true;
            }
            else if (_config.Config.GarneliaNotebook.PowerModeIndex == 2) //自定义
            {
                Power_Custom = true;
            }
            // The stored limits are looked up by value. IndexOf gives -1 when a stored value is
            // not in the list, and PowerMinData or PowerMaxData then reads as -1.
            PowerList_Min = _garneliaAPI.GetFlexiChargerStartChargeEnumValues();
            PowerList_Max = _garneliaAPI.GetFlexiChargerStopChargeEnumValues();
            PowerList_MinIndex = PowerList_Min.IndexOf(_config.Config.GarneliaNotebook.PowerMin);
            PowerList_MaxIndex = PowerList_Max.IndexOf(_config.Config.GarneliaNotebook.PowerMax);
            // Max is tested first, then Normal, then Custom. If no flag is set, no charge call is
            // made.
            if (Power_Max)
                _garneliaAPI.SetMaxCharger();
            else if (Power_Normal)
                _garneliaAPI.SetFlexiChargerSettings(70, 80);
            else if (Power_Custom)
                _garneliaAPI.SetFlexiChargerSettings(PowerMinData, PowerMaxData);
            #endregion

            // Set last, so SaveConfig and the IsLoad-guarded handlers write nothing while the
            // values above are being assigned.
            IsLoad = true;
        }
        /// <summary>
        /// Reapplies the keyboard after resume. It sends black, then the colour at the current
        /// KeyBoardColorIdx, then reloads the index and brightness from the config and sends the
        /// brightness. It returns early when the API is not loaded.
        /// </summary>
        private void LoadKeyBoard()
        {
            if (!_garneliaAPI.Loaded)
                return;
            _garneliaAPI.Set15ColorLEDKeyboardColor(new ColorInfo("", System.Drawing.ColorTranslator.FromHtml("#000000")));
            if (KeyBoardColorIdx > -1 && KeyBoardColorIdx < KeyBoardColorList.Count)
                _garneliaAPI.Set15ColorLEDKeyboardColor(new ColorInfo("", System.Drawing.ColorTranslator.FromHtml(KeyBoardColorList[KeyBoardColorIdx].Color)));
            KeyBoardColorIdx = _config.Config.GarneliaNotebook.KeyColorIndex;
            KeyBoardBri = _config.Config.GarneliaNotebook.KeyBri;
            _garneliaAPI.SetKeyboardBrightness(KeyBoardBri);
        }

        public void Handle(LanguageChangedEventMessage message)
        {

        }

        /// <summary>
        /// 自定义风扇设置
        /// </summary>
        public void FanCustomSetting()
        {
            // Opens the custom fan dialog with a new view model and blocks until the dialog
            // closes. Nothing here reads a result from it.
            _windowManager.ShowDialog(new NoteBookFanCtrlViewModel());
        }

        #region Monitor
        /// <summary>
        /// 背光值改变
        /// </summary>
        public void MonitorBriChanged()
        {
            // Restarts a one-shot 500 ms countdown; a period of -1 means it does not repeat. Each
            // call while the slider moves pushes the write back, so moves at 0, 200 and 400 ms
            // lead to one write near 900 ms.
            BriTimer.Change(500, -1);

        }
        /// <summary>
        /// Runs on a thread-pool thread when the countdown ends. It sends the latest MonitorBri and
        /// saves the whole config.
        /// </summary>
        private void TimerChanged(object state)
        {
            _garneliaAPI.SetBrightness(MonitorBri);
            SaveConfig();
        }
        private Timer BriTimer;
        #endregion

        #region GPU
        /// <summary>
        /// Asks for confirmation first. On Yes, the chosen mode is sent and Windows restarts at
        /// once. On No, the flags are reset from the hardware's current status.
        /// </summary>
        public void GPUChanged()
        {
            if (!_garneliaAPI.Loaded)
                return;
            if (_windowManager.ShowMessageBoxEx(Language.NoteBook_Garnelia_BS0028, "", MessageBoxButton.YesNo, width: 430) == MessageBoxResult.Yes)
            {
                if (GPUMode_Normal)
                    _garneliaAPI.SetGPUSwitchStatus(GPUStatusType.MSMUX);
                else if (GPUMode_Only)
                    _garneliaAPI.SetGPUSwitchStatus(GPUStatusType.DGPU);
                #region 重启
                // shutdown.exe with -f closes running programs without asking, -r restarts, and -t
                // 0 sets no delay.
                Process.Start("shutdown.exe", "-f -r -t 0");//重启
                #endregion
            }
            else
            {
                if (_garneliaAPI.GetCurrentGPUStatus() == GPUStatusType.MSMUX)//双显卡
                    GPUMode_Normal = true;
                else if (_garneliaAPI.GetCurrentGPUStatus() == GPUStatusType.DGPU)//独显直连
                    GPUMode_Only = true;
            }
        }
        #endregion
        #region Fan
        /// <summary>
        /// Max is sent only when FanMode_Max is set. Normal, Custom or no flag all send Normal.
        /// </summary>
        public void FanModeChanged()
        {
            if (!_garneliaAPI.Loaded)
                return;
            if (FanMode_Normal)
                _garneliaAPI.SetFanMode(FanMode.Normal);
            else if (FanMode_Max)
                _garneliaAPI.SetFanMode(FanMode.Max);
            else
                _garneliaAPI.SetFanMode(FanMode.Normal);
            // SaveConfig itself skips the write if ReadyViewData has not finished.
            SaveConfig();
        }
        #endregion
        #region KeyBoard
        /// <summary>
        /// 键盘亮度改变
        /// </summary>
        public void KeyBoardBriChanged()
        {
            // Ignored until ReadyViewData has finished, because ReadyViewData already sends the
            // stored brightness itself.
            if (!IsLoad || !_garneliaAPI.Loaded)
                return;
            _garneliaAPI.SetKeyboardBrightness(KeyBoardBri);
            SaveConfig();
        }
        /// <summary>
        /// 键盘颜色改变
        /// </summary>
        public void KeyBoardColorChanged()
        {
            if (!IsLoad)
                return;
            // An index of -1, or one past the end of the list, is ignored, so nothing is sent or
            // saved.
            if (KeyBoardColorIdx > -1 && KeyBoardColorIdx < KeyBoardColorList.Count)
            {
                //键盘颜色改变
                if (!_garneliaAPI.Loaded)
                    return;
                _garneliaAPI.Set15ColorLEDKeyboardColor(new ColorInfo("", System.Drawing.ColorTranslator.FromHtml(KeyBoardColorList[KeyBoardColorIdx].Color)));
                SaveConfig();
            }
        }

        #endregion
        #region Power

        /// <summary>
        /// Applies the selected charge mode. For Custom, the limits must pass CheckPower first, or
        /// nothing is sent or saved.
        /// </summary>
        public void PowerChanged()
        {
            if (!_garneliaAPI.Loaded)
                return;
            if (Power_Max)
            {
                _garneliaAPI.SetMaxCharger();
            }
            else if (Power_Normal)
            {
                _garneliaAPI.SetFlexiChargerSettings(70, 80);
            }
            else if (Power_Custom)
            {
                if (!CheckPower())
                    return;
                _garneliaAPI.SetFlexiChargerSettings(PowerMinData, PowerMaxData);
            }
            SaveConfig();
        }
        /// <summary>
        /// The selected start-charge value. It is -1 when the list is missing or empty or the index
        /// is out of range. For example, list {50, 60, 70} with index 1 gives 60.
        /// </summary>
        private int PowerMinData
        {
            get
            {
                if (PowerList_Min == null || PowerList_Min.Count == 0 || PowerList_MinIndex < 0 || PowerList_MinIndex >= PowerList_Min.Count)
                    return -1;
                return PowerList_Min[PowerList_MinIndex];
            }
        }
        private int PowerMaxData
        {
            get
            {
                if (PowerList_Max == null || PowerList_Max.Count == 0 || PowerList_MaxIndex < 0 || PowerList_MaxIndex >= PowerList_Max.Count)
                    return -1;
                return PowerList_Max[PowerList_MaxIndex];
            }
        }
        /// <summary>
        /// Runs when the start-charge choice changes. Once loading has finished and no other call
        /// is running, it checks the pair and, in Custom mode only, sends and saves it.
        /// </summary>
        public void SetPowerMin()
        {
            if (!IsLoad)
                return;
            // While UpdatingPower is set, a nested call to SetPowerMin or SetPowerMax returns at
            // once.
            if (UpdatingPower)
                return;
            UpdatingPower = true;
            if (!CheckPower())
            {
                UpdatingPower = false;
                return;
            }
            if (Power_Custom)
            {
                if (!_garneliaAPI.Loaded)
                {
                    UpdatingPower = false;
                    return;
                }
                _garneliaAPI.SetFlexiChargerSettings(PowerMinData, PowerMaxData);
                SaveConfig();
            }
            UpdatingPower = false;
        }
        /// <summary>
        /// Same steps as SetPowerMin, run when the stop-charge choice changes. Both methods share
        /// the UpdatingPower flag.
        /// </summary>
        public void SetPowerMax()
        {
            if (!IsLoad)
                return;
            if (UpdatingPower)
                return;
            UpdatingPower = true;
            if (!CheckPower())
            {
                UpdatingPower = false;
                return;
            }
            if (Power_Custom)
            {
                if (!_garneliaAPI.Loaded)
                {
                    UpdatingPower = false;
                    return;
                }
                _garneliaAPI.SetFlexiChargerSettings(PowerMinData, PowerMaxData);
                SaveConfig();
            }

            UpdatingPower = false;
        }
        /// <summary>
        /// 防止更新异常
        /// </summary>
        private bool UpdatingPower;
        /// <summary>
        /// Copies every current value into the config and writes it out, whatever changed. It
        /// writes nothing before ReadyViewData has finished.
        /// </summary>
        private void SaveConfig()
        {
            if (!IsLoad)
                return;
            // Only Max is stored as 1. Normal and Custom fan modes are both stored as 0.
            if (FanMode_Max)
                _config.Config.GarneliaNotebook.FanModeIndex = 1;
            else
                _config.Config.GarneliaNotebook.FanModeIndex = 0;
            _config.Config.GarneliaNotebook.KeyBri = KeyBoardBri;
            _config.Config.GarneliaNotebook.KeyColorIndex = KeyBoardColorIdx;
            _config.Config.GarneliaNotebook.MonitorBri = MonitorBri;
            // Custom is tested first here, so Custom maps to 2, otherwise Max maps to 1, and
            // anything else maps to 0.
            if (Power_Custom)
                _config.Config.GarneliaNotebook.PowerModeIndex = 2;
            else if (Power_Max)
                _config.Config.GarneliaNotebook.PowerModeIndex = 1;
            else
                _config.Config.GarneliaNotebook.PowerModeIndex = 0;
            // The selected values are stored, not their indices. When nothing valid is selected,
            // -1 is stored, and ReadyViewData then finds no index for it.
            _config.Config.GarneliaNotebook.PowerMin = PowerMinData;
            _config.Config.GarneliaNotebook.PowerMax = PowerMaxData;
            _config.SaveConfig();
        }
        /// <summary>
        /// 检查充电设置是否正确
        /// </summary>
        private bool CheckPower()
        {
            // A stop value not above the start value fails the check, for example start 80 and
            // stop 80. The indices then move to the entries 95 and 100 and false is returned. If
            // either value is missing from its list, that index becomes -1.
            if (PowerMaxData <= PowerMinData)
            {
                PowerList_MinIndex = PowerList_Min.IndexOf(95);
                PowerList_MaxIndex = PowerList_Max.IndexOf(100);
                return false;
            }
            return true;
        }
        #endregion
        #endregion
    }
}
