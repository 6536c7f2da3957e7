/*
 * Mutable x,y pair of doubles for fan curve points; defaults to (0,0).
 */
namespace torveNex.Contracts.OC
{
    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }

    }
}
