using System.Linq;
using dravoLia.Lite.ViewModels.Hardware.Earphone;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;
using Xunit;

namespace Tests.Part033
{
    public class HardwareTests
    {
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
