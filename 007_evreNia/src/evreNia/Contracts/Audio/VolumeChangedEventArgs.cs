namespace evreNia.Contracts.Audio
{
    using System;

    using evreNia.Contracts.Audio.Enum;


    /// <summary>
    /// EventArgs to used for VolumeChanged.
    /// </summary>
    public class VolumeChangedEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Lets a handler tell which product raised the change.
        /// </summary>
        public EnumAudioProduct ProductType { get; set; }


        /// <summary>
        /// The flow of the device (capture or render).
        /// </summary>
        public EnumDataFlow DataFlow { get; set; }

        /// <summary>
        /// True, if device is muted; otherwise false.
        /// </summary>
        public bool Muted { get; set; }

        /// <summary>
        /// The device master volume.
        /// </summary>
        public uint MasterVolume { get; set; }

        #endregion
    }
}
