using System.Collections.Generic;
using System.Reflection;
using dravoLia.Lite;
using dravoLia.Lite.Service;
using dravoLia.Lite.Utils;
using dravoLia.Lite.ViewModels.Setting;
using Stylet;
using torveNex.ConfigManager;
using torveNex.Web;
using torveNex.Web.nordeTiaServer;
using WebServer;
using Xunit;

namespace Tests.Part033
{
    public class SettingTests
    {
        /// <summary>Reads the language from each message, as the LCD 2, 3 and 4 pages do (their sends need WPF).</summary>
        class Panel : IHandle<LanguageChangedEventMessage>
        {
            public readonly List<string> Languages = new List<string>();
            public void Handle(LanguageChangedEventMessage message) => Languages.Add(message.CurrentLanguage);
        }

        [Fact]
        public void Chinese_chosen_in_setting_is_the_language_the_lcd_pages_get()
        {
            var events = new EventAggregator();
            var panel = new Panel();
            events.Subscribe(panel);
            var reg = new RegConfig { Language = "en" };
            var setting = new GeneralSettingViewModel(null, Lite.Log, Lite.Config<NormalConfig>(), Lite.Proxy<ILiteService>(type => null), Lite.Proxy<IUpdate>(type => null),
                Lite.Proxy<IViewModelFactory>(type => null), Lite.Proxy<ILanguageManager>(type => null), events, Lite.Proxy<IConfigManager<RegConfig>>(type => type == typeof(RegConfig) ? reg : null));
            // What the view's Loaded does; the page reads its saved English.
            typeof(GeneralSettingViewModel).GetMethod("OnViewLoaded", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(setting, null);

            setting.LanguageIndex = 0;
            setting.LanguageChanged();
            Assert.Equal("zh-CN", reg.Language);
            Assert.Equal(new[] { "zh-CN" }, panel.Languages);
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
            var page = new UpdateViewModel(new nordeTiaServerClient(new WebConfig { BaseUrl = url }));
            Assert.True(Lite.Until(() => page.Error));
        }
    }
}
