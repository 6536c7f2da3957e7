/*
 * Backs a screen refresh rate panel with two modes: fixed, which applies one rate picked from a
 * list, and adaptive, which sets separate AC and DC rates. Every hardware call goes through a
 * GenericScreenRefreshRateController built from the notebook API. Initialize decides support,
 * builds the mode options and calls ReloadData. ReloadData fills backing fields and raises
 * notifications itself, so loading does not send the fixed rate back to the controller. After
 * that, user changes flow through the setters. A mode change is pushed to the controller,
 * fixed-rate picks apply only in fixed mode, and AC/DC picks are sent only once both exist.
 */
using System.Collections.Generic;
using System.Linq;
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Common.Util;
namespace evreNia.Notebook.Common.ViewModel
{
    public class ScreenRefreshRateViewModel : NotebookViewModelBase, System.IDisposable
    {
        private readonly IScreenRefreshRateControl _control;

        public ScreenRefreshRateViewModel(INotebookAPI notebookAPI)
        {
            // A constructor call never yields null, so IsSupported starts out true in Initialize.
            _control = new GenericScreenRefreshRateController(notebookAPI);
        }

        private bool _isSupported;
        public bool IsSupported
        {
            get => _isSupported;
            set => SetProperty(ref _isSupported, value);
        }

        private List<RefreshRateModeOption> _supportedModes;
        public List<RefreshRateModeOption> SupportedModes
        {
            get => _supportedModes;
            set => SetProperty(ref _supportedModes, value);
        }

        private EnumScreenRefreshRateMode _selectedMode;
        public EnumScreenRefreshRateMode SelectedMode
        {
            get => _selectedMode;
            set
            {
                // SetProperty reports a change only when the value differs, so picking the same
                // mode again sends nothing.
                if (SetProperty(ref _selectedMode, value))
                {
                    // 通知依赖于模式的属性变化
                    OnPropertyChanged(nameof(CurModeIdx));
                    OnPropertyChanged(nameof(IsRefreshRateListVisible));
                    OnPropertyChanged(nameof(IsAdaptiveSettingsVisible));
                    OnPropertyChanged(nameof(TipText));
                    
                    _control?.SetRefreshRateMode(value);
                    
                    // 如果是固定模式，重新设置刷新率确保生效
                    if (value == EnumScreenRefreshRateMode.PowerSupplyFixed)
                    {
                        // The field already holds the new mode here, so ApplyRefreshRate passes
                        // its fixed-mode check and re-sends the selected rate.
                        if (SelectedRefreshRateItem != null)
                            ApplyRefreshRate(SelectedRefreshRateItem.Value);
                    }
                }
            }
        }

        public int CurModeIdx
        {
            // Gives the position of the current mode in SupportedModes, e.g. Adaptive gives 1 with
            // the two built options, and -1 when the list is null or lacks the mode.
            get => SupportedModes?.FindIndex(m => m.Mode == SelectedMode) ?? -1;
            set
            {
                // Out-of-range indices such as -1 are ignored and leave the mode unchanged.
                if (SupportedModes != null && value >= 0 && value < SupportedModes.Count)
                {
                    SelectedMode = SupportedModes[value].Mode;
                }
            }
        }

        private List<RefreshRateItem> _supportedRefreshRates;
        public List<RefreshRateItem> SupportedRefreshRates
        {
            get => _supportedRefreshRates;
            set => SetProperty(ref _supportedRefreshRates, value);
        }

        private RefreshRateItem _selectedRefreshRateItem;
        public RefreshRateItem SelectedRefreshRateItem
        {
            get => _selectedRefreshRateItem;
            set
            {
                // A null selection is stored but sends nothing to the controller.
                if (SetProperty(ref _selectedRefreshRateItem, value) && value != null)
                {
                    ApplyRefreshRate(value.Value);
                }
            }
        }

        public bool IsRefreshRateListVisible => SelectedMode == EnumScreenRefreshRateMode.PowerSupplyFixed;
        public bool IsAdaptiveSettingsVisible => SelectedMode == EnumScreenRefreshRateMode.PowerSupplyAdaptive;

        private List<int> _rawRates;
        private RefreshRateItem _selectedACRefreshRateItem;
        public RefreshRateItem SelectedACRefreshRateItem
        {
            get => _selectedACRefreshRateItem;
            set
            {
                if (SetProperty(ref _selectedACRefreshRateItem, value))
                {
                    UpdateAdaptiveSettings();
                }
            }
        }

        private RefreshRateItem _selectedDCRefreshRateItem;
        public RefreshRateItem SelectedDCRefreshRateItem
        {
            get => _selectedDCRefreshRateItem;
            set
            {
                if (SetProperty(ref _selectedDCRefreshRateItem, value))
                {
                    UpdateAdaptiveSettings();
                }
            }
        }

        private void UpdateAdaptiveSettings()
        {
            // Needs both items; on a first load AC is assigned while DC is still null, so the pair
            // is sent once, when DC is set.
            if (SelectedACRefreshRateItem != null && SelectedDCRefreshRateItem != null)
            {
                _control?.SetAdaptiveRefreshRate(SelectedACRefreshRateItem.Value, SelectedDCRefreshRateItem.Value);
            }
        }
        public string OnACText => NotebookResources.OnAC;
        public string OnDCText => NotebookResources.OnDC;
        public string TipText => SelectedMode == EnumScreenRefreshRateMode.PowerSupplyFixed ? NotebookResources.RefreshRateHighTip : NotebookResources.RefreshRateAdaptiveTip;

        public string TitleText => NotebookResources.ScreenRefreshRate;

        /// <summary>
        /// The capabilities argument is not read; support depends only on the controller, and any
        /// exception thrown during setup marks the feature unsupported.
        /// </summary>
        public void Initialize(NotebookCapabilities capabilities, NotebookState notebookState)
        {
            try
            {
                IsSupported = _control != null;
                var rates = _control.GetSupportedRefreshRates();
                // A panel reporting one rate or none is treated as unsupported, since there is
                // nothing to choose between.
                if (rates == null || rates.Count <= 1)
                {
                    IsSupported = false;
                    return;
                }
                
                // 填充模式列表
                SupportedModes = new List<RefreshRateModeOption>
                {
                    new RefreshRateModeOption { Mode = EnumScreenRefreshRateMode.PowerSupplyFixed, Text = NotebookResources.FixedRefreshRate},
                    new RefreshRateModeOption { Mode = EnumScreenRefreshRateMode.PowerSupplyAdaptive, Text =  NotebookResources.AdaptiveRefreshRate}
                };

                EnumScreenRefreshRateMode? stateMode = null;
                if (notebookState?.NotebookConfig?.ScreenRefreshRate != null)
                {
                    // Any saved mode other than Adaptive is mapped to Fixed; without a saved mode
                    // the controller's own mode is used.
                    stateMode = (notebookState.NotebookConfig.ScreenRefreshRate == EnumScreenRefreshRateMode.PowerSupplyAdaptive) 
                                ? EnumScreenRefreshRateMode.PowerSupplyAdaptive 
                                : EnumScreenRefreshRateMode.PowerSupplyFixed;
                }

                ReloadData(stateMode);
            }
            catch (System.Exception)
            {
                // 初始化失败
                IsSupported = false;
            }
        }

        /// <summary>
        /// Selected mode and rate go into backing fields so their setters do not call
        /// SetRefreshRate while loading; the notifications below then refresh the bindings.
        /// </summary>
        private void ReloadData(EnumScreenRefreshRateMode? stateMode = null)
        {
            if (!IsSupported) return;

            var rates = _control.GetSupportedRefreshRates();
            var current = _control.GetCurrentRefreshRate();
            
            // 优先使用状态页面传入的值
            if (stateMode != null)
            {
                _selectedMode = stateMode.Value;
                // 同时下发给控制器，确保生效
                _control.SetRefreshRateMode(stateMode.Value);
            }
            else
            {
                _selectedMode = _control.GetRefreshRateMode();
            }

            // 更新列表
            SupportedRefreshRates = rates.Select(r => new RefreshRateItem { Value = r }).ToList();
            
            // 设置选中项
            _selectedRefreshRateItem = SupportedRefreshRates.FirstOrDefault(r => r.Value == current);
            // If the current rate is not listed, the first listed rate is shown instead.
            if (_selectedRefreshRateItem == null && SupportedRefreshRates.Count > 0)
            {
                _selectedRefreshRateItem = SupportedRefreshRates[0];
            }
            
            OnPropertyChanged(nameof(SelectedRefreshRateItem));
            OnPropertyChanged(nameof(SelectedMode));
            OnPropertyChanged(nameof(CurModeIdx));
            OnPropertyChanged(nameof(IsRefreshRateListVisible));
            OnPropertyChanged(nameof(IsAdaptiveSettingsVisible));
            OnPropertyChanged(nameof(TipText));
            
            // 自适应模式
            _control.GetAdaptiveRefreshRate(out var acRate, out var dcRate);
            // AC and DC go through their setters so UpdateAdaptiveSettings sends the pair to the
            // controller.
            var ac = SupportedRefreshRates.FirstOrDefault(r => r.Value == acRate);
            
            // 如果找不到匹配项，则尝试寻找最大值
            if (ac == null) 
            {
                // For example, with rates 60, 120 and 165 and a stored AC rate of 144, AC falls
                // back to 165.
                ac = SupportedRefreshRates.OrderByDescending(r => r.Value).FirstOrDefault();
            }
            SelectedACRefreshRateItem = ac;

            var dc = SupportedRefreshRates.FirstOrDefault(r => r.Value == dcRate);
            
            // 如果找不到匹配项，则尝试寻找最小值
            if (dc == null) 
            {
                // With the same rates, a DC rate not in the list falls back to 60.
                dc = SupportedRefreshRates.OrderBy(r => r.Value).FirstOrDefault();
            }
            SelectedDCRefreshRateItem = dc;
        }

        private void ApplyRefreshRate(int rate)
        {
            // In adaptive mode, fixed-rate picks are kept in the panel but not sent.
            if (SelectedMode != EnumScreenRefreshRateMode.PowerSupplyFixed) return;
            _control?.SetRefreshRate(rate);
        }

        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
            OnPropertyChanged(nameof(TipText));
            OnPropertyChanged(nameof(OnACText));
            OnPropertyChanged(nameof(OnDCText));
            
            // Option texts are updated in place; each option raises its own change, so the bound
            // list refreshes without being replaced.
            if (SupportedModes != null)
            {
                foreach (var mode in SupportedModes)
                {
                    if (mode.Mode == EnumScreenRefreshRateMode.PowerSupplyFixed)
                        mode.Text = NotebookResources.FixedRefreshRate;
                    else if (mode.Mode == EnumScreenRefreshRateMode.PowerSupplyAdaptive)
                        mode.Text = NotebookResources.AdaptiveRefreshRate;
                }
            }
        }
        /// <summary>
        /// The controller is released only if it implements IDisposable.
        /// </summary>
        public void Dispose()
        {
            (_control as System.IDisposable)?.Dispose();
        }
    }

    /// <summary>
    /// Derives from the view-model base so that a Text change made by RefreshLanguage reaches the
    /// UI.
    /// </summary>
    public class RefreshRateModeOption : NotebookViewModelBase
    {
        public EnumScreenRefreshRateMode Mode { get; set; }
        private string _text;
        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }
    }

    public class RefreshRateItem
    {
        public int Value { get; set; }
        /// <summary>
        /// Not localized, e.g. 144 gives "144 Hz", which is why RefreshLanguage leaves these items
        /// alone.
        /// </summary>
        public string Text => $"{Value} Hz";
    }
}
