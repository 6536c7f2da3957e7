/*
 * Coordinates a CPU-affinity feature. On start, a worker thread loads a persisted whitelist of
 * process names and detects the CPU name, X3D status, CCD list and system affinity mask; the CCDs
 * and normalized whitelist are then handed to a ProcessMonitorService. The monitor pushes process
 * rows through OnProcessesUpdated into a pid-keyed cache plus an order list, and each state change
 * is republished as a cloned AMDX3DCCDStateSnapshot through SnapshotUpdated. Apply and clear
 * actions take the whitelisted pids from that cache, call CcdAffinityService and toggle
 * _isRunning, which also selects the monitor's polling interval. Shared fields are guarded by
 * _syncRoot, while calls into the monitor, the affinity service, event subscribers and the toast
 * helper happen after the lock is released.
 */
using Castle.Core.Logging;
using evreNia.AMDX3DCCD;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace torveNex.App.Common.AMDX3DCCD
{
    // Coordinates AMD X3D CCD detection, process discovery, and whitelist affinity binding for the page.
    public class AMDX3DCCDCoordinator : IAMDX3DCCDCoordinator, IDisposable
    {
        /// <summary>
        /// Resolved against the application base directory in ShowToastNotification; if the file is
        /// absent, no toast is shown.
        /// </summary>
        private const string TipsExecutableName = "torveNex.Tips.exe";
        private const string ToastTitle = "AMD X3D CCD";

        private readonly ILogger _logger;
        private readonly IConfigManager<AMDX3DCCDProcessConfig> _config;
        /// <summary>
        /// Guards the cache, whitelist and flag fields below, so most reads and writes of them
        /// happen inside a lock on this object.
        /// </summary>
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Owned by this coordinator: created here, subscribed in the constructor and disposed in
        /// Dispose.
        /// </summary>
        private readonly ProcessMonitorService _processMonitor = new ProcessMonitorService();
        /// <summary>
        /// Cached process rows keyed by pid; outside a ReplaceAll update, rows are only added or
        /// refreshed here, never removed.
        /// </summary>
        private readonly Dictionary<int, ProcessSnapshot> _processesByPid = new Dictionary<int, ProcessSnapshot>();
        /// <summary>
        /// Keeps pids in the order the monitor first reported them, so snapshots and bound-pid
        /// lists follow a stable order that a dictionary alone would not give.
        /// </summary>
        private readonly List<int> _processOrder = new List<int>();

        /// <summary>
        /// Holds the single start task, so every StartAsync call shares one run of StartCoreAsync.
        /// </summary>
        private Task _startTask;
        private bool _isInitialized;
        private bool _isDisposed;
        private bool _isPageVisible;
        /// <summary>
        /// True between an apply and a clear action; UpdateMonitorState also uses it to pick a 5000
        /// ms or 10000 ms polling interval.
        /// </summary>
        private bool _isRunning;
        private bool _isAmdX3d;
        private bool _autoApplyWhitelistCcdOnStartup;

        private string _cpuName = "Unknown CPU";
        private string _ccdL3Summary = "L3 Cache: N/A";
        /// <summary>
        /// Affinity mask read at startup; ClearWhitelistBinding restores each pid to this mask.
        /// </summary>
        private long _systemMask;
        /// <summary>
        /// One-shot flag, so the startup auto-bind is tried at most once for the life of this
        /// coordinator.
        /// </summary>
        private bool _autoStartupBindingAttempted;
        private List<CcdInfo> _ccds = new List<CcdInfo>();
        /// <summary>
        /// Display entries that keep the user's spelling and AddedTime, used for snapshots and for
        /// rewriting the config.
        /// </summary>
        private List<WhitelistItem> _whitelistItems = new List<WhitelistItem>();
        /// <summary>
        /// Normalized keys from NormalizeProcessNameForMatch; every whitelist lookup against
        /// process names goes through this set.
        /// </summary>
        private HashSet<string> _whitelistMatchSet = new HashSet<string>();

        // Initializes the coordinator service with the process monitor and config hooks used by the page shell.
        public AMDX3DCCDCoordinator(ILoggerFactory logFactory, IConfigManager<AMDX3DCCDProcessConfig> config)
        {
            _logger = logFactory.Create(typeof(AMDX3DCCDCoordinator));
            _config = config;
            // Subscribed here so monitor updates reach the cache; Dispose removes the handler
            // before disposing the monitor.
            _processMonitor.ProcessesUpdated += OnProcessesUpdated;
        }

        // Reports AMD X3D state changes so the page can refresh its summary and process table together.
        public event Action<AMDX3DCCDStateSnapshot> SnapshotUpdated;

        // Detects CPU and CCD state, loads the whitelist, and prepares the monitor without changing CPU affinity.
        public Task StartAsync()
        {
            lock (_syncRoot)
            {
                if (_startTask == null)
                {
                    // StartCoreAsync hands its heavy work to Task.Run at its first await, so this
                    // call returns quickly while the lock is held.
                    _startTask = StartCoreAsync();
                }

                return _startTask;
            }
        }

        // Asks the monitor to emit an immediate full process snapshot.
        public void RequestRefresh()
        {
            // Before StartCoreAsync finishes, the monitor has no CCDs or whitelist, so refresh
            // requests are dropped instead of queued.
            if (!_isInitialized || _isDisposed)
            {
                return;
            }

            _processMonitor.RefreshProcesses();
        }

        // Persists the latest whitelist entries and synchronizes the runtime match list used by the monitor.
        public void UpdateWhitelist(IReadOnlyCollection<string> names)
        {
            names = names ?? Array.Empty<string>();
            bool isInitialized;

            lock (_syncRoot)
            {
                // Maps each normalized name to its existing AddedTime, so re-saving the list keeps
                // the original timestamps; GroupBy keeps the first entry so duplicate keys cannot
                // make ToDictionary throw.
                var existingTimesByProcessName = _whitelistItems
                    .Where(item => !string.IsNullOrWhiteSpace(item.ProcessName))
                    .GroupBy(item => NormalizeProcessNameForMatch(item.ProcessName))
                    .ToDictionary(group => group.Key, group => group.First().AddedTime);
                var persistedItems = new List<AMDX3DCCDWhitelistItem>();
                var runtimeItems = new List<WhitelistItem>();
                var runtimeMatchSet = new HashSet<string>();

                foreach (var name in names)
                {
                    var trimmedName = name?.Trim();
                    // Example: " Game.EXE " trims to "Game.EXE" and normalizes to "game"; a later
                    // "game.exe" yields the same key, Add returns false and it is skipped, so the
                    // first spelling wins. Null or blank names normalize to empty and are dropped.
                    var normalizedName = NormalizeProcessNameForMatch(trimmedName);
                    if (string.IsNullOrEmpty(normalizedName) || !runtimeMatchSet.Add(normalizedName))
                    {
                        continue;
                    }

                    if (!existingTimesByProcessName.TryGetValue(normalizedName, out var addedTime))
                    {
                        // Only names absent from the previous list get the current local time.
                        addedTime = DateTime.Now;
                    }

                    // The persisted and runtime lists store the trimmed user spelling; only the
                    // match set holds normalized keys.
                    persistedItems.Add(new AMDX3DCCDWhitelistItem
                    {
                        ProcessName = trimmedName,
                        AddedTime = addedTime
                    });
                    runtimeItems.Add(new WhitelistItem
                    {
                        ProcessName = trimmedName,
                        AddedTime = addedTime
                    });
                }

                // The config is saved even before initialization, so whitelist edits made early
                // are not lost.
                _config.Config.WhitelistItems = persistedItems;
                _config.SaveConfig();
                _whitelistItems = runtimeItems;
                _whitelistMatchSet = runtimeMatchSet;
                // Recomputes IsWhitelisted on rows already cached, so the next snapshot reflects
                // the edit without waiting for a monitor sweep.
                UpdateProcessWhitelistFlagsLocked();
                // Captured inside the lock because the steps below run without it.
                isInitialized = _isInitialized;
            }

            if (!isInitialized)
            {
                return;
            }

            // The monitor receives a copy of the match set, never the live field.
            _processMonitor.UpdateWhitelist(GetWhitelistSnapshot());
            PublishSnapshot();
            RequestRefresh();
        }

        // Adds the currently selected processes, ignoring duplicates through the coordinator normalization rules.
        public void AddToWhitelist(IReadOnlyCollection<string> processNames)
        {
            // Builds on the cached list rather than reloading the config; new names are appended
            // after existing ones, so UpdateWhitelist keeps the earlier spelling and timestamp of
            // any duplicate.
            var mergedNames = GetLatestSnapshot().WhitelistItems.Select(item => item.ProcessName).ToList();
            if (processNames != null)
            {
                mergedNames.AddRange(processNames);
            }

            UpdateWhitelist(mergedNames);
        }

        // Removes a name from the whitelist and rewrites both the UI snapshot and live monitor state.
        public void RemoveFromWhitelist(string processName)
        {
            var targetKey = NormalizeProcessNameForMatch(processName);
            if (string.IsNullOrEmpty(targetKey))
            {
                // A null or blank name normalizes to empty, so nothing is rewritten or saved.
                return;
            }

            // Drops every entry whose normalized key matches, so removing "game" also removes
            // "Game.exe" or "GAME" entries loaded from the config.
            var mergedNames = GetLatestSnapshot()
                .WhitelistItems
                .Where(item => NormalizeProcessNameForMatch(item.ProcessName) != targetKey)
                .Select(item => item.ProcessName)
                .ToList();
            UpdateWhitelist(mergedNames);
        }

        // Persists the startup auto-bind setting, but deliberately does not bind affinity on its own.
        public void SetAutoApplyWhitelistCcdOnStartup(bool enabled)
        {
            lock (_syncRoot)
            {
                _autoApplyWhitelistCcdOnStartup = enabled;
                // Only the flag is stored; OnProcessesUpdated reads it later to decide on the
                // one-time auto-bind.
                _config.Config.AutoApplyWhitelistCcdOnStartup = enabled;
                _config.SaveConfig();
            }

            // Published outside the lock so subscribers can call GetLatestSnapshot without
            // contention.
            PublishSnapshot();
        }

        // Tracks page visibility and updates the monitor state when it changes.
        public void SetPageVisible(bool isVisible)
        {
            bool changed;
            lock (_syncRoot)
            {
                // Comparing before assigning lets repeated calls with the same value skip
                // restarting the monitor.
                changed = _isPageVisible != isVisible;
                _isPageVisible = isVisible;
            }

            if (!changed || !_isInitialized)
            {
                return;
            }

            // Visibility changes only whether the monitor runs on non-X3D CPUs; X3D CPUs keep it
            // running anyway.
            UpdateMonitorState();
            if (isVisible)
            {
                // A refresh on show makes the table current without waiting for the next poll.
                RequestRefresh();
            }
        }

        // Applies affinity to every running whitelisted process when binding is triggered.
        public void ApplyWhitelistBinding()
        {
            List<int> pids;
            CcdInfo targetCcd;

            lock (_syncRoot)
            {
                // Also a no-op before initialization, because _isAmdX3d stays false until
                // StartCoreAsync sets it.
                if (!_isAmdX3d || _isRunning)
                {
                    return;
                }

                // Pids come from the cache, so only processes the monitor has already reported can
                // be bound.
                pids = GetWhitelistedProcessIdsLocked();

                // Prefers the first CCD that reports 3D V-Cache, falls back to the first CCD, and
                // is null when no CCDs were detected.
                targetCcd = _ccds.FirstOrDefault(ccd => ccd.Has3DVCache) ?? _ccds.FirstOrDefault();
                // Set even when no target or pid exists, so the state still becomes running and
                // the polling interval drops to 5000 ms.
                _isRunning = true;
            }

            if (targetCcd != null && pids.Count > 0)
            {
                CcdAffinityService.BindMultipleToCcd(pids, targetCcd);
            }

            // Runs after _isRunning changes, so the monitor restarts with the shorter interval.
            UpdateMonitorState();
            PublishSnapshot();
            RequestRefresh();
            // The toast is shown whether or not any process was actually bound.
            ShowToastNotification(ToastTitle, Language.AmdX3dCCD_BS0021);
        }

        // Clears affinity for every running whitelisted process only when the explicit clear action is triggered.
        public void ClearWhitelistBinding()
        {
            List<int> pids;
            long systemMask;

            lock (_syncRoot)
            {
                if (!_isAmdX3d || !_isRunning)
                {
                    return;
                }

                pids = GetWhitelistedProcessIdsLocked();
                // Copied under the lock because the affinity call below runs without it.
                systemMask = _systemMask;
                _isRunning = false;
            }

            if (pids.Count > 0)
            {
                // Only processes that are whitelisted and cached right now are reset, each back to
                // the mask recorded at startup.
                CcdAffinityService.ClearMultipleBinding(pids, systemMask);
            }

            UpdateMonitorState();
            PublishSnapshot();
            RequestRefresh();
            ShowToastNotification(ToastTitle, Language.AmdX3dCCD_BS0022);
        }

        // Exposes the latest cached AMD X3D page state without starting a fresh process monitor sweep.
        public AMDX3DCCDStateSnapshot GetLatestSnapshot()
        {
            lock (_syncRoot)
            {
                return CreateSnapshotLocked();
            }
        }

        // Unsubscribes from and disposes the process monitor.
        public void Dispose()
        {
            // Makes repeated Dispose calls harmless; the flag also makes RequestRefresh and
            // UpdateMonitorState return early.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            _processMonitor.ProcessesUpdated -= OnProcessesUpdated;
            _processMonitor.Dispose();
        }

        // Loads CPU topology, whitelist data, and the initial snapshot away from the UI thread.
        private async Task StartCoreAsync()
        {
            try
            {
                // Config I/O and CPU detection run on a pool thread, away from the caller's
                // thread.
                var startupData = await Task.Run(() =>
                {
                    _config.LoadConfig();

                    var persistedWhitelistItems = new List<WhitelistItem>();
                    var whitelistMatchSet = new HashSet<string>();
                    // A null persisted list is treated as empty.
                    foreach (var item in _config.Config.WhitelistItems ?? new List<AMDX3DCCDWhitelistItem>())
                    {
                        var processName = item?.ProcessName;
                        // Null or unnamed entries are still kept as display items, using the
                        // current time, but they never enter the match set; duplicates are not
                        // merged here.
                        persistedWhitelistItems.Add(new WhitelistItem
                        {
                            ProcessName = processName,
                            AddedTime = item?.AddedTime ?? DateTime.Now
                        });

                        var normalizedProcessName = NormalizeProcessNameForMatch(processName);
                        if (!string.IsNullOrEmpty(normalizedProcessName))
                        {
                            whitelistMatchSet.Add(normalizedProcessName);
                        }
                    }

                    var cpuName = CpuInfoService.GetCpuName();
                    var isAmdX3d = CpuInfoService.IsAmdX3d();
                    // A null topology result becomes an empty list, so later code can index and
                    // count it safely.
                    var ccds = CpuTopologyDetector.DetectCcds() ?? new List<CcdInfo>();
                    var systemMask = CcdAffinityService.GetSystemAffinityMask();
                    // Computed here because BuildCcdL3Summary may query CpuInfoService, which
                    // belongs on the worker thread.
                    var ccdL3Summary = BuildCcdL3Summary(isAmdX3d, ccds);

                    // An anonymous object returns all results together, so the fields below are
                    // assigned in one locked step.
                    return new
                    {
                        CpuName = cpuName,
                        IsAmdX3d = isAmdX3d,
                        Ccds = ccds,
                        SystemMask = systemMask,
                        WhitelistItems = persistedWhitelistItems,
                        WhitelistMatchSet = whitelistMatchSet,
                        AutoApply = _config.Config.AutoApplyWhitelistCcdOnStartup,
                        CcdL3Summary = ccdL3Summary
                    };
                }).ConfigureAwait(false);

                lock (_syncRoot)
                {
                    _cpuName = startupData.CpuName;
                    _isAmdX3d = startupData.IsAmdX3d;
                    _ccds = startupData.Ccds;
                    _systemMask = startupData.SystemMask;
                    _whitelistItems = startupData.WhitelistItems;
                    _whitelistMatchSet = startupData.WhitelistMatchSet;
                    _autoApplyWhitelistCcdOnStartup = startupData.AutoApply;
                    _ccdL3Summary = startupData.CcdL3Summary;
                    // Set last inside the lock, so any code that sees initialization also sees the
                    // fields assigned above.
                    _isInitialized = true;
                }

                // CCDs and the whitelist reach the monitor before UpdateMonitorState starts it.
                _processMonitor.UpdateCcds(startupData.Ccds);
                _processMonitor.UpdateWhitelist(GetWhitelistSnapshot());
                UpdateMonitorState();
                PublishSnapshot();
            }
            catch (Exception ex)
            {
                _logger.Info("AMDX3DCCD coordinator start failed", ex);
                // Rethrown, so code awaiting StartAsync observes the failure.
                throw;
            }
        }

        // Applies monitor updates to the coordinator cache and triggers the one-time startup auto-bind.
        private void OnProcessesUpdated(ProcessMonitorUpdate update)
        {
            var shouldAutoBind = false;

            lock (_syncRoot)
            {
                // A full update rebuilds both cache and order, dropping pids the monitor no longer
                // reports.
                if (update.ReplaceAll)
                {
                    _processesByPid.Clear();
                    _processOrder.Clear();

                    foreach (var process in update.Processes)
                    {
                        // Cloned so later changes to the monitor's objects cannot alter the cache.
                        _processesByPid[process.Pid] = CloneProcess(process);
                        _processOrder.Add(process.Pid);
                    }
                }
                else
                {
                    foreach (var process in update.Processes)
                    {
                        if (_processesByPid.TryGetValue(process.Pid, out var cached))
                        {
                            // An existing row is updated in place, so its position in
                            // _processOrder does not change.
                            cached.Name = process.Name;
                            cached.MemoryMB = process.MemoryMB;
                            cached.IsWhitelisted = process.IsWhitelisted;
                            cached.AffinityMask = process.AffinityMask;
                            cached.CcdStatus = process.CcdStatus;
                            cached.IsAffinityResolved = process.IsAffinityResolved;
                        }
                        else
                        {
                            _processesByPid[process.Pid] = CloneProcess(process);
                            _processOrder.Add(process.Pid);
                        }
                    }
                }

                // Every condition must hold. Example: with match set {"game"}, a cached row named
                // "Game.exe" normalizes to "game" and matches.
                if (!_autoStartupBindingAttempted &&
                    _autoApplyWhitelistCcdOnStartup &&
                    _isAmdX3d &&
                    !_isRunning &&
                    _whitelistMatchSet.Count > 0 &&
                    _processesByPid.Values.Any(process => _whitelistMatchSet.Contains(NormalizeProcessNameForMatch(process.Name))))
                {
                    // The flag is set inside the lock, so a concurrent update cannot trigger a
                    // second auto-bind.
                    _autoStartupBindingAttempted = true;
                    shouldAutoBind = true;
                }
            }

            // Published before binding so the table shows the new rows; ApplyWhitelistBinding
            // publishes again afterwards.
            PublishSnapshot();

            if (shouldAutoBind)
            {
                // Runs after the lock is released, so the affinity calls and the toast launch do
                // not hold _syncRoot.
                ApplyWhitelistBinding();
            }
        }

        // Updates the polling rate and active CCD metadata for the process monitor based on current page state.
        private void UpdateMonitorState()
        {
            bool shouldRun;
            int intervalMs;
            List<CcdInfo> ccdsCopy;
            HashSet<string> whitelistCopy;

            lock (_syncRoot)
            {
                if (!_isInitialized || _isDisposed)
                {
                    return;
                }

                // X3D CPUs keep monitoring while the page is hidden; other CPUs are monitored only
                // while it is visible.
                shouldRun = _isAmdX3d || _isPageVisible;
                intervalMs = _isRunning ? 5000 : 10000;
                // Copies are passed so the monitor never shares the coordinator's mutable
                // collections.
                ccdsCopy = new List<CcdInfo>(_ccds);
                whitelistCopy = new HashSet<string>(_whitelistMatchSet);
            }

            if (!shouldRun)
            {
                _processMonitor.Stop();
                return;
            }

            // Called on each state change with the current interval, CCDs and whitelist.
            _processMonitor.Start(intervalMs, ccdsCopy, whitelistCopy);
        }

        // Returns a copy of the normalized whitelist names for background monitor consumers.
        private HashSet<string> GetWhitelistSnapshot()
        {
            lock (_syncRoot)
            {
                return new HashSet<string>(_whitelistMatchSet);
            }
        }

        // Raises a snapshot event on the calling thread; subscribers marshal to the dispatcher themselves if needed.
        private void PublishSnapshot()
        {
            // GetLatestSnapshot takes and releases the lock before the event fires; with no
            // subscribers nothing happens.
            SnapshotUpdated?.Invoke(GetLatestSnapshot());
        }

        // Launches the companion toast helper without surfacing transient startup errors in the UI.
        private void ShowToastNotification(string title, string text)
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            var tipsPath = Path.Combine(baseDir, TipsExecutableName);

            // A missing helper is logged and skipped rather than thrown.
            if (!File.Exists(tipsPath))
            {
                _logger.Info($"AMD X3D CCD toast executable not found: {tipsPath}");
                return;
            }

            try
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = tipsPath,
                    Arguments = BuildToastArguments(title, text),
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WorkingDirectory = baseDir
                };

                // The using block only releases the Process handle; the helper is not awaited or
                // monitored.
                using (Process.Start(startInfo))
                {
                }
            }
            catch (Exception ex)
            {
                // Launch failures are logged and swallowed, so an apply or clear action still
                // completes.
                _logger.Info("Failed to start AMD X3D CCD toast process.", ex);
            }
        }

        // Builds a safely quoted argument string for the companion toast helper.
        private static string BuildToastArguments(string title, string text)
        {
            // Example: title "AMD X3D CCD" becomes --title "AMD X3D CCD", with the text quoted the
            // same way.
            return $"--title {QuoteCommandLineArgument(title)} --text {QuoteCommandLineArgument(text)}";
        }

        // Clones the current cache into a stable snapshot for page consumers.
        private AMDX3DCCDStateSnapshot CreateSnapshotLocked()
        {
            var processSnapshots = new List<ProcessSnapshot>(_processOrder.Count);
            foreach (var pid in _processOrder)
            {
                if (_processesByPid.TryGetValue(pid, out var process))
                {
                    // Clones rows and whitelist items, so consumers can change the snapshot
                    // without touching the cache.
                    processSnapshots.Add(CloneProcess(process));
                }
            }

            return new AMDX3DCCDStateSnapshot
            {
                CpuName = _cpuName,
                IsAmdX3d = _isAmdX3d,
                IsRunning = _isRunning,
                AutoApplyWhitelistCcdOnStartup = _autoApplyWhitelistCcdOnStartup,
                CcdL3Summary = _ccdL3Summary,
                Processes = processSnapshots,
                WhitelistItems = _whitelistItems
                    .Select(item => new WhitelistItem
                    {
                        ProcessName = item.ProcessName,
                        AddedTime = item.AddedTime
                    })
                    .ToList()
            };
        }

        // Keeps cached process rows aligned with the latest normalized whitelist so existing rows repaint immediately.
        private void UpdateProcessWhitelistFlagsLocked()
        {
            foreach (var process in _processesByPid.Values)
            {
                // Each row's flag is recomputed from its name, so rows leaving the whitelist also
                // lose the flag.
                process.IsWhitelisted = _whitelistMatchSet.Contains(NormalizeProcessNameForMatch(process.Name));
            }
        }

        // Collects process IDs for the cached whitelisted process rows.
        private List<int> GetWhitelistedProcessIdsLocked()
        {
            return _processOrder
                .Where(pid => _processesByPid.ContainsKey(pid))
                .Select(pid => _processesByPid[pid])
                .Where(process => _whitelistMatchSet.Contains(NormalizeProcessNameForMatch(process.Name)))
                .Select(process => process.Pid)
                .ToList();
        }

        // Copies one cached process snapshot so UI and background surfaces do not mutate shared state.
        private static ProcessSnapshot CloneProcess(ProcessSnapshot process)
        {
            return new ProcessSnapshot
            {
                Pid = process.Pid,
                Name = process.Name,
                MemoryMB = process.MemoryMB,
                IsWhitelisted = process.IsWhitelisted,
                AffinityMask = process.AffinityMask,
                CcdStatus = process.CcdStatus,
                IsAffinityResolved = process.IsAffinityResolved
            };
        }

        // Builds the current L3 summary text from the detected CCD topology.
        private static string BuildCcdL3Summary(bool isAmdX3d, List<CcdInfo> ccds)
        {
            if (ccds == null || ccds.Count == 0)
            {
                // With no detected CCDs, the total L3 size from CpuInfoService is shown, or N/A
                // when it is unavailable or zero.
                if (CpuInfoService.TryGetTotalL3CacheSizeMB(out var totalL3CacheMB) && totalL3CacheMB > 0)
                {
                    return $"L3 Cache: {totalL3CacheMB} MB";
                }

                return "L3 Cache: N/A";
            }

            // The first V-Cache CCD is labelled CCD0 and the first other CCD is labelled CCD1,
            // whatever their real indexes; any CCDs past two are not shown. Example: [32 MB plain,
            // 96 MB V-Cache] gives "CCD0: 96MB L3 (X3D) | CCD1: 32MB L3".
            if (isAmdX3d && ccds.Count >= 2)
            {
                var x3dCcd = ccds.FirstOrDefault(c => c.Has3DVCache) ?? ccds[0];
                var normalCcd = ccds.FirstOrDefault(c => c != x3dCcd) ?? ccds[1];

                var x3dText = x3dCcd.Has3DVCache
                    ? $"CCD0: {x3dCcd.L3CacheMB}MB L3 (X3D)"
                    : $"CCD0: {x3dCcd.L3CacheMB}MB L3";

                var normalText = normalCcd.Has3DVCache
                    ? $"CCD1: {normalCcd.L3CacheMB}MB L3 (X3D)"
                    : $"CCD1: {normalCcd.L3CacheMB}MB L3";

                return x3dText + " | " + normalText;
            }

            if (isAmdX3d && ccds.Count == 1)
            {
                var ccd = ccds[0];
                return ccd.Has3DVCache
                    ? $"CCD0: {ccd.L3CacheMB}MB L3 (X3D)"
                    : $"CCD0: {ccd.L3CacheMB}MB L3";
            }

            // Non-X3D CPUs with CCDs prefer the total L3 size; only when that is unavailable is
            // the largest per-CCD value used.
            if (CpuInfoService.TryGetTotalL3CacheSizeMB(out var fallbackTotalL3CacheMB) && fallbackTotalL3CacheMB > 0)
            {
                return $"L3 Cache: {fallbackTotalL3CacheMB} MB";
            }

            var maxL3CacheMB = ccds.Max(ccd => ccd.L3CacheMB);
            // A zero or negative maximum is reported as N/A.
            if (maxL3CacheMB <= 0)
            {
                return "L3 Cache: N/A";
            }

            return $"L3 Cache: {maxL3CacheMB} MB";
        }

        // Quotes command-line arguments using escaping suitable for .NET process launches.
        private static string QuoteCommandLineArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // Null or empty values become "" so the helper still receives the argument.
                return "\"\"";
            }

            // Backslashes are literal unless they run into a quote or the closing quote, so their
            // count is held back until the next character is known.
            var builder = new StringBuilder(value.Length + 2);
            builder.Append('"');

            var backslashCount = 0;
            foreach (var ch in value)
            {
                if (ch == '\\')
                {
                    backslashCount++;
                    continue;
                }

                if (ch == '"')
                {
                    // Before a quote, pending backslashes are doubled and one more escapes the
                    // quote. Example: a\"b becomes "a\\\"b".
                    builder.Append('\\', backslashCount * 2 + 1);
                    builder.Append('"');
                    backslashCount = 0;
                    continue;
                }

                if (backslashCount > 0)
                {
                    // Before an ordinary character, pending backslashes are written unchanged.
                    builder.Append('\\', backslashCount);
                    backslashCount = 0;
                }

                builder.Append(ch);
            }

            if (backslashCount > 0)
            {
                // Trailing backslashes are doubled so the closing quote is not escaped. Example:
                // C:\dir\ becomes "C:\dir\\".
                builder.Append('\\', backslashCount * 2);
            }

            builder.Append('"');
            return builder.ToString();
        }

        // Normalizes names for case-insensitive matching and strips invisible whitespace often found in copied process lists.
        private static string NormalizeProcessNameForMatch(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                // The empty result is what callers treat as no usable name.
                return string.Empty;
            }

            // Trims, then removes zero-width and byte-order-mark characters that would otherwise
            // stop visually equal names from matching.
            var normalized = name.Trim()
                .Replace("\u200B", string.Empty)
                .Replace("\u200C", string.Empty)
                .Replace("\u200D", string.Empty)
                .Replace("\uFEFF", string.Empty);

            // Strips one trailing ".exe" in any case, so "Game.EXE" and "game" share the key
            // "game".
            if (normalized.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
            {
                normalized = normalized.Substring(0, normalized.Length - 4);
            }

            return normalized.ToLowerInvariant();
        }
    }
}
