/*
 * Declares a monitor with Load and UnLoad plus getters for system, CPU, board, RAM and disk data,
 * and lists of GPUs and displays.
 */
using torveNex.Contracts.Hardware.StaticData;
using System.Collections.Generic;

namespace torveNex.Contracts.Hardware
{
    public interface IComputerMonitor
    {
        void Load();
        void UnLoad();
        SystemInfo GetSystemInfo();
        CPUInfo GetCPUInfo();
        MainboardInfo GetMainboardInfo();
        List<GPUInfo> GetGPUInfos();
        DRAMsInfo GetRAMInfo();
        DisksInfo GetHardDiskInfo();
        List<DisplayInfo> GetDisplayInfos();
    }
}
