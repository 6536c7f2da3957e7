/*
 * Graphics card overclocking page for one card. The clock offsets, clock locks, voltage, power and
 * temperature limits are read from the card (NvCard) into sliders, applied to it together and
 * saved in the card's OCConfig, which is applied again when the page is built. Each fan runs in
 * Auto, Manual (a fixed level) or UserDefine (a temperature curve) mode; the curves and modes go to
 * the card's fan service (IOCAPIService), which drives the curve fans, or to the card itself when
 * it keeps fan curves in hardware, half a second after the last change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Logging;
using dravoLia.Lite.BindingModels;
using dravoLia.Lite.Service;
using evreNia.NVAPI.CSharp;
using Stylet;
using torveNex;
using torveNex.ConfigManager;
using torveNex.Contracts.OC;
using CheckedBindingModel = dravoLia.Lite.ViewModels.Hardware.LCD.LCD4ViewModel.CheckedBindingModel;
using IOCAPIService = dravoLia.Lite.Service.IOCAPIService;
using Point = System.Windows.Point;

namespace dravoLia.Lite.ViewModels.Hardware.GraphicsCard
{
    public class OverclockingViewModel : Screen
    {
        /// <summary>
        /// The values last applied, for Cancel.
        /// </summary>
        private class OldValue
        {
            public int CoreFre, MemFre, Vol, Temp, Power, LockCoreFre, LockMemFre, VolPercentage;
            public bool IsLockCoreFre, IsLockMemFre;
        }

        private readonly OldValue _OldValue = new OldValue();
        private readonly IOCAPIService OCAPIService;
        private readonly NvCard NvCard;
        private readonly IConfigManager<OCConfig> configManager;
        private readonly ILogger logger;
        private readonly Timer FanTimer;
        private uint FanCount = 1;
        private bool IsInited;

        public OverclockingViewModel(IWindowManager windowManager, ILoggerFactory loggerFactory, IConfigManagerFactory configManagerFactory, IOCAPIService ocApiService, NvCard nvCard)
        {
            logger = loggerFactory.Create(GetType());
            OCAPIService = ocApiService;
            NvCard = nvCard;
            DisplayName = nvCard.Name;
            for (int i = 0; i < FansModes.Length; i++)
            {
                FansModes[i] = new Dictionary<FanMode, CheckedBindingModel>
                {
                    { FanMode.Auto, new CheckedBindingModel { IsChecked = true } },
                    { FanMode.Manual, new CheckedBindingModel() },
                    { FanMode.UserDefine, new CheckedBindingModel() },
                };
                FansCurve[i] = new BindableCollection<Point>();
            }
            configManager = configManagerFactory.CreateConfigManager<OCConfig>(SpecialPath.GetConfigPath<OCConfig>(nvCard.ID));
            FanTimer = new Timer(PageChangedTimerCallbackFan);
            try
            {
                LoadNVInfo();
                InitConfig();
                InitOldValue();
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
        }

        public SliderBindingModel CoreFre { get; } = new SliderBindingModel();
        public SliderBindingModel LockCoreFre { get; } = new SliderBindingModel();
        public SliderBindingModel MemFre { get; } = new SliderBindingModel();
        public SliderBindingModel LockMemFre { get; } = new SliderBindingModel();
        public SliderBindingModel Vol { get; } = new SliderBindingModel();
        public SliderBindingModel VolPercentage { get; } = new SliderBindingModel();
        public SliderBindingModel Temp { get; } = new SliderBindingModel();
        public SliderBindingModel Power { get; } = new SliderBindingModel();

        /// <summary>
        /// Fixed level of each fan in Manual mode.
        /// </summary>
        public SliderBindingModel[] Fans { get; } = { new SliderBindingModel(), new SliderBindingModel(), new SliderBindingModel() };

        public Dictionary<FanMode, CheckedBindingModel>[] FansModes { get; } = new Dictionary<FanMode, CheckedBindingModel>[3];

        public List<FanMode> FansMode => FansModes.Select(m => m.FirstOrDefault(p => p.Value.IsChecked).Key).ToList();

        /// <summary>
        /// Temperature curve of each fan in UserDefine mode.
        /// </summary>
        public BindableCollection<Point>[] FansCurve { get; } = new BindableCollection<Point>[3];

        private bool _isLockCoreFre;
        public bool IsLockCoreFre
        {
            get => _isLockCoreFre;
            set
            {
                if (_isLockCoreFre == value) return;
                _isLockCoreFre = value;
                OnPropertyChanged(nameof(IsLockCoreFre));
            }
        }

        private bool _isLockMemFre;
        public bool IsLockMemFre
        {
            get => _isLockMemFre;
            set
            {
                if (_isLockMemFre == value) return;
                _isLockMemFre = value;
                OnPropertyChanged(nameof(IsLockMemFre));
            }
        }

        private bool _isAutoFan = true;
        /// <summary>
        /// Fans stop at low temperature.
        /// </summary>
        public bool IsAutoFan
        {
            get => _isAutoFan;
            set
            {
                if (_isAutoFan == value) return;
                _isAutoFan = value;
                OnPropertyChanged(nameof(IsAutoFan));
            }
        }

        private bool _showAutoFan;
        public bool ShowAutoFan
        {
            get => _showAutoFan;
            private set
            {
                if (_showAutoFan == value) return;
                _showAutoFan = value;
                OnPropertyChanged(nameof(ShowAutoFan));
            }
        }

        private bool _isConnectTempAndPower;
        /// <summary>
        /// The temperature limit follows the power limit.
        /// </summary>
        public bool IsConnectTempAndPower
        {
            get => _isConnectTempAndPower;
            set
            {
                if (_isConnectTempAndPower == value) return;
                _isConnectTempAndPower = value;
                OnPropertyChanged(nameof(IsConnectTempAndPower));
            }
        }

        private bool _isConnectFan;
        /// <summary>
        /// The second fan follows the first.
        /// </summary>
        public bool IsConnectFan
        {
            get => _isConnectFan;
            set
            {
                if (_isConnectFan == value) return;
                _isConnectFan = value;
                OnPropertyChanged(nameof(IsConnectFan));
            }
        }

        private bool _showMutilFan;
        public bool ShowMutilFan
        {
            get => _showMutilFan;
            private set
            {
                if (_showMutilFan == value) return;
                _showMutilFan = value;
                OnPropertyChanged(nameof(ShowMutilFan));
            }
        }

        private bool _existFan;
        public bool ExistFan
        {
            get => _existFan;
            private set
            {
                if (_existFan == value) return;
                _existFan = value;
                OnPropertyChanged(nameof(ExistFan));
            }
        }

        public bool HardwareFanCurveSupported { get; private set; }

        private bool _isShowButtons;
        /// <summary>
        /// Some slider differs from what is applied.
        /// </summary>
        public bool IsShowButtons
        {
            get => _isShowButtons;
            set
            {
                if (_isShowButtons == value) return;
                _isShowButtons = value;
                OnPropertyChanged(nameof(IsShowButtons));
            }
        }

        private bool _loading;
        public bool Loading
        {
            get => _loading;
            set
            {
                if (_loading == value) return;
                _loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            Loaded();
        }

        public void Loaded()
        {
            IsInited = true;
        }

        private void LoadNVInfo()
        {
            FanCount = Math.Min(NvCard.FanInfoEx1.count, (uint)Fans.Length);
            var fans = NvCard.FanInfoEx1;
            for (int i = 0; i < FanCount; i++)
            {
                Fans[i].Maximum = (int)fans.fanInfo[i].DefaultMaxLevel;
                Fans[i].Default = (int)fans.fanInfo[i].DefaultminLevel;
                Fans[i].Minimum = (int)fans.fanInfo[i].DefaultminLevel;
                Fans[i].IsSupported = fans.fanInfo[i].isSupport;
                if (fans.fanInfo[i].fanMode == 1)
                {
                    Fans[i].Value = (int)fans.fanInfo[i].targetLevel;
                    SetFanMode(i, FanMode.Manual);
                }
            }
            ShowMutilFan = fans.count > 1;
            ExistFan = fans.count != 0;
            var curveInfo = default(evreNia_FansCurveAdjInfo);
            HardwareFanCurveSupported = NvCard.GetFanCurveAdjInfo(ref curveInfo) && curveInfo.count > 0 && curveInfo.curveAdjInfos[0].fanCurveAdjSupported != 0;
            var arbiters = default(evreNia_FanArbitersInfo);
            ShowAutoFan = NvCard.GetFanArbiterInfo(ref arbiters) && arbiters.supported && arbiters.arbiterInfos.Take((int)arbiters.count).Any(a => a.fanStopFeatureSupported);

            var clock = new evreNia_GpuAndMemoryClock();
            NvCard.GetNvClock(ref clock, false);
            var gpuLimit = NvCard.GPUFrequencyLimit;
            var memLimit = NvCard.MemoryFrequencyyLimit;
            var gpuLock = new evreNia_FrequencyLockInfo();
            bool gpuLockable = NvCard.GetGPUFrequencyLockInfo(ref gpuLock);
            var memLock = new evreNia_FrequencyLockInfo();
            bool memLockable = NvCard.GetMemFrequencyLockInfo(ref memLock);
            Set(CoreFre, gpuLimit.defaultFreq + gpuLimit.minOverFreq, gpuLimit.defaultFreq + gpuLimit.maxOverFreq, gpuLimit.defaultFreq, gpuLimit.isSupported, clock.gpuClock);
            Set(LockCoreFre, 0, gpuLimit.defaultFreq + gpuLimit.maxOverFreq, 0, gpuLockable, gpuLock.freqMHzMax);
            IsLockCoreFre = gpuLockable && gpuLock.limitMax && gpuLock.limitMin;
            Set(MemFre, memLimit.defaultFreq + memLimit.minOverFreq, memLimit.defaultFreq + memLimit.maxOverFreq, memLimit.defaultFreq, memLimit.isSupported, clock.memoryClock);
            Set(LockMemFre, 0, memLimit.defaultFreq + memLimit.maxOverFreq, 0, memLockable, memLock.freqMHzMax);
            IsLockMemFre = memLockable && memLock.limitMax && memLock.limitMin;
            Set(VolPercentage, 0, 100, 0, true, NvCard.VolPercentageDelta);
            var vol = NvCard.VolInfo;
            Set(Vol, (int)vol.minVol, (int)vol.maxVol, (int)vol.defaultVol, vol.isSupport, (int)vol.targetVol);
            var thermal = NvCard.ThermalLimitInfo;
            Set(Temp, thermal.thermalLimitMin, thermal.thermalLimitMax, thermal.thermalLimitDefault, thermal.isSupport, thermal.thermalLimitCurrent);
            var power = NvCard.PowerInfo;
            Set(Power, (int)power.powerLimitMin, (int)power.powerLimitMax, (int)power.powerLimitDefault, power.isSupport, (int)power.powerLimitCurrent);
        }

        private static void Set(SliderBindingModel slider, int minimum, int maximum, int defaultValue, bool isSupported, int value)
        {
            slider.Minimum = minimum;
            slider.Maximum = maximum;
            slider.Default = defaultValue;
            slider.IsSupported = isSupported;
            slider.Value = value;
        }

        private void SetFanMode(int fan, FanMode mode)
        {
            foreach (var pair in FansModes[fan])
            {
                pair.Value.IsChecked = pair.Key == mode;
            }
        }

        private void InitOldValue()
        {
            _OldValue.CoreFre = CoreFre.Value;
            _OldValue.MemFre = MemFre.Value;
            _OldValue.Vol = Vol.Value;
            _OldValue.Temp = Temp.Value;
            _OldValue.Power = Power.Value;
            _OldValue.LockCoreFre = LockCoreFre.Value;
            _OldValue.LockMemFre = LockMemFre.Value;
            _OldValue.IsLockCoreFre = IsLockCoreFre;
            _OldValue.IsLockMemFre = IsLockMemFre;
            _OldValue.VolPercentage = VolPercentage.Value;
        }

        public void SetAutoFan()
        {
            var arbiters = default(evreNia_FanArbitersInfo);
            NvCard.GetFanArbiterInfo(ref arbiters);
            for (int i = 0; i < arbiters.count; i++)
            {
                if (arbiters.arbiterInfos[i].fanStopFeatureSupported)
                {
                    logger.Info($"设置显卡风扇组 {i + 1} 停转功能：{IsAutoFan}");
                    NvCard.SetFanArbiterControl((ushort)i, IsAutoFan ? 1u : 0u);
                }
            }
            FanTimer.Change(500, Timeout.Infinite);
        }

        /// <summary>
        /// Applies every supported slider and the clock locks, then saves.
        /// </summary>
        public void Apply()
        {
            if (CoreFre.IsSupported)
            {
                NvCard.SetGpuOverClock(CoreFre.Value - CoreFre.Default);
            }
            if (MemFre.IsSupported)
            {
                NvCard.SetMemOverClock(MemFre.Value - MemFre.Default);
            }
            if (Temp.IsSupported)
            {
                NvCard.SetThermalCap(NvCard.ThermalLimitInfo.policy, Temp.Value, true);
            }
            if (Power.IsSupported)
            {
                NvCard.SetPowerCap(NvCard.PowerInfo.policyId, Power.Value);
            }
            if (Vol.IsSupported)
            {
                NvCard.SetVoltages(Vol.Value - Vol.Default);
            }
            if (VolPercentage.IsSupported)
            {
                NvCard.VolPercentageDelta = VolPercentage.Value;
            }
            NvCard.LockGPUFrequency(IsLockCoreFre ? (uint)LockCoreFre.Value : 0);
            NvCard.LockMemFrequency(IsLockMemFre ? (uint)LockMemFre.Value : 0);
            SaveConfig();
            InitOldValue();
            IsShowButtons = false;
        }

        public void Default()
        {
            foreach (var slider in new[] { CoreFre, MemFre, Vol, Temp, Power, LockCoreFre, LockMemFre, VolPercentage })
            {
                slider.Value = slider.Default;
            }
            IsLockCoreFre = false;
            IsLockMemFre = false;
            Apply();
        }

        public void Cancel()
        {
            CoreFre.Value = _OldValue.CoreFre;
            MemFre.Value = _OldValue.MemFre;
            Vol.Value = _OldValue.Vol;
            Temp.Value = _OldValue.Temp;
            Power.Value = _OldValue.Power;
            LockCoreFre.Value = _OldValue.LockCoreFre;
            LockMemFre.Value = _OldValue.LockMemFre;
            IsLockCoreFre = _OldValue.IsLockCoreFre;
            IsLockMemFre = _OldValue.IsLockMemFre;
            VolPercentage.Value = _OldValue.VolPercentage;
            IsShowButtons = false;
        }

        public void PageChanged()
        {
            if (IsInited)
            {
                IsShowButtons = true;
            }
        }

        /// <summary>
        /// With the limits linked, the power limit sets the temperature limit.
        /// </summary>
        public void PowerChanged()
        {
            PageChanged();
            if (!IsConnectTempAndPower)
            {
                return;
            }
            float outTemp = 0f;
            NvCard.CalcLinkedPowerCap(NvCard.PowerInfo, NvCard.ThermalLimitInfo, Power.Value, ref outTemp);
            Temp.Value = (int)outTemp;
        }

        /// <summary>
        /// Every fan back to Auto at its default level, with the card's own curves.
        /// </summary>
        public void DefaultFan()
        {
            for (int i = 0; i < Fans.Length; i++)
            {
                Fans[i].Value = Fans[i].Default;
                SetFanMode(i, FanMode.Auto);
                FansCurve[i].Clear();
            }
            if (HardwareFanCurveSupported)
            {
                NvCard.RestoreFanCurve();
                var curveInfo = default(evreNia_FansCurveAdjInfo);
                NvCard.GetFanCurveAdjInfo(ref curveInfo);
                for (int i = 0; i < curveInfo.count && i < FansCurve.Length; i++)
                {
                    FansCurve[i].AddRange(curveInfo.curveAdjInfos[i].fanCurvePts.Select(pt => new Point(pt.fanTj, pt.fanPwm)).ToList());
                }
            }
            SendFansToService();
            NvCard.RestoreFan1();
            SaveConfig();
        }

        public void PageChangedTimerCallbackFan(object state)
        {
            try
            {
                Loading = true;
                ApplyFan();
                SaveConfig();
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
            finally
            {
                Loading = false;
            }
        }

        private void SendFansToService()
        {
            try
            {
                OCAPIService.SetFanCurve(FansCurve[0].Select(x => new torveNex.Contracts.OC.Point(x.X, x.Y)).ToList(), FansCurve[1].Select(x => new torveNex.Contracts.OC.Point(x.X, x.Y)).ToList());
                OCAPIService.SetFanMode(FansMode[0], FansMode[1]);
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
        }

        /// <summary>
        /// Curves go to the card when it keeps them in hardware, else to the fan service; fans in
        /// Auto or Manual get their level from the card.
        /// </summary>
        private void ApplyFan()
        {
            var modes = FansMode;
            if (HardwareFanCurveSupported)
            {
                for (int i = 0; i < FanCount; i++)
                {
                    if (FansCurve[i].Count < 3)
                        continue;
                    var control = new evreNia_FanCurveAdjControl { policyIdx = (uint)i, fanCurvePts = new evreNia_FanCurvePts[3] };
                    for (int j = 0; j < 3; j++)
                    {
                        control.fanCurvePts[j].fanTj = (float)FansCurve[i][j].X;
                        control.fanCurvePts[j].fanPwm = (uint)FansCurve[i][j].Y;
                        control.fanCurvePts[j].fanRpm = (uint)(NvCard.FanInfoEx1.fanInfo[i].maxSpeed * FansCurve[i][j].Y / 100d);
                    }
                    NvCard.SetFanCurve(control);
                    Thread.Sleep(100);
                }
            }
            else
            {
                SendFansToService();
            }

            var fanType = NvCard.FanInfoEx1.fanType;
            if (fanType == evreNia_FanType.evreNia_FAN_TYPE_COOLER && modes[0] != FanMode.UserDefine)
            {
                NvCard.SetFanLevel(Fans[0].Value, modes[0] == FanMode.Manual ? 1 : 0);
            }
            else if (fanType == evreNia_FanType.evreNia_FAN_TYPE_MULTIFAN)
            {
                for (int i = 0; i < FanCount; i++)
                {
                    if (modes[i] != FanMode.UserDefine)
                    {
                        NvCard.SetFanLevel1(Fans[i].Value, modes[i] == FanMode.Manual ? 1 : 0, (NV_GPU_CLIENT_FAN_COOLERS_COOLER_ID)(i + 1));
                    }
                }
            }
        }

        public void Fan1DragDelta()
        {
            if (IsConnectFan)
            {
                Fans[1].Value = Fans[0].Value;
            }
            FanChanged();
        }

        public void Fan2DragDelta()
        {
            if (IsConnectFan)
            {
                Fans[0].Value = Fans[1].Value;
            }
            FanChanged();
        }

        /// <summary>
        /// A fan's mode or curve changed: with the fans linked the second takes the first's, and
        /// the fans are applied half a second after the last change.
        /// </summary>
        public void FanChanged()
        {
            if (!IsInited)
            {
                return;
            }
            if (IsConnectFan)
            {
                SetFanMode(1, FansMode[0]);
                FansCurve[1].Clear();
                FansCurve[1].AddRange(FansCurve[0].ToList());
            }
            FanTimer.Change(500, Timeout.Infinite);
        }

        private void InitConfig()
        {
            if (configManager.IsDefaultConfig)
            {
                return;
            }
            var config = configManager.Config;
            for (int i = 0; i < (config.FansMode?.Count ?? 0) && i < FansModes.Length; i++)
            {
                SetFanMode(i, config.FansMode[i]);
            }
            for (int i = 0; i < (config.FansCurve?.Count ?? 0) && i < FansCurve.Length; i++)
            {
                FansCurve[i].Clear();
                FansCurve[i].AddRange(config.FansCurve[i].Select(p => new Point(p.X, p.Y)).ToList());
            }
            IsLockCoreFre = config.IsLockGpuFre;
            IsLockMemFre = config.IsLockMemFre;
            LockCoreFre.Value = config.LockGpuFre;
            LockMemFre.Value = config.LockMemFre;
            CoreFre.Value = config.GpuClockOffset + CoreFre.Default;
            MemFre.Value = config.MemClockOffset + MemFre.Default;
            Vol.Value = config.VolOffset + Vol.Default;
            Temp.Value = config.Temp;
            Power.Value = config.Power;
            VolPercentage.Value = config.VolPercentage;
            IsAutoFan = config.IsAutoFan;
            for (int i = 0; i < (config.FansLevel?.Count ?? 0) && i < Fans.Length; i++)
            {
                Fans[i].Value = config.FansLevel[i];
            }
            Apply();
            Task.Run(() =>
            {
                Thread.Sleep(50);
                PageChangedTimerCallbackFan(null);
            });
        }

        private void SaveConfig()
        {
            var config = configManager.Config;
            config.FansMode = FansMode;
            config.FansCurve = FansCurve.Select(c => c.Select(x => new torveNex.Contracts.OC.Point(x.X, x.Y)).ToList()).ToList();
            config.IsLockGpuFre = IsLockCoreFre;
            config.IsLockMemFre = IsLockMemFre;
            config.LockGpuFre = LockCoreFre.Value;
            config.LockMemFre = LockMemFre.Value;
            config.GpuClockOffset = CoreFre.Value - CoreFre.Default;
            config.MemClockOffset = MemFre.Value - MemFre.Default;
            config.VolOffset = Vol.Value - Vol.Default;
            config.Temp = Temp.Value;
            config.Power = Power.Value;
            config.VolPercentage = VolPercentage.Value;
            config.FansLevel = Fans.Select(f => f.Value).ToList();
            config.IsAutoFan = IsAutoFan;
            configManager.SaveConfig();
        }
    }
}
