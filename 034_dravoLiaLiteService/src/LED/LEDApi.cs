/*
 * Declares P/Invoke entry points into two native libraries, given by relative paths. The LEDCalc
 * library covers setup, device listing, lighting effects, LED bar color and correction, digital
 * fan settings, write timing, log callbacks and device temperature. The LED library provides
 * layout lookup by ID and its own log callbacks.
 */
using evreNia.Contracts;
using torveNex.Contracts.LED;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace dravoLia.Lite.Service.LED
{
    /// <summary>
    /// Native code calls this delegate with the StdCall convention and passes the message in a
    /// StringBuilder. A delegate instance that has been registered must stay referenced by managed
    /// code, because the marshaled function pointer does not keep it alive.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void LogCallbackFun([In] StringBuilder msg);
    public static class LEDApi
    {
        /// <summary>
        /// Only the layout lookup and its log callbacks use this library.
        /// </summary>
        public const string DllPath1 = ".\\evreNia\\evreNia.LED.dll";
        public const string DllPath = ".\\evreNia\\evreNia.LEDCalc.dll";
        /// <summary>
        /// When called with no argument, it initializes the fixed, digital and area LED device
        /// types together, as a combined flag value.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_Init")]
        public static extern evreNia_Result evreNia_LEDCalc_Init(evreNia_DeviceType deviceTypes = (evreNia_DeviceType.evreNia_DeviceType_Led_Fixed | evreNia_DeviceType.evreNia_DeviceType_Led_Digital | evreNia_DeviceType.evreNia_DeviceType_Led_Area));

        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_Uninit")]
        public static extern evreNia_Result evreNia_LEDCalc_Uninit();

        /// <summary>
        /// The caller supplies the array. count is passed by reference so the native side can read
        /// it and write back to it.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_GetDeviceInfos")]
        public static extern evreNia_Result evreNia_LEDCalc_GetDeviceInfos([In][Out] evreNia_LEDCalc_LightingDeviceInfo[] deviceInfos, ref uint count);

        /// <summary>
        /// Device IDs are passed as StringBuilder, as in the other per-device calls here.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_SetLightingEffect")]
        public static extern evreNia_Result evreNia_LEDCalc_SetLightingEffect(StringBuilder id, evreNia_LEDCalc_LightingParam lightingParam);

        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_SetAtmosSyncLightingEffect")]
        public static extern evreNia_Result evreNia_LEDCalc_SetAtmosSyncLightingEffect(evreNia_LEDCalc_AtmosSyncLightingParam lightingParam);

        /// <summary>
        /// pinIndex selects which LED bar on the device gets the color.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_SetLedBarColor")]
        public static extern evreNia_Result evreNia_LEDCalc_SetLedBarColor(StringBuilder id, UInt32 pinIndex, ColorRGB color);

        /// <summary>
        /// The two real-color values are passed as char for the given pin.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_CorrectLedBar")]
        public static extern evreNia_Result evreNia_LEDCalc_CorrectLedBar(StringBuilder id, UInt32 pinIndex, char redRealColor, char GreenRealColor);

        // Digital
        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_SetZaWaLuDuoSetting")]
        public static extern evreNia_Result evreNia_LEDCalc_SetZaWaLuDuoSetting(StringBuilder id, ColorRGB color, uint bri, uint fanBladeCount, int dir, uint speed);

        /// <summary>
        /// Sets the write time for a whole device type. It is not set per device.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_SetWriteDataTime")]
        public static extern evreNia_Result evreNia_LEDCalc_SetWriteDataTime(evreNia_DeviceType deviceType, uint _time);


        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_CanRazerConnect")]
        public static extern bool evreNia_LEDCalc_CanRazerConnect();


        /// <summary>
        /// Adds a log callback to the LEDCalc library. The LED library keeps separate callbacks of
        /// its own.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_AddLogCallbacFun")]
        public static extern void evreNia_LEDCalc_AddLogCallbacFun([MarshalAs(UnmanagedType.FunctionPtr)] LogCallbackFun fun);

        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_RemoveLogCallbacFun")]
        public static extern void evreNia_LEDCalc_RemoveLogCallbacFun([MarshalAs(UnmanagedType.FunctionPtr)] LogCallbackFun fun);

        /// <summary>
        /// Removes every LEDCalc callback at once, without needing the delegate instances.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_ClearLogCallbacFuns")]
        public static extern void evreNia_LEDCalc_ClearLogCallbacFuns();

        /// <summary>
        /// The temperature is an integer, sent to the device with that ID.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "evreNia_LEDCalc_SetDeviceCurrentTemp")]
        public static extern evreNia_Result evreNia_LEDCalc_SetDeviceCurrentTemp(StringBuilder id, int temp);

        /// <summary>
        /// Fills the layout passed in by reference. The result code reports success or failure.
        /// </summary>
        [DllImport(DllPath1, EntryPoint = "evreNia_LED_GetLEDLayoutByID")]
        public static extern evreNia_Result evreNia_LED_GetLEDLayoutByID(StringBuilder id, ref evreNia_LEDLayout _LEDLayout);

        /// <summary>
        /// Registers a log callback with the LED library. Each library needs its own registration.
        /// </summary>
        [DllImport(DllPath1, EntryPoint = "evreNia_LED_AddLogCallbacFun")]
        public static extern void evreNia_LED_AddLogCallbacFun([MarshalAs(UnmanagedType.FunctionPtr)] LogCallbackFun fun);

        [DllImport(DllPath1, EntryPoint = "evreNia_LED_RemoveLogCallbacFun")]
        public static extern void evreNia_LED_RemoveLogCallbacFun([MarshalAs(UnmanagedType.FunctionPtr)] LogCallbackFun fun);

        /// <summary>
        /// Removes every LED library callback at once.
        /// </summary>
        [DllImport(DllPath1, EntryPoint = "evreNia_LED_ClearLogCallbacFuns")]
        public static extern void evreNia_LED_ClearLogCallbacFuns();
    }
}
