/*
 * Connects the base device flow to the motherboard's native library. Each protected override that
 * nordeTiaBaseDevice calls is passed straight to a matching Cdecl export in nordeTiaMBoard.dll,
 * with the device buffer structs sent on unchanged. Device discovery fills the inherited
 * Device_Buffer array one slot at a time, and later effect, test and mode calls send those entries
 * back to the DLL. Set_Win11Mode is the one public member added on top of the base contract: it
 * records the mode on both inherited device arrays before telling the DLL. Instances are created
 * only inside this assembly because the constructor is internal.
 */
using evreNia.Contracts.LED.nordeTiaLEDDevices;
using System;

namespace evreNia.Contracts.LED
{
    /// <summary>
    /// 部件盘
    /// </summary>
    public partial class nordeTiaMBoard : nordeTiaBaseDevice
    {
        /// <summary>
        /// Internal, so code outside this assembly cannot create a board object and must get one
        /// from code in this assembly.
        /// </summary>
        internal nordeTiaMBoard()
        {

        }

        protected override void Device_Init()
        {
            // The export takes no arguments and returns nothing, so a native start-up failure
            // cannot be detected from this call.
            nordeTiaMBoard_API.nordeTiaMBoard_Init();
        }
        protected override void Device_UnInit()
        {
            nordeTiaMBoard_API.nordeTiaMBoard_UnInit();
        }

        protected override int Device_Get_Device_Count()
        {
            return nordeTiaMBoard_API.nordeTiaMBoard_Get_Device_Count();
        }

        protected override void Device_Get_Device_Info(int index, ref nordeTiaLEDDevice_Buffer Deviceinfo)
        {
            // The native call fills the inherited Device_Buffer slot at index in place. The index
            // must therefore be a valid position in that array, or an IndexOutOfRangeException is
            // thrown before the DLL runs.
            nordeTiaMBoard_API.nordeTiaMBoard_Get_Device_Info(index,ref Device_Buffer[index]);
        }

        protected override void Device_Set_DeviceCalc(nordeTiaLEDDevice_Buffer Device, nordeTiaEasyCalc_LEDParameter LEDParameter)
        {
            nordeTiaMBoard_API.nordeTiaMBoard_Set_DeviceCalc(Device, LEDParameter);
        }

        protected override void Device_Set_EasyCalc_Effects(nordeTiaLEDDevice_Buffer Device)
        {
            nordeTiaMBoard_API.nordeTiaMBoard_Set_EasyCalc(Device);
        }

        protected override void Device_Set_SpaceCalc_Effects(nordeTiaLEDDevice_Buffer Device)
        {
            nordeTiaMBoard_API.nordeTiaMBoard_Set_SpaceCalc(Device);
        }

        protected override void Device_Set_LEDTest(nordeTiaLEDDevice_Buffer Device, int ChannelIndex, int Index)
        {
            nordeTiaMBoard_API.nordeTiaMBoard_Set_LEDTest(Device,ChannelIndex, Index);
        }
        protected override void Device_SetFPS(int FPS)
        {
            nordeTiaMBoard_API.nordeTiaMBoard_Set_FPS(FPS);
        }


        /// <summary>
        /// 设置自定义的系统响应灯效
        /// </summary>
        /// <param name="Device"></param>
        public void Set_Win11Mode(nordeTiaLEDDevice Device)
        {
            // Both the managed list entry and the buffer entry are set to Win11Mode before the
            // native call, so the mode the object reports matches the buffer the DLL receives.
            // Only the Device_Buffer entry is sent, and it is found by Device.DeviceIndex, which
            // must be in range for both arrays.
            Device_List[Device.DeviceIndex].LEDCalcMode = nordeTiaLEDCalcMode.Win11Mode;
            Device_Buffer[Device.DeviceIndex].LEDCalcMode = nordeTiaLEDCalcMode.Win11Mode;
            nordeTiaMBoard_API.nordeTiaMBoard_Set_Win11Mode(Device_Buffer[Device.DeviceIndex]);
        }
        /// <summary>
        /// 部件盘开发功能API
        /// </summary>
        private class nordeTiaMBoard_API
        {
            /// <summary>
            /// Every export in this class binds to this one relative DLL path with the Cdecl
            /// convention. If the file is missing, the first call into any of them throws
            /// DllNotFoundException.
            /// </summary>
            public const string DllPath = @".\evreNia\nordeTiaMBoard.dll";
            #region 部件盘开发功能函数API
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaMBoard_UnInit();


            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaMBoard_Init();
            /// <summary>
            /// 获取设备数量
            /// </summary>
            /// <returns></returns>
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern int nordeTiaMBoard_Get_Device_Count();
            /// <summary>
            /// 获取指定设备信息
            /// </summary>
            /// <param name="index">设备索引</param>
            /// <param name="Deviceinfo">设备</param>
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaMBoard_Get_Device_Info(int index, ref nordeTiaLEDDevice_Buffer Deviceinfo);

            /// <summary>
            /// 设置指定设备灯效
            /// </summary>
            /// <param name="Device"></param>
            /// <param name="LEDParameter"></param>
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaMBoard_Set_DeviceCalc(nordeTiaLEDDevice_Buffer Device, nordeTiaEasyCalc_LEDParameter LEDParameter);

            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaMBoard_Set_EasyCalc(nordeTiaLEDDevice_Buffer Device);

            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaMBoard_Set_SpaceCalc(nordeTiaLEDDevice_Buffer Device);

            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaMBoard_Set_LEDTest(nordeTiaLEDDevice_Buffer Device, int ChannelIndex, int Index);
            /// <summary>
            /// 设置指定设备刷新率
            /// </summary>
            /// <param name="FPS"></param>
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaMBoard_Set_FPS(int FPS);
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern int nordeTiaMBoard_Get_FPS(int index);
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaMBoard_Set_Win11Mode(nordeTiaLEDDevice_Buffer Device);
            #endregion
        }
    }
}
