namespace evreNia.Contracts.Audio.Enum
{
    using System;

    /// <summary>
    /// TF_XEAR_NOISE_REDUCTION enumerator.
    /// </summary>
    [Flags]
    public enum EnumXearNoiseReduction
    {
        /// <summary>
        /// Zero means the feature is not supported, as opposed to switched off.
        /// </summary>
        UnSupported = 0,
        /// <summary>
        /// Turn Noise Reduction ON.
        /// </summary>
        On = 1,

        /// <summary>
        /// Turn NoiseReduction Off.
        /// </summary>
        Off = 2
    }
}
