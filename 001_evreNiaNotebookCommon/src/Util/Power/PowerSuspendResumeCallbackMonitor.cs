/*
 * Turns system suspend and resume broadcasts into PowerEventOccurred events that carry the current
 * AC and battery state read from PowerMonitor. Start registers OnDeviceNotifyCallback with the OS
 * through NativePowerInterop, Stop unregisters it, and Dispose just calls Stop. _started turns
 * repeated Start or Stop calls into no-ops. When registration fails, Start throws and leaves
 * _started false, so Start can be called again.
 */
using System;
using System.Runtime.InteropServices;
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Contracts.Model;

namespace evreNia.Notebook.Common.Util.Power
{
    internal sealed class PowerSuspendResumeCallbackMonitor : IDisposable
    {
        public event EventHandler<PowerChangedEventArgs> PowerEventOccurred;
        private IntPtr _registrationHandle;
        private bool _started;
        /// <summary>
        /// Kept in a field so the delegate passed to native code is not garbage-collected while
        /// registered; Stop drops it only after unregistering.
        /// </summary>
        private NativePowerInterop.DeviceNotifyCallbackRoutine _callback;
        private NativePowerInterop.DeviceNotifySubscribeParameters _subscribeParams;

        public void Start()
        {
            if (_started)
            {
                return;
            }

            _callback = OnDeviceNotifyCallback;
            _subscribeParams = new NativePowerInterop.DeviceNotifySubscribeParameters
            {
                Callback = _callback,
                Context = IntPtr.Zero
            };

            var result = NativePowerInterop.PowerRegisterSuspendResumeNotification(
                NativePowerInterop.DeviceNotifyCallback,
                ref _subscribeParams,
                out _registrationHandle);

            // A non-success return and a zero handle both count as failure; the Win32 error is
            // readable because the import sets SetLastError.
            if (result != NativePowerInterop.ErrorSuccess || _registrationHandle == IntPtr.Zero)
            {
                throw new InvalidOperationException(
                    $"PowerRegisterSuspendResumeNotification 失败，Win32={Marshal.GetLastWin32Error()}");
            }

            _started = true;
        }

        public void Stop()
        {
            if (!_started)
            {
                return;
            }

            if (_registrationHandle != IntPtr.Zero)
            {
                NativePowerInterop.PowerUnregisterSuspendResumeNotification(_registrationHandle);
                _registrationHandle = IntPtr.Zero;
            }

            _callback = null;
            _started = false;
        }

        private uint OnDeviceNotifyCallback(IntPtr context, uint type, IntPtr setting)
        {
            // Only the suspend and resume-from-suspend broadcast types map to events; every other
            // type leaves powerEvent at None, raises nothing and still returns success.
            var eventType = unchecked((int)type);
            var powerEvent = EnumPowerEvent.None;
            if (eventType == NativePowerInterop.PbtApmSuspend)
            {
                powerEvent = EnumPowerEvent.Suspend;
            }
            else if (eventType == NativePowerInterop.PbtApmResumeSuspend)
            {
                powerEvent = EnumPowerEvent.Resume;
            }

            if (powerEvent != EnumPowerEvent.None)
            {
                PowerEventOccurred?.Invoke(this, new PowerChangedEventArgs
                {
                    Event = powerEvent,
                    CurrentState = new PowerStateInfo
                    {
                        IsOnAC = PowerMonitor.IsACStatus(),
                        BatteryLevel = PowerMonitor.GetBatteryLevel()
                    }
                });
            }

            return NativePowerInterop.ErrorSuccess;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
