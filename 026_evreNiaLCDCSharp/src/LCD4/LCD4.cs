using evreNia.Contracts.LCD;
using evreNia.LCD.CSharp.LCD4.Core;
using torveNex.Contracts.Hardware;
using System;
using System.Collections.Generic;
using System.Linq;

namespace evreNia.LCD.CSharp.LCD4
{
    /// <summary>
    /// Wraps one LCD4A screen, reached through a graphics card's I2C bus or a serial port, and
    /// drives it from a one-second timer that rotates through DisplayModes (as LCD5A does).
    /// </summary>
    public class LCD4 : ILCD4
    {
        private LCD4ACore LCD4ACore;
        private System.Timers.Timer BackTimer;
        private bool IsUploading;
        private bool PlayOPFlag = true;
        private int tickCount;
        private bool _Enabled = true;
        private int _Brightness = 10;
        private int _BackgroundOpacity = 50;

        public LCD4(IntPtr gHandle, LCD4ACore core)
        {
            GPUHandle = gHandle;
            LCD4ACore = core;
            BackTimer = new System.Timers.Timer();
            BackTimer.Elapsed += (s, e) => TimerChanged();
            BackTimer.Interval = 1000;
        }

        public LCD_IC_VERSION Version => LCD_IC_VERSION.LCD4;
        public IntPtr GPUHandle { get; private set; }
        public int Language { get => LCD4ACore.Lang; set => LCD4ACore.Lang = value; }
        public int SwitchTime { get; set; } = 1000 * 3;
        public bool AutoSwitching { get; set; } = true;
        public string MovName { get; set; }
        public LCD4ACore.LCD4AOPType OpType { get; set; }
        public IEnumerable<LCD4DisplayMode> DisplayModes { get; set; } = new List<LCD4DisplayMode>();
        LCD4DisplayMode CurrentDisplayMode { get; set; }
        public int UploadResult { get; private set; }
        public int UploadPercent { get; private set; }

        /// <summary>
        /// The Vulcan opening animation, otherwise Kudan.
        /// </summary>
        public bool IsVulcan
        {
            get => OpType == LCD4ACore.LCD4AOPType.Vulcan;
            set => OpType = value ? LCD4ACore.LCD4AOPType.Vulcan : LCD4ACore.LCD4AOPType.Kudan;
        }

        /// <summary>
        /// Turning the screen off sends brightness 0 but keeps the stored level.
        /// </summary>
        public bool Enabled
        {
            get => _Enabled;
            set
            {
                _Enabled = value;
                SendSetting();
            }
        }

        public int Brightness
        {
            get => _Enabled ? _Brightness : 0;
            set
            {
                _Brightness = value;
                SendSetting();
            }
        }

        public int BackgroundOpacity
        {
            get => _BackgroundOpacity;
            set
            {
                _BackgroundOpacity = value;
                SendSetting();
            }
        }

        private void SendSetting()
        {
            LCD4ACore.LCD4A_SetSetting(new LCD4ASetting { Bri = Brightness, Opt = BackgroundOpacity });
        }

        private void TimerChanged(bool changed = false)
        {
            lock (this)
            {
                LCD4ACore.Reconnection();
                if (!Enabled)
                    return;
                tickCount++;
                if (changed || tickCount * BackTimer.Interval >= SwitchTime)
                {
                    tickCount = 0;
                    if (AutoSwitching)
                    {
                        ChangedDisplayMode();
                    }
                }

                // With an empty mode list the opening animation is sent once.
                if (DisplayModes.Count() == 0)
                {
                    if (PlayOPFlag)
                    {
                        LCD4ACore.LCD4A_PlayOP(OpType);
                        PlayOPFlag = false;
                    }
                    return;
                }
                PlayOPFlag = true;
                if (CurrentDisplayMode == null || CurrentDisplayMode.LCD4DataMode == null)
                    return;

                var data = CurrentDisplayMode.LCD4DataMode;
                switch (CurrentDisplayMode.LCDModelType)
                {
                    case LCDModelType.CPU:
                        LCD4ACore.LCD4A_CPUDisplay(data.ConcentrationType == ConcentrationType.AMD ? LCD4ACore.LCD4ACPU.AMD : LCD4ACore.LCD4ACPU.Intel);
                        break;
                    case LCDModelType.GPU:
                        LCD4ACore.LCD4A_GPUDisplay(data.ConcentrationType == ConcentrationType.Kudan ? LCD4ACore.LCD4AGPU.Kudan : LCD4ACore.LCD4AGPU.Vulcan);
                        break;
                    case LCDModelType.Vulcan:
                        LCD4ACore.LCD4A_PlayOP(LCD4ACore.LCD4AOPType.Vulcan);
                        break;
                    case LCDModelType.Kudan:
                        LCD4ACore.LCD4A_PlayOP(LCD4ACore.LCD4AOPType.Kudan);
                        break;
                    case LCDModelType.WuShanWuXing:
                        LCD4ACore.LCD4A_PlayOP(LCD4ACore.LCD4AOPType.WuShanWuxing);
                        break;
                    case LCDModelType.SingleScreen:
                        // The single screen keeps its source and value in the CPU fields, the
                        // source being either the CPU or the GPU.
                        LCD4ACore.LCD4A_SingleDisplay(GetParam(data.CPULCDCheckDataType), data.CPULCDCheckType == LCDCheckType.GPU ? LCD4ACore.LCD4ASingleMode.GPU : LCD4ACore.LCD4ASingleMode.CPU);
                        break;
                    case LCDModelType.DoubleScreen:
                        LCD4ACore.LCD4A_DoubleDisplay(GetParam(data.CPULCDCheckDataType), GetParam(data.GPULCDCheckDataType));
                        break;
                    case LCDModelType.Time:
                        LCD4ACore.LCD4A_TimeDisplay();
                        break;
                    case LCDModelType.Custom:
                    case LCDModelType.CustomImg:
                        LCD4ACore.LCD4A_PlayIMG(data.ImageName);
                        break;
                }
            }
        }

        private static LCD4ACore.LCD4AParam GetParam(LCDCheckDataType data)
        {
            switch (data)
            {
                case LCDCheckDataType.Frequency:
                    return LCD4ACore.LCD4AParam.Freq;
                case LCDCheckDataType.Temperature:
                    return LCD4ACore.LCD4AParam.Temp;
                case LCDCheckDataType.FanSpeed:
                    return LCD4ACore.LCD4AParam.Fan;
                default:
                    return LCD4ACore.LCD4AParam.Usage;
            }
        }

        private void ChangedDisplayMode()
        {
            if (IsUploading) return;
            var tempModes = DisplayModes.ToList();
            if (tempModes.Count == 0) return;
            int index = tempModes.IndexOf(CurrentDisplayMode);
            CurrentDisplayMode = tempModes[index >= 0 && index < tempModes.Count - 1 ? index + 1 : 0];
        }

        public void Start()
        {
            CurrentDisplayMode = DisplayModes?.FirstOrDefault();
            BackTimer.Start();
        }

        public void Stop()
        {
            BackTimer.Stop();
        }

        public void Close()
        {
            LCD4ACore.CloseCOM();
            BackTimer.Stop();
        }

        public string GetComName()
        {
            return LCD4ACore.LCD4APortName;
        }

        public bool IsCom()
        {
            return LCD4ACore.IsOpenCom();
        }

        public void SetCpuInfo(CPULoadInfo loadInfo)
        {
            LCD4ACore.CpuLoadInfo = loadInfo;
        }

        public void SetSystemFanInfo(SystemFanInfo loadInfo)
        {
            LCD4ACore.SysFanInfo = loadInfo;
        }

        /// <summary>
        /// Nothing sends this; the fan pages read SetSystemFanInfo.
        /// </summary>
        public void SetMainBoardFanInfo(int loadInfo)
        {
        }

        public LCD4ASetting GetSetting()
        {
            LCD4ACore.LCD4A_GetSetting(out LCD4ASetting setting);
            return setting;
        }

        public void SetMovNmae(string movName)
        {
            if (string.IsNullOrEmpty(movName))
                return;
            MovName = movName;
            LCD4ACore.LCD4A_PlayIMG(movName);
        }

        public void DeleteMov(string lcdFileName)
        {
            LCD4ACore.LCD4A_DeleteIMG(lcdFileName);
        }

        public void ReloadMov()
        {
            if (CurrentDisplayMode != null && CurrentDisplayMode.LCD4DataMode != null)
            {
                CurrentDisplayMode.LCD4DataMode.ImageName = "";
                CurrentDisplayMode.LCD4DataMode.ImageSouce = "";
            }
        }

        public void SetCPUName(string CPUName)
        {
            LCD4ACore.CPUName = CPUName;
        }

        /// <summary>
        /// 0 Vulcan, 1 Kudan, 2 WuShanWuXing (LCD4AStartOPType); OpType is the same animation.
        /// </summary>
        public void SetBootAnimation(int opType)
        {
            OpType = (LCD4ACore.LCD4AOPType)(opType + 1);
            LCD4ACore.LCD4A_SetStartOP((LCD4ACore.LCD4AStartOPType)opType);
        }

        public void SetBootAnimation(bool isVulcan)
        {
            SetBootAnimation(isVulcan ? 0 : 1);
        }

        public List<LCD4AFileInfo> GetImages()
        {
            return LCD4ACore.LCD4A_GetIMGList();
        }

        public double GetLCDSize()
        {
            LCD4ACore.LCD4A_GetSDSpace(out LCD4ACoreType.LCD4ASDSpace space);
            return space.FreeSpace;
        }

        public void SetDisplayModes(IEnumerable<LCD4DisplayMode> DisplayModes)
        {
            this.DisplayModes = DisplayModes;
            TimerChanged(true);
        }

        public void SetStartIMG(string lcdFileName)
        {
            LCD4ACore.LCD4A_SetStartIMG(lcdFileName);
        }

        /// <summary>
        /// A second call while an upload runs returns at once. UploadResult is -1 while running
        /// and FirmwareNotFound (1) when the file is missing.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> UploadImage(string lcdFileName, string uploadFileName)
        {
            if (IsUploading)
                return true;
            IsUploading = true;
            await System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    IsUploading = true;
                    UploadResult = -1;
                    UploadPercent = 0;
                    if (!System.IO.File.Exists(uploadFileName))
                    {
                        UploadResult = (int)LCD4AUploadMsg.FirmwareNotFound;
                        return;
                    }
                    UploadResult = LCD4ACore.LCD4A_UploadIMG(System.IO.File.ReadAllBytes(uploadFileName), lcdFileName, value => UploadPercent = (int)value);
                }
                finally
                {
                    IsUploading = false;
                }
            });
            return true;
        }
    }
}
