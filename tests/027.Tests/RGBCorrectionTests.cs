using System.Collections.Generic;
using System.IO;
using Castle.Core.Logging;
using Castle.DynamicProxy;
using evreNia.Contracts;
using torveNex;
using torveNex.App;
using torveNex.App.ViewModels.HardwareControl1.Device;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.LED;
using Xunit;

namespace Tests.Part027
{
    /// <summary>The RGB correction page's official values, sent over its LED handle.</summary>
    public class RGBCorrectionTests
    {
        // The LED service's channel calls, recorded as "device/channel R G B".
        private class Led : IInterceptor, IServiceApi<ILEDAPIService>
        {
            public readonly List<string> Sent = new List<string>();
            public ILEDAPIService Service => (ILEDAPIService)new ProxyGenerator().CreateInterfaceProxyWithoutTarget<ILEDAppAPIService>(this);
            public void Clear() { }
            public void Intercept(IInvocation invocation)
            {
                var a = invocation.Arguments;
                if (invocation.Method.Name == "SetLEDDeviceChannel")
                    Sent.Add(System.FormattableString.Invariant($"{a[0]}/{a[1]} {a[2]} {a[3]} {a[4]}"));
            }
        }

        // With no channel picked, the official values still go to every channel of the board.
        [Fact]
        public void Official_values_reach_every_board_channel_with_none_selected()
        {
            var led = new Led();
            var page = new RGBCorrectionViewModel(null, new NullLogFactory(), new ConfigManagerFactory(new NullLogFactory()), led, null, null,
                evreNia_DeviceType.MotherBoard, null, "MBoard");
            var board = new RGBCorrectionViewModel.DeviceViewModel { Id = "MB0", DeviceName = "MBoard_0" };
            board.ChannelViewModels.Add(new RGBCorrectionViewModel.ChannelViewModel { Index = 0, R = 1, G = 1, B = 1 });
            board.ChannelViewModels.Add(new RGBCorrectionViewModel.ChannelViewModel { Index = 1, R = 1, G = 1, B = 1 });
            page.DeviceViewModels.Add(board);
            try
            {
                page.ColorfulR = 0.5f;
                page.ColorfulG = 0.75f;
                page.ColorfulB = 0.25f;
                page.SetOfficialConfiguration();
                page.PageChangedTimerCallback(null);

                Assert.Equal(new[] { "MB0/0 0.5 0.75 0.25", "MB0/1 0.5 0.75 0.25" }, led.Sent);
            }
            finally
            {
                File.Delete(SpecialPath.GetConfigPath<RGBCorrectionConfig>("MBoard"));
            }
        }

        // A USB strip's page has its own config file, so its corrections are kept.
        [Fact]
        public void Usb_strip_corrections_are_saved()
        {
            var page = new RGBCorrectionViewModel(null, new NullLogFactory(), new ConfigManagerFactory(new NullLogFactory()), new Led(), null, null,
                evreNia_DeviceType.USBLED, null, "USBLED");
            var strip = new RGBCorrectionViewModel.DeviceViewModel { Id = "USB0", DeviceName = "USBLED_0" };
            strip.ChannelViewModels.Add(new RGBCorrectionViewModel.ChannelViewModel { Index = 0, R = 1, G = 1, B = 1 });
            page.DeviceViewModels.Add(strip);
            var path = SpecialPath.GetConfigPath<RGBCorrectionConfig>("USBLED");
            try
            {
                page.SetOfficialConfiguration();
                page.PageChangedTimerCallback(null);

                Assert.Contains("USBLED_0", File.ReadAllText(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
