/*
 * Adapts NotebookHardwareMonitor to INotebookNativeHardwareMonitor. Each refresh event replaces a
 * buffered NotebookHardwareInfo reference, and GetHardwareInfo copies the latest buffer into the
 * torveNex contract type. Start and stop pass through to the base monitor.
 */
using System.Threading;
using evreNia.Notebook.Common.Util;
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Contracts.Enum;
using evreNia.Notebook.Contracts.Model;
using torveNex.Contracts.Hardware;

namespace torveNex.App.Common.Notebook
{
    public class NotebookMonitorWrapper : NotebookHardwareMonitor, INotebookNativeHardwareMonitor
    {
        /// <summary>
        /// Starts as an empty instance, so GetHardwareInfo called before the first refresh returns
        /// that instance's initial values.
        /// </summary>
        private evreNia.Notebook.Contracts.Model.NotebookHardwareInfo _notebookHardwareInfoBuffer = new evreNia.Notebook.Contracts.Model.NotebookHardwareInfo();

        public NotebookMonitorWrapper(IHardwareMonitorControl monitorControl, EnumMonitorFields fileds) : base(monitorControl, fileds, true, null)
        {
            // The subscription is how the buffer gets updated; without it, GetHardwareInfo would
            // keep returning the initial buffer.
            OnHardwareMonitorRefreshed += UpdateBuffer;
            EnumMonitorFields = fileds;
        }

        private void UpdateBuffer(evreNia.Notebook.Contracts.Model.NotebookHardwareInfo info)
        {
            // Replaces the whole reference instead of copying fields, so a reader on another
            // thread sees either the old object or the new one, never a mix of the two.
            Volatile.Write(ref _notebookHardwareInfoBuffer, info);
        }

        public torveNex.Contracts.Hardware.NotebookHardwareInfo GetHardwareInfo()
        {
            // Reads the buffer field once, so every value in the copy comes from the same reading.
            var buffer = Volatile.Read(ref this._notebookHardwareInfoBuffer);
            return new torveNex.Contracts.Hardware.NotebookHardwareInfo()
            {
                CPUTemperature = buffer.CPUTemperature,
                CPUFanDuty = buffer.CPUFanDuty,
                CPUFanSpeed = buffer.CPUFanSpeed,
                CPUDuty = buffer.CPUDuty,
                GPUTemperature = buffer.GPUTemperature,
                GPUFanDuty = buffer.GPUFanDuty,
                GPUFanSpeed = buffer.GPUFanSpeed,
                GPUDuty = buffer.GPUDuty,
                DRAMDuty = buffer.DRAMDuty,
                DRAMUsed = buffer.DRAMUsed

            };
        }

        public void StartNativeMonitorTimer()
        {
            StartMonitor();
        }

        public void StopNativeMonitorTimer()
        {
            StopMonitor();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Unsubscribes after the base has been disposed, so the event no longer references
            // this wrapper.
            OnHardwareMonitorRefreshed -= UpdateBuffer;
        }
    }
}
