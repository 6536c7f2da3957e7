/*
 * Declares the fixed-size command structs exchanged with the keyboard's native library, and a
 * device class that passes the base device flow to Cdecl exports in nordeTiaKeyBoard.dll. The
 * struct constructors allocate their arrays at exactly the marshalled SizeConst lengths, because a
 * default struct leaves those arrays null. Beyond the base contract, the keyboard class can switch
 * a device to VIA mode and report a hardware mode per device. It queries that mode from the DLL
 * for all devices once and then serves later requests from a cached array. Devices are addressed
 * by their DeviceIndex into the inherited Device_Buffer array, so that index must be valid after
 * discovery.
 */
using System;

namespace evreNia.Contracts.LED.nordeTiaLEDDevices
{
    /// <summary>
    /// 日志扳指令结构体
    /// </summary>
    public struct nordeTia_MCU_CMD
    {
        /// <summary>
        /// 指令
        /// </summary>
        public int CMD;
        /// <summary>
        /// 指令名称
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 32)]

        public char[] CMD_Name;
        /// <summary>
        /// 初始化指令结构体
        /// </summary>
        /// <param name="x"></param>
        public nordeTia_MCU_CMD(int x)
        {
            // The argument is ignored: any value gives CMD = -1 and a 32-character name buffer of
            // '\0' characters, sized to match SizeConst.
            CMD = -1;
            CMD_Name = new char[32];
        }
    }
    /// <summary>
    /// 外设端点日志扳指令结构体
    /// </summary>
    public struct nordeTia_MCU_CMD_List
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 32)]

        public nordeTia_MCU_CMD[] CMD;
        /// <summary>
        /// 外设端点日志扳指令结构体
        /// </summary>
        /// <param name="x"></param>
        public nordeTia_MCU_CMD_List(int x)
        {
            // Builds all 32 entries through the one-argument constructor so each nested name array
            // is allocated; a default entry would have a null CMD_Name.
            CMD = new nordeTia_MCU_CMD[32];
            for (int i = 0; i < 32; i++)
            {
                CMD[i] = new nordeTia_MCU_CMD(1);
            }
        }
    }
    /// <summary>
    /// iGame键盘模式配置类
    /// </summary>
    public class nordeTiaKeyBoard : nordeTiaBaseDevice
    {
        /// <summary>
        /// 命令列表
        /// </summary>
        public nordeTia_MCU_CMD_List[] MCU_CMD_List;
        /// <summary>
        /// 当前信息
        /// </summary>
        public nordeTiaKeyBoard_get_current_mode_Command[] Mode_Commands;
        internal nordeTiaKeyBoard()
        {

        }
        protected override void Device_Init()
        {
            nordeTiaKeyBoardAPI.nordeTiaKeyBoard_Init();
        }
        protected override void Device_UnInit()
        {
            nordeTiaKeyBoardAPI.nordeTiaKeyBoard_UnInit();
        }
        protected override int Device_Get_Device_Count()
        {
            return nordeTiaKeyBoardAPI.nordeTiaKeyBoard_Get_Device_Count();
        }
        protected override void Device_Get_Device_Info(int index, ref nordeTiaLEDDevice_Buffer Deviceinfo)
        {
            // The native call fills the inherited Device_Buffer slot at index in place, so index
            // must lie within that array.
            nordeTiaKeyBoardAPI.nordeTiaKeyBoard_Get_Device_Info(index, ref Device_Buffer[index]);
        }
        protected override void Device_Set_DeviceCalc(nordeTiaLEDDevice_Buffer Device, nordeTiaEasyCalc_LEDParameter LEDParameter)
        {
            nordeTiaKeyBoardAPI.nordeTiaKeyBoard_Set_DeviceCalc(Device, LEDParameter);
        }

        protected override void Device_Set_EasyCalc_Effects(nordeTiaLEDDevice_Buffer Device)
        {
            nordeTiaKeyBoardAPI.nordeTiaKeyBoard_Set_EasyCalc(Device);
        }

        protected override void Device_Set_SpaceCalc_Effects(nordeTiaLEDDevice_Buffer Device)
        {
            nordeTiaKeyBoardAPI.nordeTiaKeyBoard_Set_SpaceCalc(Device);
        }

        protected override void Device_Set_LEDTest(nordeTiaLEDDevice_Buffer Device, int ChannelIndex, int Index)
        {
            nordeTiaKeyBoardAPI.nordeTiaKeyBoard_Set_LEDTest(Device, ChannelIndex, Index);
        }
        protected override void Device_SetFPS(int FPS)
        {
            nordeTiaKeyBoardAPI.nordeTiaKeyBoard_Set_FPS(FPS);
        }
        /// <summary>
        /// Returns the DLL's integer for index as is, with no range check on this side.
        /// </summary>
        protected int Get_FPS(int index)
        {
            return nordeTiaKeyBoardAPI.nordeTiaKeyBoard_Get_FPS(index);
        }
        /// <summary>
        ///  设置iGame键盘VIA模式
        /// </summary>
        /// <param name="Device"></param>
        public void Set_VIA(nordeTiaLEDDevice Device)
        {
            // The buffer is looked up by Device.DeviceIndex, so that index must be within
            // Device_Buffer. The bool the DLL returns is discarded, so callers cannot tell whether
            // VIA mode was applied.
            nordeTiaKeyBoardAPI.nordeTiaKeyBoard_Set_VIA(Device_Buffer[Device.DeviceIndex]);
        }
        /// <summary>
        /// 获取当前硬件模式
        /// </summary>
        /// <param name="Device"></param>
        /// <returns></returns>
        public nordeTiaKeyBoard_get_current_mode_Command Get_ComMode(nordeTiaLEDDevice Device)
        {
            // The cache is filled only once. The first call queries every device from 0 to
            // Device_Count-1 and casts each native int to the command type; later calls return the
            // cached values without asking the DLL again. For example, with Device_Count 2 the
            // first call makes two native calls, and a mode changed on the hardware afterwards is
            // not seen.
            if (Mode_Commands == null)
            {
                Mode_Commands = new nordeTiaKeyBoard_get_current_mode_Command[this.Device_Count];
                for (int i = 0; i < this.Device_Count; i++)
                {
                    Mode_Commands[i]=(nordeTiaKeyBoard_get_current_mode_Command)nordeTiaKeyBoardAPI.nordeTiaKeyBoard_Get_COM_Mode(Device_Buffer[i]);
                }
            }
            // If Device_Count was 0 at the first call, the cached array is empty but not null, so
            // this call and every later one throw IndexOutOfRangeException. The same happens for
            // any DeviceIndex at or beyond the count seen at that first call.
            return Mode_Commands[Device.DeviceIndex];

        }
        /// <summary>
        /// iGame键盘开发功能类API
        /// </summary>
        private class nordeTiaKeyBoardAPI
        {
            /// <summary>
            /// Every export in this class binds to this one relative DLL path with the Cdecl
            /// convention. If the file is missing, the first call into any of them throws
            /// DllNotFoundException.
            /// </summary>
            public const string DllPath = @".\evreNia\nordeTiaKeyBoard.dll";
            #region iGame键盘开发功能函数API
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaKeyBoard_UnInit();


            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaKeyBoard_Init();
            /// <summary>
            /// 获取设备数量
            /// </summary>
            /// <returns></returns>
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern int nordeTiaKeyBoard_Get_Device_Count();
            /// <summary>
            /// 获取指定设备信息
            /// </summary>
            /// <param name="index">设备索引</param>
            /// <param name="Deviceinfo">设备</param>
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaKeyBoard_Get_Device_Info(int index, ref nordeTiaLEDDevice_Buffer Deviceinfo);

            /// <summary>
            /// 设置指定设备灯效
            /// </summary>
            /// <param name="Device"></param>
            /// <param name="LEDParameter"></param>
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaKeyBoard_Set_DeviceCalc(nordeTiaLEDDevice_Buffer Device, nordeTiaEasyCalc_LEDParameter LEDParameter);

            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaKeyBoard_Set_EasyCalc(nordeTiaLEDDevice_Buffer Device);

            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaKeyBoard_Set_SpaceCalc(nordeTiaLEDDevice_Buffer Device);

            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaKeyBoard_Set_LEDTest(nordeTiaLEDDevice_Buffer Device, int ChannelIndex, int Index);
            /// <summary>
            /// 设置指定设备刷新率
            /// </summary>
            /// <param name="FPS"></param>
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaKeyBoard_Set_FPS(int FPS);
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern int nordeTiaKeyBoard_Get_FPS(int index);
            /// <summary>
            /// Fills a caller-supplied list by reference. nordeTia_MCU_CMD_List(int) builds a list
            /// whose 32 entries and name arrays match the marshalled sizes.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

            public static extern bool nordeTiaKeyBoard_Get_MCU_CMD_List(int index, ref nordeTia_MCU_CMD_List CMD_List);

            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern bool nordeTiaKeyBoard_Set_MCU(int index, nordeTiaEasyCalc_LEDParameter LEDParameter);

            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern bool nordeTiaKeyBoard_Set_VIA(nordeTiaLEDDevice_Buffer Device);
            /// <summary>
            /// Returns a raw int, which Get_ComMode casts to
            /// nordeTiaKeyBoard_get_current_mode_Command and caches.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern int nordeTiaKeyBoard_Get_COM_Mode(nordeTiaLEDDevice_Buffer Device);
            #endregion

        }
    }

}
