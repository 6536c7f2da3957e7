/*
 * Drives one LCD panel, reached either through a GPU handle or a named serial port, by passing all
 * device work to an LCD5ACore and deciding once per second what the panel shows. A one-second
 * timer calls TimerChanged, which lets the core reconnect, counts ticks and, when ticks times the
 * interval reach SwitchTime, rotates CurrentDisplayMode through DisplayModes before issuing the
 * core call for that mode's type and data. When the list is empty, an opening animation plays once
 * instead. Enabled and Brightness share state: disabling sends brightness 0 while the stored level
 * is kept. The timer runs only between Start and Stop.
 */
using evreNia.Contracts.LCD;
using evreNia.LCD.CSharp.Model;
using evreNia.NVAPI.CSharp;
using torveNex.Contracts.Hardware;
using System;
using System.Collections.Generic;
using System.Linq;

namespace evreNia.LCD.CSharp
{
    public class LCD5A : ILCD5A, ILCDSplit, ILCD
    {
        /// <summary>
        /// Set by both constructors; every device call in this class goes through it.
        /// </summary>
        private LCD5ACore LCD5ACore;
        /// <summary>
        /// Configured with a 1000 ms interval in both constructors but not started until Start.
        /// </summary>
        private System.Timers.Timer BackTimer;
        private bool _Enabled = true;
        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                // _Enabled is assigned before the Brightness getter is read below, so re-enabling
                // sends the stored level; in the other order it would send 0.
                _Enabled = value;
                LCD5ASetting setting;
                if (!_Enabled)
                {
                    setting = new LCD5ASetting { Bri = 0 };
                }
                else
                {
                    setting = new LCD5ASetting { Bri = Brightness };
                }
                LCD5ACore.SetSetting(setting);
            }
        }
        private int _Brightness = 10;
        public int Brightness
        {
            // Reports 0 while disabled even though _Brightness keeps its value, e.g. _Brightness
            // 10 reads as 0 when disabled and as 10 again once enabled.
            get
            {
                var br = _Brightness;
                if (!_Enabled)
                {
                    br = 0;
                }
                return br;
            }
            set
            {
                // The value is stored even while disabled, but the core receives 0 until Enabled
                // becomes true.
                _Brightness = value;
                var br = _Brightness;
                if (!_Enabled)
                {
                    br = 0;
                }
                var setting = new LCD5ASetting { Bri = br };
                LCD5ACore.SetSetting(setting);
            }
        }

        /// <summary>
        /// When false, ticks still reset the counter but CurrentDisplayMode never advances.
        /// </summary>
        public bool AutoSwitching { get; set; } = true;
        public IEnumerable<LCD5DisplayMode> DisplayModes { get; set; } = new List<LCD5DisplayMode>();
        public IntPtr GPUHandle { get; private set; }
        public torveNex.Contracts.Hardware.HardwareInfo HardwareInfo { get; private set; }
        /// <summary>
        /// Set for the whole of UploadImage; it stops ChangedDisplayMode from rotating modes and
        /// makes a second upload call return at once.
        /// </summary>
        private bool IsUploading;
        /// <summary>
        /// The mode drawn on each tick; null, or a mode without LCD5ModeData, means nothing is
        /// drawn.
        /// </summary>
        LCD5DisplayMode CurrentDisplayMode { get; set; }
        public LCD5ACore.LCD5AOpType OpType { get; set; }
        public evreNia.Contracts.LCD.LCD_IC_VERSION Version { get; set; } = evreNia.Contracts.LCD.LCD_IC_VERSION.V5;
        /// <summary>
        /// -1 while an upload runs, 1 when the source file is missing, 11 after an exception,
        /// otherwise the core's return value.
        /// </summary>
        public int UploadResult { get; private set; }
        public int UploadPercent { get; private set; }
        /// <summary>
        /// hardwareInfo must not be null; only the first GPU load entry reaches the core, and an
        /// empty GPU list gives it null.
        /// </summary>
        public void SetHardwareInfo(torveNex.Contracts.Hardware.HardwareInfo hardwareInfo)
        {
            HardwareInfo = hardwareInfo;

            LCD5ACore.CpuLoadInfo = HardwareInfo.CPULoadInfo;
            LCD5ACore.GpuLoadInfo = HardwareInfo.GPULoadInfo.FirstOrDefault();
            LCD5ACore.DramLoadInfo = HardwareInfo.DRAMLoadInfo;
        }

        /// <summary>
        /// 通过GPUHandle创建LCD
        /// </summary>
        /// <param name="gHandle"></param>
        /// <param name="logCallback"></param>
        public LCD5A(IntPtr gHandle, LogCallbackFun logCallback = null)
        {
            // Unlike the port constructor, this one calls no OpenCom; GPU access goes through the
            // handle passed to the core.
            this.GPUHandle = gHandle;
            LCD5ACore = new LCD5ACore(GPUHandle, logCallback);

            BackTimer = new System.Timers.Timer();
            BackTimer.Elapsed += BackTimer_Elapsed;
            BackTimer.Interval = 1000;
        }

        /// <summary>
        /// 通过COM口创建LCD
        /// </summary>
        /// <param name="comName"></param>
        /// <returns></returns>
        public LCD5A(string comName, LogCallbackFun logCallback = null)
        {
            // GPUHandle stays IntPtr.Zero, and the port name is set on the core before OpenCom is
            // called.
            GPUHandle = IntPtr.Zero;
            LCD5ACore = new LCD5ACore(GPUHandle, logCallback);
            LCD5ACore.LCD5APortName = comName;
            LCD5ACore.OpenCom();
            BackTimer = new System.Timers.Timer();
            BackTimer.Elapsed += BackTimer_Elapsed;
            BackTimer.Interval = 1000;
        }
        private void BackTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            TimerChanged();
        }
        /// <summary>
        /// In milliseconds; with the 1000 ms timer the default of 3000 advances the mode on every
        /// third tick.
        /// </summary>
        public int SwitchTime { get; set; } = 1000 * 3;
        private int tickCount = 0;
        /// <summary>
        /// Cleared on core reconnection, in SetOpType and while the mode list is empty.
        /// </summary>
        public string OldMovName { get; set; }
        public string MovName { get; set; }
        /// <summary>
        /// One-shot latch: the opening animation plays once per stretch of empty DisplayModes and
        /// rearms whenever the list has entries.
        /// </summary>
        bool PlayOPFlag = true;
        /// <summary>
        /// changed = true forces an immediate mode switch and counter reset. The whole body runs
        /// under one lock, so timer ticks and SetDisplayModes calls cannot interleave.
        /// </summary>
        private void TimerChanged(bool changed = false)
        {
            lock (this)
            {
                if (LCD5ACore != null)
                {
                    if (LCD5ACore.Reconnection())
                    {
                        OldMovName = "";
                    }
                    // Returning here skips the tick count, so the counter stays frozen while the
                    // panel is disabled.
                    if (!Enabled)
                        return;
                    if (BackTimer == null)
                    {
                        return;
                    }
                }
                tickCount++;
                if (!changed)
                {
                    // Example with Interval 1000 and SwitchTime 3000: ticks 1 and 2 give 1000 and
                    // 2000, tick 3 gives 3000, which resets the counter and advances the mode. Any
                    // SwitchTime of 1000 or less switches on every tick.
                    if (tickCount * BackTimer.Interval >= SwitchTime)
                    {
                        tickCount = 0;
                        if (AutoSwitching)
                        {
                            ChangedDisplayMode();
                        }
                    }
                }
                else
                {
                    tickCount = 0;
                    if (AutoSwitching)
                    {
                        ChangedDisplayMode();
                    }
                }

                // The empty-list branch below is reached only while a mode with data is still
                // current, because ChangedDisplayMode does nothing on an empty list.
                if (CurrentDisplayMode == null || CurrentDisplayMode.LCD5ModeData == null)
                    return;

                if (Enabled)
                {
                    if (DisplayModes.Count() > 0)
                    {
                        PlayOPFlag = true;
                    }
                    if (DisplayModes.Count() == 0)
                    {
                        this.OldMovName = "";
                        if (PlayOPFlag)
                        {
                            // Every OpType other than Kudan plays Vulcan.
                            if (this.OpType == LCD5ACore.LCD5AOpType.Kudan)
                            {
                                this.LCD5ACore.PlayOP(LCD5ACore.LCD5AOpType.Kudan);
                            }
                            else
                            {
                                this.LCD5ACore.PlayOP(LCD5ACore.LCD5AOpType.Vulcan);
                            }

                            PlayOPFlag = false;
                        }

                        return;
                    }
                    // Each mode type maps to one core call. A Data value without a matching case
                    // in the inner switches sends nothing that tick.
                    switch (CurrentDisplayMode.LCD5ModeType)
                    {
                        case evreNia.Contracts.LCD.LCD5ModeType.CPU1:
                            switch (CurrentDisplayMode.LCD5ModeData.Data)
                            {
                                case LCD5DataType.CpuLoad:
                                    LCD5ACore.SetCPU1(LCD5ACore.LCD5ACPUType.Load);
                                    break;
                                case LCD5DataType.CpuTemp:
                                    LCD5ACore.SetCPU1(LCD5ACore.LCD5ACPUType.Temp);
                                    break;
                                case LCD5DataType.CpuFreq:
                                    LCD5ACore.SetCPU1(LCD5ACore.LCD5ACPUType.Freq);
                                    break;
                                case LCD5DataType.CpuVolt:
                                    LCD5ACore.SetCPU1(LCD5ACore.LCD5ACPUType.Volt);
                                    break;
                                case LCD5DataType.CpuRam:
                                    LCD5ACore.SetCPU1(LCD5ACore.LCD5ACPUType.Ram);
                                    break;
                            }
                            break;
                        case evreNia.Contracts.LCD.LCD5ModeType.CPU5:
                            LCD5ACore.SetCPU5();
                            break;
                        case evreNia.Contracts.LCD.LCD5ModeType.GPU1:
                            switch (CurrentDisplayMode.LCD5ModeData.Data)
                            {
                                case LCD5DataType.GpuLoad:
                                    LCD5ACore.SetGPU1((LCD5ACore.LCD5AGPU)CurrentDisplayMode.LCD5ModeData.GPUThemeModeype, LCD5ACore.LCD5AGPUType.Load);
                                    break;
                                case LCD5DataType.GpuTemp:
                                    LCD5ACore.SetGPU1((LCD5ACore.LCD5AGPU)CurrentDisplayMode.LCD5ModeData.GPUThemeModeype, LCD5ACore.LCD5AGPUType.Temp);
                                    break;
                                case LCD5DataType.GpuFreq:
                                    LCD5ACore.SetGPU1((LCD5ACore.LCD5AGPU)CurrentDisplayMode.LCD5ModeData.GPUThemeModeype, LCD5ACore.LCD5AGPUType.Freq);
                                    break;
                                case LCD5DataType.GpuFanSpeed1:
                                    LCD5ACore.SetGPU1((LCD5ACore.LCD5AGPU)CurrentDisplayMode.LCD5ModeData.GPUThemeModeype, LCD5ACore.LCD5AGPUType.FanSpeed);
                                    break;
                                case LCD5DataType.GpuVolt:
                                    LCD5ACore.SetGPU1((LCD5ACore.LCD5AGPU)CurrentDisplayMode.LCD5ModeData.GPUThemeModeype, LCD5ACore.LCD5AGPUType.Volt);
                                    break;
                                case LCD5DataType.GpuVRam:
                                    LCD5ACore.SetGPU1((LCD5ACore.LCD5AGPU)CurrentDisplayMode.LCD5ModeData.GPUThemeModeype, LCD5ACore.LCD5AGPUType.VRam);
                                    break;
                            }
                            break;
                        case evreNia.Contracts.LCD.LCD5ModeType.GPU3:
                            // GPU3ModeType 0 is sent as 1, and every other value as 2.
                            LCD5ACore.SetGPU3((LCD5ACore.LCD5AGPU)CurrentDisplayMode.LCD5ModeData.GPUThemeModeype, CurrentDisplayMode.LCD5ModeData.GPU3ModeType == 0 ? 1 : 2);
                            break;
                        case evreNia.Contracts.LCD.LCD5ModeType.General1:

                            // Data goes through GetModeType, where Fan chooses among the fan
                            // readings; General2 uses the same Fan for both of its fields.
                            LCD5ACore.SetGeneral1(GetModeType(CurrentDisplayMode.LCD5ModeData.Data, CurrentDisplayMode.LCD5ModeData.Fan));
                            break;
                        case evreNia.Contracts.LCD.LCD5ModeType.General2:
                            LCD5ACore.SetGeneral2(GetModeType(CurrentDisplayMode.LCD5ModeData.Data, CurrentDisplayMode.LCD5ModeData.Fan), GetModeType(CurrentDisplayMode.LCD5ModeData.Data2, CurrentDisplayMode.LCD5ModeData.Fan));
                            break;
                        case evreNia.Contracts.LCD.LCD5ModeType.Time:
                            LCD5ACore.SetTime((LCD5ACore.LCD5ATimeType)CurrentDisplayMode.LCD5ModeData.TimeModeType);
                            break;
                        case evreNia.Contracts.LCD.LCD5ModeType.Image:
                            // The file extension follows the IC version: .pak for V5 and .h264 for
                            // V6. Any other version, such as VM, sends nothing.
                            if (evreNia.Contracts.LCD.LCD_IC_VERSION.V5 == Version)
                            {
                                LCD5ACore.SetImg(CurrentDisplayMode.LCD5ModeData.ImageName + ".pak");
                            }
                            else if (evreNia.Contracts.LCD.LCD_IC_VERSION.V6 == Version)
                            {
                                LCD5ACore.SetImg(CurrentDisplayMode.LCD5ModeData.ImageName + ".h264");
                            }
                            break;
                        case evreNia.Contracts.LCD.LCD5ModeType.Kudan:
                            LCD5ACore.PlayOP(LCD5ACore.LCD5AOpType.Kudan);
                            break;
                        case evreNia.Contracts.LCD.LCD5ModeType.Vulcan:
                            LCD5ACore.PlayOP(LCD5ACore.LCD5AOpType.Vulcan);
                            break;
                        default:

                            break;
                    }
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Maps one to one, except that fan speed uses fan: 1 gives GpuFanSpeed2, 2 gives
        /// GpuFanSpeed3, and 0 or any other value gives GpuFanSpeed1. Unlisted data falls back to
        /// GpuLoad.
        /// </summary>
        private LCD5ACore.LCD5AGeneralType GetModeType(LCD5DataType data, int fan = 0)
        {
            switch (data)
            {
                case LCD5DataType.GpuLoad:
                    return LCD5ACore.LCD5AGeneralType.GpuLoad;
                case LCD5DataType.GpuTemp:
                    return LCD5ACore.LCD5AGeneralType.GpuTemp;
                case LCD5DataType.GpuFreq:
                    return LCD5ACore.LCD5AGeneralType.GpuFreq;
                case LCD5DataType.GpuFanSpeed1:
                    if (fan == 1)
                    {
                        return LCD5ACore.LCD5AGeneralType.GpuFanSpeed2;
                    }
                    else if (fan == 2)
                    {
                        return LCD5ACore.LCD5AGeneralType.GpuFanSpeed3;
                    }
                    else
                    {
                        return LCD5ACore.LCD5AGeneralType.GpuFanSpeed1;
                    }
                case LCD5DataType.GpuVolt:
                    return LCD5ACore.LCD5AGeneralType.GpuVolt;
                case LCD5DataType.GpuVRam:
                    return LCD5ACore.LCD5AGeneralType.GpuVRam;
                case LCD5DataType.CpuLoad:
                    return LCD5ACore.LCD5AGeneralType.CpuLoad;
                case LCD5DataType.CpuTemp:
                    return LCD5ACore.LCD5AGeneralType.CpuTemp;
                case LCD5DataType.CpuFreq:
                    return LCD5ACore.LCD5AGeneralType.CpuFreq;
                case LCD5DataType.CpuVolt:
                    return LCD5ACore.LCD5AGeneralType.CpuVolt;
                case LCD5DataType.CpuRam:
                    return LCD5ACore.LCD5AGeneralType.CpuRam;
                default:
                    return LCD5ACore.LCD5AGeneralType.GpuLoad;
            }

        }

        //切换显示模式
        private void ChangedDisplayMode()
        {
            if (IsUploading) return;
            if (DisplayModes.Count() == 0) return;
            if (CurrentDisplayMode == null)
            {
                CurrentDisplayMode = this.DisplayModes.First();
            }
            var tempModes = this.DisplayModes.ToList();
            int index = tempModes.IndexOf(CurrentDisplayMode);
            if (index >= 0)
            {
                if (tempModes.Count - 1 > index)
                {
                    index++;
                }
                else
                {
                    index = 0;
                }
            }
            else
            {
                index = 0;
            }

            if (tempModes.Count > 0)
                CurrentDisplayMode = tempModes[index];
        }

        #region 常用
        /// <summary>
        /// Closes the core's serial link and halts further ticks.
        /// </summary>
        public void Close()
        {
            if (LCD5ACore != null)
            {
                LCD5ACore.CloseCOM();
            }
            if (BackTimer != null)
            {
                BackTimer.Stop();
            }
        }

        /// <summary>
        /// Resets the rotation to the first mode when the list is non-empty. The timer starts even
        /// when the list is empty.
        /// </summary>
        public void Start()
        {
            if (DisplayModes != null && DisplayModes.Count() > 0)
            {
                this.CurrentDisplayMode = DisplayModes.FirstOrDefault();
            }
            BackTimer.Start();
        }

        public void Stop()
        {
            BackTimer.Stop();
        }
        #endregion

        public int GetID()
        {
            return LCD5ACore.GetID();
        }

        public void SetID(int id)
        {
            LCD5ACore.SetID(id);
        }
        /// <summary>
        /// Null or empty names are ignored. The file is shown directly, outside the rotation, and
        /// the next tick redraws CurrentDisplayMode when it has data.
        /// </summary>
        public void PlayMov(string movName)
        {

            if (string.IsNullOrEmpty(movName))
                return;
            MovName = movName;
            LCD5ACore.SetImg(movName);
        }

        public void DeleteMov(string lcdFileName)
        {
            LCD5ACore.DeleteMov(lcdFileName);
        }

        /// <summary>
        /// Only blanks the current mode's image fields; no device call is made here.
        /// </summary>
        public void ReloadMov()
        {
            if (CurrentDisplayMode != null && CurrentDisplayMode.LCD5ModeData != null)
            {
                CurrentDisplayMode.LCD5ModeData.ImageName = "";
                CurrentDisplayMode.LCD5ModeData.ImageSouce = "";
            }
        }

        public void SetOpType(int opType)
        {
            OldMovName = "";
            LCD5ACore.SetOP(opType);
        }

        public List<LCD5AFileInfo> GetImages()
        {
            return LCD5ACore.GetImages();
        }

        public double GetLCDSize()
        {
            return LCD5ACore.GetSDSize();
        }

        public void SetDisplayModes(List<LCD5DisplayMode> mode)
        {
            DisplayModes = mode;
            // Forced tick, so the new list takes effect at once instead of after SwitchTime.
            TimerChanged(true);
        }

        public void SetStartIMG(string name)
        {
            LCD5ACore.SetStartIMG(name);
        }

        /// <summary>
        /// The flag is set before the background task starts, so a concurrent call returns true at
        /// once. The work runs on the thread pool, and callers follow it through UploadPercent and
        /// UploadResult. A normal completion returns true, and an exception in the task propagates
        /// through the await.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> UploadImage(string lcdFileName, string uploadFilePath)
        {
            if (IsUploading)
                return true;
            IsUploading = true;

            await System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    IsUploading = true;
                    this.UploadResult = -1;
                    UploadPercent = 0;
                    if (!System.IO.File.Exists(uploadFilePath))
                    {
                        this.IsUploading = false;
                        this.UploadResult = 1;
                        return;
                    }
                    var data = System.IO.File.ReadAllBytes(uploadFilePath);
                    if (Version == evreNia.Contracts.LCD.LCD_IC_VERSION.V6)
                    {
                        // V6 devices have the core's Upload512Flag set before the data is sent.
                        LCD5ACore.Upload512Flag = true;
                    }
                    UploadResult = LCD5ACore.UploadImage(data, lcdFileName, UploadImgProgressFunc);
                }
                catch (Exception ex)
                {
                    UploadResult = 11;
                    throw ex;
                }
                finally
                {
                    // Runs on success, on a missing file and on an exception alike, so mode
                    // rotation resumes.
                    IsUploading = false;
                }
            });
            return true;
        }

        private void UploadImgProgressFunc(double value)
        {
            // Truncated toward zero, e.g. 42.9 becomes 42.
            UploadPercent = (int)value;
        }

        public LCD5ASetting GetSetting()
        {
            return LCD5ACore.GetSetting();
        }

        public void SetSetting(LCD5ASetting setting)
        {
            // This already sends a setting carrying only Bri; the full setting follows below.
            Brightness = setting.Bri;
            var bri = setting.Bri;
            if (!_Enabled)
            {
                // Example: Bri 50 while disabled sends 0 to the core, and the caller's setting and
                // _Brightness both hold 50 afterward.
                setting.Bri = 0;
            }
            LCD5ACore.SetSetting(setting);
            setting.Bri = bri;
        }

        public void SetLang(int lang)
        {
            LCD5ACore.SetLang(lang);
        }

        public void SetSwitchTime(int time)
        {
            // Milliseconds; tickCount is not reset, so the new value applies at the next tick's
            // comparison.
            SwitchTime = time;
        }

        public bool IsI2C()
        {
            return LCD5ACore.IsI2C();
        }
        public bool IsCOM()
        {
            return LCD5ACore.IsCOM();
        }
    }
}
