/*
 * Reads total CPU load, summed GPU 3D-engine load and CPU and GPU clock speeds from Windows
 * performance counters and WMI. The constructor creates every counter and searcher inside one try
 * block and swallows failures, so later fields can stay null; each getter then catches its own
 * error and reports 0. GPU counters are built again when the list is empty and are disposed on a
 * read error, so a failed read makes the next call re-enumerate instances. Dispose releases every
 * counter and searcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;

namespace evreNia.Notebook.Common.Util
{
    /// <summary>
    /// CPU和GPU 性能监控工具类 - 简化版
    /// </summary>
    [Obsolete(message:"性能太差，废弃")]
    public class CPUAndGPUUtil : IDisposable
    {
        private PerformanceCounter _cpuCounter;
        private List<PerformanceCounter> _gpuCounters = new List<PerformanceCounter>();
        private ManagementObjectSearcher _cpuFreqSearcher;
        private ManagementObjectSearcher _gpuFreqSearcher;

        public CPUAndGPUUtil()
        {
            try
            {
                // CPU使用率计数器
                _cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                // Rate counters need two samples, so this first read only sets the baseline for
                // the next GetCpuLoad.
                _cpuCounter.NextValue(); // 第一次调用通常返回0，初始化计数器

                InitializeGpuUsageCounters();

                // CPU频率查询
                _cpuFreqSearcher = new ManagementObjectSearcher("select CurrentClockSpeed from Win32_Processor");

                // GPU频率查询  
                _gpuFreqSearcher = new ManagementObjectSearcher("select CurrentClockSpeed from Win32_VideoController");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 初始化GPU使用率计数器 - 重新查找匹配实例
        /// </summary>
        private void InitializeGpuUsageCounters()
        {
            try
            {
                _gpuCounters.Clear();

                var category = new PerformanceCounterCategory("GPU Engine");

                var instanceNames = category.GetInstanceNames();

                // 寻找包含"engtype_3D"的实例，忽略pid和luid的具体值
                foreach (var instanceName in instanceNames)
                {
                    // Each matching instance is one 3D engine of one process, so several counters
                    // are usually added; each is primed here for the same reason as the CPU
                    // counter.
                    if (instanceName.Contains("engtype_3D"))
                    {
                        var counter = new PerformanceCounter("GPU Engine", "Utilization Percentage", instanceName);
                        counter.NextValue(); // 初始化
                        _gpuCounters.Add(counter);
                    }
                }
            }
            catch
            {
                // 忽略GPU使用率计数器初始化失败
            }
        }

        /// <summary>
        /// 获取CPU使用率 (0-100)
        /// </summary>
        public double GetCpuLoad()
        {
            try
            {
                // A null counter, left after a failed constructor, yields 0.
                return _cpuCounter?.NextValue() ?? 0;
            }
            catch { return 0; }
        }

        /// <summary>
        /// 获取CPU频率 (MHz)
        /// </summary>
        public uint GetCpuFrequency()
        {
            try
            {
                foreach (ManagementBaseObject obj in _cpuFreqSearcher.Get())
                {
                    // Returns the clock of the first processor reported; a null searcher or a
                    // missing value lands in the catch and gives 0.
                    return (uint)obj["CurrentClockSpeed"];
                }
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// 获取GPU使用率 - 所有3D引擎实例之和
        /// </summary>
        public double GetGpuLoad()
        {
            try
            {
                if (_gpuCounters.Count == 0)
                {
                    InitializeGpuUsageCounters();
                }

                float totalUsage = 0;
                foreach (var counter in _gpuCounters)
                {
                    totalUsage += counter.NextValue();
                }

                // Capped at 100: instances at 60 and 55 sum to 115 and report 100.
                return Math.Min(100, totalUsage);
            }
            catch
            {
                // Disposing and clearing the counters makes the next call hit the empty-list
                // branch and rebuild them from the current instance names.
                foreach (var counter in _gpuCounters)
                {
                    counter.Dispose();
                }
                _gpuCounters.Clear();
                return 0;
            }
        }

        /// <summary>
        /// 获取GPU频率 (MHz)
        /// </summary>
        public uint GetGpuFrequency()
        {
            try
            {
                foreach (ManagementBaseObject obj in _gpuFreqSearcher.Get())
                {
                    object value = obj["CurrentClockSpeed"];
                    // Controllers with no clock value are skipped, so the first one that has a
                    // value is returned.
                    if (value != null)
                    {
                        return (uint)value;
                    }
                }
            }
            catch { }
            return 0;
        }

        public void Dispose()
        {
            _cpuCounter?.Dispose();
            foreach (var counter in _gpuCounters)
            {
                counter.Dispose();
            }
            _gpuCounters.Clear();
            _cpuFreqSearcher?.Dispose();
            _gpuFreqSearcher?.Dispose();
        }
    }
}
