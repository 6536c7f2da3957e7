/*
 * Drives an on-screen overlay that shows frame rate, CPU and GPU readings as a list of display
 * entries. The constructor subscribes to three sample streams. Each handler takes one shared lock,
 * checks its show flag in OsdSetting, and looks up its entry by a fixed Id: it creates the entry
 * on the first sample and fills name, value and unit on later ones. OsdSetting is filled from the
 * config manager when the view first loads, which also starts frame capture, and is then updated
 * by OsdSettingEventMessage, which can remove entries for sections that were switched off.
 * Position changes are debounced by a timer that later publishes the stored position as
 * OsdLocationChangedMessage.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Castle.Core.Logging;
using ColorMine.ColorSpaces;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.ConfigManager;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.PresentMon;
using Stylet;

namespace torveNex.App.ViewModels
{
    public class OSDViewModel: Screen, IHandle<OsdSettingEventMessage>
    {
        /// <summary>
        /// Created without a due time, so it stays idle until LocationChanged arms it; it then
        /// fires once on a thread-pool thread.
        /// </summary>
        private System.Threading.Timer Timer;
        private IPresentMonCaptureService presentMonCaptureService;
        private ILogger logger;
        private IHardwareMonitor hardwareMonitor;
        private IEventAggregator eventAggregator;
        private IDisposable fpsDisposable;
        private IDisposable cpuInfoDisposable;
        private IDisposable gpuInfoDisposable;
        private IConfigManager<OsdSetting> configManager;
        /// <summary>
        /// Set after the first OnViewLoaded, so config loading and capture start happen once, and
        /// LocationChanged does nothing before then.
        /// </summary>
        private bool IsInited;

        /// <summary>
        /// Shared by the three stream handlers and Handle, so the show flags and the
        /// DisplayContents changes from one of them never interleave with another.
        /// </summary>
        private object lockObj = new object();

        #region 属性

        public double FontSizeValue
        {
            get => _fontSizeValue;
            set
            {
                if (_fontSizeValue == value)
                {
                    return;
                }

                _fontSizeValue = value;
                OnPropertyChanged(nameof(FontSizeValue));
            }
        }

        /// <summary>
        /// Default until InitConfig replaces it with the configured font size.
        /// </summary>
        private double _fontSizeValue = 20;


        public double FontSizeName
        {
            get => _fontSizeName;
            set
            {
                if (_fontSizeName == value)
                {
                    return;
                }

                _fontSizeName = value;
                OnPropertyChanged(nameof(FontSizeName));
            }
        }

        /// <summary>
        /// Set to two thirds of the font size by InitConfig and Handle.
        /// </summary>
        private double _fontSizeName = 15;

        public double FontSizeUnit
        {
            get => _fontSizeUnit;
            set
            {
                if (_fontSizeUnit == value)
                {
                    return;
                }

                _fontSizeUnit = value;
                OnPropertyChanged(nameof(FontSizeUnit));
            }
        }

        /// <summary>
        /// Set to four sevenths of the font size by InitConfig and Handle.
        /// </summary>
        private double _fontSizeUnit = 13;

        public int MaxColum
        {
            get => maxColum;
            set
            {
                if (maxColum == value)
                {
                    return;
                }

                maxColum = value;
                OnPropertyChanged(nameof(MaxColum));
            }
        }

        /// <summary>
        /// Kept at the entry count capped at 4 by the CollectionChanged handler; for example, 7
        /// entries give 4 and 2 entries give 2.
        /// </summary>
        private int maxColum = 1;

        /// <summary>
        /// Each entry is found by its Id string, such as "0fps", "CPU Load" or "GPU1 CoreTemp", and
        /// Handle's removal matches on substrings of these Ids.
        /// </summary>
        public BindableCollection<OsdDisplayContent> DisplayContents { get; } =new BindableCollection<OsdDisplayContent>();


        public OsdSettingBindingModels OsdSetting
        {
            get => osdSetting;
            private set
            {
                if (object.Equals(osdSetting, value))
                {
                    return;
                }

                osdSetting = value;
                OnPropertyChanged(nameof(OsdSetting));
            }
        }

        /// <summary>
        /// The reference is never replaced after construction; InitConfig and Handle copy values
        /// into this instance.
        /// </summary>
        private OsdSettingBindingModels osdSetting = new OsdSettingBindingModels();
        #endregion

        public OSDViewModel(ILoggerFactory logFactory,
            IEventAggregator eventAggregator, IPresentMonCaptureService presentMonCaptureService,
            IHardwareMonitor hardwareMonitor, IConfigManager<OsdSetting> configManager)
        {
            this.eventAggregator = eventAggregator;
            // Subscribes at construction, so setting messages can reach Handle even before the
            // view loads.
            eventAggregator.Subscribe(this);
            this.configManager = configManager;
            this.hardwareMonitor = hardwareMonitor;
            this.logger = logFactory.Create(this.GetType());
            this.presentMonCaptureService = presentMonCaptureService;
            DisplayContents.CollectionChanged += (s, e) =>
            {
                // Caps the column count at 4 whatever the number of entries.
                MaxColum = DisplayContents.Count > 4 ? 4 : DisplayContents.Count;
            };
            #region 订阅fps的通道信息
            fpsDisposable = presentMonCaptureService.FramerateInfoObservable
                .Subscribe(x =>
                {
                    // A null sample or a hidden game section leaves the collection unchanged.
                    lock (lockObj)
                    {
                        if (!OsdSetting.IsShowGameInfo)
                        {
                            return;
                        }
                        if (x != null)
                        {
                            // The frame rate entry goes to index 0 so it comes before the CPU and
                            // GPU entries, which are appended. The first sample only creates the
                            // entry, so values show from the second sample on.
                            var fpsInfo = DisplayContents.Where(cc => cc.Id == "0fps").FirstOrDefault();
                            if (fpsInfo == null)
                            {
                                DisplayContents.Insert(0, new OsdDisplayContent { Id = "0fps" });
                            }
                            else
                            {
                                fpsInfo.Name = "FPS";
                                // A frame rate of 0 is shown as "--" instead of a number.
                                fpsInfo.Value = x.Framerate == 0 ? "--": x.Framerate.ToString();
                            }
                        }
                    }
                });
            #endregion
            #region 订阅处理CPU信息的通道
            cpuInfoDisposable = this.hardwareMonitor.CPULoadInfoObservable
                .Subscribe(x =>
                {
                    lock (lockObj)
                    {
                        if (!OsdSetting.IsShowCpuInfo)
                        {
                            return;
                        }
                        //CoreClockValue
                        var cpuCoreClockValue = DisplayContents.Where(cc => cc.Id == $"CPU CoreClockValue").FirstOrDefault();
                        if (cpuCoreClockValue == null)
                        {
                            DisplayContents.Add(new OsdDisplayContent { Id = "CPU CoreClockValue" });
                        }
                        else
                        {
                            cpuCoreClockValue.Name = $"CPU {Language.Monitor_BS0000}";
                            // "F0" rounds to whole numbers, so for example 3592.6 is shown as
                            // 3593.
                            cpuCoreClockValue.Value = x.CoreClockValue.ToString("F0");
                            cpuCoreClockValue.Unit = "MHz";
                        }
                        //Load
                        var cpuload = DisplayContents.Where(cc => cc.Id == $"CPU Load").FirstOrDefault();
                        if (cpuload == null)
                        {
                            DisplayContents.Add(new OsdDisplayContent { Id = "CPU Load" });
                        }
                        else
                        {
                            cpuload.Name = $"CPU {Language.Monitor_BS0002}";
                            cpuload.Value = x.Load.ToString("F0");
                            cpuload.Unit = "%";
                        }
                        //CoreTemp
                        var coreTemp = DisplayContents.Where(cc => cc.Id == $"CPU CoreTemp").FirstOrDefault();
                        if (coreTemp == null)
                        {
                            DisplayContents.Add(new OsdDisplayContent { Id = "CPU CoreTemp" });
                        }
                        else
                        {
                            coreTemp.Name = $"CPU {Language.Monitor_BS0005}";
                            coreTemp.Value = x.CoreTemp.ToString("F0");
                            coreTemp.Unit = "°C";
                        }
                    }
                });
            #endregion
            #region 订阅处理GPU信息的通道
            gpuInfoDisposable = hardwareMonitor.GPULoadInfosObservable
                .Subscribe(gpuloadinfos =>
                    {
                        lock (lockObj)
                        {
                            if (!OsdSetting.IsShowGpuInfo)
                            {
                                return;
                            }
                            // Entry Ids always carry the GPU index, for example "GPU0 Load" and
                            // "GPU1 Load", so each card keeps its own entries.
                            for (int index = 0; index < gpuloadinfos.Count(); index++)
                            {
                                var gpuloadinfo = gpuloadinfos.ElementAt(index);
                                //CoreClockValue
                                var gpuCoreClockValue = DisplayContents.Where(cc => cc.Id == $"GPU{index} " + $"CoreClockValue").FirstOrDefault();
                                if (gpuCoreClockValue == null)
                                {
                                    DisplayContents.Add(new OsdDisplayContent { Id = $"GPU{index} " + $"CoreClockValue" });
                                }
                                else
                                {
                                    // The index appears in the display name only when there is
                                    // more than one GPU: with two cards the names start "GPU 0"
                                    // and "GPU 1", and with one card just "GPU ".
                                    gpuCoreClockValue.Name = $"GPU {(gpuloadinfos.Count() > 1 ? $"{index}" : "")}{Language.Monitor_BS0000}";
                                    gpuCoreClockValue.Value = gpuloadinfo.CoreClockValue.ToString("F0");
                                    gpuCoreClockValue.Unit = "MHz";
                                }
                                //Load
                                var gpuLoad = DisplayContents.Where(cc => cc.Id == $"GPU{index} " + $"Load").FirstOrDefault();
                                if (gpuLoad == null)
                                {
                                    DisplayContents.Add(new OsdDisplayContent { Id = $"GPU{index} " + $"Load" });
                                }
                                else
                                {
                                    gpuLoad.Name = $"GPU {(gpuloadinfos.Count() > 1 ? $"{index}" : "")}{Language.Monitor_BS0002}";
                                    gpuLoad.Value = gpuloadinfo.Load.ToString("F0");
                                    gpuLoad.Unit = "%";
                                }
                                //CoreTemp
                                var gputemp = DisplayContents.Where(cc => cc.Id == $"GPU{index} " + $"CoreTemp").FirstOrDefault();
                                if (gputemp == null)
                                {
                                    DisplayContents.Add(new OsdDisplayContent { Id = $"GPU{index} " + $"CoreTemp" });
                                }
                                else
                                {
                                    gputemp.Name = $"GPU {(gpuloadinfos.Count() > 1 ? $"{index}" : "")}{Language.Monitor_BS0005}";
                                    gputemp.Value = gpuloadinfo.CoreTemp.ToString("F0");
                                    gputemp.Unit = "°C";
                                }
                            }
                        }
                    });
            #endregion

            // No due time or period is given, so the callback runs only after Change is called.
            Timer = new System.Threading.Timer(new TimerCallback(PageChangedTimerCallback));
        }


        /// <summary>
        /// The IsInited guard makes config loading and capture start happen only on the first load,
        /// even if the view is loaded again.
        /// </summary>
        protected override void OnViewLoaded()
        {
            if (!IsInited)
            {
                InitConfig();
                presentMonCaptureService.StartCaptureService();
                IsInited = true;
            }

            base.OnViewLoaded();
        }

        /// <summary>
        /// Copies the stored config into OsdSetting and derives the three font sizes from one base
        /// size; for example, 21 gives 21, 14 and 12.
        /// </summary>
        private void InitConfig()
        {
            OsdSetting.BackgroundOpacity = configManager.Config.BackgroundOpacity;
            // The font and background colours are converted with ToColor from their stored form.
            OsdSetting.FontColor = configManager.Config.FontColor.ToColor();
            OsdSetting.FontFamily = configManager.Config.FontFamily;
            OsdSetting.FontSize = configManager.Config.FontSize;
            FontSizeValue = OsdSetting.FontSize;
            FontSizeName = OsdSetting.FontSize * 2.0 / 3;
            FontSizeUnit = OsdSetting.FontSize * 4.0 / 7;
            OsdSetting.IsShowCpuInfo = configManager.Config.IsShowCpuInfo;
            OsdSetting.IsShowGameInfo = configManager.Config.IsShowGameInfo;
            OsdSetting.IsShowGpuInfo = configManager.Config.IsShowGpuInfo;
            OsdSetting.IsShowOSD = configManager.Config.IsShowOSD;
            OsdSetting.OsdBackground = configManager.Config.OsdBackground.ToColor();
            OsdSetting.IsCaptureMouse = configManager.Config.IsCaptureMouse;
            OsdSetting.ScreenLeft = configManager.Config.ScreenLeft;
            OsdSetting.ScreenTop = configManager.Config.ScreenTop;
        }

        /// <summary>
        /// Unsubscribes from messages and disposes the three stream subscriptions and the timer, so
        /// no sample or callback reaches this instance after it closes.
        /// </summary>
        protected override void OnClose()
        {
            eventAggregator.Unsubscribe(this);
            fpsDisposable?.Dispose();
            Timer?.Dispose();
            cpuInfoDisposable?.Dispose();
            gpuInfoDisposable?.Dispose();
            
            base.OnClose();
        }


        /// <summary>
        /// Holds the shared lock, so a stream handler cannot add an entry between the flag update
        /// and the removal below. A null message or a null setting is ignored.
        /// </summary>
        public void Handle(OsdSettingEventMessage message)
        {
            lock (lockObj)
            {
                if (message?.OsdSetting != null)
                {
                    OsdSetting.BackgroundOpacity = message.OsdSetting.BackgroundOpacity;
                    OsdSetting.FontColor = message.OsdSetting.FontColor;
                    OsdSetting.FontFamily = message.OsdSetting.FontFamily;
                    OsdSetting.FontSize = message.OsdSetting.FontSize;
                    OsdSetting.IsShowCpuInfo = message.OsdSetting.IsShowCpuInfo;
                    OsdSetting.IsShowGameInfo = message.OsdSetting.IsShowGameInfo;
                    OsdSetting.IsShowGpuInfo = message.OsdSetting.IsShowGpuInfo;
                    OsdSetting.IsShowOSD = message.OsdSetting.IsShowOSD;
                    OsdSetting.OsdBackground = message.OsdSetting.OsdBackground;
                    OsdSetting.OsdSize = message.OsdSetting.OsdSize;

                    // Removal works from a snapshot list, so the collection is not changed while
                    // it is being enumerated.
                    var displayItems = DisplayContents.ToList();
                    if (!OsdSetting.IsShowGameInfo)
                    {
                        // "fps" matches the "0fps" entry, "CPU" matches only CPU Ids and "GPU"
                        // matches only GPU Ids. Removed entries come back through the stream
                        // handlers once their flag is turned on again.
                        DisplayContents.RemoveRange(displayItems.Where(x =>x.Id.Contains("fps")));
                    }

                    if (!OsdSetting.IsShowCpuInfo)
                    {
                        DisplayContents.RemoveRange(displayItems.Where(x => x.Id.Contains("CPU")));
                    }

                    if (!OsdSetting.IsShowGpuInfo)
                    {
                        DisplayContents.RemoveRange(displayItems.Where(x => x.Id.Contains("GPU")));
                    }

                    // Recomputes the derived font sizes with the same ratios as InitConfig.
                    FontSizeValue = OsdSetting.FontSize;
                    FontSizeName = OsdSetting.FontSize * 2.0 / 3;
                    FontSizeUnit = OsdSetting.FontSize * 4.0 / 7;
                    OsdSetting.IsCaptureMouse = message.OsdSetting.IsCaptureMouse;
                    OsdSetting.ScreenLeft = message.OsdSetting.ScreenLeft;
                    OsdSetting.ScreenTop = message.OsdSetting.ScreenTop;
                }
            }
        }

        /// <summary>
        /// Runs on a timer thread and publishes the position held in OsdSetting when it fires, not
        /// the position at the time of the move.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            eventAggregator.Publish(new OsdLocationChangedMessage
            {
                Left = OsdSetting.ScreenLeft,
                Top = OsdSetting.ScreenTop
            });
        }

        /// <summary>
        /// Each call restarts a one-shot 500 ms countdown, so a burst of moves publishes only one
        /// location message, 500 ms after the last move.
        /// </summary>
        public void LocationChanged()
        {
            if (IsInited)
            {
                Timer.Change(500, Timeout.Infinite);
            }
        }
    }
}
