/*
 * Saved per-key keyboard LED settings. For each of five effects it keeps a color plus a
 * non-nullable bool named as a custom marker, which defaults to false. Auto-off, aura, brightness
 * and speed are nullable, so they can stay unset.
 */
using System;

namespace evreNia.Notebook.Contracts
{
    public class PerkeyLEDConfig : INotebookLEDConfig, INotebookLEDAutoOffConfig
    {
        public EnumLEDAutoOff? KeyboardLEDAutoOff { get; set; }

        public TimeSpan? KeyboardAutoOffTimeSpan { get; set; }

        public EnumAura? KeyboardAuraMode { get; set; }

        public ColorInfo BreathColor { get; set; }

        public bool IsBreathCustom { get; set; }

        public ColorInfo BlinkColor { get; set; }

        public bool IsBlinkCustom { get; set; }

        public ColorInfo RippleColor { get; set; }

        public bool IsRippleCustom { get; set; }

        public ColorInfo FnColor { get; set; }

        public bool IsFnCustom { get; set; }

        public ColorInfo FadeInFadeOutColor { get; set; }

        public bool IsFadeInFadeOutCustom { get; set; }

        public uint? KeyboardBrightness { get; set; }

        public uint? KeyboardLEDSpeed { get; set; }
    }
}
