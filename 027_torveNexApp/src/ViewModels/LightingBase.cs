/*
 * Keeps the state behind a lighting page: the selected effect as an index into AllEffects, plus
 * speed, direction, brightness, one colour per effect and flags for which controls apply. Every
 * change handler does nothing until IsInited is set to true. After that, effect and direction
 * changes call SetEffectToSevice at once. Speed, brightness and colour changes instead restart a
 * one-shot timer whose callback calls it, so a burst of slider moves ends in a single send.
 * SetEffectToSevice is empty here and is meant to be overridden, and the constructor asks the LED
 * service once whether Reactive can be offered.
 */
using torveNex.App.Controls;
using torveNex.Contracts.LED;
using Stylet;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Media;

namespace torveNex.App.ViewModels
{
    public class LightingBase : Screen
    {
        /// <summary>
        /// Holds one colour button per colour-capable effect, each starting as opaque full red.
        /// ColorChanged writes the picked colour into whichever entries are checked. The setter
        /// compares by reference, so changing an entry inside the dictionary raises no change for
        /// this property.
        /// </summary>
        public virtual Dictionary<evreNia_LEDCalc_LightingEffect, ColorButtonModel> EffectColors
        {
            get { return _EffectColors; }
            set
            {
                if (Equals(EffectColors, value)) return;
                _EffectColors = value;
                OnPropertyChanged(nameof(EffectColors));
            }
        }
        Dictionary<evreNia_LEDCalc_LightingEffect, ColorButtonModel> _EffectColors = new Dictionary<evreNia_LEDCalc_LightingEffect, ColorButtonModel>()
        {
            { evreNia_LEDCalc_LightingEffect.Static,new ColorButtonModel(){ Color=new Color{ R=0xff,A=255 } } },
            { evreNia_LEDCalc_LightingEffect.Rainbow,new ColorButtonModel() { Color=new Color{ R=0xff,A=255 } } },
            { evreNia_LEDCalc_LightingEffect.Breath,new ColorButtonModel() { Color=new Color{ R=0xff,A=255 } } },
            { evreNia_LEDCalc_LightingEffect.RainInWindow,new ColorButtonModel() { Color=new Color{ R=0xff,A=255 } } },
            { evreNia_LEDCalc_LightingEffect.Wave,new ColorButtonModel() { Color=new Color{ R=0xff,A=255 } } },
            { evreNia_LEDCalc_LightingEffect.Meteor,new ColorButtonModel() { Color=new Color{ R=0xff,A=255 } } }
        };
        /// <summary>
        /// Speed, Dir and Bri hold raw control values with no range enforced here. They reach the
        /// service only through SpeedChanged, DirChanged or BrightnessChanged.
        /// </summary>
        public int Speed
        {
            get { return _Speed; }
            set
            {
                if (_Speed == value) return;
                _Speed = value;
                OnPropertyChanged(nameof(Speed));
            }
        }
        int _Speed = 0;
        public int Dir
        {
            get { return _Dir; }
            set
            {
                if (_Dir == value) return;
                _Dir = value;
                OnPropertyChanged(nameof(Dir));
            }
        }
        int _Dir = 0;
        public int Bri
        {
            get { return _Bri; }
            set
            {
                if (_Bri == value) return;
                _Bri = value;
                OnPropertyChanged(nameof(Bri));
            }
        }
        int _Bri = 0;
        /// <summary>
        /// This is a position in AllEffects, e.g. 0 is Static and 8 is Wave. Setting it alone
        /// neither refreshes the Enabled flags nor sends anything; SelectEffectChanged does both.
        /// </summary>
        public int SelectEffectIndex
        {
            get { return _SelectEffectIndex; }
            set
            {
                if (_SelectEffectIndex == value) return;
                _SelectEffectIndex = value;
                OnPropertyChanged(nameof(SelectEffectIndex));
            }
        }
        int _SelectEffectIndex = 0;
        /// <summary>
        /// EnabledSpeed, EnabledDir and EnabledBri are written only by ChangedParamEnabled, from
        /// the selected effect.
        /// </summary>
        public bool EnabledSpeed
        {
            get { return _EnabledSpeed; }
            set
            {
                if (_EnabledSpeed == value) return;
                _EnabledSpeed = value;
                OnPropertyChanged(nameof(EnabledSpeed));
            }
        }
        bool _EnabledSpeed = true;
        public bool EnabledDir
        {
            get { return _EnabledDir; }
            set
            {
                if (_EnabledDir == value) return;
                _EnabledDir = value;
                OnPropertyChanged(nameof(EnabledDir));
            }
        }
        bool _EnabledDir = true;
        public bool EnabledBri
        {
            get { return _EnabledBri; }
            set
            {
                if (_EnabledBri == value) return;
                _EnabledBri = value;
                OnPropertyChanged(nameof(EnabledBri));
            }
        }
        bool _EnabledBri = true;
        /// <summary>
        /// Acts as a gate for every change handler: while it is false, they return before sending
        /// or scheduling anything. Only this class or a derived one can set it, and nothing here
        /// sets it to true.
        /// </summary>
        public bool IsInited
        {
            get { return _IsInited; }
            protected set
            {
                if (_IsInited == value) return;
                _IsInited = value;
                OnPropertyChanged(nameof(IsInited));
            }
        }
        bool _IsInited = false;

        /// <summary>
        /// Lists which effects may be offered. Reactive is overwritten in the constructor, and
        /// Music stays false here. Only the property reference is read-only; the dictionary itself
        /// can be changed by anyone holding it.
        /// </summary>
        public virtual Dictionary<evreNia_LEDCalc_LightingEffect, bool> CanUserEffects
        {
            get;
        } = new Dictionary<evreNia_LEDCalc_LightingEffect, bool>()
        {
            { evreNia_LEDCalc_LightingEffect.Static,true },
            { evreNia_LEDCalc_LightingEffect.Rainbow,true },
            { evreNia_LEDCalc_LightingEffect.Breath,true },
            { evreNia_LEDCalc_LightingEffect.RainInWindow,true },
            { evreNia_LEDCalc_LightingEffect.Meteor,true },
            { evreNia_LEDCalc_LightingEffect.HorseRace,true },
            { evreNia_LEDCalc_LightingEffect.TurnOn_TurnOff,true },
            { evreNia_LEDCalc_LightingEffect.ColorCycle,true },
            { evreNia_LEDCalc_LightingEffect.Wave,true },
            { evreNia_LEDCalc_LightingEffect.Spectrum,true },
            { evreNia_LEDCalc_LightingEffect.Reactive,false },
            { evreNia_LEDCalc_LightingEffect.Custom,true },
            { evreNia_LEDCalc_LightingEffect.Music,false}
        };

        /// <summary>
        /// The order here defines the index mapping used by SelectEffectIndex, so inserting or
        /// reordering an entry shifts every index after it.
        /// </summary>
        protected List<evreNia_LEDCalc_LightingEffect> AllEffects
        {
            get;
        } = new List<evreNia_LEDCalc_LightingEffect>()
        {
            evreNia_LEDCalc_LightingEffect.Static,
            evreNia_LEDCalc_LightingEffect.Rainbow,
            evreNia_LEDCalc_LightingEffect.Breath,
            evreNia_LEDCalc_LightingEffect.RainInWindow,
            evreNia_LEDCalc_LightingEffect.Meteor,
            evreNia_LEDCalc_LightingEffect.HorseRace,
            evreNia_LEDCalc_LightingEffect.TurnOn_TurnOff,
            evreNia_LEDCalc_LightingEffect.ColorCycle,
            evreNia_LEDCalc_LightingEffect.Wave,
            evreNia_LEDCalc_LightingEffect.Spectrum,
            evreNia_LEDCalc_LightingEffect.Reactive,
            evreNia_LEDCalc_LightingEffect.Custom,
            evreNia_LEDCalc_LightingEffect.Music
        };
        /// <summary>
        /// A one-shot debounce timer, built without a due time so it stays idle until Change is
        /// called. Its callback runs on a thread-pool thread.
        /// </summary>
        System.Threading.Timer Timer;
        protected IServiceApi<ILEDAPIService> ledServiceApi;
        public LightingBase(IServiceApi<ILEDAPIService> ledServiceApi)
        {
            this.ledServiceApi = ledServiceApi;
            this.Timer = new Timer(PageChangedTimerCallback);
            try
            {
                if (ledServiceApi != null)
                {
                    // Locks the service object while querying it, so other code that locks the
                    // same object cannot call it at the same moment.
                    lock (ledServiceApi.Service)
                    {
                        // If the service is null or the call throws, Reactive keeps its initial
                        // false.
                        this.CanUserEffects[evreNia_LEDCalc_LightingEffect.Reactive] = ledServiceApi.Service.CanRazerConnect();
                    }
                }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Refreshes the Enabled flags even before initialisation, so the controls always match the
        /// effect. After that, it unchecks every colour button and sends the new effect
        /// immediately, bypassing the timer.
        /// </summary>
        public void SelectEffectChanged()
        {
            ChangedParamEnabled();
            if (!IsInited)
                return;
            foreach (var item in EffectColors) item.Value.IsChecked = false;

            SetEffectToSevice();
        }


        /// <summary>
        /// Maps the selected effect to which of speed, direction and brightness apply. Custom has
        /// no case and falls to default, so all three controls are disabled for it.
        /// </summary>
        private void ChangedParamEnabled()
        {
            switch (EffectIndexToLightingEffect(SelectEffectIndex))
            {
                case evreNia_LEDCalc_LightingEffect.Static:
                case evreNia_LEDCalc_LightingEffect.Wave:
                case evreNia_LEDCalc_LightingEffect.Reactive:
                case evreNia_LEDCalc_LightingEffect.Spectrum:
                case evreNia_LEDCalc_LightingEffect.Music:
                    EnabledSpeed = false;
                    EnabledDir = false;
                    EnabledBri = true;
                    break;
                case evreNia_LEDCalc_LightingEffect.Breath:
                case evreNia_LEDCalc_LightingEffect.ColorCycle:
                    EnabledSpeed = true;
                    EnabledDir = false;
                    EnabledBri = false;
                    break;
                case evreNia_LEDCalc_LightingEffect.TurnOn_TurnOff:
                case evreNia_LEDCalc_LightingEffect.Rainbow:
                    EnabledSpeed = true;
                    EnabledDir = false;
                    EnabledBri = true;
                    break;
                case evreNia_LEDCalc_LightingEffect.HorseRace:
                    EnabledSpeed = true;
                    EnabledDir = true;
                    EnabledBri = true;
                    break;
                case evreNia_LEDCalc_LightingEffect.RainInWindow:
                case evreNia_LEDCalc_LightingEffect.Meteor:
                    EnabledSpeed = true;
                    EnabledDir = true;
                    EnabledBri = false;
                    break;
                default:
                    EnabledSpeed = false;
                    EnabledDir = false;
                    EnabledBri = false;
                    break;
            }
        }

        /// <summary>
        /// Returns AllEffects[index] for 0 to 12. Any other index, e.g. -1 or 13, yields the enum's
        /// zero value instead of throwing.
        /// </summary>
        protected evreNia_LEDCalc_LightingEffect EffectIndexToLightingEffect(int index)
        {
            evreNia_LEDCalc_LightingEffect effect = default(evreNia_LEDCalc_LightingEffect);
            if (AllEffects.Count > index && index >= 0)
            {
                effect = AllEffects[index];
            }
            return effect;
        }

        /// <summary>
        /// Returns -1 for an effect not in AllEffects. If that is stored in SelectEffectIndex,
        /// EffectIndexToLightingEffect then falls back to the zero value.
        /// </summary>
        protected int LightingEffectToEffectIndex(evreNia_LEDCalc_LightingEffect effect)
        {
            return AllEffects.IndexOf(effect);
        }
        /// <summary>
        /// Does nothing here; derived classes override it to push the current state. It can be
        /// called from the timer thread as well as from UI handlers.
        /// </summary>
        public virtual void SetEffectToSevice() { }
        public void SpeedChanged()
        {
            if (!IsInited)
                return;
            // Fires once after 500 ms with no repeat, and each call restarts the countdown. For
            // example, slider moves 100 ms apart lead to a single send 500 ms after the last one.
            Timer.Change(500, -1);
        }
        public void BrightnessChanged()
        {
            if (!IsInited)
                return;
            // Brightness shares the timer and the 500 ms delay with SpeedChanged, so interleaved
            // speed and brightness moves still produce one send.
            Timer.Change(500, -1);
        }
        /// <summary>
        /// Stores the colour in every checked button, even one for an effect that is not selected.
        /// A send is scheduled, with a 300 ms debounce, only when a checked button belongs to the
        /// selected effect. For example, with Wave selected and only Static checked, the colour is
        /// kept but nothing is sent.
        /// </summary>
        public void ColorChanged(object sender, ColorEventArgs eventArgs)
        {
            if (!IsInited)
                return;
            foreach (var item in EffectColors)
                if (item.Value.IsChecked)
                {
                    item.Value.Color = eventArgs.Color;
                    if (EffectIndexToLightingEffect(SelectEffectIndex) == item.Key)
                        Timer.Change(300, -1);
                }
        }
        public void DirChanged()
        {
            if (!IsInited)
                return;
            // Direction is sent at once, unlike speed and brightness.
            SetEffectToSevice();
        }
        /// <summary>
        /// Runs on a thread-pool thread, so SetEffectToSevice overrides cannot assume they are on
        /// the UI thread.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            this.SetEffectToSevice();
        }
    }
}
