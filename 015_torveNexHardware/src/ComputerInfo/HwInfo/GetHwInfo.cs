/*
 * Holds plain data records for a computer's hardware: memory modules, display chips, disks and
 * monitors, plus a whole-computer record that keeps lists of each. HWrapper wraps the native HWAPI
 * entry points behind one single-slot semaphore, so only one of its methods runs at a time. Init
 * must succeed before GetXml, ParseSensors and GetSensorCount return real data; until then they
 * return an empty string or zero. Text comes back from native code as a pointer, is copied into a
 * managed ANSI string, and is then handed to HWAPI.FreePtr. DeInit clears the initialized state,
 * and Dispose runs DeInit once.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;

namespace torveNex.Hardware.ComputerInfo.HwInfo
{
    /// <summary>
    /// 内存硬件信息
    /// </summary>
    public class HWDRAMInfo
    {
        //1、内存条数量
        public int HW_Mem_Index;
        //2、内存空间大小（MB）
        public string HW_Mem_Size;
        //3、品牌
        public string HW_Mem_Brand;
        //4、内存型号
        public string HW_Mem_PN;
        //5、频率
        public string HW_Mem_FreqInfo;
        //6、内存类型
        public string HW_Mem_DDRType;
    }

    /// <summary>
    /// 显示核心芯片硬件信息
    /// </summary>
    public class HWGCardInfo
    {
        //1、显示核心顺序
        public int HW_GCard_Index;
        //2、显卡名称
        public string HW_GCard_Name;
        //3、硬件ID
        public string HW_GCard_HardwareID;
        //4、显存大小
        public string HW_GCard_MemoryInfo;
        //5、驱动版本
        public string HW_GCard_DriverInfo;
        //6、显卡核心型号
        public string HW_GCard_Chipset;
        //7、厂商ID
        public uint HW_GCard_SSID;
        //8、核心显卡类型“集显”或者是“独立显卡”
        public string HW_GCard_GPUType;
        //9、支持CUDA
        public string HW_GCard_CUDA;
    }

    /// <summary>
    /// 磁盘硬件信息
    /// </summary>
    public class HWDiskInfo
    {
        //1、磁盘顺序
        public int HW_Disk_Index;
        //2、磁盘名称
        public string HW_Disk_Name;
        //3、垃圾清理机信息（适用于SSD）
        public string HW_Disk_Life;
        //4、磁盘大小单位（GB）
        public string HW_Disk_Size;
        //5、存储类型
        public string HW_Disk_Type;
        //6、磁盘版本
        public string HW_Disk_Version;
    }

    /// <summary>
    /// 显示器硬件信息
    /// </summary>
    public class HWMonitorInfo
    {
        //显示器顺序
        public int HW_Monitor_Index;
        //1、厂商代码
        public string HW_Monitor_Manuf;
        //2、显示器信息
        public string HW_Monitor_Name;
        //3、制造商
        public string HW_Monitor_Nanufacturere;
        //4、序列号
        public string HW_Monitor_SN;
        //5、名字二
        public string HW_Monitor_Name_2;
        //6、尺寸长
        public string HW_Monitor_Size_Length;
        //7、尺寸宽
        public string HW_Monitor_Size_Width;
    }

    /// <summary>
    /// 下面開始為電腦詳細硬體絕對資訊值
    /// </summary>
    public class HWComputerInfo
    {
        #region Windows操作系统
        public string HW_OS;
        public string HW_PCType;
        public string HW_PCName;
        #endregion

        #region CPU硬件信息
        /// <summary>
        /// The CPU values are stored as plain strings, so their units and format are set by
        /// whatever code fills them.
        /// </summary>
        public string HW_CPU_Name;
        //獲取CPU編號
        public string HW_CPU_Code;
        public string HW_CPU_CoreNum;
        public string HW_CPU_ThreadNum;
        public string HW_CPU_BaseFreq;
        public string HW_CPU_TurboFreq;
        public string HW_CPU_TDP;
        public string HW_CPU_L3;
        public string HW_CPU_NM;
        #endregion

        #region 主板硬件信息
        /// <summary>
        /// The motherboard and BIOS values are also free-form strings, with no parsing or
        /// validation here.
        /// </summary>
        public string HW_MB_Name;
        public string HW_MB_Brand;
        public string HW_MB_BIOSTime;
        public string HW_MB_BIOSVersion;
        public string HW_MB_ChipSet;
        public string HW_MB_Version;
        #endregion

        #region 内存硬件信息
        //1、内存大小
        public string HW_DRAM_Size;

        //2、通道数量
        public string HW_DRAM_Channels;
        //IC Vendor and Chip 颗粒料号，厂商 P8P15=252 （注：P8P15=225 是第一通道得第一颗DRAM颗粒料号）
        //3、内存颗粒
        public string HW_DRAM_Timings;

        //5、内存频率
        public string HW_DRAM_Freq;

        //内存列表
        public List<HWDRAMInfo> HW_DRAMList = new List<HWDRAMInfo> { };

        #endregion

        #region 显卡硬件信息
        /// <summary>
        /// Each list is created along with its record, so callers can Add items without a null
        /// check; ordering is carried by each item's own Index field.
        /// </summary>
        public List<HWGCardInfo> HW_GCardList = new List<HWGCardInfo> { };
        #endregion

        #region 硬盘硬件信息
        //IG_HW_DiskSmartData 磁盘指标
        public List<HWDiskInfo> HW_DiskList = new List<HWDiskInfo> { };
        #endregion

        #region 显示器硬件信息
        /// <summary>
        /// The list starts empty; it is filled one HWMonitorInfo per monitor by code outside this
        /// class.
        /// </summary>
        public List<HWMonitorInfo> HW_MonitorList = new List<HWMonitorInfo> { };
        #endregion
    }

    /// <summary>
    /// These are chassis-kind constants; the member NotBook holds the text "Notebook".
    /// </summary>
    public class HW_PCCaseType
    {
        public const string NotBook = "Notebook";
        public const string Desktop = "Desktop";
    }


    public class HWrapper : IDisposable
    {
        /// <summary>
        /// The semaphore has a count of one, so calls into the native API from different threads
        /// never overlap, even across different wrapper methods.
        /// </summary>
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);
        private bool _disposed;
        /// <summary>
        /// This flag is set only from the result of HWAPI.Init and cleared only by DeInit.
        /// </summary>
        private bool _initialized;

        public bool Initialized => _initialized;

        /// <summary>
        /// 初始化API
        /// </summary>
        public bool Init()
        {
            _lock.Wait();
            try
            {
                // Calling Init again returns true without a second native Init.
                if (_initialized)
                {
                    return true;
                }

                // If the native Init returns false, the flag stays false, so a later Init call
                // tries again.
                _initialized = HWAPI.Init();
                return _initialized;
            }
            finally
            {
                // The semaphore is released in finally, so an exception from native code cannot
                // leave it held and block every later call.
                _lock.Release();
            }
        }

        /// <summary>
        /// 獲取XML
        /// </summary>
        public string GetXml()
        {
            _lock.Wait();
            IntPtr ptr = IntPtr.Zero;
            try
            {
                // Before Init, or after DeInit, this returns an empty string without calling
                // native code.
                if (!_initialized)
                {
                    return string.Empty;
                }

                ptr = HWAPI.GetXml();
                // A null pointer from the native call is treated as "no data" and gives an empty
                // string.
                if (ptr == IntPtr.Zero)
                {
                    return string.Empty;
                }

                // The return value is computed before finally runs, so the text is already copied
                // when the pointer is freed.
                return Marshal.PtrToStringAnsi(ptr);
            }
            finally
            {
                // The pointer is freed on every path where one was obtained, including when the
                // string conversion throws.
                if (ptr != IntPtr.Zero)
                {
                    HWAPI.FreePtr(ptr);
                }
                _lock.Release();
            }
        }

        public int GetSensorCount()
        {
            _lock.Wait();
            try
            {
                if (!_initialized)
                {
                    // A result of 0 covers both "not initialized" and a real sensor count of zero.
                    return 0;
                }

                return HWAPI.GetSensorCount();
            }
            finally
            {
                _lock.Release();
            }
        }

        /// <summary>
        /// 獲取JSON
        /// </summary>
        public string ParseSensors()
        {
            _lock.Wait();
            IntPtr ptr = IntPtr.Zero;
            try
            {
                if (!_initialized)
                {
                    return string.Empty;
                }

                // This follows the same pointer pattern as GetXml: copy the string, then free it
                // in finally.
                ptr = HWAPI.ParseSensors();
                if (ptr == IntPtr.Zero)
                {
                    return string.Empty;
                }

                return Marshal.PtrToStringAnsi(ptr);
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                {
                    HWAPI.FreePtr(ptr);
                }
                _lock.Release();
            }
        }

        /// <summary>
        /// 注销API
        /// </summary>
        public void DeInit()
        {
            _lock.Wait();
            try
            {
                // The native DeInit runs at most once per successful Init; calls while
                // uninitialized do nothing.
                if (_initialized)
                {
                    HWAPI.DeInit();
                    _initialized = false;
                }
            }
            finally
            {
                _lock.Release();
            }
        }

        /// <summary>
        /// Dispose takes the semaphore. It calls the native DeInit whenever the wrapper is
        /// still initialized. It clears the initialized flag, and the disposed flag stops a
        /// second call from deinitializing twice.
        /// </summary>
        public void Dispose()
        {
            // A repeated Dispose returns here, so the semaphore is disposed only once.
            if (_disposed)
            {
                return;
            }
            _disposed = true;

            // DeInit must run before the semaphore is disposed, because DeInit waits on it.
            DeInit();
            // After this, calling any other member throws ObjectDisposedException from the
            // semaphore's Wait.
            _lock.Dispose();
        }
    }
}
