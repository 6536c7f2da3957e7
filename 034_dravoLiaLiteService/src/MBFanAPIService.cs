/*
 * Wraps an MBFanControl SuperIO driver and applies the saved motherboard fan configuration. Load
 * creates the driver and reads the chip name. It calls InitConfig only when a chip is found, app
 * fan control is enabled and the saved board name equals the BIOS BaseBoardProduct value.
 * InitConfig walks the reported fans and sends each one a fixed speed or a point curve. The query
 * methods pass through to the driver and return empty defaults while it is absent, and both
 * setters refuse to write when UseAppFanControl is off. Unload disposes the driver so a later Load
 * rebuilds it, and a resume from sleep reloads the config and reapplies it.
 */
using Castle.Core.Logging;
using evreNia.Contracts.MBFan;
using evreNia.MBoard.WinRing0;
using torveNex.ConfigManager;
using torveNex.Contracts.MBFan;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Topshelf;

namespace dravoLia.Lite.Service
{
    public class MBFanAPIService : IMBFanAPIService
    {
        private string chipName;

        private MBFanControl mbFanControl;

        private object lockobject = new object();
        /// <summary>
        /// Set by Load even when no chip or no matching board is found, so later Load calls return
        /// at once until Unload clears it.
        /// </summary>
        private bool IsLoaded;
        private ILoggerFactory _loggerFactory;
        private IConfigManager<MBFanConfing> _mbFanConfigManager;
        private ILogger logger;

        public MBFanAPIService(ILoggerFactory loggerFactory, IConfigManager<MBFanConfing> mbFanConfigManager)
        {
            _loggerFactory = loggerFactory;
            _mbFanConfigManager = mbFanConfigManager;
            logger = loggerFactory.Create(GetType());
        }

        /// <summary>
        /// Calls the driver's Init again rather than returning the chipName cached by Load.
        /// </summary>
        public string GetChipName(string name = "")
        {
            if (mbFanControl == null)
                return string.Empty;
            return mbFanControl.Init(name, null);
        }

        public bool GetLoadable()
        {
            return !string.IsNullOrEmpty(chipName);
        }

        public List<MBoardDataModel> GetFanRPM()
        {
            if (mbFanControl == null)
                return new List<MBoardDataModel>();
            return mbFanControl.GetFanRPM();
        }

        /// <summary>
        /// Overheat protection: mode 1 and 2 set the fans other than CPU to 10% and 46%, mode 3
        /// sets every fan to full speed.
        /// </summary>
        public void CoreSetFan(int mode = 1)
        {
            if (!GetLoadable() || mode < 1 || mode > 3)
                return;
            foreach (var item in GetFan())
            {
                if (mode == 3 || !item.Name.Contains("CPU"))
                    SetFanSpeed(item.Name, mode == 1 ? 0x19u : mode == 2 ? 0x75u : 0xFFu);
            }
        }

        public List<MBoardDataModel> GetFan()
        {
            if (mbFanControl == null)
                return new List<MBoardDataModel>();
            return mbFanControl.GetFan();
        }

        public List<MBoardDataModel> GetFanMode()
        {
            if (mbFanControl == null)
                return new List<MBoardDataModel>();
            return mbFanControl.GetFanMode();
        }

        /// <summary>
        /// (-1, -1) is returned as a marker that no driver is loaded.
        /// </summary>
        public Point GetSMARTFanPointCurrent(string superIOFanType)
        {
            if (mbFanControl == null)
                return new Point(-1, -1);
            return mbFanControl.GetSMARTFanPointCurrent(superIOFanType);
        }

        /// <summary>
        /// Unlike the other queries, this returns null rather than an empty list when no driver is
        /// loaded.
        /// </summary>
        public List<Point> GetSMARTFanPointList(string superIOFanType)
        {
            if (mbFanControl == null)
                return null;
            return mbFanControl.GetSMARTFanPointList(superIOFanType);
        }

        public List<MBoardDataModel> GetTemp()
        {
            if (mbFanControl == null)
                return new List<MBoardDataModel>();
            return mbFanControl.GetTemp();
        }

        public void Load()
        {
            // The lock and the IsLoaded check make concurrent or repeated Load calls create the
            // driver only once.
            lock (lockobject)
            {
                if (IsLoaded)
                    return;
                mbFanControl = new MBFanControl();
                chipName = mbFanControl.Init();
                // An empty chip name means no supported SuperIO chip was found, so nothing is
                // applied.
                if (!string.IsNullOrEmpty(chipName))
                {
                    logger.Info("存在主板SuperIO芯片:" + chipName);
                    if (_mbFanConfigManager.Config.UseAppFanControl)
                    {
                        string mbName = GetSystemInfo("BaseBoardProduct");
                        logger.Info("当前主板:" + mbName + ",配置文件主板:" + _mbFanConfigManager.Config.MBName);
                        // An empty saved board name or any mismatch with the BIOS product string
                        // skips applying, so a profile saved on another board is not written to
                        // this one.
                        if (string.IsNullOrEmpty(_mbFanConfigManager.Config.MBName) || _mbFanConfigManager.Config.MBName != GetSystemInfo("BaseBoardProduct"))
                        {
                            logger.Info("配置文件与当前主板不一致，未应用配置");
                        }
                        else
                        {
                            InitConfig();
                        }
                    }
                }
                IsLoaded = true;
            }
        }

        /// <summary>
        /// Applies AllFanMode: 3 means per-fan custom settings, while 0, 1 and 2 pick the Mute,
        /// General and FullLoad presets for every fan. Any other value leaves the preset list
        /// empty, and that empty list is still sent to each fan.
        /// </summary>
        private void InitConfig()
        {
            var CpuTempMBData = GetFan();
            // Fallback curve for custom mode, used for fans without a saved entry or with a
            // rejected point.
            var defPointList = _mbFanConfigManager.Config.PresetData["CustomDefault"];
            if (_mbFanConfigManager.Config.AllFanMode == 3)
            {
                //自定义
                logger.Info("应用" + _mbFanConfigManager.Config.MBName + "风扇配置:自定义模式");
                if (CpuTempMBData == null)
                {
                    logger.Info(_mbFanConfigManager.Config.MBName + "：FanData为Null，设置失败");
                    return;
                }
                foreach (var item in CpuTempMBData)
                {
                    // Spaces out successive fan writes by 10 ms.
                    Thread.Sleep(10);
                    if (_mbFanConfigManager.Config.MBFanInfo != null && _mbFanConfigManager.Config.MBFanInfo.Count >= 0)
                    {
                        // Saved entries are matched to hardware fans by name; a fan with no entry
                        // gets the CustomDefault curve.
                        var info = _mbFanConfigManager.Config.MBFanInfo.Where(p => p.FanName == item.Name).FirstOrDefault();
                        if (info == null)
                        {
                            //默认
                            SetSMARTFan(item.Name, defPointList);
                            continue;
                        }
                        if (info.FanMode == 1)
                        {
                            //定速
                            if (info.FixedSpeed >= 0 && info.FixedSpeed <= 100)
                            {
                                // Converts a percentage to the 0-255 scale: 60 gives 60 * 255 /
                                // 100 = 153, and 100 gives 255.
                                SetFanSpeed(info.FanName, (uint)(info.FixedSpeed * 255 / 100));
                            }
                            else
                            {
                                logger.Info(string.Format("应用{0}风扇配置:{1}非法定速 \"{2}\" ，已使用默认50", _mbFanConfigManager.Config.MBName, item.Name, info.FixedSpeed));
                                // 127 is roughly half of 255, matching the 50 named in the log
                                // message.
                                SetFanSpeed(info.FanName, 127u);
                            }
                        }
                        else
                        {
                            //SMART
                            var flag = true;
                            var stringBuilder = new StringBuilder();
                            int i = 1;
                            // Each point is checked, and one rejected point (negative X, or Y
                            // outside 0-100) makes the whole fan fall back to CustomDefault
                            // instead of its saved list.
                            if (info != null && info.PointList.Count == 4)
                            {
                                foreach (var p in info.PointList)
                                {
                                    if (p.X >= 0 && p.Y <= 100 && p.Y >= 0 && p.Y <= 100)
                                    {
                                        stringBuilder.Append(string.Format("(X{0}:{1},Y:{2})", i, (int)p.X, (int)p.Y));
                                    }
                                    else
                                    {
                                        flag = false;
                                        logger.Info(string.Format("应用{0}风扇配置:{1}非法SMART X:\"{2}\",Y:\"{3}\" ，已使用默认配置", _mbFanConfigManager.Config.MBName, item.Name, (int)p.X, (int)p.Y));
                                    }
                                    i++;
                                }
                            }
                            else
                            {
                                flag = false;
                            }
                            if (flag)
                            {
                                SetSMARTFan(info.FanName, info.PointList);
                            }
                            else
                            {
                                SetSMARTFan(item.Name, defPointList);
                            }
                        }
                    }
                    else
                    {
                        SetSMARTFan(item.Name, defPointList);
                    }
                }
            }
            else
            {
                var list = new List<Point>();
                if (_mbFanConfigManager.Config.AllFanMode == 0)
                {
                    list = _mbFanConfigManager.Config.PresetData["Mute"];
                    logger.Info("应用" + _mbFanConfigManager.Config.MBName + "风扇配置:静音");
                }
                else if (_mbFanConfigManager.Config.AllFanMode == 1)
                {
                    list = _mbFanConfigManager.Config.PresetData["General"];
                    logger.Info("应用" + _mbFanConfigManager.Config.MBName + "风扇配置:标准");
                }
                else if (_mbFanConfigManager.Config.AllFanMode == 2)
                {
                    list = _mbFanConfigManager.Config.PresetData["FullLoad"];
                    logger.Info("应用" + _mbFanConfigManager.Config.MBName + "风扇配置:满载");
                }
                if (CpuTempMBData == null)
                {
                    logger.Info(_mbFanConfigManager.Config.MBName + "：FanData为Null，设置失败");
                    return;
                }
                foreach (var item in CpuTempMBData)
                {
                    Thread.Sleep(10);
                    SetSMARTFan(item.Name, list);
                }
            }
        }

        /// <summary>
        /// Reads a named value from the BIOS description key under HKLM. It returns an empty string
        /// for an empty key, and null when the value is missing or the key cannot be opened or
        /// read, because every exception is swallowed and the finally block closes the key.
        /// </summary>
        private static string GetSystemInfo(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return "";
            }
            RegistryKey val = null;
            try
            {
                val = Registry.LocalMachine.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\BIOS");
                object value = val.GetValue(key);
                return value?.ToString();
            }
            catch (Exception)
            {
            }
            finally
            {
                val?.Close();
            }
            return null;
        }

        public void SetFanSpeed(string superIOFanType, uint num)
        {
            if (mbFanControl == null)
                return;
            if (!_mbFanConfigManager.Config.UseAppFanControl)
                return;
            mbFanControl.SetFanSpeed(superIOFanType, num);
            logger.Info($"主板风扇设置:{superIOFanType} Fixed ({num})");
        }

        public void SetSMARTFan(string superIOFanType, List<Point> list = null)
        {
            if (mbFanControl == null)
                return;
            if (!_mbFanConfigManager.Config.UseAppFanControl)
                return;
            mbFanControl.SetSMARTFan(superIOFanType, list);
        }

        /// <summary>
        /// Disposes the driver and clears IsLoaded so the next Load probes the chip and reapplies
        /// the config.
        /// </summary>
        public void Unload()
        {
            if (mbFanControl != null)
            {
                mbFanControl.Dispose();
                mbFanControl = null;
            }
            IsLoaded = false;
        }

        internal void PowerChanged(PowerEventCode e)
        {
            switch (e)
            {
                // After an automatic resume the config is reread from storage and reapplied.
                // As in Load, the board name must match; the setters' UseAppFanControl check and
                // a missing driver also stop the writes.
                case PowerEventCode.ResumeAutomatic://从睡眠状态恢复时，（系统自动）
                    _mbFanConfigManager.LoadConfig();
                    lock (lockobject)
                    {
                        if (!string.IsNullOrEmpty(_mbFanConfigManager.Config.MBName) && _mbFanConfigManager.Config.MBName == GetSystemInfo("BaseBoardProduct"))
                            InitConfig();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only rereads the config; nothing is applied to the fans here.
        /// </summary>
        public void ReloadConfig()
        {
            _mbFanConfigManager.LoadConfig();
        }

        /// <summary>
        /// Each model's Data curve is sent to the fan whose name matches its Name, subject to the
        /// same driver and UseAppFanControl checks.
        /// </summary>
        public void SetSMARTFanAll(List<PointModel> pointModels)
        {
            foreach (var item in pointModels) 
                SetSMARTFan(item.Name, item.Data);
        }
    }
}
