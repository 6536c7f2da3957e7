using System.Linq;
using evreNia.MBoard.Overclock.AMD;
using evreNia.MBoard.Overclock.Intel;
using Xunit;

namespace Tests.Part002
{
    public class OverclockTests
    {
        [Fact]
        public void Amd_parameters_read_and_eco_mode_passed_through()
        {
            using (var api = new AMD_RyzenMasterSDK_API())
            {
                Assert.True(api.Init());
                Assert.True(api.SetEcoMode(EcoMode._65W));
                var p = api.RefreshCPUParameters();
                Assert.Equal(OCMode.EcoMode65W, p.Mode);
                Assert.Equal(88f, p.PPTLimit);
                Assert.Equal(8, p.Frequencies.Length);
                Assert.Equal(new[] { true, true, true, true, false, false, false, false }, p.CoreActive);
                Assert.Same(p, api.CpuParameters);
                Assert.Equal(0, api.SetAutoOverclockingCPU(4800));
                Assert.True(api.RefreshCPUParameters().Mode.HasFlag(OCMode.AutoOverclocking));
                Assert.True(api.SetEcoMode(EcoMode.Disable));
            }
        }

        [Fact]
        public void Intel_mid_preset_proposed_and_applied_to_every_core()
        {
            Assert.True(nordeTiaXTU.Init());
            nordeTiaXTU.SetTuningMid();
            Assert.All(nordeTiaXTU.CPU_Tuning_Data_List, d => Assert.Equal(d.Name.StartsWith("PCore") ? 54 : 46, d.CoreRatioLimit.ActiveValue));
            nordeTiaXTU.GetMonitorData();
            Assert.Equal(24, nordeTiaXTU.CPU_Monitor_Data_List.Count);
            Assert.Equal(5400, nordeTiaXTU.MaxPcoreFrequency);
            Assert.Equal(4600, nordeTiaXTU.CPU_Monitor_Data_List.Last().CoreFrequency);
        }
    }
}
