/*
 * Binds the native DLL through P/Invoke and wraps it in a disposable class. NativeMethods holds
 * the cdecl imports and the struct layouts, which must match the native side field for field.
 * AMD_RyzenMasterSDK_API passes each setter and EXPO call straight through and turns the native
 * parameter struct into a fresh CpuParameters. Dispose calls Dll_UnInit only when the _initialized
 * flag is set, and only Init sets that flag. Dispose also logs its steps to two files.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace evreNia.MBoard.Overclock.AMD
{
    internal static class NativeMethods
    {
        /// <summary>
        /// All imports below share this relative path, which includes a subfolder, whereas
        /// IsDllLoaded checks only the bare file name.
        /// </summary>
        public const string DllName = "AMD_RyzenMaster\\AMD_RyzenMasterDll.dll";

        /// <summary>
        /// Sequential layout keeps the native field order. uLength is the element count of the
        /// three arrays behind the pointers, which MapFreqData reads as doubles, doubles and one
        /// byte per core.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct EffectiveFreqDataNative
        {
            public uint uLength;
            public nint dFreq;
            public nint dCurrentFreq;
            public nint bState;
        }

        /// <summary>
        /// Dll_GetCPUParameters returns this struct by value, so field order and types here must
        /// match the native struct exactly; a shifted or resized field misreads every value after
        /// it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CPUParametersNative
        {
            public uint eMode;
            public EffectiveFreqDataNative stFreqData;
            public double dPeakCoreVoltage;
            public double dPeakCoreVoltage_1;
            public double dSocVoltage;
            public double dTemperature;
            public double dAvgCoreVoltage;
            public double dAvgCoreVoltage_1;
            public double dPeakSpeed;
            public float fPPTLimit;
            public float fPPTValue;
            public float fTDCLimit_VDD;
            public float fTDCValue_VDD;
            public float fTDCValue_VDD_1;
            public float fEDCLimit_VDD;
            public float fEDCValue_VDD;
            public float fEDCValue_VDD_1;
            public float fcHTCLimit;
            public float fFCLKP0Freq;
            public float fCCLK_Fmax;
            public float fTDCLimit_SOC;
            public float fTDCValue_SOC;
            public float fEDCLimit_SOC;
            public float fEDCValue_SOC;
            public float fVDDCR_VDD_Power;
            public float fVDDCR_SOC_Power;
        }

        /// <summary>
        /// I1 marshals the return as a one-byte bool; without it the marshaller would read a
        /// four-byte BOOL.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Dll_Init();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Dll_UnInit();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CPUParametersNative Dll_GetCPUParameters();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Dll_SetEcoMode(EcoMode mode);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int Dll_SetAutoOverclockingCPU(uint freq);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Dll_SetOverclockFreqAllCores(uint freq);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Dll_SetCurveOptimizerForAllCores(short curveOptimizerOffset);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Dll_SetVDDCR_SOC(double soc);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Dll_SetPBOScalar(bool pbo);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Dll_SetEXPOMode(byte mode);

        /// <summary>
        /// Both values come back through the ref arguments, and trained is marshalled as one byte;
        /// the returned bool is the result of the call itself.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Dll_GetEXPOMode(ref byte mode, [MarshalAs(UnmanagedType.I1)] ref bool trained);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Dll_IsEXPOProfileApplied([MarshalAs(UnmanagedType.I1)] ref bool applied);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Dll_GetEXPOProfileCount();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Dll_SetEXPOProfile(ushort index);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Dll_ApplyEXPOProfile(ushort applyFlag);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern nint GetModuleHandle(string lpModuleName);

        /// <summary>
        /// GetModuleHandle reports only a module already mapped into this process and does not load
        /// it, so this is false until the first import call has caused the DLL to load.
        /// </summary>
        internal static bool IsDllLoaded()
        {
            return GetModuleHandle("AMD_RyzenMasterDll.dll") != IntPtr.Zero;
        }
    }

    public sealed class AMD_RyzenMasterSDK_API : IDisposable
    {
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool SetDllDirectory(string lpPathName);

        private bool _initialized;
        private bool _disposed;
        private string _lastError = string.Empty;

        public string LastError => _lastError;

        /// <summary>
        /// Each RefreshCPUParameters call replaces this snapshot rather than changing it; it starts
        /// as an empty snapshot with empty arrays.
        /// </summary>
        public CpuParameters CpuParameters { get; private set; } = new CpuParameters();

        public bool IsDllLoaded => NativeMethods.IsDllLoaded();

        /// <summary>
        /// Clears LastError, stores the native init result in _initialized and echoes it to the
        /// console; if the result is false, Dispose will later skip Dll_UnInit.
        /// </summary>
        public bool Init()
        {
            _lastError = string.Empty;
            _initialized = NativeMethods.Dll_Init();
            Console.WriteLine($"Dll_Init 结果: {_initialized}");
            return _initialized;
        }

        /// <summary>
        /// Builds a new CpuParameters from one native read. The mode bits are cast to OCMode, the
        /// per-core arrays are copied out of native memory, and then the scalars are copied. The
        /// property is swapped only after both steps, so callers holding an earlier snapshot keep
        /// it unchanged.
        /// </summary>
        public CpuParameters RefreshCPUParameters()
        {
            var nativeResult = NativeMethods.Dll_GetCPUParameters();

            var managed = new CpuParameters
            {
                Mode = (OCMode)nativeResult.eMode,
            };

            MapFreqData(nativeResult.stFreqData, managed);
            MapScalarValues(nativeResult, managed);

            CpuParameters = managed;
            return managed;
        }

        /// <summary>
        /// This wrapper and those after it call the native function directly and return its result
        /// as is; SetAutoOverclockingCPU returns the native int status rather than a bool.
        /// </summary>
        public bool SetEcoMode(EcoMode mode) => NativeMethods.Dll_SetEcoMode(mode);

        public int SetAutoOverclockingCPU(uint freq) => NativeMethods.Dll_SetAutoOverclockingCPU(freq);

        public bool SetOverclockFreqAllCores(uint freq) => NativeMethods.Dll_SetOverclockFreqAllCores(freq);

        public bool SetCurveOptimizerForAllCores(short curveOptimizerOffset) => NativeMethods.Dll_SetCurveOptimizerForAllCores(curveOptimizerOffset);

        public bool SetVDDCR_SOC(double soc) => NativeMethods.Dll_SetVDDCR_SOC(soc);

        public bool SetPBOScalar(bool pbo) => NativeMethods.Dll_SetPBOScalar(pbo);

        public bool SetEXPOMode(byte mode) => NativeMethods.Dll_SetEXPOMode(mode);

        public bool GetEXPOMode(ref byte mode, ref bool trained) => NativeMethods.Dll_GetEXPOMode(ref mode, ref trained);

        public bool IsEXPOProfileApplied(ref bool applied) => NativeMethods.Dll_IsEXPOProfileApplied(ref applied);

        public int GetEXPOProfileCount() => NativeMethods.Dll_GetEXPOProfileCount();

        public bool SetEXPOProfile(ushort index) => NativeMethods.Dll_SetEXPOProfile(index);

        public bool ApplyEXPOProfile(ushort applyFlag) => NativeMethods.Dll_ApplyEXPOProfile(applyFlag);

        /// <summary>
        /// Copies up to three per-core arrays of uLength elements. A zero length leaves all three
        /// at their empty defaults, and a uLength above int.MaxValue, such as 0x80000000, casts to
        /// a negative int and also returns early. Each array is copied only if its pointer is
        /// non-null, so a missing array does not stop the others.
        /// </summary>
        private static void MapFreqData(NativeMethods.EffectiveFreqDataNative freqData, CpuParameters target)
        {
            int length = (int)freqData.uLength;

            if (length <= 0)
            {
                return;
            }

            if (freqData.dFreq != IntPtr.Zero)
            {
                target.Frequencies = new double[length];
                Marshal.Copy(freqData.dFreq, target.Frequencies, 0, length);
            }
            if (freqData.dCurrentFreq != IntPtr.Zero)
            {
                target.CurrentFrequencies = new double[length];
                Marshal.Copy(freqData.dCurrentFreq, target.CurrentFrequencies, 0, length);
            }
            if (freqData.bState != IntPtr.Zero)
            {
                // State arrives as one byte per core, and any nonzero byte becomes true, so 0x01
                // and 0xFF both mean active.
                var rawState = new byte[length];
                Marshal.Copy(freqData.bState, rawState, 0, length);
                target.CoreActive = new bool[length];
                for (int i = 0; i < length; i++)
                {
                    target.CoreActive[i] = rawState[i] != 0;
                }
            }
        }

        /// <summary>
        /// Copies the native struct field by field; the _1 variants map to the managed names with
        /// the matching suffix, such as fTDCValue_VDD_1 to TDCValue_VDD1.
        /// </summary>
        private static void MapScalarValues(NativeMethods.CPUParametersNative native, CpuParameters target)
        {
            target.PeakCoreVoltage = native.dPeakCoreVoltage;
            target.PeakCoreVoltage_1 = native.dPeakCoreVoltage_1;
            target.SocVoltage = native.dSocVoltage;
            target.Temperature = native.dTemperature;
            target.AvgCoreVoltage = native.dAvgCoreVoltage;
            target.AvgCoreVoltage_1 = native.dAvgCoreVoltage_1;
            target.PeakSpeed = native.dPeakSpeed;
            target.PPTLimit = native.fPPTLimit;
            target.PPTValue = native.fPPTValue;
            target.TDCLimit_VDD = native.fTDCLimit_VDD;
            target.TDCValue_VDD = native.fTDCValue_VDD;
            target.TDCValue_VDD1 = native.fTDCValue_VDD_1;
            target.EDCLimit_VDD = native.fEDCLimit_VDD;
            target.EDCValue_VDD = native.fEDCValue_VDD;
            target.EDCValue_VDD1 = native.fEDCValue_VDD_1;
            target.CHTCLimit = native.fcHTCLimit;
            target.FCLKP0Freq = native.fFCLKP0Freq;
            target.CCLKFmax = native.fCCLK_Fmax;
            target.TDCLimit_SOC = native.fTDCLimit_SOC;
            target.TDCValue_SOC = native.fTDCValue_SOC;
            target.EDCLimit_SOC = native.fEDCLimit_SOC;
            target.EDCValue_SOC = native.fEDCValue_SOC;
            target.VDDCR_VDDPower = native.fVDDCR_VDD_Power;
            target.VDDCR_SOCPower = native.fVDDCR_SOC_Power;
        }

        /// <summary>
        /// Repeat calls return at once through _disposed. Dll_UnInit runs only when Init returned
        /// true, and _disposed is set after it, so if Dll_UnInit throws, the object stays
        /// undisposed and a later call tries again.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            LogDispose($"Dispose 进入, _initialized={_initialized}");

            if (_initialized)
            {
                LogDispose("开始 Dll_UnInit");
                NativeMethods.Dll_UnInit();
                LogDispose("Dll_UnInit 完成");
            }

            _disposed = true;
            LogDispose("Dispose 完成");
        }

        /// <summary>
        /// Writes each line, stamped with local time to the millisecond, to a log in the
        /// application base directory and another in the temp folder. Each write swallows its own
        /// exception, so a failed write neither stops the other nor escapes Dispose.
        /// </summary>
        private static void LogDispose(string message)
        {
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}|[AMD_RyzenMasterSDK_API] {message}{Environment.NewLine}";
            try
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AMD_RyzenMasterSDK_Dispose.log"), line, System.Text.Encoding.UTF8);
            }
            catch
            {
            }
            try
            {
                File.AppendAllText(Path.Combine(Path.GetTempPath(), "AMD_RyzenMasterSDK_Dispose.log"), line, System.Text.Encoding.UTF8);
            }
            catch
            {
            }
        }
    }
}
