namespace evreNia.Contracts.LED
{
    /// <summary>
    /// Same shape as nordeTiaSpaceCalc_Point but a distinct type, so converting between them needs
    /// an explicit copy.
    /// </summary>
    public struct nordeTia_Point
    {
        public int X;
        public int Y;
    }
}
