/*
 * Backs an editor for custom water-cooling curves, each an eight-point temperature-to-duty table
 * for either the fan or the pump region, chosen by SelectedIndex. Initialize loads every stored
 * curve and the remembered fan and pump ids from the config persister. RefreshProfiles filters
 * that list by region into Configs and picks a selection, and the selection change loads points
 * and sensor flags into FanCurve and the four source toggles. Edits to points or flags are held
 * per profile and region in _dirtyConfigs, not in the stored list, until ApplyAndSaveConfig folds
 * them in, persists the list, calls the BLE service and clears them; adding and removing profiles
 * persist at once. Live temperatures and duties feed CurrentPoint, which pairs the hottest
 * selected sensor reading with the shown region's duty.
 */
using evreNia.Notebook.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace evreNia.Notebook.Common.ViewModel
{
    public class CustomWaterCoolingCurveViewModel : NotebookViewModelBase
    {
        /// <summary>
        /// Writes to the persister happen only in Confirm and ApplyAndSaveConfig; Initialize and
        /// ResetCurve only read from it.
        /// </summary>
        private readonly ConfigPersister<WaterCooling_26Config> _config;
        private readonly evreNia.Notebook.Common.WaterCooling.WaterCoolingBleService _bleService;
        /// <summary>
        /// Optional; when set, it runs after a successful save and BLE call, and null is skipped.
        /// </summary>
        private readonly Action _onCurvesApplied;

        private uint _cpuTemp;
        private uint _gpuTemp;
        private float _inletTemp;
        private float _outletTemp;
        private float _fanSourceTemp;
        private uint _fanDuty;
        private float _pumpSourceTemp;
        private uint _pumpPwmDuty;
        private float _effectiveTemp;

        private ObservableCollection<WaterCoolingConfigOption> _configs = new ObservableCollection<WaterCoolingConfigOption>();
        private WaterCoolingConfigOption _selectedConfig;
        private int _selectedIndex;
        private ObservableCollection<FanCurvePoint> _fanCurve = new ObservableCollection<FanCurvePoint>();
        private FanCurvePoint _currentPoint;
        private bool _isCpuSource;
        private bool _isGpuSource;
        private bool _isInletSource;
        private bool _isOutletSource;
        /// <summary>
        /// Set while the code itself writes the four source flags, so OnSensorSourceChanged ignores
        /// those writes and records no pending edit.
        /// </summary>
        private bool _isSyncingSensorSource;
        /// <summary>
        /// Id of the profile last selected in each region; it is saved alongside the curve list and
        /// restored when a removal fails.
        /// </summary>
        private Guid _currentFanId;
        private Guid _currentPumpId;
        /// <summary>
        /// Pending, unsaved edits keyed by GetDirtyKey, i.e. id plus region, so the same id in the
        /// fan and pump regions gets separate entries.
        /// </summary>
        private readonly Dictionary<string, CurveDirtyEntry> _dirtyConfigs = new Dictionary<string, CurveDirtyEntry>();
        /// <summary>
        /// Holds the curves of both regions; Configs is a per-region projection of it that
        /// RefreshProfiles rebuilds.
        /// </summary>
        private List<WaterCoolingCustomCurveInfo> _allUserCurvesInfo = new List<WaterCoolingCustomCurveInfo>();

        /// <summary>
        /// Index 0 maps to Fan and 1 to Pump; CurrentRegion uses ElementAtOrDefault, so any other
        /// index yields the enum's default value instead of throwing.
        /// </summary>
        private static readonly EnumControlRegion[] IndexToRegionMap = new[]
        {
            EnumControlRegion.Fan,
            EnumControlRegion.Pump
        };

        /// <summary>
        /// The two built-in ids cannot be renamed or removed, and ResetCurve reloads them from the
        /// persister's default configs rather than from the stored list.
        /// </summary>
        public static bool IsDefaultProfile(Guid id) =>
            id == ConfigConst.DefaultWaterCoolingFanCurveId || id == ConfigConst.DefaultWaterCoolingPumpCurveId;

        /// <summary>
        /// Built-in ids show the localized resource text instead of a stored name; any other id
        /// gets an empty string.
        /// </summary>
        public static string GetDefaultProfileName(Guid id)
        {
            if (IsDefaultProfile(id))
                return NotebookResources.CustomConfig;
            return string.Empty;
        }

        /// <summary>
        /// Each temperature and duty setter recomputes CurrentPoint only when the value actually
        /// changes.
        /// </summary>
        public uint CpuTemp
        {
            get => _cpuTemp;
            set { if (SetProperty(ref _cpuTemp, value)) UpdateCurrentPoint(); }
        }

        public uint GpuTemp
        {
            get => _gpuTemp;
            set { if (SetProperty(ref _gpuTemp, value)) UpdateCurrentPoint(); }
        }

        public float InletTemp
        {
            get => _inletTemp;
            set { if (SetProperty(ref _inletTemp, value)) UpdateCurrentPoint(); }
        }

        public float OutletTemp
        {
            get => _outletTemp;
            set { if (SetProperty(ref _outletTemp, value)) UpdateCurrentPoint(); }
        }

        /// <summary>
        /// Fan and pump source temperatures come from the inlet and outlet readings in UpdateStatus
        /// and, unlike the other readings, do not recompute CurrentPoint.
        /// </summary>
        public float FanSourceTemp
        {
            get => _fanSourceTemp;
            set => SetProperty(ref _fanSourceTemp, value);
        }

        public uint FanDuty
        {
            get => _fanDuty;
            set { if (SetProperty(ref _fanDuty, value)) UpdateCurrentPoint(); }
        }

        public float PumpSourceTemp
        {
            get => _pumpSourceTemp;
            set => SetProperty(ref _pumpSourceTemp, value);
        }

        public uint PumpPwmDuty
        {
            get => _pumpPwmDuty;
            set { if (SetProperty(ref _pumpPwmDuty, value)) UpdateCurrentPoint(); }
        }

        public float EffectiveTemp
        {
            get => _effectiveTemp;
            private set => SetProperty(ref _effectiveTemp, value);
        }

        public ObservableCollection<WaterCoolingConfigOption> Configs
        {
            get => _configs;
            set => SetProperty(ref _configs, value);
        }

        public WaterCoolingConfigOption SelectedConfig
        {
            get => _selectedConfig;
            set
            {
                // Null cannot clear an existing selection while Configs has items; it is accepted
                // only when nothing is selected or Configs is empty, as after RefreshProfiles
                // finds no curves for the region.
                if (value == null && _selectedConfig != null && Configs.Count > 0)
                    return;
                if (SetProperty(ref _selectedConfig, value))
                {
                    // OnConfigChanged loads the new selection's points and flags and makes it the
                    // region's current id.
                    OnConfigChanged();
                    OnPropertyChanged(nameof(SelectedConfigName));
                }
            }
        }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (SetProperty(ref _selectedIndex, value))
                {
                    // The region change rebuilds Configs and reselects a profile before the point
                    // is recomputed with the new region's duty.
                    OnRegionChanged();
                    UpdateCurrentPoint();
                }
            }
        }

        private EnumControlRegion CurrentRegion => IndexToRegionMap.ElementAtOrDefault(SelectedIndex);

        public ObservableCollection<FanCurvePoint> FanCurve
        {
            get => _fanCurve;
            set => SetProperty(ref _fanCurve, value);
        }

        public FanCurvePoint CurrentPoint
        {
            get => _currentPoint;
            set => SetProperty(ref _currentPoint, value);
        }

        public string SelectedConfigName
        {
            get => SelectedConfig?.Name;
            set
            {
                // Only user profiles can be renamed, and blank text is ignored. The new name goes
                // into both the option and the matching stored curve, but it reaches disk only on
                // the next Confirm or ApplyAndSaveConfig.
                if (string.IsNullOrWhiteSpace(value))
                    return;
                var current = SelectedConfig;
                if (current != null && !IsDefaultProfile(current.Id) && current.Name != value)
                {
                    current.Name = value;
                    var curveInfo = _allUserCurvesInfo.FirstOrDefault(x => x.Id == current.Id && x.Region == CurrentRegion);
                    if (curveInfo != null)
                        curveInfo.Name = value;
                    OnPropertyChanged(nameof(SelectedConfigName));
                }
            }
        }

        public bool IsCpuSource
        {
            get => _isCpuSource;
            set
            {
                if (SetProperty(ref _isCpuSource, value))
                    OnSensorSourceChanged();
            }
        }

        public bool IsGpuSource
        {
            get => _isGpuSource;
            set
            {
                if (SetProperty(ref _isGpuSource, value))
                    OnSensorSourceChanged();
            }
        }

        public bool IsInletSource
        {
            get => _isInletSource;
            set
            {
                if (SetProperty(ref _isInletSource, value))
                    OnSensorSourceChanged();
            }
        }

        public bool IsOutletSource
        {
            get => _isOutletSource;
            set
            {
                if (SetProperty(ref _isOutletSource, value))
                    OnSensorSourceChanged();
            }
        }

        /// <summary>
        /// One pending edit. Points is null if FanCurve was null when the entry was made, and
        /// SensorSource can be None.
        /// </summary>
        private class CurveDirtyEntry
        {
            public List<FanCurvePoint> Points { get; set; }
            public EnumSensorSource SensorSource { get; set; }
        }

        public CustomWaterCoolingCurveViewModel(
            ConfigPersister<WaterCooling_26Config> config,
            evreNia.Notebook.Common.WaterCooling.WaterCoolingBleService bleService,
            Action onCurvesApplied = null)
        {
            _config = config;
            _bleService = bleService;
            _onCurvesApplied = onCurvesApplied;
        }

        /// <summary>
        /// Must run before use. Index 0 of the returned id list is the fan id and index 1 the pump
        /// id; a missing id becomes Guid.Empty, and the selection then falls back to the first
        /// profile.
        /// </summary>
        public void Initialize()
        {
            _allUserCurvesInfo = _config.GetCustomWaterCoolingCurves(out var currentIds);
            _currentFanId = currentIds.ElementAtOrDefault(0);
            _currentPumpId = currentIds.ElementAtOrDefault(1);
            // Called directly because _selectedIndex already starts at 0, so the setter on the
            // next line sees no change and would not refresh the profiles.
            RefreshProfiles();
            SelectedIndex = 0;
        }

        private void RefreshProfiles()
        {
            var region = CurrentRegion;
            // Builds new option objects on each call, so earlier option references no longer
            // belong to Configs. NameFunc closes over the curve info, so it reflects later renames
            // and re-reads the resource text for built-in ids.
            var options = _allUserCurvesInfo
                .Where(x => x.Region == region)
                .ToList()
                .Select(c => new WaterCoolingConfigOption
                {
                    Id = c.Id,
                    Name = IsDefaultProfile(c.Id) ? GetDefaultProfileName(c.Id) : c.Name,
                    NameFunc = () => IsDefaultProfile(c.Id) ? GetDefaultProfileName(c.Id) : c.Name
                })
                .ToList();

            Configs = new ObservableCollection<WaterCoolingConfigOption>(options);
            foreach (var opt in Configs)
                opt.Refresh();

            var currentId = region == EnumControlRegion.Fan ? _currentFanId : _currentPumpId;
            // Selects the region's remembered profile, falls back to the first one, and gives null
            // when the region has no curves.
            SelectedConfig = Configs.FirstOrDefault(x => x.Id == currentId) ?? Configs.FirstOrDefault();
        }

        private void OnRegionChanged()
        {
            RefreshProfiles();
        }

        private void OnConfigChanged()
        {
            if (SelectedConfig == null) return;

            var region = CurrentRegion;
            var dirtyKey = GetDirtyKey(SelectedConfig.Id, region);

            // A pending edit wins over the stored curve, so unsaved changes survive switching
            // profiles or regions and reappear on return.
            if (_dirtyConfigs.TryGetValue(dirtyKey, out var dirtyEntry))
            {
                FanCurve = new ObservableCollection<FanCurvePoint>(dirtyEntry.Points);
                // ApplySensorSourceToUi writes the flags under the sync guard, so just viewing a
                // profile creates no pending edit.
                ApplySensorSourceToUi(dirtyEntry.SensorSource);
            }
            else
            {
                // If the id is neither pending nor stored, FanCurve and the flags keep their
                // previous contents.
                var curve = _allUserCurvesInfo.FirstOrDefault(x => x.Region == region && x.Id == SelectedConfig.Id);
                if (curve != null)
                {
                    FanCurve = ConvertToPoints(curve.Temp_FanDutyAry);
                    ApplySensorSourceToUi(curve.SensorSource);
                }
            }

            // Selecting a profile also makes it the current one for its region, which is the id
            // that later saves record.
            if (region == EnumControlRegion.Fan)
                _currentFanId = SelectedConfig.Id;
            else
                _currentPumpId = SelectedConfig.Id;

            UpdateCurrentPoint();
        }

        private void OnSensorSourceChanged()
        {
            if (_isSyncingSensorSource || SelectedConfig == null) return;

            var source = BuildSensorSource();
            // Clearing the last checked source is refused. CPU is re-checked under the guard, so
            // this method is not re-entered, and CPU is recorded as the source.
            if (source == EnumSensorSource.None)
            {
                _isSyncingSensorSource = true;
                IsCpuSource = true;
                _isSyncingSensorSource = false;
                source = EnumSensorSource.CPU;
            }

            SaveDirtySensorSource(source);
            UpdateCurrentPoint();
        }

        /// <summary>
        /// Shows a flag set on the four toggles; for example, CPU|Outlet checks the first and
        /// fourth. A None set is shown as CPU only.
        /// </summary>
        private void ApplySensorSourceToUi(EnumSensorSource source)
        {
            _isSyncingSensorSource = true;
            IsCpuSource = source.HasFlag(EnumSensorSource.CPU);
            IsGpuSource = source.HasFlag(EnumSensorSource.GPU);
            IsInletSource = source.HasFlag(EnumSensorSource.Inlet);
            IsOutletSource = source.HasFlag(EnumSensorSource.Outlet);
            if (!IsCpuSource && !IsGpuSource && !IsInletSource && !IsOutletSource)
                IsCpuSource = true;
            _isSyncingSensorSource = false;
        }

        /// <summary>
        /// Inverse of ApplySensorSourceToUi: the checked toggles combine into one flag value, and
        /// None means nothing is checked.
        /// </summary>
        private EnumSensorSource BuildSensorSource()
        {
            var source = EnumSensorSource.None;
            if (IsCpuSource) source |= EnumSensorSource.CPU;
            if (IsGpuSource) source |= EnumSensorSource.GPU;
            if (IsInletSource) source |= EnumSensorSource.Inlet;
            if (IsOutletSource) source |= EnumSensorSource.Outlet;
            return source;
        }

        /// <summary>
        /// The new profile copies the given points and the current sensor flags, and its name is
        /// numbered after the selected profile's name.
        /// </summary>
        public void AddProfile(List<FanCurvePoint> points)
        {
            var region = CurrentRegion;
            var newId = Guid.NewGuid();
            var baseName = NotebookResources.CustomConfig;
            if (SelectedConfig != null)
            {
                baseName = SelectedConfig.Name;
                if (string.IsNullOrWhiteSpace(baseName))
                    baseName = SelectedConfig.NameFunc?.Invoke();
                if (string.IsNullOrWhiteSpace(baseName))
                    baseName = NotebookResources.CustomConfig;

                // A trailing parenthesised part is stripped so copies of copies stay in one
                // numbered series. Both "Quiet (2)" and "Quiet (eco)" become "Quiet"; a name
                // beginning with " (" is kept because lastIndex must be above 0.
                if (baseName.EndsWith(")"))
                {
                    var lastIndex = baseName.LastIndexOf(" (");
                    if (lastIndex > 0)
                        baseName = baseName.Substring(0, lastIndex);
                }
            }

            // Finds the highest number already used with this base name in the region and adds
            // one. With "Quiet", "Quiet (1)" and "Quiet (3)" present, the new name is "Quiet (4)";
            // a number that fails int.TryParse is ignored.
            var maxNumber = 0;
            var prefix = baseName + " (";
            var suffix = ")";
            foreach (var s in _allUserCurvesInfo.Where(x => x.Region == region))
            {
                if (s.Name == null)
                    s.Name = SelectedConfig?.NameFunc?.Invoke();
                if (s.Name == baseName)
                    continue;
                if (s.Name != null && s.Name.StartsWith(prefix) && s.Name.EndsWith(suffix))
                {
                    var content = s.Name.Substring(prefix.Length, s.Name.Length - prefix.Length - suffix.Length);
                    if (int.TryParse(content, out var num) && num > maxNumber)
                        maxNumber = num;
                }
            }

            var newName = $"{baseName} ({maxNumber + 1})";
            var info = new WaterCoolingCustomCurveInfo
            {
                Id = newId,
                Name = newName,
                Region = region,
                SensorSource = BuildSensorSource(),
                Temp_FanDutyAry = points.Select(p => new uint[] { p.X, p.Y }).ToArray()
            };

            // Points failing the eight-point check add nothing and raise no error.
            if (!IsValid(info))
                return;

            _allUserCurvesInfo.Add(info);
            RefreshProfiles();
            // Selecting the new option runs OnConfigChanged, which makes newId the region's
            // current id before Confirm saves the id list.
            SelectedConfig = Configs.FirstOrDefault(x => x.Id == newId);
            // Confirm saves the whole curve list with the new profile.
            Confirm(info);
        }

        public void RemoveProfile()
        {
            // An empty selection or a built-in profile is left untouched.
            if (SelectedConfig == null || IsDefaultProfile(SelectedConfig.Id))
                return;

            var region = CurrentRegion;
            var info = _allUserCurvesInfo.FirstOrDefault(x => x.Id == SelectedConfig.Id && x.Region == region);
            if (info != null)
            {
                // Both positions are captured before removal: index to reselect a neighbour,
                // infoIndex to reinsert at the same place if saving fails.
                var index = Configs.IndexOf(SelectedConfig);
                var infoIndex = _allUserCurvesInfo.IndexOf(info);
                _allUserCurvesInfo.Remove(info);
                RefreshProfiles();

                // If the region has no profiles left, the removal stays in memory only and nothing
                // is saved.
                if (Configs.Count > 0)
                {
                    // Keeps the same position, or takes the last item when the removed one was
                    // last. Removing index 2 of 3 leaves 2 items and selects index 1.
                    var newIndex = Math.Min(index, Configs.Count - 1);
                    SelectedConfig = Configs[newIndex];

                    if (region == EnumControlRegion.Fan)
                        _currentFanId = SelectedConfig.Id;
                    else
                        _currentPumpId = SelectedConfig.Id;

                    // A deletion is saved and sent to the cooler at once, together with any
                    // pending edits to other profiles. If that fails, the profile is restored.
                    if (!ApplyAndSaveConfig())
                    {
                        // Rollback restores the list order and the region's current id, then
                        // rebuilds Configs, which reselects the restored profile.
                        _allUserCurvesInfo.Insert(infoIndex, info);
                        if (region == EnumControlRegion.Fan)
                            _currentFanId = info.Id;
                        else
                            _currentPumpId = info.Id;
                        RefreshProfiles();
                    }
                }
            }
        }

        /// <summary>
        /// Discards the pending edit, then reloads points and flags from the persister's defaults
        /// for a built-in profile or from the stored curve otherwise.
        /// </summary>
        public void ResetCurve()
        {
            if (SelectedConfig == null)
                return;

            var dirtyKey = GetDirtyKey(SelectedConfig.Id, CurrentRegion);
            _dirtyConfigs.Remove(dirtyKey);

            if (IsDefaultProfile(SelectedConfig.Id))
            {
                var defaultCurve = _config.GetDefaultConfigs().FirstOrDefault(x => x.Region == CurrentRegion && x.Id == SelectedConfig.Id);
                if (defaultCurve != null)
                {
                    FanCurve = ConvertToPoints(defaultCurve.Temp_FanDutyAry);
                    ApplySensorSourceToUi(defaultCurve.SensorSource);
                }
            }
            else
            {
                var info = _allUserCurvesInfo.FirstOrDefault(x => x.Region == CurrentRegion && x.Id == SelectedConfig.Id);
                if (info != null)
                {
                    FanCurve = ConvertToPoints(info.Temp_FanDutyAry);
                    ApplySensorSourceToUi(info.SensorSource);
                }
            }

            // The reloaded points become a new pending edit, so the next ApplyAndSaveConfig writes
            // them back. For a built-in profile this replaces any stored copy in the list with the
            // default.
            if (FanCurve != null && FanCurve.Count > 0)
                SaveDirtyPoints(FanCurve.ToList());
            UpdateCurrentPoint();
        }

        /// <summary>
        /// Points are not validated here; invalid points stay pending and FlushDirtyToCurves skips
        /// them.
        /// </summary>
        public void ModifyConfig(IEnumerable<FanCurvePoint> newPoints)
        {
            if (newPoints == null || SelectedConfig == null)
                return;
            var list = newPoints.ToList();
            // The old collection is emptied before it is replaced, so anything still holding that
            // instance sees no points.
            FanCurve?.Clear();
            FanCurve = new ObservableCollection<FanCurvePoint>(list);
            SaveDirtyPoints(list);
        }

        public bool ApplyAndSaveConfig()
        {
            // Order matters: pending edits are folded into the list before it is saved and sent,
            // and they are cleared only after every step succeeds. On any exception the method
            // returns false and the pending entries remain, although the list already holds the
            // flushed values.
            try
            {
                FlushDirtyToCurves();
                _config.SaveCustomFanCurves(_allUserCurvesInfo, new List<Guid> { _currentFanId, _currentPumpId });
                _config.Save();
                _bleService?.ApplyCustomCurves();
                _onCurvesApplied?.Invoke();
                ClearAppliedDirty();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the list and the current ids to the config without calling the BLE service. It
        /// drops only this curve's pending entry; pending edits to other profiles are neither
        /// flushed nor cleared.
        /// </summary>
        private bool Confirm(WaterCoolingCustomCurveInfo curve)
        {
            if (!IsValid(curve))
                return false;

            var existing = _allUserCurvesInfo.FindIndex(x => x.Id == curve.Id && x.Region == curve.Region);
            if (existing != -1)
                _allUserCurvesInfo[existing] = curve;
            else
                _allUserCurvesInfo.Add(curve);

            _config.SaveCustomFanCurves(_allUserCurvesInfo, new List<Guid> { _currentFanId, _currentPumpId });
            _config.Save();

            _dirtyConfigs.Remove(GetDirtyKey(curve.Id, curve.Region));
            return true;
        }

        private void FlushDirtyToCurves()
        {
            // An entry with a valid eight-point curve replaces both the stored points and flags;
            // otherwise only a non-None flag set is copied. Entries whose key fails to parse or
            // whose curve is no longer listed are skipped.
            foreach (var kvp in _dirtyConfigs)
            {
                if (!TryParseDirtyKey(kvp.Key, out var id, out var region))
                    continue;
                var entry = kvp.Value;
                if (entry.Points != null && IsValid(entry.Points))
                {
                    var idx = _allUserCurvesInfo.FindIndex(x => x.Id == id && x.Region == region);
                    if (idx != -1)
                    {
                        _allUserCurvesInfo[idx].Temp_FanDutyAry = ConvertToAry(entry.Points);
                        _allUserCurvesInfo[idx].SensorSource = entry.SensorSource;
                    }
                }
                else if (entry.SensorSource != EnumSensorSource.None)
                {
                    var idx = _allUserCurvesInfo.FindIndex(x => x.Id == id && x.Region == region);
                    if (idx != -1)
                        _allUserCurvesInfo[idx].SensorSource = entry.SensorSource;
                }
            }
        }

        private void ClearAppliedDirty()
        {
            // Iterates a copy of the keys because removing from a Dictionary while enumerating it
            // throws. An entry is dropped whenever its curve is still listed, including one whose
            // invalid points were never written.
            foreach (var key in _dirtyConfigs.Keys.ToList())
            {
                if (!TryParseDirtyKey(key, out var id, out var region))
                    continue;
                var isInList = _allUserCurvesInfo.FirstOrDefault(x => x.Id == id && x.Region == region);
                if (isInList != null)
                    _dirtyConfigs.Remove(key);
            }
        }

        /// <summary>
        /// Creates or updates the entry for the selected profile and region, and always re-reads
        /// the flags from the toggles so the entry holds both points and current sources.
        /// </summary>
        private void SaveDirtyPoints(List<FanCurvePoint> points)
        {
            if (SelectedConfig == null) return;
            var key = GetDirtyKey(SelectedConfig.Id, CurrentRegion);
            if (!_dirtyConfigs.TryGetValue(key, out var entry))
                entry = new CurveDirtyEntry { SensorSource = BuildSensorSource() };
            entry.Points = points;
            entry.SensorSource = BuildSensorSource();
            _dirtyConfigs[key] = entry;
        }

        /// <summary>
        /// Keeps existing pending points; when there are none, it snapshots the current FanCurve so
        /// the entry carries a full curve along with the new flags.
        /// </summary>
        private void SaveDirtySensorSource(EnumSensorSource source)
        {
            if (SelectedConfig == null) return;
            var key = GetDirtyKey(SelectedConfig.Id, CurrentRegion);
            if (!_dirtyConfigs.TryGetValue(key, out var entry))
                entry = new CurveDirtyEntry { Points = FanCurve?.ToList() };
            entry.SensorSource = source;
            if (entry.Points == null && FanCurve != null)
                entry.Points = FanCurve.ToList();
            _dirtyConfigs[key] = entry;
        }

        /// <summary>
        /// CPU and GPU readings go both to the view and to the BLE service's buffer.
        /// </summary>
        public void RefreshhardwareMonitorInfo(uint cpuTemp, uint gpuTemp)
        {
            CpuTemp = cpuTemp;
            GpuTemp = gpuTemp;
            _bleService?.UpdateBuffer(cpuTemp, gpuTemp);
        }

        /// <summary>
        /// Each changed setter recomputes CurrentPoint, so one call can recompute it up to four
        /// times.
        /// </summary>
        public void UpdateStatus(float inletTemp, float outletTemp, uint fanDuty, uint pumpPwmDuty)
        {
            InletTemp = inletTemp;
            OutletTemp = outletTemp;
            FanSourceTemp = inletTemp;
            PumpSourceTemp = outletTemp;
            FanDuty = fanDuty;
            PumpPwmDuty = pumpPwmDuty;
        }

        /// <summary>
        /// X is the rounded effective temperature and Y is the shown region's duty. Math.Round
        /// sends halves to the even neighbour, so 32.5 gives 32 and 33.5 gives 34.
        /// </summary>
        private void UpdateCurrentPoint()
        {
            var regionSource = BuildSensorSource();
            EffectiveTemp = ResolveEffectiveTemperature(regionSource);
            var duty = CurrentRegion == EnumControlRegion.Fan ? FanDuty : PumpPwmDuty;
            CurrentPoint = new FanCurvePoint((uint)Math.Round(EffectiveTemp), duty);
        }

        /// <summary>
        /// Returns the highest positive reading among the selected sensors, or 0 when none
        /// qualifies. For CPU|Inlet with CPU at 65 and inlet at 31.5 the result is 65; with CPU at
        /// 0 it is 31.5.
        /// </summary>
        private float ResolveEffectiveTemperature(EnumSensorSource sources)
        {
            float result = 0f;

            if (sources.HasFlag(EnumSensorSource.CPU) && CpuTemp > 0)
                result = Math.Max(result, CpuTemp);

            if (sources.HasFlag(EnumSensorSource.GPU) && GpuTemp > 0)
                result = Math.Max(result, GpuTemp);

            if (sources.HasFlag(EnumSensorSource.Inlet) && InletTemp > 0)
                result = Math.Max(result, InletTemp);

            if (sources.HasFlag(EnumSensorSource.Outlet) && OutletTemp > 0)
                result = Math.Max(result, OutletTemp);

            return result;
        }

        /// <summary>
        /// A Guid's default text uses hyphens, not underscores, so splitting the key on '_' gives
        /// back exactly the id and the region name.
        /// </summary>
        private static string GetDirtyKey(Guid id, EnumControlRegion region) => $"{id}_{region}";

        /// <summary>
        /// Returns false with Guid.Empty and Fan when the key has fewer than two parts or either
        /// part fails to parse.
        /// </summary>
        private static bool TryParseDirtyKey(string key, out Guid id, out EnumControlRegion region)
        {
            id = Guid.Empty;
            region = EnumControlRegion.Fan;
            var parts = key.Split('_');
            if (parts.Length < 2) return false;
            if (!Guid.TryParse(parts[0], out id)) return false;
            if (!Enum.TryParse(parts[1], out region)) return false;
            return true;
        }

        /// <summary>
        /// A valid curve has exactly eight points, each coordinate at most 100, with X and Y both
        /// non-decreasing. (40,30) after (35,30) passes; (40,25) after (35,30) fails because the
        /// duty falls.
        /// </summary>
        private bool IsValid(List<FanCurvePoint> fanCurve)
        {
            if (fanCurve.Count != 8) return false;
            for (int i = 0; i < 8; i++)
            {
                var p = fanCurve[i];
                if (p.X > 100 || p.Y > 100) return false;
                if (i > 0)
                {
                    if (p.X >= fanCurve[i - 1].X && p.Y >= fanCurve[i - 1].Y) continue;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Applies the same rule to the stored array form. Each row needs at least two values, and
        /// any exception, such as one from a null row, counts as invalid.
        /// </summary>
        private bool IsValid(WaterCoolingCustomCurveInfo info)
        {
            try
            {
                var ary = info.Temp_FanDutyAry;
                if (ary == null || ary.Length != 8) return false;
                for (int i = 0; i < 8; i++)
                {
                    if (ary[i].Length < 2) return false;
                    if (ary[i][0] > 100 || ary[i][1] > 100) return false;
                    if (i > 0)
                    {
                        if (ary[i][0] < ary[i - 1][0] || ary[i][1] < ary[i - 1][1]) return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the first two values of each row; a null array gives an empty collection.
        /// </summary>
        private static ObservableCollection<FanCurvePoint> ConvertToPoints(uint[][] ary)
        {
            if (ary == null) return new ObservableCollection<FanCurvePoint>();
            return new ObservableCollection<FanCurvePoint>(
                ary.Select(x => new FanCurvePoint(x[0], x[1])).ToList());
        }

        private static uint[][] ConvertToAry(IEnumerable<FanCurvePoint> points)
        {
            return points.Select(p => new uint[] { p.X, p.Y }).ToArray();
        }

        /// <summary>
        /// Refreshes each option, whose NameFunc re-reads NotebookResources for built-in profiles.
        /// </summary>
        public void RefreshLanguage()
        {
            foreach (var config in Configs)
                config.Refresh();
        }
    }
}
