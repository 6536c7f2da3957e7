using evreNia.Notebook.Common.Util.Power;
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Contracts.Model;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace evreNia.Notebook.Common
{
    /// <summary>
    /// Raises suspend/resume (Powrprof callback) and AC attach/remove (system power status changes), and reads or sets the Windows power plan.
    /// </summary>
    public class NotebookPowerControl : IPowerControl, IDisposable
    {
        private static readonly Dictionary<EnumWinPowerPlan, Guid> Plans = new Dictionary<EnumWinPowerPlan, Guid>
        {
            { EnumWinPowerPlan.Balanced, new Guid("381b4222-f694-41f0-9685-ff5bb260df2e") },
            { EnumWinPowerPlan.HighPerformance, new Guid("8c5e7fda-e8bf-4a96-9a85-a6e23a8c635c") },
            { EnumWinPowerPlan.PowerSaver, new Guid("a1841308-3541-4fab-bc81-f71556f20b4a") },
            { EnumWinPowerPlan.UltimatePerformance, new Guid("e9a42b02-d5df-448d-aa00-03f14749eb61") },
        };

        private readonly PowerSuspendResumeCallbackMonitor _monitor = new PowerSuspendResumeCallbackMonitor();
        private bool _lastIsOnAC;

        public event EventHandler<PowerChangedEventArgs> OnPowerStateChanged;

        public NotebookPowerControl()
        {
            _lastIsOnAC = PowerMonitor.IsACStatus();
            _monitor.PowerEventOccurred += (s, e) => OnPowerStateChanged?.Invoke(this, e);
            try { _monitor.Start(); } catch (Exception) { }
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
        }

        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode != PowerModes.StatusChange) return;
            var state = GetPowerState();
            if (state.IsOnAC == _lastIsOnAC) return;
            _lastIsOnAC = state.IsOnAC;
            OnPowerStateChanged?.Invoke(this, new PowerChangedEventArgs { Event = state.IsOnAC ? EnumPowerEvent.AcAttach : EnumPowerEvent.AcRemove, CurrentState = state });
        }

        public PowerStateInfo GetPowerState()
        {
            return new PowerStateInfo { IsOnAC = PowerMonitor.IsACStatus(), BatteryLevel = PowerMonitor.GetBatteryLevel() };
        }

        public EnumWinPowerPlan GetPowerPlan()
        {
            if (PowerGetActiveScheme(IntPtr.Zero, out IntPtr ptr) != 0) return EnumWinPowerPlan.Unknown;
            var guid = (Guid)Marshal.PtrToStructure(ptr, typeof(Guid));
            LocalFree(ptr);
            return Plans.FirstOrDefault(p => p.Value == guid).Key;
        }

        public void SetPowerPlan(EnumWinPowerPlan plan)
        {
            if (Plans.TryGetValue(plan, out var guid)) PowerSetActiveScheme(IntPtr.Zero, ref guid);
        }

        public void Dispose()
        {
            SystemEvents.PowerModeChanged -= OnPowerModeChanged;
            _monitor.Dispose();
        }

        [DllImport("powrprof.dll")]
        private static extern uint PowerGetActiveScheme(IntPtr userRootPowerKey, out IntPtr activePolicyGuid);

        [DllImport("powrprof.dll")]
        private static extern uint PowerSetActiveScheme(IntPtr userRootPowerKey, ref Guid schemeGuid);

        [DllImport("kernel32.dll")]
        private static extern IntPtr LocalFree(IntPtr hMem);
    }
}
