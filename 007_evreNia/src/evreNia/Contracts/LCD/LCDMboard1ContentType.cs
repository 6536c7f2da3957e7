namespace evreNia.Contracts.LCD
{
    /// <summary>
    /// Null (0) is the default and differs from None (1).
    /// </summary>
    public enum LCDMboard1ContentType
    {
        Null = 0,

        None = 1,

        OP = 2,

        GameTime = 3,

        PixelTime = 4,

        GameTwo = 5,

        PixelTwo = 6,

        Img = 7,

        OneBigData = GameTime,

        OneSmallData = PixelTime,

        TwoBigData = GameTwo,

        TwoSmallData = PixelTwo,

        IMG = Img,

        Static = 8
    }
}
