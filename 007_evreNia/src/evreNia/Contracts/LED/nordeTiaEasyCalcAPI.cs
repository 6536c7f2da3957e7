/*
 * Exposes a native LED effect library through P/Invoke and a thin static wrapper. Every import
 * uses the Cdecl convention and the same relative DLL path. The wrapper starts the engine, hands
 * it effect parameters and copies the computed colors into a static RGB list. The structs below
 * are laid out for marshaling with fixed 100-element arrays, and each has a constructor whose
 * argument is ignored because these structs cannot declare a parameterless one.
 */
using System;
using System.Runtime.InteropServices;
namespace evreNia.Contracts.LED
{
    public class nordeTiaEasyCalcAPI
    {
        /// <summary>
        /// Shared by every import, so the library is loaded on the first call to any of them.
        /// </summary>
        public const string DllPath = ".\\evreNia\\nordeTiaEasyCalc.dll";

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaEasyCalc_UnInit();
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaEasyCalc_Init();
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaEasyCalc_Calc_Effects(nordeTiaEasyCalc_LEDParameter Param);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaEasyCalc_Stop();
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaEasyCalc_Star();
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern nordeTiaEasyCalc_LEDParameter nordeTiaEasyCalc_Get_Effects();

        /// <summary>
        /// Filled through ref, so the native data arrives in the caller's struct, which the wrapper
        /// passes as the static RGBList.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaEasyCalc_Get_RGBList_APP(ref nordeTiaEasyCalc_RGBList APP_Data);

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int nordeTiaEasyCalc_Get_PacketNumber();


        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaEasyCalc_Set_StateReality(nordeTiaEasyCalc_StateRealityData StateRealityData);
    }


    public class nordeTiaEasyCalc
    {
        /// <summary>
        /// Static and never constructed here, so its array stays null until a value built with the
        /// int constructor is assigned.
        /// </summary>
        public static nordeTiaEasyCalc_RGBList RGBList;

        public static void Init()
        {
            nordeTiaEasyCalcAPI.nordeTiaEasyCalc_Init();
        }
        /// <summary>
        /// Both wrappers return true unconditionally, because the native calls return nothing to
        /// check.
        /// </summary>
        public static bool Set_Effects(nordeTiaEasyCalc_LEDParameter Param)
        {
            nordeTiaEasyCalcAPI.nordeTiaEasyCalc_Calc_Effects(Param);
            return true;
        }
        public static bool Get_RGBList_APP()
        {
            nordeTiaEasyCalcAPI.nordeTiaEasyCalc_Get_RGBList_APP(ref RGBList);
            return true;
        }
    }

    public struct nordeTiaEasyCalc_RGBList
    {
        /// <summary>
        /// Marshaled inline as a fixed block of 100 RGB values followed by Count.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public RGB[] RGBList;
        public int Count;
        /// <summary>
        /// The argument is ignored; the constructor allocates the 100-element array and sets Count
        /// to 0.
        /// </summary>
        public nordeTiaEasyCalc_RGBList(int a)
        {
            Count = 0;
            RGBList = new RGB[100];
        }

    }

    public struct nordeTiaEasyCalc_StateRealityData
    {
        /// <summary>
        ///  当前温度
        /// </summary>
        public Int32 temperature_Reality;

        /// <summary>
        ///  最低温度
        /// </summary>
        public Int32 temperature_Min;

        /// <summary>
        ///  最高温度
        /// </summary>
        public Int32 temperature_Max;

        /// <summary>
        ///  最低温度颜色
        /// </summary>
        public RGB Color_Min;

        /// <summary>
        /// 常温颜色
        /// </summary>
        public RGB Color_Normal;

        /// <summary>
        /// 最高温度颜色
        /// </summary>
        public RGB Color_Max;


        /// <summary>
        /// The bool argument is ignored; the constructor sets the current temperature to 0, the
        /// range to 40 to 75, and the colors (20,255,212), (255,206,10) and (255,0,0).
        /// </summary>
        public nordeTiaEasyCalc_StateRealityData(bool a)
        {
            temperature_Reality = 0;
            temperature_Min = 40;
            temperature_Max = 75;
            Color_Min.R = 20;
            Color_Min.G = 255;
            Color_Min.B = 212;
            Color_Normal.R = 255;
            Color_Normal.G = 206;
            Color_Normal.B = 10;
            Color_Max.R = 255;
            Color_Max.G = 0;
            Color_Max.B = 0;
        }
    }
}
