namespace evreNia.Contracts.Audio.Enum
{
    /// <summary>
    /// Zero means the product is not known.
    /// </summary>
    public enum EnumAudioProduct
    {
        Unknow=0,
        Sentry_26 =1,
        DNA=2,
        DNAs=3,
        HqcTech=4,
        // 027 HardwareControl1's pages: no headset found
        NoProduct = Unknow,
    }
}
