/*
 * An integer X, Y position; both coordinates default to 0.
 */
namespace evreNia.Contracts.LED
{
    public struct nordeTiaSpaceCalc_Point
    {
        public int X;
        public int Y;
    }
}
