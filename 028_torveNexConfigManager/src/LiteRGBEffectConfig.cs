/*
 * Stores lighting effect settings: the chosen effect, system and graphics card switches, state
 * thresholds, and one parameter set per effect type. The effect table starts with every listed
 * effect type already keyed, including the default CheckedEffect of IDLE, so a fresh config can
 * look up the chosen effect's parameters without adding an entry first. Each key gets its own
 * parameter instance, so changing one effect's values leaves the others unchanged.
 */
using evreNia.Contracts.LED;
using System.Collections.Generic;

namespace torveNex.ConfigManager
{
    /// <summary>
    /// Per-effect defaults: brightness 0x7F, which is half of the 255 that Steady and GCardAD use,
    /// speed 2, sensitivity 30, pure red, and direction 0.
    /// </summary>
    public class LiterGBEffectParam
    {
        public int Bri { get; set; } = 0x7F;
        public int Speed { get; set; } = 2;
        public int Sensitivity { get; set; } = 30; 
        /// <summary>
        /// The initializer runs for every instance, so each parameter set gets its own Color.
        /// </summary>
        public RGB Color { get; set; } = new RGB { R = 255, G = 0, B = 0 };
        public int Dir { get; set; }
    }

    public class LiteRGBEffectConfig : IConfig
    {
        public RGBSystemMode RGBSystemMode { get; set; }

        public bool RGBSystemSwitch { get; set; } = true;

        public bool GCardRGBControlSwitch { get; set; } = true;

        public bool GCardADEffect { get; set; }
        public nordeTiaEasyCalc_LEDType CheckedEffect { get; set; } = nordeTiaEasyCalc_LEDType.IDLE;

        /// <summary>
        /// Only Steady and GCardAD override brightness, to 255; all the others keep 0x7F. The
        /// collection initializer calls Add, so a repeated key here would throw ArgumentException
        /// whenever the config is constructed.
        /// </summary>
        public Dictionary<nordeTiaEasyCalc_LEDType, LiterGBEffectParam> EffectParam { get; set; } = new Dictionary<nordeTiaEasyCalc_LEDType, LiterGBEffectParam>
        {
            { nordeTiaEasyCalc_LEDType.UD, new LiterGBEffectParam() },
            { nordeTiaEasyCalc_LEDType.Rainbow, new LiterGBEffectParam() },
            { nordeTiaEasyCalc_LEDType.LR, new LiterGBEffectParam() },
            { nordeTiaEasyCalc_LEDType.Cycle, new LiterGBEffectParam() },
            { nordeTiaEasyCalc_LEDType.Jump, new LiterGBEffectParam() },
            { nordeTiaEasyCalc_LEDType.Raining, new LiterGBEffectParam() },
            { nordeTiaEasyCalc_LEDType.Lighting, new LiterGBEffectParam() },
            { nordeTiaEasyCalc_LEDType.Breath, new LiterGBEffectParam() },
            { nordeTiaEasyCalc_LEDType.Waving, new LiterGBEffectParam() },
            { nordeTiaEasyCalc_LEDType.IDLE, new LiterGBEffectParam() },
            { nordeTiaEasyCalc_LEDType.CFC, new LiterGBEffectParam() },
            { nordeTiaEasyCalc_LEDType.FC, new LiterGBEffectParam() },
            { nordeTiaEasyCalc_LEDType.FS, new LiterGBEffectParam() },
            { nordeTiaEasyCalc_LEDType.Steady, new LiterGBEffectParam { Bri = 255 } },
            { nordeTiaEasyCalc_LEDType.GCardAD, new LiterGBEffectParam { Bri = 255 } },
            { nordeTiaEasyCalc_LEDType.CPU , new LiterGBEffectParam() },
            { nordeTiaEasyCalc_LEDType.GPU , new LiterGBEffectParam() },
        }; 

        public BaseStateTemp Effect_State_Base { get; set; }
        /// <summary>
        /// The state effect thresholds start at 50 and 70, so Low begins below High.
        /// </summary>
        public int Effect_State_Low { get; set; } = 50;
        public int Effect_State_High { get; set; } = 70;
        /// <summary>
        /// Defaults to 0, unlike the per-effect Sensitivity, which defaults to 30.
        /// </summary>
        public int Effect_Music_Sensitivity { get; set; }
    }
}
