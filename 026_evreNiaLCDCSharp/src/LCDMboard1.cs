/*
 * Drives an LCD over a serial port by wrapping a core driver object. The constructor opens the
 * port, and a one-second timer, started by Start, checks for reconnection, steps through a queue
 * of content items and resends the current item's display command to the core. Enabled and
 * Brightness work together so that the setters here send brightness 0 while the display is
 * disabled, while the stored brightness is kept for later. SetItemList(list) replaces the queue
 * and forces an immediate advance. UploadImage runs a file transfer on a worker task and sets a
 * flag that pauses queue advancement until it ends; most other public methods forward straight to
 * the core.
 */
namespace evreNia.LCD.CSharp
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Timers;
    using evreNia.Contracts;
    using evreNia.Contracts.LCD;
    using torveNex.Contracts.Hardware;
    using LCDMboard1Core = evreNia.LCD.CSharp.LCDMBoard.LCDMBoard1.Core.LCDMboard1Core;
    using LCDMboard1Setting = evreNia.Contracts.LCD.LCDMboard1Setting;
    using LCDMboard1StyleType = evreNia.LCD.CSharp.LCDMBoard.LCDMBoard1.Core.LCDMboard1Core.LCDMboard1StyleType;
    using LCDMboard1FileInfo = evreNia.Contracts.LCD.LCDMboard1FileInfo;
    using LCDMboard1SensorType = evreNia.LCD.CSharp.LCDMBoard.LCDMBoard1.Core.LCDMboard1Core.LCDMboard1SensorType;
    using LCDMboard1QueueItem = evreNia.Contracts.LCD.LCDMboard1QueueItem;
    using LCDMboard1ContentType = evreNia.Contracts.LCD.LCDMboard1ContentType;
    using LCDMboard1DataType = evreNia.Contracts.LCD.LCDMboard1DataType;

    /// <summary>
    /// A LCD running on MBoard1.
    /// </summary>
    public class LCDMboard1 : ILCDMBoard1, ILCDSplit, ILCD
    {
        /// <summary>
        /// The core driver of the LCD.
        /// </summary>
        private LCDMboard1Core LCDMboard1Core;

        /// <summary>
        /// The background timer for maintaining the LCD status.
        /// </summary>
        private Timer BackTimer;

        /// <summary>
        /// The flag for uploading LCD storage video source.
        /// </summary>
        private bool IsUploading;

        /// <summary>
        /// Gets the handle of the GPU.
        /// </summary>
        public IntPtr GPUHandle => IntPtr.Zero;

        /// <summary>
        /// Gets the hardware infomation.
        /// </summary>
        public HardwareInfo HardwareInfo { get; private set; }

        /// <summary>
        /// Gets or sets a value whether the LCD is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return this._Enabled;
            }

            set
            {
                // _Enabled is assigned first so the Brightness getter, read when enabling, no
                // longer masks the stored value to 0. Disabling sends Bri 0, and enabling resends
                // the stored brightness, e.g. stored 10 gives Bri 10.
                this._Enabled = value;
                LCDMboard1Setting setting;
                if (!this._Enabled)
                {
                    setting = new LCDMboard1Setting
                    {
                        Bri = 0,
                    };
                }
                else
                {
                    setting = new LCDMboard1Setting
                    {
                        Bri = this.Brightness,
                    };
                }

                this.LCDMboard1Core.SetSetting(setting);
            }
        }

        /// <summary>
        /// Gets or sets the brightness of the LCD.
        /// </summary>
        public int Brightness
        {
            // Reports 0 while disabled, even though _Brightness keeps the last stored value.
            get
            {
                var bright = this._Brightness;
                if (!this._Enabled)
                {
                    bright = 0;
                }

                return bright;
            }

            set
            {
                // The requested value is stored even while disabled so that re-enabling restores
                // it; e.g. when disabled and set to 7, the core receives 0 now and 7 when Enabled
                // becomes true.
                this._Brightness = value;
                int bright = this._Brightness;
                if (!this._Enabled)
                {
                    bright = 0;
                }

                // Only Bri is set here; every other member is left as a new LCDMboard1Setting has
                // it.
                var settings = new LCDMboard1Setting
                {
                    Bri = bright,
                };

                this.LCDMboard1Core.SetSetting(settings);
            }
        }

        /// <summary>
        /// Gets or sets the name of the previously played video.
        /// </summary>
        public string OldMovName { get; set; } = null;

        /// <inheritdoc/>
        public string MovName { get; set; }

        /// <summary>
        /// Gets or sets the item of LCD playing OP.
        /// </summary>
        private LCDMboard1QueueItem CurrentItem { get; set; }

        /// <summary>
        /// Gets the upload result.
        /// </summary>
        public int UploadResult { get; private set; }

        /// <summary>
        /// Gets the upload Percent.
        /// </summary>
        public int UploadPercent { get; private set; }

        /// <summary>
        /// Gets or sets the ic version of the LCD.
        /// </summary>
        public LCD_IC_VERSION Version { get; set; } = LCD_IC_VERSION.MBoard1;

        /// <summary>
        /// Gets or sets the time of switch the LCD image.
        /// </summary>
        public int SwitchTime { get; set; } = 3000;

        /// <summary>
        /// Gets or sets a value whether the LCD is auto-switching.
        /// </summary>
        public bool AutoSwitching { get; set; } = true;

        /// <summary>
        /// Gets or sets the list of the item.
        /// </summary>
        public IEnumerable<LCDMboard1QueueItem> ItemList { get; set; } = new List<LCDMboard1QueueItem>();

        /// <summary>
        /// Starts true and is set true again whenever the queue is non-empty; it gates the fallback
        /// OP playback sent when the queue is empty.
        /// </summary>
        private bool PlayOPFlag = true;
        /// <summary>
        /// Backing field for Enabled, read directly where the masking Brightness getter must be
        /// bypassed.
        /// </summary>
        private bool _Enabled = true;
        /// <summary>
        /// Stored brightness, default 10, kept unchanged while the display is disabled.
        /// </summary>
        private int _Brightness = 10;
        /// <summary>
        /// Counts timer ticks since the last advance; multiplied by the timer interval, it is
        /// compared with SwitchTime in milliseconds.
        /// </summary>
        private int tickCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="LCDMboard1"/> class.
        /// </summary>
        /// <param name="comName">The com port name.</param>
        /// <param name="logCallback">Log callback.</param>
        public LCDMboard1(string comName, LogCallbackFun logCallback = null)
        {
            this.LCDMboard1Core = new LCDMboard1Core(logCallback);
            this.LCDMboard1Core.LCDMboard1PortName = comName;
            // The port is opened at once, but the timer below is only configured; nothing is sent
            // by the timer until Start runs it.
            this.LCDMboard1Core.OpenCom();
            this.BackTimer = new Timer();
            this.BackTimer.Elapsed += this.BackTimer_Elapsed;
            // With this 1000 ms interval and the default SwitchTime of 3000, the queue advances on
            // every third tick.
            this.BackTimer.Interval = 1000;
        }

        /// <summary>
        /// Runs on a timer thread; TimerChanged serialises itself with lock(this), which
        /// UploadImage also takes.
        /// </summary>
        private void BackTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.TimerChanged();
        }

        /// <summary>
        /// Performs one step: reconnection check, tick counting, optional queue advance, then
        /// resending the current item's command. With changed true, as from SetItemList(list), the
        /// count resets and the queue advances at once instead of waiting for SwitchTime.
        /// </summary>
        private void TimerChanged(bool changed = false)
        {
            lock (this)
            {
                if (this.LCDMboard1Core != null)
                {
                    // Reconnection is tried before the Enabled check, so it runs on every tick
                    // even while disabled; a true result clears OldMovName.
                    if (this.LCDMboard1Core.Reconnection())
                    {
                        this.OldMovName = string.Empty;
                    }

                    // While disabled the step returns before counting, so tickCount stays where it
                    // was.
                    if (!this.Enabled)
                    {
                        return;
                    }

                    if (this.BackTimer == null)
                    {
                        return;
                    }
                }

                this.tickCount++;

                if (!changed)
                {
                    // E.g. Interval 1000 and SwitchTime 3000: ticks 1 and 2 give 1000 and 2000 and
                    // fall short, tick 3 gives 3000 and resets the count. A SwitchTime at or below
                    // the interval advances on every tick.
                    if (this.tickCount * this.BackTimer.Interval >= this.SwitchTime)
                    {
                        this.tickCount = 0;
                        // With AutoSwitching false the count still resets, but CurrentItem stays
                        // put.
                        if (this.AutoSwitching)
                        {
                            this.SetItemList();
                        }
                    }
                }
                else
                {
                    this.tickCount = 0;
                    if (this.AutoSwitching)
                    {
                        this.SetItemList();
                    }
                }

                // None and Static items make the timer send nothing.
                if (this.CurrentItem == null || this.CurrentItem.Type == LCDMboard1ContentType.None || this.CurrentItem.Type == LCDMboard1ContentType.Static)
                {
                    return;
                }

                if (this.Enabled)
                {
                    if (this.ItemList.Count() > 0)
                    {
                        PlayOPFlag = true;
                    }

                    // With an empty queue only OP playback is sent, and only when PlayOPFlag is
                    // true.
                    if (this.ItemList.Count() == 0)
                    {
                        this.OldMovName = string.Empty;
                        if (PlayOPFlag == true) this.LCDMboard1Core.PlayOP();
                        return;
                    }

                    // This command is resent on every tick that gets this far, not only when the
                    // item changes.
                    switch (this.CurrentItem.Type)
                    {
                        case LCDMboard1ContentType.OP:
                            this.LCDMboard1Core.PlayOP();
                            break;
                        case LCDMboard1ContentType.OneBigData:
                            this.LCDMboard1Core.SetTime(LCDMboard1StyleType.Game);
                            break;
                        case LCDMboard1ContentType.OneSmallData:
                            this.LCDMboard1Core.SetTime(LCDMboard1StyleType.Pixel);
                            break;
                        case LCDMboard1ContentType.TwoBigData:
                            // A two-data layout with the same data type in both slots sends
                            // nothing.
                            if (this.CurrentItem.Data1 == this.CurrentItem.Data2)
                            {
                                break;
                            }

                            this.LCDMboard1Core.SetModeTwo(this.GetModeType(this.CurrentItem.Data1), this.GetModeType(this.CurrentItem.Data2), LCDMboard1StyleType.Game);
                            break;
                        case LCDMboard1ContentType.TwoSmallData:
                            if (this.CurrentItem.Data1 == this.CurrentItem.Data2)
                            {
                                break;
                            }

                            this.LCDMboard1Core.SetModeTwo(this.GetModeType(this.CurrentItem.Data1), this.GetModeType(this.CurrentItem.Data2), LCDMboard1StyleType.Pixel);
                            break;
                        case LCDMboard1ContentType.IMG:
                            // The .pak suffix is appended to the stored name, e.g. ImageName
                            // "intro" is sent as "intro.pak".
                            this.LCDMboard1Core.SetImg(this.CurrentItem.ImageName + ".pak");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Maps each data type to the sensor type of the same name; any value without a case falls
        /// back to CPUTemperature.
        /// </summary>
        private LCDMboard1SensorType GetModeType(LCDMboard1DataType data)
        {
            switch (data)
            {
                case LCDMboard1DataType.GPUTemperature:
                    return LCDMboard1SensorType.GPUTemperature;
                case LCDMboard1DataType.GPUVoltage:
                    return LCDMboard1SensorType.GPUVoltage;
                case LCDMboard1DataType.GPUFrequency:
                    return LCDMboard1SensorType.GPUFrequency;
                case LCDMboard1DataType.GPULoad:
                    return LCDMboard1SensorType.GPULoad;
                case LCDMboard1DataType.GPUVRAMLoad:
                    return LCDMboard1SensorType.GPUVRAMLoad;
                case LCDMboard1DataType.GPUVRAMTemperature:
                    return LCDMboard1SensorType.GPUVRAMTemperature;
                case LCDMboard1DataType.GPUPower:
                    return LCDMboard1SensorType.GPUPower;
                case LCDMboard1DataType.GPUFan1:
                    return LCDMboard1SensorType.GPUFan1;
                case LCDMboard1DataType.GPUFan2:
                    return LCDMboard1SensorType.GPUFan2;
                case LCDMboard1DataType.GPUFan3:
                    return LCDMboard1SensorType.GPUFan3;
                case LCDMboard1DataType.GPUFan4:
                    return LCDMboard1SensorType.GPUFan4;
                case LCDMboard1DataType.CPUTemperature:
                    return LCDMboard1SensorType.CPUTemperature;
                case LCDMboard1DataType.CPUVoltage:
                    return LCDMboard1SensorType.CPUVoltage;
                case LCDMboard1DataType.CPUFrequency:
                    return LCDMboard1SensorType.CPUFrequency;
                case LCDMboard1DataType.CPULoad:
                    return LCDMboard1SensorType.CPULoad;
                case LCDMboard1DataType.CPUPower:
                    return LCDMboard1SensorType.CPUPower;
                case LCDMboard1DataType.DRAMTemperature:
                    return LCDMboard1SensorType.DRAMTemperature;
                case LCDMboard1DataType.DRAMVoltage:
                    return LCDMboard1SensorType.DRAMVoltage;
                case LCDMboard1DataType.DRAMFrequency:
                    return LCDMboard1SensorType.DRAMFrequency;
                case LCDMboard1DataType.DRAMLoad:
                    return LCDMboard1SensorType.DRAMLoad;
                case LCDMboard1DataType.CPUFan1:
                    return LCDMboard1SensorType.CPUFan1;
                case LCDMboard1DataType.CPUFan2:
                    return LCDMboard1SensorType.CPUFan2;
                case LCDMboard1DataType.PumpFan1:
                    return LCDMboard1SensorType.PumpFan1;
                case LCDMboard1DataType.PumpFan2:
                    return LCDMboard1SensorType.PumpFan2;
                case LCDMboard1DataType.SysFan1:
                    return LCDMboard1SensorType.SysFan1;
                case LCDMboard1DataType.SysFan2:
                    return LCDMboard1SensorType.SysFan2;
                case LCDMboard1DataType.SysFan3:
                    return LCDMboard1SensorType.SysFan3;
                case LCDMboard1DataType.SysFan4:
                    return LCDMboard1SensorType.SysFan4;
                default:
                    return LCDMboard1SensorType.CPUTemperature;
            }
        }

        /// <summary>
        /// Moves CurrentItem to the next item whose type is neither None nor Static, wrapping at
        /// the end.
        /// </summary>
        private void SetItemList()
        {
            // No advance while an upload runs, so the display holds its item during the transfer.
            if (this.IsUploading)
            {
                return;
            }

            if (this.ItemList.Count() == 0)
            {
                return;
            }

            // A null CurrentItem first takes the first item, which the lookup below then moves
            // past when there is a next playable item.
            if (this.CurrentItem == null)
            {
                this.CurrentItem = this.ItemList.First();
            }

            var lcdFileQueue = this.ItemList
                .Where(p => p.Type != LCDMboard1ContentType.None && p.Type != LCDMboard1ContentType.Static)
                .ToList();

            // IndexOf compares by the item type's Equals; an item not in the list, such as one
            // from a replaced queue, gives -1 and restarts at 0.
            var index = lcdFileQueue.IndexOf(this.CurrentItem);
            if (index >= 0)
            {
                // E.g. with three playable items, index 0 becomes 1, 1 becomes 2, and 2 wraps to
                // 0; a single item stays at 0.
                if (lcdFileQueue.Count - 1 > index)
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

            // If no item is playable, CurrentItem is left unchanged.
            if (lcdFileQueue.Count > 0)
            {
                this.CurrentItem = lcdFileQueue[index];
            }
        }

        /// <inheritdoc/>
        public void Close()
        {
            // Each of the port and the timer is null-checked; the timer is stopped, not disposed.
            if (this.LCDMboard1Core != null)
            {
                this.LCDMboard1Core.CloseCOM();
            }

            if (this.BackTimer != null)
            {
                this.BackTimer.Stop();
            }
        }

        /// <inheritdoc/>
        public bool IsCOM()
        {
            return true;
        }

        /// <inheritdoc/>
        public bool IsI2C()
        {
            return false;
        }

        /// <inheritdoc/>
        public void SetHardwareInfo(HardwareInfo hardwareInfo)
        {
            // The whole HardwareInfo is kept and its parts copied into the core's fields; a null
            // argument throws on the first member access below.
            this.HardwareInfo = hardwareInfo;

            // 给Entity赋值
            this.LCDMboard1Core.CpuLoadInfo = this.HardwareInfo.CPULoadInfo;
            // Only the first GPU entry is passed on; with no GPUs FirstOrDefault gives the default
            // value.
            this.LCDMboard1Core.GpuLoadInfo = this.HardwareInfo.GPULoadInfo
                .FirstOrDefault();
            this.LCDMboard1Core.DramLoadInfo = this.HardwareInfo.DRAMLoadInfo;
            this.LCDMboard1Core.MboardInfo = this.HardwareInfo.MBLoadInfo;
        }

        /// <inheritdoc/>
        public void Start()
        {
            // Rewinds to the first item, so the first queue advance moves from it to the next
            // playable item, if any.
            if (this.ItemList != null && this.ItemList.Count() > 0)
            {
                this.CurrentItem = this.ItemList.FirstOrDefault();
            }

            // The timer starts whether or not the queue has items.
            this.BackTimer.Start();
        }

        /// <inheritdoc/>
        public void Stop()
        {
            this.BackTimer.Stop();
        }

        /// <inheritdoc/>
        public void PlayMov(string movName)
        {
            // Null or empty names are ignored without touching MovName.
            if (string.IsNullOrEmpty(movName))
            {
                return;
            }

            this.MovName = movName;
            // The name goes to SetImg as given, without the .pak suffix the timer path adds.
            this.LCDMboard1Core.SetImg(movName);
        }

        /// <inheritdoc/>
        public int GetID()
        {
            return this.LCDMboard1Core.GetID();
        }

        /// <inheritdoc/>
        public void SetID(int id)
        {
            this.LCDMboard1Core.SetID(id);
        }

        /// <inheritdoc/>
        public void DeleteMov(string lcdFileName)
        {
            this.LCDMboard1Core.DeleteMov(lcdFileName);
        }

        /// <inheritdoc/>
        public void ReloadMov()
        {
            // Blanks the name and source of the current item only; other queued items keep theirs.
            if (this.CurrentItem != null)
            {
                this.CurrentItem.ImageName = "";
                this.CurrentItem.ImageSouce = "";
            }
        }

        /// <inheritdoc/>
        public List<LCDMboard1FileInfo> GetImages()
        {
            return this.LCDMboard1Core.GetImages();
        }

        /// <inheritdoc/>
        public double GetLCDSize()
        {
            return this.LCDMboard1Core.GetSDSize();
        }

        /// <inheritdoc/>
        public void SetItemList(List<LCDMboard1QueueItem> item)
        {
            // None and Static items are dropped here, so the stored queue holds only types the
            // timer acts on; a null list throws ArgumentNullException from Where.
            this.ItemList = item
                .Where(p => p.Type != LCDMboard1ContentType.None && p.Type != LCDMboard1ContentType.Static)
                .ToList();
            // Forces an immediate step: the tick count resets and, with AutoSwitching on,
            // CurrentItem advances, landing on index 0 when the old item is not in the new list.
            this.TimerChanged(true);
        }

        /// <inheritdoc/>
        public async Task<bool> UploadImage(string lcdFileName, string uploadFilePath)
        {
            // IsUploading is checked and set under the same lock TimerChanged takes, so a second
            // concurrent call sees the flag and returns true without uploading.
            lock (this)
            {
                if (this.IsUploading)
                {
                    return true;
                }

                this.IsUploading = true;
            }

            await Task.Run(() =>
            {
                try
                {
                    this.IsUploading = true;
                    // UploadResult is -1 while the transfer runs, 1 if the file did not exist, 11
                    // after an exception, and otherwise the core's return value.
                    this.UploadResult = -1;
                    this.UploadPercent = 0;
                    if (!File.Exists(uploadFilePath))
                    {
                        this.IsUploading = false;
                        this.UploadResult = 1;
                        return;
                    }

                    var fileData = File.ReadAllBytes(uploadFilePath);
                    this.UploadResult = this.LCDMboard1Core.UploadImage(fileData, lcdFileName, this.UploadImgProgressFunc);
                    return;
                }
                catch (Exception ex)
                {
                    this.UploadResult = 11;
                    // The exception is rethrown, so it surfaces from the caller's await after
                    // finally has cleared IsUploading.
                    throw ex;
                }
                finally
                {
                    this.IsUploading = false;
                }
            });

            // True is returned whenever the task ends normally, including for a missing file;
            // callers read UploadResult for the outcome.
            return true;
        }

        private void UploadImgProgressFunc(double value)
        {
            // The progress value is truncated, e.g. 42.9 becomes 42.
            this.UploadPercent = (int)value;
        }

        /// <inheritdoc/>
        public LCDMboard1Setting GetSetting()
        {
            return this.LCDMboard1Core.GetSetting();
        }

        /// <inheritdoc/>
        public void SetSetting(LCDMboard1Setting setting)
        {
            // Storing the brightness first keeps Brightness in step with the value that is then
            // sent in full to the core; while disabled the brightness is sent as 0.
            this.Brightness = setting.Bri;
            // While disabled, the caller's own setting object is changed to Bri 0 before it is
            // sent.
            if (!this._Enabled)
            {
                setting.Bri = 0;
            }

            // The core thus receives two settings: one with only Bri from the Brightness setter,
            // then this full one.
            this.LCDMboard1Core.SetSetting(setting);
        }

        /// <inheritdoc/>
        public void SetLang(int lang)
        {
            this.LCDMboard1Core.SetLang(lang);
        }

        /// <inheritdoc/>
        public void SetSwitchTime(int time)
        {
            // Only stores the value; it takes effect at the next tick's comparison with tickCount
            // times the interval.
            this.SwitchTime = time;
        }

        /// <inheritdoc/>
        public void SetStartIMG(string name)
        {
            this.LCDMboard1Core.SetStartIMG(name);
        }

        /// <inheritdoc/>
        public void PlayOp()
        {
            // Sends OP playback directly, regardless of the queue and PlayOPFlag; the next timer
            // tick may resend the current item's command over it.
            this.LCDMboard1Core.PlayOP();
        }
    }
}
