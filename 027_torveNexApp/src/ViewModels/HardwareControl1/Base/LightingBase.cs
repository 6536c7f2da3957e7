/*
 * Base view model for a lighting page: it holds the chosen effect, speed, direction, brightness,
 * sensitivity and per-effect colours, and decides which of those controls apply to the chosen
 * effect. Change handlers do nothing until a subclass sets IsInited; after that each one restarts
 * a single one-shot timer, so a burst of edits ends in one call to SetEffectToSevice about half a
 * second after the last edit. The effect is held as an index into AllEffects and mapped back
 * through EffectIndexToLightingEffect, with out-of-range indexes falling back to the rainbow
 * effect. The base SetEffectToSevice is empty, so sending settings is left to overrides.
 */
using evreNia.Contracts.LED;
using torveNex.App.Controls;
using torveNex.Contracts.LED;
using torveNex.DB;
using torveNex.Hardware;
using Stylet;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Media;

namespace torveNex.App.ViewModels.HardwareControl1.Base
{
    public class LightingBase : Screen
    {
        /// <summary>
        /// Equals here compares dictionary references, so assigning a new dictionary notifies even
        /// when its contents match the old one.
        /// </summary>
        public Dictionary<nordeTiaEasyCalc_LEDType, ColorButtonModel> EffectColors
        {
            get { return _effectColors; }
            set
            {
                if (Equals(_effectColors, value))
                {
                    return;
                }
                _effectColors = value;
                NotifyOfPropertyChange("EffectColors");
            }
        }



        /// <summary>
        /// Only five effects have a colour entry, each starting as opaque red; the colour handling
        /// below works only on entries whose IsChecked is set.
        /// </summary>
        private Dictionary<nordeTiaEasyCalc_LEDType, ColorButtonModel> _effectColors = new Dictionary<nordeTiaEasyCalc_LEDType, ColorButtonModel>()
        {
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_STATIC,new ColorButtonModel(){ Color=Color.FromArgb(0xff,0xff,0x0,0x00)} },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_MARQUEE,new ColorButtonModel(){Color=Color.FromArgb(0xff,0xff,0x0,0x00)} },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_BREATH,new ColorButtonModel(){Color=Color.FromArgb(0xff,0xff,0x0,0x00)} },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_DASH,new ColorButtonModel(){ Color=Color.FromArgb(0xff,0xff,0x0,0x00)} },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_FLASH,new ColorButtonModel(){ Color=Color.FromArgb(0xff,0xff,0x0,0x00)} }
        };



        /// <summary>
        /// Like Dir, Bri and Sensitivity, this setter only stores and notifies; the device sees the
        /// new value only after the matching Changed handler restarts the timer and
        /// SetEffectToSevice runs.
        /// </summary>
        public int Speed
        {
            get
            {
                return _speed;
            }
            set
            {
                if (_speed == value)
                {
                    return;
                }
                _speed = value;
                NotifyOfPropertyChange("Speed");
            }
        }

        public int Dir
        {
            get
            {
                return _dir;
            }
            set
            {
                if (_dir == value)
                {
                    return;
                }
                _dir = value;
                NotifyOfPropertyChange("Dir");
            }
        }

        public int Bri
        {
            get
            {
                return _Brightness;
            }
            set
            {
                if (_Brightness == value)
                {
                    return;
                }
                _Brightness = value;
                NotifyOfPropertyChange("Bri");
            }
        }

        public int Sensitivity
        {
            get
            {
                return _Sensitivity;
            }
            set
            {
                if (_Sensitivity == value)
                {
                    return;
                }
                _Sensitivity = value;
                NotifyOfPropertyChange("Sensitivity");
            }
        }

        /// <summary>
        /// This is an index into AllEffects rather than an effect value; it starts at 0, which maps
        /// to the static effect.
        /// </summary>
        public int SelectEffectIndex
        {
            get
            {
                return _lightingEffect;
            }
            set
            {
                if (_lightingEffect == value)
                {
                    return;
                }
                _lightingEffect = value;
                NotifyOfPropertyChange("SelectEffectIndex");
            }
        }


        public bool EnabledSpeed
        {
            get
            {
                return enabledSpeed;
            }
            set
            {
                if (enabledSpeed == value)
                {
                    return;
                }
                enabledSpeed = value;
                NotifyOfPropertyChange("EnabledSpeed");

            }
        }

        public bool EnabledDir
        {
            get
            {
                return enabledDir;
            }
            set
            {
                if (enabledDir == value)
                {
                    return;
                }
                enabledDir = value;
                NotifyOfPropertyChange("EnabledDir");
            }
        }

        public bool EnabledBri
        {
            get
            {
                return enabledBri;
            }
            set
            {
                if (enabledBri == value)
                {
                    return;
                }
                enabledBri = value;
                NotifyOfPropertyChange("EnabledBri");
            }
        }
        public bool EnableSensitivity
        {
            get
            {
                return enabledSensitivity;
            }
            set
            {
                if (enabledSensitivity == value)
                {
                    return;
                }
                enabledSensitivity = value;
                NotifyOfPropertyChange("EnableSensitivity");
            }
        }


        /// <summary>
        /// The protected setter means only this class and subclasses can open the gate that lets
        /// the Changed handlers schedule SetEffectToSevice.
        /// </summary>
        public bool IsInited
        {
            get { return inited; }
            protected set
            {
                if (inited == value)
                {
                    return;
                }
                inited = value;
                NotifyOfPropertyChange("IsInited");
            }
        }



        /// <summary>
        /// The control enable flags are refreshed before the IsInited check, so they follow the
        /// selected effect even before the page is ready, while the device update is scheduled only
        /// afterwards.
        /// </summary>
        public void SelectEffectChanged()
        {
            ChangedParamEnabled();
            if (!IsInited)
            {
                return;
            }
            // Change restarts the one-shot countdown with a 500 ms due time and an infinite
            // period, so repeated calls within half a second push the single callback back each
            // time.
            Timer.Change(500, Timeout.Infinite);
        }


        /// <summary>
        /// Maps the selected effect to the controls that apply to it: brightness for every listed
        /// effect, speed for the animated ones, direction only for TEAMLIGHT and sensitivity only
        /// for the rhythm effects. For example, index 9 gives TEAMLIGHT and enables all but
        /// sensitivity, while index 11 (rainbow), index 15 (RESPRTOUT) or any out-of-range index
        /// reaches the default branch and disables all four.
        /// </summary>
        public void ChangedParamEnabled()
        {
            switch (this.EffectIndexToLightingEffect(this.SelectEffectIndex))
            {
                case nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_STATIC:
                case nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_REPLAY:
                case nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_RANDOM:
                    this.EnabledSpeed = false;
                    this.EnabledDir = false;
                    this.EnabledBri = true;
                    this.EnableSensitivity = false;
                    break;
                case nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_MBOARD_RHYTHM:
                case nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_MBOARD_RHYTHM2:
                case nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_MBOARD_RHYTHM3:
                case nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_MBOARD_RHYTHM4:
                    this.EnabledSpeed = false;
                    this.EnabledDir = false;
                    this.EnabledBri = true;
                    this.EnableSensitivity = true;
                    break;
                case nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_BREATH:
                case nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_RICING:
                    this.EnabledSpeed = true;
                    this.EnabledDir = false;
                    this.EnabledBri = true;
                    this.EnableSensitivity = false;
                    break;
                case nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_WAVE:
                case nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_MARQUEE:
                    this.EnabledSpeed = true;
                    this.EnabledDir = false;
                    this.EnabledBri = true;
                    this.EnableSensitivity = false;
                    break;
                case nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_TEAMLIGHT:
                    this.EnabledSpeed = true;
                    this.EnabledDir = true;
                    this.EnabledBri = true;
                    this.EnableSensitivity = false;
                    break;
                case nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_DASH:
                case nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_FLASH:
                case nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_DENSITY_GET:
                case nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_DENSITY_SIZE_GET:
                    this.EnabledSpeed = true;
                    this.EnabledDir = false;
                    this.EnabledBri = true;
                    this.EnableSensitivity = false;
                    break;
                // Reached by rainbow and RESPRTOUT, which have no case above, and by the rainbow
                // fallback that EffectIndexToLightingEffect returns for a bad index.
                default:
                    this.EnabledSpeed = false;
                    this.EnabledDir = false;
                    this.EnabledBri = false;
                    this.EnableSensitivity = false;
                    break;
            }
        }



        /// <summary>
        /// Virtual so a subclass can supply its own table; it has the same 18 effects as
        /// AllEffects, with rainbow and RESPRTOUT marked false.
        /// </summary>
        public virtual Dictionary<nordeTiaEasyCalc_LEDType, bool> CanUserEffects { get; } = new Dictionary<nordeTiaEasyCalc_LEDType, bool>()
        {
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_STATIC,true },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_MARQUEE,true },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_BREATH,true },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_DASH,true },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_FLASH,true },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_MBOARD_RHYTHM,true },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_MBOARD_RHYTHM2,true },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_MBOARD_RHYTHM3,true },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_MBOARD_RHYTHM4,true },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_TEAMLIGHT,true },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_WAVE,true },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_RAINBOW,false},
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_RICING,true },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_REPLAY,true },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_RANDOM,true },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_RESPRTOUT,false },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_DENSITY_GET,true },
            {nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_DENSITY_SIZE_GET,true },
        };

        /// <summary>
        /// Order matters: SelectEffectIndex, EffectIndexToLightingEffect and
        /// LightingEffectToEffectIndex all use positions in this list, so inserting or moving an
        /// entry changes which effect every stored index means.
        /// </summary>
        protected List<nordeTiaEasyCalc_LEDType> AllEffects { get; } = new List<nordeTiaEasyCalc_LEDType>()
        {
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_STATIC,
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_MARQUEE,
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_BREATH,
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_DASH,
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_FLASH,
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_MBOARD_RHYTHM,
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_MBOARD_RHYTHM2,
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_MBOARD_RHYTHM3,
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_MBOARD_RHYTHM4,
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_TEAMLIGHT,
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_WAVE,
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_RAINBOW,
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_RICING,
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_REPLAY,
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_RANDOM,
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_RESPRTOUT,
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_DENSITY_GET,
            nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_DENSITY_SIZE_GET,

        };

        #region "private"

        /// <summary>
        /// The controls start enabled and sensitivity starts at 10; ChangedParamEnabled overwrites
        /// the flags as soon as an effect is selected.
        /// </summary>
        private bool enabledSpeed = true;
        private bool enabledDir = true;
        private bool enabledBri = true;
        private bool enabledSensitivity = true;
        private int _Sensitivity = 10;

        /// <summary>
        /// Created without a due time, so it stays idle until a handler calls Change; its callback
        /// runs on a thread-pool thread, not the UI thread.
        /// </summary>
        protected System.Threading.Timer Timer;
        protected IServiceApi<ILEDAPIService> ledServiceApi;

        /// <summary>
        /// Stores the service API and creates the idle timer; a null API does not stop
        /// construction.
        /// </summary>
        public LightingBase(IServiceApi<ILEDAPIService> ledServiceApi)
        {
            this.ledServiceApi = ledServiceApi;
            Timer = new System.Threading.Timer(PageChangedTimerCallback);
            try
            {
                if (ledServiceApi != null)
                {
                    lock (ledServiceApi.Service)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// The speed, brightness, sensitivity and direction handlers follow the same rule: they are
        /// ignored before IsInited and otherwise restart the 500 ms countdown.
        /// </summary>
        public void SpeedChanged()
        {
            if (!IsInited)
            {
                return;
            }
            Timer.Change(500, Timeout.Infinite);
        }

        public void BrightnessChanged()
        {
            if (!IsInited)
            {
                return;
            }
            Timer.Change(500, Timeout.Infinite);
        }

        public void SensitivityChanged()
        {
            if (!IsInited)
            {
                return;
            }
            Timer.Change(500, Timeout.Infinite);
        }


        /// <summary>
        /// Copies the picked colour into every checked entry of EffectColors. The timer is
        /// restarted, with a 600 ms delay, only if one of those entries belongs to the effect
        /// currently selected. With no checked entry nothing changes, and a colour edited for an
        /// effect that is not selected is stored without a device update.
        /// </summary>
        public void ColorChanged(object sender, ColorEventArgs eventArgs)
        {
            if (!IsInited)
            {
                return;
            }
            foreach (var item in EffectColors)
            {
                if (!item.Value.IsChecked)
                {
                    continue;
                }
                item.Value.Color = eventArgs.Color;
                if (this.EffectIndexToLightingEffect(this.SelectEffectIndex) == item.Key)
                {
                    Timer.Change(600, Timeout.Infinite);
                }
            }
        }

        public void DirChanged()
        {
            if (!IsInited)
            {
                return;
            }
            Timer.Change(500, Timeout.Infinite);
        }

        /// <summary>
        /// Returns the colour of the first checked entry in dictionary enumeration order, or
        /// Transparent when none is checked.
        /// </summary>
        public Color GetSelectColor()
        {
            foreach (var item in EffectColors)
            {
                if (!item.Value.IsChecked)
                {
                    continue;
                }
                return item.Value.Color;
            }
            return System.Windows.Media.Colors.Transparent;
        }


        /// <summary>
        /// 亮度
        /// </summary>
        private int _Brightness;

        private int _dir;

        private int _speed;
        /// <summary>
        /// Valid indexes run from 0 to AllEffects.Count - 1 (0 to 17 here); anything else,
        /// including -1, yields rainbow. For example, 2 gives BREATH and 18 gives rainbow.
        /// </summary>
        protected evreNia.Contracts.LED.nordeTiaEasyCalc_LEDType EffectIndexToLightingEffect(int index)
        {
            var effect = nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_RAINBOW;
            if (this.AllEffects.Count > index && index >= 0)
            {
                effect = this.AllEffects[index];
            }
            return effect;
        }


        /// <summary>
        /// This is the inverse of EffectIndexToLightingEffect; an effect not in AllEffects gives
        /// -1, which maps back to rainbow.
        /// </summary>
        protected int LightingEffectToEffectIndex(nordeTiaEasyCalc_LEDType effect)
        {
            return AllEffects.IndexOf(effect);
        }

        /// <summary>
        /// 灯效选择
        /// </summary>
        private int _lightingEffect;

        private bool inited;

        #endregion



        /// <summary>
        /// Empty here, so the timer fires but nothing is sent unless a subclass overrides this; it
        /// runs on the timer's thread-pool thread.
        /// </summary>
        public virtual void SetEffectToSevice()
        {

        }
        /// <summary>
        /// Matches the TimerCallback signature; the state argument is ignored, and each firing
        /// makes one SetEffectToSevice call.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            SetEffectToSevice();
        }
    }
}
