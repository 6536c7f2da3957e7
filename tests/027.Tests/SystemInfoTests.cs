using Castle.Core.Logging;
using torveNex.App.ViewModels;
using torveNex.Contracts.Hardware;
using torveNex.Hardware;
using torveNex.Hardware.Network;
using Xunit;

namespace Tests.Part027
{
    /// <summary>The System info screen's memory figures, from 015's readings.</summary>
    public class SystemInfoTests
    {
        [Fact]
        public void Memory_in_MB_shows_in_GB()
        {
            var screen = new SystemInfoViewModel(new NullLogFactory(), new HardwareMonitor(new HardwareMonitorConfig()), new NetworkMonitor());
            // the sample readings as 015 publishes them: 7000 MB used of 16000 MB
            screen.DRAMLoadEventHandler(new DRAMLoadInfo { UsedMemory = 7000, AvailableMemory = 9000, TotalMemory = 16000 });
            Assert.Equal(("6.8", "15.6GB"), (screen.UsedMemory, screen.TotalMemory));
        }
    }
}
