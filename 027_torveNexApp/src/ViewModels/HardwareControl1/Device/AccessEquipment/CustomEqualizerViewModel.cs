/*
 * Custom equalizer of the Sentry_26 headset: a switch and ten band levels (-12 to 12 dB) on the
 * device, and named curves kept in Sentry_26Config.EqualizerConfig, one of them current. InitUI
 * reads the switch and levels from the device; choosing a curve writes its levels to the device;
 * moving a band writes the levels and keeps them in the current curve (a first change creates
 * one). Writes are left out while InitUI loads what the device reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.Core.Logging;
using evreNia.Contracts.Audio;
using evreNia.Contracts.Audio.Interface;
using Stylet;
using torveNex.App.BindingModels;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;

namespace torveNex.App.ViewModels.HardwareControl1.Device.AccessEquipment
{
    public class CustomEqualizerViewModel : Screen
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IAudioDeviceManager deviceManager;
        private readonly IConfigManager<Sentry_26Config> configManager;
        private readonly ILogger logger;
        private bool _isLoading;

        public CustomEqualizerViewModel(IEventAggregator eventAggregator, IAudioDeviceManager deviceManager, IConfigManager<Sentry_26Config> configManager, ILoggerFactory logFactory, Sentry_26TipsViewModel tipsViewModel)
        {
            this.eventAggregator = eventAggregator;
            this.deviceManager = deviceManager;
            this.configManager = configManager;
            TipsViewModel = tipsViewModel;
            logger = logFactory.Create(GetType());
        }

        public Sentry_26TipsViewModel TipsViewModel { get; }

        /// <summary>
        /// One slider per band, in the order of EQ_Slider.
        /// </summary>
        public List<SliderBindingModel> Bands { get; } = Enumerable.Range(0, 10).Select(i => new SliderBindingModel { Minimum = -12, Maximum = 12, Default = 0, IsSupported = true }).ToList();

        private List<int> _chartValues = Enumerable.Repeat(0, 10).ToList();
        /// <summary>
        /// The levels for EqualizerChart, a new list on each change (the chart redraws only then).
        /// </summary>
        public List<int> ChartValues { get => _chartValues; private set => SetAndNotify(ref _chartValues, value); }

        private BindableCollection<CustomEqualizerConfig> _curves = new BindableCollection<CustomEqualizerConfig>();
        public BindableCollection<CustomEqualizerConfig> Curves { get => _curves; set => SetAndNotify(ref _curves, value); }

        private CustomEqualizerConfig _selectedCurve;
        public CustomEqualizerConfig SelectedCurve
        {
            get => _selectedCurve;
            set
            {
                if (!SetAndNotify(ref _selectedCurve, value) || value == null || _isLoading)
                    return;
                EqualizerConfig.CurCustomEqualizerId = value.Id;
                for (int i = 0; i < Bands.Count && value.EQ != null && i < value.EQ.Length; i++)
                {
                    Bands[i].Value = value.EQ[i];
                }
                WriteLevels();
                configManager.SaveConfig();
            }
        }

        private bool _isOn;
        public bool IsOn
        {
            get => _isOn;
            set
            {
                if (!SetAndNotify(ref _isOn, value) || _isLoading)
                    return;
                if (deviceManager is IHasEqualizer10Bands eq)
                {
                    eq.SetEnable_EQ(value);
                }
                EqualizerConfig.IsOn = value;
                configManager.SaveConfig();
            }
        }

        private EqualizerConfig EqualizerConfig => configManager.Config.EqualizerConfig ?? (configManager.Config.EqualizerConfig = new EqualizerConfig());

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // Before the device is initialized there is nothing to read; Sentry_26ViewModel calls
            // InitUI after a successful switch.
            if (deviceManager.IsInit)
            {
                InitUI();
            }
        }

        public void InitUI()
        {
            _isLoading = true;
            try
            {
                Curves = new BindableCollection<CustomEqualizerConfig>(EqualizerConfig.EQCurves);
                SelectedCurve = Curves.FirstOrDefault(c => c.Id == EqualizerConfig.CurCustomEqualizerId);
                if (deviceManager is IHasEqualizer10Bands eq)
                {
                    IsOn = eq.GetEnable_EQ();
                    var levels = eq.GetEQ_Slider();
                    for (int i = 0; i < Bands.Count && levels != null && i < levels.Length; i++)
                    {
                        Bands[i].Value = levels[i];
                    }
                }
                ChartValues = Bands.Select(b => b.Value).ToList();
            }
            catch (Exception ex)
            {
                logger.Error("CustomEqualizerViewModel InitUI: " + ex);
            }
            finally { _isLoading = false; }
        }

        /// <summary>
        /// A band moved: the levels go to the device and into the current curve.
        /// </summary>
        public void SliderChanged()
        {
            if (_isLoading) return;
            WriteLevels();
            if (SelectedCurve == null)
            {
                AddCurve();
                return;
            }
            SelectedCurve.EQ = ChartValues.ToArray();
            configManager.SaveConfig();
        }

        /// <summary>
        /// A new curve with the present levels becomes the current one.
        /// </summary>
        public void AddCurve()
        {
            var curve = new CustomEqualizerConfig { Id = Guid.NewGuid(), Name = $"{Language.Earphone_CustomEQ} {EqualizerConfig.EQCurves.Count + 1}", EQ = Bands.Select(b => b.Value).ToArray() };
            EqualizerConfig.EQCurves.Add(curve);
            Curves.Add(curve);
            SelectedCurve = curve;
            configManager.SaveConfig();
        }

        public void DeleteCurve()
        {
            if (SelectedCurve == null) return;
            EqualizerConfig.EQCurves.Remove(SelectedCurve);
            Curves.Remove(SelectedCurve);
            EqualizerConfig.CurCustomEqualizerId = Guid.Empty;
            _selectedCurve = null;
            NotifyOfPropertyChange(nameof(SelectedCurve));
            configManager.SaveConfig();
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

        private void WriteLevels()
        {
            ChartValues = Bands.Select(b => b.Value).ToList();
            if (deviceManager is IHasEqualizer10Bands eq)
            {
                eq.SetEQ_Slider_EX(ChartValues.ToArray());
            }
        }
    }
}
