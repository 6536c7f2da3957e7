/*
 * Drives an LCD2 panel through LCDInterface calls keyed by the GPU handle. A one-second timer
 * either re-sends the current display mode or, once SwitchTime has passed, advances to the next
 * entry in DisplayModes. Enable, brightness and language are always sent together in one
 * LCD2_Setting call. An image upload runs on a background task, and while IsUploading is set,
 * LCD2_SetDisplayMode and Setting return false without touching the device; when the upload ends,
 * the current mode is sent again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using evreNia.Contracts.LCD;
using System.Threading.Tasks;
using System.Threading;

namespace evreNia.LCD.CSharp
{
    internal class LCD2 : ILCD2
    {
        /// <summary>
        /// Milliseconds between automatic switches, compared with tick count times the timer
        /// interval, so it takes effect in 1000 ms steps.
        /// </summary>
        public int SwitchTime { get; set; } = 10000;
        private int language;
        private LCD2DisplayMode currentDisplayMode;
        private int brightness = 0x10;//亮度 16
        private bool enabled = true;
        private LCD2_UploadImageProgressFunc uploadImageProgressFunc;
        /// <summary>
        /// Rotation order for ChangedDisplayMode, and Start shows the first entry. GameMode and
        /// Movie are not in the default list, so they appear only when set directly or added here.
        /// </summary>
        public List<LCD2DisplayMode> DisplayModes { get; set; } = new List<LCD2DisplayMode> { LCD2DisplayMode.FanSpeed, LCD2DisplayMode.RamUsage, LCD2DisplayMode.Freq, LCD2DisplayMode.Temperature, LCD2DisplayMode.SystemInfo, LCD2DisplayMode.GPULoad };
        public bool AutoSwitching { get; set; } = true;
        /// <summary>
        /// While this is set, LCD2_SetDisplayMode and Setting send nothing.
        /// </summary>
        private volatile bool IsUploading;
        /// <summary>
        /// Guards the check-and-set of IsUploading so two concurrent UploadImage calls cannot both
        /// start a transfer.
        /// </summary>
        private readonly object uploadLock = new object();

        public LCD2(IntPtr gHandle, LCD_IC_VERSION version)
        {
            GPUHandle = gHandle;
            Version = version;
            BackTimer = new System.Timers.Timer(1000d);
            BackTimer.Elapsed += AutoSwitchingElapsedEventHandler;
            uploadImageProgressFunc = _LCD2_UploadImageProgressFunc;
        }

        public void Start()
        {
            // With a null or empty list the current mode is left unchanged; assigning it sends
            // that mode to the panel at once.
            if (DisplayModes != null && DisplayModes.Count > 0)
            {
                CurrentDisplayMode = DisplayModes.First();
            }

            BackTimer.Start();
        }

        public void Stop()
        {
            BackTimer.Stop();
        }

        public void Close()
        {
            Stop();
        }

        public LCD_IC_VERSION Version { get; private set; }
        public IntPtr GPUHandle { get; private set; }
        public bool IsOneKeyOverClock { get; set; }

        /// <summary>
        /// //语言，0–简体中文版，1–英文版
        /// </summary>
        public int Language
        {
            get => language;
            set
            {
                // Values above 1 become 1, so 5 gives English. The value is sent together with the
                // current enable state and brightness.
                language = value > 1 ? 1 : value;
                LCDInterface.LCD2_Setting(GPUHandle, Enabled, brightness, language);
            }
        }

        /// <summary>
        /// 屏幕亮度
        /// </summary>
        public int Brightness
        {
            get => brightness;
            set
            {
                brightness = value;
                LCDInterface.LCD2_Setting(GPUHandle, Enabled, value, Language);
            }
        }
        /// <summary>
        /// 游戏帧率
        /// </summary>
        public int GameFPS { get; set; }

        /// <summary>
        /// 启用屏幕
        /// </summary>
        public bool Enabled
        {
            get => enabled;
            set
            {
                LCDInterface.LCD2_Setting(GPUHandle, value, Brightness, Language);
                enabled = value;
            }
        }

        public LCD2DisplayMode CurrentDisplayMode
        {
            get => currentDisplayMode;
            set
            {
                // The mode is stored even when the send is refused during an upload, so the
                // upload's finally block and the timer send it later.
                LCD2_SetDisplayMode(value);
                currentDisplayMode = value;
            }
        }

        /// <summary>
        /// Returns whether LCDInterface reported the mode as shown, or false with no call while
        /// uploading. Modes not handled below fall back to the frequency screen.
        /// </summary>
        private bool LCD2_SetDisplayMode(LCD2DisplayMode mode)
        {
            if (IsUploading)
            {
                return false;
            }

            bool shown = false;
            switch (mode)
            {
                case LCD2DisplayMode.Freq:
                    shown = LCDInterface.LCD2_DisplayFreq(GPUHandle);
                    break;
                case LCD2DisplayMode.FanSpeed:
                    shown = LCDInterface.LCD2_DisplayFanSpeed(GPUHandle);
                    break;
                case LCD2DisplayMode.GameMode:
                    shown = LCDInterface.LCD2_DisplayGameMode(GPUHandle, GameFPS, Language);
                    break;
                case LCD2DisplayMode.GPULoad:
                    shown = LCDInterface.LCD2_DisplayGPULoad(GPUHandle);
                    break;
                case LCD2DisplayMode.RamUsage:
                    shown = LCDInterface.LCD2_DisplayRamUsage(GPUHandle);
                    break;
                case LCD2DisplayMode.SystemInfo:
                    shown = LCDInterface.LCD2_DisplaySystemInfo(GPUHandle, Language, IsOneKeyOverClock);
                    break;
                case LCD2DisplayMode.Temperature:
                    shown = LCDInterface.LCD2_DisplayTemp(GPUHandle);
                    break;
                case LCD2DisplayMode.Movie:
                    shown = LCDInterface.LCD2_DisplayMovie(GPUHandle, 4, 255);
                    break;
                default:
                    shown = LCDInterface.LCD2_DisplayFreq(GPUHandle);
                    break;
            }
            return shown;
        }

        /// <summary>
        /// 设置Lcd
        /// </summary>
        /// <param name="isEnableLCD">启用屏幕</param>
        /// <param name="brightness">亮度</param>
        /// <param name="language">语言，0–简体中文版，1–英文版</param>
        /// <returns></returns>
        public bool Setting(bool isEnableLCD, int brightness, int language)
        {
            // During an upload nothing is stored or sent. Otherwise the backing fields are written
            // directly, skipping the property setters, so only one LCD2_Setting call goes out;
            // language is not clamped here.
            if (IsUploading)
            {
                return false;
            }

            enabled = isEnableLCD;
            this.brightness = brightness;
            this.language = language;
            return LCDInterface.LCD2_Setting(GPUHandle, isEnableLCD, brightness, language);
        }

        public int UploadResult { get; private set; }
        public int UploadPercent { get; private set; }

        private void _LCD2_UploadImageProgressFunc(ref object obj, int value)
        {
            UploadPercent = value;
        }

        /// <summary>
        /// Returns at once. Callers poll UploadPercent and UploadResult, which stays -1 until
        /// LCD2_UploadImage returns. A call made while another upload runs is ignored.
        /// </summary>
        public void UploadImage(string path, bool isAnimation)
        {
            lock (uploadLock)
            {
                if (IsUploading)
                {
                    return;
                }
                IsUploading = true;
            }

            Task.Run(() =>
            {
                try
                {
                    object obj = new object();
                    IsUploading = true;
                    UploadResult = -1;
                    UploadPercent = 0;
                    UploadResult = LCDInterface.LCD2_UploadImage(GPUHandle, path, isAnimation, ref obj, uploadImageProgressFunc, 2);
                    // Keeps the flag set for one more second after the transfer before modes may
                    // be sent again.
                    Thread.Sleep(1000);
                }
                finally
                {
                    IsUploading = false;
                    // Re-sends the stored mode, which may have been changed while sends were
                    // refused.
                    LCD2_SetDisplayMode(CurrentDisplayMode);
                }
            });
        }

        /// <summary>
        /// Round-robin step. With the default list and current GPULoad at index 5 (the last), the
        /// index wraps to 0 and FanSpeed is shown. A mode not in the list restarts at index 0, and
        /// an empty list falls back to Freq.
        /// </summary>
        public void ChangedDisplayMode()
        {
            LCD2DisplayMode current = CurrentDisplayMode;
            if (DisplayModes == null)
            {
                return;
            }
            List<LCD2DisplayMode> list = DisplayModes.ToList();
            int currentIndex = list.IndexOf(current);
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
                CurrentDisplayMode = list[currentIndex];
            }
            else
            {
                CurrentDisplayMode = LCD2DisplayMode.Freq;
            }
        }

        System.Timers.Timer BackTimer;
        private int TickCount = 0;
        /// <summary>
        /// Trace with the defaults (1000 ms, SwitchTime 10000): TickCount runs 0 to 9 with
        /// re-sends; at 10 the product reaches 10000 and the mode advances. The count then resets
        /// and is incremented to 1, so later switches come every 10 ticks. The count resets even
        /// when AutoSwitching or Enabled blocks the switch.
        /// </summary>
        private void AutoSwitchingElapsedEventHandler(object sender, ElapsedEventArgs e)
        {
            // 每过10秒切换下显示模式
            if (TickCount * BackTimer.Interval >= SwitchTime)
            {
                if (AutoSwitching && Enabled)
                {
                    ChangedDisplayMode();
                }

                TickCount = 0;
            }
            else
            {
                if (Enabled)
                {
                    LCD2_SetDisplayMode(CurrentDisplayMode);
                }
            }

            TickCount++;
        }
    }
}
