/*
 * Fixed-size grid record for space-calc colour data, with 100 lines along X, laid out so the array
 * can be marshalled inline.
 */
using System.Runtime.InteropServices;

namespace evreNia.Contracts.LED
{
    public struct nordeTiaSpaceCalc_RGBData
    {
        public int X_length;
        public int Y_length;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public nordeTiaSpaceCalc_Line[] axis_X;
        /// <summary>
        /// The int argument is unused; it only lets a struct constructor fill all 100 lines.
        /// </summary>
        public nordeTiaSpaceCalc_RGBData(int a)
        {
            X_length = 100;
            Y_length = 100;
            axis_X = new nordeTiaSpaceCalc_Line[100];
            for (int i = 0; i < 100; i++)
            {
                axis_X[i] = new nordeTiaSpaceCalc_Line(0);
            }
        }
    }
}
