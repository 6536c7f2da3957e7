/*
 * USB LED device class. It implements the protected Device_* hooks of nordeTiaBaseDevice by
 * forwarding each one to the matching export of a native library, declared in the private nested
 * class nordeTiaUSBLED_API. It adds no fields and no checks of its own. Argument ranges and
 * failures are handled by the native library, and the hooks are reached only through the base
 * class or subclasses.
 */
namespace evreNia.Contracts.LED.nordeTiaLEDDevices
{
    using System;
    using System.Runtime.InteropServices;

    public class nordeTiaUSBLED : nordeTiaBaseDevice
    {
        #region  IDevice

        protected override void Device_Init()
        {
            nordeTiaUSBLED_API.nordeTiaUSBLED_Init();
        }

        protected override void Device_UnInit()
        {
            nordeTiaUSBLED_API.nordeTiaUSBLED_UnInit();
        }

        protected override int Device_Get_Device_Count()
        {
            return nordeTiaUSBLED_API.nordeTiaUSBLED_Get_Device_Count();
        }

        /// <summary>
        /// The native call writes straight into the inherited Device_Buffer entry at index by ref,
        /// so index must be in range for Device_Buffer.
        /// </summary>
        protected override void Device_Get_Device_Info(int index, ref nordeTiaLEDDevice_Buffer Deviceinfo)
        {
            nordeTiaUSBLED_API.nordeTiaUSBLED_Get_Device_Info(index, ref Device_Buffer[index]);
        }

        protected override void Device_Set_DeviceCalc(nordeTiaLEDDevice_Buffer Device, nordeTiaEasyCalc_LEDParameter LEDParameter)
        {
            nordeTiaUSBLED_API.nordeTiaUSBLED_Set_DeviceCalc(Device, LEDParameter);
        }

        protected override void Device_Set_EasyCalc_Effects(nordeTiaLEDDevice_Buffer Device)
        {
            nordeTiaUSBLED_API.nordeTiaUSBLED_Set_EasyCalc(Device);
        }

        protected override void Device_Set_SpaceCalc_Effects(nordeTiaLEDDevice_Buffer Device)
        {
            nordeTiaUSBLED_API.nordeTiaUSBLED_Set_SpaceCalc(Device);
        }

        protected override void Device_Set_LEDTest(nordeTiaLEDDevice_Buffer Device, int ChannelIndex, int Index)
        {
            nordeTiaUSBLED_API.nordeTiaUSBLED_Set_LEDTest(Device, ChannelIndex, Index);
        }

        /// <summary>
        /// The native setter takes only the rate, with no device index, so the FPS is not chosen
        /// per device here.
        /// </summary>
        protected override void Device_SetFPS(int FPS)
        {
            nordeTiaUSBLED_API.nordeTiaUSBLED_Set_FPS(FPS);
        }

        #endregion IDevice

        /// <summary>
        /// Private, so the native entry points are reachable only through the overrides above.
        /// </summary>
        private class nordeTiaUSBLED_API
        {
            #region  Extern method

            /// <summary>
            /// The same relative-path loading as the other wrappers: a missing file throws
            /// DllNotFoundException at the first import call.
            /// </summary>
            public const string DllPath = ".\\evreNia\\nordeTiaUSBLED.dll";

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaUSBLED_UnInit();

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaUSBLED_Init();

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern int nordeTiaUSBLED_Get_Device_Count();

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaUSBLED_Get_Device_Info(int index, ref nordeTiaLEDDevice_Buffer Deviceinfo);

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaUSBLED_Set_DeviceCalc(nordeTiaLEDDevice_Buffer Device, nordeTiaEasyCalc_LEDParameter LEDParameter);

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaUSBLED_Set_EasyCalc(nordeTiaLEDDevice_Buffer Device);

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaUSBLED_Set_SpaceCalc(nordeTiaLEDDevice_Buffer Device);

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaUSBLED_Set_LEDTest(nordeTiaLEDDevice_Buffer Device, int ChannelIndex, int Index);

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaUSBLED_Set_FPS(int FPS);

            /// <summary>
            /// Takes a device index, unlike nordeTiaUSBLED_Set_FPS, which takes only the rate.
            /// </summary>
            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern int nordeTiaUSBLED_Get_FPS(int index);

            #endregion Extern method
        }
    }
}
