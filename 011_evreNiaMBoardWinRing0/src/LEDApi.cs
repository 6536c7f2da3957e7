using System.Runtime.InteropServices;
using System.Text;
using evreNia.Contracts;
using torveNex.Contracts.LED;

namespace evreNia.MBoard.WinRing0
{
    /// <summary>
    /// The LED bar calls of the native lighting calculator.
    /// </summary>
    public static class LEDApi
    {
        public const string DllPath = @".\evreNia\evreNia.LEDCalc.dll";

        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_SetLedBarColor")]
        public static extern evreNia_Result evreNia_LEDCalc_SetLedBarColor(StringBuilder id, uint pinIndex, ColorRGB color);

        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_CorrectLedBar")]
        public static extern evreNia_Result evreNia_LEDCalc_CorrectLedBar(StringBuilder id, uint pinIndex, char redRealColor, char GreenRealColor);
    }
}
