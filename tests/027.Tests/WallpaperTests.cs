using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Castle.DynamicProxy;
using iGCExtendsModels.Wallpaper;
using Stylet;
using torveNex.App.Common.Wallpaper;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.Wallpaper;
using WallpaperAPI;
using WallpaperAPI.NamedPipes;
using WallpaperAPI.WallpaperData;
using Xunit;

namespace Tests.Part027
{
    public class WallpaperTests
    {
        // The monitor's readings; its static-data calls answer nothing.
        private class Readings : IInterceptor
        {
            public readonly Subject<HardwareInfo> Hardware = new Subject<HardwareInfo>();
            public void Intercept(IInvocation invocation) =>
                invocation.ReturnValue = invocation.Method.Name == "get_HardwareInfoObservable" ? Hardware : null;
        }

        [Fact]
        public void LiveWallpaperGetsTheReadingsOverTheRendererPipe()
        {
            var hub = new WallpaperControlCenter();
            hub.Init();
            // Plays the renderer the wallpaper page starts: it connects and registers for screen 1.
            var pipe = new NamedPipeClientStream(".", WallpaperPipeNames.ManagerPipe, PipeDirection.InOut, PipeOptions.Asynchronous);
            pipe.Connect(5000);
            var renderer = new WallpaperPipeChannel(pipe);
            renderer.SendAsync(WallpaperPipeMessage.Create(WallpaperPipeMessageTypes.Register, 1, WallpaperPipeMessageTypes.Register,
                new WallpaperWorkerHello { ScreenNumber = 1, ProcessId = 42 }), CancellationToken.None).Wait();

            var readings = new Readings();
            var errors = new List<Exception>();
            var feed = new WallpaperDataService(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IHardwareMonitor>(readings), new EventAggregator(), errors.Add);
            string nightCity = WallpaperInfoModel.InfoList.Single(w => w.TagType == WallpaperTagType.NightCity).FolderGUID;
            var config = new WallpaperConfig();
            config.ScreenWallpapers.Add(new WallpaperScreenConfigModel { ScreenNumber = 1, GUID = nightCity, ItemType = WallpaperItemType.Dynamic });
            feed.Start(hub, config, 1);
            readings.Hardware.OnNext(new HardwareInfo
            {
                CPULoadInfo = new CPULoadInfo { Name = "AMD Ryzen 7 5800X", CoreTemp = 61.4, Load = 40 },
                GPULoadInfo = new List<GPULoadInfo> { new GPULoadInfo { Name = "NVIDIA GeForce RTX 4090", CoreTemp = 55, Load = 97 } },
            });

            // Sends before the renderer's registration lands are dropped; pushing again until one arrives.
            var received = renderer.ReceiveAsync(CancellationToken.None);
            for (int i = 0; i < 50 && !received.Wait(200); i++)
            {
                feed.PushOnce();
            }
            Assert.True(received.IsCompleted);
            var data = received.Result;
            Assert.Equal(WallpaperPipeMessageTypes.Data, data.MessageType);
            Assert.Equal(WallpaperDataActions.NightCityData, data.Action);
            Assert.Contains("\"CpuName\":\"R7 5800X\"", data.PayloadJson);
            Assert.Contains("\"GpuName\":\"RTX 4090\"", data.PayloadJson);
            Assert.Contains("\"CpuData\":\"61°C 40%\"", data.PayloadJson);
            Assert.Empty(errors);
            feed.Dispose();
        }

        [Fact]
        public void OldSingleSelectionForAllScreensBecomesOneEntryAScreen()
        {
            var state = new WallpaperScreenStateService();
            var config = new WallpaperConfig { CheckedGUID = "g", ScreenNumber = 999 };
            config.WallpaperList.Add(new WallpaperConfigModel { GUID = "g", ItemType = WallpaperItemType.Dynamic, IsRGBChecked = true, IsNormalChecked = false });

            Assert.Equal(new[] { 1, 2 }, state.GetAssignedScreens(config, "g", 2));
            Assert.True(state.HasAnyRgbScreen(config, 2));

            state.UpdateAssignedScreensEffect(config, "g", false);
            Assert.False(state.HasAnyRgbScreen(config, 2));
            state.ClearScreenWallpaper(config, 1);
            state.SaveCheckedGuidFromAssignments(config);
            Assert.Equal(2, config.ScreenNumber);
            Assert.False(state.IsScreenUsingWallpaper(config, 1, "g", 2));
        }
    }
}
