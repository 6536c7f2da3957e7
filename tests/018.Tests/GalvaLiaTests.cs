using System;
using System.IO;
using System.Linq;
using GalvaLia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Part018
{
    public class GalvaLiaTests
    {
        static GalvaLiaTests()
        {
            // GARNELIA's airplane-mode part reads HKCU\Software\AirplaneModeHID.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "018reg-" + Guid.NewGuid()));
        }

        [Fact]
        public void ChargeLimitMustBeListedByFirmwareAndStopAboveStart()
        {
            var table = new byte[256];
            table[16] = 60; table[17] = 80; table[32] = 80; table[33] = 90;
            InsydeDriver.Replies[0x1E] = table;
            GARNELIA.Instance.UpdateFlexiChargerSettings();
            InsydeDriver.Sent.Clear();

            Assert.Equal(-1, GARNELIA.Instance.SetFlexiChargerSettings(true, 70, 90));
            Assert.Equal(-2, GARNELIA.Instance.SetFlexiChargerSettings(true, 80, 80));
            Assert.Empty(InsydeDriver.Sent);
        }

        [Fact]
        public void TurboFanNeedsRageAndCustomFanNeedsTables()
        {
            InsydeDriver.Sent.Clear();
            Assert.Equal(-1, Features.SetColorfulSituationalMode(Features.SituationalModeEx.Quiet, Features.FanModeEx.Turbo));
            Assert.Empty(InsydeDriver.Sent);

            Assert.Equal(-4, Features.SetColorfulSituationalMode(Features.SituationalModeEx.Rage, Features.FanModeEx.Custom));
            Assert.Equal(new[] { "121:25,66", "121:1,6" }, InsydeDriver.Sent.Select(p => p.Command + ":" + string.Join(",", p.Args)));
        }

        [Fact]
        public void CustomFanCurveIsWrittenAsRpmOfTheFansMaximum()
        {
            var block = new byte[256];
            block[10] = 0x13; block[11] = 0x88; // CPU fan maximum 5000 rpm
            InsydeDriver.Replies[0x28] = block;
            InsydeDriver.Sent.Clear();

            byte[] temp = { 40, 50, 55, 60, 65, 70, 75, 80, 85, 90 }, speed = { 20, 30, 45, 50, 60, 70, 80, 90, 95, 100 };
            Features.SetCustomFanMode(0, temp, speed);

            byte[] p = InsydeDriver.Sent.Single(x => x.Data[0] == 0x29).Data;
            Assert.Equal(41, p[0x10 + 23]);                        // level 1 starts one above level 0
            Assert.Equal(50, p[0x10 + 33]);                        // level 1 top
            Assert.Equal(2250, p[0x10 + 66] << 8 | p[0x10 + 67]);  // level 2: 45 % of 5000
        }
    }
}
