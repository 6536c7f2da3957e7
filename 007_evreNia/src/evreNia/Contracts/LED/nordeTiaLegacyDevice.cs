/*
 * The older per-family LED API that the LED services (029, 034) and the older app screens call:
 * DeviceList gives each family's devices as nordeTia*_Device values, and the overloads taking them
 * act on the matching device of Device_List; their point lists go onto the device's channels.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace evreNia.Contracts.LED
{
    public struct nordeTiaGCard_Device
    {
        public string DeviceID;
        public string DeviceName;
        public int DeviceIndex;
        public int DeviceLEDCount;
        public nordeTiaLEDCalcMode DeviceLEDMode;
        public nordeTiaSpaceCalc_PointList DevicePointList;
    }

    public struct nordeTiaDRAM_Device
    {
        public string DeviceID;
        public string DeviceName;
        public int DeviceIndex;
        public int DeviceLEDCount;
        public nordeTiaLEDCalcMode DeviceLEDMode;
        public nordeTiaSpaceCalc_PointList DevicePointList;
    }

    public struct nordeTiaMBoard_Device
    {
        public string DeviceID;
        public string DeviceName;
        public int DeviceIndex;
        public nordeTiaMBoard_LEDInfo DeviceLEDInfo;
        public nordeTiaLEDCalcMode DeviceLEDMode;
        public nordeTiaMBoard_PointList DevicePointList;
    }

    public struct nordeTiaMBoard_LEDInfo
    {
        public int All_LEDCount;
    }

    /// <summary>
    /// One point list per board header, in channel order.
    /// </summary>
    public struct nordeTiaMBoard_PointList
    {
        public nordeTiaSpaceCalc_PointList PointList_MBoard, PointList_12V_1, PointList_12V_2, PointList_5V_1, PointList_5V_2, PointList_5V_3;
    }

    public abstract partial class nordeTiaBaseDevice
    {
        /// <summary>
        /// The legacy view is rebuilt whenever Init has made a new Device_List, and kept otherwise,
        /// so callers can change its entries in place.
        /// </summary>
        protected T[] LegacyList<T>(ref T[] list, ref nordeTiaLEDDevice[] of, Func<nordeTiaLEDDevice, int, T> make)
        {
            if (of != Device_List)
            {
                of = Device_List;
                list = Device_List?.Select(make).ToArray();
            }
            return list;
        }

        protected static int LEDCount(nordeTiaLEDDevice Device) => Device.Channel.Sum(c => c.Length);

        protected bool Set_SpaceCalc_Effects(int index, params nordeTiaSpaceCalc_PointList[] lists)
        {
            for (int c = 0; c < lists.Length && c < Device_List[index].Channel.Length; c++)
            {
                Device_List[index].Channel[c].Length = lists[c].Length;
                Device_List[index].Channel[c].Points = lists[c].Points?.Select(p => new nordeTia_Point { X = p.X, Y = p.Y }).ToArray() ?? new nordeTia_Point[100];
            }
            return Set_SpaceCalc_Effects(Device_List[index]);
        }
    }

    public partial class nordeTiaGCard
    {
        private nordeTiaGCard_Device[] deviceList;
        private nordeTiaLEDDevice[] deviceListOf;
        public nordeTiaGCard_Device[] DeviceList => LegacyList(ref deviceList, ref deviceListOf, (d, i) => new nordeTiaGCard_Device { DeviceID = d.DeviceID, DeviceName = d.Name, DeviceIndex = i, DeviceLEDCount = LEDCount(d), DeviceLEDMode = d.LEDCalcMode });
        public int DeviceListCount => Device_Count;
        public bool Set_DeviceCalc_Effects(nordeTiaGCard_Device Device, nordeTiaEasyCalc_LEDParameter LEDParameter) => Set_DeviceCalc(Device_List[Device.DeviceIndex], LEDParameter);
        public bool Set_EasyCalc_Effects(nordeTiaGCard_Device Device) => Set_EasyCalc_Effects(Device_List[Device.DeviceIndex]);
        public bool Set_SpaceCalc_Effects(nordeTiaGCard_Device Device) => Set_SpaceCalc_Effects(Device.DeviceIndex, Device.DevicePointList);
        public bool Set_DeviceLEDTest(nordeTiaGCard_Device Device, int Index) => Set_LEDTest(Device_List[Device.DeviceIndex], 0, Index);
        public bool Check_AD(nordeTiaGCard_Device Device) => Check_AD(Device_List[Device.DeviceIndex]);
        public bool Set_ZaWaLuDuo(nordeTiaGCard_Device Device, RGB Color, UInt32 Bri, UInt32 FanBladeCount, int Dir, UInt32 Speed) => Set_ZaWaLuDuo(Device_List[Device.DeviceIndex], Color, Bri, FanBladeCount, Dir, Speed);

        /// <summary>
        /// SetPMode for one card: the flag is set, then the card's current mode is applied again.
        /// </summary>
        public void Set_PerformanceMode(nordeTiaGCard_Device Device, nordeTiaLEDPerformanceMode Mode)
        {
            int i = Device.DeviceIndex;
            Device_List[i].PMode = Device_Buffer[i].PMode = Mode == nordeTiaLEDPerformanceMode.PerformanceMode;
            switch (Device_List[i].LEDCalcMode)
            {
                case nordeTiaLEDCalcMode.DeviceCalc: Set_DeviceCalc(Device_List[i]); break;
                case nordeTiaLEDCalcMode.EasyCalc: Set_EasyCalc_Effects(Device_List[i]); break;
                case nordeTiaLEDCalcMode.SpaceCalc: Set_SpaceCalc_Effects(Device_List[i]); break;
            }
        }
    }

    public partial class nordeTiaDRAM
    {
        private nordeTiaDRAM_Device[] deviceList;
        private nordeTiaLEDDevice[] deviceListOf;
        public nordeTiaDRAM_Device[] DeviceList => LegacyList(ref deviceList, ref deviceListOf, (d, i) => new nordeTiaDRAM_Device { DeviceID = d.DeviceID, DeviceName = d.Name, DeviceIndex = i, DeviceLEDCount = LEDCount(d), DeviceLEDMode = d.LEDCalcMode });
        public int DeviceListCount => Device_Count;
        public bool Set_DeviceCalc_Effects(nordeTiaDRAM_Device Device, nordeTiaEasyCalc_LEDParameter LEDParameter) => Set_DeviceCalc(Device_List[Device.DeviceIndex], LEDParameter);
        public bool Set_EasyCalc_Effects(nordeTiaDRAM_Device Device) => Set_EasyCalc_Effects(Device_List[Device.DeviceIndex]);
        public bool Set_SpaceCalc_Effects(nordeTiaDRAM_Device Device) => Set_SpaceCalc_Effects(Device.DeviceIndex, Device.DevicePointList);
        public bool Set_DeviceLEDTest(nordeTiaDRAM_Device Device, int Index) => Set_LEDTest(Device_List[Device.DeviceIndex], 0, Index);
    }

    public partial class nordeTiaMBoard
    {
        private nordeTiaMBoard_Device[] deviceList;
        private nordeTiaLEDDevice[] deviceListOf;
        public nordeTiaMBoard_Device[] DeviceList => LegacyList(ref deviceList, ref deviceListOf, (d, i) => new nordeTiaMBoard_Device { DeviceID = d.DeviceID, DeviceName = d.Name, DeviceIndex = i, DeviceLEDInfo = new nordeTiaMBoard_LEDInfo { All_LEDCount = LEDCount(d) }, DeviceLEDMode = d.LEDCalcMode });
        public int DeviceListCount => Device_Count;
        public bool Set_DeviceCalc_Effects(nordeTiaMBoard_Device Device, nordeTiaEasyCalc_LEDParameter LEDParameter) => Set_DeviceCalc(Device_List[Device.DeviceIndex], LEDParameter);
        public bool Set_EasyCalc_Effects(nordeTiaMBoard_Device Device) => Set_EasyCalc_Effects(Device_List[Device.DeviceIndex]);
        public bool Set_DeviceLEDTest(nordeTiaMBoard_Device Device, int ChannelIndex, int Index) => Set_LEDTest(Device_List[Device.DeviceIndex], ChannelIndex, Index);
        public bool Set_SpaceCalc_Effects(nordeTiaMBoard_Device Device)
        {
            var p = Device.DevicePointList;
            return Set_SpaceCalc_Effects(Device.DeviceIndex, p.PointList_MBoard, p.PointList_12V_1, p.PointList_12V_2, p.PointList_5V_1, p.PointList_5V_2, p.PointList_5V_3);
        }
    }

    /// <summary>
    /// The effect engine's calls under their older class name, with the frame-rate call and an
    /// effect call that reports success like nordeTiaEasyCalc.Set_Effects.
    /// </summary>
    public class nordeTiaEasyCalc_API : nordeTiaEasyCalcAPI
    {
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaEasyCalc_Set_FPS(int FPS);

        public static new bool nordeTiaEasyCalc_Calc_Effects(nordeTiaEasyCalc_LEDParameter Param) => nordeTiaEasyCalc.Set_Effects(Param);
    }

    public static class nordeTiaGCard_API
    {
        [DllImport(".\\evreNia\\nordeTiaGCard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaGCard_Set_FPS(int FPS);
        [DllImport(".\\evreNia\\nordeTiaGCard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nordeTiaGCard_Stop();
        [DllImport(".\\evreNia\\nordeTiaGCard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nordeTiaGCard_Star();
    }

    public static class nordeTiaMBoard_API
    {
        [DllImport(@".\evreNia\nordeTiaMBoard.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaMBoard_Set_FPS(int FPS);
    }

    public static class nordeTiaDRAM_API
    {
        [DllImport(".\\evreNia\\nordeTiaDRAM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void nordeTiaDRAM_Set_FPS(int FPS);
    }
}
