using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Castle.Core.Logging;
using torveNex.Contracts.PresentMon;
using torveNex.PresentMonInterface;
using Xunit;

namespace Tests.Part030
{
    public class PresentMonCaptureTests
    {
        private class Observer : IObserver<FramerateInfo>
        {
            private readonly Action<FramerateInfo> next;
            public Observer(Action<FramerateInfo> next) { this.next = next; }
            public void OnNext(FramerateInfo value) => next(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        [Fact]
        public void FramerateComesFromTheForegroundProcessLines()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var stub = Path.GetDirectoryName(typeof(PresentMonCaptureTests).Assembly.Location);
            while (!Directory.Exists(Path.Combine(stub, "stubs", "PresentMon"))) stub = Path.GetDirectoryName(stub);
            // The service starts "PresentMon\torveNex.PresentMon.exe" in its working folder. Mono looks
            // the name up as written, then runs it with the backslash read as a separator.
            var exe = Path.Combine(stub, "stubs", "PresentMon", "torveNex.PresentMon.exe");
            Directory.CreateDirectory(Path.Combine(dir, "PresentMon"));
            File.Copy(exe, Path.Combine(dir, "PresentMon", "torveNex.PresentMon.exe"));
            File.Copy(exe, Path.Combine(dir, "PresentMon\\torveNex.PresentMon.exe"));

            // The Win32 stand-in names this process as the foreground one: 61 of its frames 1/60 s
            // apart, and one frame of another process.
            int me = Process.GetCurrentProcess().Id;
            var csv = new StringBuilder();
            for (int i = 0; i <= 60; i++)
                csv.AppendLine($"game.exe,{me},0x1,DXGI,1,0,0,Hardware,0,{i / 60.0},16.6,16.6,0.1,1,1,{100 + i / 60.0}");
            csv.AppendLine($"other.exe,{me + 1},0x1,DXGI,1,0,0,Hardware,0,1,1,1,1,1,1,500");
            File.WriteAllText(Path.Combine(dir, "frames.csv"), csv.ToString());
            Environment.SetEnvironmentVariable("PRESENTMON_CSV", Path.Combine(dir, "frames.csv"));
            Environment.CurrentDirectory = dir;

            var service = new PresentMonCaptureService(new NullLogFactory());
            FramerateInfo got = null;
            var done = new ManualResetEventSlim();
            service.FramerateInfoObservable.Subscribe(new Observer(i => { if (i.Framerate > 0) { got = i; done.Set(); } }));
            Assert.True(service.StartCaptureService());
            try
            {
                Assert.True(done.Wait(8000));
                Assert.Equal(me, got.ProcessId);
                Assert.Equal(60, got.Framerate);
            }
            finally { service.Dispose(); }
        }
    }
}
