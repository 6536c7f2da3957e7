using torveNex.Contracts.Setting;
using Xunit;

namespace Tests.Part014
{
    public class MonitorRefreshIntervalTests
    {
        [Fact]
        public void PresetsMapToIntervalsAndUserValueHasAFloor()
        {
            Assert.Equal(2000, MonitorRefreshIntervalMap.GetMonitorRefreshInterval((int)EnumMonitorRefresh.Normal, 0));
            Assert.Equal(3000, MonitorRefreshIntervalMap.GetMonitorRefreshInterval((int)EnumMonitorRefresh.PowerSaving, 0));
            Assert.Equal(5000, MonitorRefreshIntervalMap.GetMonitorRefreshInterval((int)EnumMonitorRefresh.UserDefined, 5000));
            Assert.Equal(1000, MonitorRefreshIntervalMap.GetMonitorRefreshInterval((int)EnumMonitorRefresh.UserDefined, 200));
            Assert.Equal(1000, MonitorRefreshIntervalMap.GetMonitorRefreshInterval(99, 5000));
        }
    }
}
