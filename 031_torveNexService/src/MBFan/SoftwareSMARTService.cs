/*
 * Drives fans in software from temperature curves. It subscribes to hardware updates and keeps the
 * latest named motherboard extended temperatures with a timestamp. Configure registers one
 * disabled state per fan policy, and SetCurve enables a fan once it has two or more points. A
 * one-second timer runs only while some fan is enabled. On each tick it interpolates a duty from
 * the fan's curve, or uses the policy's fail-safe duty when no reading is fresh. It converts that
 * duty to a 0–255 PWM and calls setFanPwm only when the value changes. One lock guards the fan
 * table, fan states and temperatures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.Core.Logging;
using evreNia.Contracts.MBFan;
using torveNex.Contracts.Hardware;
using torveNex.Hardware.ComputerInfo.MBFanProfiles.Models;

namespace torveNex.Service.MBFan
{
    public class SoftwareSMARTService : IDisposable
    {
        /// <summary>
        /// Guards fans, every FanState's mutable fields, latestMBoardExtendTemps and
        /// latestMBoardUpdateTime. Public calls, timer ticks and observable callbacks may come in
        /// on different threads.
        /// </summary>
        private readonly object lockObject = new object();
        private readonly IHardwareMonitor hardwareMonitor;
        /// <summary>
        /// Receives the fan name and a PWM value from 0 to 255. It is only called outside the lock.
        /// </summary>
        private readonly Action<string, uint> setFanPwm;
        private readonly ILogger logger;
        private readonly System.Timers.Timer timer;
        private readonly IDisposable hardwareInfoSubscription;
        /// <summary>
        /// Case-insensitive keys, so "CPU_FAN" and "cpu_fan" address the same fan.
        /// </summary>
        private readonly Dictionary<string, FanState> fans = new Dictionary<string, FanState>(StringComparer.OrdinalIgnoreCase);
        private List<TempData> latestMBoardExtendTemps = new List<TempData>();
        /// <summary>
        /// MinValue makes every temperature lookup fail as stale until the first hardware update
        /// arrives.
        /// </summary>
        private DateTime latestMBoardUpdateTime = DateTime.MinValue;

        public SoftwareSMARTService(IHardwareMonitor hardwareMonitor, Action<string, uint> setFanPwm, ILogger logger)
        {
            this.hardwareMonitor = hardwareMonitor;
            this.setFanPwm = setFanPwm;
            this.logger = logger;
            // With a null monitor or observable nothing is subscribed and no reading ever arrives.
            // In that case every tick falls back to the fail-safe duty.
            hardwareInfoSubscription = hardwareMonitor?.HardwareInfoObservable?.Subscribe(UpdateHardwareInfo);
            // The timer is created stopped; UpdateTimerState starts it once some fan is enabled.
            timer = new System.Timers.Timer(1000);
            timer.Elapsed += Timer_Elapsed;
            timer.AutoReset = true;
        }

        public bool IsSoftwareSmartFan(string fanName)
        {
            lock (lockObject)
            {
                // True for any configured fan whose policy names a temperature, even before a
                // curve has enabled it.
                return fans.TryGetValue(fanName, out var state) && IsPolicyReady(state.Policy);
            }
        }

        /// <summary>
        /// Gives X as the fan's current temperature, or -1 when no fresh reading exists, and Y as
        /// its last duty. As a side effect it stores the freshly read temperature.
        /// </summary>
        public bool TryGetCurrentPoint(string fanName, out Point point)
        {
            FanState state;
            lock (lockObject)
            {
                if (!fans.TryGetValue(fanName, out state) || !IsPolicyReady(state.Policy))
                {
                    // (-1, -1) marks a fan that is unknown or has no temperature name.
                    point = new Point(-1, -1);
                    return false;
                }
            }
            double temperature;
            bool hasTemperature = TryGetTemperature(state.Policy, out temperature);
            lock (lockObject)
            {
                state.CurrentTemperature = hasTemperature ? temperature : -1;
                point = new Point(state.CurrentTemperature, state.CurrentDuty);
            }
            return true;
        }

        /// <summary>
        /// Replaces the whole fan table. Null or unnamed policies are skipped, and for duplicate
        /// names the last policy wins. Every fan starts disabled, so the timer stops until SetCurve
        /// enables one.
        /// </summary>
        public void Configure(IEnumerable<SoftwareSmartFanPolicy> policies)
        {
            lock (lockObject)
            {
                fans.Clear();
                if (policies != null)
                {
                    foreach (var policy in policies)
                    {
                        if (policy == null || string.IsNullOrWhiteSpace(policy.FanName))
                        {
                            continue;
                        }
                        fans[policy.FanName] = new FanState
                        {
                            Policy = policy,
                            Enabled = false
                        };
                    }
                }
                UpdateTimerState();
            }
        }

        public void SetCurve(string fanName, List<Point> curve)
        {
            lock (lockObject)
            {
                if (!fans.TryGetValue(fanName, out var state))
                {
                    return;
                }
                // The curve is kept as a copy sorted by X; a null curve becomes an empty list.
                state.Curve = curve?.OrderBy(p => p.X).ToList() ?? new List<Point>();
                // Fewer than two points disables the fan, and a later tick then leaves its PWM
                // alone.
                state.Enabled = IsPolicyReady(state.Policy) && state.Curve.Count >= 2;
                UpdateTimerState();
            }
        }

        /// <summary>
        /// Disables curve control and records the clamped duty and its PWM, without calling
        /// setFanPwm. For example, 150 becomes 100 and PWM 255. Because LastPwm is updated, a later
        /// curve tick with the same PWM is not resent.
        /// </summary>
        public void SetFixed(string fanName, double duty)
        {
            lock (lockObject)
            {
                if (fans.TryGetValue(fanName, out var state))
                {
                    state.Enabled = false;
                    state.CurrentDuty = ClampDuty(duty);
                    state.LastPwm = DutyToPwm(state.CurrentDuty);
                    UpdateTimerState();
                }
            }
        }

        /// <summary>
        /// Disables every fan but keeps their curves; SetCurve has to be called again to resume.
        /// </summary>
        public void Stop()
        {
            lock (lockObject)
            {
                timer.Stop();
                foreach (var state in fans.Values)
                {
                    state.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Callers hold lockObject. The timer runs only while at least one fan is enabled.
        /// </summary>
        private void UpdateTimerState()
        {
            if (fans.Values.Any(p => p.Enabled))
            {
                timer.Start();
            }
            else
            {
                timer.Stop();
            }
        }

        private bool IsPolicyReady(SoftwareSmartFanPolicy policy)
        {
            return policy != null && !string.IsNullOrWhiteSpace(policy.MBoardExtendTempName);
        }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            List<FanState> enabled;
            lock (lockObject)
            {
                // Enabled states are copied under the lock and ticked outside it, so one failing
                // fan is logged without stopping the rest.
                enabled = fans.Values.Where(p => p.Enabled).ToList();
            }
            foreach (var state in enabled)
            {
                try
                {
                    TickFan(state);
                }
                catch (Exception ex)
                {
                    logger?.Info(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Reads the temperature and computes duty and PWM before taking the lock. It then commits
        /// under the lock and sends the PWM after releasing it.
        /// </summary>
        private void TickFan(FanState state)
        {
            bool hasTemperature = TryGetTemperature(state.Policy, out var temperature);
            // A missing or stale reading drives the fan at the policy's FailSafeDuty, clamped to
            // 0–100.
            double duty = hasTemperature ? CalculateDuty(state.Curve, temperature) : ClampDuty(state.Policy.FailSafeDuty);
            uint pwm = DutyToPwm(duty);
            lock (lockObject)
            {
                // The fan may have been fixed, stopped or replaced since the snapshot was taken.
                if (!state.Enabled || !fans.TryGetValue(state.Policy.FanName, out var current) || !ReferenceEquals(current, state))
                {
                    return;
                }
                state.CurrentTemperature = hasTemperature ? temperature : -1;
                state.CurrentDuty = duty;
                // An unchanged PWM updates the state but skips the callback.
                if (state.LastPwm == pwm)
                {
                    return;
                }
                state.LastPwm = pwm;
            }
            setFanPwm(state.Policy.FanName, pwm);
        }

        private bool TryGetTemperature(SoftwareSmartFanPolicy policy, out double temperature)
        {
            temperature = 0;
            lock (lockObject)
            {
                // A reading older than 5 seconds counts as missing.
                if ((DateTime.Now - latestMBoardUpdateTime).TotalSeconds > 5)
                {
                    return false;
                }
                // Takes the first entry whose name matches the policy's name, ignoring case.
                var temp = latestMBoardExtendTemps.Where(p => string.Equals(p.Name, policy.MBoardExtendTempName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (temp == null)
                {
                    return false;
                }
                temperature = temp.Temp;
                return true;
            }
        }

        private void UpdateHardwareInfo(HardwareInfo info)
        {
            lock (lockObject)
            {
                // Drops entries with empty names. A null update gives an empty list, but the
                // timestamp is still refreshed, so later lookups fail on the name rather than on
                // age.
                latestMBoardExtendTemps = info?.MBLoadInfo?.ExtendTemp?
                    .Where(p => !string.IsNullOrWhiteSpace(p?.Name))
                    .Select(p => new TempData { Name = p.Name, Temp = p.Temp })
                    .ToList() ?? new List<TempData>();
                latestMBoardUpdateTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Interpolates linearly between the two points around the temperature and clamps below the
        /// first or above the last point. For example, with (30,20) and (70,80), 50°C gives ratio
        /// 0.5 and duty 50, 20°C gives 20 and 90°C gives 80. An empty curve gives 100.
        /// </summary>
        private double CalculateDuty(List<Point> curve, double temperature)
        {
            if (curve == null || curve.Count == 0)
            {
                return 100;
            }
            var ordered = curve.OrderBy(p => p.X).ToList();
            if (temperature <= ordered.First().X)
            {
                return ClampDuty(ordered.First().Y);
            }
            if (temperature >= ordered.Last().X)
            {
                return ClampDuty(ordered.Last().Y);
            }
            for (int index = 1; index < ordered.Count; index++)
            {
                var left = ordered[index - 1];
                var right = ordered[index];
                if (temperature <= right.X)
                {
                    double delta = right.X - left.X;
                    // Points sharing an X value give the right point's duty instead of dividing by
                    // zero.
                    if (delta <= 0)
                    {
                        return ClampDuty(right.Y);
                    }
                    double ratio = (temperature - left.X) / delta;
                    return ClampDuty(left.Y + (right.Y - left.Y) * ratio);
                }
            }
            return ClampDuty(ordered.Last().Y);
        }

        private double ClampDuty(double duty)
        {
            if (duty < 0)
            {
                return 0;
            }
            if (duty > 100)
            {
                return 100;
            }
            return duty;
        }

        private uint DutyToPwm(double duty)
        {
            // Maps 0–100 duty onto 0–255. For example, 40 gives 102, and 50 gives 127.5, which
            // Math.Round's default to-even rule makes 128.
            return (uint)Math.Round(ClampDuty(duty) * 255.0 / 100.0);
        }

        /// <summary>
        /// Stops and unhooks the timer before disposing it, then ends the hardware subscription.
        /// </summary>
        public void Dispose()
        {
            timer.Stop();
            timer.Elapsed -= Timer_Elapsed;
            timer.Dispose();
            hardwareInfoSubscription?.Dispose();
        }

        /// <summary>
        /// Per-fan mutable state, always read and written under lockObject. CurrentTemperature is
        /// -1 when there is no reading.
        /// </summary>
        private class FanState
        {
            public SoftwareSmartFanPolicy Policy { get; set; }
            public bool Enabled { get; set; }
            public List<Point> Curve { get; set; } = new List<Point>();
            public double CurrentTemperature { get; set; } = -1;
            public double CurrentDuty { get; set; }
            public uint LastPwm { get; set; }
        }
    }
}
