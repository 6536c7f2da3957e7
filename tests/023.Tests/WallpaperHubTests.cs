using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using WallpaperAPI;
using WallpaperAPI.NamedPipes;
using WallpaperAPI.WallpaperData;
using Xunit;

namespace Tests.Part023
{
    public class WallpaperHubTests
    {
        // One hub for the class: Mono cannot cancel a pending pipe accept, so a stopped hub would
        // still take the next renderer.
        static readonly WallpaperControlCenter hub = new WallpaperControlCenter();

        public WallpaperHubTests() { if (!hub.IsRunThread) hub.Init(); }

        // Plays the renderer process: connects to the hub and registers for a screen.
        static WallpaperPipeChannel Renderer(int screen)
        {
            var pipe = new NamedPipeClientStream(".", WallpaperPipeNames.ManagerPipe, PipeDirection.InOut, PipeOptions.Asynchronous);
            pipe.Connect(5000);
            var channel = new WallpaperPipeChannel(pipe);
            channel.SendAsync(WallpaperPipeMessage.Create(WallpaperPipeMessageTypes.Register, screen, WallpaperPipeMessageTypes.Register,
            new WallpaperWorkerHello { ScreenNumber = screen, ProcessId = 42 }), CancellationToken.None).Wait();
            return channel;
        }

        static WallpaperPipeMessage Next(WallpaperPipeChannel channel)
        {
            var task = channel.ReceiveAsync(CancellationToken.None);
            Assert.True(task.Wait(5000));
            return task.Result;
        }

        static void SendWhenRegistered(int screen, object data)
        {
            for (int i = 0; ; i++)
            {
                try { hub.SendDataAsync(screen, WallpaperDataActions.NightCityData, data, CancellationToken.None).Wait(); return; }
                catch (AggregateException e) when (e.InnerException is InvalidOperationException && i < 50) { Thread.Sleep(100); }
            }
        }

        [Fact]
        public void RendererRegistersGetsDataThenClose()
        {
            var renderer = Renderer(1);
            SendWhenRegistered(1, WallpaperDataEnvelope.Create(WallpaperDataActions.NightCityData, "g", 1, new NightCityWallpaperData { CpuName = "R7 5800X", CpuTemp = 61 }));
            var data = Next(renderer);
            Assert.Equal(WallpaperPipeMessageTypes.Data, data.MessageType);
            Assert.Equal(WallpaperDataActions.NightCityData, data.Action);
            Assert.Contains("\"CpuName\":\"R7 5800X\"", data.PayloadJson);

            Assert.True(hub.CloseScreenWhenReadyAsync(1, "Wallpaper app exit", TimeSpan.FromSeconds(4), CancellationToken.None).Wait(5000));
            var close = Next(renderer);
            Assert.Equal(WallpaperPipeMessageTypes.Close, close.MessageType);
            Assert.Equal("Wallpaper app exit", close.GetPayload<WallpaperWorkerStatus>().Detail);
        }

        [Fact]
        public void NewerRendererReplacesOlderAndUnknownScreenThrows()
        {
            var older = Renderer(2);
            SendWhenRegistered(2, "first");
            Assert.Equal("\"first\"", Next(older).PayloadJson);
            var newer = Renderer(2);
            Assert.Equal("same screen wallpaper replaced", Next(older).GetPayload<WallpaperWorkerStatus>().Detail);
            // The older one's close can come before the hub files the newer one under the screen:
            // data sent in between still goes to the older, so send until the newer has it.
            var second = newer.ReceiveAsync(CancellationToken.None);
            for (int i = 0; i < 50 && !second.IsCompleted; i++) { SendWhenRegistered(2, "second"); second.Wait(100); }
            Assert.True(second.IsCompleted);
            Assert.Equal("\"second\"", second.Result.PayloadJson);

            var e = Assert.Throws<AggregateException>(() => hub.SendDataAsync(3, WallpaperDataActions.GpuMonitorData, 0, CancellationToken.None).Wait());
            Assert.IsType<InvalidOperationException>(e.InnerException);
        }
    }
}
