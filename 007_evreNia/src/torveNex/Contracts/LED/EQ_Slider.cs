namespace torveNex.Contracts.LED
{
    /// <summary>
    /// Bands start at 1, not 0, so the slot in nordeTiaAudioEQ_SliderBuffer is the value minus 1,
    /// for example f1KHZ maps to slot 5.
    /// </summary>
    public enum EQ_Slider
    {
        f30HZ = 1,
        f60HZ = 2,
        f120HZ = 3,
        f250HZ = 4,
        f500HZ = 5,
        f1KHZ = 6,
        f2KHZ = 7,
        f4KHZ = 8,
        f8KHZ = 9,
        f16KHZ = 10
    }
}
