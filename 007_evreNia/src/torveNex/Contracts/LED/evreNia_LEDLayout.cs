/*
 * Describes LED totals plus two inline arrays of 16 bar entries, one for 5V bars and one for 12V
 * bars; each entry pairs an index with its LED count.
 */
using System;
using System.Runtime.InteropServices;

namespace torveNex.Contracts.LED
{
    public struct evreNia_LEDBarLyout
    {
        public int Index;
        public UInt32 LEDCount;
    }
    public struct evreNia_LEDLayout
    {
        
        public UInt32 LEDCountALL;
        public UInt32 LEDCount;
        public UInt32 LEDBarCount5V;
        public UInt32 LEDBarCount12V;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public evreNia_LEDBarLyout[] LEDBars5V;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public evreNia_LEDBarLyout[] LEDBars12V;

    }
}
