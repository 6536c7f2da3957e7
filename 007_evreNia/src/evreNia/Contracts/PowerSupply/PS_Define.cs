namespace evreNia.Contracts.PowerSupply
{
    /// <summary>
    /// The values are explicit and non-sequential, so a raw number maps only by exact match. None
    /// is 0 and Unknown is 1.
    /// </summary>
    public enum EnumPowerSupplyCertificate
    {
        None,
        Bronze = 66,
        Silver = 83,
        Gold = 71,
        Platinum = 80,
        Titanium = 84,
        Unknown = 1,
    }

    public enum EnumPowerSupplyTempSource
    {
        Pfc,
        Sec,
        Amb,
        By_GraphicCard,

        // 027 HardwareControl1's power supply page
        Secondary = Sec,
        Ambient = Amb,
    }

    /// <summary>
    /// Backed by byte, so the mode occupies one byte when stored or marshaled.
    /// </summary>
    public enum EnumPowerSupplyFanMode : byte
    {
        Auto,
        Silent,
        Overclock,
        Custom,
        DustClean,

        // 027 HardwareControl1's power supply page: its five modes, and the custom mode it sets
        // before sending a curve
        Disable = DustClean,
        Cool = Overclock,
        Speed = Custom,
        Stop = Silent,
        fan_mode_custom_pending = Custom,
    }

    /// <summary>
    /// None is 0, meaning no extra driver is required by default.
    /// </summary>
    public enum EnumPowerSupplyRequiredDriver
    {
        None,
        CH340,
    }

}
