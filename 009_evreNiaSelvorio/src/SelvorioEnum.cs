/*
 * Translates mode values between the evreNia contract enums (EnumSysMode, EnumAura, EnumGPUMode,
 * EnumFanMode) and the enums of GalvaLia.Features. It also defines local copies of several of
 * those enum shapes. Every translation is a static switch with no shared state, so the methods can
 * be called in any order. Each switch ends in a fixed fallback, so an unlisted or out-of-range
 * input never throws; it silently becomes a default. Some method pairs are exact inverses over
 * their listed cases, while others map the same source enum through separate tables that do not
 * agree.
 */
namespace evreNia.Selvorio {
    using static GalvaLia.Features;
    using evreNia.Notebook.Contracts;
    using System;

    /// <summary>
    /// The nested enums share names with types brought in by the using static import of
    /// GalvaLia.Features. Inside this class the nested ones win name lookup, which is why every
    /// GalvaLia type below is written with its full GalvaLia.Features prefix.
    /// </summary>
    public class SelvorioEnum {
        /// <summary>
        /// The explicit values run from 0 to 4, so an integer cast lines up by number, and Unknown
        /// at 0 is what default(GPUStatusType) yields.
        /// </summary>
        public enum GPUStatusType {
            Unknown = 0,
            iGPU_Only = 1,
            dGPU_Only = 2,
            MSHybrid = 3,
            DDS = 4
        }

        /// <summary>
        /// BlinkMode, BreatheMode, FadeInAndOutMode and RippleMode each get the implicit values
        /// Random = 0 and Custom = 1, so Random is the value of an uninitialised field.
        /// </summary>
        public enum BlinkMode {
            Random,
            Custom
        }

        public enum BreatheMode {
            Random,
            Custom
        }

        /// <summary>
        /// Numbering starts at 1, so default(EffectMode), which is 0, names no member here.
        /// </summary>
        public enum EffectMode {
            Wave = 1,
            Breathe = 2,
            Scan = 3,
            Blink = 4,
            Random = 5,
            Ripple = 6,
            Snake = 7,
            Fn = 8,
            Fade_in_and_out = 9
        }

        public enum FadeInAndOutMode {
            Random,
            Custom
        }

        public enum FanMode {
            Auto,
            Maximum,
            Custom
        }

        public enum KeyboardSettingType {
            FnLock = 1,
            WinKey = 2,
            Win_Fn_Switch = 3
        }

        public enum LEDKeyboardType {
            Unknown = 0,
            White_KB = 1,
            Color15_KB = 2,
            Perkey_KB = 3
        }

        public enum RippleMode {
            Random,
            Custom
        }

        public enum SituationalMode {
            Quiet = 0,
            Power_Saving = 1,
            Performance = 2,
            Entertainment = 3
        }

        /// <summary>
        /// The Convert overloads are chosen by parameter type, and this one turns a system mode
        /// into a SituationalModeEx. Static and any value outside the four cases both end at
        /// Performance2Mode, so the result cannot tell those two apart.
        /// </summary>
        public static SituationalModeEx Convert(EnumSysMode mode) {
            switch (mode) {
                case EnumSysMode.Entertainment: {
                    return SituationalModeEx.EntertainmentMode;
                }
                case EnumSysMode.MemoryBalance: {
                    return SituationalModeEx.PowerSavingMode;
                }
                case EnumSysMode.Static: {
                    return SituationalModeEx.Performance2Mode;
                }
                case EnumSysMode.HighPerformance: {
                    return SituationalModeEx.Performance1Mode;
                }
            }

            return SituationalModeEx.Performance2Mode;
        }

        /// <summary>
        /// This method needs its own name because Convert(EnumAura) already exists with a different
        /// return type, and C# cannot overload on return type alone. Its eight cases are the exact
        /// inverse of Convert(ZoneKBEffect) below, so a listed value survives a round trip; any
        /// other EnumAura, such as WaterfallMode, becomes Wave.
        /// </summary>
        public static ZoneKBEffect ConvertZoneKBEffect(EnumAura mode) {
            switch (mode) {
                case EnumAura.Lucent: {
                    return ZoneKBEffect.Wave;
                }
                case EnumAura.Red: {
                    return ZoneKBEffect.Breathe;
                }
                case EnumAura.SoulState: {
                    return ZoneKBEffect.Blink;
                }
                case EnumAura.ColorChanging: {
                    return ZoneKBEffect.Snake;
                }
                case EnumAura.MeteorMode: {
                    return ZoneKBEffect.Random;
                }
                case EnumAura.Rolling: {
                    return ZoneKBEffect.Ripple;
                }
                case EnumAura.Wave_Sead_Fan: {
                    return ZoneKBEffect.Fade_in_and_out;
                }
                case EnumAura.EnergySaving: {
                    return ZoneKBEffect.Scan;
                }
            }

            // This is the fallback for unlisted members, and converting Wave back gives Lucent, so
            // an unlisted aura does not round-trip to itself.
            return ZoneKBEffect.Wave;
        }

        /// <summary>
        /// Mirrors ConvertZoneKBEffect: for example, Breathe gives Red, and
        /// ConvertZoneKBEffect(Red) gives Breathe again.
        /// </summary>
        public static EnumAura Convert(ZoneKBEffect effect) {
            switch (effect) {
                case ZoneKBEffect.Wave: {
                    return EnumAura.Lucent;
                }
                case ZoneKBEffect.Breathe: {
                    return EnumAura.Red;
                }
                case ZoneKBEffect.Blink: {
                    return EnumAura.SoulState;
                }
                case ZoneKBEffect.Snake: {
                    return EnumAura.ColorChanging;
                }
                case ZoneKBEffect.Random: {
                    return EnumAura.MeteorMode;
                }
                case ZoneKBEffect.Ripple: {
                    return EnumAura.Rolling;
                }
                case ZoneKBEffect.Fade_in_and_out: {
                    return EnumAura.Wave_Sead_Fan;
                }
                case ZoneKBEffect.Scan: {
                    return EnumAura.EnergySaving;
                }
            }

            // Any effect outside the eight cases maps to Lucent, the same result as Wave.
            return EnumAura.Lucent;
        }

        /// <summary>
        /// This overload uses a separate table from ConvertZoneKBEffect, and the two disagree on
        /// shared members. SoulState becomes Wave here but Blink there, and ColorChanging becomes
        /// Blink here but Snake there, so the result depends on which method is called.
        /// </summary>
        public static GalvaLia.Features.EffectMode Convert(EnumAura mode) {
            switch (mode) {
                case EnumAura.Red: {
                    return GalvaLia.Features.EffectMode.Breathe;
                }
                case EnumAura.SoulState: {
                    return GalvaLia.Features.EffectMode.Wave;
                }
                case EnumAura.WaterfallMode: {
                    return GalvaLia.Features.EffectMode.Scan;
                }
                case EnumAura.ColorChanging: {
                    return GalvaLia.Features.EffectMode.Blink;
                }
                case EnumAura.Ripple: {
                    return GalvaLia.Features.EffectMode.Ripple;
                }
                case EnumAura.Snake: {
                    return GalvaLia.Features.EffectMode.Snake;
                }
                case EnumAura.KeyPress: {
                    return GalvaLia.Features.EffectMode.Fn;
                }
                case EnumAura.Christmas: {
                    return GalvaLia.Features.EffectMode.Fade_in_and_out;
                }
                case EnumAura.MeteorMode: {
                    return GalvaLia.Features.EffectMode.Random;
                }
            }

            // Red and every unlisted aura, Lucent included, end as Breathe.
            return GalvaLia.Features.EffectMode.Breathe;
        }

        /// <summary>
        /// Random and Custom map by name, and any other numeric value, such as one cast from an
        /// int, falls back to Random.
        /// </summary>
        public static BreatheMode Convert(GalvaLia.Features.BreatheMode mode) {
            switch(mode) {
                case GalvaLia.Features.BreatheMode.Random: {
                    return SelvorioEnum.BreatheMode.Random;
                }
                case GalvaLia.Features.BreatheMode.Custom: {
                    return SelvorioEnum.BreatheMode.Custom;
                }
            }

            return SelvorioEnum.BreatheMode.Random;
        }

        /// <summary>
        /// This is the inverse of the overload above; the Breathe, Blink, FadeInAndOut and Ripple
        /// pairs all follow this same Random-default pattern.
        /// </summary>
        public static GalvaLia.Features.BreatheMode Convert(BreatheMode mode) {
            switch(mode) {
                case SelvorioEnum.BreatheMode.Random: {
                    return GalvaLia.Features.BreatheMode.Random; 
                }
                case SelvorioEnum.BreatheMode.Custom: {
                    return GalvaLia.Features.BreatheMode.Custom;
                }
            }

            return GalvaLia.Features.BreatheMode.Random;
        }

        public static FadeInAndOutMode Convert(GalvaLia.Features.FadeInAndOutMode mode) {
            switch (mode) {
                case GalvaLia.Features.FadeInAndOutMode.Random: {
                    return SelvorioEnum.FadeInAndOutMode.Random;
                }
                case GalvaLia.Features.FadeInAndOutMode.Custom: {
                    return SelvorioEnum.FadeInAndOutMode.Custom;
                }
            }

            return SelvorioEnum.FadeInAndOutMode.Random;
        }

        public static GalvaLia.Features.FadeInAndOutMode Convert(FadeInAndOutMode mode) {
            switch (mode) {
                case SelvorioEnum.FadeInAndOutMode.Random: {
                    return GalvaLia.Features.FadeInAndOutMode.Random;
                }
                case SelvorioEnum.FadeInAndOutMode.Custom: {
                    return GalvaLia.Features.FadeInAndOutMode.Custom;
                }
            }

            return GalvaLia.Features.FadeInAndOutMode.Random;
        }

        public static BlinkMode Convert(GalvaLia.Features.BlinkMode mode) {
            switch (mode) {
                case GalvaLia.Features.BlinkMode.Random: {
                    return SelvorioEnum.BlinkMode.Random;
                }
                case GalvaLia.Features.BlinkMode.Custom: {
                    return SelvorioEnum.BlinkMode.Custom;
                }
            }

            return SelvorioEnum.BlinkMode.Random;
        }

        /// <summary>
        /// The pairs are fixed by this table, not by matching names: dGPU to dGPU_Only, MS_Hybrid
        /// to DDS, iGPU to MSHybrid, CPU to iGPU_Only, and None to Unknown. Convert(GPUStatusType)
        /// at the end of the class reverses exactly these pairs, so a change here needs the
        /// matching change there.
        /// </summary>
        public static GalvaLia.Features.GPUStatusType Convert(EnumGPUMode mode) {
            switch (mode) {
                case EnumGPUMode.dGPU: {
                    return GalvaLia.Features.GPUStatusType.dGPU_Only;
                }
                case EnumGPUMode.MS_Hybrid: {
                    return GalvaLia.Features.GPUStatusType.DDS;
                }
                case EnumGPUMode.iGPU: {
                    return GalvaLia.Features.GPUStatusType.MSHybrid;
                }
                case EnumGPUMode.CPU: {
                    return GalvaLia.Features.GPUStatusType.iGPU_Only;
                }
                case EnumGPUMode.None: {
                    return GalvaLia.Features.GPUStatusType.Unknown;
                }
            }

            return GalvaLia.Features.GPUStatusType.Unknown;
        }

        public static GalvaLia.Features.BlinkMode Convert(BlinkMode mode) {
            switch (mode) {
                case SelvorioEnum.BlinkMode.Random: {
                    return GalvaLia.Features.BlinkMode.Random;
                }
                case SelvorioEnum.BlinkMode.Custom: {
                    return GalvaLia.Features.BlinkMode.Custom;
                }
            }

            return GalvaLia.Features.BlinkMode.Random;
        }

        /// <summary>
        /// Inside the class, the unqualified RippleMode in these returns is the nested enum, the
        /// same type as SelvorioEnum.RippleMode in the fallback.
        /// </summary>
        public static RippleMode Convert(GalvaLia.Features.RippleMode mode) {
            switch(mode) {
                case GalvaLia.Features.RippleMode.Random: {
                    return RippleMode.Random;
                }
                case GalvaLia.Features.RippleMode.Custom: {
                    return RippleMode.Custom;
                }
            }

            return SelvorioEnum.RippleMode.Random;
        }

        public static GalvaLia.Features.RippleMode Convert(RippleMode mode) {
            switch(mode) {
                case SelvorioEnum.RippleMode.Random: {
                    return GalvaLia.Features.RippleMode.Random;
                }
                case SelvorioEnum.RippleMode.Custom: {
                    return GalvaLia.Features.RippleMode.Custom;
                }
            }

            return GalvaLia.Features.RippleMode.Random;
        }

        /// <summary>
        /// Maps by name to GalvaLia.Features.FanMode, and an unlisted value becomes Auto.
        /// </summary>
        public static GalvaLia.Features.FanMode Convert(EnumFanMode mode) {
            switch (mode) {
                case EnumFanMode.Auto: {
                    return GalvaLia.Features.FanMode.Auto;
                }
                case EnumFanMode.Maximum: {
                    return GalvaLia.Features.FanMode.Maximum;
                }
                case EnumFanMode.Custom: {
                    return GalvaLia.Features.FanMode.Custom;
                }
            }

            return GalvaLia.Features.FanMode.Auto;
        }

        /// <summary>
        /// Has the same three cases as Convert(EnumFanMode) but returns FanModeEx, so it needs a
        /// separate name: a second Convert(EnumFanMode) would differ only in return type.
        /// </summary>
        public static FanModeEx ConvertEx(EnumFanMode mode) {
            switch (mode) {
                case EnumFanMode.Auto: {
                    return FanModeEx.Auto;
                }
                case EnumFanMode.Maximum: {
                    return FanModeEx.Maximum;
                }
                case EnumFanMode.Custom: {
                    return FanModeEx.Custom;
                }
            }

            return FanModeEx.Auto;
        }

        /// <summary>
        /// Reverses Convert(EnumGPUMode): for example, DDS gives MS_Hybrid, which converts forward
        /// to DDS again. Unknown has no case and reaches the fallback, which still yields None,
        /// matching the forward None to Unknown pair.
        /// </summary>
        public static EnumGPUMode Convert(GalvaLia.Features.GPUStatusType mode) {
            switch (mode) {
                case GalvaLia.Features.GPUStatusType.dGPU_Only: {
                    return EnumGPUMode.dGPU;
                }
                case GalvaLia.Features.GPUStatusType.DDS: {
                    return EnumGPUMode.MS_Hybrid;
                }
                case GalvaLia.Features.GPUStatusType.MSHybrid: {
                    return EnumGPUMode.iGPU;
                }
                case GalvaLia.Features.GPUStatusType.iGPU_Only: {
                    return EnumGPUMode.CPU;
                }
            }

            return EnumGPUMode.None;
        }
    }
}
