/*
 * One row of the Intel CPU monitor on the board's overclocking page: a core (or package) name
 * with its temperature, frequency, voltage and load, refreshed in place from each sample.
 */
using Stylet;

namespace torveNex.App.BindingModels
{
    public class CPUMonitorModel : PropertyChangedBase
    {
        private decimal _coreTemperature, _coreFrequency, _coreVoltage, _coreUtilization;

        public CPUMonitorModel(string name, decimal coreTemperature, decimal coreFrequency, decimal coreVoltage, decimal coreUtilization)
        {
            SetCPUMonitorModel(name, coreTemperature, coreFrequency, coreVoltage, coreUtilization);
        }

        public string Name { get; private set; }

        public decimal CoreTemperature { get => _coreTemperature; set => SetAndNotify(ref _coreTemperature, value); }
        public decimal CoreFrequency { get => _coreFrequency; set => SetAndNotify(ref _coreFrequency, value); }
        public decimal CoreVoltage { get => _coreVoltage; set => SetAndNotify(ref _coreVoltage, value); }
        public decimal CoreUtilization { get => _coreUtilization; set => SetAndNotify(ref _coreUtilization, value); }

        public void SetCPUMonitorModel(string name, decimal coreTemperature, decimal coreFrequency, decimal coreVoltage, decimal coreUtilization)
        {
            Name = name;
            CoreTemperature = coreTemperature;
            CoreFrequency = coreFrequency;
            CoreVoltage = coreVoltage;
            CoreUtilization = coreUtilization;
        }
    }
}
