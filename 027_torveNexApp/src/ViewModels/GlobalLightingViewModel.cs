/*
 * Drives a lighting page that applies one synchronized effect across keyboard, mouse and memory
 * devices. The constructor probes the hardware once: it asks the LED service which device types
 * exist, and it marks occupied memory slots and graphics card positions for display. On the first
 * view load, InitConfig copies the saved configuration into the bindable state. After that, each
 * user change goes through SetEffectToSevice, which saves the state via PageChanged and then sends
 * the effect to the LED service on a background task. Device-disconnect events untick the device
 * and resend the effect.
 */
using torveNex.App.BindingModels;
using System;
using System.Collections.Generic;
using Stylet;
using torveNex.Contracts.LED;
using evreNia.Contracts;
using System.Linq;
using System.Threading;
using torveNex.ConfigManager;
using torveNex.Hardware;
using torveNex.App.Hardware;
using Castle.Core.Logging;
using torveNex.Contracts;
using System.Windows;
using evreNia.NVAPI.CSharp;
using System.Threading.Tasks;
using Panuon.UI.Silver;
using System.Windows.Media;

namespace torveNex.App.ViewModels
{
    /// <summary>
    /// Effect index, colors, speed, brightness, direction, the IsInited flag and the service handle
    /// used for sending are not declared here and come from LightingBase; the IHandle interface
    /// routes DeviceDisconnectedEventArg to Handle.
    /// </summary>
    public class GlobalLightingViewModel : LightingBase, IHandle<DeviceDisconnectedEventArg>
    {
        /// <summary>
        /// Sent to the service as EnableAtmosSync, and overwritten from the saved Enable flag by
        /// InitConfig.
        /// </summary>
        private bool isEnableGlobalLighting = true;
        public bool IsEnableGlobalLighting {
            get => isEnableGlobalLighting;
            set {
                if (isEnableGlobalLighting == value)
                    return;
                isEnableGlobalLighting = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True while the background send in SetEffectToSevice runs; its finally block resets it,
        /// so it clears even when the service call fails.
        /// </summary>
        private bool loading;
        public bool Loading {
            get => loading;
            set {
                if (loading == value)
                    return;
                loading = value;
                OnPropertyChanged();
            }
        }

        private object lockObject = new object();

        /// <summary>
        /// Only these three device types are tracked, and device infos of any other type are
        /// ignored. An entry becomes true when the LED service reports that type, and Handle uses
        /// it to ignore disconnects for types that were never detected.
        /// </summary>
        private Dictionary<evreNia_DeviceType, bool> existDevices =
            new Dictionary<evreNia_DeviceType, bool>()
        {
            { evreNia_DeviceType.Keyboard,false},
            { evreNia_DeviceType.Mouse,false},
            { evreNia_DeviceType.Memory,false}
        };
        /// <summary>
        /// Equals compares references here, so the constructor's indexer writes change the
        /// dictionary without raising a notification; only assigning a new dictionary does.
        /// </summary>
        public Dictionary<evreNia_DeviceType, bool> ExistDevices {
            get => existDevices;
            set {
                if (Equals(ExistDevices, value))
                    return;
                existDevices = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Every device starts ticked; InitConfig replaces these ticks with the saved bitmask on
        /// the first view load.
        /// </summary>
        private Dictionary<evreNia_DeviceType, CheckedBindingModel> connectedDevices =
                  new Dictionary<evreNia_DeviceType, CheckedBindingModel>()
            {
                { evreNia_DeviceType.Keyboard,new CheckedBindingModel(){IsChecked=true}},
                { evreNia_DeviceType.Mouse,new CheckedBindingModel(){IsChecked=true }},
                { evreNia_DeviceType.Memory,new CheckedBindingModel(){IsChecked=true }}
            };
        public Dictionary<evreNia_DeviceType, CheckedBindingModel> ConnectedDevices {
            get => connectedDevices;
            set {
                if (Equals(ConnectedDevices, value))
                    return;
                connectedDevices = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// One entry per memory slot, indexed by the digit at the end of a module's tag or bank
        /// label.
        /// </summary>
        private CheckedBindingModel[] dramLayouts = new CheckedBindingModel[]
        {
            new CheckedBindingModel{IsChecked=false},
            new CheckedBindingModel{IsChecked=false},
            new CheckedBindingModel{IsChecked=false},
            new CheckedBindingModel{IsChecked=false},
        };

        public CheckedBindingModel[] DRAMLayouts {
            get => dramLayouts;
            set {
                if (Equals(DRAMLayouts, value))
                    return;
                dramLayouts = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// One entry per graphics card position, indexed by the card's bus id minus one.
        /// </summary>
        private CheckedBindingModel[] gcardLayouts = new CheckedBindingModel[]
         {
            new CheckedBindingModel{IsChecked=false},
            new CheckedBindingModel{IsChecked=false},
            new CheckedBindingModel{IsChecked=false},
         };
        public CheckedBindingModel[] GCardLayouts {
            get => gcardLayouts;
            set {
                if (Equals(GCardLayouts, value))
                    return;
                gcardLayouts = value;
                OnPropertyChanged();
            }
        }
        private IWindowManager windowManager;
        private IEventAggregator eventAggregator;
        private ILogger logger;
        private IConfigManager<GlobalLightingConfig> configManager;
        public GlobalLightingViewModel(IWindowManager windowManager, IEventAggregator eventAggregator,
            ILoggerFactory logFactory, IConfigManager<GlobalLightingConfig> configManager, IServiceApi<ILEDAPIService> ledApiService) : base(ledApiService)
        {
            // Registers with the aggregator so that disconnect events reach Handle.
            eventAggregator.Subscribe(this);
            this.configManager = configManager;
            this.eventAggregator = eventAggregator;
            this.windowManager = windowManager;
            logger = logFactory.Create(GetType());
            try
            {
                if (ledApiService != null)
                {
                    // Holds a lock on the service object while querying it; SetEffectToSevice
                    // locks on its service object the same way before sending.
                    lock (ledApiService.Service)
                    {
                        List<evreNia_LEDCalc_LightingDeviceInfo> lightingDeviceInfos =
                          ledApiService.Service.GetDeviceInfos();
                        foreach (var value in lightingDeviceInfos)
                        {
                            if (ExistDevices.ContainsKey(value.DeviceType))
                            {
                                ExistDevices[value.DeviceType] = true;
                            }
                        }
                        // Kept to decide further down whether a graphics card position has to be
                        // forced on.
                        var keyboardDevice = lightingDeviceInfos.Where(x => x.DeviceType == evreNia_DeviceType.Keyboard).ToList();
                        // Memory probing has its own try, so a failure here is logged and the
                        // graphics card scan still runs.
                        try
                        {
                            foreach (var dramInfo in DRAM.GetDRAMInfos())
                            {
                                // Tag takes priority over BankLabel; a module with neither leaves
                                // tag empty and marks no slot.
                                string tag = "";
                                if (!string.IsNullOrEmpty(dramInfo.Tag))
                                {
                                    tag = dramInfo.Tag;
                                }
                                else if (!string.IsNullOrEmpty(dramInfo.BankLabel))
                                {
                                    tag = dramInfo.BankLabel;
                                }
                                if (!string.IsNullOrEmpty(tag))
                                {
                                    // Only the last character counts, compared as a character
                                    // code. A tag ending in "1" ticks DRAMLayouts[1], and a tag
                                    // ending in any character other than 0 to 3 ticks nothing.
                                    switch ((int?)tag.LastOrDefault())
                                    {
                                        case '0':
                                            DRAMLayouts[0].IsChecked = true;
                                            break;
                                        case '1':
                                            DRAMLayouts[1].IsChecked = true;
                                            break;
                                        case '2':
                                            DRAMLayouts[2].IsChecked = true;
                                            break;
                                        case '3':
                                            DRAMLayouts[3].IsChecked = true;
                                            break;
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            logger.Error(e.ToString());
                        }
                        foreach (var card in NvCard.EnumNvCard())
                        {
                            // Bus ids are treated as one-based: BusId 1 ticks position 0 and BusId
                            // 3 ticks position 2, while the two checks skip 0 and anything above
                            // 3.
                            var logeTemp = card.BusId;
                            if (logeTemp > 0)
                            {
                                logeTemp--;
                                if (GCardLayouts.Length > logeTemp)
                                {
                                    GCardLayouts[(int)logeTemp].IsChecked = true;
                                }
                            }
                        }
                        // When a keyboard is present but no card position was detected, position 0
                        // is ticked, so at least one card position shows.
                        if (keyboardDevice.Count > 0)
                        {
                            if (GCardLayouts.Where(x => x.IsChecked).Count() <= 0)
                            {
                                GCardLayouts[0].IsChecked = true;
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the probe is logged, and the dictionaries and layouts keep
                // whatever had been filled in up to that point.
                logger.Error(e.ToString());
            }

        }
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // IsInited limits InitConfig to the first load, so reopening the view keeps the
            // current state instead of reloading the saved config.
            if (IsInited == false)
            {
                InitConfig();
                IsInited = true;
            }
        }
        protected override void OnClose()
        {
            base.OnClose();
        }
        public void ConnectedChanged()
        {
            // Before InitConfig has run the ticks still hold their defaults, so nothing is
            // published or sent.
            if (IsInited == false)
                return;
            // A connected event is published for every ticked device, not only the one that
            // changed; the effect is then resent with the new device mask.
            foreach (var gg in ConnectedDevices)
            {
                if (gg.Value != null)
                {
                    if (gg.Value.IsChecked)
                    {
                        eventAggregator.Publish(new DeviceConnectedEventArg() { DeviceType = gg.Key });
                    }
                }
            }
            SetEffectToSevice();
        }
        public void EnableGlobalLightingChanged()
        {
            if (IsInited)
            {
                SetEffectToSevice();
            }
        }
        public override void SetEffectToSevice()
        {
            // PageChanged runs on the calling thread, so the configuration is saved before the
            // background send starts.
            Loading = true;
            PageChanged();
            Task.Run(() =>
            {
                try
                {
                    // Waits half a second, then builds the parameters from the current property
                    // values.
                    Thread.Sleep(500);
                    var lightingEffect = new evreNia_LEDCalc_AtmosSyncLightingParam();
                    ColorRGB color = new ColorRGB();
                    // When the selected effect has no color entry, the default ColorRGB created
                    // above is sent.
                    var effect = EffectIndexToLightingEffect(SelectEffectIndex);
                    if (EffectColors.ContainsKey(effect))
                    {
                        color = EffectColors[effect].Color.ToColorRGB();
                    }
                    lightingEffect.Color = color;
                    lightingEffect.LightingEffect = effect;
                    lightingEffect.Speed = Speed;
                    lightingEffect.Bri = Bri;
                    lightingEffect.Dir = Convert.ToInt32(Dir);
                    lightingEffect.EnableAtmosSync = IsEnableGlobalLighting;
                    // Builds a bitmask by OR-ing the enum values of the ticked devices, so those
                    // values act as flags; with keyboard and memory ticked the mask is
                    // (int)Keyboard | (int)Memory.
                    int connectedDevices = 0;
                    foreach (var gg in ConnectedDevices)
                    {
                        if (gg.Value.IsChecked)
                        {
                            connectedDevices |= (int)gg.Key;
                        }
                    }
                    lightingEffect.ConnectedDevices = connectedDevices;
                    try
                    {
                        if (this.ledServiceApi != null)
                        {
                            lock (ledServiceApi.Service)
                            {
                                ledServiceApi.Service.SetAtmosSyncLightingEffect(lightingEffect);
                            }
                        }
                    }
                    catch (TimeoutException e)
                    {
                        logger.Error(e.ToString());
                        windowManager.ShowMessageBoxEx(Language.Normal_MS0004);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e.ToString());
                        windowManager.ShowMessageBoxEx(Language.Normal_MS0005);
                    }

                }
                finally
                {
                    Loading = false;
                }
            });

        }
        /// <summary>
        /// Runs once, from the first OnViewLoaded.
        /// </summary>
        public void InitConfig()
        {
            try
            {

                foreach (var config in configManager.Config.EffectColors)
                {
                    // Saved colors are applied only to effects already in EffectColors; the config
                    // holds RGB only, so alpha is set to fully opaque.
                    if (EffectColors.ContainsKey(config.Key))
                    {
                        EffectColors[config.Key].Color = new System.Windows.Media.Color()
                        {
                            A = 255,
                            R = config.Value.R,
                            G = config.Value.G,
                            B = config.Value.B,
                        };
                    }
                }
                Speed = configManager.Config.Speed;
                Dir = configManager.Config.Dir;
                Bri = configManager.Config.Bri;
                IsEnableGlobalLighting = configManager.Config.Enable;
                SelectEffectIndex = LightingEffectToEffectIndex(configManager.Config.SelectEffect);
                // Decodes the saved bitmask back into ticks. A device is ticked when its enum
                // value shares a bit with the mask, so a mask of 0 unticks all three.
                var keys = connectedDevices.Keys.ToList();
                for (int i = 0; i < keys.Count; i++)
                {
                    if ((keys[i] & (evreNia_DeviceType)configManager.Config.ConnectedDevices) != 0)
                    {
                        connectedDevices[keys[i]].IsChecked = true;
                    }
                    else
                    {
                        connectedDevices[keys[i]].IsChecked = false;
                    }
                }

            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
        }

        /// <summary>
        /// Mirrors InitConfig: writes every current setting into the configuration, encodes the
        /// device ticks as the same bitmask, and saves. SetEffectToSevice calls it on each change.
        /// </summary>
        public void PageChanged()
        {
            configManager.Config.Speed = Speed;
            configManager.Config.Dir = Convert.ToInt32(Dir);
            configManager.Config.Bri = Bri;

            configManager.Config.Enable = IsEnableGlobalLighting;
            configManager.Config.SelectEffect = EffectIndexToLightingEffect(SelectEffectIndex);
            int connectedDevices = 0;
            foreach (var gg in ConnectedDevices)
            {
                if (gg.Value.IsChecked)
                {
                    connectedDevices |= (int)gg.Key;
                }
            }
            configManager.Config.ConnectedDevices = connectedDevices;
            // Colors missing from the config are added, so the saved dictionary gains every effect
            // in EffectColors; alpha is not stored.
            foreach (var config in EffectColors)
            {
                if (configManager.Config.EffectColors.ContainsKey(config.Key))
                {
                    configManager.Config.EffectColors[config.Key] = new ColorRGB()
                    {
                        R = config.Value.Color.R,
                        G = config.Value.Color.G,
                        B = config.Value.Color.B
                    };
                }
                else
                {
                    configManager.Config.EffectColors.Add(config.Key, new ColorRGB()
                    {
                        R = config.Value.Color.R,
                        G = config.Value.Color.G,
                        B = config.Value.Color.B
                    });
                }
            }
            configManager.SaveConfig();
        }

        public void Handle(DeviceDisconnectedEventArg arg)
        {
            if (arg != null)
            {
                // Only devices detected at startup are unticked; a disconnect for an undetected
                // type changes nothing.
                if (ConnectedDevices.ContainsKey(arg.DeviceType) &&
                    ExistDevices.ContainsKey(arg.DeviceType) &&
                    ExistDevices[arg.DeviceType])
                {
                    ConnectedDevices[arg.DeviceType].IsChecked = false;
                    // Before initialization the tick is cleared, but no effect is sent.
                    if (IsInited)
                    {
                        SetEffectToSevice();
                    }
                }
            }
        }
    }
}
