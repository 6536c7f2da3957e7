namespace evreNia.Contracts.Audio.Enum
{
    using System;

    /// <summary>
    /// TF_XEAR_VOICE_CLARITY enumerator.
    /// </summary>
    [Flags]
    public enum EnumXearVoiceClarity
    {
        /// <summary>
        /// Zero means the feature is not supported, as opposed to switched off.
        /// </summary>
        UnSupported = 0,
        /// <summary>
        /// TF_XEAR_VOICE_CLARITY_ON.  Turn Voice Clarity on.
        /// </summary>
        On = 1,

        /// <summary>
        /// TF_XEAR_VOICE_CLARITY_OFF. Turn Voice Clarity off.
        /// </summary>
        Off = 2
    }
}
