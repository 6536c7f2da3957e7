/*
 * Presents a headset's audio settings for binding and keeps them in step with the device behind
 * IAudioDeviceManager. Each feature is reached by type-testing the manager against a capability
 * interface such as IHasVolume; where the interface is absent, the matching properties stay
 * UI-only. InitUI reads the hardware state into the properties while _isLoading is set, so the
 * setters don't send those values back. After that, toggles and modes are written to the device
 * from their setters, while numeric levels are written only when a slider drag completes. Device
 * VolumeChanged events flow back into the UI. Magic-voice choices come from a fixed catalog
 * filtered by the device's capability flags, and their names are rebuilt when the language
 * changes.
 */
using evreNia.Contracts.Audio;
using evreNia.Contracts.Audio.Enum;
using evreNia.Contracts.Audio.Interface;
using torveNex.App.EventMessages;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using Castle.Core.Logging;
using Stylet;
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Controls.Primitives;

namespace torveNex.App.ViewModels.HardwareControl1.Device.AccessEquipment
{
    /// <summary>
    /// Holds the view state for one device settings screen. It handles language changes so it can
    /// relabel the magic-voice items, and it must be disposed to detach from the device's
    /// VolumeChanged event and to dispose the tips view model.
    /// </summary>
    public class Sentry_26SettingsViewModel : Screen, IHandle<LanguageChangedEventMessage>, IDisposable
    {
        // ReSharper disable once NotAccessedField.Local
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Feature support is detected at each use by type-testing this manager against capability
        /// interfaces, so one manager can expose any subset of the settings below.
        /// </summary>
        private readonly IAudioDeviceManager deviceManager;
        private readonly IConfigManager<Sentry_26Config> configManager;
        /// <summary>
        /// Child view model that is injected once through the constructor and disposed together
        /// with this one in Dispose.
        /// </summary>
        private Sentry_26TipsViewModel _tipsViewModel;
        private readonly ILogger logger;

        /// <summary>
        /// Mapping between EnumXearMagicVoice values and their display names.
        /// Used by BuildMagicVoiceItems() and GetDisplayName() instead of reflection.
        /// </summary>
        private static readonly (EnumXearMagicVoice Value, Func<string> Name)[] MagicVoiceCatalog =
        {
            (EnumXearMagicVoice.OriginalVoice,   () => Language.Earphone_BS0051),
            (EnumXearMagicVoice.Treble,           () => Language.Earphone_BS0052),
            (EnumXearMagicVoice.MaleMagnetic,     () => Language.Earphone_BS0053),
            (EnumXearMagicVoice.FemaleSweet,      () => Language.Earphone_BS0054),
        };

        public Sentry_26TipsViewModel TipsViewModel
        {
            get
            {
                return _tipsViewModel;
            }

            set
            {
                if (Equals(_tipsViewModel, value))
                    return;
                _tipsViewModel = value;
                OnPropertyChanged(nameof(TipsViewModel));
            }
        }

        /// <summary>
        /// True only while InitUI runs. While it is set, every device-writing setter and slider
        /// handler skips its hardware call, so values just read from the device aren't written
        /// straight back to it.
        /// </summary>
        bool _isLoading;

        bool _enableEarphone;
        public bool Enable_Earphone
        {
            get
            {
                return _enableEarphone;
            }
            set
            {
                if (_enableEarphone == value)
                {
                    return;
                }
                // SetAndNotify stores the value and raises the change notification; a false result
                // means nothing changed and ends the setter.
                if (!SetAndNotify(ref _enableEarphone, value))
                    return;

                // Enabled means not muted, so true sends SetMute(Render, false). The call is
                // skipped during InitUI and when the manager has no IHasVolume.
                if (!_isLoading && deviceManager is IHasVolume hasVolume)
                    hasVolume.SetMute(EnumDataFlow.Render, !value);

                OnPropertyChanged(nameof(Enable_Earphone));
            }
        }

        bool _enableMicrophone;
        public bool Enable_Microphone
        {
            get
            {
                return _enableMicrophone;
            }
            set
            {
                if (_enableMicrophone == value)
                {
                    return;
                }
                if (!SetAndNotify(ref _enableMicrophone, value))
                    return;

                // Same pattern as Enable_Earphone, applied to the capture (microphone) direction.
                if (!_isLoading && deviceManager is IHasVolume hasVolume)
                    hasVolume.SetMute(EnumDataFlow.Capture, !value);

                OnPropertyChanged(nameof(Enable_Microphone));
            }
        }

        uint _earphoneVolume;
        /// <summary>
        /// This setter only stores the value and never calls the device. EarphoneVolumeChanged
        /// writes it when the slider drag ends, and OnVolumeCHanged updates it from device events.
        /// </summary>
        public uint EarphoneVolume
        {
            get => _earphoneVolume;
            set
            {
                if (_earphoneVolume == value) return;
                _earphoneVolume = value;
                OnPropertyChanged(nameof(EarphoneVolume));
            }
        }

        uint _microphoneVolume;
        public uint MicrophoneVolume
        {
            get => _microphoneVolume;
            set
            {
                if (_microphoneVolume == value) return;
                _microphoneVolume = value;
                OnPropertyChanged(nameof(MicrophoneVolume));
            }
        }


        bool _enableAudioBrilliant;
        public bool Enable_AudioBrilliant
        {
            get
            {
                return _enableAudioBrilliant;
            }
            set
            {
                if (_enableAudioBrilliant == value)
                {
                    return;
                }
                if (!SetAndNotify(ref _enableAudioBrilliant, value))
                    return;

                // The toggle reaches the device at once. AudioBrilliantLevel, by contrast, waits
                // for AudioBrilliantLevelChanged.
                if (!_isLoading && deviceManager is IHasAudioBrilliant hasAudioBrilliant)
                    hasAudioBrilliant.SetEnable_AudioBrilliant(value);

                OnPropertyChanged(nameof(Enable_AudioBrilliant));
            }
        }

        uint _audioBrilliantLevel;
        public uint AudioBrilliantLevel
        {
            get => _audioBrilliantLevel;
            set
            {
                if (_audioBrilliantLevel == value) return;
                _audioBrilliantLevel = value;
                OnPropertyChanged(nameof(AudioBrilliantLevel));
            }
        }

        bool _enableVoiceClarity;
        public bool Enable_VoiceClarity
        {
            get
            {
                return _enableVoiceClarity;
            }
            set
            {
                if (_enableVoiceClarity == value)
                {
                    return;
                }
                if (!SetAndNotify(ref _enableVoiceClarity, value))
                    return;

                if (!_isLoading && deviceManager is IHasVoiceClarity hasVoiceClarity)
                    hasVoiceClarity.SeEnable_VoiceClarity(value);

                OnPropertyChanged(nameof(Enable_VoiceClarity));
            }
        }

        uint _voiceClarityLevel;
        public uint VoiceClarityLevel
        {
            get => _voiceClarityLevel;
            set
            {
                if (_voiceClarityLevel == value) return;
                _voiceClarityLevel = value;
                OnPropertyChanged(nameof(VoiceClarityLevel));
            }
        }

        /// <summary>
        /// This belongs to the voice-clarity capability: NoiseSuppressionLevelChanged writes it
        /// through IHasVoiceClarity, not IHasNoiseReduction.
        /// </summary>
        uint _noiseSuppressionLevel;
        public uint NoiseSuppressionLevel
        {
            get => _noiseSuppressionLevel;
            set
            {
                if (_noiseSuppressionLevel == value) return;
                _noiseSuppressionLevel = value;
                OnPropertyChanged(nameof(NoiseSuppressionLevel));
            }
        }

        bool _enableSmartVolume;
        public bool Enable_SmartVolume
        {
            get
            {
                return _enableSmartVolume;
            }
            set
            {
                if (_enableSmartVolume == value)
                {
                    return;
                }
                if (!SetAndNotify(ref _enableSmartVolume, value))
                    return;

                if (!_isLoading && deviceManager is IHasSmartVolume hasSmartVolume)
                    hasSmartVolume.SetSmartVolumeEnable(value);

                OnPropertyChanged(nameof(Enable_SmartVolume));
            }
        }

        uint _smartVolumeLevel;
        public uint SmartVolumeLevel
        {
            get => _smartVolumeLevel;
            set
            {
                if (_smartVolumeLevel == value) return;
                _smartVolumeLevel = value;
                OnPropertyChanged(nameof(SmartVolumeLevel));
            }
        }

        /// <summary>
        /// The smart-volume enable flag and this mode go to the device from their setters, while
        /// SmartVolumeLevel goes only through SmartVolumeLevelChanged.
        /// </summary>
        EnumSmartVolume _smartVolumeMode;
        public EnumSmartVolume SmartVolumeMode
        {
            get
            {
                return _smartVolumeMode;
            }
            set
            {
                if (_smartVolumeMode == value)
                {
                    return;
                }
                if (!SetAndNotify(ref _smartVolumeMode, value))
                    return;

                if (!_isLoading && deviceManager is IHasSmartVolume hasSmartVolume)
                    hasSmartVolume.SetSmartVolumeMode(value);

                OnPropertyChanged(nameof(SmartVolumeMode));
            }
        }

        bool _enableDynamicBass;
        public bool Enable_DynamicBass
        {
            get
            {
                return _enableDynamicBass;
            }
            set
            {
                if (_enableDynamicBass == value)
                {
                    return;
                }
                if (!SetAndNotify(ref _enableDynamicBass, value))
                    return;

                if (!_isLoading && deviceManager is IHasDynmaicBass hasDynmaicBass)
                    hasDynmaicBass.SetEnable_DynmaicBass(value);

                OnPropertyChanged(nameof(Enable_DynamicBass));
            }
        }

        /// <summary>
        /// Both dynamic-bass values are only stored here and are sent to the device by their own
        /// DragCompleted handlers.
        /// </summary>
        uint _dynamicBassCutOffFrequency;
        public uint DynamicBassCutOffFrequency
        {
            get => _dynamicBassCutOffFrequency;
            set
            {
                if (_dynamicBassCutOffFrequency == value) return;
                _dynamicBassCutOffFrequency = value;
                OnPropertyChanged(nameof(DynamicBassCutOffFrequency));
            }
        }

        uint _dynamicBassLevel;
        public uint DynamicBassLevel
        {
            get => _dynamicBassLevel;
            set
            {
                if (_dynamicBassLevel == value) return;
                _dynamicBassLevel = value;
                OnPropertyChanged(nameof(DynamicBassLevel));
            }
        }

        bool _enableMagicVoice;
        public bool Enable_MagicVoice
        {
            get
            {
                return _enableMagicVoice;
            }
            set
            {
                if (_enableMagicVoice == value)
                {
                    return;
                }
                if (!SetAndNotify(ref _enableMagicVoice, value))
                    return;

                // Enabling magic voice and choosing a voice are separate device calls: this setter
                // toggles the feature, and the CurMagicVoice setter selects the voice.
                if (!_isLoading && deviceManager is IHasMagicVoice hasMagicVoice)
                    hasMagicVoice.SetEnable_MagicVoice(value);

                OnPropertyChanged(nameof(Enable_MagicVoice));
            }
        }

        /// <summary>
        /// Raw device value of the chosen voice, and its setter never writes to hardware. The
        /// CurMagicVoice setter updates it on a user pick, and InitUI fills it from the device
        /// before the item list is built.
        /// </summary>
        EnumXearMagicVoice _magicVoiceSelection;
        public EnumXearMagicVoice MagicVoiceSelection
        {
            get => _magicVoiceSelection;
            set
            {
                if (_magicVoiceSelection == value) return;
                _magicVoiceSelection = value;
                OnPropertyChanged(nameof(MagicVoiceSelection));
            }
        }


        /// <summary>
        /// Flat observable list built from <see cref="IHasMagicVoice.GetCapability_MagicVoice"/> on load.
        /// Each item carries its EnumXearMagicVoice value and localised display name.
        /// </summary>
        public BindableCollection<MagicVoiceItem> MagicVoiceItems { get; } = new BindableCollection<MagicVoiceItem>();

        /// <summary>
        /// Combo-box selection. It is null when the device's current voice isn't among the listed
        /// items.
        /// </summary>
        MagicVoiceItem _curMagicVoice;
        public MagicVoiceItem CurMagicVoice
        {
            get => _curMagicVoice;
            set
            {
                if (Equals(_curMagicVoice, value))
                    return;
                if (!SetAndNotify(ref _curMagicVoice, value))
                    return;

                // Hardware is written only for a real user pick: SyncCurMagicVoice raises
                // _isSyncingCurMagicVoice when selecting from device state, and a null value is
                // ignored. This path doesn't check _isLoading, so the sync flag is what stops
                // InitUI from writing back.
                if (!_isSyncingCurMagicVoice && value != null)
                {
                    MagicVoiceSelection = value.Value;
                    if (deviceManager is IHasMagicVoice hasMagicVoice)
                        hasMagicVoice.Set_MagicVoice_Selection(value.Value);
                }

                OnPropertyChanged(nameof(CurMagicVoice));
            }
        }

        bool _enableNoiseReduction;
        public bool Enable_NoiseReduction
        {
            get
            {
                return _enableNoiseReduction;
            }
            set
            {
                if (_enableNoiseReduction == value)
                {
                    return;
                }
                if (!SetAndNotify(ref _enableNoiseReduction, value))
                    return;

                if (!_isLoading && deviceManager is IHasNoiseReduction hasNoiseReduction)
                    hasNoiseReduction.SetEnable_NoiseReduction(value);

                OnPropertyChanged(nameof(Enable_NoiseReduction));
            }
        }


        /// <summary>
        /// Filled from the 10-band equalizer enable state in InitUI; nothing here sends it back to
        /// the device.
        /// </summary>
        bool _isOn;
        public bool IsOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                OnPropertyChanged(nameof(IsOn));
            }
        }

        /// <summary>
        /// Subscribing to the event aggregator is what routes LanguageChangedEventMessage to
        /// Handle. The injected tips view model is later disposed by Dispose.
        /// </summary>
        public Sentry_26SettingsViewModel(IEventAggregator eventAggregator, IAudioDeviceManager deviceManager,
            IConfigManager<Sentry_26Config> configManager, ILoggerFactory logFactory, Sentry_26TipsViewModel tipsViewModel)
        {
            this.eventAggregator = eventAggregator;
            eventAggregator.Subscribe(this);
            this.deviceManager = deviceManager;
            this.configManager = configManager;
            this.TipsViewModel = tipsViewModel;
            logger = logFactory.Create(GetType());
        }


        /// <summary>
        /// Bound to a slider's DragCompleted, so the device gets one SetVolume per drag with the
        /// property's current value rather than one call per intermediate value. Nothing is sent
        /// during InitUI or when the manager lacks IHasVolume.
        /// </summary>
        public void EarphoneVolumeChanged(object sender, DragCompletedEventArgs e)
        {
            if (_isLoading || !(deviceManager is IHasVolume hasVolume)) return;
            hasVolume.SetVolume(EnumDataFlow.Render, EarphoneVolume);
        }

        public void MicrophoneVolumeChanged(object sender, DragCompletedEventArgs e)
        {
            if (_isLoading || !(deviceManager is IHasVolume hasVolume)) return;
            hasVolume.SetVolume(EnumDataFlow.Capture, MicrophoneVolume);
        }

        public void NoiseReductionVolumeChanged(object sender, DragCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Same DragCompleted pattern as EarphoneVolumeChanged, with the level going through the
        /// audio-brilliant capability.
        /// </summary>
        public void AudioBrilliantLevelChanged(object sender, DragCompletedEventArgs e)
        {
            if (_isLoading || !(deviceManager is IHasAudioBrilliant hasAudioBrilliant)) return;
            hasAudioBrilliant.Set_AudioBrilliantLevel(AudioBrilliantLevel);
        }

        public void DynamicBassLevelChanged(object sender, DragCompletedEventArgs e)
        {
            if (_isLoading || !(deviceManager is IHasDynmaicBass hasDynmaicBass)) return;
            hasDynmaicBass.Set_DynamicBassLevel(DynamicBassLevel);
        }

        public void DynamicBassCutOffFrequencyChanged(object sender, DragCompletedEventArgs e)
        {
            if (_isLoading || !(deviceManager is IHasDynmaicBass hasDynmaicBass)) return;
            hasDynmaicBass.Set_DynamicBassCutOffFrequency(DynamicBassCutOffFrequency);
        }

        public void VoiceClarityLevelChanged(object sender, DragCompletedEventArgs e)
        {
            if (_isLoading || !(deviceManager is IHasVoiceClarity hasVoiceClarity)) return;
            hasVoiceClarity.Set_VoiceClarityLevel(VoiceClarityLevel);
        }

        /// <summary>
        /// The noise-suppression level is sent through the voice-clarity interface, matching where
        /// InitUI reads it from.
        /// </summary>
        public void NoiseSuppressionLevelChanged(object sender, DragCompletedEventArgs e)
        {
            if (_isLoading || !(deviceManager is IHasVoiceClarity hasVoiceClarity)) return;
            hasVoiceClarity.Set_NoiseSuppressionLevel(NoiseSuppressionLevel);
        }

        public void SmartVolumeLevelChanged(object sender, DragCompletedEventArgs e)
        {
            if (_isLoading || !(deviceManager is IHasSmartVolume hasSmartVolume)) return;
            hasSmartVolume.SetSmartVolume(SmartVolumeLevel);
        }


        /// <summary>
        /// Maps an EnumXearMagicVoice value to its localised display name,
        /// using the compile-time-safe MagicVoiceCatalog table.
        /// </summary>
        private static string GetDisplayName(EnumXearMagicVoice value)
        {
            // Linear scan of the catalog in which the first matching value wins. The delegate is
            // called at lookup time, so the name reflects the current language.
            foreach (var (candidateValue, getName) in MagicVoiceCatalog)
            {
                if (candidateValue == value)
                    return getName();
            }
            // A value not present in the catalog gets an empty name rather than an exception.
            return string.Empty;
        }

        /// <summary>
        /// Iterates the MagicVoiceCatalog entries, checks whether the device capability
        /// bitmask contains each flag, and if so appends a <see cref="MagicVoiceItem"/> to
        /// <see cref="MagicVoiceItems"/>. No reflection needed.
        /// </summary>
        private void BuildMagicVoiceItems(EnumXearMagicVoice capability)
        {
            // Clearing first means repeated InitUI calls replace the list instead of appending
            // duplicate items.
            MagicVoiceItems.Clear();

            foreach (var (value, nameFunc) in MagicVoiceCatalog)
            {
                // HasFlag is true when all bits of the catalog value are present in capability.
                // Each entry is therefore listed or skipped on its own, and the resulting list
                // keeps catalog order.
                if (capability.HasFlag(value))
                {
                    MagicVoiceItems.Add(new MagicVoiceItem(value, nameFunc()));
                }
            }
        }


        /// <summary>
        /// When loading is complete, push the hardware state into the combo box selection.
        /// Does NOT write back to hardware (CurMagicVoice property setter handles that only when user changes it).
        /// </summary>
        bool _isSyncingCurMagicVoice;

        private void SyncCurMagicVoice(EnumXearMagicVoice selection)
        {
            // The flag is raised before the assignment so the CurMagicVoice setter skips the
            // hardware write. The finally clears it even if the lookup or a change handler throws;
            // otherwise later user picks would never reach the device.
            _isSyncingCurMagicVoice = true;
            try
            {
                // FirstOrDefault yields null when the selection has no matching item, which clears
                // the combo selection.
                CurMagicVoice = MagicVoiceItems.FirstOrDefault(i => i.Value == selection);
            }
            finally
            {
                _isSyncingCurMagicVoice = false;
            }
        }

        /// <summary>
        /// Refreshes the localised names in MagicVoiceItems when language changes,
        /// then notifies CurMagicVoice for a binding refresh.
        /// </summary>
        private void RefreshMagicVoiceItemNames()
        {
            // MagicVoiceItem raises no change notification of its own, so the items are replaced
            // with new ones carrying the current names and the previous selection is restored.
            var selected = CurMagicVoice?.Value;
            // ToList materialises the renamed items before Clear. The query reads MagicVoiceItems
            // lazily and would otherwise see the list already emptied.
            var renamed = MagicVoiceItems.Select(i => new MagicVoiceItem(i.Value, GetDisplayName(i.Value))).ToList();
            MagicVoiceItems.Clear();
            MagicVoiceItems.AddRange(renamed);
            // The old item objects are gone, so the selection is re-pointed at the new item with
            // the same value. Going through SyncCurMagicVoice means no hardware write happens.
            if (selected.HasValue)
                SyncCurMagicVoice(selected.Value);
            NotifyOfPropertyChange(nameof(MagicVoiceItems));
            NotifyOfPropertyChange(nameof(CurMagicVoice));
        }


        /// <summary>
        /// Runs whenever the view loads. If the device is initialised, it re-reads all state
        /// through InitUI; otherwise the properties keep whatever they held and no device event is
        /// subscribed.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            //这个设置不要每次进来都初始化，所以如果没在线的话，仅仅显示，不处理逻辑
            if (!deviceManager.IsInit)
                return;
            InitUI();
        }

        public void InitUI()
        {
            // _isLoading must be set before any property is assigned. The finally below clears it
            // even if a device getter throws, because a stuck flag would silently block every
            // later write.
            _isLoading = true;
            try
            {
                // Each block runs only when the manager implements that capability interface;
                // unsupported features keep their previous values.
                if (deviceManager is IHasVolume hasVolume)
                {
                    EarphoneVolume = hasVolume.GetVolume(EnumDataFlow.Render);
                    Enable_Earphone = !hasVolume.GetMute(EnumDataFlow.Render);

                    MicrophoneVolume = hasVolume.GetVolume(EnumDataFlow.Capture);
                    Enable_Microphone = !hasVolume.GetMute(EnumDataFlow.Capture);
                    
                    // Removing the handler before adding it leaves a single subscription however
                    // many times InitUI runs.
                    hasVolume.VolumeChanged -= OnVolumeCHanged;
                    hasVolume.VolumeChanged += OnVolumeCHanged;
                }

                if (deviceManager is IHasAudioBrilliant hasAudioBrilliant)
                {
                    Enable_AudioBrilliant = hasAudioBrilliant.GetEnable_AudioBrilliant();
                    AudioBrilliantLevel = hasAudioBrilliant.Get_AudioBrilliant_Level();
                }

                if (deviceManager is IHasVoiceClarity hasVoiceClarity)
                {
                    Enable_VoiceClarity = hasVoiceClarity.GetEnable_VoiceClarity();
                    VoiceClarityLevel = hasVoiceClarity.Get_VoiceClarityLevel();
                    NoiseSuppressionLevel = hasVoiceClarity.Get_NoiseSuppressionLevel();
                }

                if (deviceManager is IHasSmartVolume hasSmartVolume)
                {
                    Enable_SmartVolume = hasSmartVolume.GetSmartVolumeEnable();
                    SmartVolumeLevel = hasSmartVolume.GetSmartVolume();
                    SmartVolumeMode = hasSmartVolume.GetSmartVolumeMode();
                }

                if (deviceManager is IHasDynmaicBass hasDynmaicBass)
                {
                    Enable_DynamicBass = hasDynmaicBass.GetEnable_DynmaicBass();

                    DynamicBassCutOffFrequency = hasDynmaicBass.Get_DynamicBassCutOffFrequency();
                    DynamicBassLevel = hasDynmaicBass.Get_DynamicBassLevel();
                }

                if (deviceManager is IHasMagicVoice hasMagicVoice)
                {
                    Enable_MagicVoice = hasMagicVoice.GetEnable_MagicVoice();
                    // Stored before the list exists. Step 2 must come after the list is built,
                    // because SyncCurMagicVoice searches MagicVoiceItems.
                    MagicVoiceSelection = hasMagicVoice.Get_MagicVoice_Selection();

                    // 1. Query device capabilities and build the item list
                    var capability = hasMagicVoice.GetCapability_MagicVoice();
                    BuildMagicVoiceItems(capability);

                    // 2. Select the item matching the device's current magic voice
                    SyncCurMagicVoice(MagicVoiceSelection);
                }

                if (deviceManager is IHasNoiseReduction hasNoiseReduction)
                {
                    Enable_NoiseReduction = hasNoiseReduction.GetEnable_NoiseReduction();
                }

                if (deviceManager is IHasEqualizer10Bands hasEqualizer10Bands)
                {
                    IsOn = hasEqualizer10Bands.GetEnable_EQ();
                }
            }
            finally
            {
                _isLoading = false;
            }
        }
        
        /// <summary>
        /// Mirrors device-side volume and mute changes into the UI. The event is ignored during
        /// InitUI, which reads the same values itself.
        /// </summary>
        void OnVolumeCHanged(object sender, VolumeChangedEventArgs e)
        {
            // 如果是初始化状态，则直接退出
            if (_isLoading)
                return;

            // 数据流方向 0 为扬声器/监听设备
            if (e.DataFlow == EnumDataFlow.Render)
            {
                // 直接写字段，不触发硬件读写闭环，只更新 UI
                SetAndNotify(ref _enableEarphone, !e.Muted);

                // The EarphoneVolume setter never calls the device, so assigning the property here
                // can't loop back into a hardware write.
                if (EarphoneVolume != e.MasterVolume)
                    EarphoneVolume = e.MasterVolume;
            }
            // 数据流方向 1 为麦克风/输入设备
            else if (e.DataFlow == EnumDataFlow.Capture)
            {
                SetAndNotify(ref _enableMicrophone, !e.Muted);

                if (MicrophoneVolume != e.MasterVolume)
                    MicrophoneVolume = e.MasterVolume;
            }
        }

        #region IHandle<LanguageChangedEventMessage> 实现

        /// <summary>
        /// Only the magic-voice item names are rebuilt here, because each item captured its name as
        /// a plain string when it was created.
        /// </summary>
        public void Handle(LanguageChangedEventMessage message)
        {
            RefreshMagicVoiceItemNames();
        }

        #endregion


        #region IDisposable 实现

        /// <summary>
        /// After detaching from VolumeChanged, this disposes the tips view model, which in turn
        /// removes its own OnDefaultDeviceChanged handler from the device manager.
        /// </summary>
        public void Dispose()
        {
            // 1. 仅解绑事件，避免内存泄漏
            if (deviceManager is IHasVolume hasVolume)
            {
                hasVolume.VolumeChanged -= OnVolumeCHanged;
            }

            // 2. 仅释放非托管资源或控制 UI 部件，绝对不要在这里调用 SetXXX 接口
            TipsViewModel.Dispose();
        }

        #endregion
    }

    /// <summary>
    /// One item in the MagicVoice combo list.
    /// Carries the enum value and display name.
    /// Name is settable so it can be refreshed on language change.
    /// </summary>
    public class MagicVoiceItem
    {
        /// <summary>
        /// The EnumXearMagicVoice value this item represents.
        /// </summary>
        public EnumXearMagicVoice Value { get; }

        /// <summary>
        /// Localised display name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Name is fixed at construction from the catalog. RefreshMagicVoiceItemNames creates new
        /// items rather than renaming existing ones.
        /// </summary>
        public MagicVoiceItem(EnumXearMagicVoice value, string name)
        {
            Value = value;
            Name = name;
        }

        /// <summary>
        /// Raises no property change. Callers must notify bindings themselves.
        /// </summary>
        public void UpdateName(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Kept so ComboBox.ToString() uses the display name even when ItemsSource
        /// is bound without DisplayMemberPath.
        /// </summary>
        public override string ToString() => Name;
    }
}
