/*
 * Finds LCD panels on NVAPI graphics cards and keeps them in one dictionary, keyed by card ID or a
 * key derived from it. It pushes each panel's saved configuration, starts the panels, and then
 * sends them sensor data according to their IC version. Load must run first: it loads NVAPI and
 * probes each card, then looks for LCD4 panels over I2C and COM. It then lets subclasses add
 * panels, applies the configuration and starts every panel. Load, Unload and the Set* methods
 * share one lock. PowerChanged applies the configuration again on resume and clears the movie on
 * suspend.
 */
using Castle.Core.Logging;
using evreNia.Contracts;
using evreNia.Contracts.LCD;
using evreNia.LCD.CSharp;
using evreNia.NVAPI.CSharp;
using torveNex;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LCD;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Topshelf;


namespace dravoLia.Lite.Service.LCD
{
	public class LCDAPIService : ILCDAPIService
	{
		protected ILogger logger;
		/// <summary>
		/// Makes repeated Load or Unload calls return at once. It is set true only after every
		/// detection step has finished.
		/// </summary>
		bool IsLoaded = false;
		IConfigManagerFactory configManagerFactory;
		/// <summary>
		/// Serializes Load, Unload and the data forwarding, so data is never sent while the
		/// dictionary is being rebuilt.
		/// </summary>
		object lockobject = new object();
		/// <summary>
		/// The values can be panels of any IC version. Callers check Version before casting to
		/// ILCD1, ILCD2, ILCD3 or ILCD4.
		/// </summary>
		protected Dictionary<string, ILCD> LCDDevices = new Dictionary<string, ILCD>();
		/// <summary>
		/// Holds the subset of dictionary keys that belong to LCD4 panels, in the order they were
		/// found.
		/// </summary>
		List<string> LCD4Ids = new List<string>();
		IConfigManager<RegConfig> regConfigManager;
		public LCDAPIService(ILoggerFactory loggerFactory,IConfigManagerFactory configManagerFactory, IConfigManager<RegConfig> regConfigManager)
		{
			this.regConfigManager = regConfigManager;
			logger = loggerFactory.Create(GetType());
			this.configManagerFactory = configManagerFactory;
		}
		/// <summary>
		/// Returns the live list, not a copy, so its contents change on the next Load or Unload.
		/// </summary>
		public List<string> GetLCD4Ids()
		{
			return LCD4Ids;
		}
		/// <summary>
		/// Closes every panel and empties both collections, then unloads NVAPI. It resets IsLoaded
		/// so a later Load can probe again. Exceptions are logged and not rethrown.
		/// </summary>
		public void Unload()
		{
			try
			{
				lock (lockobject)
				{
					if (IsLoaded)
					{
						logger.Info("卸载LCDAPI");
						foreach (var device in LCDDevices)
						{
							device.Value.Close();
						}
						//清空所有实例
						LCD4Ids.Clear();
						LCDDevices.Clear();
						NvCard.UnloadNVAPI();
						IsLoaded = false;
						// Forces a generation 0 collection once the panel references have been
						// dropped.
						GC.Collect(0);
						logger.Info("卸载LCDAPI成功");

					}
					else
					{
						return;
					}
				}
			}
			catch (Exception ex)
			{
				logger.Info("LCD卸载异常");
				logger.Error(ex.ToString());
			}
		}
		/// <summary>
		/// Builds a new dictionary that holds only each panel's IC version under its key.
		/// </summary>
		public Dictionary<string, LCDInfo> GetLCDInfos()
		{
			Dictionary<string, LCDInfo> list = new Dictionary<string, LCDInfo>();
			foreach (var device in LCDDevices)
			{
				list.Add(device.Key, new LCDInfo
				{
					LCD_IC_VERSION = device.Value.Version
				});
			}
			return list;
		}
		public Dictionary<string, ILCD> GetLCDMessageInfos()
		{
			// Returns the service's own dictionary, so callers see later changes made by Load and
			// Unload.
			return LCDDevices;
		}
		public Dictionary<string, LCD3Info> GetLCD3Infos()
		{
			Dictionary<string, LCD3Info> list = new Dictionary<string, LCD3Info>();

			foreach (KeyValuePair<string, ILCD> kvp in LCDDevices)
			{
				if (kvp.Value.Version == LCD_IC_VERSION.LCD3)
				{
					// A panel can report LCD3 but not implement ILCD3. Such a panel is left out of
					// the result.
					var device = kvp.Value as ILCD3;
					if (device != null)
					{
						// Detects the COM port first, so COMName in the result reflects this
						// detection.
						device.DetectCOM();
						LCD3Info info = new LCD3Info
						{
							Name = device.Name,
							FWType = device.FWType,
							LCD_IC_VERSION = device.Version,
							COMName = device.COMName,
							FWVersion = device.FWVersion,
						};
						list.Add(kvp.Key, info);
					}
				}
			}
			return list;
		}
		/// <summary>
		/// Scans the keys one by one and returns null for an unknown ID, or for any ID before Load
		/// has run.
		/// </summary>
		public ILCD GetLCDToId(string id)
		{
			foreach (var item in LCDDevices)
			{
				if (item.Key == id)
				{
					return item.Value;
				}
			}
			return null;
		}
		public void SetSystemFanInfo(SystemFanInfo x)
		{
			lock (lockobject)
			{
				//发送数据给LCD
				foreach (var device in LCDDevices)
				{
					// Fan data goes only to LCD4 panels. Panels that do not implement ILCD4 are
					// skipped by the null-conditional call.
					if (device.Value.Version == LCD_IC_VERSION.LCD4)
					{
						(device.Value as ILCD4)?.SetSystemFanInfo(x);
					}
				}
			}
		}
		public void SetCpuInfo(CPULoadInfo x)
		{
			lock (lockobject)
			{
				//发送数据给LCD
				foreach (var device in LCDDevices)
				{
					// CPU data goes to LCD3 and LCD4 panels. LCD1 and LCD2 panels receive nothing.
					if (device.Value.Version == LCD_IC_VERSION.LCD3)
					{
						(device.Value as ILCD3)?.SetCpuInfo(x);
					}
					else if (device.Value.Version == LCD_IC_VERSION.LCD4)
					{
						(device.Value as ILCD4)?.SetCpuInfo(x);
					}
				}
			}
		}
		public void SetDramInfo(DRAMLoadInfo x)
		{
			lock (lockobject)
			{
				//发送数据给LCD
				foreach (var device in LCDDevices)
				{
					// DRAM data goes only to LCD3 panels.
					if (device.Value.Version == LCD_IC_VERSION.LCD3)
					{
						(device.Value as ILCD3)?.SetDramInfo(x);
					}
				}
			}
		}
		public void Load()
		{
			try
			{
				lock (lockobject)
				{
					if (IsLoaded)
					{
						return;
					}
					logger.Info("加载LCD API");
					//加载显卡驱动
					NvCard.LoadNVAPI();
					logger.Info("获取LCD设备列表");
					//枚举NVAPI显卡
					List<NvCard> cards = NvCard.EnumNvCard();
					//获取显卡LCD设备
					LCDDevices.Clear();
					LCD4Ids.Clear();
					if (cards != null)
					{
						foreach (var card in cards)
						{
							logger.Info("正在获取显卡" + card.ID + "的LCD信息");
							// This first pass records at most one LCD1, LCD2 or LCD3 panel per
							// card, keyed by the card ID.
							var lcd = evreNia.LCD.CSharp.LCD.GetGCardLCD(card.GPUHandle, LogCallbackFun);
							if (lcd != null)
							{
								var key = card.ID;
								logger.Info(card.ID + "设备检测到" + lcd.Version.ToString());
								LCDDevices.Add(key, lcd);
							}
							else
							{
								logger.Info("未发现LCD1 LCD2 LCD3");
							}
						}
					}
					//加载LCD4
					var ncc = configManagerFactory.CreateConfigManager<NormalConfig>(SpecialPath.GetConfigPath<NormalConfig>());
					if (ncc.Config.IsLoadLCD4)
					{
						if (cards != null && cards.Count > 0)
						{
							foreach (var card in cards)
							{
								logger.Info("正在获取显卡" + card.ID + "的LCD信息");
								var lcd = evreNia.LCD.CSharp.LCD.GetGCardLCD4sToIIC(card.GPUHandle, LogCallbackFun);
								if (lcd != null)
								{
									var key = card.ID;
									// If card "A" already holds a panel from the first pass, its
									// I2C LCD4 is stored as "A_LCD4". Otherwise it is stored as
									// "A".
									if (LCDDevices.ContainsKey(key))
									{
										key = card.ID + "_LCD4";
									}
									logger.Info(card.ID + "设备检测到" + lcd.Version.ToString());
									LCDDevices.Add(key, lcd);
									LCD4Ids.Add(key);
								}
								else
								{
									logger.Info("未检测到LCD4");
								}
							}
							// Panels on COM ports are probed once, through the first card's handle
							// only.
							var card0 = cards.First();
							logger.Info("正在获取显卡" + card0.ID + "的LCD信息");
							var LCD4s = evreNia.LCD.CSharp.LCD.GetGCardLCD4sToCom(card0.GPUHandle, LogCallbackFun);
							if (LCD4s != null && LCD4s.Count > 0)
							{
								for (int i = 0; i < LCD4s.Count; i++)
								{
									var LCD4 = LCD4s[i];
									if (LCD4 != null)
									{
										// The index is 1-based and appended directly. The second
										// COM panel of card "A" becomes "A2".
										var key = card0.ID + (i + 1).ToString();
										logger.Info(card0.ID + "设备检测到" + LCD4.Version.ToString());
										LCDDevices.Add(key, LCD4);
										LCD4Ids.Add(key);
									}
								}
							}
							else
							{
								logger.Info("未检测到LCD4");
							}
						}
						else
						{
							// With no cards, COM panels are still probed, using a zero handle, and
							// are keyed "LCD41", "LCD42" and so on.
							var LCD4s = evreNia.LCD.CSharp.LCD.GetGCardLCD4sToCom(IntPtr.Zero, LogCallbackFun);
							if (LCD4s != null && LCD4s.Count > 0)
							{
								for (int i = 0; i < LCD4s.Count; i++)
								{
									var LCD4 = LCD4s[i];
									if (LCD4 != null)
									{
										var key = "LCD4" + (i + 1).ToString();
										logger.Info("设备检测到" + LCD4.Version.ToString());
										LCDDevices.Add(key, LCD4);
										LCD4Ids.Add(key);
									}
								}
							}
							else
							{
								logger.Info("未检测到LCD4");
							}
						}
					}
					else
					{
						logger.Info("不加载LCD4设备");
					}
					// Runs after all LCD4 detection, so subclasses can add panels. cards may be
					// null here.
					LoadOtherDevices(cards);
					// Set before the configuration and start steps, so an exception in those steps
					// still leaves the service marked as loaded.
					IsLoaded = true;
					InitConfig();
					Thread.Sleep(50);
					//启动所有LCD设备
					foreach (var item in LCDDevices)
					{
						logger.Info("启动" + item.Key + " " + item.Value.Version.ToString());
						// Each panel is started only after its configuration has been applied by
						// InitConfig.
						item.Value.Start();
					}
					logger.Info("加载LCD API成功");
				}
			}
			catch (Exception ex)
			{
				// Any exception during Load is logged and swallowed. If it happens before IsLoaded
				// is set, the next Load tries again.
				logger.Info("LCD初始化异常");
				logger.Error(ex.ToString());
			}
		}
		/// <summary>
		/// The service also finds panels the Lite app does not load.
		/// </summary>
		protected virtual void LoadOtherDevices(List<NvCard> cards)
		{
		}
		/// <summary>
		/// Applies each panel's saved configuration file, chosen by version and key, with pauses
		/// between device writes. It runs from Load, and again from PowerChanged without taking the
		/// lock.
		/// </summary>
		void InitConfig()
		{
			try
			{
				logger.Info("初始化LCD配置");
				var rcm = regConfigManager.Config;
				var Language = rcm.Language;
				foreach (var item in LCDDevices)
				{
					if (item.Value.Version == LCD_IC_VERSION.LCD4)
					{
						var lcd4 = item.Value as ILCD4;
						if (lcd4 != null)
						{
							var ccm4 = configManagerFactory.CreateConfigManager<LCD4Config>(SpecialPath.GetConfigPath<LCD4Config>(item.Key));
							// An LCD4 panel gets its configuration even when only the default
							// exists. The default case is only logged. The other versions skip a
							// panel that has no saved file.
							if (ccm4.IsDefaultConfig)
							{
								logger.Info("未发现LCD4 " + item.Key + "配置文件");
							}
							// The panel language is 1 only for "zh-CN". Every other value,
							// including null, gives 0.
							if (Language == "zh-CN")
							{
								lcd4.Language = 1;
							}
							else
							{
								lcd4.Language = 0;
							}

							var IsEnableLCD = ccm4.Config.IsEnableLCD;
							var SwitchTime = ccm4.Config.SwitchTime;
							var BackgroundOpacity = ccm4.Config.BackgroundOpacity;
							var Bri = ccm4.Config.Bri;
							var IsVulcanAnimation = ccm4.Config.IsVulcanAnimation;

							// The configured switch time is multiplied by 1000, so 5 becomes 5000.
							lcd4.SwitchTime = SwitchTime * 1000;
							lcd4.IsVulcan = IsVulcanAnimation;
							Thread.Sleep(50);
							lcd4.BackgroundOpacity = BackgroundOpacity;

							Thread.Sleep(50);
							lcd4.Brightness = Bri;
							Thread.Sleep(50);
							lcd4.Enabled = IsEnableLCD;
							if (ccm4.Config.SingleDisplay != null)
							{
								// Movie modes are left out of the list. Modes are sent only when
								// at least one other mode remains.
								var modes = ccm4.Config.SingleDisplay.Where((l) => l.LCDModelType != LCDModelType.MOV).ToList();
								if (modes != null && modes.Count > 0)
								{
									lcd4.SetDisplayModes(modes);
								}
							}

							logger.Info("LCD4 " + item.Key + "配置文件初始化完成");
						}


					}
					else if (item.Value.Version == LCD_IC_VERSION.LCD3)
					{
						var lcd3 = item.Value as ILCD3;
						if (lcd3 != null)
						{
							//开始读取LCD配置文件
							var ccm3 = configManagerFactory.CreateConfigManager<LCD3Config>(SpecialPath.GetConfigPath<LCD3Config>(item.Key));
							if (ccm3.IsDefaultConfig)
							{
								logger.Info("未发现LCD3 " + item.Key + "配置文件");
							}
							else
							{
								if (Language == "zh-CN")
								{
									lcd3.Language = 1;
								}
								else
								{
									lcd3.Language = 0;
								}
								lcd3.SwitchTime = ccm3.Config.SwitchTime * 1000;
								// ScreenDir 0 keeps the panel at 0. Any other value sets 90.
								lcd3.Dir = ccm3.Config.ScreenDir == 0 ? 0 : 90;
								Thread.Sleep(50);
								// The custom text is sent before the brightness and opacity
								// settings. It is sent again after the display mode lists when
								// IsShowCusText is true.
								lcd3.SetCusTextInfo(ccm3.Config.FontSize, new Color
								{
									R = ccm3.Config.FontColor.R,
									G = ccm3.Config.FontColor.G,
									B = ccm3.Config.FontColor.B
								}, ccm3.Config.CusText);
								Thread.Sleep(100);
								lcd3.SetLCD3Setting(ccm3.Config.BackgroundOpacity, ccm3.Config.Bri, ccm3.Config.IsEnableLCD);
								Thread.Sleep(200);
								lcd3.IsDisplayCustomText = ccm3.Config.IsShowCusText;
								// The configuration stores single-display mode, so its flag is
								// inverted here.
								lcd3.IsDoubleDisplay = !ccm3.Config.IsSingleDisplay;
								// MovName becomes null when no custom image is selected.
								lcd3.MovName = ccm3.Config.SelectedCusImage?.Name;
								if (ccm3.Config.SingleDisplay != null)
								{
									lcd3.SingleDisplayModes = ccm3.Config.SingleDisplay.ToList();
								}
								if (ccm3.Config.DoubleDisplayLeft != null)
								{
									lcd3.DoubleLeftDisplayModes = ccm3.Config.DoubleDisplayLeft.ToList();
								}
								if (ccm3.Config.DoubleDisplayRight != null)
								{
									lcd3.DoubleRightDisplayModes = ccm3.Config.DoubleDisplayRight.ToList();
								}
								if (ccm3.Config.IsShowCusText)
								{
									lcd3.SetCusTextInfo(ccm3.Config.FontSize, new Color
									{
										R = ccm3.Config.FontColor.R,
										G = ccm3.Config.FontColor.G,
										B = ccm3.Config.FontColor.B
									}, ccm3.Config.CusText);
								}
								logger.Info("LCD3 " + item.Key + "配置文件初始化完成");
							}
						}

					}
					else if (item.Value.Version == LCD_IC_VERSION.LCD2)
					{
						var lcd2 = item.Value as ILCD2;
						int lang = 0;
						if (Language == "zh-CN")
						{
							lang = 1;
						}
						else
						{
							lang = 0;
						}
						var ccm2 = configManagerFactory.CreateConfigManager<LCD2Config>(SpecialPath.GetConfigPath<LCD2Config>(item.Key));
						if (ccm2.IsDefaultConfig)
						{
							logger.Info("未发现LCD2 " + item.Key + "配置文件");
						}
						else
						{
							if (ccm2.Config.SingleDisplay != null)
							{
								lcd2.DisplayModes = ccm2.Config.SingleDisplay.ToList();
							}
							Thread.Sleep(50);
							// Enable, brightness and language are applied in one call, after the
							// display modes and before the switch time.
							lcd2.Setting(ccm2.Config.IsEnableLCD, ccm2.Config.Bri, lang);
							Thread.Sleep(200);
							lcd2.SwitchTime = ccm2.Config.SwitchTime * 1000;
						}

					}
					else if (item.Value.Version == LCD_IC_VERSION.LCD1)
					{
						//开始读取LCD配置文件
						var ccm1 = configManagerFactory.CreateConfigManager<LCD1Config>(SpecialPath.GetConfigPath<LCD1Config>(item.Key));
						if (ccm1.IsDefaultConfig)
						{
							logger.Info("未发现LCD1 " + item.Key + "配置文件");
						}
						else
						{
							// For LCD1 only the switch time and the enable flag are applied.
							var lcd1 = item.Value as ILCD1;
							lcd1.SwitchTime = ccm1.Config.SwitchTime * 1000;
							lcd1.Enabled = ccm1.Config.IsEnableLCD;
						}

					}
				}
			}
			catch (Exception ex)
			{
				logger.Info("初始化配置文件异常");
				logger.Error(ex.ToString());
			}
		}
		/// <summary>
		/// Passed to the native probes so that their messages reach this service's logger.
		/// </summary>
		public void LogCallbackFun(string msg)
		{
			logger.Info(msg);
		}

		/// <summary>
		/// On resume the configuration is applied again on a background task, so the power handler
		/// returns at once. On suspend each LCD3 and LCD4 panel gets an empty movie name and then
		/// reloads its movie.
		/// </summary>
		public void PowerChanged(PowerEventCode e)
		{
			logger.Info("系统电源事件:" + e.ToString());
			if (e == PowerEventCode.ResumeAutomatic)
			{
				logger.Info("系统唤醒,重新初始化LCD");
				Task.Run(() =>
				{
					InitConfig();
				});
			}
			if (e == PowerEventCode.Suspend)
			{
				logger.Info("系统休眠,清理LCD Mov缓存");
				foreach (var item in LCDDevices)
				{
					if (item.Value.Version == LCD_IC_VERSION.LCD3)
					{
						var lcd3 = item.Value as ILCD3;
						if (lcd3 != null)
						{
							lcd3.MovName = "";
							lcd3.ReloadMov();
						}
					}
					else if (item.Value.Version == LCD_IC_VERSION.LCD4)
					{
						var lcd4 = item.Value as ILCD4;
						if (lcd4 != null)
						{
							lcd4.MovName = "";
							lcd4.ReloadMov();
						}
					}
				}
			}
		}
	}
}
