// Stand-in for the vendor "Central" SDK in the shape the N15_25 module (016) calls: static Wmi and
// Win32 classes, the keyboard hook, the hotkey WMI watcher and Central.MCU. There is no EC, BIOS or
// lighting MCU here: each setting is kept in memory and read back, a fan speed set is the speed read,
// a restart is only recorded (RestartTool), and no hook or WMI event ever fires.
using System;
using System.Collections.Generic;

namespace Central
{
    public static class Wmi
    {
        public static uint SSID, PerformanceMode, GPUMode, FanFullMode, USBCharging, CPUTem, GPUTem, CpufanSpeed, GpufanSpeed;
        public static bool FanControlStatus, ChargingOptimized, AirplaneMode;
        public static byte BatteryMin, BatteryMax;

        public static void InitializeEnvironment() { }
        public static void RestoreSetup() { }
        public static uint FanControlOpen(bool flag) { FanControlStatus = flag; return 0; }
        public static bool GetFanControlStatus() => FanControlStatus;
        public static uint SetFanFullMode(bool flag) { FanFullMode = flag ? 1u : 0u; return 0; }
        public static uint GetFanFullMode() => FanFullMode;
        public static uint SetUSBCharging(bool flag) { USBCharging = flag ? 1u : 0u; return 0; }
        public static uint GetUSBCharging() => USBCharging;
        public static uint SetAirplaneMode() { AirplaneMode = !AirplaneMode; return 0; }
        public static uint GetPerformanceMode() => PerformanceMode;
        public static void SetPerformanceMode(int mode) => PerformanceMode = (uint)mode;
        public static void ChargingOptimize(bool on) => ChargingOptimized = on;
        public static void SetBatteryMin(byte level) => BatteryMin = level;
        public static void SetBatteryMax(byte level) => BatteryMax = level;
        public static uint SetFanSpeed(uint cpu, uint gpu) { CpufanSpeed = cpu; GpufanSpeed = gpu; return 0; }
        public static uint GetGPUMode() => GPUMode;
        public static void SetGPUMode(int mode) => GPUMode = (uint)mode;
        public static void SetGPUModeSmi(int mode) => GPUMode = (uint)mode;
        public static uint GetSSID() => SSID;
        public static uint GetCPUTem() => CPUTem;
        public static uint GetGPUTem() => GPUTem;
        public static uint GetCpufanSpeed() => CpufanSpeed;
        public static uint GetGpufanSpeed() => GpufanSpeed;
    }

    public static class Win32
    {
        public static string RestartTool;
        public static bool WinkeyLocked;

        public static void RestartComputer(string tool) => RestartTool = tool;
        public static void SetWinkeyLock(bool locked) => WinkeyLocked = locked;
    }

    public class KeyboardHook : IDisposable
    {
        public event Action KeyLightStatusChanged;
        public event Action KeyLightValueChanged;
        public bool Hooked { get; private set; }

        public void StartHook() => Hooked = true;
        public void Dispose() => Hooked = false;
    }

    public class MonitorHotKeyWMIEvent : EventArgs
    {
        public uint Performance { get; set; }
        public bool IsFanControl { get; set; }
        public bool FanFullMode { get; set; }
    }

    public class MonitorHotKeyWmiWatcher
    {
        public event EventHandler<MonitorHotKeyWMIEvent> HotKeyWMIChanged;
        public bool Watching { get; private set; }

        public void StartWatching() => Watching = true;
        public void StopWatching() => Watching = false;
    }
}

namespace Central.MCU
{
    public enum EnumLEDMode : byte
    {
        OFF = 0xFF
    }

    /// <summary>
    /// Regions hold their last command, R, G, B and level (0-255); Saved is the copy last saved.
    /// </summary>
    public static class MCUControl
    {
        public static readonly Dictionary<uint, byte[]> Regions = new Dictionary<uint, byte[]>();
        public static Dictionary<uint, byte[]> Saved = new Dictionary<uint, byte[]>();
        public static bool AutoClose;

        public static void LightSwitch(uint region, byte cmd, byte R, byte G, byte B, byte L) => Regions[region] = new[] { cmd, R, G, B, L };
        public static void SaveLightStatus() => Saved = new Dictionary<uint, byte[]>(Regions);
        public static void SetLightDefault() => Regions.Clear();
        public static void AutoCloselight(bool open) => AutoClose = open;
        public static bool KeyLightStatus() => Regions.TryGetValue(0, out var r) && r[0] != (byte)EnumLEDMode.OFF && r[4] > 0;
        public static uint GetKeyBrightness() => Regions.TryGetValue(0, out var r) ? (uint)Math.Round(r[4] * 100 / 255.0) : 0;
    }
}
