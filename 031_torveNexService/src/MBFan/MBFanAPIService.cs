/*
 * Exposes motherboard fan reading and control, wrapping a WinRing0-based fan controller that is
 * only used when the baseboard check in the constructor passes. Load finds the Super I/O chip and
 * the fans, and picks either the 4-point or the standard preset tables. It then repairs and saves
 * the stored configuration and applies the configured all-fan mode or the per-fan custom settings.
 * Fans covered by a software SMART policy are handled by a SoftwareSMARTService, which is given
 * SetFanSpeedDirect as its speed writer; the other fans get their curves written to the
 * controller. Each public getter and setter returns an empty or marker value, or does nothing,
 * until the controller exists and the board is loadable.
 */
using torveNex.Contracts.MBFan;
using System;
using System.Collections.Generic;
using System.Linq;
using evreNia.Contracts;
using evreNia.Contracts.MBFan;
using Castle.Core.Logging;
using torveNex.Hardware.ComputerInfo;
using System.Threading;
using Newtonsoft.Json;
using Topshelf;
using torveNex.ConfigManager;
using torveNex.Hardware.ComputerInfo.MBFanProfiles.Models;
using torveNex.Contracts.Hardware;

namespace torveNex.Service.MBFan
{
    public class MBFanAPIService : IMBFanAPIService
    {
        /// <summary>
        /// Guards Load only, so a start-up Load and a resume Load cannot build two controllers at
        /// once; no other member here takes this lock.
        /// </summary>
        private object lockobject = new object();

        /// <summary>
        /// Substrings matched against the upper-cased board label (FanSilkName) to choose a preset
        /// table, tested in the order AIO, then CPU_ or CHA_, then VR, so the first match wins.
        /// </summary>
        private readonly string AIO = "AIO";
        private readonly string CPU = "CPU_";
        private readonly string CHA = "CHA_";
        private readonly string VR = "VR";
        /// <summary>
        /// Chip name returned by the controller's Init; LoadFanInfo keeps retrying while it is
        /// empty.
        /// </summary>
        private string chipName;
        private evreNia.MBoard.WinRing0.MBFanControl mbFanControl;
        /// <summary>
        /// Only fans with a non-empty board label; it is never cleared, so a reload after resume
        /// relies on the name check in LoadFanInfo to avoid duplicates.
        /// </summary>
        private List<FanInfo> FanInfos = new List<FanInfo>();
        /// <summary>
        /// Set at the end of every Load, even when detection fails, and cleared only by the resume
        /// path in PowerChanged.
        /// </summary>
        private bool IsLoaded;
        /// <summary>
        /// Decided once in the constructor; while false, Load returns at once and every public call
        /// returns empty or does nothing.
        /// </summary>
        private bool IsLoadable;
        private ILoggerFactory _loggerFactory;
        private IConfigManager<MBFanConfing> _mbFanConfigManager;
        private ILogger logger;
        private IHardwareMonitor _hardwareMonitor;
        private SoftwareSMARTService _softwareSMARTService;
        /// <summary>
        /// True when the controller reports the 4-point SMART standard; it decides which preset set
        /// the three tables below refer to.
        /// </summary>
        private bool Is4Point;

        /// <summary>
        /// Preset curves keyed by mode (Mute, General, FullLoad) for CPU and chassis fans, and for
        /// any fan whose label matches no substring.
        /// </summary>
        private Dictionary<string, List<Point>> configCPUCHA;

        private Dictionary<string, List<Point>> configAIO;

        private Dictionary<string, List<Point>> configVR;
        /// <summary>
        /// Board name and version from the baseboard; it stays null when no baseboard is found, and
        /// LoadConfig compares it with the stored MBName.
        /// </summary>
        private string MBoardName = null;

        public MBFanAPIService(ILoggerFactory loggerFactory, IHardwareMonitor hardwareMonitor, IConfigManager<MBFanConfing> mbFanConfigManager)
        {
            _loggerFactory = loggerFactory;
            _mbFanConfigManager = mbFanConfigManager;
            _hardwareMonitor = hardwareMonitor;
            logger = loggerFactory.Create(GetType());

            // Loading is allowed only when the upper-cased manufacturer contains the vendor token
            // below and the case type is not Notebook; a null baseboard leaves IsLoadable false.
            var tmpBoard = _hardwareMonitor.LoadBaseboard();
            if (tmpBoard != null)
            {
                MBoardName = tmpBoard.MainboardNameAndVersion;
                logger.Info($"主板名称 : {MBoardName} ,制造商 {tmpBoard.Manufacturer} , 主板类型 {tmpBoard.PCCaseType}");
                if (!string.IsNullOrEmpty(tmpBoard.Manufacturer) && tmpBoard.Manufacturer.ToUpper().Contains("COLORFUL"))
                {
                    if (tmpBoard.PCCaseType != "Notebook")
                        IsLoadable = true;
                }
            }
            else
            {
                logger.Info("未能识别主板信息");
            }
        }

        public bool GetLoadable()
        {
            return IsLoadable;
        }

        /// <summary>
        /// Initialises the controller with a chip-name hint and the board name, and returns the
        /// detected chip name, or an empty string when the controller is missing or the board is
        /// not loadable.
        /// </summary>
        public string GetChipName(string name = "")
        {
            if (mbFanControl == null) { logger.Info("MBFanControl对象为空"); return string.Empty; }
            if (!IsLoadable) { logger.Info("MBFanControl对象为空"); return string.Empty; }

            return mbFanControl.Init(name, MBoardName);
        }

        /// <summary>
        /// The guards return a new empty list rather than null before Load or on an unsupported
        /// board.
        /// </summary>
        public List<evreNia.Contracts.MBFan.MBoardDataModel> GetFan()
        {
            if (mbFanControl == null)
            {
                return new List<evreNia.Contracts.MBFan.MBoardDataModel>();
            }
            if (!IsLoadable) { return new List<evreNia.Contracts.MBFan.MBoardDataModel>(); }

            return mbFanControl.GetFan();
        }

        public List<evreNia.Contracts.MBFan.MBoardDataModel> GetFanMode()
        {
            if (mbFanControl == null)
            {
                return new List<evreNia.Contracts.MBFan.MBoardDataModel>();
            }

            if (!IsLoadable) { return new List<evreNia.Contracts.MBFan.MBoardDataModel>(); }

            return mbFanControl.GetFanMode();
        }

        /// <summary>
        /// Returns (-1, -1) as a no-data marker before Load or on an unsupported board; fans under
        /// software SMART report the software service's current point, and all other fans report
        /// the controller's point.
        /// </summary>
        public Point GetSMARTFanPointCurrent(string superIOFanType)
        {
            if (mbFanControl == null)
            {
                return new Point(-1, -1);
            }

            if (!IsLoadable) { return new Point(-1, -1); }

            if (_softwareSMARTService != null && _softwareSMARTService.TryGetCurrentPoint(superIOFanType, out Point softwareCurrentPoint))
            {
                return softwareCurrentPoint;
            }

            return mbFanControl.GetSMARTFanPointCurrent(superIOFanType);
        }

        /// <summary>
        /// Unlike the other getters, this returns null rather than an empty list when the
        /// controller is missing or the board is not loadable.
        /// </summary>
        public List<Point> GetSMARTFanPointList(string superIOFanType)
        {
            if (mbFanControl == null) return null;

            if (!IsLoadable) { return null; }

            return mbFanControl.GetSMARTFanPointList(superIOFanType);
        }

        public List<evreNia.Contracts.MBFan.MBoardDataModel> GetTemp()
        {
            if (mbFanControl == null)
            {
                return new List<evreNia.Contracts.MBFan.MBoardDataModel>();
            }

            if (!IsLoadable) { return new List<evreNia.Contracts.MBFan.MBoardDataModel>(); }

            return mbFanControl.GetTemp();
        }

        public void Load()
        {
            lock (lockobject)
            {
                // Returns early once loaded, so repeated calls do nothing; PowerChanged clears
                // IsLoaded to force a full pass.
                if (IsLoaded || !IsLoadable) { return; }

                // The stored configuration is read before LoadFanInfo, which takes its preset
                // tables from it.
                _mbFanConfigManager.LoadConfig();

                // A new controller is created on every load; the previous one is disposed first.
                mbFanControl?.Dispose();
                mbFanControl = new evreNia.MBoard.WinRing0.MBFanControl();
                // The controller must exist before this call, because GetChipName and GetFan
                // return empty while it is null.
                var flag = LoadFanInfo();
                if (flag == true)
                {
                    logger.Info("加载风扇信息成功，主板：" + this.MBoardName + "，芯片：" + this.chipName);
                    // Runs after fan detection, because the default custom settings it may build
                    // come from FanInfos and the chosen preset tables.
                    LoadConfig();
                    if (_mbFanConfigManager.Config.UseAppFanControl)
                    {
                        // AllFanMode 0 to 2 apply one preset table to every fan, 3 applies per-fan
                        // custom settings, and any other value falls back to General.
                        switch (_mbFanConfigManager.Config.AllFanMode)
                        {
                            case 0:
                                SetModeData(MBFanMode.Mute);
                                logger.Info("初始化风扇配置：Mute");
                                break;

                            case 1:
                                SetModeData(MBFanMode.General);
                                logger.Info("初始化风扇配置：General");
                                break;

                            case 2:
                                SetModeData(MBFanMode.FullLoad);
                                logger.Info("初始化风扇配置：FullLoad");
                                break;

                            case 3:
                                SetCustom();
                                logger.Info("初始化风扇配置：Custom");
                                break;

                            default:
                                SetModeData(MBFanMode.General);
                                logger.Info("初始化风扇配置：General");
                                break;
                        }
                    }
                    else
                    {
                        logger.Info("未开启iGC风扇功能");
                    }
                }
                else
                {
                    logger.Info("未读取到主板SuperIO芯片");
                }
                // Set even after a failed detection, so Load does not search for the chip again
                // until resume clears the flag.
                IsLoaded = true;
            }
        }

        /// <summary>
        /// Finds the chip, selects the preset tables, then lists the fans and keeps those with a
        /// board label; returns false when the chip name or the fan list is still empty after its
        /// retries.
        /// </summary>
        private bool LoadFanInfo()
        {
            int tryCount = 0;
            var mBFanSensorHelper = new MBFanSensorHelper();
            string mBFanSensorChipName = mBFanSensorHelper.GetChipName(MBoardName);
            // Calls GetChipName with 10 ms pauses and returns false once tryCount passes 10, which
            // happens after the twelfth call.
            do
            {
                chipName = GetChipName(mBFanSensorChipName);
                if (tryCount > 10)
                {
                    return false;
                }
                Thread.Sleep(10);
                tryCount++;
            }
            while (string.IsNullOrEmpty(this.chipName));

            // The preset set is chosen here, before LoadConfig, and chosen again there if the
            // stored presets are reset.
            Is4Point = this.mbFanControl.SmartStd == evreNia.Contracts.MBFan.SmartFanStd.Point4;
            configCPUCHA = Is4Point ? this._mbFanConfigManager.Config.PresetData_4P250801 : this._mbFanConfigManager.Config.PresetData;
            configAIO = Is4Point ? this._mbFanConfigManager.Config.PresetAIOData_4P250801 : this._mbFanConfigManager.Config.PresetAIOData;
            configVR = Is4Point ? this._mbFanConfigManager.Config.PresetVRData_4P250801 : this._mbFanConfigManager.Config.PresetVRData;

            if (this.mbFanControl.MbSioDetailInfo != null)
            {
                logger.Info($"Detail {this.MBoardName} {this.mbFanControl.SmartStd} ChannelTempOverrides:{this.mbFanControl.MbSioDetailInfo.ChannelTempOverrides?.Count ?? 0}");
            }

            tryCount = 0;
            List<evreNia.Contracts.MBFan.MBoardDataModel> mBoardDataModels = null;
            // Allows up to eleven GetFan calls, each after a 10 ms pause; a null or empty list
            // after the eleventh call returns false.
            do
            {
                if (tryCount > 10)
                {
                    return false;
                }
                Thread.Sleep(10);
                mBoardDataModels = GetFan();
                tryCount++;
            }
            while (mBoardDataModels == null || mBoardDataModels.Count == 0);

            if (mBoardDataModels != null)
            {
                List<SoftwareSmartFanPolicy> softwareSmartFanPolicies = new List<SoftwareSmartFanPolicy>();

                foreach (var item in mBoardDataModels)
                {
                    var newFanInfo = new FanInfo()
                    {
                        FanName = item.Name,
                    };
                    newFanInfo.FanSilkName = mBFanSensorHelper.GetFanName(MBoardName, item.Name);

                    // Fans with no board label are skipped entirely: they are not listed and get
                    // no software policy.
                    if (!string.IsNullOrEmpty(newFanInfo.FanSilkName) && !string.IsNullOrWhiteSpace(newFanInfo.FanSilkName))
                    {
                        // FanInfos outlives a single load, so a fan already listed is not added
                        // again after resume.
                        if (FanInfos.Count(p => p.FanName == item.Name) == 0)
                        {
                            FanInfos.Add(newFanInfo);
                        }

                        // A policy is collected only for fans the sensor helper has one for; the
                        // list is rebuilt on every load.
                        if (mBFanSensorHelper.GetSoftwareSmartFanPolicy(MBoardName, item.Name) is SoftwareSmartFanPolicy softwareSmartFanPolicy)
                        {
                            softwareSmartFanPolicies.Add(softwareSmartFanPolicy);
                        }
                    }
                }

                // Called even when no policies were found.
                ConfigureSoftwareSMARTService(softwareSmartFanPolicies);
            }
            return true;
        }

        /// <summary>
        /// Creates the software service once and gives it SetFanSpeedDirect as its writer, so its
        /// writes skip the UseAppFanControl check and the software-fan branch of SetFanSpeed; it
        /// then passes in the current policies.
        /// </summary>
        private void ConfigureSoftwareSMARTService(IEnumerable<SoftwareSmartFanPolicy> policies)
        {
            if (_softwareSMARTService == null)
            {
                _softwareSMARTService = new SoftwareSMARTService(_hardwareMonitor, SetFanSpeedDirect, logger);
            }

            _softwareSMARTService.Configure(policies);
        }

        /// <summary>
        /// 从配置文件里读取并更新风扇配置
        /// </summary>
        private void LoadConfig()
        {
            //20231101 更新风扇默认配置
            if (!_mbFanConfigManager.Config.ReConfig20231101)
            {
                logger.Info($"配置文件更新，重制配置");
                // Resets the mode, board name, custom settings, standard presets and app-control
                // switch to a new config's defaults; the 4-point presets are left as stored.
                var defaultConfig = new MBFanConfing();
                _mbFanConfigManager.Config.AllFanMode = defaultConfig.AllFanMode;
                _mbFanConfigManager.Config.MBFanInfo = null;
                _mbFanConfigManager.Config.MBName = defaultConfig.MBName;
                _mbFanConfigManager.Config.PresetVRData = defaultConfig.PresetVRData;
                _mbFanConfigManager.Config.PresetData = defaultConfig.PresetData;
                _mbFanConfigManager.Config.PresetAIOData = defaultConfig.PresetAIOData;
                _mbFanConfigManager.Config.UseAppFanControl = defaultConfig.UseAppFanControl;
                _mbFanConfigManager.Config.ReConfig20231101 = true;
                // The preset objects were just replaced, so the three tables are pointed at the
                // new ones.
                configCPUCHA = Is4Point ? this._mbFanConfigManager.Config.PresetData_4P250801 : this._mbFanConfigManager.Config.PresetData;
                configAIO = Is4Point ? this._mbFanConfigManager.Config.PresetAIOData_4P250801 : this._mbFanConfigManager.Config.PresetAIOData;
                configVR = Is4Point ? this._mbFanConfigManager.Config.PresetVRData_4P250801 : this._mbFanConfigManager.Config.PresetVRData;
            }

            //防止切换笔记本后配置不一致问题
            if (_mbFanConfigManager.Config.MBName != MBoardName)
            {
                logger.Info($"检测到主板名称不一致，重制配置");
                // A different board means the stored custom settings may name other fans, so the
                // mode returns to 1 (General) and the custom settings are dropped, to be rebuilt
                // below.
                _mbFanConfigManager.Config.MBName = MBoardName;
                _mbFanConfigManager.Config.AllFanMode = 1;
                _mbFanConfigManager.Config.MBFanInfo = null;
            }

            
            //配置文件中自定义信息为空
            if (_mbFanConfigManager.Config.MBFanInfo == null ||
                _mbFanConfigManager.Config.ReConfig20260515 == false)
            {
                logger.Info("自定义配置为空，初始化自定义配置");
                // Rebuilt when missing or when the second reset flag is unset, so every existing
                // config gets its custom settings regenerated once.
                _mbFanConfigManager.Config.MBFanInfo = CreateDefaultCustomFanInfo();
                _mbFanConfigManager.Config.ReConfig20260515 = true;
            }
            // Saved on every load, whether or not anything changed.
            _mbFanConfigManager.SaveConfig();
        }

        /// <summary>
        /// Gives each detected fan the General curve from its matching table; unlike SetModeData, a
        /// fan matching none of AIO, CPU_, CHA_ or VR gets no entry, and SetCustom later gives it
        /// the default curve.
        /// </summary>
        private List<MBFanInfo> CreateDefaultCustomFanInfo()
        {
            var customFanConfig = new List<torveNex.ConfigManager.MBFanInfo>();
            foreach (var item in FanInfos)
            {
                var infoitem = new torveNex.ConfigManager.MBFanInfo()
                {
                    FanName = item.FanName,
                };
                if (item.FanSilkName.ToUpper().Contains(AIO))
                {
                    infoitem.PointList = configAIO[MBFanMode.General];
                    customFanConfig.Add(infoitem);
                    continue;
                }
                if (item.FanSilkName.ToUpper().Contains(CPU) || item.FanSilkName.ToUpper().Contains(CHA))
                {
                    infoitem.PointList = configCPUCHA[MBFanMode.General];
                    customFanConfig.Add(infoitem);
                    continue;
                }
                if (item.FanSilkName.ToUpper().Contains(VR))
                {
                    infoitem.PointList = configVR[MBFanMode.General];
                    customFanConfig.Add(infoitem);
                }
            }
            return customFanConfig;
        }

        /// <summary>
        /// Builds one curve per detected fan from the table its label matches, with unmatched
        /// labels using the CPU and chassis table, then writes them all through SetSMARTFanAll; for
        /// example, a label containing CHA_ takes configCPUCHA[mode].
        /// </summary>
        private void SetModeData(string mode)
        {
            var pointModels = new List<PointModel>();
            foreach (var item in FanInfos)
            {
                var pointModel = new PointModel()
                {
                    Name = item.FanName
                };

                if (item.FanSilkName.ToUpper().Contains(AIO))
                {
                    pointModel.Data = configAIO[mode];
                }
                else if (item.FanSilkName.ToUpper().Contains(CPU) || item.FanSilkName.ToUpper().Contains(CHA))
                {
                    pointModel.Data = configCPUCHA[mode];
                }
                else if (item.FanSilkName.ToUpper().Contains(VR))
                {
                    pointModel.Data = configVR[mode];
                }
                else
                {
                    pointModel.Data = configCPUCHA[mode];
                }
                pointModels.Add(pointModel);
            }
            SetSMARTFanAll(pointModels);
        }

        private void SetCustom()
        {
            for (int i = 0; i < FanInfos.Count; i++)
            {
                // Custom entries are matched by controller fan name; only an entry with exactly
                // four points is applied, and anything else falls through to the General preset.
                var tmpFanInfo = _mbFanConfigManager.Config.MBFanInfo.Where(p => p.FanName == FanInfos[i].FanName).FirstOrDefault();
                if (tmpFanInfo != null
                    && tmpFanInfo.PointList.Count == 4)
                {
                    FanInfos[i].FansCurve.Clear();
                    foreach (var item in tmpFanInfo.PointList)
                    {

                        FanInfos[i].FansCurve.Add(new System.Windows.Point(item.X, item.Y));
                    }
                    // A stored FanMode of 0 means curve control; any other value means the fixed
                    // speed is used.
                    FanInfos[i].FanMode = tmpFanInfo.FanMode == 0;
                    FanInfos[i].FixedSpeed = tmpFanInfo.FixedSpeed;
                }
                else
                {
                    //自定义配置为空，初始化默认配置
                    FanInfos[i].FansCurve.Clear();
                    if (FanInfos[i].FanSilkName.ToUpper().Contains(AIO))
                    {
                        foreach (var item in configAIO[MBFanMode.General])
                        {
                            FanInfos[i].FansCurve.Add(new System.Windows.Point(item.X, item.Y));
                        }
                    }
                    else if (FanInfos[i].FanSilkName.ToUpper().Contains(CPU) || FanInfos[i].FanSilkName.ToUpper().Contains(CHA))
                    {
                        foreach (var item in configCPUCHA[MBFanMode.General])
                        {
                            FanInfos[i].FansCurve.Add(new System.Windows.Point(item.X, item.Y));
                        }
                    }

                    else if (FanInfos[i].FanSilkName.ToUpper().Contains(VR))
                    {
                        foreach (var item in configVR[MBFanMode.General])
                        {
                            FanInfos[i].FansCurve.Add(new System.Windows.Point(item.X, item.Y));
                        }
                    }
                    else
                    {
                        foreach (var item in configCPUCHA[MBFanMode.General])
                        {
                            FanInfos[i].FansCurve.Add(new System.Windows.Point(item.X, item.Y));
                        }
                    }
                    // Defaults always use curve control, with the fixed speed cleared.
                    FanInfos[i].FanMode = true;
                    FanInfos[i].FixedSpeed = 0;
                }
            }
            // A second pass writes every fan: curve fans through SetSMARTFan and fixed fans
            // through SetFanSpeed.
            foreach (var fanitem in FanInfos)
            {
                if (fanitem.FanMode)
                {
                    var points = new List<evreNia.Contracts.MBFan.Point>();
                    foreach (var item in fanitem.FansCurve)
                    {
                        points.Add(new evreNia.Contracts.MBFan.Point(item.X, item.Y));
                    }
                    SetSMARTFan(fanitem.FanName, points);
                }
                else
                {
                    // Converts a percent to the 0–255 scale with integer math, multiplying first:
                    // 50 gives 12750 / 100 = 127, and 100 gives 255.
                    SetFanSpeed(fanitem.FanName, (uint)(fanitem.FixedSpeed * 255 / 100));
                }
            }
        }

        /// <summary>
        /// Writes a fixed duty on the 0–255 scale and does nothing when app fan control is off; a
        /// software-controlled fan is also switched to fixed mode with the value as a percent, so
        /// 255 gives 100 and 127 gives about 49.8.
        /// </summary>
        public void SetFanSpeed(string superIOFanType, uint num)
        {
            if (mbFanControl == null) return;
            if (!IsLoadable) { return; }
            if (!_mbFanConfigManager.Config.UseAppFanControl)
            {
                return;
            }

            if (_softwareSMARTService != null && _softwareSMARTService.IsSoftwareSmartFan(superIOFanType))
            {
                _softwareSMARTService.SetFixed(superIOFanType, num * 100d / 255d);
            }

            // The hardware write happens for every fan, whether it is software-controlled or not.
            SetFanSpeedDirect(superIOFanType, num);
            logger.Info($"主板风扇设置:{superIOFanType} Fixed ({num})");
        }

        /// <summary>
        /// Writes straight to the controller with only the controller and board checks; the
        /// software service is given this method as its writer.
        /// </summary>
        private void SetFanSpeedDirect(string superIOFanType, uint num)
        {
            if (mbFanControl == null) return;
            if (!IsLoadable) { return; }

            mbFanControl.SetFanSpeed(superIOFanType, num);
        }


        /// <summary>
        /// Software-controlled fans get the curve in the software service and no curve is written
        /// to the controller; all other fans get it written to the controller, and a null list is
        /// passed on as is.
        /// </summary>
        public void SetSMARTFan(string superIOFanType, List<evreNia.Contracts.MBFan.Point> list = null)
        {
            Thread.Sleep(1);
            if (mbFanControl == null) return;
            if (!IsLoadable) { return; }
            if (!_mbFanConfigManager.Config.UseAppFanControl)
            {
                return;
            }

            if (_softwareSMARTService != null && _softwareSMARTService.IsSoftwareSmartFan(superIOFanType))
            {
                _softwareSMARTService.SetCurve(superIOFanType, list);
                logger.Info("主板风扇设置:" + superIOFanType + " Software SMART " + JsonConvert.SerializeObject(list));
                return;
            }

            mbFanControl.SetSMARTFan(superIOFanType, list);
            logger.Info("主板风扇设置:" + superIOFanType + " SMART " + JsonConvert.SerializeObject(list));
        }

        //用于温控过热保护
        public void CoreSetFan(int mode = 1)
        {
            if (!IsLoaded || !IsLoadable) {  return; }
            // Takes effect only after a completed Load. fanitem1 holds fans whose controller name
            // lacks CPU and whose label lacks VR and AIO, and fanitem2 holds the rest; this
            // matching is case-sensitive and uses CPU without the underscore.
            var fanitem1 = FanInfos.Where(p => !p.FanName.Contains("CPU")
                                            && !p.FanSilkName.Contains("VR")
                                            && !p.FanSilkName.Contains("AIO")).ToList();
            var fanitem2 = FanInfos.Where(p => p.FanName.Contains("CPU")
                                            || p.FanSilkName.Contains("VR")
                                            || p.FanSilkName.Contains("AIO")).ToList();
            // Modes 1 and 2 set only fanitem1, mode 3 sets every fan to 255, and other values
            // change nothing; each write goes through SetFanSpeed, so nothing changes when app fan
            // control is off.
            if (mode == 1)
            {
                foreach (var item in fanitem1)
                {
                    SetFanSpeed(item.FanName, 0x19);//10%
                }
            }

            if (mode == 2)
            {
                foreach (var item in fanitem1)
                {
                    SetFanSpeed(item.FanName, 0x75);//46%
                }
            }

            if (mode == 3)
            {
                //全开直到降温
                foreach (var item in fanitem1)
                {
                    SetFanSpeed(item.FanName, 255);
                }
                foreach (var item in fanitem2)
                {
                    SetFanSpeed(item.FanName, 255);
                }
            }
        }

        /// <summary>
        /// Disposes the software service and the controller and clears both, so the getters return
        /// empty values afterwards; IsLoaded stays set, so a later Load rebuilds nothing until
        /// resume clears it.
        /// </summary>
        public void Unload()
        {
            if (_softwareSMARTService != null)
            {
                _softwareSMARTService.Dispose();
                _softwareSMARTService = null;
            }

            if (mbFanControl != null)
            {
                mbFanControl.Dispose();
                mbFanControl = null;
            }
        }

        internal void PowerChanged(PowerEventCode e)
        {
            // Only ResumeAutomatic triggers a reload, and clearing IsLoaded first is what lets
            // Load run its full detection again.
            if (e == PowerEventCode.ResumeAutomatic)
            {
                IsLoaded = false;
                Load();
            }
        }

        //对UI提示配置已更新时使用
        public void ReloadConfig()
        {
            // Re-reads the stored config; with app control off, the software service is stopped
            // and nothing else is written.
            _mbFanConfigManager.LoadConfig();
            if (!_mbFanConfigManager.Config.UseAppFanControl)
            {
                _softwareSMARTService?.Stop();
                return;
            }

            // Modes are reapplied only after a completed Load on a supported board, with the same
            // mode mapping Load uses.
            if (IsLoaded && IsLoadable)
            {
                switch (_mbFanConfigManager.Config.AllFanMode)
                {
                    case 0:
                        SetModeData(MBFanMode.Mute);
                        break;
                    case 1:
                        SetModeData(MBFanMode.General);
                        break;
                    case 2:
                        SetModeData(MBFanMode.FullLoad);
                        break;
                    case 3:
                        SetCustom();
                        break;
                    default:
                        SetModeData(MBFanMode.General);
                        break;
                }
            }
        }

        public void SetSMARTFanAll(List<PointModel> pointModels)
        {
            // Applies each named curve in list order, and each call goes through SetSMARTFan's
            // checks.
            foreach (var item in pointModels)
            {
                SetSMARTFan(item.Name, item.Data);
            }
        }

        /// <summary>
        /// 获取风扇转速
        /// </summary>
        /// <returns></returns>
        public List<evreNia.Contracts.MBFan.MBoardDataModel> GetFanRPM()
        {
            // Same guards as GetFan: an empty list before Load or on an unsupported board.
            if (mbFanControl == null)
            {
                return new List<evreNia.Contracts.MBFan.MBoardDataModel>();
            }

            if (!IsLoadable) { return new List<evreNia.Contracts.MBFan.MBoardDataModel>(); }

            return mbFanControl.GetFanRPM();
        }
    }
}
