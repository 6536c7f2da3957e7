/*
 * Holds headset settings, defaulting the lighting and speed selections to 2, the equalizer
 * selection to 0 and the flag to true; EffectColors has no initializer, so it stays null until
 * assigned.
 */
using torveNex.Contracts.LED;
using System.Collections.Generic;

namespace torveNex.ConfigManager
{
    public class EarphoneConfig : IConfig
    {
        public int LEDSelectedIndex { get; set; } = 2;

        public int Speed { get; set; } = 2;

        public int EqualizerSelectedIndex { get; set; }

        public bool IsLoadDNA { get; set; } = true;

        public Dictionary<EarphoneLEDType, ColorRGB> EffectColors { get; set; }
    }
}
