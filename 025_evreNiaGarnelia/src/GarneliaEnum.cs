namespace evreNia.Garnelia
{
    /// <summary>
    /// Keyboard, fan and GPU modes of the Garnelia SDK; the values are those of GalvaLia's Features enums.
    /// </summary>
    public static class GarneliaEnum
    {
        public enum EffectMode { Wave = 1, Breathe, Scan, Blink, Random, Ripple, Snake, Fn, Fade_in_and_out }

        public enum BreatheMode { Random, Custom }

        public enum FadeInAndOutMode { Random, Custom }

        public enum BlinkMode { Random, Custom }

        public enum RippleMode { Random, Custom }

        public enum FanMode { Normal, Max }

        public enum SituationalMode { Quiet, Power_Saving, Performance, Entertainment }

        public enum GPUStatusType { Unknown, DGPU = 2, MSMUX }
    }
}
