using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Reflection;
using System.Text;
using System.Threading;
using Castle.Core.Logging;
using Castle.DynamicProxy;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.PresentMon;
using torveNex.DB;
using torveNex.DB.Model;
using torveNex.DB.SQLite;
using Xunit;

namespace Tests.Part017
{
    [Collection("db")]
    public class GameLogTests
    {
        private readonly Subject<FramerateInfo> fps = new Subject<FramerateInfo>();
        private readonly Subject<HardwareInfo> hardware = new Subject<HardwareInfo>();

        private class Returns : IInterceptor
        {
            private readonly object value;
            public Returns(object value) { this.value = value; }
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = value;
        }

        private IHardwareMonitor Monitor() =>
            new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IHardwareMonitor>(new Returns(hardware));

        private GameLogDispose Start(int minutes, List<GameDetailedInfo> closed)
        {
            var log = new GameLogDispose(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IPresentMonCaptureService>(new Returns(fps)), Monitor(), new NullLogFactory());
            // The 2-minute minimum play time; a test cannot wait that long for the passing case.
            Set(log, "TimeInterval", minutes);
            // What StartRecord keeps before it hands the callback to the native process monitor,
            // whose StringBuilder callback Mono cannot marshal.
            Set(log, "HardwareConfigInfo", new HardwareConfigInfo { VideoMemory = 8, TotalMemory = 16 });
            Set(log, "ColoseGameRecord", new ColoseGameRecordCallBackFunc(closed.Add));
            return log;
        }

        private static void Set(GameLogDispose log, string field, object value) =>
            typeof(GameLogDispose).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(log, value);

        // What the process monitor reports: a game starts, samples arrive, the game exits.
        private void Play(GameLogDispose log, string process, int samples)
        {
            log.CallBackFunc(true, new StringBuilder("Game (TM) Client"), new StringBuilder(process));
            while (!fps.HasObservers || !hardware.HasObservers) Thread.Sleep(10);
            for (int i = 0; i < samples; i++)
            {
                fps.OnNext(new FramerateInfo { Framerate = 50 + i % 21 });
                hardware.OnNext(new HardwareInfo
                {
                    CPULoadInfo = new CPULoadInfo { Load = 40, CoreTemp = 60 },
                    GPULoadInfo = new List<GPULoadInfo> { new GPULoadInfo { Load = 90, CoreTemp = 70, Used = 4096 } },
                    DRAMLoadInfo = new DRAMLoadInfo { UsedMemory = 8192 },
                });
            }
            log.CallBackFunc(false, new StringBuilder(), new StringBuilder());
        }

        [Fact]
        public void SessionIsRecordedAndReportedAndFoundByDate()
        {
            var closed = new List<GameDetailedInfo>();
            var log = Start(0, closed);
            Play(log, "report.exe", 120);

            var report = Assert.Single(closed).GameReportInfo;
            Assert.Equal("Game", closed[0].GameInfo.GameName);
            Assert.Equal(70, report.FPSMax);
            Assert.Equal(50, report.FPSMin);
            Assert.Equal(4, report.GPUMemoryMean);
            Assert.Equal(50, report.MemoryFootprint);   // 4 of 8 GB
            Assert.Equal(50, report.MemoryUsed);        // 8 of 16 GB

            Assert.Contains(log.GetGameDate(), d => d.DateTime == DateTime.Today);
            List<GameDetailedInfo> found = null;
            var done = new ManualResetEventSlim();
            log.GetGameDetailedInfoToDateTime(DateTime.Now, list => { found = list; done.Set(); });
            Assert.True(done.Wait(10000));
            Assert.Contains(found, g => g.GameInfo.GameId == closed[0].GameInfo.GameId);
        }

        [Fact]
        public void ShortOrThinSessionIsRefusedAndDropped()
        {
            var closed = new List<GameDetailedInfo>();
            var log = Start(2, closed);
            Play(log, "short.exe", 120);          // under two minutes
            Set(log, "TimeInterval", 0);
            Play(log, "thin.exe", 100);           // not more than 100 samples

            Assert.Empty(closed);
            Assert.Empty(FreeSqlContext.Select<GameInfo>(g => g.GameProcess == "short.exe" || g.GameProcess == "thin.exe"));
        }

        [Fact]
        public void LongWindowNameGoesIntoTheMonitorList()
        {
            var list = new evreNiaTool.ProcessDataList(0) { ListLength = 1 };
            list.List[0].WindowName = "Marvel's Spider-Man Remastered v1.1025.0.0 - DirectX 12 - Ultra Preset";
            var sent = new evreNiaTool.ProcessDataList2(list);
            Assert.Equal(128, sent.List[0].WindowNameLength);
        }

        [Fact]
        public void PcStatsAreStored()
        {
            var stats = ComputerDispose.GetComputerDispose(Monitor());
            long before = FreeSqlContext.GetCount<ComputerDataInfo>();
            stats.Load();
            while (!hardware.HasObservers) Thread.Sleep(10);
            hardware.OnNext(new HardwareInfo { CPULoadInfo = new CPULoadInfo { Load = 12.25, CoreTemp = 50 } });
            stats.Load();                         // a reload writes what is queued at once
            for (int i = 0; i < 100 && FreeSqlContext.GetCount<ComputerDataInfo>() == before; i++) Thread.Sleep(50);
            Assert.Contains(FreeSqlContext.Select<ComputerDataInfo>(), c => c.CPU == 12.25);
        }
    }
}
