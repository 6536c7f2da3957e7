using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using EasyPipes;
using torveNex.Contracts.OC;
using Xunit;

namespace Tests.Part027.Devices
{
    [Collection("service")]
    public class DeviceScreenTests
    {
        [DllImport("libevreNia.NVAPI.so")]
        static extern int evreNia_Stub_Card(int temp, int type, int count, int cooler);

        /// <summary>
        /// The Device screen's overclocking page (HardwareControl1's) sends its fan modes over the
        /// card's OC pipe where the card keeps no curve: with Custom chosen the service turns the fan
        /// by the curve, with Auto the fan is the card's and the service leaves it. (The page's own
        /// fan path reports failures through a message box, so it cannot run under Mono.)
        /// </summary>
        [Fact]
        public void Overclocking_custom_mode_drives_the_fan_and_auto_mode_leaves_it()
        {
            var oc = new Client("torveNex.OCAPIService.1").GetServiceProxy<IOCAPIService>();
            var curve = new List<Point> { new Point(30, 20), new Point(50, 50), new Point(80, 90) };
            oc.SetFanCurve(curve, curve);
            oc.SetFanMode(FanMode.Auto, FanMode.Auto);
            int before = evreNia_Stub_Card(40, 0, 1, 0);
            Assert.False(SpinWait.SpinUntil(() => evreNia_Stub_Card(40, 0, 1, 0) != before, 2500));

            oc.SetFanMode(FanMode.Custom, FanMode.Custom);
            Assert.True(SpinWait.SpinUntil(() => evreNia_Stub_Card(40, 0, 1, 0) == 35, 3000));
        }
    }
}
