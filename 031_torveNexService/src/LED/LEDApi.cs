/*
 * Declares P/Invoke bindings into two native LED libraries. Most entry points (init, device
 * discovery, lighting effects, LED bar colour and correction, timing, temperature and log hooks)
 * go to the library at DllPath, and the layout lookup plus a second set of log hooks go to the one
 * at DllPath1. Device IDs travel as StringBuilder buffers and most calls report an evreNia_Result,
 * while log callbacks are handed over as function pointers built from LogCallbackFun.
 */
using evreNia.Contracts;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using torveNex.Contracts.LED;

namespace torveNex.Service.LED
{
    /// <summary>
    /// The native side calls this with each log message, so StdCall has to match its declaration. A
    /// delegate passed to an Add function must stay referenced from managed code while it is
    /// registered, because the garbage collector does not track the function pointer held natively.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void LogCallbackFun([In] StringBuilder msg);
    public static class LEDApi
    {
        /// <summary>
        /// Both paths start with .\, so loading resolves them against the process's current
        /// directory rather than the folder of the executable.
        /// </summary>
        public const string DllPath1 = @".\evreNia\evreNia.LED.dll";
        public const string DllPath = @".\evreNia\evreNia.LEDCalc.dll";

        /// <summary>
        /// No CharSet is given on these imports, so StringBuilder IDs and char arguments are
        /// marshalled with the default ANSI setting.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_Init")]
        public static extern evreNia_Result evreNia_LEDCalc_Init(evreNia_DeviceType deviceTypes = evreNia_DeviceType.All);
        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_Uninit")]
        public static extern evreNia_Result evreNia_LEDCalc_Uninit();

        /// <summary>
        /// [In, Out] copies the caller-allocated array to native memory and back after the call,
        /// and count is passed by reference so the native side can read it and write a new value.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_GetDeviceInfos")]
        public static extern evreNia_Result evreNia_LEDCalc_GetDeviceInfos([In, Out]evreNia_LEDCalc_LightingDeviceInfo[] deviceInfos, ref uint count);

        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_SetLightingEffect")]
        public static extern evreNia_Result evreNia_LEDCalc_SetLightingEffect(StringBuilder id, evreNia_LEDCalc_LightingParam lightingParam);

        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_SetAtmosSyncLightingEffect")]
        public static extern evreNia_Result evreNia_LEDCalc_SetAtmosSyncLightingEffect(evreNia_LEDCalc_AtmosSyncLightingParam lightingParam);

        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_SetLedBarColor")]
        public static extern evreNia_Result evreNia_LEDCalc_SetLedBarColor(StringBuilder id, uint pinIndex, ColorRGB color);

        /// <summary>
        /// Under the default ANSI marshalling these two char parameters go out as single-byte
        /// characters, not as 16-bit C# chars.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_CorrectLedBar")]
        public static extern evreNia_Result evreNia_LEDCalc_CorrectLedBar(StringBuilder id, uint pinIndex, char redRealColor, char GreenRealColor);

        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_SetZaWaLuDuoSetting")]
        public static extern evreNia_Result evreNia_LEDCalc_SetZaWaLuDuoSetting(StringBuilder id, ColorRGB color, uint bri, uint fanBladeCount, int dir, uint speed);

        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_SetWriteDataTime")]
        public static extern evreNia_Result evreNia_LEDCalc_SetWriteDataTime(evreNia_DeviceType deviceType, uint _time);

        /// <summary>
        /// The bool result is marshalled from a 4-byte Win32 BOOL, which is the default for bool
        /// return values.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_CanRazerConnect")]
        public static extern bool evreNia_LEDCalc_CanRazerConnect();

        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_AddLogCallbacFun")]
        public static extern void evreNia_LEDCalc_AddLogCallbacFun([MarshalAs(UnmanagedType.FunctionPtr)]LogCallbackFun fun);

        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_RemoveLogCallbacFun")]
        public static extern void evreNia_LEDCalc_RemoveLogCallbacFun([MarshalAs(UnmanagedType.FunctionPtr)]LogCallbackFun fun);

        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_ClearLogCallbacFuns")]
        public static extern void evreNia_LEDCalc_ClearLogCallbacFuns();
        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_SetDeviceCurrentTemp")]
        public static extern evreNia_Result evreNia_LEDCalc_SetDeviceCurrentTemp(StringBuilder id, int temp);

        /// <summary>
        /// _LEDLayout is passed by reference, so the caller's struct is marshalled in and the
        /// native result is copied back into it.
        /// </summary>
        [DllImport(DllPath1, EntryPoint = "evreNia_LED_GetLEDLayoutByID")]
        public static extern evreNia_Result evreNia_LED_GetLEDLayoutByID(StringBuilder id, ref evreNia_LEDLayout _LEDLayout);

        [DllImport(DllPath1, EntryPoint = "evreNia_LED_AddLogCallbacFun")]
        public static extern void evreNia_LED_AddLogCallbacFun([MarshalAs(UnmanagedType.FunctionPtr)]LogCallbackFun fun);

        [DllImport(DllPath1, EntryPoint = "evreNia_LED_RemoveLogCallbacFun")]
        public static extern void evreNia_LED_RemoveLogCallbacFun([MarshalAs(UnmanagedType.FunctionPtr)]LogCallbackFun fun);

        [DllImport(DllPath1, EntryPoint = "evreNia_LED_ClearLogCallbacFuns")]
        public static extern void evreNia_LED_ClearLogCallbacFuns();




    }


}
