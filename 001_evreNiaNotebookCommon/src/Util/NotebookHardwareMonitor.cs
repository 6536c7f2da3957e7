using evreNia.Notebook.Contracts;
using evreNia.Notebook.Contracts.Enum;
using evreNia.Notebook.Contracts.Interface;
using evreNia.Notebook.Contracts.Model;
using System;
using System.Timers;

namespace evreNia.Notebook.Common.Util
{
    /// <summary>
    /// 笔记本硬件状态监控：按间隔读取笔记本的温度与风扇（EnumMonitorFields 选中的字段），
    /// 每次读取后触发 OnHardwareMonitorRefreshed。
    /// </summary>
    public class NotebookHardwareMonitor : INotebookHardwareMonitor, IDisposable
    {
        private readonly IHardwareMonitorControl _monitorControl;
        private readonly bool _readFanDuty;
        private readonly Timer _timer;
        private NotebookHardwareInfo _info = new NotebookHardwareInfo();

        public EnumMonitorFields EnumMonitorFields { get; set; }

        public event Action<NotebookHardwareInfo> OnHardwareMonitorRefreshed;

        /// <param name="readFanDuty">是否同时读取风扇占空比</param>
        /// <param name="intervalMs">监控间隔ms，null 为 1000</param>
        public NotebookHardwareMonitor(IHardwareMonitorControl monitorControl, EnumMonitorFields fields, bool readFanDuty, int? intervalMs)
        {
            _monitorControl = monitorControl;
            EnumMonitorFields = fields;
            _readFanDuty = readFanDuty;
            _timer = new Timer(intervalMs ?? 1000) { AutoReset = true };
            _timer.Elapsed += (s, e) => Refresh();
        }

        public void StartMonitor()
        {
            Refresh();
            _timer.Start();
        }

        public void StopMonitor()
        {
            _timer.Stop();
        }

        public void SetMonitorInterval(int intervalMs)
        {
            if (intervalMs > 0)
                _timer.Interval = intervalMs;
        }

        public NotebookHardwareInfo GetHardwareMonitorInfo()
        {
            return _info;
        }

        /// <summary>
        /// 读一次选中的字段；读取失败时保留上一次的数据。
        /// </summary>
        private void Refresh()
        {
            if (_monitorControl == null)
                return;
            var fields = EnumMonitorFields;
            var info = new NotebookHardwareInfo();
            try
            {
                if (fields.HasFlag(EnumMonitorFields.CPUTemperature))
                    info.CPUTemperature = _monitorControl.GetCPUTem();
                if (fields.HasFlag(EnumMonitorFields.GPUTemperature))
                    info.GPUTemperature = _monitorControl.GetGPUTem();
                if (fields.HasFlag(EnumMonitorFields.CPUFanSpeed))
                {
                    info.CPUFanSpeed = _monitorControl.GetCpufanSpeed();
                    if (_readFanDuty)
                        info.CPUFanDuty = _monitorControl.GetCpuFanDuty(info.CPUFanSpeed);
                }
                if (fields.HasFlag(EnumMonitorFields.GPUFanSpeed))
                {
                    info.GPUFanSpeed = _monitorControl.GetGpufanSpeed();
                    if (_readFanDuty)
                        info.GPUFanDuty = _monitorControl.GetGpuFanDuty(info.GPUFanSpeed);
                }
            }
            catch (Exception)
            {
                return;
            }
            _info = info;
            OnHardwareMonitorRefreshed?.Invoke(info);
        }

        public virtual void Dispose()
        {
            _timer.Stop();
            _timer.Dispose();
        }
    }
}
