/*
 * Periodically enumerates processes and publishes their memory use and CCD status through the
 * ProcessesUpdated event. A timer tick or a direct RefreshProcesses call sets a pending flag and
 * starts at most one background worker. That worker repeats passes until no request arrived during
 * the last one. Each pass first sends a full list with unresolved statuses, then reads affinity
 * masks in batches of 20, whitelisted and larger processes first, and sends each batch as a
 * partial update. Start supplies the CCD list and whitelist, which can be swapped while running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace evreNia.AMDX3DCCD
{
    public class ProcessMonitorService : IDisposable
    {
        private System.Timers.Timer _timer;
        private List<CcdInfo> _ccds;
        /// <summary>
        /// BuildQuickSnapshots looks up each process name here after lower-casing it.
        /// </summary>
        private HashSet<string> _whitelistNames;
        private bool _isRunning;
        private bool _isDisposed;
        /// <summary>
        /// Every refresh request sets this to 1, and the worker clears it at the start of a pass; a
        /// 1 seen after a pass means another pass is owed.
        /// </summary>
        private int _refreshPending;
        /// <summary>
        /// Holds 1 while a worker task runs; the compare-exchange in RefreshProcesses lets only one
        /// caller start a worker.
        /// </summary>
        private int _workerRunning;
        /// <summary>
        /// With batches of 20, the batches at 0 and 20 are published back to back, and a yield
        /// follows the batches at 40, 60 and so on.
        /// </summary>
        private const int PriorityResolveCount = 40;
        private const int DetailBatchSize = 20;
        
        /// <summary>
        /// Always raised from the background worker, never on the thread that called Start or
        /// RefreshProcesses.
        /// </summary>
        public event Action<ProcessMonitorUpdate> ProcessesUpdated;
        
        public void Start(int intervalMs, List<CcdInfo> ccds, HashSet<string> whitelistNames)
        {
            _ccds = ccds;
            _whitelistNames = whitelistNames;

            // The timer is created once and reused, so a later Start only changes the interval and
            // the shared lists.
            if (_timer == null)
            {
                _timer = new System.Timers.Timer(intervalMs);
                _timer.Elapsed += OnTimerElapsed;
            }
            else
            {
                _timer.Interval = intervalMs;
            }

            _isRunning = true;
            _timer.Start();
            // An immediate refresh makes the first list appear without waiting a full interval.
            RefreshProcesses();
        }

        public void Stop()
        {
            // Stopping ends the timer ticks only: a pass in progress still finishes and publishes,
            // and a direct RefreshProcesses call still works.
            _isRunning = false;
            if (_timer != null)
            {
                _timer.Stop();
            }
        }

        public void RefreshProcesses()
        {
            if (_isDisposed)
            {
                return;
            }

            // The pending flag is set before trying to claim the worker, so a worker that is
            // running will see it and run another pass.
            Interlocked.Exchange(ref _refreshPending, 1);
            if (Interlocked.CompareExchange(ref _workerRunning, 1, 0) == 0)
            {
                // Only the caller that moved _workerRunning from 0 to 1 starts a worker.
                Task.Run(ProcessRefreshLoopAsync);
            }
        }
        
        /// <summary>
        /// 更新白名单（实时更新）
        /// </summary>
        public void UpdateWhitelist(HashSet<string> whitelistNames)
        {
            // Each pass copies the set, so a new whitelist takes effect from the next pass.
            _whitelistNames = whitelistNames;
        }

        /// <summary>
        /// 更新CCD信息
        /// </summary>
        public void UpdateCcds(List<CcdInfo> ccds)
        {
            // Read once at the start of each pass, so a pass in progress keeps the previous list.
            _ccds = ccds;
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (_isRunning)
            {
                RefreshProcesses();
            }
        }

        private async Task ProcessRefreshLoopAsync()
        {
            try
            {
                do
                {
                    // Clearing before the pass means that a request during it leaves the flag at
                    // 1, and the loop condition consumes that 1 to run again.
                    Interlocked.Exchange(ref _refreshPending, 0);
                    await PublishProcessUpdatesAsync().ConfigureAwait(false);
                }
                while (Interlocked.CompareExchange(ref _refreshPending, 0, 1) == 1);
            }
            finally
            {
                // A request landing between the last loop check and this release found the worker
                // busy and started nothing. Pending is therefore checked again after the release,
                // and a new worker is requested if it is set.
                Interlocked.Exchange(ref _workerRunning, 0);
                if (!_isDisposed && Interlocked.CompareExchange(ref _refreshPending, 0, 1) == 1)
                {
                    RefreshProcesses();
                }
            }
        }

        private async Task PublishProcessUpdatesAsync()
        {
            try
            {
                // Shared fields are read into locals once, and the whitelist is copied, so changes
                // made during the pass do not affect it.
                var ccds = _ccds ?? new List<CcdInfo>();
                var whitelist = _whitelistNames != null
                    ? new HashSet<string>(_whitelistNames)
                    : new HashSet<string>();

                // 1. 快速阶段：只做进程基础信息枚举，先把列表送到 UI
                var quickSnapshots = BuildQuickSnapshots(whitelist);
                // The first update replaces the whole list; every row has a null mask and the N/A
                // status.
                ProcessesUpdated?.Invoke(new ProcessMonitorUpdate(true, quickSnapshots));

                // 2. 判断当前平台是否可区分 CCD 状态
                bool canSplitCcdStatus = CcdAffinityService.CanSplitCcdStatus(ccds);

                // 3. 先解析高优先级进程（白名单 + 高内存）
                var orderedForResolution = quickSnapshots
                    .OrderByDescending(p => p.IsWhitelisted)
                    .ThenByDescending(p => p.MemoryMB)
                    .ToList();

                // Resolution goes whitelisted first, then by memory descending, so a 50 MB
                // whitelisted process is resolved before a 2000 MB one that is not.
                for (int index = 0; index < orderedForResolution.Count; index += DetailBatchSize)
                {
                    // Each batch holds up to 20 rows; the last batch may be shorter.
                    var batch = orderedForResolution
                        .Skip(index)
                        .Take(DetailBatchSize)
                        .ToList();
                    var resolvedBatch = ResolveBatch(batch, ccds, canSplitCcdStatus);
                    if (resolvedBatch.Count > 0)
                    {
                        // Partial updates carry only this batch's resolved rows, with ReplaceAll
                        // false.
                        ProcessesUpdated?.Invoke(new ProcessMonitorUpdate(false, resolvedBatch));
                    }

                    // 给 UI 留出呼吸窗口，优先让首屏名单尽快渲染
                    if (index >= PriorityResolveCount)
                    {
                        await Task.Yield();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception ends the pass with an empty full replacement, which clears the
                // list listeners hold.
                ProcessesUpdated?.Invoke(new ProcessMonitorUpdate(true, new List<ProcessSnapshot>()));
            }
        }

        private static List<ProcessSnapshot> BuildQuickSnapshots(HashSet<string> whitelist)
        {
            var snapshots = new List<ProcessSnapshot>();
            Process[] allProcesses;
            try
            {
                // If enumeration fails, an empty list comes back, and the caller still publishes
                // it as a full replacement.
                allProcesses = Process.GetProcesses();
            }
            catch (Exception)
            {
                return snapshots;
            }

            if (allProcesses == null || allProcesses.Length == 0)
            {
                return snapshots;
            }

            foreach (var process in allProcesses)
            {
                try
                {
                    string processName = process.ProcessName;

                    long memoryMB = 0;
                    try
                    {
                        // The working set is converted to whole MB by integer division.
                        memoryMB = process.WorkingSet64 / (1024 * 1024);
                    }
                    catch (Exception)
                    {
                    }

                    // Processes under 1 MB, or whose working set could not be read (memoryMB stays
                    // 0), are left out.
                    if (memoryMB < 1)
                    {
                        continue;
                    }

                    // Each row starts unresolved, and the whitelist is checked with the
                    // lower-cased name.
                    snapshots.Add(new ProcessSnapshot
                    {
                        Pid = process.Id,
                        Name = processName,
                        MemoryMB = memoryMB,
                        IsWhitelisted = whitelist.Contains(processName.ToLowerInvariant()),
                        AffinityMask = null,
                        CcdStatus = CcdAffinityService.NotAvailableStatus,
                        IsAffinityResolved = false
                    });
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Each Process object is disposed whether or not a row was added.
                    process.Dispose();
                }
            }

            // Rows are sorted by memory, descending, for the first display.
            snapshots.Sort((a, b) => b.MemoryMB.CompareTo(a.MemoryMB));
            return snapshots;
        }

        private static List<ProcessSnapshot> ResolveBatch(List<ProcessSnapshot> batch, List<CcdInfo> ccds, bool canSplitCcdStatus)
        {
            var result = new List<ProcessSnapshot>(batch.Count);
            foreach (var snapshot in batch)
            {
                // Opens each process once; a process that exited or denies access gets -1 and
                // therefore the N/A status.
                long affinityMask = CcdAffinityService.GetCurrentAffinityMask(snapshot.Pid);
                // A new snapshot is built instead of changing the one already published in the
                // full list.
                result.Add(new ProcessSnapshot
                {
                    Pid = snapshot.Pid,
                    Name = snapshot.Name,
                    MemoryMB = snapshot.MemoryMB,
                    IsWhitelisted = snapshot.IsWhitelisted,
                    AffinityMask = affinityMask,
                    CcdStatus = CcdAffinityService.InferCcdStatus(affinityMask, ccds, canSplitCcdStatus),
                    IsAffinityResolved = true
                });
            }

            return result;
        }
        
        public void Dispose()
        {
            // Setting this flag blocks new refresh requests and the worker's re-run check; a pass
            // already running continues to its end.
            _isDisposed = true;
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }
        }
    }
}
