using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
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
        [DllImport("libevreNia.NVAPI.so")] static extern int evreNia_Stub_Card(int temp, evreNia_FanType type, int count, int cooler);

        [Fact]
        public void Gpu_fan_curve_set_on_the_page_drives_the_fan()
        {
            evreNia_Stub_Card(40, evreNia_FanType.evreNia_FAN_TYPE_COOLER, 1, 0);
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

            // 40 °C lies between (30,20) and (50,50): 35 %.
            Assert.True(Lite.Until(() => evreNia_Stub_Card(40, evreNia_FanType.evreNia_FAN_TYPE_COOLER, 1, 0) == 35));
            service.Stop();
            config.LoadConfig();
            Assert.Equal(FanMode.UserDefine, config.Config.FansMode[0]);
            Assert.Equal(50, config.Config.FansCurve[0][1].Y);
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
