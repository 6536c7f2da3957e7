using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Logging;
using evreNia.Contracts.LCD;
using evreNia.NVAPI.CSharp;
using Stylet;
using StyletIoC;
using torveNex.App;
using torveNex.App.ViewModels;
using torveNex.ConfigManager;
using torveNex.Contracts.LCD;
using torveNex.Contracts.LED;
using torveNex.Web;
using torveNex.Web.Update;
using WebServer;
using Xunit;

namespace Tests.Part027
{
    /// <summary>One service for the test classes that reach it: its pipe names are the machine's.</summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<Tests.Part031.Service> { }

    /// <summary>
    /// The splash's LED and LCD re-initialisation over the service's pipes, through the handles the
    /// container registers, on the 031 service and its stand-ins (the screens themselves need
    /// PresentationCore), and the Device screen's list built on those handles.
    /// </summary>
    [Collection("service")]
    public class ServicePipeTests
    {
        [Fact]
        public void Splash_reinitialises_led_and_lcd_over_the_registered_pipes()
        {
            var container = new StyletIoCBuilder().AddLogger().AddConfig().AddServiceApi().BuildContainer();
            var led = container.Get<IServiceApi<ILEDAPIService>>();
            var lcd = container.Get<IServiceApi<ILCDAPIService>>();
            led.Service.Uninit();
            led.Service.Init();
            lcd.Service.Unload();
            lcd.Service.Load();
            Assert.Equal(LCD_IC_VERSION.NVAPI_LCD_MCU_RAA490204, lcd.Service.GetLCDInfos()[NvCard.EnumNvCard().Single().ID].LCD_IC_VERSION);

            // The screen sorts the memory modules into one entry and takes the first board; its
            // card entry needs PresentationCore (the LCD pages), so Mono leaves it out.
            var screen = new DeviceViewModel(null, new EventAggregator(), container.Get<ILoggerFactory>(), container.Get<IConfigManagerFactory>(),
                container.Get<IConfigManager<GlobalLightingConfig>>(), led, lcd);
            Assert.Equal(new[] { "DRAM", "MBoard 0" }, screen.DeviceBigViewModel.Devices.Select(d => d.DisplayName));
        }
    }

    /// <summary>The settings page's update check and the update page against the web services' stand-in.</summary>
    public class UpdateTests
    {
        // The stand-in's catalogue holds a newer version under the id the app sends, so the check
        // starts the updater beside the program (here a program that does nothing).
        [Fact]
        public async Task Update_check_reads_the_server_answer()
        {
            string updater = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConstConfig.UpdateSetting._UpdateExeName_);
            File.Copy("/bin/true", updater, true);
            try
            {
                using (var server = new StandInServer())
                {
                    var path = Path.Combine(Path.GetTempPath(), "normal027.json");
                    File.Delete(path);
                    var config = new ConfigManagerFactory(new NullLogFactory()).CreateConfigManager<NormalConfig>(path);
                    var update = new Update(null, new UpdateApi(new WebConfig { BaseUrl = server.Url }), config, null);

                    Assert.Equal("Updater", await update.CheckUpdateAsync(false));
                    Assert.Equal(DateTime.Today.ToString("yyyy/MM/dd"), config.Config.LastCheckUpdateDate);
                }
            }
            finally
            {
                File.Delete(updater);
            }
        }

        // With no updater there, the update page asks for the installer's address, downloads it into
        // Version and, with all of it in, starts it (Mono has no program to open the text with, so
        // the start is not seen here). Its path has Windows separators: under Mono, flat entries.
        [Fact]
        public void Update_page_downloads_the_served_installer()
        {
            string folder = Directory.GetCurrentDirectory() + "\\Version", file = folder + "\\" + StandInServer.Installer;
            string served = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StandInServer.Installer));
            File.Delete(file);
            try
            {
                using (var server = new StandInServer())
                {
                    var page = new torveNex.App.ViewModels.UpdateViewModel(new torveNex.Web.nordeTiaServer.nordeTiaServerClient(new WebConfig { BaseUrl = server.Url }));
                    // the file opens for reading once the download has closed it
                    Assert.True(SpinWait.SpinUntil(() => { try { return File.ReadAllText(file) == served; } catch (IOException) { return false; } }, 10000));
                    Assert.Equal(100, page.Rate);
                }
            }
            finally
            {
                File.Delete(file);
                Directory.Delete(folder);
            }
        }

        // With the web services out of reach, the update page shows its error instead of waiting.
        [Fact]
        public void Update_page_reports_an_unreachable_server()
        {
            string url;
            using (var server = new StandInServer())
            {
                url = server.Url;
            }
            var page = new torveNex.App.ViewModels.UpdateViewModel(new torveNex.Web.nordeTiaServer.nordeTiaServerClient(new WebConfig { BaseUrl = url }));
            Assert.True(SpinWait.SpinUntil(() => page.Error, 10000));
        }
    }
}
