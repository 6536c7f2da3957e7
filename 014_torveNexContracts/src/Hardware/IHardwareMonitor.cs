using System;
using System.Collections.Generic;

namespace torveNex.Contracts.Hardware
{
    public interface IHardwareMonitor
    {
        void Load();
        void Unload();


        /// <summary>
        ///  time interval for check(get latest data) sensor,(ms)
        /// </summary>
        double MonitorInterval { get; set; }

        IObservable<DRAMLoadInfo> DRAMLoadInfoObservable { get; }

        IObservable<CPULoadInfo> CPULoadInfoObservable { get; }

        IObservable<IEnumerable<GPULoadInfo>> GPULoadInfosObservable { get; }

        IObservable<SystemFanInfo>  SystemFanInfoObservable { get; }

        IObservable<IEnumerable<IHardwareEntry>> HardwareEntriesObservable { get; }
        /// <summary>
        /// must after monitor load, if don't, it will return zero count list
        /// </summary>
        IEnumerable<IHardwareEntry> HardwareEntries { get;  }

        IObservable<HardwareInfo> HardwareInfoObservable { get; }

        StaticData.SystemInfo LoadSystemInfo();
        StaticData.DisksInfo LoadDisk();
        StaticData.MainboardInfo LoadBaseboard();
        StaticData.CPUInfo LoadProcessor();
        StaticData.DRAMsInfo LoadMemory();
        List<StaticData.GPUInfo> LoadGraphicsCardInfo();
    }
}
