/*
 * Carries notebook readings as Stylet-observable properties: CPU and GPU load, temperature, fan
 * speed and fan duty, plus DRAM duty, along with a flag for showing GPU temperature. The readings
 * are unsigned, so the type rules out negative values. Each setter ignores a value equal to the
 * current one, so writing the same reading again raises no PropertyChanged event. Bound controls
 * are refreshed only when a reading actually moves. No property depends on another, and each
 * notifies only under its own name.
 */
using Stylet;

namespace torveNex.App.BindingModels
{
    public class SysInfo_NotebookBindingModel : PropertyChangedBase
    {
        /// <summary>
        /// Every reading defaults to 0 until it is first set, and a view cannot tell that apart
        /// from a real zero reading.
        /// </summary>
        private uint _CPULoad;
        private uint _GPULoad;
        private uint _CPUTemperature;
        private uint _GPUTemperature;
        /// <summary>
        /// Defaults to true, so GPU temperature is shown unless a caller turns it off. It is the
        /// only field here that does not start at its type's default.
        /// </summary>
        private bool _IsShowGPUTemp = true;
        private uint _CPUFanSpeed;
        private uint _GPUFanSpeed;
        private uint _CPUFanDuty;
        private uint _GPUFanDuty;
        private uint _DRAMDuty;

        public uint CPULoad
        {
            get => _CPULoad;
            set
            {
                // With 45 stored, assigning 45 returns here without notifying. Assigning 46 passes
                // through, is stored, and then CPULoad is notified.
                if (_CPULoad == value)
                {
                    return;
                } 
                _CPULoad = value;
                NotifyOfPropertyChange(nameof(CPULoad));
            }
        }

        public uint GPULoad
        {
            get => _GPULoad;
            set
            {
                if (_GPULoad == value)
                {
                    return;
                }
                _GPULoad = value;
                NotifyOfPropertyChange(nameof(GPULoad));
            }
        }

        /// <summary>
        /// CPU and GPU temperatures are separate fields. Setting one never notifies for the other.
        /// </summary>
        public uint CPUTemperature
        {
            get => _CPUTemperature;
            set
            {
                if (_CPUTemperature == value)
                {
                    return;
                }
                _CPUTemperature = value;
                NotifyOfPropertyChange(nameof(CPUTemperature));
            }
        }

        public uint GPUTemperature
        {
            get => _GPUTemperature;
            set
            {
                if (_GPUTemperature == value)
                {
                    return;
                }
                _GPUTemperature = value;
                NotifyOfPropertyChange(nameof(GPUTemperature));
            }
        }

        /// <summary>
        /// Only the flag is stored here. Hiding GPU temperature does not stop GPUTemperature from
        /// being set or notified.
        /// </summary>
        public bool IsShowGPUTemp
        {
            get => _IsShowGPUTemp;
            set
            {
                if (_IsShowGPUTemp == value)
                {
                    return;
                }
                _IsShowGPUTemp = value;
                NotifyOfPropertyChange(nameof(IsShowGPUTemp));
            }
        }

        /// <summary>
        /// Fan speed and fan duty are not linked in this class. Setting one never updates or
        /// notifies the other.
        /// </summary>
        public uint CPUFanSpeed 
        { 
            get => _CPUFanSpeed;
            set
            {
                if (_CPUFanSpeed == value)
                {
                    return;
                }
                _CPUFanSpeed = value;
                NotifyOfPropertyChange(nameof(CPUFanSpeed));
            }
        }

        public uint GPUFanSpeed 
        {
            get => _GPUFanSpeed;
            set
            {
                if (_GPUFanSpeed == value)
                {
                    return;
                }
                _GPUFanSpeed = value;
                NotifyOfPropertyChange(nameof(GPUFanSpeed));
            }
        }

        public uint CPUFanDuty
        {
            get => _CPUFanDuty;
            set
            {
                if (_CPUFanDuty == value)
                {
                    return;
                }
                _CPUFanDuty = value;
                NotifyOfPropertyChange(nameof(CPUFanDuty));
            }
        }

        public uint GPUFanDuty
        {
            get => _GPUFanDuty;
            set
            {
                if (_GPUFanDuty == value)
                {
                    return;
                }
                _GPUFanDuty = value;
                NotifyOfPropertyChange(nameof(GPUFanDuty));
            }
        }


        /// <summary>
        /// Follows the same guard-then-notify pattern as the readings above and notifies only under
        /// DRAMDuty.
        /// </summary>
        public uint DRAMDuty
        {
            get => _DRAMDuty;
            set
            {
                if (_DRAMDuty == value)
                {
                    return;
                }
                _DRAMDuty = value;
                NotifyOfPropertyChange(nameof(DRAMDuty));
            }
        }
    }
}
