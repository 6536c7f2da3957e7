using evreNia.Notebook.Common.Util;
using evreNia.Notebook.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace evreNia.Notebook.Common
{
    /// <summary>
    /// Software fan curve for the notebook fans, the twin of Util.SoftwareAutoController: every second the averaged
    /// CPU/GPU temperature of each curve's region gives a duty (linear between points); rises apply at once, drops
    /// only past the hysteresis. Rows handed to setSpeeds are [region, duty].
    /// </summary>
    public class SoftwareFanController : IDisposable
    {
        private readonly Action<int[,]> _setSpeeds;
        private readonly Action _onControlFailed;
        private readonly Action _onControlStart;
        private readonly Timer _timer = new Timer(1000);
        private readonly SlidingWindow[] _windows = { new SlidingWindow(3), new SlidingWindow(3) };
        private readonly int _hysteresis = Const.CommonConfig.Value.Get(c => c.FanHysteresis, (c, v) => c.FanHysteresis = v, 2);
        private List<CustomFanCurveInfo> _curves;
        private uint[] _lastDutys;
        private double[] _lastTemps;
        private bool _forceUpdate;
        private bool _isSafeMode;
        private bool _disposed;
        private int _lock;

        public SoftwareFanController(Action<int[,]> setSpeeds, Action onControlFailed, Action onControlStart, List<CustomFanCurveInfo> curves)
        {
            _setSpeeds = setSpeeds;
            _onControlFailed = onControlFailed;
            _onControlStart = onControlStart;
            UpdateCurves(curves);
            _timer.Elapsed += (s, e) => Tick();
        }

        public void UpdateCurves(List<CustomFanCurveInfo> curves)
        {
            _curves = curves ?? new List<CustomFanCurveInfo>();
            _lastDutys = new uint[_curves.Count];
            _lastTemps = new double[_curves.Count];
            _forceUpdate = true;
        }

        /// <summary>
        /// Readings in the order CPU temperature, CPU duty, GPU temperature, GPU duty.
        /// </summary>
        public void UpdateSensor(params uint[] sensorInfo)
        {
            if (sensorInfo == null) return;
            if (sensorInfo.Length > 0) _windows[0].Add(sensorInfo[0]);
            if (sensorInfo.Length > 2) _windows[1].Add(sensorInfo[2]);
        }

        public void Start()
        {
            if (_disposed) return;
            foreach (var window in _windows) window.Clear();
            _isSafeMode = false;
            _onControlStart?.Invoke();
            _forceUpdate = true;
            _timer.Start();
        }

        public void Stop()
        {
            _onControlFailed?.Invoke();
            _timer.Stop();
        }

        internal void Tick()
        {
            if (System.Threading.Interlocked.CompareExchange(ref _lock, 1, 0) != 0) return;
            try
            {
                var curves = _curves;
                if (curves.Count == 0) return;
                double[] temps = { _windows[0].Average, _windows[1].Average };
                bool hasData = temps.Any(t => t > 0);
                // No temperature at all: hand the fans back to the firmware until readings return.
                if (!_isSafeMode && !hasData)
                {
                    _onControlFailed?.Invoke();
                    _isSafeMode = true;
                }
                if (_isSafeMode && hasData)
                {
                    _onControlStart?.Invoke();
                    _isSafeMode = false;
                    _forceUpdate = true;
                }
                if (_isSafeMode) return;

                int[,] speeds = new int[curves.Count, 2];
                bool hasChange = false;
                for (int i = 0; i < curves.Count; i++)
                {
                    double temp = temps[curves[i].Region == EnumFanControlRegion.GPU ? 1 : 0];
                    speeds[i, 0] = (int)curves[i].Region;
                    uint duty = CalculateDuty(curves[i].Temp_FanDutyAry, temp);
                    if (_forceUpdate || duty > _lastDutys[i] || (duty < _lastDutys[i] && temp < _lastTemps[i] - _hysteresis))
                    {
                        hasChange = true;
                        _lastDutys[i] = duty;
                        _lastTemps[i] = temp;
                    }
                    speeds[i, 1] = (int)_lastDutys[i];
                }
                _forceUpdate = false;
                if (hasChange) _setSpeeds?.Invoke(speeds);
            }
            catch (Exception)
            {
                Stop();
            }
            finally
            {
                System.Threading.Interlocked.Exchange(ref _lock, 0);
            }
        }

        private static uint CalculateDuty(uint[][] points, double temp)
        {
            if (points == null || points.Length == 0) return 70;
            var sorted = points.OrderBy(p => p[0]).ToList();
            if (temp <= sorted[0][0]) return sorted[0][1];
            if (temp >= sorted.Last()[0]) return sorted.Last()[1];
            int i = sorted.FindLastIndex(p => p[0] <= temp);
            double t1 = sorted[i][0], d1 = sorted[i][1], t2 = sorted[i + 1][0], d2 = sorted[i + 1][1];
            return t2 == t1 ? (uint)d2 : (uint)Math.Round(d1 + (d2 - d1) * (temp - t1) / (t2 - t1));
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            Stop();
            _timer.Dispose();
        }
    }
}
