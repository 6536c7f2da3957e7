/*
 * Drives up to two graphics-card fans from temperature curves. The constructor seeds each fan with
 * a default three-point curve and overwrites modes and curves from the card's saved OCConfig. It
 * then applies the saved fan-stop setting and starts a one-second timer only when the card reports
 * no hardware fan-curve support. Each tick reads the GPU temperature, interpolates a level for
 * every fan in CustomMode and writes it if it differs from the current level. The curve and mode
 * setters and the tick all lock on this instance, so a change never overlaps a tick in progress.
 */
using Castle.Core.Logging;
using evreNia.NVAPI.CSharp;
using torveNex;
using torveNex.ConfigManager;
using torveNex.Contracts.OC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using Point = torveNex.Contracts.OC.Point;

namespace dravoLia.Lite.Service
{
    public class OCAPIService : IOCAPIService, torveNex.Contracts.OC.IOCAPIService
    {
        private NvCard NvCard;
        /// <summary>
        /// Slots 0 and 1 hold the stored curves without the 0 and 100 endpoints, which each tick
        /// adds around them.
        /// </summary>
        private List<Point>[] FansCurve = new List<Point>[2] { null, null };
        private FanMode[] FansMode = new FanMode[2];

        private System.Timers.Timer Timer = new System.Timers.Timer();
        private ILogger logger;
        private IConfigManagerFactory configManagerFactory;

        public bool HardwareFanCurveSupported { get; private set; }

        public OCAPIService(NvCard nvCard, ILoggerFactory loggerFactory, IConfigManagerFactory configManagerFactory)
        {
            this.NvCard = nvCard;
            logger = loggerFactory.Create(GetType());
            this.configManagerFactory = configManagerFactory;
            Reset();
            Timer.Interval = 1000;
            Timer.Elapsed += Timer_Elapsed;
            InitConfig();
            evreNia_FansCurveAdjInfo evreNia_FansCurveAdjInfo = default(evreNia_FansCurveAdjInfo);
            // Only the first curve-adjust entry decides support; a failed query or zero entries
            // leaves the property false, so the software timer runs.
            if (NvCard.GetFanCurveAdjInfo(ref evreNia_FansCurveAdjInfo) && evreNia_FansCurveAdjInfo.count > 0u)
                HardwareFanCurveSupported = evreNia_FansCurveAdjInfo.curveAdjInfos[0].fanCurveAdjSupported != 0;
            Thread.Sleep(10);
            Start();
        }

        /// <summary>
        /// For each fan arbiter that supports fan stop, writes 1 to enable it or 0 to disable it;
        /// other arbiters are only logged, and any exception is logged instead of thrown.
        /// </summary>
        public void SetAutoFan(bool flag)
        {
            try
            {
                evreNia_FanArbitersInfo fanArbitersInfo = default(evreNia_FanArbitersInfo);
                NvCard.GetFanArbiterInfo(ref fanArbitersInfo);
                for (int i = 0; i < fanArbitersInfo.count; i++)
                {
                    Thread.Sleep(10);
                    if (fanArbitersInfo.arbiterInfos[i].fanStopFeatureSupported)
                    {
                        if (flag)
                        {
                            logger.Info($"设置显卡风扇组 {i + 1} 停转功能：开启");
                            NvCard.SetFanArbiterControl((ushort)i, 1u);
                        }
                        else
                        {
                            logger.Info($"设置显卡风扇组 {i + 1} 停转功能：关闭");
                            NvCard.SetFanArbiterControl((ushort)i, 0u);
                        }
                    }
                    else
                    {
                        logger.Info($"此显卡风扇组 {i + 1} 不支持风扇停转功能");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Info(ex.ToString());
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (this)
            {
                var temp = NvCard.ThermalInfo.thermalCurrent;
                // Clamping to 0-100 keeps temp inside the span covered by the added (0,0) and
                // (100,100) endpoints.
                if (temp < 0)
                    temp = 0;
                if (temp > 100)
                    temp = 100;
                for (int fanIndex = 0; fanIndex < FansCurve.Count(); fanIndex++)
                {
                    if (FansMode[fanIndex] == FanMode.CustomMode)//用户自定义转速方式才执行
                    {
                        var list = new List<Point>();
                        list.Add(new Point(0, 0));
                        if (FansCurve[fanIndex] != null)
                            list.AddRange(FansCurve[fanIndex]);
                        list.Add(new Point(100, 100));
                        int y = 0;
                        // Takes the first segment whose ends bracket temp. With the default curve
                        // (0,0),(30,20),(50,50),(80,90),(100,100) and temp 40, the segment 30-50
                        // gives y = (10 / 20) * 30 + 20 = 35.
                        for (int i = 0; i < list.Count - 1; i++)
                        {
                            if (list[i].X <= temp)
                            {
                                if (list[i + 1].X >= temp)
                                {
                                    // Two points with the same X would divide by zero, so the
                                    // later point's Y is used directly.
                                    if (list[i].X == list[i + 1].X)
                                    {
                                        y = (int)list[i + 1].Y;
                                        break;
                                    }
                                    else
                                    {
                                        y = (int)(((temp - list[i].X) / (list[i + 1].X - list[i].X)) * (list[i + 1].Y - list[i].Y) + list[i].Y);
                                        break;
                                    }
                                }
                            }
                        }
                        var fanInfo = NvCard.FanInfoEx1;
                        // On a single-cooler card the first fan found in CustomMode sets the level
                        // and the tick returns, so later fans are not processed in that tick.
                        if (fanInfo.fanType == evreNia_FanType.evreNia_FAN_TYPE_COOLER)
                        {
                            // Writing only on a change avoids resending the same level every
                            // second.
                            if (fanInfo.count > 0 && fanInfo.fanInfo[0].currentLevel != y)
                                NvCard.SetFanLevel(y, 1);
                            return;
                        }
                        else if (fanInfo.fanType == evreNia_FanType.evreNia_FAN_TYPE_MULTIFAN)
                        {
                            // On multi-fan cards fan index 0 maps to cooler 1 and index 1 to
                            // cooler 2, each written only if the card reports that many fans.
                            if (fanIndex == 0)
                            {
                                if (fanInfo.count > fanIndex && fanInfo.fanInfo[fanIndex].currentLevel != y)
                                    NvCard.SetFanLevel1(y, 1, NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID.NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID_1);
                            }
                            else if (fanIndex == 1)
                            {
                                if (fanInfo.count > fanIndex && fanInfo.fanInfo[fanIndex].currentLevel != y)
                                    NvCard.SetFanLevel1(y, 1, NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID.NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID_2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives both fans a fresh default three-point list; it runs before InitConfig, so a fan
        /// without a saved curve keeps this one.
        /// </summary>
        private void Reset()
        {
            for (int fanIndex = 0; fanIndex < FansCurve.Count(); fanIndex++)
            {
                FansCurve[fanIndex] = new List<Point>();
                FansCurve[fanIndex].Add(new Point(30, 20));
                FansCurve[fanIndex].Add(new Point(50, 50));
                FansCurve[fanIndex].Add(new Point(80, 90));
            }
        }

        public void SetFanCurve(List<Point> curve1, List<Point> curve2)
        {
            SetFan1Curve(curve1);
            SetFan2Curve(curve2);
        }

        public void SetFan1Curve(List<Point> curve)
        {
            lock (this)
            {
                // A null list or one with fewer than two points is ignored and the current curve
                // stays. The points are copied into the existing list, so later additions or
                // removals on the caller's list do not affect it.
                if (curve != null && curve.Count >= 2)
                {
                    FansCurve[0].Clear();
                    foreach (var p in curve)
                    {
                        FansCurve[0].Add(p);
                    }
                }
            }
        }

        public void SetFan2Curve(List<Point> curve)
        {
            lock (this)
            {
                if (curve != null && curve.Count >= 2)
                {
                    FansCurve[1].Clear();
                    foreach (var p in curve)
                    {
                        FansCurve[1].Add(p);
                    }
                }
            }
        }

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
        /// Does nothing when the hardware handles fan curves, so no software curve is applied in
        /// that case.
        /// </summary>
        public void Start()
        {
            if (!HardwareFanCurveSupported)
                Timer.Start();
        }

        public void Stop()
        {
            Timer.Stop();
        }

        /// <summary>
        /// Reads Configs\&lt;card ID&gt;\OCConfig.json through the config factory. Saved entries
        /// beyond the two fans are ignored, and an empty or null saved curve keeps the default. Any
        /// exception is logged and stops the remaining steps, including SetAutoFan.
        /// </summary>
        private void InitConfig()
        {
            try
            {
                var configManager = configManagerFactory.CreateConfigManager<OCConfig>(SpecialPath.GetConfigPath<OCConfig>(NvCard.ID));
                var fansMode = configManager.Config.FansMode;
                if (fansMode != null)
                {
                    for (int i = 0; i < fansMode.Count; i++)
                    {
                        if (i < FansMode.Count())
                        {
                            // Each saved value is copied to FanMode without a range check.
                            FansMode[i] = fansMode[i];
                        }
                    }
                }
                var fansCurve = configManager.Config.FansCurve;
                if (fansCurve != null)
                {
                    for (int i = 0; i < fansCurve.Count; i++)
                    {
                        if (i < FansCurve.Count() && fansCurve[i] != null && fansCurve[i].Count > 0)
                        {
                            FansCurve[i] = new List<Point>(fansCurve[i].Select(x => new Point(x.X, x.Y)));
                        }
                    }
                }
                var isAutoFan = configManager.Config.IsAutoFan;
                SetAutoFan(isAutoFan);
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }

        public NvCard GetNvCard()
        {
            return NvCard;
        }
    }
}
