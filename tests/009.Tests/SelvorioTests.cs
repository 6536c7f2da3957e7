using System;
using System.IO;
using System.Linq;
using evreNia.Notebook.Contracts;
using evreNia.Selvorio;
using GalvaLia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Part009
{
    public class SelvorioTests
    {
        static SelvorioTests()
        {
            string tmp = Path.Combine(Path.GetTempPath(), "009-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", tmp); // ConfigPersister's AppData
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", tmp);
        }

        // As NotebookManager uses the module: Load's driver check needs WMI, which is missing here,
        // so Load throws after setting up its config stores; DriverExist then stands for a found driver.
        static SelvorioAPI Loaded()
        {
            var api = new SelvorioAPI { HardwareStaticInfo = new HardwareStaticInfo() };
            Assert.ThrowsAny<Exception>(() => api.Load());
            api.DriverExist = true;
            return api;
        }

        [Fact]
        public void SysModeFanModeAndChargeLimitReachTheDriver()
        {
            var table = new byte[256];
            table[16] = 70; table[32] = 80; // FlexiCharger start and stop options
            InsydeDriver.Replies[0x1E] = table;
            GARNELIA.Instance.UpdateFlexiChargerSettings(); // as GARNELIA.Initial reads it
            var api = Loaded();
            InsydeDriver.Sent.Clear();

            api.SetSysMode(EnumSysMode.Entertainment);
            api.SetFanMode(EnumFanMode.Maximum);
            api.SetBatteryChargeMode(EnumBatteryChargeMode.Mymode_ThreeYear);

            var modes = InsydeDriver.Sent.Where(p => p.Call == "SetWMI" && p.Command == 0x79).Select(p => string.Join(",", p.Args));
            Assert.Equal(new[] { "25,3", "1,0", "25,3", "1,1" }, modes);
            byte[] charge = InsydeDriver.Sent.Single(p => p.Data != null && p.Data[0] == 0x1F).Data;
            Assert.Equal(new byte[] { 0x1F, 1, 70, 80 }, charge.Take(4));
        }

        [Fact]
        public void CapabilitiesFollowTheFirmwareBits()
        {
            InsydeDriver.Values[16] = 1 << 11;                    // Fn lock, Win key, Win/Fn switch
            InsydeDriver.Values[0x10] = 1 << 11;                  // FlexiCharger
            InsydeDriver.Replies[0x15] = new byte[] { 0, 0b1010 }; // dGPU-only and DDS offered

            var caps = Loaded().GetNotebookCapabilities();

            Assert.Equal(EnumWinLock.On | EnumWinLock.Off, caps.SupportedWinLock);
            Assert.Equal(EnumFnLock.On | EnumFnLock.Off, caps.SupportedFnLock);
            Assert.Equal(EnumGPUMode.DGPU | EnumGPUMode.DDS, caps.SupportedGPUMode);
            Assert.Equal(EnumBatteryChargeMode.ChargeToMax | EnumBatteryChargeMode.Normal | EnumBatteryChargeMode.Custom, caps.SupportedBatteryChargeMode);
        }

        // The rest of the zone-keyboard job (KBModule, ZoneController) uses WPF colours, which Mono lacks.
        [Fact]
        public void ZoneAurasMapToTheKeyboardsEffects()
        {
            Assert.Equal(Features.ZoneKBEffect.breathe, SelvorioEnum.ConvertZoneKBEffect(EnumAura.BreathingMode));
            Assert.Equal(Features.ZoneKBEffect.blink, SelvorioEnum.ConvertZoneKBEffect(EnumAura.TwinkleMode));
        }
    }
}
