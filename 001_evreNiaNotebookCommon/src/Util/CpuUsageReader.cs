/*
 * Reads total CPU usage and, where the system exposes one, a processor frequency counter. Both
 * read methods share one priming flag, so whichever runs first takes the throwaway first sample:
 * the async form then waits one second and returns a real reading, while the sync form returns
 * zeros for that call. FrequencyMhz is null when neither frequency counter could be created.
 */
using evreNia.Notebook.Contracts.Model;
using System;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Threading;
using System.Threading.Tasks;

namespace evreNia.Notebook.Common.Util
{
    /// <summary>
    /// CPU 使用率和频率读取工具
    /// 频率指标包括“处理器频率”（Processor Frequency）与“实际频率”（Actual Frequency）
    /// </summary>
    public sealed class CpuUsageReader : IDisposable
    {
        private readonly PerformanceCounter _cpuCounter =
            new PerformanceCounter("Processor", "% Processor Time", "_Total");

        private readonly PerformanceCounter _frequencyCounter = CreateFrequencyCounter();
        private bool _isPrimed;

        /// <summary>
        /// 异步获取 CPU 使用率和频率
        /// </summary>
        public async Task<CpuUsageSnapshot> GetSnapshotAsync(CancellationToken cancellationToken = default)
        {
            // 第一次会默认 NextValue() 返回 0… 所以需要预热
            if (!_isPrimed)
            {
                _cpuCounter.NextValue();
                _isPrimed = true;
                // If the token is cancelled the delay throws, but priming is already recorded, so
                // the next call reads straight away.
                await Task.Delay(TimeSpan.FromSeconds(1), cancellationToken);
            }
            float cpuUsage = _cpuCounter.NextValue();
            float? frequency = _frequencyCounter?.NextValue();
            return new CpuUsageSnapshot { UsagePercent = cpuUsage, FrequencyMhz = frequency };
        }

        /// <summary>
        /// 获取 CPU 使用率和频率
        /// </summary>
        public CpuUsageSnapshot GetSnapshot()
        {
            if (!_isPrimed)
            {
                _cpuCounter.NextValue();
                _isPrimed = true;

                // Frequency here is 0, not null, even when no frequency counter exists.
                return new CpuUsageSnapshot { UsagePercent = 0, FrequencyMhz = 0 };
            }
            float cpuUsage = _cpuCounter.NextValue();
            float? frequency = _frequencyCounter?.NextValue();
            return new CpuUsageSnapshot { UsagePercent = cpuUsage, FrequencyMhz = frequency };
        }

        /// <summary>
        /// dispose
        /// </summary>
        public void Dispose()
        {
            _cpuCounter.Dispose();
            _frequencyCounter?.Dispose();
        }

        private static PerformanceCounter CreateFrequencyCounter()
        {
            // Tried in order; the first name whose counter can be constructed is used, e.g.
            // "Actual Frequency" only when "Processor Frequency" throws.
            var counterCandidates = new[] { "Processor Frequency", "Actual Frequency" };
            foreach (var counterName in counterCandidates)
            {
                try
                {
                    return new PerformanceCounter("Processor Information", counterName, "_Total");
                }
                catch
                {
                    // 尝试下一个候选项。如果计数器不可用，则某些系统不会公开这两个计数器。
                }
            }

            // Null leaves every later snapshot's frequency null through the null-conditional
            // reads.
            return null;
        }
    }
}
