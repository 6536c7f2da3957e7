/*
 * Wraps static members of an Intel tuning type that it finds by reflection in the same managed
 * overclocking assembly the AMD wrapper loads. Load resolves the type and caches its methods and
 * its public static fields. Init, GetInit, monitor polling and the three tuning presets return
 * false, null or nothing until Load has succeeded, and again after Dispose. Exceptions from the
 * invoked members are swallowed. Per-core monitor data is read from a static list and copied into
 * CPU_Monitor_Data by a JSON round trip.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Timers;

namespace torveNex.App.ViewModels.HardwareControl1.Device.MBoard
{
    /// <summary>
    /// Unlike the AMD wrapper, these calls are not dispatched to a dedicated thread; they run on
    /// the caller's thread and invoke static members of nordeTiaXTU.
    /// </summary>
    public class Intel_RyzenMaster : IDisposable
    {
        /// <summary>
        /// 已加载的托管 evreNia.MBoard.Overclock.dll Assembly
        /// </summary>
        private Assembly mBoardOverclock;

        /// <summary>
        /// nordeTiaXTU 静态类型引用
        /// </summary>
        private Type nordeTiaXTUAPI;

        // ---------- 反射对象缓存 ----------
        private MethodInfo methodInit;
        private MethodInfo methodGetMonitorData;
        private MethodInfo methodSetTuningLow;
        private MethodInfo methodSetTuningMid;
        private MethodInfo methodSetTuningHigth;

        private FieldInfo fieldIsInit;
        private FieldInfo fieldCpuMonitorDataList;

        // ---------- 状态标记 ----------
        private bool loaded;
        private bool disposed;

        /// <summary>
        /// 手动加载托管 DLL（仅加载一次）
        /// </summary>
        public bool Load()
        {
            // Later calls return true without loading again.
            if (loaded) return true;

            string managedDllPath = Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                @"evreNia\MBoardOverclock\evreNia.MBoard.Overclock.dll");

            if (!File.Exists(managedDllPath)) return false;

            try
            {
                mBoardOverclock = Assembly.LoadFrom(managedDllPath);
            }
            catch
            {
                return false;
            }

            // A missing type leaves loaded false, so all later calls return their defaults.
            nordeTiaXTUAPI = mBoardOverclock.GetType("evreNia.MBoard.Overclock.Intel.nordeTiaXTU");
            if (nordeTiaXTUAPI == null) return false;

            // 缓存方法
            methodInit = nordeTiaXTUAPI.GetMethod("Init");
            methodGetMonitorData = nordeTiaXTUAPI.GetMethod("GetMonitorData");
            methodSetTuningLow = nordeTiaXTUAPI.GetMethod("SetTuningLow");
            methodSetTuningMid = nordeTiaXTUAPI.GetMethod("SetTuningMid");
            methodSetTuningHigth = nordeTiaXTUAPI.GetMethod("SetTuningHigth");

            // 缓存静态字段
            fieldIsInit = nordeTiaXTUAPI.GetField("IsInit",
                BindingFlags.Static | BindingFlags.Public);
            fieldCpuMonitorDataList = nordeTiaXTUAPI.GetField("CPU_Monitor_Data_List",
                BindingFlags.Static | BindingFlags.Public);

            loaded = true;
            return true;
        }

        /// <summary>
        /// 初始化处理器项目
        /// </summary>
        public void Init()
        {
            if (!IsReady()) return;
            try
            {
                // The target is null because the method is static. Any exception is discarded, so
                // GetInit is the only way to see whether Init worked.
                methodInit.Invoke(null, null);
            }
            catch { }
        }

        /// <summary>
        /// 获取项目是否正确初始化（静态 IsInit 属性）
        /// </summary>
        public bool GetInit()
        {
            if (!IsReady() || fieldIsInit == null) return false;
            try
            {
                // Convert.ToBoolean gives false for a null field value as well as for false.
                return Convert.ToBoolean(fieldIsInit.GetValue(null));
            }
            catch { return false; }
        }

        /// <summary>
        /// 获得核心工作平率（采样方式&成功=True&&失败=False）
        /// </summary>
        public bool GetMonitorData()
        {
            if (!IsReady()) return false;
            // true means only that the call didn't throw; the method's own return value is
            // ignored.
            return SafeInvoke(methodGetMonitorData);
        }

        /// <summary>
        /// 获得CPU_Monitor_Data数据方便调用
        /// </summary>
        public List<CPU_Monitor_Data> GetCPU_Monitor_Data()
        {
            if (!IsReady() || fieldCpuMonitorDataList == null) return null;
            try
            {
                // The cast through IEnumerable<object> works for lists of reference types. A null
                // field or any other shape gives null.
                var enumerable = fieldCpuMonitorDataList.GetValue(null) as IEnumerable<object>;
                if (enumerable == null) return null;
                // The JSON round trip copies each element into CPU_Monitor_Data by member name;
                // members with no matching field are dropped.
                string asJson = Newtonsoft.Json.JsonConvert.SerializeObject(enumerable);
                return Newtonsoft.Json.JsonConvert.DeserializeObject<List<CPU_Monitor_Data>>(asJson);
            }
            catch { return null; }
        }

        /// <summary>
        /// 调试（Low）
        /// </summary>
        public bool SetTuningLow()
        {
            if (!IsReady()) return false;
            return SafeInvoke(methodSetTuningLow);
        }

        /// <summary>
        /// 调试（Mid）
        /// </summary>
        public bool SetTuningMid()
        {
            if (!IsReady()) return false;
            return SafeInvoke(methodSetTuningMid);
        }

        /// <summary>
        /// 调试（Higth）
        /// </summary>
        public bool SetTuningHigth()
        {
            if (!IsReady()) return false;
            return SafeInvoke(methodSetTuningHigth);
        }

        /// <summary>
        /// C# 字段无析构，此方法保留以供外部统一释放调用
        /// </summary>
        public void Dispose()
        {
            // Dropping these references doesn't unload the assembly. After this IsReady is false
            // and every method returns its default.
            if (disposed) return;
            // 不再持有外部 DLL 句柄（nordeTiaXTU 是找到的静态方法，不是独立进程）
            mBoardOverclock = null;
            nordeTiaXTUAPI = null;
            methodInit = null;
            methodGetMonitorData = null;
            methodSetTuningLow = null;
            methodSetTuningMid = null;
            methodSetTuningHigth = null;
            fieldIsInit = null;
            fieldCpuMonitorDataList = null;
            disposed = true;
        }


        private bool IsReady() => loaded && !disposed;

        /// <summary>
        /// 通过反射安全调用无参方法
        /// </summary>
        private bool SafeInvoke(MethodInfo method)
        {
            // Returns true when the invocation completes without an exception, whatever the static
            // method itself returns.
            if (method == null) return false;
            try { method.Invoke(null, null); return true; }
            catch { return false; }
        }
    }

    /// <summary>
    /// CPU 单核监控数据（Core Temperature/Frequency/Voltage/Utilization）
    /// </summary>
    public class CPU_Monitor_Data
    {
        /// <summary>
        /// Filled by member name from the tuning type's static monitor list through JSON.
        /// </summary>
        public string Name;
        public decimal CoreTemperature;
        public decimal CoreFrequency;
        public decimal CoreVoltage;
        public decimal CoreUtilization;
    }
}
