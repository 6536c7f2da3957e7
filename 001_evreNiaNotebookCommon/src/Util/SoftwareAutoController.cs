/*
 * Drives fan duty from four temperature sensors and a list of per-region curves. UpdateSensor
 * feeds readings into per-sensor SlidingWindow instances; a one-second timer then reads their
 * averages, checks that data is usable, takes each curve's effective temperature, interpolates a
 * duty and applies hysteresis before passing a region/duty table to the setFanSpeed callback.
 * Start clears sensor state and starts the timer, Stop and Dispose end control, and UpdateCurves
 * may swap curves while ticks run. _curvesLock guards the curve list with its per-curve state
 * arrays, _speedLock pairs _running with the speed callback, and _lock keeps ticks from
 * overlapping.
 */
using evreNia.Notebook.Contracts;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace evreNia.Notebook.Common.Util
{
    /// <summary>
    /// 软件自动控制器（适配 4 Sensor 版本）
    /// 基于温度阈值和迟滞的自动风扇调速逻辑
    /// </summary>
    public class SoftwareAutoController : IDisposable
    {


        // 回调委托

        private readonly Action<int[,]> _setSpeed;
        /// <summary>
        /// Called whenever software control ends: on Stop, on a failed Start or sensor update, and
        /// on entering safe mode; _onControlStart is its counterpart on Start and on leaving safe
        /// mode.
        /// </summary>
        private readonly Action _onControlFailed;
        private readonly Action _onControlStart;


        // 状态变量

        private List<WaterCoolingCustomCurveInfo> _curves;
        private System.Timers.Timer _timer;
        /// <summary>
        /// 0 while no tick runs and 1 while OnTimerElapsed is busy; only changed through
        /// Interlocked calls.
        /// </summary>
        private int _lock; // 重入锁
        private readonly object _curvesLock = new object();
        private readonly object _speedLock = new object();
        private bool _running;
        /// <summary>
        /// One window per sensor index, CPU 0, GPU 1, Inlet 2, Outlet 3, as SensorSourceToIndex
        /// maps them; _sensorHasData marks which indices received at least one reading since the
        /// last Start, so ResolveEffectiveTemperature can tell a sensor with no data from one with
        /// a reading.
        /// </summary>
        private SlidingWindow[] _slidingWindows;
        private bool[] _sensorHasData;
        private const int SensorCount = 4;

        /// <summary>
        /// Indexed like _curves and recreated together with it in the constructor and UpdateCurves,
        /// so both arrays always match the list length.
        /// </summary>
        private uint[] _lastDutys;      // 每条曲线上次确认的风扇转速
        private double[] _lastTemps;    // 每条曲线上次确认的温度
        private uint _hysteresis = 2;   // 迟滞阈值（2°C）

        private readonly EnumSensorSource _supportedSensorSources;
        private readonly AutoControlTelemetryRecorder _telemetryRecorder;



        // 资源管理

        private bool _disposed;


        // 调试相关
        private Logger _debugLogger;
        private bool _isDebug;
        private Dictionary<string, string> _debugInfo;
        private Dictionary<string, ulong> _recordStats;
        private DateTime _startTime;

        /// <summary>
        /// Makes the next tick send every curve's computed duty regardless of hysteresis; Start,
        /// UpdateCurves and leaving safe mode set it, and a tick clears it only if the curve list
        /// was not replaced meanwhile.
        /// </summary>
        private bool bForceUpdate = false;
        /// <summary>
        /// Latest raw reading per sensor index, filled only in debug mode and copied into telemetry
        /// samples.
        /// </summary>
        private uint[] _lastSensorInfo;
        /// <summary>
        /// Set when sensor averages look unusable; while set, ticks compute nothing and send no
        /// speeds.
        /// </summary>
        private bool _isSafeMode;

        /// <summary>
        /// Only stores callbacks and builds state; no reading is taken and no timer runs until
        /// Start.
        /// </summary>
        public SoftwareAutoController(Action<int[,]> setFanSpeed,
                                      Action onControlFailed,
                                      Action onControlStart,
                                      List<WaterCoolingCustomCurveInfo> curves,
                                      EnumSensorSource supportedSensorSources = EnumSensorSource.All,
                                      bool isDebug = false,
                                      AutoControlTelemetryRecorder telemetryRecorder = null)
        {
            _setSpeed = setFanSpeed;
            _onControlFailed = onControlFailed;
            _onControlStart = onControlStart;
            // A null list becomes empty, so ticks return early until curves arrive through
            // UpdateCurves.
            _curves = curves ?? new List<WaterCoolingCustomCurveInfo>();
            _supportedSensorSources = supportedSensorSources;
            _isDebug = isDebug;
            _telemetryRecorder = telemetryRecorder;

            // 初始化滑动窗口数组（4 个 SensorSource）
            _slidingWindows = new SlidingWindow[4]
            {
                new SlidingWindow(3),
                new SlidingWindow(3),
                new SlidingWindow(3),
                new SlidingWindow(3)
            };
            _sensorHasData = new bool[SensorCount];

            // 初始化上次转速和温度数组
            _lastDutys = new uint[_curves.Count];
            _lastTemps = new double[_curves.Count];

            // 初始化定时器
            _timer = new System.Timers.Timer(1000);
            // Elapsed fires every 1000 ms on a thread-pool thread once Start enables the timer.
            _timer.Elapsed += OnTimerElapsed;
            _timer.AutoReset = true;

            // 系统关机监听
            SystemEvents.SessionEnding += OnSessionEnding;
        }


        // 系统关机事件处理

        private void OnSessionEnding(object sender, SessionEndingEventArgs e)
        {
            // Only a full system shutdown while the timer is running is recorded, so the saved
            // flag means the session ended with software fan control active; logoff or a stopped
            // controller leaves it untouched.
            if (e.Reason == SessionEndReasons.SystemShutdown && _timer.Enabled)
            {
                Const.CommonConfig.Value.Set((c, v) => c.IsSessionEndWithCustomFan = v, true);
                Const.CommonConfig.Value.Save();
            }
        }


        // 公共方法

        /// <summary>更新曲线配置（热更新）</summary>
        public void UpdateCurves(List<WaterCoolingCustomCurveInfo> curves)
        {
            lock (_curvesLock)
            {
                // The state arrays are replaced rather than cleared, so a tick still holding the
                // old snapshot writes only into the old arrays; the forced update then sends every
                // new curve's duty on the next tick.
                _curves = curves ?? new List<WaterCoolingCustomCurveInfo>();
                _lastDutys = new uint[_curves.Count];
                _lastTemps = new double[_curves.Count];
                bForceUpdate = true;
            }
        }

        /// <summary>更新传感器数据（按 SensorSource 标志位）</summary>
        public void UpdateSensor(EnumSensorSource source, uint value)
        {
            try
            {
                // Only single flags map to an index; combined flags give -1 and the reading is
                // dropped, as are readings from sources missing from _supportedSensorSources.
                var idx = SensorSourceToIndex(source);
                if (idx < 0)
                {
                    return;
                }

                if ((_supportedSensorSources & source) == 0)
                {
                    return;
                }

                if (_isDebug)
                {
                    if (_lastSensorInfo == null || _lastSensorInfo.Length != SensorCount)
                    {
                        _lastSensorInfo = new uint[SensorCount];
                    }
                    _lastSensorInfo[idx] = value;
                }
                _slidingWindows[idx]?.Add(value);
                _sensorHasData[idx] = true;
            }
            catch (Exception)
            {
                // Exceptions are not rethrown to the caller; the owner is told through
                // _onControlFailed instead.
                _onControlFailed?.Invoke();
            }
        }

        private void AddDebugInfo(string key, string value)
        {
            if (_debugInfo == null)
            {
                _debugInfo = new Dictionary<string, string>();
            }

            // AddDebugInfo and Dump lock the same dictionary instance, so a summary is never built
            // while a tick is writing entries.
            lock (_debugInfo)
            {
                _debugInfo[key] = value;
            }
        }

        private string Dump(Dictionary<string, string> info)
        {
            if (info == null)
            {
                return string.Empty;
            }

            lock (info)
            {
                return string.Join(" | ", info.Select(kv => $"{kv.Key}={kv.Value}"));
            }


        }

        /// <summary>启动控制器</summary>
        public void Start()
        {
            try
            {
                if (_disposed)
                {
                    return;
                }

                // Clearing windows and data flags keeps readings from an earlier run from steering
                // the new one; until fresh readings arrive, ResolveEffectiveTemperature finds no
                // data for any sensor.
                if (_slidingWindows != null)
                {
                    foreach (var window in _slidingWindows)
                    {
                        window?.Clear();
                    }
                }
                Array.Clear(_sensorHasData, 0, _sensorHasData.Length);

                if (_isDebug)
                {
                    _debugLogger = new Logger("", $"SoftwareAutoController_Debug_{DateTime.Now:yyyyMMdd}");
                    _debugLogger.LogInfo($"[SoftwareAutoController] Start control. Curves: {string.Join(" | ", _curves.Select(c => $"Region={(int)c.Region}, Points=[{string.Join(", ", c.Temp_FanDutyAry.Select(p => $"({p[0]}°C,{p[1]}%)"))}]"))}");

                    _startTime = DateTime.Now;

                    _recordStats = new Dictionary<string, ulong>();

                    AddDebugInfo("Start", _startTime.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                }


                // 通知 UI 进入自动控制状态

                _onControlStart?.Invoke();

                // Forcing the first update sends each curve's duty even when it equals a duty left
                // in _lastDutys from a previous run; _running is set under _speedLock to pair with
                // the check around _setSpeed.
                bForceUpdate = true;
                lock (_speedLock)
                {
                    _running = true;
                }
                _timer.Start();
            }
            catch (Exception ex)
            {
                // Any startup failure hands control back through _onControlFailed instead of
                // propagating.
                Console.WriteLine(ex.ToString());

                Console.WriteLine("Turn to fan auto mode");

                _onControlFailed?.Invoke();
            }
        }

        /// <summary>停止控制器</summary>
        public void Stop()
        {
            // Taking _speedLock waits for a tick that is already inside _setSpeed, and every later
            // tick sees false, so no speed is applied once this lock is released.
            lock (_speedLock)
            {
                _running = false;
            }
            _onControlFailed?.Invoke();

            // A tick already running when the timer stops may still finish its calculations, but
            // it cannot apply speeds because _running is false.
            _timer.Stop();

            if (_isDebug)
            {
                DateTime endTime = DateTime.Now;
                var durationTime = endTime - _startTime;
                AddDebugInfo("End", endTime.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                AddDebugInfo($"Duration", $"{durationTime.Hours:D2}h:{durationTime.Minutes:D2}m:{durationTime.Seconds:D2}s.{durationTime.Milliseconds:D3}ms");
                if (_recordStats != null)
                {
                    lock (_recordStats)
                    {
                        foreach (var kv in _recordStats)
                        {
                            AddDebugInfo($"Stat_{kv.Key}", kv.Value.ToString());
                        }
                    }
                }

                _debugLogger?.LogInfo($"[SoftwareAutoController] Stop control. Summary: {Dump(_debugInfo)}");
            }
        }


        // 内部方法

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer can raise Elapsed again while a previous tick is still running;
            // a tick that finds _lock already at 1 is skipped, and the finally block resets it.
            if (System.Threading.Interlocked.CompareExchange(ref _lock, 1, 0) != 0)
            {
                return;
            }

            try
            {
                List<WaterCoolingCustomCurveInfo> curves;
                uint[] lastDutys;
                double[] lastTemps;
                // The list and both state arrays are read under one lock so all three come from
                // the same UpdateCurves call.
                lock (_curvesLock)
                {
                    curves = _curves;
                    lastDutys = _lastDutys;
                    lastTemps = _lastTemps;
                }

                if (curves == null || curves.Count == 0)
                {
                    return;
                }

                double[] averages = new double[SensorCount];
                var isSensorDataWork = false;
                var isSensorIsNotZero = false;
                // Sensors 0 and 1 form one group and 2 and 3 another; each group needs at least
                // one positive average, so CPU 55 and GPU 0 with Inlet 0 and Outlet 0 still counts
                // as unusable data.
                for (int i = 0; i < SensorCount; ++i)
                {
                    averages[i] = _slidingWindows[i].Average;

                    if ((i == 0 || i == 1)
                        && (averages[i] > 0d))
                    {
                        isSensorDataWork = true;
                    }

                    if ((i == 2 || i == 3)
                        && (averages[i] > 0d))
                    {
                        isSensorIsNotZero = true;
                    }
                }
                //STEP 1: 进入安全模式
                if (!_isSafeMode
                    && (!isSensorDataWork || !isSensorIsNotZero))
                {
                    //回调进入安全模式
                    _onControlFailed?.Invoke();
                    // The flag makes entry happen once per outage: _onControlFailed fires on the
                    // transition only, not on every tick with bad data.
                    _isSafeMode = true;
                    _debugLogger?.LogInfo("进入安全模式");
                }

                //STEP 2: 退出安全模式
                if (_isSafeMode
                    & isSensorDataWork & isSensorIsNotZero)
                {
                    // Leaving safe mode restarts control through _onControlStart and forces an
                    // update so every curve's duty is sent again on this same tick.
                    _onControlStart?.Invoke();

                    _isSafeMode = false;
                    bForceUpdate = true;
                    _debugLogger?.LogInfo("退出安全模式");
                }
                if (_isSafeMode)
                {
                    return;
                }

                // Column 0 holds the curve's region and column 1 its duty, one row per curve in
                // list order.
                int[,] fanSpeed = new int[curves.Count, 2];
                bool hasChange = false;
                var updateStRegions = new List<string>();
                for (int i = 0; i < curves.Count; ++i)
                {
                    var curve = curves[i];
                    var index = i;
                    // Curve sources are reduced to the supported ones first; a curve with none
                    // left reads the CPU sensor.
                    var sensorSource = NormalizeSensorSource(curve.SensorSource);
                    var currentTemp = ResolveEffectiveTemperature(sensorSource, averages);
                    // Zero means no selected sensor has data, so the curve is skipped and its
                    // stored duty and temperature stay unchanged.
                    if (currentTemp <= 0)
                    {
                        continue;
                    }
                    var calculatedDuty = CalculateDuty(curve, currentTemp);

                    // 加载作用域的上次状态
                    var lastDuty = lastDutys[index];
                    var lastTemp = lastTemps[index];

                    // 设置当前区域
                    fanSpeed[i, 0] = (int)curve.Region;

                    // 迟滞逻辑
                    string action = "None";
                    bool hasChangeInIndex = false;
                    // Rises in duty apply at once; drops wait until the temperature falls more
                    // than _hysteresis below the temperature of the last applied change. With
                    // _hysteresis 2 and a last change to 60% at 70°C, 69°C giving 55% is held at
                    // 60% because 69 is not below 68; at 67.5°C the drop to 55% applies and 67.5
                    // becomes the new reference.
                    if (bForceUpdate)
                    {
                        action = "Force";
                        hasChange = true;
                        hasChangeInIndex = true;
                        fanSpeed[i, 1] = (int)calculatedDuty; // 强制更新
                    }
                    else if (calculatedDuty > lastDuty)
                    {
                        // 升温：立即响应
                        action = "Increase";
                        hasChange = true;
                        hasChangeInIndex = true;
                        fanSpeed[i, 1] = (int)calculatedDuty;
                    }
                    else if (calculatedDuty < lastDuty)
                    {
                        // 降温：需要满足迟滞条件（当前温度 < 上次温度 - 迟滞阈值）
                        if (currentTemp < (lastTemp - _hysteresis))
                        {
                            action = "Decrease";
                            hasChange = true;
                            hasChangeInIndex = true;
                            fanSpeed[i, 1] = (int)calculatedDuty;
                        }
                        else
                        {
                            action = "HysteresisHold";
                            // Held and kept duties leave hasChange unset, so a tick in which no
                            // curve changes sends nothing.
                            fanSpeed[i, 1] = (int)lastDuty; // 迟滞阻止
                        }
                    }
                    else
                    {
                        // 转速相同，保持当前值
                        action = "Keep";
                        fanSpeed[i, 1] = (int)lastDuty;
                    }

                    // 确认变化：更新记录
                    if (hasChangeInIndex)
                    {
                        // Only applied changes move the reference temperature; holds keep the old
                        // one, so slow cooling adds up until it crosses the hysteresis band.
                        lastDutys[index] = (uint)fanSpeed[i, 1];
                        lastTemps[index] = currentTemp;

                        // 缓存调试信息
                        updateStRegions.Add(index.ToString());
                    }
                    // Debug
                    if (_isDebug)
                    {
                        var debugKeyHeader = $"{(int)curve.Region}_";
                        AddDebugInfo(debugKeyHeader + "传感器来源", sensorSource.ToString());
                        AddDebugInfo(debugKeyHeader + "平均温度", currentTemp.ToString("F1"));
                        AddDebugInfo(debugKeyHeader + "当前生效温度", currentTemp.ToString("F1"));
                        AddDebugInfo(debugKeyHeader + "设定占空比", fanSpeed[i, 1].ToString());
                        AddDebugInfo(debugKeyHeader + "目标占空比", calculatedDuty.ToString());
                        AddDebugInfo(debugKeyHeader + "记录", action);
                    }

                    // lastDuty is the duty from before this tick, letting the recorder compare it
                    // with the applied and target duties.
                    if (_isDebug && _telemetryRecorder != null)
                    {
                        _telemetryRecorder.AddSample(new AutoControlTelemetrySample
                        {
                            Timestamp = DateTime.Now,
                            Region = curve.Region,
                            EffectiveTemp = currentTemp,
                            ActualDuty = (uint)fanSpeed[i, 1],
                            TargetDuty = calculatedDuty,
                            Action = action,
                            CpuTemp = (uint)(_lastSensorInfo?.Length > 0 ? (int)_lastSensorInfo[0] : 0),
                            GpuTemp = (uint)(_lastSensorInfo?.Length > 1 ? (int)_lastSensorInfo[1] : 0),
                            InletTemp = (uint)(_lastSensorInfo?.Length > 2 ? (int)_lastSensorInfo[2] : 0),
                            OutletTemp = (uint)(_lastSensorInfo?.Length > 3 ? (int)_lastSensorInfo[3] : 0),
                        }, lastDuty);
                    }
                }

                // Debug：统计合法的转速变化次数和记录合法转速变化时的数据
                if (hasChange && _isDebug && _recordStats != null)
                {
                    // 整理转速变化键名
                    updateStRegions.Sort();
                    // The key lists the changed curve indices in sorted order, so curves 0 and 2
                    // changing in one tick are counted under 02_anychange.
                    var debugStKey = $"{string.Join("", updateStRegions)}_anychange";

                    lock (_recordStats)
                    {
                        if (!_recordStats.ContainsKey(debugStKey))
                        {
                            _recordStats[debugStKey] = 0;
                        }
                        _recordStats[debugStKey]++;
                    }
                }

                // The flag is cleared only if UpdateCurves did not replace the list during this
                // tick; otherwise its fresh force request survives for the next tick.
                lock (_curvesLock)
                {
                    if (bForceUpdate && curves == _curves)
                    {
                        bForceUpdate = false;
                    }
                }

                // 仅在转速有变化时才调用设置方法
                if (hasChange)
                {
                    lock (_speedLock)
                    {
                        // Checking _running under _speedLock keeps a late tick from applying
                        // speeds after a concurrent Stop.
                        if (_running)
                        {
                            _setSpeed?.Invoke(fanSpeed);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure inside a tick ends control entirely through Stop, which also fires
                // _onControlFailed.
                Stop();
            }
            finally
            {
                System.Threading.Interlocked.Exchange(ref _lock, 0);
            }


        }

        /// <summary>
        /// 计算风扇占空比（基于曲线分段线性插值）
        /// </summary>
        private uint CalculateDuty(WaterCoolingCustomCurveInfo curve, double temp)
        {
            // Missing or empty curve points yield the fixed default duty.
            if (curve == null || curve.Temp_FanDutyAry == null || curve.Temp_FanDutyAry.Length == 0)
            {
                return 70; // 默认值
            }

            // Points are sorted by temperature on every call, so a curve may store them in any
            // order; temperatures outside the first and last point clamp to those points' duties.
            var sortedPoints = curve.Temp_FanDutyAry.OrderBy(p => p[0]).ToList();

            // 低于最低温
            if (temp <= sortedPoints[0][0])
            {
                return sortedPoints[0][1];
            }

            // 高于最高温
            if (temp >= sortedPoints.Last()[0])
            {
                return sortedPoints.Last()[1];
            }

            // 线性插值
            uint duty = 0;
            for (int i = 0; i < sortedPoints.Count - 1; i++)
            {
                if (temp >= sortedPoints[i][0] && temp <= sortedPoints[i + 1][0])
                {
                    var t1 = (double)sortedPoints[i][0];
                    var d1 = (double)sortedPoints[i][1];
                    var t2 = (double)sortedPoints[i + 1][0];
                    var d2 = (double)sortedPoints[i + 1][1];

                    // Two points with the same temperature form a vertical step; the later point's
                    // duty is used.
                    if (t2 == t1)
                    {
                        duty = (uint)Math.Round(d2);
                        break;
                    }


                    // For points (40,30) and (80,90) at 60°C: 30 + (90 − 30) × (60 − 40) / (80 −
                    // 40) = 60.
                    duty = (uint)Math.Round(d1 + (d2 - d1) * (temp - t1) / (t2 - t1));
                    break;
                }
            }

            return duty;
        }

        private static int SensorSourceToIndex(EnumSensorSource source)
        {
            return source switch
            {
                EnumSensorSource.CPU => 0,
                EnumSensorSource.GPU => 1,
                EnumSensorSource.Inlet => 2,
                EnumSensorSource.Outlet => 3,
                _ => -1
            };
        }

        private EnumSensorSource NormalizeSensorSource(EnumSensorSource source)
        {
            // A curve asking for GPU|Outlet with only CPU and GPU supported resolves to GPU; one
            // asking only for Outlet falls back to CPU.
            var normalized = source & EnumSensorSource.All & _supportedSensorSources;
            return normalized == EnumSensorSource.None
                ? EnumSensorSource.CPU
                : normalized;
        }

        private double ResolveEffectiveTemperature(EnumSensorSource sources, double[] averages)
        {
            // The hottest selected sensor wins: with CPU averaging 65 and GPU 72, a CPU|GPU curve
            // uses 72. Selected sensors without data since Start are ignored, and 0 is returned
            // when none contributed.
            double maxTemp = 0d;
            bool hasSource = false;

            if (sources.HasFlag(EnumSensorSource.CPU) && _sensorHasData[0])
            {
                maxTemp = Math.Max(maxTemp, averages[0]);
                hasSource = true;
            }

            if (sources.HasFlag(EnumSensorSource.GPU) && _sensorHasData[1])
            {
                maxTemp = Math.Max(maxTemp, averages[1]);
                hasSource = true;
            }

            if (sources.HasFlag(EnumSensorSource.Inlet) && _sensorHasData[2])
            {
                maxTemp = Math.Max(maxTemp, averages[2]);
                hasSource = true;
            }

            if (sources.HasFlag(EnumSensorSource.Outlet) && _sensorHasData[3])
            {
                maxTemp = Math.Max(maxTemp, averages[3]);
                hasSource = true;
            }

            return hasSource ? maxTemp : 0d;
        }

        #region IDisposable

        /// <summary>
        /// _disposed is set first, so a second Dispose returns at once and Start does nothing
        /// afterwards; Stop still fires _onControlFailed.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            // SystemEvents is static and keeps a reference to this instance through the handler,
            // so the controller stays reachable until it is unsubscribed.
            SystemEvents.SessionEnding -= OnSessionEnding;

            Stop();
        }

        #endregion
    }
}
