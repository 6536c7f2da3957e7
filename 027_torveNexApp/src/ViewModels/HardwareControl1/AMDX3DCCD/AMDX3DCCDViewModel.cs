/*
 * Mirrors a coordinator's CPU/CCD state in a screen and forwards user actions back to it:
 * whitelist edits, start/stop of the binding, the auto-apply option and page visibility. The
 * coordinator pushes state snapshots through SnapshotUpdated. They are moved onto the UI thread
 * and collapsed into one pending slot, so only the newest waiting snapshot gets applied. One async
 * loop applies the header fields and whitelist, then reconciles the process rows by Pid in place,
 * keeping the user's selections and yielding every UiBatchSize rows. While a snapshot's header is
 * being applied, _suppressAutoApplyUpdate stops the auto-apply value from being echoed back to the
 * coordinator.
 */
using evreNia;
using evreNia.AMDX3DCCD;
using torveNex.App.Common.AMDX3DCCD;
using torveNex.App.EventMessages;
using Stylet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace torveNex.App.ViewModels.HardwareControl1.AMDX3DCCD
{
    public class AMDX3DCCDViewModel : Screen, IHandle<LanguageChangedEventMessage>
    {
        /// <summary>
        /// Number of process rows reconciled before ApplyProcessesSnapshotAsync yields back to the
        /// dispatcher; 100 rows yield twice, after rows 40 and 80.
        /// </summary>
        private const int UiBatchSize = 40;

        private readonly IAMDX3DCCDCoordinator _coordinator;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// True while ApplyPendingSnapshotsAsync is running, so QueueSnapshot starts at most one
        /// apply loop at a time.
        /// </summary>
        private bool _isApplyingSnapshot;
        /// <summary>
        /// Newest snapshot that has not been applied yet; null means nothing is waiting. A later
        /// snapshot overwrites an earlier one that has not been applied.
        /// </summary>
        private AMDX3DCCDStateSnapshot _pendingSnapshot;
        /// <summary>
        /// Set only during ApplySnapshotHeader, so a value coming from the coordinator is not sent
        /// back to it as if the user had changed it.
        /// </summary>
        private bool _suppressAutoApplyUpdate;

        public AMDX3DCCDViewModel(
            IEventAggregator eventAggregator,
            IAMDX3DCCDCoordinator coordinator)
        {
            _eventAggregator = eventAggregator;
            _coordinator = coordinator;

            Processes = new ObservableCollection<ProcessInfoItem>();
            WhitelistItems = new ObservableCollection<WhitelistItem>();

            _eventAggregator.Subscribe(this);
            _coordinator.SnapshotUpdated += OnSnapshotUpdated;
            // Seeds the screen with the coordinator's current state instead of waiting for the
            // first SnapshotUpdated event.
            QueueSnapshot(_coordinator.GetLatestSnapshot());
        }

        private bool _isShow;
        public bool IsShow
        {
            get { return _isShow; }
            set
            {
                if (_isShow == value)
                {
                    return;
                }

                // The coordinator is told about visibility only when the value actually changes.
                if (SetAndNotify(ref _isShow, value))
                {
                    _coordinator.SetPageVisible(value);
                }

                OnPropertyChanged(nameof(IsShow));
            }
        }

        private string _cpuName;
        public string CpuName
        {
            get { return _cpuName; }
            set
            {
                if (string.Equals(_cpuName, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetAndNotify(ref _cpuName, value);
                OnPropertyChanged(nameof(CpuName));
            }
        }

        private string _ccdL3Summary;
        public string CcdL3Summary
        {
            get { return _ccdL3Summary; }
            set
            {
                if (string.Equals(_ccdL3Summary, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetAndNotify(ref _ccdL3Summary, value);
                OnPropertyChanged(nameof(CcdL3Summary));
            }
        }

        private bool _isAmdX3d;
        public bool IsAmdX3d
        {
            get { return _isAmdX3d; }
            set
            {
                if (_isAmdX3d == value)
                {
                    return;
                }

                // The three visibility properties are computed from IsAmdX3d and IsRunning, so
                // they must be notified whenever either of these changes.
                if (SetAndNotify(ref _isAmdX3d, value))
                {
                    NotifyOfPropertyChange(() => IsStartVisible);
                    NotifyOfPropertyChange(() => IsStopVisible);
                    NotifyOfPropertyChange(() => IsNonX3dVisible);
                }

                OnPropertyChanged(nameof(IsStartVisible));
                OnPropertyChanged(nameof(IsStopVisible));
                OnPropertyChanged(nameof(IsNonX3dVisible));
                OnPropertyChanged(nameof(IsAmdX3d));
            }
        }

        private bool _isRunning;
        public bool IsRunning
        {
            get { return _isRunning; }
            set
            {
                if (_isRunning == value)
                {
                    return;
                }

                if (SetAndNotify(ref _isRunning, value))
                {
                    NotifyOfPropertyChange(() => IsStartVisible);
                    NotifyOfPropertyChange(() => IsStopVisible);
                }

                OnPropertyChanged(nameof(IsStartVisible));
                OnPropertyChanged(nameof(IsStopVisible));
                OnPropertyChanged(nameof(IsRunning));
            }
        }

        public bool IsStartVisible => IsAmdX3d && !IsRunning;
        public bool IsStopVisible => IsAmdX3d && IsRunning;
        public bool IsNonX3dVisible => !IsAmdX3d;

        public ObservableCollection<ProcessInfoItem> Processes { get; }
        public ObservableCollection<WhitelistItem> WhitelistItems { get; }

        private int _selectedProcessCount;
        public int SelectedProcessCount
        {
            get { return _selectedProcessCount; }
            set
            {
                if (_selectedProcessCount == value)
                {
                    return;
                }

                SetAndNotify(ref _selectedProcessCount, value);
                OnPropertyChanged(nameof(SelectedProcessCount));
            }
        }

        private bool _autoApplyWhitelistCcdOnStartup;
        public bool AutoApplyWhitelistCcdOnStartup
        {
            get { return _autoApplyWhitelistCcdOnStartup; }
            set
            {
                if (_autoApplyWhitelistCcdOnStartup == value)
                {
                    return;
                }

                // Forwarded to the coordinator only for changes that do not come from an incoming
                // snapshot.
                if (SetAndNotify(ref _autoApplyWhitelistCcdOnStartup, value) && !_suppressAutoApplyUpdate)
                {
                    _coordinator.SetAutoApplyWhitelistCcdOnStartup(value);
                }

                OnPropertyChanged(nameof(AutoApplyWhitelistCcdOnStartup));
            }
        }

        public void RefreshStatus()
        {
            _coordinator.RequestRefresh();
        }

        public void AddToWhitelist()
        {
            // Collects the names of selected rows, drops blank names and removes case-insensitive
            // duplicates, keeping the first; for example "a.exe", "A.EXE" and "" give just
            // "a.exe".
            var selectedProcessNames = Processes
                .Where(process => process.IsSelected)
                .Select(process => process.Name)
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            if (selectedProcessNames.Count == 0)
            {
                return;
            }

            _coordinator.AddToWhitelist(selectedProcessNames);
        }

        public void RemoveFromWhitelist(string processName)
        {
            if (string.IsNullOrWhiteSpace(processName))
            {
                return;
            }

            // Rows are matched by normalized name so that, for example, "Game.exe" and " game"
            // both clear the selection for "game".
            var normalized = NormalizeProcessNameForMatch(processName);
            foreach (var process in Processes)
            {
                if (NormalizeProcessNameForMatch(process.Name) == normalized)
                {
                    process.IsSelected = false;
                }
            }

            UpdateSelectedCount();
            // The raw name, not the normalized one, goes to the coordinator.
            _coordinator.RemoveFromWhitelist(processName);
        }

        public void StartStop()
        {
            if (IsRunning)
            {
                StopService();
            }
            else
            {
                StartService();
            }
        }

        /// <summary>
        /// Start and Stop act only when the X3D flag and the running state allow it, whereas
        /// StartStop just toggles on IsRunning.
        /// </summary>
        public void Start()
        {
            if (!IsAmdX3d || IsRunning)
            {
                return;
            }

            StartService();
        }

        public void Stop()
        {
            if (!IsAmdX3d || !IsRunning)
            {
                return;
            }

            StopService();
        }

        public void UpdateSelectedCount()
        {
            SelectedProcessCount = Processes.Count(process => process.IsSelected);
        }

        public void HandleProcessSelectionChanged()
        {
            UpdateSelectedCount();
        }

        public void MouseDown()
        {
            _eventAggregator.Publish(new DragMoveEventMessage());
        }

        public void ClosePage()
        {
            IsShow = false;
        }

        protected override void OnClose()
        {
            // Detaches both subscriptions so that neither snapshots nor messages reach this screen
            // after it closes.
            _eventAggregator.Unsubscribe(this);
            _coordinator.SnapshotUpdated -= OnSnapshotUpdated;
            base.OnClose();
        }

        public void Handle(LanguageChangedEventMessage message)
        {
            foreach (var process in Processes)
            {
                // Rebuilds each row's display text, because the "FullCores" text comes from the
                // Language resources.
                UpdateProcessCcdStatusDisplay(process);
            }
        }

        private void StartService()
        {
            _coordinator.ApplyWhitelistBinding();
        }

        private void StopService()
        {
            _coordinator.ClearWhitelistBinding();
        }

        private void OnSnapshotUpdated(AMDX3DCCDStateSnapshot snapshot)
        {
            // The event may be raised off the UI thread, and the bound ObservableCollections must
            // be changed on the UI thread.
            Execute.OnUIThread(() => QueueSnapshot(snapshot));
        }

        private void QueueSnapshot(AMDX3DCCDStateSnapshot snapshot)
        {
            // A null snapshot becomes an empty one, because null in _pendingSnapshot means
            // "nothing waiting" and would otherwise stop the loop from clearing the lists.
            _pendingSnapshot = snapshot ?? new AMDX3DCCDStateSnapshot
            {
                Processes = Array.Empty<ProcessSnapshot>(),
                WhitelistItems = Array.Empty<WhitelistItem>()
            };

            // A loop is already running; it will pick up the snapshot just stored at its next
            // check.
            if (_isApplyingSnapshot)
            {
                return;
            }

            _isApplyingSnapshot = true;
            _ = ApplyPendingSnapshotsAsync();
        }

        private async Task ApplyPendingSnapshotsAsync()
        {
            // Each pass takes the pending snapshot and clears the slot first, so a snapshot that
            // arrives during the await on the process rows is applied on the next pass.
            while (_pendingSnapshot != null)
            {
                var snapshot = _pendingSnapshot;
                _pendingSnapshot = null;

                ApplySnapshotHeader(snapshot);
                ApplyWhitelistSnapshot(snapshot.WhitelistItems ?? Array.Empty<WhitelistItem>());
                await ApplyProcessesSnapshotAsync(snapshot.Processes ?? Array.Empty<ProcessSnapshot>());
                UpdateSelectedCount();
            }

            _isApplyingSnapshot = false;

            // Starts a new pass if a snapshot was stored after the loop's last check.
            if (_pendingSnapshot != null)
            {
                QueueSnapshot(_pendingSnapshot);
            }
        }

        private void ApplySnapshotHeader(AMDX3DCCDStateSnapshot snapshot)
        {
            CpuName = snapshot.CpuName;
            IsAmdX3d = snapshot.IsAmdX3d;
            IsRunning = snapshot.IsRunning;
            CcdL3Summary = snapshot.CcdL3Summary;

            _suppressAutoApplyUpdate = true;
            try
            {
                AutoApplyWhitelistCcdOnStartup = snapshot.AutoApplyWhitelistCcdOnStartup;
            }
            finally
            {
                _suppressAutoApplyUpdate = false;
            }
        }

        private void ApplyWhitelistSnapshot(IReadOnlyList<WhitelistItem> whitelistItems)
        {
            // Replaced wholesale with new item instances that copy only ProcessName and AddedTime
            // from the snapshot.
            WhitelistItems.Clear();
            foreach (var item in whitelistItems)
            {
                WhitelistItems.Add(new WhitelistItem
                {
                    ProcessName = item.ProcessName,
                    AddedTime = item.AddedTime
                });
            }
        }

        private async Task ApplyProcessesSnapshotAsync(IReadOnlyList<ProcessSnapshot> processSnapshots)
        {
            // Selection is captured by Pid before any rows change, so it survives removal, moves
            // and field updates.
            var selectedPids = new HashSet<int>(
                Processes.Where(process => process.IsSelected).Select(process => process.Pid));
            var incomingPids = new HashSet<int>(processSnapshots.Select(process => process.Pid));

            // Removes rows whose Pid is not in the snapshot. Iterating backwards keeps the
            // remaining indices valid while removing.
            for (var index = Processes.Count - 1; index >= 0; index--)
            {
                if (!incomingPids.Contains(Processes[index].Pid))
                {
                    Processes.RemoveAt(index);
                }
            }

            // ToDictionary requires the rows' Pids to be unique.
            var existingByPid = Processes.ToDictionary(process => process.Pid);

            // Inserts or moves each row to its snapshot index, so the collection ends in snapshot
            // order; for example rows [10,20,30] with incoming [30,40] give [30], then [30,40].
            for (var index = 0; index < processSnapshots.Count; index++)
            {
                var processSnapshot = processSnapshots[index];
                if (!existingByPid.TryGetValue(processSnapshot.Pid, out var item))
                {
                    item = new ProcessInfoItem
                    {
                        Pid = processSnapshot.Pid
                    };
                    Processes.Insert(index, item);
                    existingByPid[processSnapshot.Pid] = item;
                }
                else
                {
                    var currentIndex = Processes.IndexOf(item);
                    if (currentIndex >= 0 && currentIndex != index)
                    {
                        Processes.Move(currentIndex, index);
                    }
                }

                ApplyProcessSnapshot(item, processSnapshot, selectedPids.Contains(processSnapshot.Pid));

                // Yields after every 40th row, so the dispatcher can render and handle input
                // during large lists.
                if ((index + 1) % UiBatchSize == 0)
                {
                    await Task.Yield();
                }
            }
        }

        private static void ApplyProcessSnapshot(ProcessInfoItem item, ProcessSnapshot snapshot, bool isSelected)
        {
            item.Name = snapshot.Name;
            item.MemoryMB = snapshot.MemoryMB;
            item.IsWhitelisted = snapshot.IsWhitelisted;
            // A blank status is stored as "N/A", and a null affinity mask as -1.
            item.CcdStatus = string.IsNullOrWhiteSpace(snapshot.CcdStatus) ? "N/A" : snapshot.CcdStatus;
            UpdateProcessCcdStatusDisplay(item);
            item.AffinityMask = snapshot.AffinityMask ?? -1L;
            item.IsSelected = isSelected;
        }

        private static void UpdateProcessCcdStatusDisplay(ProcessInfoItem item)
        {
            if (item == null)
            {
                return;
            }

            // Turns the raw status into a code and display text; for example "CCD1" maps to code
            // and text "CCD1", and an unrecognised value maps to "Unknown" and is shown as is.
            var rawStatus = string.IsNullOrWhiteSpace(item.CcdStatus) ? "N/A" : item.CcdStatus;
            item.CcdStatusCode = MapCcdStatusCode(rawStatus);
            item.CcdStatusDisplayText = MapCcdStatusDisplayText(rawStatus, item.CcdStatusCode);
        }

        private static string MapCcdStatusCode(string rawStatus)
        {
            if (string.Equals(rawStatus, "CCD0", StringComparison.Ordinal))
            {
                return "CCD0";
            }
            if (string.Equals(rawStatus, "CCD1", StringComparison.Ordinal))
            {
                return "CCD1";
            }
            if (string.Equals(rawStatus, "全核心", StringComparison.Ordinal))
            {
                return "FullCores";
            }
            if (string.IsNullOrWhiteSpace(rawStatus) || string.Equals(rawStatus, "N/A", StringComparison.Ordinal))
            {
                return "NotAvailable";
            }

            return "Unknown";
        }

        private static string MapCcdStatusDisplayText(string rawStatus, string statusCode)
        {
            switch (statusCode)
            {
                case "CCD0":
                    return "CCD0";
                case "CCD1":
                    return "CCD1";
                case "FullCores":
                    return Language.AmdX3dCCD_BS0020;
                case "NotAvailable":
                    return "N/A";
                default:
                    return rawStatus;
            }
        }

        /// <summary>
        /// Produces a comparison key: trims, strips zero-width characters and the byte-order mark,
        /// drops a ".exe" suffix in any case, then lowercases; for example " Game.EXE" becomes
        /// "game". Blank input gives an empty string.
        /// </summary>
        private static string NormalizeProcessNameForMatch(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return string.Empty;
            }

            var normalized = name.Trim()
                .Replace("\u200B", string.Empty)
                .Replace("\u200C", string.Empty)
                .Replace("\u200D", string.Empty)
                .Replace("\uFEFF", string.Empty);
            if (normalized.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
            {
                normalized = normalized.Substring(0, normalized.Length - 4);
            }

            return normalized.ToLowerInvariant();
        }
    }
}
