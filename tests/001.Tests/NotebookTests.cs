using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using evreNia.Notebook.Common;
using evreNia.Notebook.Common.ViewModel;
using evreNia.Notebook.Contracts;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Part001
{
    /// <summary>Config files (AppData) go to a temp folder.</summary>
    public static class TestEnv
    {
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "notebook-tests-" + Guid.NewGuid().ToString("N"));

        static TestEnv() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Dir);

        public static void Init() { }
    }

    /// <summary>A model plug-in: fan curves kept the way the plug-ins keep them.</summary>
    public sealed class FakeNotebookAPI : INotebookAPI, ICustomFanControl
    {
        public ConfigPersister<NotebookFanConfig> FanConfig = new ConfigPersister<NotebookFanConfig>("FakeFanConfig.json");
        public List<CustomFanCurveInfo> Applied;
        public IPowerControl PowerControl => null;
        public IOSDControl OSDControl => null;
        public HardwareStaticInfo HardwareStaticInfo { get; set; }
        public bool Loaded { get; set; }
        public event EventHandler<NotebookConfig> OnNotebookStateChanged;
        public event EventHandler<NotebookHwInfo> OnHardwareMonitorChanged;
        public event EventHandler<NotebookFanConfig> OnFanConfigChanged;
        public void Load() { }
        public NotebookState GetNotebookState() => new NotebookState();
        public void Apply(NotebookState state) { }
        public NotebookCapabilities GetNotebookCapabilities() => new NotebookCapabilities();
        public void Dispose() => FanConfig.Dispose();
        public void GetFanSpeed(out uint cpuFanSpeed, out uint gpuFanSpeed) { cpuFanSpeed = gpuFanSpeed = 0; }
        public uint SetFanSpeed(uint cpuFanSpeed, uint gpuFanSpeed) => 0;
        public EnumFanMode GetFanMode() => EnumFanMode.Custom;
        public void SetFanMode(EnumFanMode mode) { }
        public List<CustomFanCurveInfo> GetDefaultConfigs() => FanConfig.GetDefaultConfigs();
        public bool SetCustomFan(List<CustomFanCurveInfo> curves) { Applied = curves; return true; }
        public void SaveCustomFanCurves(List<CustomFanCurveInfo> curves, List<Guid> curSelected) => FanConfig.SaveCustomFanCurves(curves, curSelected);
        public List<CustomFanCurveInfo> GetCustomFanCurves(out List<Guid> curSelected) => FanConfig.GetCustomFanCurves(out curSelected);
    }

    public class NotebookTests
    {
        public NotebookTests() => TestEnv.Init();

        private static INotebookAPI ApiForModel(string pcName, out EnumNotebookSDK sdk)
        {
            typeof(NotebookAPIFactory).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Const.CommonConfig.Value.Set((c, v) => c.PCName = v, pcName);
            return NotebookAPIFactory.GetNotebookAPI(out sdk);
        }

        [Fact]
        public void Plugin_for_the_model_name_is_loaded_from_its_folder()
        {
            string plugin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"evreNia\Notebook\NotebookSDK\N14\evreNia.N14.dll");
            File.Copy(typeof(FakeNotebookAPI).Assembly.Location, plugin, true);
            try
            {
                var api = ApiForModel("Vendor N14 24", out var sdk);
                Assert.Equal(EnumNotebookSDK.N14, sdk);
                Assert.Equal(nameof(FakeNotebookAPI), api.GetType().Name);
                Assert.Equal("Vendor N14 24", api.HardwareStaticInfo.PCName);
            }
            finally { File.Delete(plugin); }
        }

        [Fact]
        public void Unknown_model_falls_back_to_the_basic_api()
        {
            var api = ApiForModel("Desktop PC", out var sdk);
            Assert.Equal(EnumNotebookSDK.None, sdk);
            Assert.IsType<NotColorfulNotebookAPI>(api);
        }

        [Fact]
        public void Edited_fan_curve_is_applied_through_the_api_and_persisted()
        {
            var api = new FakeNotebookAPI();
            var vm = new CustomFanViewModel(api);
            vm.Initialize(new NotebookState());
            uint[] temps = { 35, 40, 50, 60, 70, 80, 90, 100 };
            vm.ModifyConfig(temps.Select(t => new FanCurvePoint(t, t)));

            Assert.True(vm.ApplyAndSaveConfig());
            Assert.Equal(60u, api.Applied[0].Temp_FanDutyAry[3][1]);
            api.Dispose();
            var reloaded = new ConfigPersister<NotebookFanConfig>("FakeFanConfig.json").GetCustomFanCurves(out var selected);
            var cpu = reloaded.First(c => c.Id == selected[0] && c.Region == EnumFanControlRegion.CPU);
            Assert.Equal(temps, cpu.Temp_FanDutyAry.Select(p => p[1]));
        }

        [Fact]
        public void Gpu_curve_choice_is_saved_while_the_cpu_uses_the_balanced_curve()
        {
            var persister = new ConfigPersister<NotebookFanConfig>("GpuChoiceFanConfig.json");
            var curves = persister.GetCustomFanCurves(out _);
            var gpuCurve = new CustomFanCurveInfo { Id = Guid.NewGuid(), Name = "Quiet (1)", Region = EnumFanControlRegion.DGPU, Temp_FanDutyAry = curves[1].Temp_FanDutyAry };
            curves.Add(gpuCurve);

            persister.SaveCustomFanCurves(curves, new List<Guid> { ConfigConst.BalanceFanCurveId, gpuCurve.Id });
            persister.GetCustomFanCurves(out var selected);
            persister.Dispose();

            Assert.Equal(new[] { ConfigConst.BalanceFanCurveId, gpuCurve.Id }, selected);
        }

        [Fact]
        public void Unreadable_config_file_is_kept_as_a_backup()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "torveNex", "Notebook", "Configs", "CutShortFanConfig.json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "{ \"FanMode\": 2, \"FanCur");

            using (var persister = new ConfigPersister<NotebookFanConfig>("CutShortFanConfig.json"))
                persister.Update(c => c.FanMode = EnumFanMode.Auto);

            Assert.Equal("{ \"FanMode\": 2, \"FanCur", File.ReadAllText(path + ".bak"));
        }

        [Fact]
        public async Task Media_hotkey_raises_the_osd()
        {
            var api = new NotColorfulNotebookAPI();
            api.Load();
            var builder = new HotkeyBuilder();
            api.AddCustomHotkey(builder, null);
            OSDEventArgs shown = null;
            api.OSDControl.OnHotKeyPressed += (s, e) => shown = e;

            await builder.ExecuteAsync("MediaNextTrack", null);

            Assert.Equal(EnumOSDType.MediaNextTrack, shown.OSDType);
            Assert.True(shown.IsShow);
        }
    }
}
