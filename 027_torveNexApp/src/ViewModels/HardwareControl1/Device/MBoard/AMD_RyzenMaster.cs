/*
 * Wraps a managed overclocking assembly that is loaded at runtime by reflection, together with the
 * native AMD library it depends on, and sends every SDK call through one dedicated STA thread.
 * AmdSdkDispatcher owns that thread and a work queue. Public methods of AMD_RyzenMaster hand their
 * private ...Core work or a lambda to Run, which blocks the caller until the thread has executed
 * it and rethrows any exception there. Load must succeed before anything else does real work.
 * Until then, and after Dispose, IsReady makes the SDK calls return false, 0 or null, or do
 * nothing. Telemetry is copied out of the SDK object into CpuSnapshot by a JSON round trip.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace torveNex.App.ViewModels.HardwareControl1.Device.MBoard
{
    /// <summary>
    /// 单线程调度器：保证所有 AMD SDK 调用在同一 STA 线程执行
    /// </summary>
    internal static class AmdSdkDispatcher
    {
        /// <summary>
        /// Unbounded FIFO of work items: only Run adds to it and only the SDK thread takes from it,
        /// so calls execute one at a time in submission order.
        /// </summary>
        private static readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private static readonly Thread _sdkThread;
        /// <summary>
        /// Stays -1 until the SDK thread starts running, so no caller can match it before then and
        /// every call goes through the queue.
        /// </summary>
        private static int _sdkThreadId = -1;

        /// <summary>
        /// Runs once, on first use of the class, so the thread exists before any Run call can
        /// enqueue work.
        /// </summary>
        static AmdSdkDispatcher()
        {
            _sdkThread = new Thread(SdkThreadLoop)
            {
                IsBackground = true,
                Name = "AmdRyzenSdk"
            };
            // The apartment state has to be set before Start. The thread is a background thread,
            // so it doesn't keep the process alive at exit.
            _sdkThread.SetApartmentState(ApartmentState.STA);
            _sdkThread.Start();
        }

        private static void SdkThreadLoop()
        {
            _sdkThreadId = Thread.CurrentThread.ManagedThreadId;
            // GetConsumingEnumerable blocks while the queue is empty. It never ends here because
            // the collection is never marked complete, so the thread lives as long as the process.
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                // Keeps the loop alive if an action throws. Actions queued by Run catch their own
                // exceptions, so this only logs what escapes them.
                try { action(); }
                catch (Exception ex) { System.Diagnostics.Trace.WriteLine($"[AmdSdkDispatcher] {ex}"); }
            }
        }

        public static void Run(Action action)
        {
            if (action == null) return;
            // Runs inline when already on the SDK thread; queuing and then waiting there would
            // block the only thread that could execute the item.
            if (Thread.CurrentThread.ManagedThreadId == _sdkThreadId)
            {
                action();
                return;
            }

            Exception caught = null;
            using (var wait = new ManualResetEventSlim(false))
            {
                // The wrapper captures the exception instead of letting the loop log it, and Set
                // in finally releases the caller whether or not the action threw.
                _queue.Add(() =>
                {
                    try { action(); }
                    catch (Exception ex) { caught = ex; }
                    finally { wait.Set(); }
                });
                // Blocks the caller until the action has finished, so the using block disposes the
                // event only after Set has been called.
                wait.Wait();
            }
            // Capture(...).Throw rethrows on the calling thread and keeps the original stack
            // trace.
            if (caught != null)
                ExceptionDispatchInfo.Capture(caught).Throw();
        }

        /// <summary>
        /// Same as Run(Action), but carries the result back. result and caught are written on the
        /// SDK thread and read only after Wait returns.
        /// </summary>
        public static T Run<T>(Func<T> func)
        {
            // A null func yields default(T), which is false, 0 or null, instead of throwing.
            if (func == null) return default(T);
            if (Thread.CurrentThread.ManagedThreadId == _sdkThreadId)
                return func();

            T result = default(T);
            Exception caught = null;
            using (var wait = new ManualResetEventSlim(false))
            {
                _queue.Add(() =>
                {
                    try { result = func(); }
                    catch (Exception ex) { caught = ex; }
                    finally { wait.Set(); }
                });
                wait.Wait();
            }
            if (caught != null)
                ExceptionDispatchInfo.Capture(caught).Throw();
            return result;
        }
    }

    /// <summary>
    /// Most public methods dispatch to the SDK thread and then reach the SDK through MethodInfo
    /// objects that LoadCore cached for the single apiInstance.
    /// </summary>
    public class AMD_RyzenMaster : IDisposable
    {
        /// <summary>
        /// 最后一次 SafeInvoke 的错误消息（空串=本次成功），供日志诊断
        /// </summary>
        public string LastInvokeError { get; private set; } = string.Empty;

        // ---------- 反射对象 ----------
        private Assembly mBoardOverclock;
        private Type amdApiType;
        /// <summary>
        /// The single SDK object created by LoadCore; every cached MethodInfo is invoked on it.
        /// </summary>
        private object apiInstance;
        private MethodInfo methodInit;
        private MethodInfo methodRefreshCPU;
        private MethodInfo methodSetEcoMode;
        private MethodInfo methodSetAutoOC;
        private MethodInfo methodSetFreqAllCores;
        private MethodInfo methodSetCurveOptimizer;
        private MethodInfo methodSetVDDCR_SOC;
        private MethodInfo methodSetPBOScalar;
        private PropertyInfo propertyCpuParameters;
        private Type ecoModeType;

        /// <summary>
        /// Set only after every step of LoadCore has succeeded; together with disposed it drives
        /// IsReady.
        /// </summary>
        private bool loaded;
        private bool disposed;

        // P/Invoke 加载原生 DLL
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool SetDllDirectory(string lpPathName);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr hModule);


        /// <summary>
        /// 手动加载原生 SDK DLL（必须在第一次调用 API 方法前做）
        /// </summary>
        public bool Load()
        {
            // Runs on the SDK thread, so the native library, the assembly and the SDK object are
            // all set up on the thread that later calls them.
            return AmdSdkDispatcher.Run(() => LoadCore());
        }

        private bool LoadCore()
        {
            // Repeated calls after a successful load return true without loading again.
            if (loaded) return true;

            string managedDllPath = System.IO.Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                "evreNia", "MBoardOverclock", "evreNia.MBoard.Overclock.dll");

            // Nothing can be loaded without the managed assembly, so the method fails before it
            // touches the DLL search path.
            if (!File.Exists(managedDllPath))
            {
                System.Console.WriteLine("[Error] 找不到托管 DLL: " + managedDllPath);
                return false;
            }

            try
            {
                // ============================================
                // === 内联 P/Invoke：直接加载原生 DLL
                //    原生 DLL 位于 evreNia.MBoard.Overclock.dll 同级的
                //    子目录 AMD_RyzenMaster\ 下
                // ============================================
                string managedDir = System.IO.Path.GetDirectoryName(managedDllPath);
                // The native library is expected in an AMD_RyzenMaster subfolder next to the
                // managed assembly, e.g.
                // ...\evreNia\MBoardOverclock\AMD_RyzenMaster\AMD_RyzenMasterDll.dll.
                string nativeSubDir = System.IO.Path.Combine(managedDir, "AMD_RyzenMaster");
                string nativeDllPath = System.IO.Path.Combine(nativeSubDir, "AMD_RyzenMasterDll.dll");

                // 1) 设置 DLL 搜索路径（子目录）
                if (System.IO.Directory.Exists(nativeSubDir))
                {
                    // Adds the subfolder to the process DLL search path so that dependencies of
                    // the native library placed in that folder are found when it loads.
                    SetDllDirectory(nativeSubDir);

                    // 2) 预加载原生 DLL 到进程地址空间
                    _nativeDllHandle = LoadLibrary(nativeDllPath);
                    // A failed preload is only logged and loading carries on with the managed
                    // assembly. The handle stays zero, so Dispose has nothing to free.
                    if (_nativeDllHandle == IntPtr.Zero)
                    {
                        int err = Marshal.GetLastWin32Error();
                        System.Console.WriteLine(
                            $"[Warning] LoadLibrary 失败，错误码: 0x{err:X8}，路径: {nativeDllPath}");
                    }
                    else
                    {
                        System.Console.WriteLine("[Info] AMD_RyzenMasterDll.dll 预加载成功");
                    }
                }
                else
                {
                    System.Console.WriteLine("[Warning] 原生 DLL 目录不存在: " + nativeSubDir);
                }

                mBoardOverclock = System.Reflection.Assembly.LoadFrom(managedDllPath);
            }
            catch (Exception ex)
            {
                // Resets the search path on the failure path too, because this return skips the
                // normal reset below.
                SetDllDirectory(null); // 恢复默认 DLL 搜索路径
                System.Console.WriteLine(ex.Message);
                return false;
            }

            // 重置 DLL 搜索路径（避免影响其他模块加载）
            SetDllDirectory(null);

            // A missing API type counts as a load failure: loaded stays false and every later SDK
            // call returns its default.
            amdApiType = mBoardOverclock.GetType("evreNia.MBoard.Overclock.AMD.AMD_RyzenMasterSDK_API");
            if (amdApiType == null) { return false; }

            // 缓存方法引用
            methodInit = amdApiType.GetMethod("Init");
            methodRefreshCPU = amdApiType.GetMethod("RefreshCPUParameters");
            methodSetEcoMode = amdApiType.GetMethod("SetEcoMode");
            methodSetAutoOC = amdApiType.GetMethod("SetAutoOverclockingCPU");
            methodSetFreqAllCores = amdApiType.GetMethod("SetOverclockFreqAllCores");
            methodSetCurveOptimizer = amdApiType.GetMethod("SetCurveOptimizerForAllCores");
            methodSetVDDCR_SOC = amdApiType.GetMethod("SetVDDCR_SOC");
            methodSetPBOScalar = amdApiType.GetMethod("SetPBOScalar");
            propertyCpuParameters = amdApiType.GetProperty("CpuParameters");
            // SetEcoMode needs this to turn an int into the SDK's own enum value; if the type
            // isn't found, SetEcoMode returns false.
            ecoModeType = mBoardOverclock.GetType("evreNia.MBoard.Overclock.AMD.EcoMode");

            // 缓存EXPO相关方法引用
            methodSetEXPOMode = amdApiType.GetMethod("SetEXPOMode");
            methodGetEXPOMode = amdApiType.GetMethod("GetEXPOMode");
            methodIsEXPOProfileApplied = amdApiType.GetMethod("IsEXPOProfileApplied");
            methodGetEXPOProfileCount = amdApiType.GetMethod("GetEXPOProfileCount");
            methodSetEXPOProfile = amdApiType.GetMethod("SetEXPOProfile");
            methodApplyEXPOProfile = amdApiType.GetMethod("ApplyEXPOProfile");

            try
            {
                // Needs a public parameterless constructor on the SDK type. Any failure here
                // leaves loaded false.
                apiInstance = Activator.CreateInstance(amdApiType);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return false;
            }

            // Set last, so IsReady is true only when the assembly, the type and the instance all
            // exist.
            loaded = true;
            return true;
        }

        /// <summary>
        /// 原生 DLL 句柄（预加载产物）
        /// </summary>
        private IntPtr _nativeDllHandle = IntPtr.Zero;

        // ---------- EXPO 反射方法缓存 ----------
        private MethodInfo methodSetEXPOMode;
        private MethodInfo methodGetEXPOMode;
        private MethodInfo methodIsEXPOProfileApplied;
        private MethodInfo methodGetEXPOProfileCount;
        private MethodInfo methodSetEXPOProfile;
        private MethodInfo methodApplyEXPOProfile;

        /// <summary>
        /// AMD SDK 原生初始化（驱动探测等）。
        /// 调用会被调度到 SDK 专用 STA 线程执行。
        /// </summary>
        public void Init()
        {
            // Does nothing until Load has succeeded. The outcome is read back through GetInit.
            AmdSdkDispatcher.Run(() => InitCore());
        }

        /// <summary>
        /// 标记SDK是否已完成初始化（AMD_RyzenMasterSDK_API::Init 是否返回成功）
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// SafeInvoke returns false when Init is missing, throws or itself returns false, so each
        /// of these cases leaves _isInitialized false.
        /// </summary>
        private void InitCore()
        {
            if (!IsReady()) return;
            // AMD_RyzenMasterSDK_API::Init 返回 bool，成功时记录状态
            _isInitialized = SafeInvoke<bool>(methodInit);
        }

        /// <summary>
        /// 是否已完成初始化（等效于 Init() 返回 true）
        /// </summary>
        public bool GetInit()
        {
            // Reads the flag on the SDK thread, the same thread on which InitCore wrote it.
            return AmdSdkDispatcher.Run(() => _isInitialized);
        }

        /// <summary>
        /// API DLL 是否已加载完成
        /// </summary>
        public bool IsDllLoaded => AmdSdkDispatcher.Run(() =>
        {
            if (!IsReady()) return false;
            // Looks the property up on every call. A missing property and a null value both give
            // false.
            return (bool?)amdApiType?.GetProperty("IsDllLoaded")?.GetValue(apiInstance) ?? false;
        });

        /// <summary>
        /// 刷新 AMD CPU 模块，更新温度/电压/频率
        /// </summary>
        /// <returns></returns>
        public CpuSnapshot RefreshCPUParameters()
        {
            return AmdSdkDispatcher.Run(() => RefreshCPUParametersCore());
        }

        private CpuSnapshot RefreshCPUParametersCore()
        {
            if (!IsReady()) return null;
            try
            {
                // A failed refresh is only logged. The snapshot below is still read, so the caller
                // gets whatever values the SDK object last held.
                methodRefreshCPU.Invoke(apiInstance, null);
            }
            catch (System.Reflection.TargetInvocationException tie)
            {
                // Reflection wraps the SDK's exception in TargetInvocationException; the inner
                // exception carries the real type and message.
                var inner = tie.InnerException ?? tie;
                System.Diagnostics.Trace.WriteLine($"[AMD_RyzenMaster] RefreshCPUParameters: {inner.GetType().Name} - {inner.Message}");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"[AMD_RyzenMaster] RefreshCPUParameters: {ex.GetType().Name} - {ex.Message}");
            }
            // Calls the Core version directly because this code already runs on the SDK thread.
            return GetCPUParametersCore();
        }
        /// <summary>
        /// 打包当前 SDK 遥测快照（频率/电压/温度/功耗/ECO/Auto OC）。
        /// 对应 SDK 的 CpuParameters 属性，无返回值检查。
        /// </summary>
        public CpuSnapshot SnapshotCPU() => GetCPUParameters();
        /// <summary>
        /// 读取当前 SDK 温度/电压/频率快照
        /// </summary>
        /// <returns></returns>
        public CpuSnapshot GetCPUParameters()
        {
            return AmdSdkDispatcher.Run(() => GetCPUParametersCore());
        }

        private CpuSnapshot GetCPUParametersCore()
        {
            if (!IsReady()) return null;
            try
            {
                // A missing CpuParameters property and a null value both produce a null snapshot.
                object snapObj = propertyCpuParameters?.GetValue(apiInstance);
                if (snapObj == null) return null;
                // The JSON round trip copies members into CpuSnapshot by name. SDK members with no
                // matching field are dropped, and fields with no match keep their defaults.
                string json = JsonConvert.SerializeObject(snapObj);
                return JsonConvert.DeserializeObject<CpuSnapshot>(json);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"[AMD_RyzenMaster] GetCPUParameters: {ex.GetType().Name} - {ex.Message}");
                return null;
            }
        }

        public bool SetEcoMode(int mode)
        {
            // Enum.ToObject gives the argument the SDK's enum type. The int is not range-checked,
            // so e.g. 7 passes through even if the enum defines no value 7.
            return AmdSdkDispatcher.Run(() =>
                IsReady() && ecoModeType != null
                    ? SafeInvoke<bool>(methodSetEcoMode, Enum.ToObject(ecoModeType, mode))
                    : false);
        }

        /// <summary>
        /// 开启 Auto OC（AutoDetect）
        /// </summary>
        public bool SetAutoOverclockingCPU(uint freq)
        {
            // The SDK reports success as 0 here. SafeInvoke also returns 0 when the call fails, so
            // an empty LastInvokeError is required too; a thrown exception gives 0 with a
            // non-empty error, and the result is false.
            return AmdSdkDispatcher.Run(() =>
                IsReady() ? SafeInvoke<int>(methodSetAutoOC, freq) == 0 && LastInvokeError.Length == 0 : false);
        }

        /// <summary>
        /// 手动设置全核频率（MHz）
        /// </summary>
        public bool SetOverclockFreqAllCores(uint freq)
        {
            // Success is whatever bool the SDK returns; a missing method or an exception gives
            // false.
            return AmdSdkDispatcher.Run(() =>
                IsReady() ? SafeInvoke<bool>(methodSetFreqAllCores, freq) : false);
        }

        public bool SetCurveOptimizerForAllCores(short offset)
        {
            return AmdSdkDispatcher.Run(() =>
                IsReady() ? SafeInvoke<bool>(methodSetCurveOptimizer, offset) : false);
        }

        public bool SetVDDCR_SOC(double soc)
        {
            return AmdSdkDispatcher.Run(() =>
                IsReady() ? SafeInvoke<bool>(methodSetVDDCR_SOC, soc) : false);
        }

        public bool SetPBOScalar(bool pbo)
        {
            return AmdSdkDispatcher.Run(() =>
                IsReady() ? SafeInvoke<bool>(methodSetPBOScalar, pbo) : false);
        }

        /// <summary>
        /// 获取当前 EXPO 配置
        /// </summary>
        public bool GetEXPOMode(ref byte mode, ref bool trained)
        {
            // A lambda can't capture ref parameters, so the values are copied into one-element
            // arrays that the SDK thread can read and write.
            byte[] modeBox = { mode };
            bool[] trainedBox = { trained };
            bool ret = AmdSdkDispatcher.Run(() =>
            {
                if (!IsReady()) return false;
                // MethodInfo.Invoke writes by-ref outputs back into the args array, which is why
                // the values are read back from nativeArgs after the call.
                var nativeArgs = new object[] { modeBox[0], trainedBox[0] };
                bool r = SafeInvoke<bool>(methodGetEXPOMode, nativeArgs);
                // If the call failed before the SDK wrote anything, the input values come back
                // unchanged.
                modeBox[0] = (byte)nativeArgs[0];
                trainedBox[0] = (bool)nativeArgs[1];
                return r;
            });
            // Copies the results into the caller's ref variables only after Run has returned.
            mode = modeBox[0];
            trained = trainedBox[0];
            return ret;
        }

        /// <summary>
        /// 获取 EXPO 设置状态
        /// </summary>
        public bool IsEXPOProfileApplied(ref bool applied)
        {
            // Same boxing pattern as GetEXPOMode, here for the single ref bool.
            bool[] appliedBox = { applied };
            bool ret = AmdSdkDispatcher.Run(() =>
            {
                if (!IsReady()) return false;
                var nativeArgs = new object[] { appliedBox[0] };
                bool r = SafeInvoke<bool>(methodIsEXPOProfileApplied, nativeArgs);
                appliedBox[0] = (bool)nativeArgs[0];
                return r;
            });
            applied = appliedBox[0];
            return ret;
        }

        /// <summary>
        /// 获取当前 EXPO 配置数量
        /// </summary>
        public int GetEXPOProfileCount()
        {
            // A result of 0 also covers a failed call or an SDK that isn't ready, not only a count
            // of zero profiles.
            return AmdSdkDispatcher.Run(() =>
                IsReady() ? SafeInvoke<int>(methodGetEXPOProfileCount) : 0);
        }

        /// <summary>
        /// 设置当前 EXPO 频率模式
        /// </summary>
        public bool SetEXPOMode(byte mode)
        {
            return AmdSdkDispatcher.Run(() =>
                IsReady() ? SafeInvoke<bool>(methodSetEXPOMode, mode) : false);
        }

        /// <summary>
        /// 设置 EXPO 配置值（需配合 ApplyEXPOProfile 才生效）
        /// </summary>
        public bool SetEXPOProfile(ushort index)
        {
            return AmdSdkDispatcher.Run(() =>
                IsReady() ? SafeInvoke<bool>(methodSetEXPOProfile, index) : false);
        }

        /// <summary>
        /// 应用 EXPO 配置值
        /// </summary>
        public bool ApplyEXPOProfile(ushort applyFlag)
        {
            return AmdSdkDispatcher.Run(() =>
                IsReady() ? SafeInvoke<bool>(methodApplyEXPOProfile, applyFlag) : false);
        }

        /// <summary>
        /// 释放 SDK 实例与原生 DLL 句柄
        /// </summary>
        public void Dispose()
        {
            // Runs on the SDK thread, so teardown can't overlap a queued call.
            AmdSdkDispatcher.Run(() => DisposeCore());
        }

        private void DisposeCore()
        {
            // Second and later calls do nothing.
            if (disposed) return;
            (apiInstance as IDisposable)?.Dispose();

            // 释放原生 DLL 句柄
            if (_nativeDllHandle != IntPtr.Zero)
            {
                // Freed only after the SDK object above has been disposed, so the object's
                // teardown runs while the library is still loaded.
                FreeLibrary(_nativeDllHandle);
                _nativeDllHandle = IntPtr.Zero;
            }

            // From here on IsReady is false, so every SDK method returns its default without
            // touching the SDK.
            disposed = true;
        }

        // ---------- 内部辅助 ----------
        private bool IsReady() => loaded && !disposed;

        /// <summary>
        /// 安全地通过反射调用 MethodInfo，方法不存在或调用失败时返回默认值
        /// </summary>
        private T SafeInvoke<T>(MethodInfo method, params object[] args)
        {
            // A missing method records its own error text, which lets callers such as
            // SetAutoOverclockingCPU tell a failure from a real default value.
            if (method == null) { LastInvokeError = "MethodInfo 为 null"; return default(T); }
            try
            {
                // Cleared before each call so that the message always describes the latest
                // invocation.
                LastInvokeError = string.Empty;
                // A return value that can't be cast to T, such as null for a bool, throws here and
                // is handled by the general catch below.
                return (T)method.Invoke(apiInstance, args);
            }
            catch (System.Reflection.TargetInvocationException tie)
            {
                // 反射调用时原始异常被 TargetInvocationException 包裹，解包输出详情
                LastInvokeError = $"{method.Name}: {(tie.InnerException ?? tie).GetType().Name} - {(tie.InnerException ?? tie).Message}";
                System.Diagnostics.Trace.WriteLine($"[AMD_RyzenMaster] {LastInvokeError}");
                return default(T);
            }
            catch (Exception ex)
            {
                LastInvokeError = $"{method.Name}: {ex.GetType().Name} - {ex.Message}";
                System.Diagnostics.Trace.WriteLine($"[AMD_RyzenMaster] {LastInvokeError}");
                return default(T);
            }
        }
    }

    /// <summary>
/// SDK CpuParameters 快照模型（对应 SDK_CPU_Parameters 结构体）
/// </summary>
public class CpuSnapshot
{
    /// <summary>
    /// Filled by name from the SDK's CpuParameters object through JSON, so renaming a field here
    /// changes which SDK member feeds it.
    /// </summary>
    public uint Mode;
    public double[] Frequencies;
    public double[] CurrentFrequencies;
    public bool[] CoreActive;
    
    public double PeakCoreVoltage;
    public double PeakCoreVoltage_1;
    public double SocVoltage;
    public double Temperature;
    public double AvgCoreVoltage;
    public double AvgCoreVoltage_1;
    public double PeakSpeed;
    
    // 功耗/电流限制
    public float PPTLimit;
    public float PPTValue;
    public float TDCLimit_VDD;
    public float TDCValue_VDD;
    public float TDCValue_VDD1;
    public float EDCLimit_VDD;
    public float EDCValue_VDD;
    public float EDCValue_VDD1;
    public float CHTCLimit;
    public float FCLKP0Freq;
    public float CCLKFmax;
    public float TDCLimit_SOC;
    public float TDCValue_SOC;
    public float EDCLimit_SOC;
    public float EDCValue_SOC;
    public float VDDCR_VDDPower;
    public float VDDCR_SOCPower;
}
}
