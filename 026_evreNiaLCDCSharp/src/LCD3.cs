/*
 * Wraps an LCD3Core to drive an LCD3 panel, either full-screen or split into left and right modes.
 * A one-second timer records display data, advances the active layout's modes each SwitchTime, and
 * re-sends them. In the single layout, OldMode and OldMovName track the last mode the core
 * accepted, so unchanged file playback is not re-sent and a monitor record follows each mode
 * change. Brightness, opacity and the enable flag go out together in one LCD3Setting, with
 * brightness sent as 0 while disabled. Uploads run on a background task, pause mode rotation, and
 * end by resetting the modes to the first entries of their lists.
 */
using evreNia.Contracts.LCD;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace evreNia.LCD.CSharp
{
    /// <summary>
    /// SetCusTextInfo fills Font with the firmware's reversed size index, FontColor and up to three
    /// text lines, leaving the other fields as they were.
    /// </summary>
    public struct LCD3CustomTextModel
    {
        public int ColorMode { get; set; }

        public int ColorTimePeriod { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public int Font { get; set; }

        public int MotionMode { get; set; }

        public int MotionSpeed { get; set; }

        public Color FontColor { get; set; }

        public string TextLine1 { get; set; }

        public string TextLine2 { get; set; }

        public string TextLine3 { get; set; }
    }

    public struct LCD3FileInfo
    {
        public int FileSize { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>
    /// This class fills only Brightness and BackgroundOpacity before passing it to LCD3_SetSetting,
    /// so the other fields go out as 0.
    /// </summary>
    public struct LCD3Setting
    {
        /// <summary>
        /// 屏幕亮度
        /// </summary>
        public int Brightness { get; set; }
        /// <summary>
        /// 背景透明度
        /// </summary>
        public int BackgroundOpacity { get; set; }
        /// <summary>
        /// Major Version
        /// </summary>
        public int Major { get; set; }
        /// <summary>
        /// Minor Version
        /// </summary>
        public int Minor { get; set; }
        /// <summary>
        /// Firmware Type
        /// </summary>
        public int FWType { get; set; }
        /// <summary>
        /// Opening Mode （0-显示GPU信息， 1-显示背景）
        /// </summary>
        public int OpeningMode { get; set; }
        /// <summary>
        /// User Byte
        /// </summary>
        public int UserByte { get; set; }
    }

    public struct LCD3SDSpace
    {
        /// <summary>
        /// 总空间
        /// </summary>
        public int TotalSpace { get; set; }
        /// <summary>
        /// 可用空间
        /// </summary>
        public int FreeSpace { get; set; }
    }

    public class LCD3 : ILCD3
    {
        LCD3Core LCD3Core;
        #region 设置数据
        /// <summary>
        /// 自动切换的时间
        /// </summary>
        public int SwitchTime { get; set; } = 10000;
        /// <summary>
        /// 是否自动切换显示模式
        /// </summary>
        public bool AutoSwitching { get; set; } = true;
        private bool _IsDoubleDisplay;

        /// <summary>
        /// AnimatedImage is last, so the default rotation wraps from it back to GpuFreq.
        /// </summary>
        public IEnumerable<LCD3DisplayMode> SingleDisplayModes { get; set; } = new List<LCD3DisplayMode> { LCD3DisplayMode.GpuFreq, LCD3DisplayMode.GpuFan, LCD3DisplayMode.GpuTemp, LCD3DisplayMode.GpuUsage, LCD3DisplayMode.AnimatedImage };
        public IEnumerable<LCD3DisplayMode> DoubleLeftDisplayModes { get; set; } = new List<LCD3DisplayMode> { LCD3DisplayMode.GpuFreq, LCD3DisplayMode.GpuFan, LCD3DisplayMode.GpuTemp, LCD3DisplayMode.GpuUsage };
        /// <summary>
        /// The default right list has one entry, so rotation keeps the right half on AnimatedImage.
        /// </summary>
        public IEnumerable<LCD3DisplayMode> DoubleRightDisplayModes { get; set; } = new List<LCD3DisplayMode> { LCD3DisplayMode.AnimatedImage };

        /// <summary>
        /// Start resets only the two double-layout modes from their lists, while RefeshDisplayMode
        /// resets all three.
        /// </summary>
        private LCD3DisplayMode CurrentSingleDisplayMode { get; set; } = LCD3DisplayMode.AnimatedImage;
        private LCD3DisplayMode CurrentDoubleLeftDisplayMode { get; set; } = LCD3DisplayMode.GpuFan;
        private LCD3DisplayMode CurrentDoubleRightDisplayMode { get; set; } = LCD3DisplayMode.AnimatedImage;
        #endregion
        System.Timers.Timer BackTimer;
        /// <summary>
        /// Counts enabled, non-text ticks toward SwitchTime. It is reset on each switch and by
        /// RefeshDisplayMode.
        /// </summary>
        private int tickCount;
        /// <summary>
        /// Set by Dir when the orientation changes; the next single-layout refresh clears it and
        /// resends the monitor record.
        /// </summary>
        private bool dirIsChanged;
        /// <summary>
        /// While this is set, ChangedDisplayMode does nothing.
        /// </summary>
        private bool IsUploading;
        /// <summary>
        /// MovName at the last successful LCD3_SingleDisplay, used to skip re-sending unchanged
        /// file playback.
        /// </summary>
        private string OldMovName = "";
        /// <summary>
        /// Last single mode the core accepted. Background is not in the default single list, so the
        /// first refresh counts as a mode change.
        /// </summary>
        private LCD3DisplayMode OldMode = LCD3DisplayMode.Background;
        private int _BackgroundOpacity = 50;
        private int _Brightness = 10;
        private bool _Enabled = true;

        public LCD3(IntPtr gHandle, LCD_IC_VERSION version, LogCallbackFun logCallback = null)
        {
            GPUHandle = gHandle;
            Version = version;
            LCD3Core = new LCD3Core(gHandle, logCallback);
            Thread.Sleep(100);
            LCD3Core.Open();
            BackTimer = new System.Timers.Timer();
            BackTimer.Elapsed += TimerElapsedEventHandler;
            // The tick unit for the SwitchTime count; the timer does not run until Start.
            BackTimer.Interval = 1000d;
        }

        public void Start()
        {
            LCD3Core.LCD3_SetGpuModel();
            //恢复模式
            if (DoubleLeftDisplayModes != null && DoubleLeftDisplayModes.Count() > 0)
            {
                CurrentDoubleLeftDisplayMode = DoubleLeftDisplayModes.FirstOrDefault();
            }

            if (DoubleRightDisplayModes != null && DoubleRightDisplayModes.Count() > 0)
            {
                CurrentDoubleRightDisplayMode = DoubleRightDisplayModes.FirstOrDefault();
            }

            BackTimer.Start();
        }

        public void Stop()
        {
            BackTimer.Stop();
        }

        public void Close()
        {
            BackTimer.Stop();
            LCD3Core.Close();
        }

        public LCD_IC_VERSION Version { get; private set; }
        public IntPtr GPUHandle { get; private set; }

        /// <summary>
        /// 背景透明度
        /// </summary>
        public int BackgroundOpacity
        {
            get => _BackgroundOpacity;
            set
            {
                _BackgroundOpacity = value;
                // Brightness here is the property, so 0 is sent while the panel is disabled.
                LCD3Core.LCD3_SetSetting(new LCD3Setting
                {
                    BackgroundOpacity = _BackgroundOpacity,
                    Brightness = Brightness
                });
            }
        }

        /// <summary>
        /// 语言，0–简体中文版，1–英文版
        /// </summary>
        public int Language
        {
            get => LCD3Core.Lang;
            set
            {
                LCD3Core.Lang = value;
            }
        }

        /// <summary>
        /// 屏幕亮度
        /// </summary>
        public int Brightness
        {
            // Reads 0 while disabled, but _Brightness is kept, so re-enabling restores the stored
            // level (for example 10).
            get => _Enabled ? _Brightness : 0;
            set
            {
                _Brightness = value;
                int bright = _Enabled ? _Brightness : 0;
                LCD3Core.LCD3_SetSetting(new LCD3Setting
                {
                    BackgroundOpacity = BackgroundOpacity,
                    Brightness = bright
                });
            }
        }

        /// <summary>
        /// 启用屏幕
        /// </summary>
        public bool Enabled
        {
            get => _Enabled;
            set
            {
                // The flag is stored before the write so the Brightness getter already reflects
                // it: disabling sends brightness 0 with the current opacity.
                _Enabled = value;
                LCD3Core.LCD3_SetSetting(new LCD3Setting
                {
                    BackgroundOpacity = BackgroundOpacity,
                    Brightness = Brightness
                });
            }
        }

        /// <summary>
        /// Writes all three backing fields, then makes a single device write; the parameters shadow
        /// the fields, hence the this. prefixes.
        /// </summary>
        public void SetLCD3Setting(int _BackgroundOpacity, int _Brightness, bool _Enabled)
        {
            this._BackgroundOpacity = _BackgroundOpacity;
            this._Brightness = _Brightness;
            this._Enabled = _Enabled;
            LCD3Core.LCD3_SetSetting(new LCD3Setting
            {
                BackgroundOpacity = BackgroundOpacity,
                Brightness = Brightness
            });
        }

        /// <summary>
        /// 设置屏幕方向
        /// </summary>
        public int Dir
        {
            get => LCD3Core.Dir;
            set
            {
                // An equal value changes nothing, so no monitor record is resent for it.
                if (LCD3Core.Dir != value)
                {
                    LCD3Core.Dir = value;
                    dirIsChanged = true;
                }
            }
        }

        /// <summary>
        /// 自定义文字字体颜色
        /// </summary>
        public Color FontColor
        {
            get => LCD3Core.FontColor;
            set => LCD3Core.FontColor = value;
        }

        /// <summary>
        /// 动画名称
        /// </summary>
        public string MovName
        {
            get => LCD3Core.MovName;
            set => LCD3Core.MovName = value;
        }


        /// <summary>
        /// 双屏显示
        /// </summary>
        public bool IsDoubleDisplay
        {
            get => _IsDoubleDisplay;
            set
            {
                _IsDoubleDisplay = value;
                // Changing the layout also advances the modes of the newly chosen layout, unless
                // an upload is running.
                ChangedDisplayMode();
            }
        }

        /// <summary>
        /// 是否显示自定义文本
        /// </summary>
        public bool IsDisplayCustomText { get; set; } = false;

        /// <summary>
        /// 自定义文本Model
        /// </summary>
        public LCD3CustomTextModel CustomTextModel { get; set; }

        /// <summary>
        /// Clamps fontSize to 0..2 before reversing it, so 5 becomes 2 and is sent as Font 0.
        /// Carriage returns are removed and the text is split on newlines, keeping at most three
        /// lines: "A\r\nB" gives "A", "B" and an empty third line. The panel is updated now only if
        /// custom text is showing.
        /// </summary>
        public void SetCusTextInfo(int fontSize, Color fontColor, string text)
        {
            // CustomTextModel is a struct property, so a copy is edited and assigned back; setting
            // a field through the property directly would not compile.
            var distextModel = CustomTextModel;

            fontSize = fontSize > 2 ? 2 : fontSize;
            fontSize = fontSize < 0 ? 0 : fontSize;
            distextModel.Font = 2 - fontSize;//固件模式设计不同所以需要反转 ，1 = Small(16 pixels) ，2=Medium(32 pixels)，0=Large(64 pixels)
            distextModel.FontColor = fontColor;
            if (string.IsNullOrEmpty(text))
            {
                distextModel.TextLine1 = "";
                distextModel.TextLine2 = "";
                distextModel.TextLine3 = "";
            }
            else
            {
                text = text.Replace("\r", "");
                var texts = text.Split('\n');
                distextModel.TextLine2 = "";
                distextModel.TextLine3 = "";
                if (texts.Length > 0)
                {
                    distextModel.TextLine1 = texts[0];
                }
                if (texts.Length > 1)
                {
                    distextModel.TextLine2 = texts[1];
                }
                if (texts.Length > 2)
                {
                    distextModel.TextLine3 = texts[2];
                }
            }
            CustomTextModel = distextModel;

            if (IsDisplayCustomText)
            {
                LCD3Core.LCD3_PlayCustomText(CustomTextModel);
            }
        }
        /// <summary>
        /// Data is recorded on every tick. While custom text is shown or the panel is disabled,
        /// ticks are neither counted nor refreshed, which delays the next switch.
        /// </summary>
        private void TimerElapsedEventHandler(object sender, ElapsedEventArgs e)
        {
            LCD3Core.RecordDisplayData();
            if (IsDisplayCustomText)
            {
                return;
            }
            if (!Enabled)
            {
                return;
            }
            // Incremented before the test, so with 1000 ms and SwitchTime 10000 the first switch
            // comes on the 10th counted tick, when 10 * 1000 reaches 10000.
            tickCount++;

            if (tickCount * BackTimer.Interval >= SwitchTime)
            {
                tickCount = 0;
                if (AutoSwitching)
                {
                    //自动切换下显示模式
                    ChangedDisplayMode();
                }
            }

            // 显示屏刷新
            if (Enabled)
            {
                if (IsDoubleDisplay)
                {
                    LCD3Core.LCD3_DoubleDisplay(CurrentDoubleLeftDisplayMode, CurrentDoubleRightDisplayMode);
                }
                else
                {
                    //如果 之前 和 现在 都是 FileDataDisplay 则不用 刷新
                    if (OldMode == LCD3DisplayMode.FileDataDisplay && CurrentSingleDisplayMode == LCD3DisplayMode.FileDataDisplay && OldMovName == MovName)
                    {
                        // MovName is part of the test, so a new file name is sent even though the
                        // mode stays FileDataDisplay.
                        return;
                    }
                    bool res = LCD3Core.LCD3_SingleDisplay(CurrentSingleDisplayMode);

                    //如果模式发生了改变，延时200毫秒再传监控数据，否则可能立即显示最后一幅动画
                    if (OldMode != CurrentSingleDisplayMode || dirIsChanged)
                    {
                        // Cleared whether or not the display call succeeded.
                        dirIsChanged = false;
                        Thread.Sleep(200);
                        //监控数据
                        LCD3Core.LCD3_SetMonitorRecord(CurrentSingleDisplayMode);
                    }

                    //设置状态
                    if (res)
                    {
                        // OldMode and OldMovName advance only on success, so a refused display is
                        // retried next tick and still counts as a mode change.
                        if (OldMode != CurrentSingleDisplayMode)
                        {
                            OldMode = CurrentSingleDisplayMode;
                        }

                        if (OldMovName != MovName)
                        {
                            OldMovName = MovName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advances the active layout one step, wrapping at the end. With the default single list,
        /// AnimatedImage at index 4 moves to GpuFreq, and a mode missing from its list restarts at
        /// index 0. An empty list falls back to AnimatedImage. In the double layout the two halves
        /// advance independently.
        /// </summary>
        private void ChangedDisplayMode()
        {
            if (IsUploading)
            {
                return;
            }

            if (IsDoubleDisplay)
            {
                // If either list is null, neither half changes.
                if (DoubleLeftDisplayModes == null || DoubleRightDisplayModes == null)
                {
                    return;
                }

                List<LCD3DisplayMode> DoubleLeftlist = DoubleLeftDisplayModes.ToList();
                List<LCD3DisplayMode> DoubleRightlist = DoubleRightDisplayModes.ToList();

                int currentLeftIndex = DoubleLeftlist.IndexOf(CurrentDoubleLeftDisplayMode);
                int currentRightIndex = DoubleRightlist.IndexOf(CurrentDoubleRightDisplayMode);

                if (currentLeftIndex >= 0)
                {

                    if (DoubleLeftlist.Count - 1 > currentLeftIndex)
                    {
                        currentLeftIndex++;
                    }
                    else
                    {
                        currentLeftIndex = 0;
                    }
                }
                else
                {
                    currentLeftIndex = 0;
                }
                if (DoubleLeftlist.Count > 0)
                {
                    CurrentDoubleLeftDisplayMode = DoubleLeftlist[currentLeftIndex];
                }
                else
                {
                    CurrentDoubleLeftDisplayMode = LCD3DisplayMode.AnimatedImage;
                }


                if (currentRightIndex >= 0)
                {

                    if (DoubleRightlist.Count - 1 > currentRightIndex)
                    {
                        currentRightIndex++;
                    }
                    else
                    {
                        currentRightIndex = 0;
                    }
                }
                else
                {
                    currentRightIndex = 0;
                }
                if (DoubleRightlist.Count > 0)
                {
                    CurrentDoubleRightDisplayMode = DoubleRightlist[currentRightIndex];
                }
                else
                {
                    CurrentDoubleRightDisplayMode = LCD3DisplayMode.AnimatedImage;
                }
                return;
            }
            if (SingleDisplayModes == null)
            {
                return;
            }
            List<LCD3DisplayMode> list = SingleDisplayModes.ToList();
            int currentIndex = list.IndexOf(CurrentSingleDisplayMode);
            if (currentIndex >= 0)
            {

                if (list.Count - 1 > currentIndex)
                {
                    currentIndex++;
                }
                else
                {
                    currentIndex = 0;
                }
            }
            else
            {
                currentIndex = 0;
            }
            if (list.Count > 0)
            {
                CurrentSingleDisplayMode = list[currentIndex];
            }
            else
            {
                CurrentSingleDisplayMode = LCD3DisplayMode.AnimatedImage;
            }
        }

        /// <summary>
        /// Clearing OldMovName and setting OldMode to Background makes the next single-layout
        /// refresh resend the mode and the monitor record. Each mode takes its hard-coded default,
        /// then the first entry of its list when that list is non-empty.
        /// </summary>
        public void RefeshDisplayMode()
        {
            OldMovName = "";
            OldMode = LCD3DisplayMode.Background;
            tickCount = 0;

            CurrentSingleDisplayMode = LCD3DisplayMode.AnimatedImage;
            CurrentDoubleLeftDisplayMode = LCD3DisplayMode.GpuFan;
            CurrentDoubleRightDisplayMode = LCD3DisplayMode.AnimatedImage;

            //恢复模式
            if (SingleDisplayModes != null && SingleDisplayModes.Count() > 0)
            {
                CurrentSingleDisplayMode = SingleDisplayModes.FirstOrDefault();
            }

            if (DoubleLeftDisplayModes != null && DoubleLeftDisplayModes.Count() > 0)
            {
                CurrentDoubleLeftDisplayMode = DoubleLeftDisplayModes.FirstOrDefault();
            }

            if (DoubleRightDisplayModes != null && DoubleRightDisplayModes.Count() > 0)
            {
                CurrentDoubleRightDisplayMode = DoubleRightDisplayModes.FirstOrDefault();
            }
        }

        public int UploadResult { get; private set; }
        public int UploadPercent { get; private set; }

        private void LCD3_UploadImageProgressFunc(ref object obj, int value)
        {
            UploadPercent = value;
        }

        /// <summary>
        /// Returns at once. UploadResult reads -1 during the transfer, then the core's result, or
        /// 11 if LCD3_UploadFile threw. A call made while an upload is running is ignored.
        /// </summary>
        public void UploadImage(string lcdFileName, string uploadFileName)
        {
            if (IsUploading)
            {
                return;
            }
            IsUploading = true;
            Task.Run(() =>
            {
                try
                {
                    object obj = new object();
                    UploadResult = -1;
                    UploadPercent = 0;
                    UploadResult = LCD3Core.LCD3_UploadFile(lcdFileName, uploadFileName, ref obj, LCD3_UploadImageProgressFunc);
                }
                catch (Exception exc)
                {
                    UploadResult = 11;
                    throw exc;
                }
                finally
                {
                    IsUploading = false;
                    // Resets modes and counters so the panel restarts from the first list entries
                    // once the upload ends.
                    RefeshDisplayMode();
                }
            });
        }

        public void DeleteMov(string lcdFileName)
        {
            // Null or empty names are ignored without calling the core.
            if (string.IsNullOrEmpty(lcdFileName))
            {
                return;
            }
            LCD3Core.LCD3_DeleteMov(lcdFileName);
        }

        public void SetBackground(string lcdFileName)
        {
            LCD3Core.LCD3_SetBackground(lcdFileName);
        }

        public string FWVersion
        {
            get => LCD3Core.FWVersion;
        }

        public int FWType { get => LCD3Core.FWType; }

        public string COMName { get => LCD3Core.LCD3PortName; }

        public string Name { get => LCD3Core.Name; }

        public void DetectCOM()
        {
            LCD3Core.DetectCOM();
        }

        public void SetCpuInfo(torveNex.Contracts.Hardware.CPULoadInfo loadInfo)
        {
            LCD3Core.CpuLoadInfo = loadInfo;
        }

        public void SetDramInfo(torveNex.Contracts.Hardware.DRAMLoadInfo dramLoadInfo)
        {
            LCD3Core.DramLoadInfo = dramLoadInfo;
        }

        public void ReloadMov()
        {
            // With OldMovName cleared, the next single-layout tick no longer matches the skip
            // test, so file playback is sent again.
            OldMovName = "";
        }

        public bool IsCom()
        {
            // True when the core holds a non-empty serial port name.
            return !string.IsNullOrEmpty(LCD3Core.LCD3PortName);
        }
    }
}
