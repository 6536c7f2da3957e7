using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using evreNia.AMDX3DCCD;
using Xunit;

namespace Tests.Part005
{
    public class CcdTests
    {
        [Fact]
        public async Task Ccds_detected_and_whitelisted_process_bound_to_one()
        {
            var ccds = CpuTopologyDetector.DetectCcds();
            Assert.Equal(new[] { 96, 32 }, ccds.Select(c => c.L3CacheMB));
            Assert.Equal(CcdAffinityService.GetSystemAffinityMask(), ccds[0].AffinityMask | ccds[1].AffinityMask);
            Assert.Equal(0x100u, ccds[0].CpuSetIds[0]);

            using (var child = Process.Start("sleep", "30"))
            using (var monitor = new ProcessMonitorService())
            {
                var seen = new TaskCompletionSource<ProcessSnapshot>();
                monitor.ProcessesUpdated += u =>
                {
                    var s = u.Processes.FirstOrDefault(p => p.Pid == child.Id && p.IsAffinityResolved);
                    if (s != null) seen.TrySetResult(s);
                };
                monitor.Start(60000, ccds, new HashSet<string> { "sleep" });
                Assert.Same(seen.Task, await Task.WhenAny(seen.Task, Task.Delay(20000)));
                Assert.True(seen.Task.Result.IsWhitelisted);

                var pids = new List<int> { child.Id };
                Assert.True(CcdAffinityService.BindMultipleToCcd(pids, ccds[1])[child.Id]);
                Assert.Equal("CCD1", CcdAffinityService.InferCcdStatus(CcdAffinityService.GetCurrentAffinityMask(child.Id), ccds, true));
                Assert.True(CcdAffinityService.ClearMultipleBinding(pids, CcdAffinityService.GetSystemAffinityMask())[child.Id]);
                Assert.Equal(CcdAffinityService.FullCoresStatus, CcdAffinityService.InferCcdStatus(CcdAffinityService.GetCurrentAffinityMask(child.Id), ccds, true));
                child.Kill();
            }
        }

        [Fact]
        public void Unreadable_mask_or_unknown_cpu_is_not_named_a_ccd()
        {
            var ccds = new List<CcdInfo> { new CcdInfo { Index = 0, AffinityMask = 0xF }, new CcdInfo { Index = 1, AffinityMask = 0xF0 } };
            Assert.Equal(CcdAffinityService.NotAvailableStatus, CcdAffinityService.InferCcdStatus(-1, ccds, true));
            Assert.Equal(-1, CcdAffinityService.GetCurrentAffinityMask(int.MaxValue));
            // Without WMI the CPU name is unknown, so the two CCDs are not told apart.
            Assert.Equal("Unknown CPU", CpuInfoService.GetCpuName());
            Assert.Equal(CcdAffinityService.FullCoresStatus, CcdAffinityService.InferCcdStatus(0xF, ccds));
        }
    }
}
