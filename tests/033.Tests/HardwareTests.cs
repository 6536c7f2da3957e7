using System.Collections.Generic;
using System.Linq;
using Point = System.Windows.Point;
using dravoLia.Lite.Service;
using dravoLia.Lite.ViewModels.Hardware.Earphone;
using dravoLia.Lite.ViewModels.Hardware.GraphicsCard;
using evreNia.NVAPI.CSharp;
using torveNex;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using torveNex.Contracts.OC;
using Xunit;

namespace Tests.Part033
{
    public class HardwareTests
    {
        [Fact]
        public void Gpu_fan_curve_set_on_the_page_is_saved_for_the_card()
        {
            var card = NvCard.EnumNvCard().Single();
            var configs = new ConfigManagerFactory(Lite.Log);
            var config = configs.CreateConfigManager<OCConfig>(SpecialPath.GetConfigPath<OCConfig>(card.ID));
            config.Config.FansMode = new List<FanMode> { FanMode.Auto, FanMode.Auto };
            config.SaveConfig();
            var service = new OCAPIService(card, Lite.Log, configs);
            var page = new OverclockingViewModel(null, Lite.Log, configs, service, card);
            page.Loaded();

            page.FansCurve[0].Clear();
            page.FansCurve[0].AddRange(new[] { new Point(30, 20), new Point(50, 50), new Point(80, 90) });
            page.FansModes[0][FanMode.Auto].IsChecked = false;
            page.FansModes[0][FanMode.UserDefine].IsChecked = true;
            page.FanChanged();

            // what the service reads back when it starts (034's tests run the fan from it)
            Assert.True(Lite.Until(() => { config.LoadConfig(); return config.Config.FansMode?.FirstOrDefault() == FanMode.UserDefine; }));
            service.Stop();
            Assert.Equal(new[] { (30.0, 20.0), (50.0, 50.0), (80.0, 90.0) }, config.Config.FansCurve[0].Select(p => (p.X, p.Y)));
        }

        [Fact]
        public void Equalizer_writes_its_bands_and_switch_to_the_headset()
        {
            var ear = new nordeTiaAudioDevice { Device_Index = 1, Chip_Type = ChipType.CMedia };
            ear.SetEQ_Slider_EX(new[] { 3, 2, 1, 0, 0, 0, 0, 1, 2, 3 });
            var config = Lite.Config<EarphoneConfig>();
            config.Config.EqualizerSelectedIndex = 1;
            var eq = new EqualizerViewModel(config, ear);

            eq.Load();
            Assert.Equal(new[] { 3, 2, 1, 0, 0, 0, 0, 1, 2, 3 }, eq.ChartValues);
            Assert.True(ear.GetEnable_EQ());

            eq.Bands[0].Value = -12;
            eq.Bands[9].Value = 12;
            eq.SliderChanged();
            Assert.Equal(new[] { -12, 2, 1, 0, 0, 0, 0, 1, 2, 12 }, ear.GetEQ_Slider());
            Assert.Equal(ear.GetEQ_Slider(), eq.ChartValues);

            eq.IsEnableEQ = false;
            eq.EnableChanged();
            config.LoadConfig();
            Assert.Equal((false, 0), (ear.GetEnable_EQ(), config.Config.EqualizerSelectedIndex));
        }
    }
}
