/*
 * Shows live frame rate and hardware readings as a growing list of overlay entries, and applies
 * overlay settings to that list and its layout. The constructor subscribes to four streams: frame
 * rate, a hardware tick, processor load and graphics load. Each callback takes the shared lock and
 * returns early in mode 0 when its group is hidden. The first emission adds an empty entry with a
 * fixed Id, and later emissions fill in its name, value and unit. Settings arrive through Handle
 * or LoadConifg, which copy fields into OsdSetting, derive layout flags and font sizes, remove
 * entries of hidden groups and start capture. LocationChanged arms a one-shot timer whose callback
 * publishes the stored screen position.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using Castle.Core.Logging;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.PresentMon;
using Stylet;
using dravoLia.Lite.BindingModels;
using dravoLia.Lite.EventMessages;
using dravoLia.Lite;
using Timer = System.Threading.Timer;
using torveNex.ConfigManager;

namespace dravoLia.Lite.ViewModels.Monitor
{
	public partial class OSDViewModel : Screen, IHandle<OsdSettingEventMessage>
	{
		/// <summary>
		/// Created in the constructor with no due time. LocationChanged arms it, and each call
		/// replaces the pending due time, so only the last move in a burst publishes a position.
		/// </summary>
		private Timer Timer;
		private IPresentMonCaptureService presentMonCaptureService;

		private ILogger logger;
		private IHardwareMonitor hardwareMonitor;
		private IEventAggregator eventAggregator;
		private IDisposable fpsDisposable;
		private IDisposable cpuInfoDisposable;
		private IDisposable gpuInfoDisposable;
		private IDisposable hardwareInfoDisposable;
		private IConfigManager<OsdSetting> configManager;
		/// <summary>
		/// Set after the first view load runs InitConfig. LocationChanged ignores moves until this
		/// is true, so no position is published before configuration has been read.
		/// </summary>
		private Boolean IsInited = false;


		private Double fontSizeValue = 20;
		public Double FontSizeValue
		{
			get => fontSizeValue;
			set
			{
				if (fontSizeValue == value) return;
				fontSizeValue = value;
				NotifyOfPropertyChange(nameof(FontSizeValue));
			}
		}


		private Double fontSizeName = 15;
		public Double FontSizeName
		{
			get => fontSizeName;
			set
			{
				if (fontSizeName == value) return;
				fontSizeName = value;
				NotifyOfPropertyChange(nameof(FontSizeName));
			}
		}

		private Double fontSizeUnit = 13;
		public Double FontSizeUnit
		{
			get => fontSizeUnit;
			set
			{
				if (fontSizeUnit == value) return;
				fontSizeUnit = value;
				NotifyOfPropertyChange(nameof(FontSizeUnit));
			}
		}

		/// <summary>
		/// Kept by the collection-changed handler as the entry count capped at 4: six entries give
		/// 4, two give 2, and an empty list gives 0.
		/// </summary>
		private Int32 maxColum = 1;
		public Int32 MaxColum
		{
			get => maxColum;
			set
			{
				if (maxColum == value) return;
				maxColum = value;
				NotifyOfPropertyChange(nameof(MaxColum));
			}
		}




		/// <summary>
		/// Settings are copied into this one instance field by field, so the object the view and
		/// the stream callbacks read is never swapped out.
		/// </summary>
		private OsdSettingBindingModels osdSetting = new OsdSettingBindingModels();
		public OsdSettingBindingModels OsdSetting
		{
			get => osdSetting;
			private set
			{
				if (Equals(osdSetting, value)) return;
				osdSetting = value;
				NotifyOfPropertyChange(nameof(OsdSetting));
			}
		}


		/// <summary>
		/// 显示内容
		/// </summary>
		public BindableCollection<OsdDisplayContent> DisplayContents { get; } = new BindableCollection<OsdDisplayContent>();




		/// <summary>
		/// The entry shown in the list. FPSData is a private buffer written by the frame-rate
		/// stream, and the hardware tick copies it in here, so the shown frame rate refreshes at
		/// the hardware stream's pace.
		/// </summary>
		private OsdDisplayContent fps;
		public OsdDisplayContent FPS
		{
			get => fps;
			set
			{
				if (Equals(fps, value)) return;
				fps = value;
				NotifyOfPropertyChange(nameof(FPS));
			}
		}

		private OsdDisplayContent fpsData = new OsdDisplayContent();
		private OsdDisplayContent FPSData
		{
			get => fpsData;
			set
			{
				if (Equals(fpsData, value)) return;
				fpsData = value;
				NotifyOfPropertyChange(nameof(FPSData));
			}
		}






		private OsdDisplayContent cpuMHz;
		public OsdDisplayContent CPUMHz
		{
			get => cpuMHz;
			set
			{
				if (Equals(cpuMHz, value)) return;
				cpuMHz = value;
				NotifyOfPropertyChange(nameof(CPUMHz));
			}
		}

		private OsdDisplayContent cpuRate;
		public OsdDisplayContent CPURate
		{
			get => cpuRate;
			set
			{
				if (Equals(cpuRate, value)) return;
				cpuRate = value;
				NotifyOfPropertyChange(nameof(CPURate));
			}
		}

		private OsdDisplayContent cpuTem;
		public OsdDisplayContent CPUTem
		{
			get => cpuTem;
			set
			{
				if (Equals(cpuTem, value)) return;
				cpuTem = value;
				NotifyOfPropertyChange(nameof(CPUTem));
			}
		}






		private OsdDisplayContent gpuMHz;
		public OsdDisplayContent GPUMHz
		{
			get => gpuMHz;
			set
			{
				if (Equals(gpuMHz, value)) return;
				gpuMHz = value;
				NotifyOfPropertyChange(nameof(GPUMHz));
			}
		}

		private OsdDisplayContent gpuRate;
		public OsdDisplayContent GPURate
		{
			get => gpuRate;
			set
			{
				if (Equals(gpuRate, value)) return;
				gpuRate = value;
				NotifyOfPropertyChange(nameof(GPURate));
			}
		}

		private OsdDisplayContent gpuTem;
		public OsdDisplayContent GPUTem
		{
			get => gpuTem;
			set
			{
				if (Equals(gpuTem, value)) return;
				gpuTem = value;
				NotifyOfPropertyChange(nameof(GPUTem));
			}
		}


		private OsdDisplayContent gpuPower;
		public OsdDisplayContent GPUPower
		{
			get => gpuPower;
			set
			{
				if (Equals(gpuPower, value)) return;
				gpuPower = value;
				NotifyOfPropertyChange(nameof(GPUPower));
			}
		}




		/// <summary>
		/// Starts as NaN. LoadConifg restores NaN when the window scale is 0 outside mode 0.
		/// </summary>
		private double windowSize = Double.NaN;
		public Double WindowSize
		{
			get => windowSize;
			set
			{
				if (windowSize == value) return;
				windowSize = value;
				NotifyOfPropertyChange(nameof(WindowSize));
			}
		}



		/// <summary>
		/// Set to true for each card whose name lacks the checked substring and to false otherwise.
		/// With several cards, the last card processed decides the value.
		/// </summary>
		private Boolean gpuPowerShow = false;
		public Boolean GPUPowerShow
		{
			get => gpuPowerShow;
			set
			{
				if (gpuPowerShow == value) return;
				gpuPowerShow = value;
				NotifyOfPropertyChange(nameof(GPUPowerShow));
			}
		}


		/// <summary>
		/// Taken by every stream callback and by Handle, so a settings change cannot prune
		/// DisplayContents while a callback is searching it or adding to it.
		/// </summary>
		private Object lockObj = new Object();
		private Boolean styleNormal = false;
		public Boolean StyleNormal
		{
			get => styleNormal;
			set
			{
				if (styleNormal == value) return;
				styleNormal = value;
				NotifyOfPropertyChange(nameof(StyleNormal));
			}
		}



		private Boolean styleVer = false;
		public Boolean StyleVer
		{
			get => styleVer;
			set
			{
				if (styleVer == value) return;
				styleVer = value;
				NotifyOfPropertyChange(nameof(StyleVer));
			}
		}
		private Boolean styleHor = false;
		public Boolean StyleHor
		{
			get => styleHor;
			set
			{
				if (styleHor == value) return;
				styleHor = value;
				NotifyOfPropertyChange(nameof(StyleHor));
			}
		}

		private Boolean verFontFlow = false;
		public Boolean VerFontFlow
		{
			get => verFontFlow;
			set
			{
				if (verFontFlow == value) return;
				verFontFlow = value;
				NotifyOfPropertyChange(nameof(VerFontFlow));
			}
		}
		public OSDViewModel(ILoggerFactory logFactory, IEventAggregator eventAggregator, IPresentMonCaptureService presentMonCaptureService, IHardwareMonitor hardwareMonitor, IConfigManager<OsdSetting> configManager)
		{
			this.eventAggregator = eventAggregator;
			// Registering here means Handle can run before the view loads. OnClose undoes the
			// registration.
			eventAggregator.Subscribe(this);

			this.configManager = configManager;
			this.hardwareMonitor = hardwareMonitor;
			logger = logFactory.Create(this.GetType());
			this.presentMonCaptureService = presentMonCaptureService;
		

			// Recomputes the column cap after every insert or removal.
			DisplayContents.CollectionChanged += (s, e) =>
			{
				this.MaxColum = DisplayContents.Count > 4 ? 4 : DisplayContents.Count;
			};

			// Writes only to the FPSData buffer and never touches DisplayContents. In mode 0 with
			// game info hidden, the buffer stops updating.
			this.fpsDisposable = presentMonCaptureService.FramerateInfoObservable.Subscribe((x) =>
				{
					lock (this.lockObj)
					{
						if (OsdSetting.OSDModelIndex == 0)
						{
							if (!OsdSetting.IsShowGameInfo)
							{
							return;
							}
						}

						if (x is object)
						{

							FPSData.Name = "  FPS  ";
							FPSData.Value = x.Framerate;
						}
					}
				}

				);
			// Acts as the refresh tick for the frame-rate entry. The first emission inserts a
			// blank entry with Id "0fps" at index 0, keeping frame rate first. Later emissions
			// copy the buffered value into it.
			this.hardwareInfoDisposable = hardwareMonitor.HardwareInfoObservable.Subscribe((_) =>
			{
				lock (this.lockObj)
				{
					if (OsdSetting.OSDModelIndex == 0)
					{
						if (!OsdSetting.IsShowGameInfo)
						{
							return;
						}
					}

					// Without a frame-rate stream, no frame-rate entry is ever created.
					if (presentMonCaptureService.FramerateInfoObservable == null) return;

					// Entries are found by exact Id here, but settings pruning removes them by
					// substring ("fps", "CPU", "GPU"). New Ids must therefore keep the matching
					// substring.
					var displaynameFPS = DisplayContents.Where(cc => cc.Id == "0fps").FirstOrDefault();
					if (displaynameFPS is null)
					{
						FPS = new OsdDisplayContent() { Id = "0fps" };
						DisplayContents.Insert(0, FPS);
					}
					else
					{

						FPS.Name = "  FPS  ";
						FPS.Value = FPSData.Value;
					}

				}


			});
			// The first emission appends three blank entries in the order clock, load,
			// temperature. Their values appear from the next emission on.
			this.cpuInfoDisposable = hardwareMonitor.CPULoadInfoObservable.Subscribe((x) =>
			{
				lock (this.lockObj)
				{
					if (OsdSetting.OSDModelIndex == 0)

					{
						if (!OsdSetting.IsShowCpuInfo)
						{
						return;
						}
					}

					var displayname = DisplayContents.Where(cc => cc.Id == "CPU CoreClockValue").FirstOrDefault();
					if (displayname is null)
					{
						CPUMHz = new OsdDisplayContent() { Id = "CPU CoreClockValue" };
						DisplayContents.Add(CPUMHz);
					}
					else
					{

						CPUMHz.Name = "CPU " + Language.OSD_BS0000;
						CPUMHz.Value = x.CoreClockValue;
						// The processor clock uses a fixed maximum of 10000, while graphics clocks
						// take each card's reported maximum.
						CPUMHz.MaxValue = 10000;
						CPUMHz.Unit = "MHz";
					}


					var displayname1 = DisplayContents.Where(cc => cc.Id == "CPU Load").FirstOrDefault();
					if (displayname1 is null)
					{
						CPURate = new OsdDisplayContent() { Id = "CPU Load" };
						DisplayContents.Add(CPURate);
					}
					else
					{

						CPURate.Name = "CPU " + Language.OSD_BS0002;
						CPURate.Value = x.Load;
						CPURate.Unit = "%";
					}

					var displayname2 = DisplayContents.Where(cc => cc.Id == "CPU CoreTemp").FirstOrDefault();
					if (displayname2 is null)
					{
						CPUTem = new OsdDisplayContent() { Id = "CPU CoreTemp" };
						DisplayContents.Add(CPUTem);
					}
					else
					{

						CPUTem.Name = "CPU " + Language.OSD_BS0005;
						CPUTem.Value = x.CoreTemp;
						CPUTem.Unit = "°C";
					}
				}
			}
			);

			// Handles each card by position. Ids embed the index, for example "GPU1 Load", so each
			// card keeps its own entries across emissions.
			this.gpuInfoDisposable = hardwareMonitor.GPULoadInfosObservable.Subscribe((gpuloadinfos) =>
			{
				lock (this.lockObj)
				{

					if (OsdSetting.OSDModelIndex == 0)

					{
						if (!OsdSetting.IsShowGpuInfo)
						{
						return;

						}
					}
					for (int index = 0; index < gpuloadinfos.Count(); index++)
					{
						GPULoadInfo e = gpuloadinfos.ElementAt(index);
						var displayname4 = DisplayContents.Where(cc => cc.Id == $"GPU{index} " + "CoreClockValue").FirstOrDefault();
						if (displayname4 is null)
						{
							GPUMHz = new OsdDisplayContent() { Id = $"GPU{index} " + "CoreClockValue" };
							DisplayContents.Add(GPUMHz);
						}
						else
						{

							// The index appears in the label only when there is more than one
							// card. Two cards give "GPU 0…" and "GPU 1…", while one card gives
							// "GPU " followed by the text.
							GPUMHz = displayname4;
							GPUMHz.Name = "GPU " + (gpuloadinfos.Count() > 1 ? $"{index}" : "")
								+ Language.OSD_BS0000;
							GPUMHz.Value = e.CoreClockValue;
							GPUMHz.MaxValue = e.CoreClockMax;
							GPUMHz.Unit = "MHz";
						}

						var displayname5 = DisplayContents.Where(cc => cc.Id == $"GPU{index} " + "Load").FirstOrDefault();
						if (displayname5 is null)
						{
							GPURate = new OsdDisplayContent() { Id = $"GPU{index} " + "Load" };
							DisplayContents.Add(GPURate);
						}
						else
						{

							GPURate = displayname5;
							GPURate.Name = "GPU " + (gpuloadinfos.Count() > 1 ? $"{index}" : "")
								+ Language.OSD_BS0002;
							GPURate.Value = e.Load;
							GPURate.Unit = "%";
						}

						var displayname6 = DisplayContents.Where(cc => cc.Id == $"GPU{index} " + "CoreTemp").FirstOrDefault();
						if (displayname6 is null)
						{
							GPUTem = new OsdDisplayContent() { Id = $"GPU{index} " + "CoreTemp" };
							DisplayContents.Add(GPUTem);
						}
						else
						{

							GPUTem = displayname6;
							GPUTem.Name = "GPU " + (gpuloadinfos.Count() > 1 ? $"{index}" : "")
								+ Language.OSD_BS0005;
							GPUTem.Value = e.CoreTemp;
							GPUTem.Unit = "°C";
						}

						// Only cards whose name lacks this substring get a power entry in watts.
						if (!e.Name.Contains("AMD"))
						{
							if (!GPUPowerShow)
							{
								GPUPowerShow = true;
							}
							var displayname7 = DisplayContents.Where(cc => cc.Id == $"GPU{index} " + "Power").FirstOrDefault();
							if (displayname7 is null)
							{
								GPUPower = new OsdDisplayContent() { Id = $"GPU{index} " + "Power" };
								DisplayContents.Add(GPUPower);
							}
							else 
							{

								GPUPower = displayname7;
								GPUPower.Name = "GPU " + (gpuloadinfos.Count() > 1 ? $"{index}" : "")
									+ Language.OSD_BS0011;
								GPUPower.Value = e.Power;
								GPUPower.Unit = "W";
							}
						}
						else
						{
							GPUPowerShow = false;
						}
					}
				}
			});
			// Has no due time, so it never fires until LocationChanged arms it.
			Timer = new Timer(PageChangedTimerCallback);
		}

		/// <summary>
		/// Reads the configuration only on the first load. Showing the view again does not reload
		/// it.
		/// </summary>
		protected override void OnViewLoaded()
		{
			if (!IsInited)
			{
				this.InitConfig();
				this.IsInited = true;
			}

		}

		/// <summary>
		/// Stops settings messages, then disposes the frame-rate, hardware tick, processor and
		/// graphics subscriptions and the timer.
		/// </summary>
		protected override void OnClose()
		{
			this.eventAggregator.Unsubscribe(this);
			this.fpsDisposable?.Dispose();
			this.hardwareInfoDisposable?.Dispose();
			this.Timer?.Dispose();
			this.cpuInfoDisposable?.Dispose();
			this.gpuInfoDisposable?.Dispose();
			base.OnClose();
		}

		/// <summary>
		/// True exactly when OSDModelIndex is 0. It is set only in LoadConifg.
		/// </summary>
		private Boolean isPureModel = true;
		public Boolean IsPureModel
		{
			get => isPureModel;
			set
			{
				if (isPureModel == value) return;
				isPureModel = value;
				NotifyOfPropertyChange(nameof(IsPureModel));
			}
		}

		private Boolean fpsAndCpu = true;
		public Boolean FpsAndCpu
		{
			get => fpsAndCpu;
			set
			{
				if (fpsAndCpu == value) return;
				fpsAndCpu = value;
				NotifyOfPropertyChange(nameof(FpsAndCpu));
			}
		}

		private Boolean cpuAndGpu = true;
		public Boolean CpuAndGpu
		{
			get => cpuAndGpu;
			set
			{
				if (cpuAndGpu == value) return;
				cpuAndGpu = value;
				NotifyOfPropertyChange(nameof(CpuAndGpu));
			}
		}

		/// <summary>
		/// 界面加载读取配置
		/// </summary>
		/// <param name="message"></param>
		public void LoadConifg(OsdSettingEventMessage message)
		{
			// Copies the same fields as Handle, taking the lock only to prune. It also derives
			// IsPureModel and WindowSize and leaves the three style flags unchanged. Here capture
			// starts only through UIChange, which runs only in mode 0.
			if (message?.OsdSetting != null)
			{
				this.OsdSetting.BackgroundOpacity = message.OsdSetting.BackgroundOpacity;
				this.OsdSetting.FontColor = message.OsdSetting.FontColor;
				this.OsdSetting.FontFamily = message.OsdSetting.FontFamily;
				this.OsdSetting.FontSize = message.OsdSetting.FontSize;
				this.OsdSetting.IsShowCpuInfo = message.OsdSetting.IsShowCpuInfo;
				this.OsdSetting.IsShowGameInfo = message.OsdSetting.IsShowGameInfo;
				this.OsdSetting.IsShowGpuInfo = message.OsdSetting.IsShowGpuInfo;
				this.OsdSetting.IsShowOSD = message.OsdSetting.IsShowOSD;
				this.OsdSetting.OsdBackground = message.OsdSetting.OsdBackground;
				this.OsdSetting.OsdSize = message.OsdSetting.OsdSize;
				this.OsdSetting.WindowScale = message.OsdSetting.WindowScale;

				this.OsdSetting.OSDModelIndex = message.OsdSetting.OSDModelIndex;

				this.OsdSetting.IsOpenEffects = message.OsdSetting.IsOpenEffects;
				this.OsdSetting.OsdModelBackgroundOpacity = message.OsdSetting.OsdModelBackgroundOpacity;
				this.OsdSetting.SkinSelectedIndex = message.OsdSetting.SkinSelectedIndex;
				this.OsdSetting.PureModeSelectedIndex = message.OsdSetting.PureModeSelectedIndex;
				this.OsdSetting.IsOpenGameTitle = message.OsdSetting.IsOpenGameTitle;
				this.IsPureModel = OsdSetting.OSDModelIndex == 0 ? true : false;

				// True only for style index 2 combined with one exact font family name. The
				// comparison is an ordinal, case-sensitive string match.
				if (OsdSetting.PureModeSelectedIndex == 2 && OsdSetting.FontFamily == "Microsoft YaHei UI")
				{
					VerFontFlow = true;
				}
				else 
				{
					VerFontFlow = false;
				}

				// Outside mode 0, a scale of 1.5 gives 460 × 1.5 = 690, and a scale of 0 keeps
				// NaN. Mode 0 always uses 950.
				if (!IsPureModel) 
				{
					this.WindowSize = Double.NaN;
					if (OsdSetting.WindowScale != 0)
					{
						this.WindowSize = 460 * OsdSetting.WindowScale;
					}

				}
				else
				{
					this.WindowSize = 950;

				}

				// Takes a snapshot so RemoveRange enumerates a copy rather than the collection it
				// changes. While a group stays hidden in mode 0, its callbacks return early, so
				// removed entries are not re-added until it is shown again.
				lock (this.lockObj)
				{
				var contents = DisplayContents.ToList();
				if (OsdSetting.OSDModelIndex == 0)
				{
					if (!OsdSetting.IsShowGameInfo)
					{
						DisplayContents.RemoveRange(contents.Where(x => x.Id.Contains("fps")));
					}
					if (!OsdSetting.IsShowCpuInfo)
					{
						DisplayContents.RemoveRange(contents.Where(x => x.Id.Contains("CPU")));
					}
					if (!OsdSetting.IsShowGpuInfo)
					{
						DisplayContents.RemoveRange(contents.Where(x => x.Id.Contains("GPU")));
					}
					UIChange();

				}
				}
				// The name and unit sizes scale from the value size. A font size of 21 gives 21 ×
				// 2 / 3 = 14 for names and 21 × 4 / 7 = 12 for units.
				this.FontSizeValue = OsdSetting.FontSize;
				this.FontSizeName = OsdSetting.FontSize * 2 / 3;
				this.FontSizeUnit = OsdSetting.FontSize * 4 / 7;
				// The mouse-capture flag and the screen position are copied after the layout
				// updates. PageChangedTimerCallback later reads this position.
				this.OsdSetting.IsCaptureMouse = message.OsdSetting.IsCaptureMouse;
				this.OsdSetting.ScreenLeft = message.OsdSetting.ScreenLeft;
				this.OsdSetting.ScreenTop = message.OsdSetting.ScreenTop;



			}
		}

		/// <summary>
		/// FpsAndCpu needs both game and processor shown. CpuAndGpu is true when processor and
		/// graphics are shown, or when game and graphics are shown, because the second check can
		/// only set it to true. For example, game and graphics shown with processor hidden gives
		/// FpsAndCpu false and CpuAndGpu true.
		/// </summary>
		private void UIChange()
		{
			if (OsdSetting.IsShowGameInfo && OsdSetting.IsShowCpuInfo)
			{
				FpsAndCpu = true;
			}
			else
			{
				FpsAndCpu = false;
			}
			if (OsdSetting.IsShowCpuInfo && OsdSetting.IsShowGpuInfo)
			{
				CpuAndGpu = true;
			}
			else
			{
				CpuAndGpu = false;
			}

			if (OsdSetting.IsShowGameInfo && OsdSetting.IsShowGpuInfo)
			{
				CpuAndGpu = true;
			}

			if (OsdSetting.IsShowOSD)
			{
				presentMonCaptureService.StartCaptureService();
			}

		}

		/// <summary>
		///  OSD配置更改事件
		/// </summary>
		/// <param name="message"></param>
		public void Handle(OsdSettingEventMessage message)
		{
			// Holds the shared lock for the whole update, so stream callbacks see either the old
			// settings or the new ones.
			lock (this.lockObj)
			{
				if (message?.OsdSetting != null)
				{
					this.OsdSetting.BackgroundOpacity = message.OsdSetting.BackgroundOpacity;
					this.OsdSetting.FontColor = message.OsdSetting.FontColor;
					this.OsdSetting.FontFamily = message.OsdSetting.FontFamily;
					this.OsdSetting.FontSize = message.OsdSetting.FontSize;
					this.OsdSetting.IsShowCpuInfo = message.OsdSetting.IsShowCpuInfo;
					this.OsdSetting.IsShowGameInfo = message.OsdSetting.IsShowGameInfo;
					this.OsdSetting.IsShowGpuInfo = message.OsdSetting.IsShowGpuInfo;
					this.OsdSetting.IsShowOSD = message.OsdSetting.IsShowOSD;
					this.OsdSetting.OsdBackground = message.OsdSetting.OsdBackground;
					this.OsdSetting.OsdSize = message.OsdSetting.OsdSize;
					this.OsdSetting.WindowScale = message.OsdSetting.WindowScale;

					this.OsdSetting.OSDModelIndex = message.OsdSetting.OSDModelIndex;

					this.OsdSetting.IsOpenEffects = message.OsdSetting.IsOpenEffects;
					this.OsdSetting.OsdModelBackgroundOpacity = message.OsdSetting.OsdModelBackgroundOpacity;
					this.OsdSetting.SkinSelectedIndex = message.OsdSetting.SkinSelectedIndex;
					this.OsdSetting.PureModeSelectedIndex = message.OsdSetting.PureModeSelectedIndex;
					this.OsdSetting.IsOpenGameTitle = message.OsdSetting.IsOpenGameTitle;


					// Exactly one flag is true for indexes 0, 1 and 2. Any other index clears all
					// three.
					StyleNormal = OsdSetting.PureModeSelectedIndex == 0 ? true : false;
					StyleVer = OsdSetting.PureModeSelectedIndex == 1 ? true : false;
					StyleHor = OsdSetting.PureModeSelectedIndex == 2 ? true : false;

					var contents = DisplayContents.ToList();
					if (OsdSetting.OSDModelIndex == 0)
					{
						if (!OsdSetting.IsShowGameInfo)
						{
							DisplayContents.RemoveRange(contents.Where(x => x.Id.Contains("fps")));
						}
						if (!OsdSetting.IsShowCpuInfo)
						{
							DisplayContents.RemoveRange(contents.Where(x => x.Id.Contains("CPU")));
						}
						if (!OsdSetting.IsShowGpuInfo)
						{
							DisplayContents.RemoveRange(contents.Where(x => x.Id.Contains("GPU")));
						}
						UIChange();
					}

					if (OsdSetting.PureModeSelectedIndex == 2 && OsdSetting.FontFamily == "Microsoft YaHei UI")
					{
						VerFontFlow = true;
					}
					else 
					{
						VerFontFlow = false;
					}

					this.FontSizeValue = OsdSetting.FontSize;
					this.FontSizeName = OsdSetting.FontSize * 2 / 3;
					this.FontSizeUnit = OsdSetting.FontSize * 4 / 7;
					this.OsdSetting.IsCaptureMouse = message.OsdSetting.IsCaptureMouse;
					this.OsdSetting.ScreenLeft = message.OsdSetting.ScreenLeft;
					this.OsdSetting.ScreenTop = message.OsdSetting.ScreenTop;



					// Starts capture on every settings message with the overlay shown, in any
					// mode, unlike LoadConifg.
					if (OsdSetting.IsShowOSD)
					{
						presentMonCaptureService.StartCaptureService();
					}
				}
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread, as a System.Threading.Timer callback does. It publishes
		/// the position stored when it fires, not when the move began.
		/// </summary>
		public void PageChangedTimerCallback(object state)
		{
			this.eventAggregator.Publish(new OsdLocationChangedMessage()
			{
				Left = OsdSetting.ScreenLeft,
				Top = OsdSetting.ScreenTop
			});
		}

		//修改时间之后，系统会只会经过xx毫秒，才会调用PageChangedTimerCallback
		public void LocationChanged()
		{
			if (IsInited)
			{
				// Arms a single shot 500 ms out with no repeat. Moves at 0, 200 and 400 ms each
				// push the due time back, so one message is published at about 900 ms.
				Timer.Change(500, Timeout.Infinite);
			}
		}
	}
}
