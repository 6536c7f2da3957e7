/*
 * Connects the base device flow to the controller box's native library, passing each override to a
 * Cdecl export in nordeTiaControlBox.dll. It also keeps a per-device record of the command mode
 * this object last sent. nordeTiaControlBox_Set_CMD is the only member that adds devices to that
 * record, always with 外接同步. Every later calc, effect or LED-test call resets an existing entry to
 * 彩虹流动 before it calls the DLL. nordeTiaControlBox_IsExternal reads only this record, so it
 * reflects calls made through this object and never queries the hardware.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace evreNia.Contracts.LED.nordeTiaLEDDevices
{
    /// <summary>
    /// iGame黄盒子相关接口类
    /// </summary>
    public class nordeTiaControlBox: nordeTiaBaseDevice
    {
        /// <summary>
        /// Keyed by device buffer, so lookups depend on that type's equality. A device appears here
        /// only after nordeTiaControlBox_Set_CMD; the other methods update existing entries but
        /// never insert new ones.
        /// </summary>
        private Dictionary<nordeTiaLEDDevice_Buffer, nordeTiaControlBox_Origin_CMD > nordeTiaControlBox_Origin_CMDs = 
            new Dictionary<nordeTiaLEDDevice_Buffer, nordeTiaControlBox_Origin_CMD>();
        internal nordeTiaControlBox()
        {

        }
        protected override void Device_Init()
        {
            nordeTiaControlBoxAPI.nordeTiaControlBox_Init();
        }
        protected override void Device_UnInit()
        {
            nordeTiaControlBoxAPI.nordeTiaControlBox_UnInit();
        }
        protected override int Device_Get_Device_Count()
        {
            return nordeTiaControlBoxAPI.nordeTiaControlBox_Get_Device_Count();
        }
        protected override void Device_Get_Device_Info(int index, ref nordeTiaLEDDevice_Buffer Deviceinfo)
        {
            // The native call fills the inherited Device_Buffer slot at index in place, so index
            // must lie within that array.
            nordeTiaControlBoxAPI.nordeTiaControlBox_Get_Device_Info(index, ref Device_Buffer[index]);
        }
        protected override void Device_Set_DeviceCalc(nordeTiaLEDDevice_Buffer Device, nordeTiaEasyCalc_LEDParameter LEDParameter)
        {
            // A device already recorded is switched back to 彩虹流动 before the new calc is sent, so
            // nordeTiaControlBox_IsExternal then returns false. A device with no entry stays
            // unrecorded.
            if (nordeTiaControlBox_Origin_CMDs.Keys.Contains(Device))
            {
                nordeTiaControlBox_Origin_CMDs[Device] = nordeTiaControlBox_Origin_CMD.彩虹流动;
            }
            nordeTiaControlBoxAPI.nordeTiaControlBox_Set_DeviceCalc(Device, LEDParameter);
        }

        protected override void Device_Set_EasyCalc_Effects(nordeTiaLEDDevice_Buffer Device)
        {
            // Same bookkeeping before a simple effect: an existing entry becomes 彩虹流动 and no entry
            // is added.
            if (nordeTiaControlBox_Origin_CMDs.Keys.Contains(Device))
            {
                nordeTiaControlBox_Origin_CMDs[Device] = nordeTiaControlBox_Origin_CMD.彩虹流动;
            }
            nordeTiaControlBoxAPI.nordeTiaControlBox_Set_EasyCalc(Device);
        }

        protected override void Device_Set_SpaceCalc_Effects(nordeTiaLEDDevice_Buffer Device)
        {
            // Same bookkeeping before a spatial effect, so a box that was set to external sync is
            // no longer reported as external.
            if (nordeTiaControlBox_Origin_CMDs.Keys.Contains(Device))
            {
                nordeTiaControlBox_Origin_CMDs[Device] = nordeTiaControlBox_Origin_CMD.彩虹流动;
            }
            nordeTiaControlBoxAPI.nordeTiaControlBox_Set_SpaceCalc(Device);
        }

        protected override void Device_Set_LEDTest(nordeTiaLEDDevice_Buffer Device, int ChannelIndex, int Index)
        {
            // An LED test also clears the 外接同步 record for a device that has one.
            if (nordeTiaControlBox_Origin_CMDs.Keys.Contains(Device))
            {
                nordeTiaControlBox_Origin_CMDs[Device] = nordeTiaControlBox_Origin_CMD.彩虹流动;
            }
            nordeTiaControlBoxAPI.nordeTiaControlBox_Set_LEDTest(Device, ChannelIndex, Index);
        }
        protected override void Device_SetFPS(int FPS)
        {
            nordeTiaControlBoxAPI.nordeTiaControlBox_Set_FPS(FPS);
        }
        /// <summary>
        /// 设置黄盒子相关模式
        /// </summary>
        /// <param name="Device">灯效设备</param>
        public void nordeTiaControlBox_Set_CMD(nordeTiaLEDDevice_Buffer Device)
        {
            // Inserts or updates the entry with 外接同步 before the native call. The DLL returns
            // nothing, so the record shows 外接同步 whatever the DLL does. The command sent is always
            // 外接同步.
            if (nordeTiaControlBox_Origin_CMDs.Keys.Contains(Device))
            {
                nordeTiaControlBox_Origin_CMDs[Device] = nordeTiaControlBox_Origin_CMD.外接同步;
            }
            else
            {
                nordeTiaControlBox_Origin_CMDs.Add(Device, nordeTiaControlBox_Origin_CMD.外接同步);
            }
            nordeTiaControlBoxAPI.nordeTiaControlBox_Set_CMD(Device, nordeTiaControlBox_Origin_CMD.外接同步);
        }
        /// <summary>
        /// 获取指定设备是否外接同步
        /// </summary>
        /// <param name="Device">灯效设备</param>
        /// <returns></returns>
        public bool nordeTiaControlBox_IsExternal(nordeTiaLEDDevice_Buffer Device)
        {
            // For example, after nordeTiaControlBox_Set_CMD(d) this returns true, and after a
            // following Device_Set_EasyCalc_Effects(d) it returns false. For a device never passed
            // to nordeTiaControlBox_Set_CMD, the key check short-circuits, so the indexer never
            // throws KeyNotFoundException.
            return nordeTiaControlBox_Origin_CMDs.Keys.Contains(Device)&& nordeTiaControlBox_Origin_CMDs[Device] == nordeTiaControlBox_Origin_CMD.外接同步;
        }
        /// <summary>
        /// 黄盒子开发功能类API
        /// </summary>
        private class nordeTiaControlBoxAPI
        {
            /// <summary>
            /// Every export in this class binds to this one relative DLL path with the Cdecl
            /// convention. If the file is missing, the first call into any of them throws
            /// DllNotFoundException.
            /// </summary>
            public const string DllPath = @".\evreNia\nordeTiaControlBox.dll";
            #region 黄盒子开发功能函数API
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaControlBox_UnInit();


            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaControlBox_Init();
            /// <summary>
            /// 获取设备数量
            /// </summary>
            /// <returns></returns>
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern int nordeTiaControlBox_Get_Device_Count();
            /// <summary>
            /// 获取指定设备信息
            /// </summary>
            /// <param name="index">设备索引</param>
            /// <param name="Deviceinfo">设备</param>
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaControlBox_Get_Device_Info(int index, ref nordeTiaLEDDevice_Buffer Deviceinfo);

            /// <summary>
            /// 设置指定设备灯效
            /// </summary>
            /// <param name="Device"></param>
            /// <param name="LEDParameter"></param>
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaControlBox_Set_DeviceCalc(nordeTiaLEDDevice_Buffer Device, nordeTiaEasyCalc_LEDParameter LEDParameter);

            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaControlBox_Set_EasyCalc(nordeTiaLEDDevice_Buffer Device);

            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaControlBox_Set_SpaceCalc(nordeTiaLEDDevice_Buffer Device);

            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaControlBox_Set_LEDTest(nordeTiaLEDDevice_Buffer Device, int ChannelIndex, int Index);
            /// <summary>
            /// 设置指定设备刷新率
            /// </summary>
            /// <param name="FPS"></param>
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaControlBox_Set_FPS(int FPS);
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern int nordeTiaControlBox_Get_FPS(int index);
            [System.Runtime.InteropServices.DllImport(DllPath, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void nordeTiaControlBox_Set_CMD(nordeTiaLEDDevice_Buffer Device,nordeTiaControlBox_Origin_CMD CMD);
            #endregion
        }

    }
}
