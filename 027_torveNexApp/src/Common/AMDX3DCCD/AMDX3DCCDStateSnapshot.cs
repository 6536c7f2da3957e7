using System.Collections.Generic;
using evreNia.AMDX3DCCD;
using torveNex.ConfigManager.Configs;

namespace torveNex.App.Common.AMDX3DCCD
{
    // Captures the current AMD X3D page state for UI refresh and external read access.
    public class AMDX3DCCDStateSnapshot
    {
        // Current CPU name shown at the top of the page.
        public string CpuName { get; set; }

        // Indicates whether the current CPU is recognized as AMD X3D.
        public bool IsAmdX3d { get; set; }

        // Indicates whether an affinity binding is currently active.
        public bool IsRunning { get; set; }

        // Indicates whether whitelisted processes should be bound once at startup.
        public bool AutoApplyWhitelistCcdOnStartup { get; set; }

        // Summarizes the reported CCD cache sizes for display.
        public string CcdL3Summary { get; set; }

        // Lists the most recently refreshed process snapshot.
        public IReadOnlyList<ProcessSnapshot> Processes { get; set; }

        // Lists the persisted whitelist entries separately from the running process table.
        public IReadOnlyList<WhitelistItem> WhitelistItems { get; set; }
    }
}
