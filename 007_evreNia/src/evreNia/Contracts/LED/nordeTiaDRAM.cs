/*
 * Links the shared device logic to a native memory-module library: each hook forwards its
 * arguments to one cdecl export of nordeTiaDRAM.dll. LoadDevice gives both arrays an empty state,
 * so the getters return empty arrays before Init has run.
 */
using System;
using System.Runtime.InteropServices;

namespace evreNia.Contracts.LED
{
    /// <summary>
    /// Memory module family backed by nordeTiaDRAM.dll.
    /// </summary>
    public partial class nordeTiaDRAM : nordeTiaBaseDevice
    {
        /// <summary>
        /// Internal constructor, so instances can only be created inside this assembly.
        /// </summary>
        internal nordeTiaDRAM()
        {
        }
        public void LoadDevice()
        {
            // Empty arrays, not null, so GetDeviceList and GetDevice_Buffer return something
            // usable before Init is called.
            Device_Buffer = new nordeTiaLEDDevice_Buffer[0];
            Device_List = new nordeTiaLEDDevice[0];
        }

        protected override void Device_Init()
        {
            nordeTiaDRAM_API.nordeTiaDRAM_Init();
        }

        protected override void Device_UnInit()
        {
            nordeTiaDRAM_API.nordeTiaDRAM_UnInit();
        }

        protected override int Device_Get_Device_Count()
        {
            return nordeTiaDRAM_API.nordeTiaDRAM_Get_Device_Count();
        }

        protected override void Device_Get_Device_Info(int index, ref nordeTiaLEDDevice_Buffer Deviceinfo)
        {
            // Writes straight into Device_Buffer[index] and ignores the Deviceinfo argument. Init
            // passes ref Device_Buffer[i], so on that path both are the same slot, but
            // Device_Buffer must already hold more than index entries.
            nordeTiaDRAM_API.nordeTiaDRAM_Get_Device_Info(index, ref Device_Buffer[index]);
        }


        protected override void Device_Set_DeviceCalc(nordeTiaLEDDevice_Buffer Device, nordeTiaEasyCalc_LEDParameter LEDParameter)
        {
            // The buffer and the parameter are marshalled as arguments to a single native call;
            // the native side does not return a status here.
            nordeTiaDRAM_API.nordeTiaDRAM_Set_DeviceCalc(Device, LEDParameter);
        }

        protected override void Device_Set_EasyCalc_Effects(nordeTiaLEDDevice_Buffer Device)
        {
            nordeTiaDRAM_API.nordeTiaDRAM_Set_EasyCalc(Device);
        }

        protected override void Device_Set_SpaceCalc_Effects(nordeTiaLEDDevice_Buffer Device)
        {
            nordeTiaDRAM_API.nordeTiaDRAM_Set_SpaceCalc(Device);
        }

        protected override void Device_Set_LEDTest(nordeTiaLEDDevice_Buffer Device, int ChannelIndex, int Index)
        {
            nordeTiaDRAM_API.nordeTiaDRAM_Set_LEDTest(Device, ChannelIndex, Index);
        }

        /// <summary>
        /// The FPS applies to the library as a whole, not to one device.
        /// </summary>
        protected override void Device_SetFPS(int FPS)
        {
            nordeTiaDRAM_API.nordeTiaDRAM_Set_FPS(FPS);
        }

        private class nordeTiaDRAM_API
        {
            /// <summary>
            /// Relative path to an evreNia subfolder; the DLL must be found there at first call or
            /// every import fails.
            /// </summary>
            public const string DllPath = ".\\evreNia\\nordeTiaDRAM.dll";
            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaDRAM_UnInit();
            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaDRAM_Init();
            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern int nordeTiaDRAM_Get_Device_Count();
            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaDRAM_Get_Device_Info(
                int index,
                ref nordeTiaLEDDevice_Buffer Deviceinfo);

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaDRAM_Set_DeviceCalc(
            nordeTiaLEDDevice_Buffer Device,
            nordeTiaEasyCalc_LEDParameter LEDParameter);

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaDRAM_Set_EasyCalc(
                nordeTiaLEDDevice_Buffer Device);

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaDRAM_Set_SpaceCalc(
                nordeTiaLEDDevice_Buffer Device);

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaDRAM_Set_LEDTest(
                nordeTiaLEDDevice_Buffer Device,
                int ChannelIndex,
                int Index);

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaDRAM_Set_FPS(int FPS);

            /// <summary>
            /// This getter takes a device index, while the matching setter takes only the FPS.
            /// </summary>
            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern int nordeTiaDRAM_Get_FPS(int index);
        }
    }
}
