namespace evreNia.Contracts.LCD
{
    /// <summary>
    /// Null (0) and None (1) are separate values, so a default instance reads as Null, not None.
    /// </summary>
    public enum LCD5ModeType
    {
        Null = 0,

        None = 1,

        CPU1 = 2,

        CPU5 = 3,

        GPU1 = 4,

        GPU3 = 5,

        General1 = 6,

        General2 = 7,

        Time = 8,

        Img = 9,

        Kudan = 10,

        Vulcan = 11,

        Image = Img
    }
}
