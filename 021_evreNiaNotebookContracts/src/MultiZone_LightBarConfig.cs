/*
 * Saved LED settings for the multi-zone keyboard with a light bar. The enum, span, number and flag
 * values are nullable and the zone colors are references, so any setting can be left null. It
 * implements both the LED config and the auto-off config interfaces.
 */
using System;

namespace evreNia.Notebook.Contracts
{
    public class MultiZone_LightBarConfig : INotebookLEDConfig, INotebookLEDAutoOffConfig
    {
        public EnumLEDAutoOff? KeyboardLEDAutoOff { get; set; }

        public TimeSpan? KeyboardAutoOffTimeSpan { get; set; }

        public EnumAura? KeyboardAuraMode { get; set; }

        public EnumAura? LogoBarMode { get; set; }

        public ColorInfo KeyboardAZoneLEDColor { get; set; }

        public ColorInfo KeyboardBZoneLEDColor { get; set; }

        public ColorInfo KeyboardCZoneLEDColor { get; set; }

        public ColorInfo KeyboardDZoneLEDColor { get; set; }

        public ColorInfo LightBarLEDColor { get; set; }

        public uint? KeyboardBrightness { get; set; }

        public uint? KeyboardLEDSpeed { get; set; }

        public bool? IsSync { get; set; }
    }
}
