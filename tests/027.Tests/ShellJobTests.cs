using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Castle.Core.Logging;
using evreNia.Contracts.LCD;
using evreNia.LCD.CSharp;
using StyletIoC;
using torveNex.App;
using torveNex.ConfigManager;
using torveNex.Contracts.LCD;
using torveNex.Contracts.LED;
using TorveNexService = torveNex.Service.TorveNexService;
using torveNex.Web;
using torveNex.Web.Update;
using WebServer;
using Xunit;

namespace Tests.Part027
{
    /// <summary>
    /// The shell's jobs that run without WPF: the splash's LED and LCD re-initialisation over the
    /// service's pipes, as the container registers them (the views and screens need PresentationCore),
    /// and the settings page's update check.
    /// </summary>
    public class ShellJobTests
    {
        /// <summary>The 031 service on its device stand-ins, started as tests/031.Tests start it.</summary>
        static TorveNexService StartService()
        {
            var dir = Path.Combine(Path.GetTempPath(), "svc027");
            Directory.CreateDirectory(dir);
            string P(string entry, string desc) => $"<Property><Entry>{entry}</Entry><Description>{desc}</Description></Property>";
            string Node(string name, string body) => $"<SubNode><NodeName>{name}</NodeName>{body}</SubNode>";
            File.WriteAllText(Path.Combine(dir, "report.xml"), "<HWINFO><COMPUTER><SubNodes><CPU>" + Node("CPU", "") + "</CPU><MOBO>" + Node("SMBIOS DMI",
                Node("System Enclosure", P("Case Type", "Desktop")) + Node("Mainboard", P("Mainboard Manufacturer", "Colorful Technology") + P("Mainboard Name", "CVN B550M GAMING FROZEN V15") + P("Mainboard Version", "V15")))
                + "</MOBO><MEMORY/><VIDEO><SubNode/></VIDEO><DRIVES><SubNode/></DRIVES><MONITOR/></SubNodes></COMPUTER></HWINFO>");
            File.WriteAllText(Path.Combine(dir, "sensors.json"), "[{\"Name\":\"board\"}]");
            foreach (var (name, value) in new[] { ("HWINFO_STANDIN_DIR", dir), ("MONO_REGISTRY_PATH", dir), ("LCD_STANDIN_VERSION", "1"),
                ("NORDETIA_DEVICES", "MBoard=1x6x10,DRAM=2x1x8"), ("TORVENEX_MULTICAST_IF", "127.0.0.1") })
                Environment.SetEnvironmentVariable(name, value);
            LCDCoreBase.PortDeviceIds = port => new string[0];
            var service = new TorveNexService();
            service.Start();
            return service;
        }

        [Fact]
        public void Splash_reinitialises_led_and_lcd_over_the_registered_pipes_and_reload_reconnects()
        {
            var service = StartService();
            try
            {
                var container = new StyletIoCBuilder().AddServiceApi().BuildContainer();
                var led = container.Get<IServiceApi<ILEDAPIService>>();
                var lcd = container.Get<IServiceApi<ILCDAPIService>>();
                led.Service.Uninit();
                led.Service.Init();
                lcd.Service.Unload();
                lcd.Service.Load();
                Assert.Equal(new[] { "MBoard-0", "DRAM-0", "DRAM-1" }, led.Service.GetDeviceInfos().Select(d => d.ID));
                Assert.Equal(LCD_IC_VERSION.LCD1, lcd.Service.GetLCDInfos()["1"].LCD_IC_VERSION);

                // the shell's ReloadDevice clears the handles after restarting the service
                var proxy = led.Service;
                led.Clear();
                Assert.NotSame(proxy, led.Service);
                Assert.Equal(3, led.Service.GetDeviceInfos().Count);
            }
            finally
            {
                service.Stop();
            }
        }

        [Fact]
        public async Task Update_check_reads_the_server_answer()
        {
            using (var server = new StandInServer())
            {
                var path = Path.Combine(Path.GetTempPath(), "normal027.json");
                File.Delete(path);
                var config = new ConfigManagerFactory(new NullLogFactory()).CreateConfigManager<NormalConfig>(path);
                var update = new Update(null, new UpdateApi(new WebConfig { BaseUrl = server.Url }), config);

                Assert.Equal("Failed", await update.CheckUpdateAsync(false));
                server.Versions[ConstConfig.UpdateSetting._APPID_] = ConstConfig.AppVersion;
                Assert.Equal("Latest", await update.CheckUpdateAsync(false));
                Assert.Equal(DateTime.Today.ToString("yyyy/MM/dd"), config.Config.LastCheckUpdateDate);
            }
        }
    }
}
