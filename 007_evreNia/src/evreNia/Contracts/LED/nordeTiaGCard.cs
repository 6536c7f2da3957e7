/*
 * Links the shared device logic to a native graphics-card library and adds card-only calls for
 * PMode, a fan-style effect, an AD check and firmware updates. The overridden hooks each forward
 * to one cdecl export of nordeTiaGCard.dll. SetPMode stores the flag in both device arrays and
 * then re-sends each device's current effect so the new flag reaches the card. The extra calls
 * index Device_Buffer by DeviceIndex, so Init must have run first.
 */
using System;
using System.Runtime.InteropServices;

namespace evreNia.Contracts.LED
{
    /// <summary>
    /// Graphics card family backed by nordeTiaGCard.dll, with extra card-specific calls.
    /// </summary>
    public partial class nordeTiaGCard : nordeTiaBaseDevice
    {
        internal nordeTiaGCard()
        {
        }

        protected override void Device_Init()
        {
            nordeTiaGCard_API.nordeTiaGCard_Init();
        }
        protected override void Device_UnInit()
        {
            nordeTiaGCard_API.nordeTiaGCard_UnInit();
        }

        protected override int Device_Get_Device_Count()
        {
            return nordeTiaGCard_API.nordeTiaGCard_Get_Device_Count();
        }
        protected override void Device_Get_Device_Info(int index, ref nordeTiaLEDDevice_Buffer Deviceinfo)
        {
            // Writes into Device_Buffer[index] directly and ignores Deviceinfo; Init passes that
            // same slot by ref.
            nordeTiaGCard_API.nordeTiaGCard_Get_Device_Info(index, ref Device_Buffer[index]);
        }

        protected override void Device_Set_DeviceCalc(
            nordeTiaLEDDevice_Buffer Device,
            nordeTiaEasyCalc_LEDParameter LEDParameter)
        {
            nordeTiaGCard_API.nordeTiaGCard_Set_DeviceCalc(Device, LEDParameter);
        }
        protected override void Device_Set_EasyCalc_Effects(nordeTiaLEDDevice_Buffer Device)
        {
            nordeTiaGCard_API.nordeTiaGCard_Set_EasyCalc(Device);
        }
        protected override void Device_Set_SpaceCalc_Effects(nordeTiaLEDDevice_Buffer Device)
        {
            nordeTiaGCard_API.nordeTiaGCard_Set_SpaceCalc(Device);
        }

        protected override void Device_Set_LEDTest(
            nordeTiaLEDDevice_Buffer Device,
            int ChannelIndex,
            int Index)
        {
            nordeTiaGCard_API.nordeTiaGCard_Set_LEDTest(Device, ChannelIndex, Index);
        }

        protected override void Device_SetFPS(int FPS)
        {
            nordeTiaGCard_API.nordeTiaGCard_Set_FPS(FPS);
        }

        //============
        //Extend API
        //============
        public void UnInit()
        {
            nordeTiaGCard_API.nordeTiaGCard_UnInit();
        }

        /// <summary>
        /// This one-argument overload marks the device as DeviceCalc but sends its buffer through
        /// the card library's EasyCalc export with no LED parameter, and it returns false. The
        /// two-argument Set_DeviceCalc in the base class is the one that calls the DeviceCalc hook.
        /// </summary>
        public bool Set_DeviceCalc(nordeTiaLEDDevice Device)
        {
            bool isEnabled = false;
            Device_List[Device.DeviceIndex].LEDCalcMode = nordeTiaLEDCalcMode.DeviceCalc;
            Device_Buffer[Device.DeviceIndex].LEDCalcMode = nordeTiaLEDCalcMode.DeviceCalc;
            nordeTiaGCard_API.nordeTiaGCard_Set_EasyCalc(Device_Buffer[Device.DeviceIndex]);
            return isEnabled;
        }

        public bool Set_ZaWaLuDuo(nordeTiaLEDDevice Device, RGB Color, UInt32 Bri, UInt32 FanBladeCount, int Dir, UInt32 Speed)
        {
            // The native bool result is discarded, so this method returns true whatever the card
            // reports.
            nordeTiaGCard_API.nordeTiaGCard_Set_ZaWaLuDuo(Device_Buffer[Device.DeviceIndex], Color, Bri, FanBladeCount, Dir, Speed);
            return true;
        }

        public bool Check_AD(nordeTiaLEDDevice Device)
        {
            // The check's native result is discarded as well; the method always returns true.
            nordeTiaGCard_API.nordeTiaGCard_Check_AD(Device_Buffer[Device.DeviceIndex]);
            return true;
        }
        /// <summary>
        /// Loops over Device_List.Length, which matches Device_Buffer after Init; both must be
        /// non-null or this throws.
        /// </summary>
        public void SetPMode(bool IsPMode)
        {
            for (int i = 0; i < Device_List.Length; i++)
            {
                Device_List[i].PMode = IsPMode;
                Device_Buffer[i].PMode = IsPMode;

                // Re-applies each device's stored mode so the new PMode is sent. DeviceCalc goes
                // to the one-argument overload above, because that is the only Set_DeviceCalc here
                // taking a single argument; None sends nothing.
                switch (Device_List[i].LEDCalcMode)
                {
                    case nordeTiaLEDCalcMode.None:
                        break;
                    case nordeTiaLEDCalcMode.DeviceCalc:
                        Set_DeviceCalc(Device_List[i]);
                        break;
                    case nordeTiaLEDCalcMode.EasyCalc:
                        Set_EasyCalc_Effects(Device_List[i]);
                        break;
                    case nordeTiaLEDCalcMode.SpaceCalc:
                        // The SpaceCalc path also copies the device's managed channels into the
                        // buffer before the native call.
                        Set_SpaceCalc_Effects(Device_List[i]);
                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// Returns the native result directly; the export's bool is marshalled as a 4-byte Win32
        /// BOOL by default.
        /// </summary>
        public bool Check_UpData()
        {
            return nordeTiaGCard_API.nordeTiaGCard_Check_UpData();
        }

        public bool FU_UpData()
        {
            return nordeTiaGCard_API.nordeTiaGCard_FW_UpData();
        }

        private class nordeTiaGCard_API
        {
            public const string DllPath = ".\\evreNia\\nordeTiaGCard.dll";
            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaGCard_UnInit();
            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaGCard_Init();

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern int nordeTiaGCard_Get_Device_Count();
            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaGCard_Get_Device_Info(
                int index,
                ref nordeTiaLEDDevice_Buffer Deviceinfo);

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaGCard_Set_DeviceCalc(
                nordeTiaLEDDevice_Buffer Device,
                nordeTiaEasyCalc_LEDParameter LEDParameter);

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaGCard_Set_EasyCalc(
                nordeTiaLEDDevice_Buffer Device);
            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaGCard_Set_SpaceCalc(
                nordeTiaLEDDevice_Buffer Device);

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaGCard_Set_FPS(int FPS);

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern int nordeTiaGCard_Get_FPS(int index);

            /// <summary>
            /// Bool returns from these exports are marshalled as 4-byte Win32 BOOL values by
            /// default.
            /// </summary>
            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool nordeTiaGCard_Check_AD(nordeTiaLEDDevice_Buffer Device);

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool nordeTiaGCard_Set_ZaWaLuDuo(nordeTiaLEDDevice_Buffer Device, RGB color, UInt32 bri, UInt32 fanBladeCount, int dir, UInt32 speed);

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool nordeTiaGCard_Stop();

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool nordeTiaGCard_Star();

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern void nordeTiaGCard_Set_LEDTest(
                nordeTiaLEDDevice_Buffer Device,
                int ChannelIndex,
                int Index);

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool nordeTiaGCard_Check_UpData();

            [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool nordeTiaGCard_FW_UpData();
        }
    }
}
