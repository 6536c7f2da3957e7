/*
 * Lets the user view, edit, add, remove and apply power-supply fan curves stored in a
 * PowerSupplyConfig. Each curve has 21 points at 5-degree steps. Initialize must run first: it
 * seeds the config, builds Configs and selects the current curve. Dragged edits go into FanCurve
 * and into _dirtyProfiles, keyed by profile id. Switching profiles, adding a profile or applying
 * copies those pending points into the in-memory curve through FlushDirtyToMemory, but only
 * Initialize, AddProfile, RemoveProfile and ApplyAndSaveConfig call SaveConfig, and only
 * ApplyAndSaveConfig sends a curve to the device.
 */
using evreNia.Contracts;
using evreNia.Contracts.PowerSupply;
using evreNia.Notebook.Contracts;
using torveNex.App.BindingModels;
using torveNex.App.Utils;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs.PowerSupply;
using Castle.Core.Logging;
using Stylet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace torveNex.App.ViewModels.HardwareControl1.Device.PowerSupply
{
    /// <summary>
    /// 电源风扇曲线
    /// </summary>
    public class PowerSupplyFanCtrlViewModel : Screen, IDisposable
    {
        private readonly nordeTiaDevice_PowerSupply _device;
        private readonly IConfigManager<PowerSupplyConfig> _fanConfigManager;
        private readonly ILogger _logger;
        /// <summary>
        /// With 21 points and a 5-degree step, temperatures run 0, 5, … 100 (20 × 5). AddProfile,
        /// ModifyConfig and ApplyAndSaveConfig ignore a curve of any other length.
        /// </summary>
        private const int PointCount = 21;
        private const int TempStep = 5;

        /// <summary>
        /// Set on the first Initialize call, so later loads of the view do not re-seed the config
        /// or reset the selection.
        /// </summary>
        private bool _initialized;
        private PowerSupplyFanProfileOption _selectedConfig;
        /// <summary>
        /// 记录每个曲线尚未保存的修改，保存后移除
        /// </summary>
        private readonly Dictionary<Guid, List<FanCurvePoint>> _dirtyProfiles = new Dictionary<Guid, List<FanCurvePoint>>();

        /// <summary>
        /// The device and the config manager are required. The logger may be null, which is why the
        /// warning in ApplyAndSaveConfig uses a null-conditional call.
        /// </summary>
        public PowerSupplyFanCtrlViewModel(
            nordeTiaDevice_PowerSupply device,
            IConfigManager<PowerSupplyConfig> fanConfigManager,
            ILogger logger)
        {
            _device = device ?? throw new ArgumentNullException(nameof(device));
            _fanConfigManager = fanConfigManager ?? throw new ArgumentNullException(nameof(fanConfigManager));
            _logger = logger;
        }

        #region Data

        private ObservableCollection<PowerSupplyFanProfileOption> _configs = new ObservableCollection<PowerSupplyFanProfileOption>();
        public ObservableCollection<PowerSupplyFanProfileOption> Configs
        {
            get { return _configs; }
            private set
            {
                if (Equals(_configs, value))
                    return;
                _configs = value;
                this.OnPropertyChanged(nameof(Configs));
            }
        }

        public PowerSupplyFanProfileOption SelectedConfig
        {
            get { return _selectedConfig; }
            set
            {
                if (Equals(_selectedConfig, value))
                    return;
                // A null is ignored while something is selected and Configs has items. Null is
                // accepted only when the list is empty or nothing was selected yet.
                if (value == null && _selectedConfig != null && Configs.Count > 0)
                    return;
                if (!ReferenceEquals(_selectedConfig, value))
                {
                    // Copies the outgoing profile's pending points into its curve info before
                    // OnConfigChanged reloads FanCurve for the new profile. The dirty entry itself
                    // is kept, so returning to that profile shows the same points again.
                    FlushDirtyToMemory(_selectedConfig?.Id);
                    _selectedConfig = value;
                    OnConfigChanged();
                    this.NotifyOfPropertyChange(nameof(SelectedConfig));
                    this.NotifyOfPropertyChange(nameof(SelectedConfigName));
                }
            }
        }

        /// <summary>
        /// 编辑框文本，写入时同步当前项的名称与曲线信息
        /// </summary>
        public string SelectedConfigName
        {
            get { return SelectedConfig?.Name; }
            set
            {
                if (string.Equals(SelectedConfigName, value, StringComparison.Ordinal))
                    return;
                if (string.IsNullOrWhiteSpace(value))
                    return;
                var current = SelectedConfig;
                // The default profile takes its name from a localized string in RefreshProfiles,
                // so it cannot be renamed here.
                if (current == null || PowerSupplyFanConfigHelper.IsDefaultProfile(current.Id))
                    return;
                if (current.Name == value)
                    return;

                // Renames both the option and the stored curve info in memory only. The new name
                // reaches disk at the next SaveConfig.
                current.Name = value;
                var curveInfo = FindCurveInfo(current.Id);
                if (curveInfo != null)
                    curveInfo.Name = value;
                this.NotifyOfPropertyChange(nameof(SelectedConfigName));
            }
        }


        private ObservableCollection<FanCurvePoint> _fanCurve = new ObservableCollection<FanCurvePoint>();
        /// <summary>
        /// 用于界面展示，拖拽点，根据这里的数据显示
        /// </summary>
        public ObservableCollection<FanCurvePoint> FanCurve
        {
            get { return _fanCurve; }
            set
            {
                if (Equals(_fanCurve, value))
                    return;
                _fanCurve = value;
                this.OnPropertyChanged(nameof(FanCurve));
            }
        }

        private FanCurvePoint _currentPoint;
        public FanCurvePoint CurrentPoint
        {
            get { return _currentPoint; }
            set
            {
                if (EqualityComparer<FanCurvePoint>.Default.Equals(_currentPoint, value))
                    return;
                _currentPoint = value;
                this.OnPropertyChanged(nameof(CurrentPoint));
            }
        }

        #endregion

        #region Public API

        /// <summary>
        /// 界面加载后调用，加载配置并选中当前曲线
        /// </summary>
        public void Initialize()
        {
            if (_initialized)
                return;
            _initialized = true;
            // Makes sure the loaded config has its required curves. A config that was just created
            // as the default is written to disk once.
            PowerSupplyFanConfigHelper.EnsureInitialized(_fanConfigManager.Config);
            if (_fanConfigManager.IsDefaultConfig)
                _fanConfigManager.SaveConfig();

            RefreshProfiles();

            var curId = _fanConfigManager.Config.CurCurveId;
            // Falls back to the first profile when CurCurveId matches none of them. If there are
            // no profiles at all, the selection stays null.
            SelectedConfig = Configs.FirstOrDefault(x => x.Id == curId) ??
                             Configs.FirstOrDefault();
        }

        /// <summary>
        /// 将当前编辑曲线新增到配置并选中
        /// </summary>
        public void AddProfile(List<FanCurvePoint> points)
        {
            if (points == null || points.Count != PointCount)
                return;

            // Writes the current profile's pending edits into memory so the SaveConfig below
            // persists them along with the new curve.
            FlushDirtyToMemory(SelectedConfig?.Id);

            var newId = Guid.NewGuid();
            var baseName = GetDefaultCustomProfileBaseName();
            // The new name is based on the selected profile's name with any trailing " (n)"
            // removed. For example, "Custom (3)" becomes "Custom". A name starting with " (" keeps
            // its suffix, because lastOpen must be greater than 0.
            if (SelectedConfig != null)
            {
                var selName = SelectedConfig.Name;
                if (string.IsNullOrWhiteSpace(selName))
                    selName = GetDefaultCustomProfileBaseName();
                // 去掉末尾的 " (n)" 部分
                if (selName.EndsWith(")"))
                {
                    var lastOpen = selName.LastIndexOf(" (");
                    if (lastOpen > 0)
                        selName = selName.Substring(0, lastOpen);
                }
                baseName = selName;
            }

            // 查找同名曲线已有编号的最大值，新曲线编号在其基础上加一
            int maxExistingNum = 0;
            // Example: with curves "Custom (1)", "Custom (4)" and "Custom (x)", the max is 4 ("x"
            // fails TryParse), so the new curve becomes "Custom (5)". A curve named exactly the
            // base name does not count.
            string searchPrefix = baseName + " (";
            string searchSuffix = ")";

            foreach (var curve in _fanConfigManager.Config.FanCurves)
            {
                if (PowerSupplyFanConfigHelper.IsDefaultProfile(curve.Id) || curve.Name == baseName)
                    continue;

                if (curve.Name != null && curve.Name.StartsWith(searchPrefix) && curve.Name.EndsWith(searchSuffix))
                {
                    string numPart = curve.Name.Substring(searchPrefix.Length, curve.Name.Length - searchPrefix.Length - searchSuffix.Length);
                    if (int.TryParse(numPart, out int num) && num > maxExistingNum)
                    {
                        maxExistingNum = num;
                    }
                }
            }
            var newCurveInfo = new PowerSupplyFanCurveInfo
            {
                Id = newId,
                Name = $"{baseName} ({maxExistingNum + 1})",
                Temp_FanDutyAry = ConvertToAry(points)
            };
            // The new curve becomes the current curve and is saved to disk, but it is not sent to
            // the device.
            _fanConfigManager.Config.FanCurves.Add(newCurveInfo);
            _fanConfigManager.Config.CurCurveId = newId;
            _fanConfigManager.SaveConfig();

            RefreshProfiles();
            // Selecting the new option runs the SelectedConfig setter, which loads the new curve's
            // points into FanCurve.
            SelectedConfig = Configs.FirstOrDefault(x => x.Id == newId);
        }

        /// <summary>
        /// 删除当前配置，替换默认曲线（DefaultFanCurveId）不可删除
        /// </summary>
        public void RemoveProfile()
        {
            // Nothing happens when no profile is selected or when the default profile is selected.
            if (SelectedConfig == null || PowerSupplyFanConfigHelper.IsDefaultProfile(SelectedConfig.Id))
                return;

            var curve = FindCurveInfo(SelectedConfig.Id);
            if (curve == null)
                return;

            // The old position decides what gets selected next. Example: removing index 2 of 3
            // leaves 2 items, so Min(2, 1) selects index 1, the new last item.
            var removedIndex = Configs.IndexOf(SelectedConfig);
            _fanConfigManager.Config.FanCurves.Remove(curve);
            _dirtyProfiles.Remove(SelectedConfig.Id);
            if (_fanConfigManager.Config.CurCurveId == curve.Id)
                _fanConfigManager.Config.CurCurveId = PowerSupplyFanConfigConst.DefaultFanCurveId;
            _fanConfigManager.SaveConfig();

            RefreshProfiles();
            if (Configs.Count > 0)
            {
                var nextIndex = Math.Min(removedIndex, Configs.Count - 1);
                SelectedConfig = Configs[nextIndex];
            }
        }

        /// <summary>
        /// 恢复当前配置中的曲线
        /// </summary>
        public void ResetCurve()
        {
            if (SelectedConfig == null)
                return;

            // Pending edits are dropped first. The reloaded points are then stored as dirty again
            // below, so the next switch or apply writes them back.
            _dirtyProfiles.Remove(SelectedConfig.Id);
            ObservableCollection<FanCurvePoint> points;
            // The default profile is reset to the helper's factory array. Other profiles reload
            // the array held in memory, which already includes any edits flushed earlier by a
            // profile switch. A profile with no curve info gets the factory curve.
            if (PowerSupplyFanConfigHelper.IsDefaultProfile(SelectedConfig.Id))
                points = ConvertToPoints(PowerSupplyFanConfigHelper.CreateDefaultTempFanDutyAry());
            else
            {
                var curve = FindCurveInfo(SelectedConfig.Id);
                points = curve != null
                    ? ConvertToPoints(curve.Temp_FanDutyAry)
                    : CreateDefaultFanCurve();
            }

            FanCurve = points;
            _dirtyProfiles[SelectedConfig.Id] = points.ToList();
            this.NotifyOfPropertyChange(nameof(FanCurve));
        }

        /// <summary>
        /// 供界面拖拽完成后调用，根据当前数据修改曲线说明
        /// </summary>
        public void ModifyConfig(IEnumerable<System.Windows.Point> nodes)
        {
            if (nodes == null || SelectedConfig == null)
                return;
            var list = nodes.ToList();
            if (list.Count != PointCount)
                return;

            var points = new List<FanCurvePoint>();
            for (var i = 0; i < PointCount; i++)
            {
                // X comes from the index, not from the dragged node, so point i always sits at i ×
                // 5 degrees. For example, index 10 is 50.
                var tempT = (uint)(i * TempStep);
                // Y is clamped between the per-index minimum and 100, then cast to uint, which
                // drops the fraction. Examples: 120 becomes 100, 42.7 becomes 42, and any value
                // below the index's minimum is raised to that minimum.
                var fanT = (uint)Math.Max(PowerSupplyFanCurveDefaults.GetMinSpeedPercent(i), Math.Min(100, list[i].Y));
                points.Add(new FanCurvePoint(tempT, fanT));
            }

            FanCurve = new ObservableCollection<FanCurvePoint>(points);
            _dirtyProfiles[SelectedConfig.Id] = points;
            this.NotifyOfPropertyChange(nameof(FanCurve));
        }

        /// <summary>
        /// 设置模式为自定义并写入配置, 将当前前端显示的曲线应用到设备
        /// </summary>
        public bool ApplyAndSaveConfig()
        {
            // Returns false without touching the config when the supply is not connected.
            if (_device == null || !_device.IsConnected)
            {
                _logger?.Warn("电源未连接，无法下发风扇曲线");
                return false;
            }

            if (SelectedConfig == null)
                return false;

            FlushDirtyToMemory(SelectedConfig.Id);
            // The displayed FanCurve overwrites the flushed values, so what is on screen is what
            // gets saved and sent.
            if (FanCurve != null && FanCurve.Count == PointCount)
            {
                var memberCurve = FindCurveInfo(SelectedConfig.Id);
                if (memberCurve != null)
                    memberCurve.Temp_FanDutyAry = ConvertToAry(FanCurve);
            }

            // The applied profile becomes the current curve on disk, and its pending edits are
            // cleared.
            _fanConfigManager.Config.CurCurveId = SelectedConfig.Id;
            _fanConfigManager.SaveConfig();
            _dirtyProfiles.Remove(SelectedConfig.Id);

            var curve = FindCurveInfo(SelectedConfig.Id);
            if (curve?.Temp_FanDutyAry == null)
                return false;

            // The 21-row array is converted into the device's protocol form before sending.
            var curveBytes = PowerSupplyFanConfigHelper.ToProtocolCurve(curve.Temp_FanDutyAry);
            // 必须先切为自定义待机，再写入曲线用于设备
            _device.SetFanMode(EnumPowerSupplyFanMode.fan_mode_custom_pending);
            // The curve write runs about 200 ms later on a background task. The method returns
            // true once it has been scheduled, so the result does not show whether the write
            // succeeded.
            System.Threading.Tasks.Task.Delay(200).ContinueWith(_ =>
            {
                _device.SetCustomFanCurve(curveBytes);
            });
            return true;

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds the option list from the config. The default profile shows the localized
        /// default name instead of its stored name. NameFunc repeats the same lookup against the
        /// live curve info so that Refresh can recompute the name.
        /// </summary>
        private void RefreshProfiles()
        {
            var list = _fanConfigManager.Config.FanCurves
                .Select(c => new PowerSupplyFanProfileOption
                {
                    Id = c.Id,
                    Name = PowerSupplyFanConfigHelper.IsDefaultProfile(c.Id) ? GetDefaultProfileName() : c.Name,
                    NameFunc = () => PowerSupplyFanConfigHelper.IsDefaultProfile(c.Id) ? GetDefaultProfileName() : c.Name
                })
                .ToList();
            // The new collection replaces the old one, so the old option objects, including the
            // selected one, are no longer in Configs. Callers select again afterwards.
            Configs = new ObservableCollection<PowerSupplyFanProfileOption>(list);
            foreach (var option in Configs)
                option.Refresh();
            this.NotifyOfPropertyChange(nameof(Configs));
        }

        private void OnConfigChanged()
        {
            if (SelectedConfig == null)
                return;

            // Unsaved points for the profile take priority over the stored array. They are copied
            // into a new collection before display.
            if (_dirtyProfiles.TryGetValue(SelectedConfig.Id, out var dirtyPoints))
            {
                FanCurve = new ObservableCollection<FanCurvePoint>(dirtyPoints);
            }
            else
            {
                var curveInfo = FindCurveInfo(SelectedConfig.Id);
                if (curveInfo != null)
                    FanCurve = ConvertToPoints(curveInfo.Temp_FanDutyAry);
                else
                    FanCurve = CreateDefaultFanCurve();
            }

            this.NotifyOfPropertyChange(nameof(FanCurve));
        }

        /// <summary>
        /// Copies pending points into the config in memory only. It does not save, and it does not
        /// remove the dirty entry. A null or empty id is ignored.
        /// </summary>
        private void FlushDirtyToMemory(Guid? profileId)
        {
            if (profileId == null || profileId == Guid.Empty)
                return;
            if (!_dirtyProfiles.TryGetValue(profileId.Value, out var dirtyPoints))
                return;
            var curve = FindCurveInfo(profileId.Value);
            if (curve != null)
                curve.Temp_FanDutyAry = ConvertToAry(dirtyPoints);
        }

        private PowerSupplyFanCurveInfo FindCurveInfo(Guid id)
        {
            return _fanConfigManager.Config.FanCurves.FirstOrDefault(x => x.Id == id);
        }

        private ObservableCollection<FanCurvePoint> CreateDefaultFanCurve()
        {
            return ConvertToPoints(PowerSupplyFanConfigHelper.CreateDefaultTempFanDutyAry());
        }

        private static ObservableCollection<FanCurvePoint> ConvertToPoints(uint[][] ary)
        {
            // The array is normalized first, and then each row is read as [temperature, duty].
            ary = PowerSupplyFanConfigHelper.NormalizeTempFanDutyAry(ary);
            return new ObservableCollection<FanCurvePoint>(
                ary.Select(x => new FanCurvePoint(x[0], x[1])));
        }

        private static uint[][] ConvertToAry(IEnumerable<FanCurvePoint> points)
        {
            // The reverse of ConvertToPoints: each point becomes a two-element row {X, Y}.
            return points.Select(p => new[] { p.X, p.Y }).ToArray();
        }

        public static string GetDefaultProfileName() => Language.PowerSupply_BS0028;
        private static string GetDefaultCustomProfileBaseName() => Language.PowerSupply_BS0012;

        #endregion

        #region IDispose

        /// <summary>
        /// Disposing the view model disconnects the power-supply device.
        /// </summary>
        public void Dispose()
        {
            _device.Disconnect();
        }

        #endregion
    }

}
