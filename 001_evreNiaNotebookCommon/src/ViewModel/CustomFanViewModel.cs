/*
 * Lets the user edit, store and apply custom fan curves for two fan regions, where Region0 pairs
 * with the CPU fields and Region1 with the GPU fields. Initialize loads every stored curve and the
 * two active ids from the fan-control API. Changing the selected index rebuilds the profile list
 * for that region, and selecting a profile loads its points. ModifyConfig and ResetCurve keep
 * edits in a map keyed by "id_region"; ApplyAndSaveConfig validates them, writes them into the
 * shared curve list, saves it with the active ids and pushes the active curves to the hardware.
 * When saving or applying fails, the fans are switched to automatic mode.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Common;

namespace evreNia.Notebook.Common.ViewModel
{
    public class CustomFanViewModel : NotebookViewModelBase, IDisposable
    {
        /// <summary>
        /// Required capability; the constructor throws when the API does not implement it.
        /// </summary>
        private readonly ICustomFanControl _fanControl;
        /// <summary>
        /// Null when the API has no software control; it is only used to forward sensor readings.
        /// </summary>
        public readonly ICustomFanControlBySoftware _softwareControl;

        /// <summary>
        /// Index 0 maps to Region0 and 1 to Region1; an out-of-range index yields the enum's
        /// default value through ElementAtOrDefault.
        /// </summary>
        private static readonly EnumFanControlRegion[] IndexToRegionMap = { EnumFanControlRegion.Region0, EnumFanControlRegion.Region1 };

        private uint _cpuTemp;
        private uint _cpuDuty;
        private uint _gpuTemp;
        private uint _gpuDuty;

        private ObservableCollection<FanConfigOption> _configs = new ObservableCollection<FanConfigOption>();
        private FanConfigOption _selectedConfig;
        private int _selectedIndex;
        private ObservableCollection<FanCurvePoint> _fanCurve = new ObservableCollection<FanCurvePoint>();
        private FanCurvePoint currentPoint;
        /// <summary>
        /// The active curve id for each region; it is saved with the curves and picks the curve
        /// sent to the hardware.
        /// </summary>
        private Guid _currentCpuId;
        private Guid _currentGpuId;

        /// <summary>
        /// Unsaved edits keyed "{Guid}_{region}". The Guid text uses hyphens, not underscores, so
        /// ApplyAndSaveConfig can split the key on '_' to recover both parts.
        /// </summary>
        private Dictionary<string, List<FanCurvePoint>> _dirtyConfigs = new Dictionary<string, List<FanCurvePoint>>();
        /// <summary>
        /// All curves for both regions. It is the source for the profile lists and the list handed
        /// to SaveCustomFanCurves.
        /// </summary>
        private List<CustomFanCurveInfo> _allUserCurvesInfo = new List<CustomFanCurveInfo>();
        /// <summary>
        /// Only the balance curve counts as default: it cannot be renamed or removed, and
        /// ResetCurve reloads it from the factory configs.
        /// </summary>
        public static bool IsDefaultProfile(Guid id) => id == ConfigConst.BalanceFanCurveId;
        public static string GetDefaultProfileName(Guid id)
        {
            if (id == ConfigConst.BalanceFanCurveId) return NotebookResources.CustomConfig;
            return string.Empty;
        }

        public uint CpuTemp
        {
            get => _cpuTemp;
            set => SetProperty(ref _cpuTemp, value);
        }

        public uint CpuDuty
        {
            get => _cpuDuty;
            set => SetProperty(ref _cpuDuty, value);
        }

        public uint GpuTemp
        {
            get => _gpuTemp;
            set => SetProperty(ref _gpuTemp, value);
        }

        public uint GpuDuty
        {
            get => _gpuDuty;
            set => SetProperty(ref _gpuDuty, value);
        }

        public ObservableCollection<FanConfigOption> Configs
        {
            get => _configs;
            set => SetProperty(ref _configs, value);
        }

        public FanConfigOption SelectedConfig
        {
            get => _selectedConfig;
            set
            {
                // A null pushed while a selection exists and the list is non-empty is ignored, so
                // the selection is not cleared. When the list is empty, null is accepted.
                if (value == null && _selectedConfig != null && Configs.Count > 0)
                {
                    return;
                }
                // Loading points and recording the active id only run when SetProperty reports a
                // change.
                if (SetProperty(ref _selectedConfig, value))
                {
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
                // Setting the same index again does not rebuild the list.
                if (SetProperty(ref _selectedIndex, value))
                {
                    OnRegionChanged();
                }
            }
        }

        private EnumFanControlRegion CurrentRegion => IndexToRegionMap.ElementAtOrDefault(SelectedIndex);


        public ObservableCollection<FanCurvePoint> FanCurve
        {
            get => _fanCurve;
            set => SetProperty(ref _fanCurve, value);
        }

        public FanCurvePoint CurrentPoint
        {
            get => currentPoint;
            set => SetProperty(ref currentPoint, value);
        }

        public string SelectedConfigName
        {
            get => SelectedConfig?.Name;
            set
            {
                // Blank names, default profiles and unchanged names are ignored. The matching
                // stored curve is renamed too, so the new name is written by the next save.
                if (string.IsNullOrWhiteSpace(value)) return;
                var current = SelectedConfig;
                if (current != null && !IsDefaultProfile(current.Id) && current.Name != value)
                {
                    current.Name = value;
                    var info = _allUserCurvesInfo.FirstOrDefault(x => x.Id == current.Id && x.Region == CurrentRegion);
                    if (info != null) info.Name = value;
                    OnPropertyChanged(nameof(SelectedConfigName));
                }
            }
        }

        public CustomFanViewModel(INotebookAPI api)
        {
            _fanControl = api as ICustomFanControl;
            _softwareControl = _fanControl as ICustomFanControlBySoftware;
            // Throws when the API lacks custom fan control, so _fanControl is non-null from here
            // on.
            if (_fanControl == null) throw new Exception("Not supported CustomFan");
        }

        public void Initialize(NotebookState state)
        {
            _allUserCurvesInfo = _fanControl.GetCustomFanCurves(out var activeList);


            // The first active id belongs to Region0 and the second to Region1; a missing entry
            // becomes Guid.Empty.
            _currentCpuId = activeList.ElementAtOrDefault(0);
            _currentGpuId = activeList.ElementAtOrDefault(1);


            // Called directly because setting SelectedIndex to 0 while it is already 0 does not
            // trigger OnRegionChanged.
            RefreshProfiles();
            SelectedIndex = 0;
        }
        private void RefreshProfiles()
        {
            EnumFanControlRegion region = CurrentRegion;

            // Only curves of the displayed region become options.
            var cpuConfigs = _allUserCurvesInfo.Where(x => x.Region == region).ToList();

            // NameFunc captures the stored curve, so it returns that curve's name at call time
            // rather than a copy.
            var list = cpuConfigs.Select(c => new FanConfigOption
            {
                Id = c.Id,
                Name = IsDefaultProfile(c.Id) ? GetDefaultProfileName(c.Id) : c.Name,
                NameFunc = () => IsDefaultProfile(c.Id) ? GetDefaultProfileName(c.Id) : c.Name
            }).ToList();

            // The options are new objects, so the old SelectedConfig is no longer in the list. The
            // assignment below therefore always counts as a change and reloads the points.
            Configs = new ObservableCollection<FanConfigOption>(list);

            foreach (var opt in Configs) opt.Refresh();
            Guid currentId = region == EnumFanControlRegion.Region0 ? _currentCpuId : _currentGpuId;

            // Falls back to the first option when the active id is not in this region, for example
            // Guid.Empty after a missing active entry.
            SelectedConfig = Configs.FirstOrDefault(x => x.Id == currentId) ?? Configs.FirstOrDefault();
        }

        private void OnRegionChanged()
        {
            RefreshProfiles();
        }

        private void OnConfigChanged()
        {
            // Unsaved edits win over the stored points. If neither is found, FanCurve keeps the
            // previous region's points.
            if (SelectedConfig == null) return;

            var region = CurrentRegion;
            string dirtyKey = $"{SelectedConfig.Id}_{region}";


            if (_dirtyConfigs.TryGetValue(dirtyKey, out var tempPoints))
            {
                FanCurve = new ObservableCollection<FanCurvePoint>(tempPoints);
            }
            else
            {
                var info = _allUserCurvesInfo.FirstOrDefault(x => x.Region == region && x.Id == SelectedConfig.Id);
                if (info != null)
                {
                    FanCurve = ConvertToPoints(info.Temp_FanDutyAry);
                }
            }

            // Selecting a profile makes it active for its region in memory; this is written by the
            // next save.
            if (region == EnumFanControlRegion.Region0)
            {
                _currentCpuId = SelectedConfig.Id;
            }
            else if (region == EnumFanControlRegion.Region1)
            {
                _currentGpuId = SelectedConfig.Id;
            }
        }

        /// <summary>
        /// Adds a curve for the current region. Its name is the base name plus the next free
        /// number: if "Quiet (2)" is selected, the base is "Quiet"; with "Quiet (1)" and "Quiet
        /// (3)" present, the new name is "Quiet (4)".
        /// </summary>
        public void AddProfile(List<FanCurvePoint> points)
        {
            EnumFanControlRegion region = CurrentRegion;
            Guid newId = Guid.NewGuid();

            string baseName = NotebookResources.CustomConfig;
            if (SelectedConfig != null)
            {
                baseName = SelectedConfig.Name;
                if (string.IsNullOrWhiteSpace(baseName)) baseName = SelectedConfig.NameFunc?.Invoke();
                if (string.IsNullOrWhiteSpace(baseName)) baseName = NotebookResources.CustomConfig;

                // If the selected name already has an index like "Name (1)", strip it to find the true base name
                if (baseName.EndsWith(")"))
                {
                    int lastOpen = baseName.LastIndexOf(" (");
                    // Requiring lastOpen > 0 keeps a name that begins with " (" from being cut
                    // down to an empty base.
                    if (lastOpen > 0)
                    {
                        baseName = baseName.Substring(0, lastOpen);
                    }
                }
            }

            int maxIndex = 0;
            string prefix = baseName + " (";
            string suffix = ")";

            foreach (var c in _allUserCurvesInfo.Where(x => x.Region == region))
            {
                if (c.Name == null) c.Name = SelectedConfig.NameFunc?.Invoke();
                // A curve named exactly the base name does not count as a number. Names whose
                // middle part is not an integer are also ignored.
                if (c.Name == baseName) continue;

                if (c.Name.StartsWith(prefix) && c.Name.EndsWith(suffix))
                {
                    string middle = c.Name.Substring(prefix.Length, c.Name.Length - prefix.Length - suffix.Length);
                    if (int.TryParse(middle, out int parsedIndex))
                    {
                        if (parsedIndex > maxIndex)
                        {
                            maxIndex = parsedIndex;
                        }
                    }
                }
            }

            string newName = $"{baseName} ({maxIndex + 1})";




            var newCurveInfo = new CustomFanCurveInfo
            {
                Id = newId,
                Name = newName,
                Region = region,
                Temp_FanDutyAry = points.Select(p => new uint[] { p.X, p.Y }).ToArray()
            };

            // Invalid points are dropped silently; nothing is added or saved.
            if (!IsValid(newCurveInfo)) return;

            _allUserCurvesInfo.Add(newCurveInfo);


            RefreshProfiles();
            // Selecting the new option loads its points and makes it active for this region before
            // Confirm saves the active ids.
            SelectedConfig = Configs.FirstOrDefault(x => x.Id == newId);


            Confirm(newCurveInfo);
        }

        public void RemoveProfile()
        {
            // Default profiles cannot be removed.
            if (SelectedConfig == null || IsDefaultProfile(SelectedConfig.Id)) return;

            EnumFanControlRegion region = CurrentRegion;

            var info = _allUserCurvesInfo.FirstOrDefault(x => x.Id == SelectedConfig.Id && x.Region == region);
            if (info != null)
            {
                int index = Configs.IndexOf(SelectedConfig);
                _allUserCurvesInfo.Remove(info);
                RefreshProfiles();
                if (Configs.Count > 0)
                {
                    // Keeps the same position where possible. For example, removing the third of
                    // three options leaves two, so min(2, 1) selects index 1.
                    int newIndex = Math.Min(index, Configs.Count - 1);
                    SelectedConfig = Configs[newIndex];
                    if (region == EnumFanControlRegion.Region0)
                    {
                        _currentCpuId = SelectedConfig.Id;
                    }
                    else if (region == EnumFanControlRegion.Region1)
                    {
                        _currentGpuId = SelectedConfig.Id;
                    }
                    // The removal is written by this save. When the region's list becomes empty,
                    // nothing is saved or applied.
                    ApplyAndSaveConfig();
                }
            }
        }

        /// <summary>
        /// Discards unsaved edits and reloads the points: factory values for the default profile,
        /// the last stored points otherwise. The reloaded points are stored as an edit, so the next
        /// ApplyAndSaveConfig writes them.
        /// </summary>
        public void ResetCurve()
        {
            if (SelectedConfig == null) return;
            string dirtyKey = $"{SelectedConfig.Id}_{CurrentRegion}";
            _dirtyConfigs.Remove(dirtyKey);

            if (IsDefaultProfile(SelectedConfig.Id))
            {
                var defInfo = _fanControl.GetDefaultConfigs().FirstOrDefault(x => x.Region == CurrentRegion && x.Id == SelectedConfig.Id);
                if (defInfo != null)
                {
                    FanCurve = ConvertToPoints(defInfo.Temp_FanDutyAry);
                    _dirtyConfigs[dirtyKey] = FanCurve.ToList();
                }
            }
            else
            {
                var savedInfo = _allUserCurvesInfo.FirstOrDefault(x => x.Region == CurrentRegion && x.Id == SelectedConfig.Id);
                if (savedInfo != null)
                {
                    FanCurve = ConvertToPoints(savedInfo.Temp_FanDutyAry);
                    _dirtyConfigs[dirtyKey] = FanCurve.ToList();
                }
            }


        }

        /// <summary>
        /// Only replaces the shown curve and records the points as an edit. Validation waits until
        /// ApplyAndSaveConfig, which skips invalid edits.
        /// </summary>
        public void ModifyConfig(IEnumerable<FanCurvePoint> newPoints)
        {
            if (newPoints == null || SelectedConfig == null) return;

            var points = newPoints.ToList();
            FanCurve?.Clear();
            FanCurve = new ObservableCollection<FanCurvePoint>(points);

            string dirtyKey = $"{SelectedConfig.Id}_{CurrentRegion}";
            _dirtyConfigs[dirtyKey] = points;

        }
        /// <summary>
        /// A valid curve has exactly eight points with X at 35, 40, 50, 60, 70, 80, 90 and 100 in
        /// that order, and Y between the matching minimum and 100. For example, (60, 25) fails
        /// because the minimum at 60 is 30.
        /// </summary>
        private bool IsValid(IEnumerable<FanCurvePoint> fanCurve)
        {
            var list = fanCurve.ToList();
            if (list.Count != 8) return false;

            uint[] expectedX = { 35, 40, 50, 60, 70, 80, 90, 100 };
            uint[] minY = { 0, 0, 0, 30, 40, 50, 80, 80 };
            for (int i = 0; i < 8; i++)
            {
                var p = list[i];
                if (p.X != expectedX[i]) return false;
                if (p.Y < minY[i]) return false;
                if (p.Y > 100) return false;
            }
            return true;
        }

        /// <summary>
        /// The same rule for the stored array form. A row that is null throws inside the try and
        /// yields false.
        /// </summary>
        private bool IsValid(CustomFanCurveInfo info)
        {
            try
            {
                var arr = info.Temp_FanDutyAry;
                if (arr == null || arr.Length != 8) return false;

                uint[] expectedX = { 35, 40, 50, 60, 70, 80, 90, 100 };
                uint[] minY = { 0, 0, 0, 30, 40, 50, 80, 80 };

                for (int i = 0; i < 8; i++)
                {
                    if (arr[i].Length < 2) return false;
                    if (arr[i][0] != expectedX[i]) return false;
                    if (arr[i][1] < minY[i]) return false;
                    if (arr[i][1] > 100) return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts or replaces the curve, saves all curves with the active ids and drops its
        /// pending edit. It does not push curves to the hardware.
        /// </summary>
        private bool Confirm(CustomFanCurveInfo curve)
        {
            bool result = false;
            try
            {

                if (!IsValid(curve)) return false;

                int index = _allUserCurvesInfo.FindIndex(x => x.Id == curve.Id && x.Region == curve.Region);
                if (index != -1) _allUserCurvesInfo[index] = curve; else _allUserCurvesInfo.Add(curve);

                _fanControl.SaveCustomFanCurves(_allUserCurvesInfo, new List<Guid> { _currentCpuId, _currentGpuId });
                result = true;

                string dirtyKey = $"{curve.Id}_{curve.Region}";
                if (_dirtyConfigs.ContainsKey(dirtyKey)) _dirtyConfigs.Remove(dirtyKey);

            }
            catch (Exception)
            {

            }
            finally
            {
                // If the curve is invalid or the save fails, the fans are switched to automatic
                // mode.
                if (!result)
                {
                    _fanControl.SetFanMode(EnumFanMode.Auto);
                }
            }
            return result;

        }

        public bool ApplyAndSaveConfig()
        {
            bool result = false;
            try
            {
                // Invalid edits are skipped. Applied edits stay in the map, so reselecting a
                // profile still shows them.
                foreach (var kvp in _dirtyConfigs)
                {
                    var points = kvp.Value;
                    if (!IsValid(points)) continue;

                    var parts = kvp.Key.Split('_');
                    string id = parts[0];
                    string region = parts[1];

                    // The region is matched by its enum name, the same text used when the key was
                    // built.
                    var index = _allUserCurvesInfo.FindIndex(x => x.Id == Guid.Parse(id) && x.Region.ToString() == region);
                    if (index != -1)
                    {
                        _allUserCurvesInfo[index].Temp_FanDutyAry = ConvertToAry(points);
                    }
                }

                _fanControl.SaveCustomFanCurves(_allUserCurvesInfo, new List<Guid> { _currentCpuId, _currentGpuId });

                // Either entry is null when the active id has no curve in that region; that null
                // is passed to SetCustomFan.
                var cpuInfo = _allUserCurvesInfo.FirstOrDefault(x => x.Id == _currentCpuId && x.Region == EnumFanControlRegion.Region0);
                var gpuInfo = _allUserCurvesInfo.FirstOrDefault(x => x.Id == _currentGpuId && x.Region == EnumFanControlRegion.Region1);
                result = _fanControl.SetCustomFan(new List<CustomFanCurveInfo>() { cpuInfo, gpuInfo });
            }
            catch (Exception)
            {

            }
            finally
            {
                if (!result)
                {
                    _fanControl.SetFanMode(EnumFanMode.Auto);
                }
            }
            return result;

        }
        /// <summary>
        /// The readings must be CPU temperature, CPU duty, GPU temperature and GPU duty, in that
        /// order. Fewer than four values throws. CurrentPoint shows the live reading for the
        /// displayed region.
        /// </summary>
        public void RefreshhardwareMonitorInfo(params uint[] sensorInfo)
        {
            CpuTemp = sensorInfo[0];
            CpuDuty = sensorInfo[1];
            GpuTemp = sensorInfo[2];
            GpuDuty = sensorInfo[3];

            if (CurrentRegion == EnumFanControlRegion.Region0)
            {
                CurrentPoint = new FanCurvePoint { X = CpuTemp, Y = CpuDuty };
            }
            else if (CurrentRegion == EnumFanControlRegion.Region1)
            {
                CurrentPoint = new FanCurvePoint { X = GpuTemp, Y = GpuDuty };
            }

            // The full reading array is forwarded unchanged when software control exists.
            _softwareControl?.UpdateBuffer(sensorInfo);
        }

        #region Conversion Helpers

        /// <summary>
        /// Each row's first two values become X and Y; a shorter row throws. A null array gives an
        /// empty curve.
        /// </summary>
        private ObservableCollection<FanCurvePoint> ConvertToPoints(uint[][] ary)
        {
            if (ary == null) return new ObservableCollection<FanCurvePoint>();
            return new ObservableCollection<FanCurvePoint>(ary.Select(x => new FanCurvePoint(x[0], x[1])).ToList());
        }

        private uint[][] ConvertToAry(IEnumerable<FanCurvePoint> points)
        {
            return points.Select(p => new uint[] { p.X, p.Y }).ToArray();
        }
        #endregion

        /// <summary>
        /// Only default profiles change their shown name, through FanConfigOption.Refresh.
        /// </summary>
        public void RefreshLanguage()
        {
            foreach (var c in Configs)
            {
                c.Refresh();
            }
        }

        public void Dispose()
        {

        }
    }

    /// <summary>
    /// One entry in the profile list. Name can be edited; NameFunc recomputes the name from the
    /// stored curve.
    /// </summary>
    public class FanConfigOption : NotebookViewModelBase
    {
        private string _name;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public Guid Id { get; set; }
        public Func<string> NameFunc { get; set; }

        /// <summary>
        /// The default profile re-reads its localized name. The explicit notification fires even
        /// when the text is unchanged.
        /// </summary>
        public void Refresh()
        {
            if (CustomFanViewModel.IsDefaultProfile(Id))
            {
                Name = CustomFanViewModel.GetDefaultProfileName(Id);
                OnPropertyChanged(nameof(Name));
            }
        }
    }
}
