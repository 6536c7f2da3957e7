/*
 * A mutable value-type pair of unsigned X and Y values for one curve point, where each copy is
 * independent.
 */
namespace evreNia.Notebook.Contracts
{
    public struct FanCurvePoint
    {
        public FanCurvePoint(uint x, uint y)
        {
            X = x;
            Y = y;
        }

        public uint X { get; set; }

        public uint Y { get; set; }
    }
}
