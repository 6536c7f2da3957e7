// Stand-in for the Intel overclocking SDK (Intel.Overclocking.SDK.*, IronCity.Common) and the platform
// overclocking service behind it: a simulated unlocked CPU whose tuning controls keep their values in memory.
using System.Collections.Generic;
using System.Linq;
using Intel.Overclocking.SDK.Monitoring;
using Intel.Overclocking.SDK.Tuning;
using Intel.Overclocking.SDK.WatchdogTimer;
using IronCity.Common;

namespace IronCity.Common
{
    public static class ControlIdHelper
    {
        public enum XmpControls : uint { tCL = 1, tRCD, tRP, tRAS }
        internal static IReadOnlyList<uint> Ids(uint first) => Enumerable.Range(0, 32).Select(i => first + (uint)i).ToList();
        public static readonly IReadOnlyList<uint> CoreMaxTurboRatio = Ids(0x100), ProcessorCoreRatioLimit = Ids(0x200),
            ProcessorCoreVoltageOverride = Ids(0x300), ProcessorCoreVoltageOffset = Ids(0x400),
            EfficientCoreMaxTurboRatio = Ids(0x500), EfficientCoreRatioLimits = Ids(0x600),
            EfficientCoreVoltageOverrides = Ids(0x700), EfficientCoreVoltageOffsets = Ids(0x800);
        public static uint GetXmpControlId(XmpControls control, uint channel, uint profile) => 0x10000 + (channel << 8) + (profile << 4) + (uint)control;
        public static string ControlIdToString(uint id) => "Control 0x" + id.ToString("X");
    }

    public static class MonitorIdHelper
    {
        public static readonly IReadOnlyList<uint> CoreTemperature = ControlIdHelper.Ids(0x2100), CoreFrequency = ControlIdHelper.Ids(0x2200),
            CoreVoltage = ControlIdHelper.Ids(0x2300), CoreUtilization = ControlIdHelper.Ids(0x2400),
            ECoreTemperature = ControlIdHelper.Ids(0x2500), ECoreFrequency = ControlIdHelper.Ids(0x2600),
            ECoreVoltage = ControlIdHelper.Ids(0x2700), ECoreUtilization = ControlIdHelper.Ids(0x2800);
    }
}

namespace Intel.Overclocking.SDK.Tuning
{
    public class ClientTuningControl { public uint Id; public string Name; public decimal ActiveValue; public string Description; }
    public class ClientTuningProposal { public uint Id; public decimal Value; }
    public class ClientTuningProposalResult { public uint Id; public bool Accepted; }

    public class TuningLib
    {
        readonly Dictionary<uint, decimal> pending = new Dictionary<uint, decimal>();
        public List<ClientTuningControl> GetAvailableControls() => Platform.Controls.Values.ToList();

        /// <summary>Accepts the batch only when every proposal names an existing control; ratio changes need no reboot.</summary>
        public bool ProposeChange(List<ClientTuningProposal> proposals, out List<ClientTuningProposalResult> results, out bool rebootRequired, bool force, bool persist)
        {
            results = proposals.Select(p => new ClientTuningProposalResult { Id = p.Id, Accepted = Platform.Controls.ContainsKey(p.Id) }).ToList();
            rebootRequired = false;
            if (results.Any(r => !r.Accepted)) return false;
            foreach (var p in proposals) pending[p.Id] = p.Value;
            return true;
        }

        public bool ApplyChanges(bool reboot)
        {
            foreach (var p in pending) Platform.Controls[p.Key].ActiveValue = p.Value;
            pending.Clear();
            return true;
        }

        /// <summary>The simulated machine does not reboot.</summary>
        public void Restart() { }
    }
}

namespace Intel.Overclocking.SDK.Monitoring
{
    public class ClientMonitor { public uint Id; }

    public class MonitoringLib
    {
        public List<ClientMonitor> GetAvailableMonitors() => Platform.Monitors.Keys.Select(id => new ClientMonitor { Id = id }).ToList();
        public bool MonitorIsReady(uint id) => Platform.Monitors.ContainsKey(id);
        public decimal GetValue(uint id) => Platform.Monitors[id]();
    }
}

namespace Intel.Overclocking.SDK.WatchdogTimer
{
    public class WatchdogTimer { public bool IsWatchdogTimerRunning() => false; }
}

namespace Intel.Overclocking.SDK
{
    /// <summary>The simulated machine: P- and E-core counts, their tuning controls, and sensors that follow the applied ratios.</summary>
    internal static class Platform
    {
        internal const uint PCores = 8, ECores = 16;
        internal static readonly Dictionary<uint, ClientTuningControl> Controls = new Dictionary<uint, ClientTuningControl>();
        internal static readonly Dictionary<uint, System.Func<decimal>> Monitors = new Dictionary<uint, System.Func<decimal>>();

        static Platform()
        {
            AddCores(PCores, "PCore", 50, ControlIdHelper.CoreMaxTurboRatio, ControlIdHelper.ProcessorCoreRatioLimit, ControlIdHelper.ProcessorCoreVoltageOverride, ControlIdHelper.ProcessorCoreVoltageOffset,
                MonitorIdHelper.CoreFrequency, MonitorIdHelper.CoreTemperature, MonitorIdHelper.CoreVoltage, MonitorIdHelper.CoreUtilization);
            AddCores(ECores, "ECore", 40, ControlIdHelper.EfficientCoreMaxTurboRatio, ControlIdHelper.EfficientCoreRatioLimits, ControlIdHelper.EfficientCoreVoltageOverrides, ControlIdHelper.EfficientCoreVoltageOffsets,
                MonitorIdHelper.ECoreFrequency, MonitorIdHelper.ECoreTemperature, MonitorIdHelper.ECoreVoltage, MonitorIdHelper.ECoreUtilization);
            Monitors[1010] = () => Enumerable.Range(0, (int)PCores).Max(i => Monitors[MonitorIdHelper.CoreFrequency[i]]());
            Monitors[1011] = () => Enumerable.Range(0, (int)ECores).Max(i => Monitors[MonitorIdHelper.ECoreFrequency[i]]());
            foreach (var channel in SystemInfoLib.Channels)
                foreach (ControlIdHelper.XmpControls c in System.Enum.GetValues(typeof(ControlIdHelper.XmpControls)))
                    Add(ControlIdHelper.GetXmpControlId(c, (uint)channel.Index, 1), "DIMM" + channel.Index + " " + c, 0, "XMP timing");
        }

        static void AddCores(uint count, string name, decimal ratio, IReadOnlyList<uint> turbo, IReadOnlyList<uint> limit, IReadOnlyList<uint> vOverride, IReadOnlyList<uint> vOffset,
            IReadOnlyList<uint> freq, IReadOnlyList<uint> temp, IReadOnlyList<uint> volt, IReadOnlyList<uint> util)
        {
            for (int i = 0; i < count; i++)
            {
                Add(turbo[i], name + i + " Max Turbo Ratio", ratio, "ratio");
                var lim = Add(limit[i], name + i + " Ratio Limit", ratio, "ratio");
                Add(vOverride[i], name + i + " Voltage Override", 0, "V");
                Add(vOffset[i], name + i + " Voltage Offset", 0, "mV");
                Monitors[freq[i]] = () => lim.ActiveValue * 100;
                Monitors[temp[i]] = () => 35 + lim.ActiveValue / 4;
                Monitors[volt[i]] = () => 0.7m + lim.ActiveValue / 100;
                Monitors[util[i]] = () => 0;
            }
        }

        static ClientTuningControl Add(uint id, string name, decimal value, string description) =>
            Controls[id] = new ClientTuningControl { Id = id, Name = name, ActiveValue = value, Description = description };
    }

    public class SpdChannel
    {
        public int Index;
        public Dictionary<uint, string> GetXmpNames() => new Dictionary<uint, string> { [1] = "XMP Profile 1" };
    }

    public class ServiceInfo
    {
        public string GetOverclockingSdkVersion() => typeof(ServiceInfo).Assembly.GetName().Version.ToString();
        public string GetOverclockingServiceVersion() => "stand-in";
    }

    public class ProcessorInfo
    {
        public string GetBrandString() => "Simulated unlocked processor";
        public uint GetPhysicalCpuCoreCount() => Platform.PCores;
        public uint GetPhysicalCpuEfficientCoreCount() => Platform.ECores;
        public long GetMicrocodeUpdateVersion() => 0;
        public bool IsSystemUnlocked() => true;
        public bool IsOverclockSupported() => true;
        public bool IsTurboBoostTechnologyEnabled() => true;
        public bool IsUnderVoltProtectionEnabled() => false;
    }

    public class SystemInfoLib
    {
        internal static readonly SpdChannel[] Channels = { new SpdChannel { Index = 0 }, new SpdChannel { Index = 1 } };
        public ServiceInfo ServiceInfo { get; } = new ServiceInfo();
        public ProcessorInfo Processor { get; } = new ProcessorInfo();
        public WatchdogTimer.WatchdogTimer WatchdogTimer { get; } = new WatchdogTimer.WatchdogTimer();
        public IEnumerable<SpdChannel> SpdInfo => Channels;
    }

    public interface IIntelOverclockingLibrary
    {
        bool InitializeCheck();
        bool PlatformCompatibilityCheck();
        SystemInfoLib SystemInfoLib { get; }
        TuningLib TuningLib { get; }
        MonitoringLib MonitoringLib { get; }
    }

    public class IntelOverclockingLibrary : IIntelOverclockingLibrary
    {
        public bool InitializeCheck() => true;
        public bool PlatformCompatibilityCheck() => true;
        public SystemInfoLib SystemInfoLib { get; } = new SystemInfoLib();
        public TuningLib TuningLib { get; } = new TuningLib();
        public MonitoringLib MonitoringLib { get; } = new MonitoringLib();
    }
}
