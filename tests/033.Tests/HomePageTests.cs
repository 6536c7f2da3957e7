using System;
using System.IO;
using System.Linq;
using dravoLia.Lite.Service;
using dravoLia.Lite.ViewModels.HomePage;
using evreNia.Contracts.MBFan;
using Microsoft.Win32;
using torveNex;
using torveNex.ConfigManager;
using torveNex.Contracts.MBFan;
using Xunit;

namespace Tests.Part033
{
    public class HomePageTests
    {
        static HomePageTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "033reg-" + Guid.NewGuid()));
        }

        [Fact]
        public void Fan_page_sets_the_chosen_mode_on_each_named_fan()
        {
            // A board whose profile names four of the simulated chip's six fans.
            Registry.LocalMachine.CreateSubKey(@"HARDWARE\DESCRIPTION\System\BIOS").SetValue("BaseBoardProduct", "BATTLE-AX B550M-GAMING WIFI6E V14");
            var configs = new ConfigManagerFactory(Lite.Log);
            var config = configs.CreateConfigManager<MBFanConfing>(SpecialPath.GetConfigPath<MBFanConfing>(""));
            config.Config.ReConfig20231101 = true;
            config.Config.UseAppFanControl = true;
            config.Config.MBName = "B550M";
            config.Config.AllFanMode = 0;
            config.SaveConfig();
            var fans = new MBFanAPIService(Lite.Log, config);
            fans.Load();

            var page = new MBFanCtrlViewModel(Lite.Log, configs, null, Lite.Proxy<ILiteService>(type => type == typeof(IMBFanAPIService) ? fans : null));
            page.Load();
            Assert.Equal(new[] { "CHA_FAN1", "CPU_FAN", "AIO_PUMP", "CHA_FAN2" }, page.FanInfos.Select(f => f.FanSilkName));
            // Settings saved on another board start again at General.
            Assert.Equal(config.Config.PresetData[MBFanMode.General], fans.GetSMARTFanPointList("CPUFAN"));

            page.SetFullLoad();
            Assert.Equal(config.Config.PresetData[MBFanMode.FullLoad], fans.GetSMARTFanPointList("SYSFAN"));
            Assert.Equal(config.Config.PresetAIOData[MBFanMode.FullLoad], fans.GetSMARTFanPointList("AUXFAN0"));
            config.LoadConfig();
            Assert.Equal((2, "BATTLE-AX B550M-GAMING WIFI6E V14"), (config.Config.AllFanMode, config.Config.MBName));
            fans.Unload();
        }
    }
}
