// Stand-in for the vendor "Central" SDK in the shape the N14 module (022) calls: namespace Central.Wmi
// with an instance Wmi class, Win32, the keyboard hook and the performance-mode watcher. There is no
// EC or BIOS here: the machine's settings are kept in memory (static, one machine) and read back, a
// fan speed set is the speed read, a restart is only counted, and no hook or WMI event ever fires.
using System;

namespace Central.Wmi
{
    public class Wmi
    {
        public static uint PerformanceMode, GPUMode, KeyBrightness, CPUTem, GPUTem, CpufanSpeed, GpufanSpeed;
        public static bool FanControlOn, FanFullMode, ChargingOptimized;
        public static byte BatteryMin, BatteryMax;

        public uint FanControl(bool flag) { FanControlOn = flag; return 0; }
        public void SetFanFullMode(bool flag) => FanFullMode = flag;
        public void SetBatteryMin(byte level) => BatteryMin = level;
        public void SetBatteryMax(byte level) => BatteryMax = level;
        public void ChargingOptimize(bool on) => ChargingOptimized = on;
        public uint GetPerformanceMode() => PerformanceMode;
        public void SetPerformanceMode(int mode) => PerformanceMode = (uint)mode;
        public uint GetGPUMode() => GPUMode;
        public void SetGPUMode(int mode) => GPUMode = (uint)mode;
        public uint GetKeyBrightness() => KeyBrightness;
        public void SetKeyBrightness(uint level) => KeyBrightness = level;
        public uint SetFanSpeed(uint cpu, uint gpu) { CpufanSpeed = cpu; GpufanSpeed = gpu; return 0; }
        public uint GetCPUTem() => CPUTem;
        public uint GetGPUTem() => GPUTem;
        public uint GetCpufanSpeed() => CpufanSpeed;
        public uint GetGpufanSpeed() => GpufanSpeed;
    }

    public class Win32
    {
        public static int Restarts;

        public void RestartComputer() => Restarts++;
    }

    public class KeyboardHook : IDisposable
    {
        public event Action KeyLightValueChanged;
        public bool Hooked { get; private set; }

        public void StartHook() => Hooked = true;
        public void Dispose() => Hooked = false;
    }

    public class MonitorPModeEvent : EventArgs
    {
        public uint Performance { get; set; }
    }

    public class MonitorPModeWatcher
    {
        public event EventHandler<MonitorPModeEvent> PModeChanged;
        public bool Watching { get; private set; }

        public void StartWatching() => Watching = true;
        public void StopWatching() => Watching = false;
    }
}
