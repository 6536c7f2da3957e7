using System.Runtime.InteropServices;

namespace evreNia.Contracts.LED
{
    /// <summary>
    /// 空间灯效计算库，与 nordeTiaEasyCalcAPI 同一约定
    /// </summary>
    public class nordeTiaSpaceCalcAPI
    {
        public const string DllPath = ".\\evreNia\\nordeTiaSpaceCalc.dll";

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaSpaceCalc_Init();
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaSpaceCalc_Calc_Effects(nordeTiaSpaceCalc_LEDParameter Param);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nordeTiaSpaceCalc_Set_Effects(nordeTiaSpaceCalc_LEDParameter Param);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaSpaceCalc_Get_RGBList_APP(ref nordeTiaSpaceCalc_RGBData APP_Data);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaSpaceCalc_Stop();
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaSpaceCalc_Set_FPS(uint FPS);
    }
}
