/*
 * Holds the sound-reactive light settings as settable properties; each initializer gives the value
 * used when nothing else is assigned.
 */
using System.Collections.Generic;
using evreNia.Contracts.LCD;
using evreNia.Contracts.LED;

namespace torveNex.ConfigManager.Configs
{
    public class SpaceLightConfig : IConfig
    {
        public nordeTiaSpaceCalc_LEDType SelectEffect { get; set; } = nordeTiaSpaceCalc_LEDType.QiCai;

        /// <summary>
        /// Starts empty rather than null, so entries can be added at once; keys are effect types,
        /// so each effect holds at most one colour.
        /// </summary>
        public Dictionary<nordeTiaSpaceCalc_LEDType, Color> SpaceCalcEffect { get; set; } = new Dictionary<nordeTiaSpaceCalc_LEDType, Color>();

        public Color Color { get; set; } = new Color() { R = 0, G = 250, B = 154 };

        public int Speed { get; set; } = 2;

        public bool BetaCheck { get; set; } = true;

        public bool ComputerCheck { get; set; } = true;

        public bool BackgroundCheck { get; set; }

        public int Bri { get; set; } = 255;

        public int Sensitivity { get; set; } = 10;

        public int Dir { get; set; }

        /// <summary>
        /// Unlike the dictionary above, this is null until assigned.
        /// </summary>
        public List<SpaceLightModel> SpaceLightModels { get; set; }
    }
}
