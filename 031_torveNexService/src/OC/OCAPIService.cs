/*
 * Runs software fan control for one GPU. A one-second timer reads the card temperature,
 * interpolates a target fan percentage from a per-fan curve of (temperature, percent) points, and
 * writes it to the card only when it differs from the current level. The constructor fills default
 * curves and overlays modes and curves from a per-card config file. It then asks the card whether
 * it adjusts fan curves itself, and starts the timer only when it does not. The timer callback and
 * every setter lock on the instance, so a tick never sees a half-copied curve.
 */
using Castle.Core.Logging;
using evreNia.NVAPI.CSharp;
using torveNex.Contracts.OC;
using torveNex.ConfigManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace torveNex.Service.OC
{

    public class OCAPIService : IOCAPIService
    {

        /// <summary>
        /// The card this instance controls; its ID also selects the config file read in InitConfig.
        /// </summary>
        NvCard NvCard = null;

        ILogger logger = null;

        IConfigManagerFactory configManagerFactory;
        /// <summary>
        /// Set once in the constructor from the first entry of the card's curve-adjustment info;
        /// when it is true, Start leaves the software timer off.
        /// </summary>
        public bool HardwareFanCurveSupported
        {
            get;
            private set;
        }

        /// <param name="nvCard">NVAPI Device</param>
        /// <param name="loggerFactory">Log</param>
        public OCAPIService(NvCard nvCard, ILoggerFactory loggerFactory, IConfigManagerFactory configManagerFactory)
        {
            NvCard = nvCard;
            logger = loggerFactory.Create(GetType());
            this.configManagerFactory = configManagerFactory;
            // Reset must run before InitConfig so that defaults exist for any fan whose stored
            // curve is missing or empty.
            Reset();
            Timer.Interval = 1000;
            Timer.Elapsed += Timer_Elapsed;
            InitConfig();

            // If the query fails or reports no entries, HardwareFanCurveSupported keeps its
            // default false and the software timer is used.
            evreNia_FansCurveAdjInfo adjInfo = new evreNia_FansCurveAdjInfo();
            if (NvCard.GetFanCurveAdjInfo(ref adjInfo) && adjInfo.count > 0)
            {
                HardwareFanCurveSupported = adjInfo.curveAdjInfos[0].fanCurveAdjSupported != 0;
            }
            // Start reads HardwareFanCurveSupported, so it has to come after the check above.
            Start();
        }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Shares the instance lock with the setters, so a curve is never read while it is
            // being replaced.
            lock (this)
            {
                int temperature = NvCard.ThermalInfo.thermalCurrent;
                // The value is clamped to 0–100 so the temperature always lies between the
                // sentinel points (0,0) and (100,100) added below.
                if (temperature < 0)
                {
                    temperature = 0;
                }
                if (temperature > 100)
                {
                    temperature = 100;
                }

                // Only fans in AUTO mode are driven here; in any other mode the fan level is left
                // untouched.
                for (int i = 0; i < FansCurve.Count(); i++)
                {
                    if (FansMode[i] == FanMode.AUTO)
                    {
                        // The working curve is the stored points framed by (0,0) and (100,100);
                        // for the default curve this gives
                        // (0,0),(30,20),(50,50),(80,90),(100,100).
                        List<Point> curve = new List<Point>();
                        curve.Add(new Point(0, 0));
                        if (FansCurve[i] != null)
                        {
                            curve.AddRange(FansCurve[i]);
                        }
                        curve.Add(new Point(100, 100));

                        int percent = 0;
                        // Takes the first segment whose X range contains the temperature and
                        // interpolates linearly. At 40 with the default curve it picks the 30–50
                        // segment and yields (40-30)/(50-30)*(50-20)+20 = 35, truncated to int. If
                        // the stored points are not ascending in X, no segment may match and
                        // percent stays 0.
                        for (int level = 0; level < curve.Count - 1; level++)
                        {
                            if (curve[level].X <= temperature && curve[level + 1].X >= temperature)
                            {
                                // Two points with equal X would divide by zero, so the upper
                                // point's Y is taken directly.
                                if (curve[level].X == curve[level + 1].X)
                                {
                                    percent = (int)curve[level + 1].Y;
                                }
                                else
                                {
                                    percent = (int)((temperature - curve[level].X) / (curve[level + 1].X - curve[level].X) * (curve[level + 1].Y - curve[level].Y) + curve[level].Y);
                                }
                                break;
                            }
                        }

                        evreNia_FanInfoEx1 info = NvCard.FanInfoEx1;
                        // On a single-fan card only the first AUTO curve is used: the method
                        // returns here, so no later curve is evaluated in that tick.
                        if (info.fanType == evreNia_FanType.Unique)
                        {
                            // Writes only when the level differs, so an unchanged target causes no
                            // call to the card.
                            if (info.count > 0
                                && info.fanInfo[0].currentLevel != percent)
                            {
                                NvCard.SetFanLevel(percent, 1);
                            }
                            return;
                        }
                        else if (info.fanType == evreNia_FanType.Multiple)
                        {
                            // On multi-fan cards, curve 0 drives the primary cooler and curve 1
                            // the secondary. The count check skips any cooler the card does not
                            // report.
                            if (i == 0)
                            {
                                if (info.count > i && info.fanInfo[i].currentLevel != percent)
                                {
                                    NvCard.SetFanLevel1(percent, 1, NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID.NVAPI_GPU_FAN_COOLERS_COOLER_ID_PRIMARY);
                                }
                            }
                            else if (i == 1)
                            {
                                if (info.count > i && info.fanInfo[i].currentLevel != percent)
                                {
                                    NvCard.SetFanLevel1(percent, 1, NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID.NVAPI_GPU_FAN_COOLERS_COOLER_ID_SECONDARY);
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Two slots, one per fan. The setters clear and refill the existing lists rather than
        /// swapping in the caller's list.
        /// </summary>
        List<Point>[] FansCurve = new List<Point>[2];

        /// <summary>
        /// The interval and Elapsed handler are set in the constructor. Elapsed is raised on a
        /// thread-pool thread, which is why the callback takes the instance lock.
        /// </summary>
        System.Timers.Timer Timer = new System.Timers.Timer();

        /// <summary>
        /// 风扇模式
        /// </summary>
        FanMode[] FansMode = new FanMode[2];

        /// <summary>
        /// Default curve for each fan: temperature 30 maps to 20, 50 to 50, and 80 to 90.
        /// </summary>
        private void Reset()
        {
            for (int i = 0; i < FansCurve.Count(); i++)
            {
                FansCurve[i] = new List<Point>();
                FansCurve[i].Add(new Point(30, 20));
                FansCurve[i].Add(new Point(50, 50));
                FansCurve[i].Add(new Point(80, 90));
            }
        }


        /// <summary>
        /// Each curve is checked and applied under its own lock. A valid curve1 is kept even when
        /// curve2 is rejected, and a tick can fall between the two updates.
        /// </summary>
        public void SetFanCurve(List<Point> curve1, List<Point> curve2)
        {
            SetFan1Curve(curve1);
            SetFan2Curve(curve2);
        }

        public void SetFan1Curve(List<Point> curve)
        {
            lock (this)
            {
                // A null or single-point curve is ignored and the current one stays. Points are
                // copied as given, without sorting, so they need to ascend in temperature for the
                // interpolation in Timer_Elapsed to find a segment.
                if (curve == null || curve.Count < 2)
                {
                    return;
                }
                FansCurve[0].Clear();
                foreach (Point p in curve)
                {
                    FansCurve[0].Add(p);
                }
            }
        }

        public void SetFan2Curve(List<Point> curve)
        {
            lock (this)
            {
                if (curve == null || curve.Count < 2)
                {
                    return;
                }
                FansCurve[1].Clear();
                foreach (Point p in curve)
                {
                    FansCurve[1].Add(p);
                }
            }
        }

        /// <summary>
        /// Both modes change under one lock, so a tick sees either the old pair or the new pair,
        /// never a mix.
        /// </summary>
        public void SetFanMode(FanMode fan1Mode, FanMode fan2Mode)
        {
            lock (this)
            {
                FansMode[0] = fan1Mode;
                FansMode[1] = fan2Mode;
            }
        }

        public void SetFan1Mode(FanMode fanMode)
        {
            lock (this)
            {
                FansMode[0] = fanMode;
            }
        }

        public void SetFan2Mode(FanMode fanMode)
        {
            lock (this)
            {
                FansMode[1] = fanMode;
            }
        }

        /// <summary>
        /// When the card handles fan curves itself the timer is never started; calling Start again
        /// on a running timer only keeps it enabled.
        /// </summary>
        public void Start()
        {
            if (!HardwareFanCurveSupported)
            {
                Timer.Start();
            }
        }

        public void Stop()
        {
            Timer.Stop();
        }

        /// <summary>
        /// Reads the per-card OCConfig. Entries beyond the two fans are ignored, and a null or
        /// empty stored curve keeps the default from Reset.
        /// </summary>
        private void InitConfig()
        {
            try
            {
                IConfigManager<ConfigManager.OCConfig> configManager = configManagerFactory.CreateConfigManager<ConfigManager.OCConfig>(SpecialPath.GetConfigPath<ConfigManager.OCConfig>(NvCard.ID));
                List<FanMode> configFanMode = configManager.Config.FansMode;
                if (configFanMode != null)
                {
                    for (int i = 0; i < configFanMode.Count; i++)
                    {
                        if (i >= FansMode.Count())
                        {
                            break;
                        }
                        FansMode[i] = configFanMode[i];
                    }
                }
                List<List<Point>> configFansCurve = configManager.Config.FansCurve;
                if (configFansCurve != null)
                {
                    for (int i = 0; i < configFansCurve.Count; i++)
                    {
                        if (i >= FansCurve.Count())
                        {
                            break;
                        }
                        if (configFansCurve[i] != null && configFansCurve[i].Count > 0)
                        {
                            // Each stored point is copied into a new Point, so the live curve is a
                            // separate list from the config object's list.
                            FansCurve[i] = new List<Point>(configFansCurve[i].Select(x => new Point(x.X, x.Y)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while loading the config is only logged; the service keeps whatever
                // defaults and values were set before the exception.
                logger.Error(ex.ToString());
            }
        }
    }
}
