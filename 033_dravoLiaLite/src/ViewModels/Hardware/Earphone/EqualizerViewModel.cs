/*
 * Equalizer of the earphone endpoint: a switch and ten band levels from -12 to 12 dB (30 Hz to
 * 16 kHz). Load reads the bands from the device and restores the switch saved in
 * EarphoneConfig.EqualizerSelectedIndex (0 off, 1 on); each change is written to the device, the
 * switch is saved, and the chart gets a new list of the levels, since it redraws only on a new one.
 */
using System.Collections.Generic;
using System.Linq;
using dravoLia.Lite.BindingModels;
using Stylet;
using torveNex.ConfigManager;
using torveNex.Contracts.LED;

namespace dravoLia.Lite.ViewModels.Hardware.Earphone
{
    public class EqualizerViewModel : Screen
    {
        private readonly IConfigManager<EarphoneConfig> configManager;
        private readonly nordeTiaAudioDevice EarPhone;
        private bool Init;

        public EqualizerViewModel(IConfigManager<EarphoneConfig> configManager, nordeTiaAudioDevice EarPhone = null)
        {
            this.configManager = configManager;
            this.EarPhone = EarPhone;
        }

        /// <summary>
        /// One slider per band, in the order of EQ_Slider.
        /// </summary>
        public List<SliderBindingModel> Bands { get; } = Enumerable.Range(0, 10).Select(i => new SliderBindingModel { Minimum = -12, Maximum = 12, Default = 0, IsSupported = true }).ToList();

        private List<int> chartValues = Enumerable.Repeat(0, 10).ToList();
        /// <summary>
        /// The levels for EqualizerChart.
        /// </summary>
        public List<int> ChartValues
        {
            get => chartValues;
            private set
            {
                chartValues = value;
                OnPropertyChanged(nameof(ChartValues));
            }
        }

        private bool isEnableEQ;
        public bool IsEnableEQ
        {
            get => isEnableEQ;
            set
            {
                if (isEnableEQ == value) return;
                isEnableEQ = value;
                OnPropertyChanged(nameof(IsEnableEQ));
            }
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            Load();
        }

        public void Load()
        {
            if (Init || EarPhone == null)
            {
                return;
            }
            var levels = EarPhone.GetEQ_Slider();
            for (int i = 0; i < Bands.Count && levels != null && i < levels.Length; i++)
            {
                Bands[i].Value = levels[i];
            }
            ChartValues = Bands.Select(b => b.Value).ToList();
            IsEnableEQ = configManager.Config.EqualizerSelectedIndex == 1;
            EarPhone.SetEnable_EQ(IsEnableEQ);
            Init = true;
        }

        public void EnableChanged()
        {
            if (!Init) return;
            EarPhone.SetEnable_EQ(IsEnableEQ);
            configManager.Config.EqualizerSelectedIndex = IsEnableEQ ? 1 : 0;
            configManager.SaveConfig();
        }

        public void SliderChanged()
        {
            if (!Init) return;
            ChartValues = Bands.Select(b => b.Value).ToList();
            EarPhone.SetEQ_Slider_EX(ChartValues.ToArray());
        }

        /// <summary>
        /// All bands back to 0 dB.
        /// </summary>
        public void Reset()
        {
            foreach (var band in Bands)
            {
                band.Value = band.Default;
            }
            SliderChanged();
        }
    }
}
