/*
 * One core of an AMD CCD on the board's overclocking page: its name, its frequency limit and the
 * frequency it runs at, and whether it is active. IsFirstCore marks the first row of a CCD.
 */
using Stylet;

namespace torveNex.App.BindingModels
{
    public class CoreInfo : PropertyChangedBase
    {
        private string _coreName;
        private double _coreFrequencyValue, _coreFrequency;
        private bool _isActive, _isFirstCore;

        public string CoreName { get => _coreName; set => SetAndNotify(ref _coreName, value); }
        public double CoreFrequencyValue { get => _coreFrequencyValue; set => SetAndNotify(ref _coreFrequencyValue, value); }
        public double CoreFrequency { get => _coreFrequency; set => SetAndNotify(ref _coreFrequency, value); }
        public bool IsActive { get => _isActive; set => SetAndNotify(ref _isActive, value); }
        public bool IsFirstCore { get => _isFirstCore; set => SetAndNotify(ref _isFirstCore, value); }
    }
}
