namespace torveNex.Contracts.Driver
{
    /// <summary>
    /// Values start at 1 and are explicit, so a zero or unset value matches no member; keep
    /// existing numbers fixed because IDriverLocal.GetDriverInfo takes the type as a plain int and
    /// stored or passed numbers would otherwise change meaning.
    /// </summary>
    public enum DriverType
    {
        /// <summary>
        /// NVIDIAGCard
        /// </summary>
        NVIDIAGCard = 1,
        /// <summary>
        /// IntelGCard
        /// </summary>
        IntelGCard = 2,
        /// <summary>
        /// IntelME
        /// </summary>
        IntelME = 3,
        /// <summary>
        /// IntelWIFI
        /// </summary>
        IntelWIFI = 4,
        /// <summary>
        /// IntelChipSet
        /// </summary>
        IntelChipSet = 5,
        /// <summary>
        /// IntelNet
        /// </summary>
        IntelNet = 6,
        /// <summary>
        /// IntelSerialIO
        /// </summary>
        IntelSerialIO = 7,
        /// <summary>
        /// IntelAudio
        /// </summary>
        IntelAudio = 8,
        /// <summary>
        /// RealtekAudio
        /// </summary>
        RealtekAudio = 9,
        /// <summary>
        /// RealtekNet
        /// </summary>
        RealtekNet = 10,
        /// <summary>
        /// IntelBluetooth
        /// </summary>
        IntelBluetooth = 11,
        /// <summary>
        /// IntelIPF
        /// </summary>
        IntelIPF = 12,
        /// <summary>
        /// IntelGNA
        /// </summary>
        IntelGNA = 13,
        /// <summary>
        /// IntelDTT
        /// </summary>
        IntelDTT = 14,
        /// <summary>
        /// IntelHID
        /// </summary>
        IntelHID = 15,
        /// <summary>
        /// SenaryAudio
        /// </summary>
        SenaryAudio = 16,
    }
}
