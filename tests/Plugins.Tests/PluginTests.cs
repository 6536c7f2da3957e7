extern alias N14Sdk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using EmdAcpi;
using evreNia.N14;
using evreNia.N15_25;
using evreNia.Notebook.Common;
using evreNia.Notebook.Contracts;
using evreNia.S1Pro;
using Xunit;
using N14Wmi = N14Sdk::Central.Wmi.Wmi;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Plugins
{
    public class PluginTests
    {
        static PluginTests() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "plugins-" + Guid.NewGuid())); // ConfigPersister's AppData

        // Mono's Dispatcher has no Invoke(Action), so ComInvoker fails; Load has set up the controls and config stores by then.
        static T Loaded<T>(T api) where T : INotebookAPI
        {
            api.HardwareStaticInfo = new HardwareStaticInfo { PCName = "Test PC" };
            try { api.Load(); } catch (MissingMethodException) { }
            return api;
        }

        [Fact]
        public void N15_25SysModeAndGpuModeReachTheSdk()
        {
            var api = Loaded(new N15_25API());
            api.SetSysMode(EnumSysMode.Turbo);
            Assert.Equal(2u, Central.Wmi.PerformanceMode);
            Assert.Equal(EnumSysMode.Turbo, api.GetSysMode());

            api.SetGPUMode(EnumGPUMode.iGPU); // a board the module does not know: nothing is written
            Assert.Equal(0u, Central.Wmi.GPUMode);
            Assert.Null(Central.Win32.RestartTool);
            Central.Wmi.SSID = 0x8106;
            api.SetGPUMode(EnumGPUMode.iGPU);
            Assert.Equal(EnumGPUMode.iGPU, api.GetGPUMode());
            Assert.EndsWith(@"FPT\FPTW64.exe", Central.Win32.RestartTool);
        }

        [Fact]
        public void N14SysModeAndGpuModeReachTheSdk()
        {
            var api = new N14API();
            typeof(N14API).GetField("sdk", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(api, new N14Wmi()); // as ComInvoker would make it
            Loaded(api);
            api.SetSysMode(EnumSysMode.Performance);
            Assert.Equal(2u, N14Wmi.PerformanceMode);
            Assert.Equal(EnumSysMode.Performance, api.GetPrefMode());

            api.SetGPUMode(EnumGPUMode.iGPU);
            Assert.Equal(EnumGPUMode.iGPU, api.GetGPUMode());
            Assert.Equal(1, N14Sdk::Central.Wmi.Win32.Restarts);
        }

        [Fact]
        public void S1ProSysModeReachesTheAcpiClass()
        {
            var acpi = new EmdAcpiWmi();
            var api = Loaded(new S1ProAPI(acpi));
            api.SetSysMode(EnumSysMode.Quiet);
            Assert.Equal(3, acpi.Values["EmdAcpi_PowerPlanMode.PowerPlanMode"]);
            Assert.Equal(EnumSysMode.Quiet, api.GetSysMode());
        }

        [Fact]
        public async Task S1ProModeKeyStepsTheModeAndShowsIt()
        {
            var acpi = new EmdAcpiWmi();
            var api = Loaded(new S1ProAPI(acpi));
            api.SetSysMode(EnumSysMode.Custom);
            var builder = new HotkeyBuilder();
            api.AddCustomHotkey(builder, new Dictionary<EnumOSDType, List<Func<HotkeyContext, Task>>>());
            OSDEventArgs shown = null;
            api.OSDControl.OnHotKeyPressed += (s, e) => shown = e;

            await builder.ExecuteAsync("F16", null);

            Assert.Equal(EnumSysMode.Quiet, api.GetSysMode()); // on mains: Performance, Custom, Quiet
            Assert.Equal(EnumOSDType.安静模式, shown.OSDType);
        }

        [Fact]
        public void CustomFanCurveDrivesTheFansBySoftware()
        {
            var api = Loaded(new N15_25API());
            api.SetCustomFan(new List<CustomFanCurveInfo>
            {
                new CustomFanCurveInfo { Region = EnumFanControlRegion.CPU, Temp_FanDutyAry = new[] { new uint[] { 40, 20 }, new uint[] { 80, 60 } } },
                new CustomFanCurveInfo { Region = EnumFanControlRegion.GPU, Temp_FanDutyAry = new[] { new uint[] { 40, 30 }, new uint[] { 80, 70 } } },
            });
            Assert.True(Central.Wmi.FanControlStatus);

            api.UpdateBuffer(60, 0, 70, 0);
            for (int i = 0; i < 40 && Central.Wmi.GpufanSpeed == 0; i++) Thread.Sleep(100);
            Assert.Equal(2200u, Central.Wmi.CpufanSpeed); // duty 40 of 5500 rpm
            Assert.Equal(3300u, Central.Wmi.GpufanSpeed); // duty 60

            api.SetFanMode(EnumFanMode.Standard);
            Assert.False(Central.Wmi.FanControlStatus);
        }
    }
}
