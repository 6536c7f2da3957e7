/*
 * Declares the Powrprof.dll entry points, constants and callback shape that let managed code
 * register a callback for system suspend and resume broadcasts and later unregister it.
 */
using System;
using System.Runtime.InteropServices;

namespace evreNia.Notebook.Common.Util.Power
{
    internal static class NativePowerInterop
    {
        internal const uint DeviceNotifyCallback = 0x00000002;
        internal const uint ErrorSuccess = 0;
        internal const int PbtApmSuspend = 0x0004;
        internal const int PbtApmResumeSuspend = 0x0007;

        internal struct DeviceNotifySubscribeParameters
        {
            internal DeviceNotifyCallbackRoutine Callback;
            internal IntPtr Context;
        }

        /// <summary>
        /// StdCall matches the native callback convention; any delegate instance handed to native
        /// code must stay referenced while the registration lives, or the garbage collector may
        /// reclaim it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate uint DeviceNotifyCallbackRoutine(IntPtr context, uint type, IntPtr setting);

        [DllImport("Powrprof.dll", SetLastError = true)]
        internal static extern uint PowerRegisterSuspendResumeNotification(
            uint flags,
            ref DeviceNotifySubscribeParameters recipient,
            out IntPtr registrationHandle);

        [DllImport("Powrprof.dll", SetLastError = true)]
        internal static extern uint PowerUnregisterSuspendResumeNotification(IntPtr registrationHandle);
    }
}
