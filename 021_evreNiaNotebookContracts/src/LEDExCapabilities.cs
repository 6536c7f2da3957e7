/*
 * Three capability descriptions for extended LED hardware, each implementing ILEDExCapabilities: a
 * multi-zone keyboard with a light bar, a per-key keyboard, and Quanta_26. Each lists its
 * supported keyboard auras, its maximum brightness and speed, and its auto-off modes and time
 * spans. The multi-zone class also lists colors and gives defaults for its modules and keyboard
 * auras. The other two default their module to Keyboard only, and Quanta_26 also lists keyboard
 * colors and light-bar auras.
 */
using System;

namespace evreNia.Notebook.Contracts
{
    public class MultiZone_LightBarLEDCapabilities : ILEDExCapabilities
    {
        public EnumAura SupportedLightBarAura { get; set; }

        public ColorInfo[] SupportedColors { get; set; }

        public uint MaxBrightness { get; set; }

        public uint MaxSpeed { get; set; }

        public EnumLEDAutoOff SupportedLEDAutoOff { get; set; }

        public TimeSpan[] SupportedAutoOffTimeSpans { get; set; }

        /// <summary>
        /// The default joins the flags with bitwise OR, so consumers should test membership with
        /// HasFlag or a mask rather than equality. It covers the logo and keyboard zones A to D.
        /// </summary>
        public EnumLEDModule SupportedModule { get; set; } =
            EnumLEDModule.Logo |
            EnumLEDModule.KeyboardAZone |
            EnumLEDModule.KeyboardBZone |
            EnumLEDModule.KeyboardCZone |
            EnumLEDModule.KeyboardDZone;

        /// <summary>
        /// Nine keyboard aura flags are set by default. SupportedLightBarAura has no initializer
        /// and starts at the enum's zero value.
        /// </summary>
        public EnumAura SupportedKeyboardAura { get; set; } =
            EnumAura.Off |
            EnumAura.Always |
            EnumAura.Breath |
            EnumAura.Loop |
            EnumAura.Wave |
            EnumAura.Blink |
            EnumAura.Random |
            EnumAura.Dance |
            EnumAura.Tempo;
    }

    public class PerkeyLEDCapabilities : ILEDExCapabilities
    {
        public EnumLEDModule SupportedModule { get; set; } = EnumLEDModule.Keyboard;

        /// <summary>
        /// There is no default here, so per-key auras start at the enum's zero value until
        /// assigned.
        /// </summary>
        public EnumAura SupportedKeyboardAura { get; set; }

        public uint MaxBrightness { get; set; }

        public uint MaxSpeed { get; set; }

        public EnumLEDAutoOff SupportedLEDAutoOff { get; set; }

        public TimeSpan[] SupportedAutoOffTimeSpans { get; set; }
    }

    public class Quanta_26LEDCapabilities : ILEDExCapabilities
    {
        public ColorInfo[] SupportedKeyboardColors { get; set; }

        public EnumAura SupportedKeyboardAura { get; set; }

        public EnumAura SupportedLightBarAura { get; set; }

        public uint MaxBrightness { get; set; }

        public uint MaxSpeed { get; set; }

        public EnumLEDAutoOff SupportedLEDAutoOff { get; set; }

        public TimeSpan[] SupportedAutoOffTimeSpans { get; set; }

        public EnumLEDModule SupportedModule { get; set; } = EnumLEDModule.Keyboard;
    }
}
