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
