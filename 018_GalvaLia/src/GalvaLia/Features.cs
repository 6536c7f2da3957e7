/*
 * Wraps a notebook's firmware and OS hardware controls in one static class. Most features put a
 * command byte first in a request buffer, send it through InsydeDriver's WMI calls, and read flags
 * or values back from fixed response offsets. InitFeatureList must run first: it fills the cached
 * capability buffers (featureData, fanWmi13Data and the fan tables) that many IsSupport and
 * fan-duty methods read without querying again. UpdateFanInfo must run before the temperature and
 * fan-speed getters, which read WMIData13. Custom fan curves are parsed from 112-byte records into
 * FanInfo objects, edited, serialized and written back in pairs. The remaining features use Win32
 * directly: synthesized key events, key state, the registry, and SetupAPI/CfgMgr32 device
 * enumeration that enables or disables a device on a background thread.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;
using System.Threading;

namespace GalvaLia
{
    public static class Features
    {
        [DllImport("GarneliaDCHU.dll", EntryPoint = "GetProductID_PCI")]
        public extern static int GetProductID_PCI();
        /// <summary>
        /// keybd_event synthesizes the key presses for the touchpad chord and the lock-key toggles;
        /// in dwFlags, 0x2 marks a key release and 0x1 an extended key, which is how the callers
        /// below build press-then-release pairs.
        /// </summary>
        [DllImport("user32.dll")]
        static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, int dwExtraInfo);

        /// <summary>
        /// The per-key exports use the cdecl convention, so these declarations must keep
        /// CallingConvention.Cdecl; the platform default would mismatch stack cleanup in a 32-bit
        /// process.
        /// </summary>
        [DllImport("GarneliaPerkeyApi.dll", EntryPoint = "InitPerkeyIo", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr InitPerkeyIo();
        [DllImport("GarneliaPerkeyApi.dll", EntryPoint = "SetLEDStatus", CallingConvention = CallingConvention.Cdecl)]
        public extern static void SetLEDStatus(byte cmd, byte data0, byte data1, byte data2, byte data3);
        /// <summary>
        /// Fills the caller's array with up to size bytes for the given command and type;
        /// GetPerkeyLayoutInfo calls it with command 0x11, type 0x01 and a one-byte buffer.
        /// </summary>
        [DllImport("GarneliaPerkeyApi.dll", EntryPoint = "GetLedData", CallingConvention = CallingConvention.Cdecl)]
        public extern static int GetLedData(byte cmd, byte type, byte[] arr, byte size);

        //For AirplaneMode
        [DllImport("GarneliaAirplanemodehid.dll", EntryPoint = "SetAirplaneMode")]
        static extern bool SetAirplaneMode(int isOn);

        //For NumLock & CapsLock & ScrollLock
        [DllImport("user32.dll")]
        private static extern short GetKeyState(int nVirtKey);

        //For video BIOS relative
        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr SetupDiGetClassDevsW([In] ref Guid ClassGuid, [In][MarshalAs(UnmanagedType.LPWStr)] string Enumerator, IntPtr hwndParent, uint Flags);
        /// <summary>
        /// The property buffer is caller-allocated unmanaged memory, and RequiredSize receives the
        /// byte count the property needs, which the managed wrapper of the same name uses to size
        /// its copy.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetupDiGetDeviceRegistryPropertyW(IntPtr DeviceInfoSet, [In] ref DeviceInfoData DeviceInfoData, uint Property, out UInt32 PropertyRegDataType, IntPtr PropertyBuffer, uint PropertyBufferSize, [In][Out] ref uint RequiredSize);
        /// <summary>
        /// Returns false once MemberIndex passes the last device; NVPCF_DisableEnable detects the
        /// end by the last Win32 error, IsNVIDIAVGAExistInDeviceManager by this return value.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet, uint MemberIndex, out DeviceInfoData DeviceInfoData);

        /// <summary>
        /// Both take the devInst handle from DeviceInfoData and return a CONFIGRET code where 0
        /// means success; the thread procedures below do not check it.
        /// </summary>
        [DllImport("CfgMgr32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern Int32 CM_Enable_DevNode(UInt32 dnDevInst, UInt32 ulFlags);
        [DllImport("CfgMgr32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern Int32 CM_Disable_DevNode(UInt32 dnDevInst, UInt32 ulFlags);

        /// <summary>
        /// Status and ProblemNumber are output values; NVPCF_DisableEnable uses only the return
        /// code and skips any device whose status cannot be read.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern Int32 CM_Get_DevNode_Status(ref int Status, ref int ProblemNumber, UInt32 dnDevInst, Int32 ulFlags);
        /// <summary>
        /// Each list from SetupDiGetClassDevsW is released through this in a finally block, so the
        /// handle is freed even when enumeration throws.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

        /// <summary>
        /// Managed mirror of the SetupAPI device info record; field order and types must match the
        /// native layout, and cbSize has to be set to Marshal.SizeOf of this struct before it is
        /// passed to SetupDiEnumDeviceInfo.
        /// </summary>
        private struct DeviceInfoData
        {
            public uint cbSize;
            public Guid classGuid;
            /// <summary>
            /// Device instance handle that is passed to the CfgMgr32 calls and, boxed, to the
            /// enable and disable thread procedures.
            /// </summary>
            public uint devInst;
            public IntPtr reserved;
        }

        #region private variables

        //For WMIHardware
        static byte[] featureData = new byte[256];
        /// <summary>
        /// Fan module presence bits from OEMFanModuleType: bit 0 or 1 causes table 0x28 (CPU and
        /// VGA records) to be read, bit 2 or 3 table 0x2A (Fan3 and Fan4 records).
        /// </summary>
        static byte featureData01 = 0;

        /// <summary>
        /// Raw response of table request 0x28: the CPU record starts at offset 0 and the VGA record
        /// at 128, which is why the duty getters read the maximum RPM from bytes 10-11 and 138-139.
        /// </summary>
        static byte[] Fan1ModuleData = new byte[256];
        /// <summary>
        /// Raw response of table request 0x2A, with the Fan3 and Fan4 records at the same two
        /// offsets.
        /// </summary>
        static byte[] Fan3ModuleData = new byte[256];
        /// <summary>
        /// Copy of WMI package 13 taken during InitFeatureList; byte 50 holds the OEM fan module
        /// bits and the GPU switch support bit.
        /// </summary>
        static byte[] fanWmi13Data = new byte[256];
        /// <summary>
        /// Sensor snapshot refilled by UpdateFanInfo; it is zero-filled until the first refresh, so
        /// readings derived from it start at 0, and the CPU temperature at -1 because its curve
        /// subtracts 1 from a raw 0.
        /// </summary>
        static byte[] WMIData13 = new byte[256];

        /// <summary>
        /// WMI_fan_number selects package 12, read by UpdateFanInfo and GetFanModeEx; WMI23_number
        /// selects package 13, read once in InitFeatureList.
        /// </summary>
        static int WMI_fan_number = 12;
        static int WMI23_number = 13;

        /// <summary>
        /// One 112-byte fan record per module, copied in by GetFanModuleAttribute and then edited
        /// in place by Write3_4FanModuleEx before being placed into a write request.
        /// </summary>
        static byte[] Fan1Init_Cmd = new byte[256];
        static byte[] Fan2Init_Cmd = new byte[256];
        static byte[] Fan3Init_Cmd = new byte[256];
        static byte[] Fan4Init_Cmd = new byte[256];

        /// <summary>
        /// Parsed fan records for the four modules; SetCustomFanMode replaces all four on every
        /// call, so they reflect the latest firmware read plus that call's edits.
        /// </summary>
        static FanInfo fanInfo0 = new FanInfo();
        static FanInfo fanInfo1 = new FanInfo();
        static FanInfo fanInfo2 = new FanInfo();
        static FanInfo fanInfo3 = new FanInfo();

        //For NumLock & CapsLock & ScrollLock
        private static int VK_SCROLL = 0x91, VK_NUMLOCK = 0x90, VK_CAPITAL = 0x14;

        /// <summary>
        /// Device class GUID that NVPCF_DisableEnable compares each enumerated device against
        /// before reading its property text.
        /// </summary>
        static Guid FormatGuid = new Guid("745a17a0-74d3-11d0-b6fe-00a0c90f57da");
        #endregion

        #region All features enum
        /// <summary>
        /// Alias members share values, so PerKey, Perkey, PerkeyMode and Perkey4Zones all equal
        /// Perkey_KB (3) and compare equal; Enum.ToString on such a value may return any of the
        /// alias names. MultiZone_LightBar is 5 and Topbar is set to 6 explicitly.
        /// </summary>
        public enum LEDKeyboardType
        {
            Unknown,
            White_KB,
            Color15_KB,
            Perkey_KB,
            MultiZone,
            MultiZone_LightBar,
            Undefined = Unknown,
            White = White_KB,
            SimpleColor = Color15_KB,
            Simple15 = Color15_KB,
            Fifteen_Colors = Color15_KB,
            PerKey = Perkey_KB,
            Perkey = Perkey_KB,
            PerkeyMode = Perkey_KB,
            Perkey4Zones = Perkey_KB,
            Multizone = MultiZone,
            MultiZone_LightBarLight = MultiZone_LightBar,
            Topbar = 6
        }

        /// <summary>
        /// Values start at 1 and map to bytes 0, 1 and 2 of the 0x18 response in
        /// IsSupportKeyboardSettings and SetKeyboardSettings.
        /// </summary>
        public enum KeyboardSettingType
        {
            FnLock = 1,
            WinKey = 2,
            Win_Fn_Switch = 3
        }

        public enum Fan_module
        {
            CPU = 0,
            VGA = 1,
            Fan3 = 2,
            Fan4 = 3
        }
        /// <summary>
        /// Sent unchanged as situational mode codes with SetWMI(0x79, 0x19, ...); SetTurboFan adds
        /// 0x40 to Performance, giving 0x42.
        /// </summary>
        public enum SituationalMode
        {
            Quiet = 0,
            Power_Saving = 1,
            Performance = 2,
            Entertainment = 3
        }

        /// <summary>
        /// These values are not sent as they are: SetColorfulSituationalMode translates Rage to
        /// 0x42, Hyper to 0x02, Entertainment to 0x03 and Quiet to 0x00, and the aliases resolve to
        /// those same four members.
        /// </summary>
        public enum SituationalModeEx
        {
            Quiet = 0,
            Rage = 1,
            Hyper = 2,
            Entertainment = 3,
            PowerSavingMode = Quiet,
            Performance1Mode = Hyper,
            Performance2Mode = Rage,
            EntertainmentMode = Entertainment
        }

        /// <summary>
        /// SetFanMode sends Auto and Maximum as their numeric values but maps Custom to firmware
        /// code 6.
        /// </summary>
        public enum FanMode
        {
            Auto = 0,
            Maximum = 1,
            Custom = 2,
        }

        /// <summary>
        /// Turbo is accepted only together with SituationalModeEx.Rage; Unknown matches no branch
        /// in SetColorfulSituationalMode and yields -3.
        /// </summary>
        public enum FanModeEx
        {
            Auto = 0,
            Maximum = 1,
            Custom = 2,
            Turbo = 3,
            Unknown = -1
        }
        /// <summary>
        /// Input for the Custom fan mode of SetColorfulSituationalMode: Fan1 is written as fan ID 0
        /// and Fan2 as ID 1.
        /// </summary>
        public class CustomFanTables
        {
            public CustomFanTable Fan1 = new CustomFanTable();
            public CustomFanTable Fan2 = new CustomFanTable();
        }
        /// <summary>
        /// Ten temperature thresholds and ten speed percentages, one pair per curve level;
        /// SetCustomFanMode reads exactly the first ten of each array.
        /// </summary>
        public class CustomFanTable
        {
            public byte[] temp = new byte[10];
            public byte[] speed = new byte[10];
        }

        /// <summary>
        /// random is 0 and staticMode is 1, so the numeric order differs from the listed order; the
        /// capitalized members are aliases of the lowercase ones.
        /// </summary>
        public enum ZoneKBEffect
        {
            staticMode = 0x01,
            random = 0x00,
            breathe = 0x02,
            Cycle = 0x03,
            wave = 0x04,
            Dance = 0x05,
            Tempo = 0x06,
            blink = 0x07,
            Random = random,
            Breathe = breathe,
            Wave = wave,
            Blink = blink,
            // No zone-keyboard EC effect exists for these: SetMultiZoneKeyboardEffect sends nothing for them.
            Snake = 0x08,
            Ripple = 0x09,
            Scan = 0x0A,
            Fade_in_and_out = 0x0B
        }

        /// <summary>
        /// Values 1-4 are enum codes, while the firmware reports support as bits 0-3 of the 0x15
        /// response; IsSupportGPUStatus maps each value to its bit.
        /// </summary>
        public enum GPUStatusType
        {
            Unknown = 0,
            iGPU_Only = 1,
            dGPU_Only = 2,
            MSHybrid = 3,
            DDS = 4,
            FORCE_INTEGRATED = iGPU_Only,
            FORCE_DISCRETE = dGPU_Only,
            OPTIMUS_DISCRETE = MSHybrid,
            LINEAR_DISCRETE = DDS
        }

        /// <summary>
        /// Numbered from 1 with its own ordering, so its values do not line up with ZoneKBEffect's
        /// codes for the same effect names.
        /// </summary>
        public enum EffectMode
        {
            Wave = 1,
            Breathe = 2,
            Scan = 3,
            Blink = 4,
            Random = 5,
            Ripple = 6,
            Snake = 7,
            Fn = 8,
            Fade_in_and_out = 9,
        }

        public enum BreatheMode
        {
            Random = 0,
            Custom = 1,
            Default = Random
        }

        public enum BlinkMode
        {
            Random = 0,
            Custom = 1,
            Default = Random
        }

        public enum RippleMode
        {
            Random = 0,
            Custom = 1,
            Default = Random
        }

        public enum FadeInAndOutMode
        {
            Random,
            Custom,
            Default = Random
        }

        #region Light bar enum

        /// <summary>
        /// Color indexes start at 1, whereas LightBarEffectMode values start at STATIC = 0.
        /// </summary>
        public enum LightBarColor
        {
            RED = 1,
            YELLOW = 2,
            CHARTREUSE = 3,
            LIME = 4,
            AQUA = 5,
            BLUE = 6,
            VIOLET = 7,

        }
        public enum LightBarEffectMode
        {
            STATIC = 0,
            BREATHE = 1,
            WAVE = 2,
            RANDOM = 3,
            SCAN = 4,
            COLOR_WAVE = 5,
        }
        #endregion

        #endregion

        #region All features method

        /// <summary>
        /// Makes sure the two custom event logs exist by registering a source into each log that is
        /// missing. EventLog.CreateEventSource needs administrative rights, and an exception from
        /// the first registration skips the second.
        /// </summary>
        public static void CheckEventLog()
        {
            ///Create EventLog for log wmi fail event
            EventLog elog = new EventLog();
            elog.Source = "Galvalia";
            elog.Log = "Galvalia_debug";
            // Existence is checked by log name, not by source name, before the source is
            // registered into that log.
            if (EventLog.Exists(elog.Log) == false)
            {
                EventLog.CreateEventSource(elog.Source, elog.Log);
            }
            elog.EnableRaisingEvents = true;

            EventLog rlog = new EventLog();
            rlog.Source = "WmiRetry";
            rlog.Log = "WmiRetry_debug";
            if (EventLog.Exists(rlog.Log) == false)
            {
                EventLog.CreateEventSource(rlog.Source, rlog.Log);
            }
            rlog.EnableRaisingEvents = true;
            elog.Dispose();
            rlog.Dispose();
        }

        #region Init
        /// <summary>
        /// Order matters: featureData and fanWmi13Data must be loaded before OEMFanModuleType reads
        /// them, and its result decides which fan tables are read afterwards.
        /// </summary>
        public static void InitFeatureList()
        {

            // Package 0x08 fills featureData, the capability bitmap that IsSupportGalvaLia,
            // IsSupportGPUSwitch, the fan duty getters and others test without reading it again.
            byte[] requestData = new byte[1];
            requestData[0] = 0x08;
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref featureData);
            // Package 13 is kept both in Global.DataWmi13 and in fanWmi13Data, which the checks in
            // this class read.
            Global.DataWmi13 = InsydeDriver.GetWMIPackage(WMI23_number);
            fanWmi13Data = Global.DataWmi13;

            LightBar_2();

            // Bit 5 of byte 23 can only set Global.Logo_ACover_zone; a 0 bit leaves the flag as it
            // was.
            if (((featureData[23] >> 5) & 0x01) == 0x01)
            {
                Global.Logo_ACover_zone = true;
            }

            // Bit 7 of byte 23 is the same bit IsSupportLightBar tests; when it is set, the
            // current light bar state is cached through LightBar_1.
            if (((featureData[23] >> 7) & 0x01) == 0x01)
            {
                Global.LightBar_new2025 = true;
                LightBar_1();
            }
            // Example: if featureData[20] is 0x10, bit 4 is set and featureData01 becomes
            // fanWmi13Data[50]; if it is 0x00, featureData01 is 0 and neither fan table is read.
            featureData01 = OEMFanModuleType(featureData[20]);

            // Bits 0 and 1 select the first fan table (CPU and VGA records), bits 2 and 3 the
            // second (Fan3 and Fan4 records).
            if (((featureData01 >> 0) & 0x01) == 0x01 || ((featureData01 >> 1) & 0x01) == 0x01)
            {
                initFanArrayData();
            }
            if (((featureData01 >> 2) & 0x01) == 0x01 || ((featureData01 >> 3) & 0x01) == 0x01)
            {
                initFan3_4_Data();
            }
            // The boolean result is discarded; the call matters for its side effects, the SetH2RAM
            // write and the event log entries.
            GetX58LightBarStatus_2025();
            InsydeDriver.GetWMI(0x46);
        }

        /// <summary>
        /// Reads request 0x3C and caches the raw first byte as Global.LightBar_status;
        /// GetX58LightBarStatus sends the same request but treats only 0x01 as on.
        /// </summary>
        static void LightBar_1()
        {
            byte[] requestData = new byte[1];
            byte[] responseData = new byte[1];
            requestData[0] = 0x3C;
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
            Global.LightBar_status = responseData[0];
        }


        /// <summary>
        /// Compares what the firmware reports with what the OS sees: bit 4 of WMI 0x60 set means
        /// the firmware did not find the light bar device. If HID.DeviceControl finds the device
        /// while that bit is set, SetH2RAM is written and false returned; found with the bit clear
        /// returns true; not found returns false whatever the firmware reports.
        /// </summary>
        static bool GetX58LightBarStatus_2025()
        {
            bool hadFoundI2cHid = true;
            int ret = InsydeDriver.GetWMI(0x60);
            if (((ret >> 4) & 0x01) == 1)
            {
                hadFoundI2cHid = false;
            }
            else
            {
                hadFoundI2cHid = true;
            }
            HID.DeviceControl temp_dev = new HID.DeviceControl();
            bool isFoundI2CHID = temp_dev.FoundI2CHID();
            
            if (isFoundI2CHID)
            {
                if (hadFoundI2cHid == false)
                {
                    InsydeDriver.SetH2RAM(0xDB, 0x04, 0x04);
                    EventLogWriter.WriteEventLog("EC didn't found light bar usb hid device Sucess trigger resetusb 1");
                    return false;
                }
                EventLogWriter.WriteEventLog("EC did found light bar usb hid device result:");
                return hadFoundI2cHid;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads package 0x03 into a 256-byte buffer because offset 238 is needed; bit 0 there
        /// turns Global.IsSupportFnLockHotkey on, and nothing here turns it off.
        /// </summary>
        static void LightBar_2()
        {
            byte[] requestData = new byte[1];
            byte[] responseData = new byte[256];
            requestData[0] = 0x03;
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
            if (((responseData[238] >> 0) & 0x01) == 0x01)
            {
                Global.IsSupportFnLockHotkey = true;
            }
        }

        /// <summary>
        /// Loads the first fan table into Fan1ModuleData; the duty getters call it again whenever
        /// the cached maximum RPM reads as 0 or 0xFFFF.
        /// </summary>
        static void initFanArrayData()
        {
            byte[] requestData = new byte[1];

            requestData[0] = 0x28;
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref Fan1ModuleData);
        }

        /// <summary>
        /// Loads the Fan3/Fan4 table into Fan3ModuleData.
        /// </summary>
        static void initFan3_4_Data()
        {
            byte[] requestData = new byte[1];

            requestData[0] = 0x2A;
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref Fan3ModuleData);
        }

        /// <summary>
        /// Returns the OEM fan module bits only when bit 4 of the given feature byte is set.
        /// fanWmi13Data must already hold package 13, otherwise the zero-filled array yields 0.
        /// </summary>
        static byte OEMFanModuleType(byte ModuleType)
        {
            if (((ModuleType >> 4) & 0x01) == 1)
            {
                return fanWmi13Data[50];
            }
            return 0;
        }
        #endregion

        //Check whether support SDK or not
        public static bool IsSupportGalvaLia()
        {
            // Any nonzero byte in the cached feature bitmap counts as support, so a call before
            // InitFeatureList returns false.
            foreach (var n in featureData)
            {
                if(n !=0)
                {
                    return true;
                }
            }
            return false;
        }

        #region GetTouchPadStatus

        /// <summary>
        /// Sleeps 100 ms, then reports the touchpad as on only when AAPThresholdAlpha under the
        /// current user's PrecisionTouchPad key equals 1. A missing key returns false, and a
        /// missing value converts from null to 0, which also returns false.
        /// </summary>
        public static bool GetTouchPadStatus()
        {
            System.Threading.Thread.Sleep(100);
            RegistryKey _hklm;
            int h1;

            _hklm = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\PrecisionTouchPad");
            if (_hklm == null)
            {
                Console.WriteLine(@"Software\Microsoft\Windows\CurrentVersion\PrecisionTouchPad Key Not Present.");
                return false;
            }
            h1 = Convert.ToInt32(_hklm.GetValue("AAPThresholdAlpha"));
            _hklm.Close();
            if (h1 == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region SetTouchPadStatus
        /// <summary>
        /// Reads the same registry value and sends the toggle chord only when the current state
        /// differs from the request: with AAPThresholdAlpha 1 and isOn false the chord is sent
        /// once, with 1 and isOn true nothing is sent. A value other than 0 or 1 never leads to a
        /// chord.
        /// </summary>
        public static void SetTouchPadStatus(bool isOn)
        {
            RegistryKey _hklm;
            int AAPThresholdAlpha;
            _hklm = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\PrecisionTouchPad");
            if (_hklm == null)
            {
                Console.WriteLine(@"Software\Microsoft\Windows\CurrentVersion\PrecisionTouchPad Key Not Present.");
                return;
            }
            AAPThresholdAlpha = Convert.ToInt32(_hklm.GetValue("AAPThresholdAlpha"));
            _hklm.Close();

            if (!isOn)
            {
                if (AAPThresholdAlpha == 1)
                {
                    setTouchPad(0);
                }
            }

            if (isOn)
            {
                if (AAPThresholdAlpha == 0)
                {
                    setTouchPad(1);
                }
            }
        }

        /// <summary>
        /// Presses Ctrl, Win and F24 in that order, then releases them with the key-up flag 0x2;
        /// the same chord is sent for either value, so SetTouchPadStatus's state check decides when
        /// it is sent.
        /// </summary>
        private static void setTouchPad(int value)
        {
            keybd_event(0x11, 0, 0, 0); //VK_CONTROL
            keybd_event(0x5B, 0, 0, 0); //VK_LWIN
            keybd_event(0x87, 0, 0, 0); //VK_F24
            keybd_event(0x11, 0, 0x2, 0); //VK_CONTROL
            keybd_event(0x5B, 0, 0x2, 0); //VK_LWIN
            keybd_event(0x87, 0, 0x2, 0); //VK_F24
        }

        #endregion

        #region Get/SetCCD

        /// <summary>
        /// Writes the setting twice: its four little-endian bytes through SetAPPData with command
        /// 0x01, sub-command 0x06 and size 1, then the whole value through SetWMI 0x22. It returns
        /// 1 whatever those calls did.
        /// </summary>
        public static int SetCCD(int value)
        {
            byte[] byteData = BitConverter.GetBytes(value);
            InsydeDriver.SetAPPData(0x01, 0x06, 0x1, byteData);
            InsydeDriver.SetWMI(0x22, (uint)value);
            return 1;
        }

        /// <summary>
        /// Reads one byte back through GetAPPData with the same 0x01/0x06 pair that SetCCD writes;
        /// any exception, including indexing into an empty result, is written to the console and
        /// reported as 0.
        /// </summary>
        public static int GetCCD()
        {
            int number;
            int app_cmd = 1;
            int app_Rcmd = 0x6;
            int app_Rsize = 1;

            try
            {
                byte[] data = InsydeDriver.GetAPPData(app_cmd, app_Rcmd, app_Rsize);
                number = data[0];
            }
            catch (Exception e)
            {
                Console.WriteLine("CCD failed:" + e.Message);
                number = 0;
            }
            return number;
        }

        #endregion

        #region Support powerSavingMode
        /// <summary>
        /// Support is assumed unless the low nibble of featureData[17] is nonzero and bit 7 is set:
        /// 0x81 gives false, while 0x80 gives true because its low nibble is 0. With featureData
        /// still zero-filled the answer is true.
        /// </summary>
        public static bool IsSupportPowerSavingMode()
        {
            if ((featureData[17] & 0x0F) != 0)
            {
                if (((featureData[17] >> 7) & 0x01) == 1)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Reads the four-byte 0x18 response on every call; a nonzero byte 0, 1 or 2 means FnLock,
        /// WinKey or Win_Fn_Switch is supported. An undefined enum value is written to the console
        /// and returns false.
        /// </summary>
        public static bool IsSupportKeyboardSettings(KeyboardSettingType type)
        {
            byte[] requestData = new byte[1];
            byte[] responseData = new byte[4];
            requestData[0] = 0x18;
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
            switch (type)
            {
                case KeyboardSettingType.FnLock:
                    if (responseData[0] != 0)
                    {
                        return true;
                    }
                    break;
                case KeyboardSettingType.WinKey:
                    if (responseData[1] != 0)
                    {
                        return true;
                    }
                    break;
                case KeyboardSettingType.Win_Fn_Switch:
                    if (responseData[2] != 0)
                    {
                        return true;
                    }
                    break;
                default:
                    Console.WriteLine("No data type" + type.ToString());
                    break;
            }
            return false;
        }

        /// <summary>
        /// Read-modify-write: the current 0x18 bytes are fetched first so that the two settings not
        /// being changed go back unchanged in the 0x19 request.
        /// </summary>
        public static void SetKeyboardSettings(KeyboardSettingType type, bool isEnable)
        {
            byte[] requestData = new byte[1];
            byte[] temp = new byte[4];
            requestData[0] = 0x18;
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref temp);
            switch (type)
            {
                // Enable is written as 0x01 and disable as 0x02; 0 is never sent for off.
                case KeyboardSettingType.FnLock:
                    {
                        if (isEnable)
                        {
                            temp[0] = 0x01;
                        }
                        else
                        {
                            temp[0] = 0x02;
                        }
                    }
                    break;
                case KeyboardSettingType.WinKey:
                    {
                        if (isEnable)
                        {
                            temp[1] = 0x01;
                        }
                        else
                        {
                            temp[1] = 0x02;
                        }
                    }
                    break;
                case KeyboardSettingType.Win_Fn_Switch:
                    {
                        if (isEnable)
                        {
                            temp[2] = 0x01;
                        }
                        else
                        {
                            temp[2] = 0x02;
                        }
                    }
                    break;
                // An undefined type returns before anything is written.
                default:
                    Console.WriteLine("No data type" + type.ToString());
                    return;
            }
            // Request 0x19 carries the three setting bytes at positions 1-3, and position 4 stays
            // 0.
            requestData = new byte[5];
            requestData[0] = 0x19;
            requestData[1] = temp[0];
            requestData[2] = temp[1];
            requestData[3] = temp[2];
            byte[] responseData = new byte[4];
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
        }


        #region GPU Switch
        ///Support GPU Switch or not
        public static bool IsSupportGPUSwitch()
        {
            // Both bits must be set: bit 0 of featureData[18] and bit 1 of fanWmi13Data[50], each
            // cached by InitFeatureList, so the result is false before initialization.
            if (((featureData[18] & 0x01) == 0x01) && (((fanWmi13Data[50] >> 1) & 0x01) == 0x01))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        //GPU status
        /*
    *bit0~3	GPU setting(read only)
    *			bit0=1 => iGPU only (0001)
    *			bit1=1 => dGPU only (0010)
    *			bit2=1 => MS Hybrid(0100)
    *			bit3=1 => DDS (1000)
    */

        public static void UpdateFanInfo()
        {
            // Refreshes the snapshot that the temperature, fan speed and fan duty getters read;
            // those getters return stale or zero values until this is called.
            WMIData13 = InsydeDriver.GetWMIPackage(WMI_fan_number);
        }

        /// <summary>
        /// Returns the raw first byte of request 0x15; IsSupportGPUStatus reads the second byte of
        /// the same response.
        /// </summary>
        public static int GetCurrentGPUStatus()
        {
            byte[] requestData = new byte[1];
            byte[] responseData = new byte[1];
            requestData[0] = 0x15;
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
            return responseData[0];
        }

        /// <summary>
        /// Each supported mode is one bit of byte 1: 0x05, for example, marks iGPU_Only (bit 0) and
        /// MSHybrid (bit 2) as supported but not dGPU_Only or DDS. Unknown returns false without
        /// testing a bit.
        /// </summary>
        public static bool IsSupportGPUStatus(GPUStatusType type)
        {
            byte[] requestData = new byte[1];
            byte[] responseData = new byte[2];
            requestData[0] = 0x15;
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
            switch (type)
            {
                case GPUStatusType.iGPU_Only:
                    if (((responseData[1] >> 0) & 0x01) == 1)
                    {
                        return true;
                    }
                    break;
                case GPUStatusType.dGPU_Only:
                    if (((responseData[1] >> 1) & 0x01) == 1)
                    {
                        return true;
                    }
                    break;
                case GPUStatusType.MSHybrid:
                    if (((responseData[1] >> 2) & 0x01) == 1)
                    {
                        return true;
                    }
                    break;
                case GPUStatusType.DDS:
                    if (((responseData[1] >> 3) & 0x01) == 1)
                    {
                        return true;
                    }
                    break;
                default:
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Sends request 0x16 with the caller's raw byte; no mapping from GPUStatusType is applied,
        /// so the caller supplies the firmware code.
        /// </summary>
        public static void SetGPUSwitchStatus(byte value)
        {
            byte[] requestData = new byte[2];
            byte[] responseData = new byte[1];
            requestData[0] = 0x16;
            requestData[1] = value;
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
        }
        #endregion

        #region Temperature & Fan Speed & Fan Duty
        /// <summary>
        /// Converts a raw sensor byte with a piecewise linear curve chosen by name, then rounds
        /// with Math.Round's default round-half-to-even. CPU example: 70 is above 60, so (70 - 12)
        /// * 0.33 + 44 = 63.14, returned as 63; 60 gives 59. Fan3 example: 33 gives 32.5, which
        /// rounds to the even 32.
        /// </summary>
        private static int GetTemperature(string Fan_Name, int temperature_value)
        {
            int temp = temperature_value;
            double realTemp = 0;
            if (Fan_Name == "CPU" || Fan_Name == "VGA1")
            {
                if (temp > 60)
                {
                    realTemp = (temp - 12) * 0.33 + 44;
                }
                else
                {
                    realTemp = temp - 1;
                }
            }
            else if (Fan_Name == "VGA2")
            {
                if (temp > 50)
                {
                    realTemp = (temp - 35) * 0.41 + 43.7;
                }
                else
                {
                    realTemp = temp - 1;
                }
            }
            else if (Fan_Name == "VGA2_Super")
            {
                if (temp > 50)
                {
                    realTemp = (temp - 9) * 0.22 + 43.7;
                }
                else
                {
                    realTemp = temp - 5;
                }
            }
            else if (Fan_Name == "Fan3")
            {
                if (temp > 32)
                {
                    realTemp = temp * 0.5 + 16;
                }
                else
                {
                    realTemp = temp;
                }
            }
            else if (Fan_Name == "Fan4")
            {
                if (temp > 26)
                {
                    realTemp = temp * 0.5 + 13;
                }
                else
                {
                    realTemp = temp;
                }
            }
            else
            {
                // Unrecognized names pass the raw value through unchanged.
                realTemp = temp;
            }
            return (int)Math.Round(realTemp, 0);
        }

        /// <summary>
        /// Byte 18 of the snapshot goes through the CPU curve; the two GPU temperature getters
        /// return their bytes without a curve.
        /// </summary>
        public static int GetCPUTemperature()
        {
            return GetTemperature("CPU", WMIData13[18]);
        }

        public static int GetGPU1Temperature()
        {
            return WMIData13[21];
        }

        public static int GetGPU2Temperature()
        {
            return WMIData13[24];
        }

        #endregion

        /// <summary>
        /// The count is big-endian in bytes 2 (high) and 3 (low) and becomes RPM as 60 / (constant
        /// * count) * 2. Example: a count of 1000 gives 60 / 0.05565 = 1078.1, doubled and rounded
        /// to 2156. A count of 0 skips the division and returns 0.
        /// </summary>
        public static int GetCPUFanSpeed()
        {
            double result = (double)WMIData13[3] + (double)WMIData13[2] * 256;
            if (result != 0)
            {
                result = 60 / (0.00005565217391304348 * result);
                result = result * 2;
                result = Math.Round(result, 0);
            }
            return (int)result;
        }

        /// <summary>
        /// Same conversion as the CPU fan, applied to bytes 4 (high) and 5 (low).
        /// </summary>
        public static int GetGPU1FanSpeed()
        {
            double result = (double)WMIData13[5] + (double)WMIData13[4] * 256;
            if (result != 0)
            {
                result = 60 / (0.00005565217391304348 * result);
                result = result * 2;
                result = Math.Round(result, 0);
                result = Math.Round(result, 0);
            }
            return (int)result;
        }

        /// <summary>
        /// Returns the big-endian value in bytes 6 and 7 without the RPM conversion applied to the
        /// other two fans.
        /// </summary>
        public static int GetGPU2FanSpeed()
        {
            return WMIData13[7] + WMIData13[6] * 256;
        }

        /// <summary>
        /// With bit 4 of featureData[20] set, duty is measured RPM over the table's maximum RPM, so
        /// 2156 RPM against a 5000 maximum gives 43. Otherwise byte 16 is scaled from 0-255 to
        /// percent, so 128 gives 50. Anything above 100 is clamped to 100.
        /// </summary>
        public static int GetCPUFanDuty()
        {
            double result = 0;
            int Calculate_result = 0;
            if (((featureData[20] >> 4) & 0x01) == 1)
            {
                int maxRpm = (Fan1ModuleData[10] << 8) + Fan1ModuleData[11];
                // A maximum of 0 or 0xFFFF means the table is blank; it is read again for the next
                // call and 0 is returned now, which also avoids dividing by zero.
                if (maxRpm == 0 || maxRpm == 0xffff)
                {
                    initFanArrayData();
                    return 0;
                }
                else
                {
                    result = (double)WMIData13[3] + (double)WMIData13[2] * 256;
                    if (result != 0)
                    {
                        result = 60 / (0.00005565217391304348 * result);
                        result = result * 2;
                        result = Math.Round(result, 0);
                        result = Math.Round(result, 0);
                    }                   
                    Calculate_result = (int)Math.Round(result / (double)maxRpm * 100, 0);
                }
            }
            else
            {
                Calculate_result = (int)Math.Round((double)WMIData13[16] / 0xFF * 100, 0);
            }

            if (Calculate_result > 100)
            {
                return 100;
            }
            else
            {
                return Calculate_result;
            }
        }

        /// <summary>
        /// Same scheme as the CPU duty, but the maximum comes from the VGA record at offsets
        /// 138-139 (record start 128 plus 10) and the raw duty from byte 19.
        /// </summary>
        public static int GetGPU1FanDuty()
        {
            double result = 0;
            int Calculate_result = 0;
            if (((featureData[20] >> 4) & 0x01) == 1)
            {
                int maxRpm = (Fan1ModuleData[138] << 8) + Fan1ModuleData[139];
                if (maxRpm == 0 || maxRpm == 0xffff)
                {
                    // There is no early return here, but Calculate_result is still 0, so the
                    // result matches the CPU version's 0.
                    initFanArrayData();
                } 
                else
                {
                    result = (double)WMIData13[5] + (double)WMIData13[4] * 256;
                    if (result != 0)
                    {
                        result = 60 / (0.00005565217391304348 * result);
                        result = result * 2;
                        result = Math.Round(result, 0);
                        result = Math.Round(result, 0);
                    }
                    Calculate_result = (int)Math.Round(result / maxRpm * 100, 0);
                }                
            }
            else
            {
                Calculate_result = (int)Math.Round((double)WMIData13[19] / 0xFF * 100, 0);
            }

            if (Calculate_result > 100)
            {
                return 100;
            }
            else
            {
                return Calculate_result;
            }
        }

        public static int GetGPU2FanDuty()
        {
            // Returned as the raw byte, without the 0-255 to percent scaling the other duty
            // getters apply.
            return WMIData13[22];
        }

        /// <summary>
        /// Writes the fan mode with SetWMI 0x79 sub-command 0x01: Auto sends 0, Maximum 1 and
        /// Custom 6.
        /// </summary>
        public static void SetFanMode(FanMode mode)
        {
            if (FanMode.Custom == mode)
            {
                InsydeDriver.SetWMI(0x79, 0x01, 0x06);
            }
            else
            {
                InsydeDriver.SetWMI(0x79, 0x01, (uint)mode);
            }
        }

        /// <summary>
        /// Rebuilds one fan's ten-level curve and writes it back together with its partner. Both
        /// tables are read first, so the partner (VGA for CPU, Fan4 for Fan3, and the reverse) goes
        /// back with exactly its current values. ID 0 or 1 writes request 0x29, ID 2 or 3 writes
        /// 0x2B, and any other ID writes nothing and returns 0. temp and speed must hold at least
        /// ten entries each.
        /// </summary>
        public static int SetCustomFanMode(int ID, byte[] temp, byte[] speed)
        {
            byte[] requestData = new byte[1];
            byte[] responseData = new byte[256];
            requestData[0] = 0x28;
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
            fanInfo0 = GetFanModuleAttribute(responseData, Fan_module.CPU);
            fanInfo1 = GetFanModuleAttribute(responseData, Fan_module.VGA);
            // responseData is reused, so the 0x28 contents are overwritten by this read; the first
            // pair has to be parsed before it.
            requestData[0] = 0x2A;
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
            fanInfo2 = GetFanModuleAttribute(responseData, Fan_module.Fan3);
            fanInfo3 = GetFanModuleAttribute(responseData, Fan_module.Fan4);
            int Max_RPM, response = 0;
            byte[] requestData29 = new byte[256];
            // The write responses start empty; the method returns RW_WMIPackage's status, not
            // response data.
            byte[] responseData29 = new byte[0];
            byte[] requestData2B = new byte[256];
            byte[] responseData2B = new byte[0];

            if (ID == 0)
            {
                #region CPU Fan
                Max_RPM = fanInfo0.FanMax_RPM;
                // Level i spans temp[i-1] + 1 up to temp[i], and level 0 starts at 0. Example:
                // temp {40, 50, ...} and speed {20, 30, ...} with a 5000 RPM maximum make level 1
                // span 41-50 at round(5000 * 30 / 100) = 1500 RPM. A threshold of 255 makes the
                // next level's lower bound wrap to 0 in the byte cast.
                for (int i = 0; i < 10; i++)
                {
                    //Calculate custom speed
                    if (i == 0)
                    {
                        fanInfo0.Level_s[i].temp_down = 0;
                    }
                    else
                    {
                        fanInfo0.Level_s[i].temp_down = (byte)(temp[i - 1] + 1);
                    }

                    fanInfo0.Level_s[i].temp_up = temp[i];

                    fanInfo0.Level_s[i].customfan_temp = fanInfo0.Level_s[i].temp_up;
                    fanInfo0.Level_s[i].customFan_rpm_percentage = speed[i];

                    fanInfo0.Level_s[i].rpm_up = (int)Math.Round(Max_RPM * speed[i] / 100d);
                    // Up and down RPM are set equal, so each level has a single target speed.
                    fanInfo0.Level_s[i].rpm_down = fanInfo0.Level_s[i].rpm_up;

                    // Duty and time fields get fixed values (duty 10 down and 26 up, time 6 down
                    // and 1 up) instead of keeping the firmware's values.
                    fanInfo0.Level_s[i].duty_down = 10;
                    fanInfo0.Level_s[i].duty_up = 26;

                    fanInfo0.Level_s[i].time_down = 6;
                    fanInfo0.Level_s[i].time_up = 1;
                }

                // Both records of the pair are serialized; the one not being edited still holds
                // the values just read.
                Fan1Init_Cmd = Write3_4FanModuleEx(Fan_module.CPU);
                Fan2Init_Cmd = Write3_4FanModuleEx(Fan_module.VGA);
                requestData29[0] = 0x29;

                // Request layout: byte 0 is the command, the first record goes to offsets
                // 0x10-0x7F and the second to 0x80-0xEF, 112 bytes each.
                for (byte j = 0; j < 112; j++)
                {
                    requestData29[0x10 + j] = Fan1Init_Cmd[j];
                    requestData29[0x80 + j] = Fan2Init_Cmd[j];
                }
                #endregion
            }
            else if (ID == 1)
            {
                #region VGA fan
                // Same curve construction as the CPU branch, applied to the VGA record and written
                // in the same 0x29 pair.
                Max_RPM = fanInfo1.FanMax_RPM;
                for (int i = 0; i < 10; i++)
                {
                    //Calculate custom speed
                    if (i == 0)
                    {
                        fanInfo1.Level_s[i].temp_down = 0;
                    }
                    else
                    {
                        fanInfo1.Level_s[i].temp_down = (byte)(temp[i - 1] + 1);
                    }
                    fanInfo1.Level_s[i].temp_up = temp[i];

                    fanInfo1.Level_s[i].customfan_temp = fanInfo1.Level_s[i].temp_up;
                    fanInfo1.Level_s[i].customFan_rpm_percentage = speed[i];

                    fanInfo1.Level_s[i].rpm_up = (int)Math.Round(Max_RPM * speed[i] / 100d);
                    fanInfo1.Level_s[i].rpm_down = fanInfo1.Level_s[i].rpm_up;

                    fanInfo1.Level_s[i].duty_down = 10;
                    fanInfo1.Level_s[i].duty_up = 26;

                    fanInfo1.Level_s[i].time_down = 6;
                    fanInfo1.Level_s[i].time_up = 1;
                }

                Fan1Init_Cmd = Write3_4FanModuleEx(Fan_module.CPU);
                Fan2Init_Cmd = Write3_4FanModuleEx(Fan_module.VGA);
                requestData29[0] = 0x29;

                for (byte j = 0; j < 112; j++)
                {
                    requestData29[0x10 + j] = Fan1Init_Cmd[j];
                    requestData29[0x80 + j] = Fan2Init_Cmd[j];
                }
                #endregion
            }
            else if (ID == 2)
            {
                #region Fan3
                // Same curve construction for Fan3, with the pair written through request 0x2B.
                Max_RPM = fanInfo2.FanMax_RPM;
                for (int i = 0; i < 10; i++)
                {
                    //Calculate custom speed
                    if (i == 0)
                    {
                        fanInfo2.Level_s[i].temp_down = 0;
                    }
                    else
                    {
                        fanInfo2.Level_s[i].temp_down = (byte)(temp[i - 1] + 1);
                    }
                    fanInfo2.Level_s[i].temp_up = temp[i];

                    fanInfo2.Level_s[i].customfan_temp = fanInfo2.Level_s[i].temp_up;
                    fanInfo2.Level_s[i].customFan_rpm_percentage = speed[i];

                    fanInfo2.Level_s[i].rpm_up = (int)Math.Round(Max_RPM * speed[i] / 100d);
                    fanInfo2.Level_s[i].rpm_down = fanInfo2.Level_s[i].rpm_up;

                    fanInfo2.Level_s[i].duty_down = 10;
                    fanInfo2.Level_s[i].duty_up = 26;

                    fanInfo2.Level_s[i].time_down = 6;
                    fanInfo2.Level_s[i].time_up = 1;
                }

                Fan3Init_Cmd = Write3_4FanModuleEx(Fan_module.Fan3);
                Fan4Init_Cmd = Write3_4FanModuleEx(Fan_module.Fan4);
                requestData2B[0] = 0x2B;

                for (byte j = 0; j < 112; j++)
                {
                    requestData2B[0x10 + j] = Fan3Init_Cmd[j];
                    requestData2B[0x80 + j] = Fan4Init_Cmd[j];
                }
                #endregion
            }
            else if (ID == 3)
            {
                #region Fan4 
                // Fan4 follows the Fan3 branch and also writes the 0x2B pair.
                Max_RPM = fanInfo3.FanMax_RPM;
                for (int i = 0; i < 10; i++)
                {
                    //Calculate custom speed
                    if (i == 0)
                    {
                        fanInfo3.Level_s[i].temp_down = 0;
                    }
                    else
                    {
                        fanInfo3.Level_s[i].temp_down = (byte)(temp[i - 1] + 1);
                    }
                    fanInfo3.Level_s[i].temp_up = temp[i];

                    fanInfo3.Level_s[i].customfan_temp = fanInfo3.Level_s[i].temp_up;
                    fanInfo3.Level_s[i].customFan_rpm_percentage = speed[i];

                    fanInfo3.Level_s[i].rpm_up = (int)Math.Round(Max_RPM * speed[i] / 100d);
                    fanInfo3.Level_s[i].rpm_down = fanInfo3.Level_s[i].rpm_up;

                    fanInfo3.Level_s[i].duty_down = 10;
                    fanInfo3.Level_s[i].duty_up = 26;

                    fanInfo3.Level_s[i].time_down = 6;
                    fanInfo3.Level_s[i].time_up = 1;
                }
              
                Fan3Init_Cmd = Write3_4FanModuleEx(Fan_module.Fan3);
                Fan4Init_Cmd = Write3_4FanModuleEx(Fan_module.Fan4);
                requestData2B[0] = 0x2B;

                for (byte j = 0; j < 112; j++)
                {
                    requestData2B[0x10 + j] = Fan3Init_Cmd[j];
                    requestData2B[0x80 + j] = Fan4Init_Cmd[j];
                }
                #endregion
            }

            //write the custom fanmod
            if (requestData29[0] == 0x29)
                response = InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData29, ref responseData29);                
            // The command byte doubles as a marker of which branch ran, and only one branch runs
            // per call, so at most one of the two writes is sent.
            if (requestData2B[0] == 0x2B)
                response = InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData2B, ref responseData2B);
            // Returns the driver status of the write that was sent, or 0 when no write was sent.
            return response;
        }

        /// <summary>
        /// Serializes a FanInfo into the 112-byte firmware layout by writing into that module's
        /// static Fan*Init_Cmd array, so the array changes in place and is also returned. Bytes
        /// 12-21 are not written and keep what GetFanModuleAttribute copied there, the turbo
        /// maximum among them.
        /// </summary>
        private static byte[] Write3_4FanModuleEx(Fan_module module)
        {
            byte[] tempData = new byte[256];
            FanInfo fan = new FanInfo();
            switch (module)
            {
                case Fan_module.CPU:
                    tempData = Fan1Init_Cmd;
                    fan = fanInfo0;
                    break;
                case Fan_module.VGA:
                    tempData = Fan2Init_Cmd;
                    fan = fanInfo1;
                    break;
                case Fan_module.Fan3:
                    tempData = Fan3Init_Cmd;
                    fan = fanInfo2;
                    break;
                case Fan_module.Fan4:
                    tempData = Fan4Init_Cmd;
                    fan = fanInfo3;
                    break;
                // An unknown module leaves tempData as a new zero-filled array and serializes an
                // empty FanInfo into it.
                default:
                    break;
            }

            tempData[0] = fan.ID;
            tempData[1] = fan.open_fan_localTemp;

            tempData[2] = fan.shutdouwn_localTemp;
            tempData[3] = fan.open_fan_temp;
            tempData[4] = fan.close_fan_temp;
            tempData[5] = fan.temp_shutdown;
            tempData[6] = fan.temp_passive;
            tempData[7] = fan.temp_fanfull;

            // 16-bit values are stored big-endian: a 5000 RPM maximum (0x1388) becomes 0x13 at
            // byte 10 and 0x88 at byte 11.
            tempData[8] = (byte)((fan.fan_idle_RPM & 0xFF00) >> 8);
            tempData[9] = (byte)(fan.fan_idle_RPM & 0xFF);

            tempData[10] = (byte)((fan.FanMax_RPM & 0xFF00) >> 8);
            tempData[11] = (byte)(fan.FanMax_RPM & 0xFF);

            for (int i = 0; i < 10; i++)
            {
                tempData[22 + i] = fan.Level_s[i].temp_down;
                tempData[32 + i] = fan.Level_s[i].temp_up;

                tempData[42 + (i * 2)] = (byte)((fan.Level_s[i].rpm_down & 0xFF00) >> 8);
                tempData[43 + (i * 2)] = (byte)(fan.Level_s[i].rpm_down & 0xFF);

                tempData[62 + (i * 2)] = (byte)((fan.Level_s[i].rpm_up & 0xFF00) >> 8);
                tempData[63 + (i * 2)] = (byte)(fan.Level_s[i].rpm_up & 0xFF);

                // duty_down goes to offsets 92-101 and duty_up to 82-91; GetFanModuleAttribute
                // reads the same offsets, so the two must change together.
                tempData[92 + i] = fan.Level_s[i].duty_down;
                tempData[82 + i] = fan.Level_s[i].duty_up;

                // Both times share one byte, down in the high nibble and up in the low one, so 6
                // and 1 become 0x61; a time_down above 15 loses its upper bits in the byte cast.
                tempData[102 + i] = (byte)((fan.Level_s[i].time_down << 4) + (fan.Level_s[i].time_up & 0xF));
            }
            return tempData;
        }

        /// <summary>
        /// Parses one 112-byte record from a table response and copies its raw bytes into the
        /// matching Fan*Init_Cmd array. CPU and Fan3 records start at offset 0, VGA and Fan4
        /// records at 128, so i is 0 or 128 after the loop and every field read below is relative
        /// to it.
        /// </summary>
        private static FanInfo GetFanModuleAttribute(byte[] responseData, Fan_module module)
        {
            int i = 0;
            FanInfo temp = new FanInfo();
            i = 0;
            for (int j = 0; j < 112; j++)
            {
                if (module == Fan_module.CPU)
                    Fan1Init_Cmd[j] = responseData[i + j];
                if (module == Fan_module.VGA)
                {
                    i = 128;
                    Fan2Init_Cmd[j] = responseData[i + j];
                }
                if (module == Fan_module.Fan3)
                    Fan3Init_Cmd[j] = responseData[i + j];
                if (module == Fan_module.Fan4)
                {
                    i = 128;
                    Fan4Init_Cmd[j] = responseData[i + j];
                }
            }

            // module stores the Fan_module index, while ID is the record's own first byte.
            temp.module = (byte)module;

            temp.ID = responseData[i];
            temp.open_fan_localTemp = responseData[i + 1];
            temp.shutdouwn_localTemp = responseData[i + 2];
            temp.open_fan_temp = responseData[i + 3];
            temp.close_fan_temp = responseData[i + 4];
            temp.temp_shutdown = responseData[i + 5];
            temp.temp_passive = responseData[i + 6];
            temp.temp_fanfull = responseData[i + 7];

            // Big-endian pairs: bytes 0x13 and 0x88 give 0x13 * 256 + 0x88 = 5000.
            temp.fan_idle_RPM = (responseData[i + 8] << 8) + responseData[i + 9];
            temp.FanMax_RPM = (responseData[i + 10] << 8) + responseData[i + 11];
            temp.FanMax_Turbo_RPM = (responseData[i + 12] << 8) + responseData[i + 13];

            for (int j = 0; j < 10; j++)
            {
                temp.Level_s[j].temp_down = responseData[i + 22 + j];
                temp.Level_s[j].temp_up = responseData[i + 32 + j];
                temp.Level_s[j].rpm_down = (responseData[i + 42 + j * 2] << 8) + responseData[i + 43 + j * 2];
                temp.Level_s[j].rpm_up = (responseData[i + 62 + j * 2] << 8) + responseData[i + 63 + j * 2];
                temp.Level_s[j].duty_down = responseData[i + 92 + j];
                temp.Level_s[j].duty_up = responseData[i + 82 + j];

                // Splits the shared time byte: 0x61 gives time_down 6 and time_up 1.
                temp.Level_s[j].time_down = (byte)(responseData[i + 102 + j] >> 4);
                temp.Level_s[j].time_up = (byte)(responseData[i + 102 + j] & 0x0F);
            }
            return temp;
        }

        #region Turbo Fan

        /// <summary>
        /// In-memory form of one fan record; the constructor always creates ten FanArgs in Level_s,
        /// which the serializer and the parser index as levels 0-9.
        /// </summary>
        public class FanInfo
        {
            public byte ID = 0;
            public byte module = 0;

            public byte open_fan_localTemp = 0;

            public byte shutdouwn_localTemp = 0;

            public byte open_fan_temp = 0;

            public byte close_fan_temp = 0;

            public byte temp_shutdown = 0;

            public byte temp_passive = 0;

            public byte temp_fanfull = 0;

            public int fan_idle_RPM = 0;

            public int FanMax_RPM = 0;

            public int FanMax_Turbo_RPM = 0;

            public List<FanArgs> Level_s = new List<FanArgs>();

            public FanInfo()
            {
                for (int i = 0; i < 10; i++)
                {
                    FanArgs fanArgs = new FanArgs();
                    Level_s.Add(fanArgs);
                }
            }

            /// <summary>
            /// One curve level: the temp_down/temp_up bounds plus the RPM, duty and time values for
            /// each direction; the two customFan fields keep the caller's input and are not written
            /// into the record.
            /// </summary>
            public class FanArgs
            {
                public byte temp_down = 0;

                public byte temp_up = 0;

                public int rpm_down = 0;

                public int rpm_up = 0;

                public byte duty_down = 0;

                public byte duty_up = 0;

                public byte time_down = 0;

                public byte time_up = 0;

                public byte customFan_rpm_percentage = 0;
                public byte customfan_temp = 0;
            }
        }

        /// <summary>
        /// Reads package 0x08 on each call instead of using featureData, and tests bit 4 of byte
        /// 16.
        /// </summary>
        public static bool IsSupportTurboFan()
        {
            byte[] requestData = new byte[256];
            byte[] responseData = new byte[256];
            requestData[0] = 0x08;
            
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
            if (((responseData[16] >> 4) & 0x01) == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// On sends Performance plus the 0x40 flag (0x42) as situational mode and then fan index 0;
        /// off sends Performance without the flag (0x02) and leaves the fan index unchanged.
        /// </summary>
        public static void SetTurboFan(bool isOn)
        {
            if (isOn)
            {
                #region Start Turbo Fan
                InsydeDriver.SetWMI(0x79, 0x19, (uint)SituationalMode.Performance + 0x40);//set situational mode to performance
                InsydeDriver.SetWMI(0x79, 0x01, 0x0);

                #endregion
            }
            else
            {
                #region Close Turbo Fan
                InsydeDriver.SetWMI(0x79, 0x19, (uint)SituationalMode.Performance + 0x00);//set situational mode to performance
                #endregion
            }
        }

        /// <summary>
        /// The enum value is sent unchanged, so SituationalMode's numbering has to match the
        /// firmware codes.
        /// </summary>
        public static void SetSituationalMode(SituationalMode mode)
        {
            InsydeDriver.SetWMI(0x79, 0x19, (uint)mode);
        }

        /// <summary>
        /// Sets situational mode and fan mode together and reports by code: 0 success, -1 Turbo
        /// without Rage, -2 unknown situational mode, -3 unknown fan mode, -4 Custom without
        /// tables. -1 and -2 return before any write; -3 and -4 return after the situational mode,
        /// and for -4 also fan index 6, has been written.
        /// </summary>
        public static int SetColorfulSituationalMode(SituationalModeEx mode, FanModeEx fanMode, CustomFanTables customFanTables = null)
        {
            if (fanMode == FanModeEx.Turbo && mode != SituationalModeEx.Rage)
            {
                return -1;
            }
            uint tempMode = 0, tempFanIndex = 0;
            if (mode == SituationalModeEx.Rage)
            {
                tempMode = 0x42;
            }
            else if (mode == SituationalModeEx.Hyper)
            {
                tempMode = 0x02;
            }
            else if (mode == SituationalModeEx.Entertainment)
            {
                tempMode = 0x03;
            }
            else if (mode == SituationalModeEx.Quiet)
            {
                tempMode = 0x00;
            }
            else
            {
                return -2;
            }
            InsydeDriver.SetWMI(0x79, 0x19, tempMode);

            if (fanMode == FanModeEx.Turbo)
            {
                tempFanIndex = 0x07;
                InsydeDriver.SetWMI(0x79, 0x01, tempFanIndex);
            }
            else if(fanMode == FanModeEx.Auto)
            {
                // Auto under Rage uses fan index 2 instead of 0.
                if (mode==SituationalModeEx.Rage)
                {
                    tempFanIndex = 0x02;
                    InsydeDriver.SetWMI(0x79, 0x01, tempFanIndex);
                }
                else
                {
                    tempFanIndex = 0x00;
                    InsydeDriver.SetWMI(0x79, 0x01, tempFanIndex);
                }
            }
            else if(fanMode == FanModeEx.Maximum)
            {
                tempFanIndex = 0x01;
                InsydeDriver.SetWMI(0x79, 0x01, tempFanIndex);
            }
            else if(fanMode == FanModeEx.Custom)
            {
                tempFanIndex = 0x06;
                InsydeDriver.SetWMI(0x79, 0x01, tempFanIndex);


                // Only Fan1 and Fan2 are written, as IDs 0 and 1, and SetCustomFanMode's return
                // values are not checked.
                if (customFanTables != null)
                {
                    SetCustomFanMode(0, customFanTables.Fan1.temp, customFanTables.Fan1.speed);
                    SetCustomFanMode(1, customFanTables.Fan2.temp, customFanTables.Fan2.speed);
                }
                else
                {
                    return -4;
                }

            }
            else
            {
                return -3;
            }

            return 0;
        }

        #endregion

        #region FlexiCharger
        /// <summary>
        /// Support is bit 11 of the value from WMI 0x10, read on each call.
        /// </summary>
        public static bool IsSupportFlexiCharger()
        {
            int result = InsydeDriver.GetWMI(0x10);
            if (((result >> 11) & 0x01) == 0x01)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the whole 256-byte 0x1E response; SetFlexiChargerSettings sends back only three
        /// bytes.
        /// </summary>
        public static byte[] GetFlexiChargerSettings()
        {
            byte[] requestData = new byte[256];
            byte[] responseData = new byte[256];
            requestData[0] = 0x1E;
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
            return responseData;
        }
        
        /// <summary>
        /// settings needs at least three bytes; bytes 0-2 go to positions 1-3 of request 0x1F, and
        /// any further bytes are ignored.
        /// </summary>
        public static void SetFlexiChargerSettings(byte[] settings)
        {
            byte[] requestData = new byte[256];
            byte[] responseData = new byte[256];
            requestData[0] = 0x1F;
            requestData[1] = settings[0];
            requestData[2] = settings[1];
            requestData[3] = settings[2];
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
        }

        #endregion

        #region White KB 6 level back light
        /// <summary>
        /// Bit 14 of the WMI 0x7A value marks support for the six-level white backlight.
        /// </summary>
        public static bool IsSupport6LevelWhiteKb()
        {
            int result = InsydeDriver.GetWMI(0x7A);
            if (((result >> 14) & 0x01) == 0x01)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Perkey

        /// <summary>
        /// Cached by GetPerkeyLayoutInfo; both stay 0 until it runs.
        /// </summary>
        static int perkeylayoutisfr = 0;
        static int perkeylanguage = 0;

        /// <summary>
        /// One byte from GetLedData(0x11, 0x01) holds two nibbles, the language in the low one and
        /// the layout in the high one; 0x21, for example, gives language 1 and layout 2.
        /// </summary>
        public static void GetPerkeyLayoutInfo()
        {
            var cb = new byte[1];
            GetLedData(0x11, 0x01, cb, Convert.ToByte(cb.Length));
            perkeylanguage = ((cb[0] >> 0) & 0x0F);
            perkeylayoutisfr = ((cb[0] >> 4) & 0x0F);
        }

        public static int GetPerkeyType()
        {
            return perkeylayoutisfr;
        }

        public static int GetPerkeyLanguage()
        {
            return perkeylanguage;
        }
        #endregion

        #region Airplane mode
        ///Support airplanemode method or not
        public static bool IsSupportAirplaneMode()
        {
            #region New hid method of airplanemode

            // Reads package 0x08 on each call and requires bit 6 of byte 6 (mask 0x40) plus a
            // successful driver probe; if either is missing the result is false.
            byte[] requestData = new byte[256];
            byte[] responseData = new byte[256];
            requestData[0] = 0x08;
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
            if ((responseData[6] & 0x40) != 0)
            {
                if (((responseData[6] >> 6) & 0x01) == 1)
                {
                    if (!IsSupportAirplaneModeInDriver())
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            return false;

            #endregion
        }
        ///Get BatteryHealth
        public static int GetBatteryHealth()
        {
            // Sends two reads that differ only in request byte 4 (0x18, then 0x10) and takes a
            // little-endian 16-bit value from response bytes 1 (low) and 2 (high) of each. Health
            // is the second over the first in percent, truncated and capped: 4600 over 5000 gives
            // 92, and 5100 over 5000 gives 102, returned as 100.
            byte[] requestData = new byte[256];
            byte[] responseData = new byte[256];
            requestData[0] = 0x01;
            requestData[1] = 0x0C;
            requestData[2] = 0x5A;
            requestData[3] = 0x16;
            requestData[4] = 0x18;
            requestData[5] = 0x00;
            requestData[6] = 0xDF;
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
            int Battery_originalCapacity = (responseData[2] << 8) + responseData[1];
            requestData[0] = 0x01;
            requestData[1] = 0x0C;
            requestData[2] = 0x5A;
            requestData[3] = 0x16;
            requestData[4] = 0x10;
            requestData[5] = 0x00;
            requestData[6] = 0xDF;
            // The same response buffer is reused, which is why the first value is extracted before
            // this call.
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
            int Battery_FullCapacity = (responseData[2] << 8) + responseData[1];
            float a = (float)Battery_FullCapacity / (float)Battery_originalCapacity * 100;
            int int_a = (int)a;
            if (int_a >= 100)
                return 100;
            else
                return int_a;
        }

        ///Use C# method to check the airplanemode function support
        private static bool IsSupportAirplaneModeInDriver()
        {
            // A SetDevCheckResult of 0 means unsupported, and any exception from creating or
            // calling the probe is also treated as unsupported.
            try
            {
                AirplaneModeProbe airplanemode = new AirplaneModeProbe();
                if (airplanemode.SetDevCheckResult() == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }

            }
            catch
            {
                return false;
            }
        }

        ///Get airplane mode status
        public static bool GetAirplaneModeStatus()
        {
            // Reads the default value of HKCU\Software\AirplaneModeHID; a missing value yields the
            // supplied default 0 and a missing key yields null, which Convert.ToInt32 turns into
            // 0, so both read as off.
            int result = Convert.ToInt32(Registry.GetValue(@"HKEY_CURRENT_USER\Software\AirplaneModeHID", string.Empty, 0));
            if (result == 1)
                return true;
            else
                return false;
        }

        ///Set airpane mode status
        /*
         Set WMI 0x79, CMD = 26
         Set data = 0 (off) , 1 (On)
         */
        public static bool SetAirPlaneModeStatus()
        {
            // Toggles rather than sets: the registry value read here decides the direction, and
            // this method does not write that value.
            bool ret = false;
            byte airplanemode_ON = 0;
            int resluts = Convert.ToInt32(Registry.GetValue(@"HKEY_CURRENT_USER\Software\AirplaneModeHID", string.Empty, 0));

            if (resluts == 0)
            {
                // The pre-increment turns airplanemode_ON from 0 into 1, so on is sent as 1, while
                // the else branch sends the untouched 0 for off.
                InsydeDriver.SetWMI(0x79, 0x1A, ++airplanemode_ON);//data = 1

                // The returned bool is this DLL call's result; the SetWMI results are not checked.
                ret = SetAirplaneMode(1);

                InsydeDriver.SetWMI(0x6D, 0);//clear WLAN/BT switch
            }
            else
            {
                InsydeDriver.SetWMI(0x79, 0x1A, airplanemode_ON);//data = 0

                ret = SetAirplaneMode(0);


                InsydeDriver.SetWMI(0x6D, 0);//clear WLAN/BT switch
            }
            return ret;
        }
        #endregion

        #region Num/Caps/Scroll lock
        public static bool GetNumLockStatus()
        {
            // The low bit of GetKeyState is the toggle state, so this reports whether Num Lock is
            // on, not whether the key is held down.
            return Convert.ToBoolean(GetKeyState(VK_NUMLOCK) & 1);
        }

        /// <summary>
        /// Toggles Num Lock by a press and a release; MOUSEEVENTF_LEFTDOWN's value 0x1 acts as
        /// keybd_event's extended-key flag, and 0x2 adds key-up. Each call flips the state, so a
        /// caller wanting a particular state must check GetNumLockStatus first.
        /// </summary>
        public static void SetNumLockStatus()
        {
            uint MOUSEEVENTF_LEFTDOWN = 0x1;
            keybd_event(0x90, 0x45, MOUSEEVENTF_LEFTDOWN, 0);
            keybd_event(0x90, 0x45, MOUSEEVENTF_LEFTDOWN | 0x2, 0);
        }

        public static bool GetCapsLockStatus()
        {
            return Convert.ToBoolean(GetKeyState(VK_CAPITAL) & 1);
        }

        /// <summary>
        /// Same press-and-release toggle for Caps Lock, with the same scan code argument.
        /// </summary>
        public static void SetCapsLockStatus()
        {
            uint MOUSEEVENTF_LEFTDOWN = 0x1;
            keybd_event(0x14, 0x45, MOUSEEVENTF_LEFTDOWN, 0);
            keybd_event(0x14, 0x45, MOUSEEVENTF_LEFTDOWN | 0x2, 0);
        }

        public static bool GetScrollLockStatus()
        {
            return Convert.ToBoolean(GetKeyState(VK_SCROLL) & 1);
        }

        /// <summary>
        /// Same press-and-release toggle for Scroll Lock.
        /// </summary>
        public static void SetScrollLockStatus()
        {
            uint MOUSEEVENTF_LEFTDOWN = 0x1;
            keybd_event(0x91, 0x45, MOUSEEVENTF_LEFTDOWN, 0);
            keybd_event(0x91, 0x45, MOUSEEVENTF_LEFTDOWN | 0x2, 0);
        }

        #endregion;

        #region X58 Light Bar
        /// <summary>
        /// Check support light bar or not
        /// </summary>
        /// <returns></returns>
        public static bool IsSupportLightBar()
        {
            // Tests the same bit 7 of byte 23 that InitFeatureList caches, but from a new 0x08
            // read.
            byte[] requestData = new byte[256];
            byte[] responseData = new byte[256];
            requestData[0] = 0x08;
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
            if (((responseData[23] >> 7) & 0x01) == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get x58 light bar status on or off
        /// </summary>
        /// <returns></returns>

        public static bool GetX58LightBarStatus()
        {
            // Only a first byte of exactly 0x01 counts as on; LightBar_1 caches the same byte raw.
            byte[] requestData = new byte[256];
            byte[] responseData = new byte[256];
            requestData[0] = 0x3C;
            InsydeDriver.RW_WMIPackage((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
            if (responseData[0] == 0x01)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region BIOS Version
        public static string GetBIOSVersion()
        {
            // Returns the literal text "NULL" when the value is missing and null when the key
            // itself is missing.
            return (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", @"BIOSVersion", @"NULL");
        }
        #endregion

        #region EC version
        public static string GetECVersion()
        {
            return InsydeDriver.GetECVersion();
        }

        #endregion

        #region GetFanMode

        /// <summary>
        /// Builds a text label from two reads: the situational mode from a 0x09 query, then a
        /// suffix for the fan mode from either package 12 or a 0xD7 query. An unmatched code adds
        /// nothing, so the result can be empty or lack a suffix.
        /// </summary>
        public static string GetFanModeEx()
        {
            string fanMode = string.Empty;
            #region situational mode
            byte[] data;
            data = new byte[256];
            byte[] tempSituationalMode = new byte[256];
            data[0] = 0x01;
            data[1] = 0x09;
            data[2] = 0x00;
            data[3] = 0x00;
            data[4] = 0x00;
            data[5] = 0x00;
            data[6] = 0xC0;
            InsydeDriver.SetWMIPackageEx(0x04, data, ref tempSituationalMode);
            int situationalMode = tempSituationalMode[2];
            // The mode is bits 2-3 of byte 2 plus bit 0 of byte 3 moved to bit 2. Example: byte 2
            // = 0x0C with byte 3 = 0 gives 3 (Enterainment); byte 2 = 0x00 with byte 3 = 1 gives 4
            // (Not Initialized); combinations giving 5-7 leave the label empty.
            int temp = ((situationalMode >> 2) & 0x03) + ((tempSituationalMode[3] << 0x02) & 0x4);//temp=bit2~3 + bit8 = mode
            if (temp == 0x00)
            {
                fanMode = "Quiet";
            }
            else if (temp == 0x01)
            {
                fanMode = "Rage";
            }
            else if (temp == 0x02)
            {
                fanMode = "Hyper";
            }
            else if (temp == 0x03)
            {
                fanMode = "Enterainment";
            }
            else if (temp == 0x04)
            {
                fanMode = "Not Initialized";
            }
            #endregion

            #region fan mdoe
            int fanModtTemp = 0;
            byte[] byteToData = new byte[256];

            // With bit 4 of featureData[20] set, the fan code is byte 31 shifted high plus byte
            // 26, so any nonzero byte 31 puts the value past every case below and no suffix is
            // added.
            if (((featureData[20] >> 4) & 0x01) == 1)
            {
                byteToData = InsydeDriver.GetWMIPackage(WMI_fan_number);
                fanModtTemp = (byteToData[31] << 8) + byteToData[26];
            }
            else
            {
                byte[] tempData23 = new byte[256];
                byte[] tempModeData = new byte[256];

                tempData23[0] = 0x01;
                tempData23[1] = 0x00;
                tempData23[2] = 0x00;
                tempData23[3] = 0x00;
                tempData23[4] = 0x00;
                tempData23[5] = 0x00;
                tempData23[6] = 0xD7;
                InsydeDriver.SetWMIPackageEx(0x04, tempData23, ref tempModeData);
                fanModtTemp = tempModeData[2];

            }

            // Each code is a single bit; 0x02, 0x08 and 0x80 all report MAX.
            switch (fanModtTemp)
            {
                case 0x10:
                    fanMode += " + Turbo Mode";
                    break;
                case 0x02:
                case 0x08:
                case 0x80:
                    fanMode += " + MAX Mode";
                    break;
                case 0x04:
                    fanMode += " + Auto Mode";
                    break;
                case 0x20:
                    fanMode += " + Custom Mode";
                    break;
                default:
                    break;
            }

            #endregion

            return fanMode;
        }
        #endregion

        #region NVPCF
        public static bool IsNVPowerOffSupported()
        {
            return IsSupportNVPowerOff();
        }

        public static bool IsSupportNVPowerOff()
        {
            // Bit 6 of the cached featureData[19], so false before InitFeatureList.
            if (((featureData[19] >> 6) & 0x01) == 0x01)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A RetValue of -1 means reading the thread's last Win32 error, which the SetupAPI imports
        /// record because they set SetLastError; any other value is used directly. A nonzero code
        /// is thrown as ApplicationException, and zero returns without effect.
        /// </summary>
        private static void ThrowLastSetupApiError(string message, int RetValue = -1)
        {
            UInt32 LastError = Convert.ToUInt32((RetValue == -1 ? Marshal.GetLastWin32Error() : RetValue));
            if (LastError != 0)
                throw new System.ApplicationException(string.Format("The last Win32 error code was {0} {1}", LastError, message));
        }

        /// <summary>
        /// Wraps the native call with a fixed 512-byte unmanaged buffer that is freed in finally.
        /// The bytes are decoded as UTF-16, so NUL characters copied from the native data stay in
        /// the string, which the callers' Contains checks tolerate. Any error other than 13 throws
        /// through ThrowLastSetupApiError.
        /// </summary>
        private static string SetupDiGetDeviceRegistryPropertyW(IntPtr handle, DeviceInfoData devInfo, uint Flags)
        {
            IntPtr miBuffer = IntPtr.Zero;
            try
            {
                uint miBufferSize = 512;
                miBuffer = Marshal.AllocHGlobal((int)miBufferSize);
                UInt32 RequiredSize = 0;
                UInt32 PropertyRegDataType;
                SetupDiGetDeviceRegistryPropertyW(handle, ref devInfo, Flags, out PropertyRegDataType, miBuffer, miBufferSize, ref RequiredSize);

                // RequiredSize bytes, at most the fixed 512-byte buffer, are copied. Error 13 is
                // treated as the property being absent and returns null.
                byte[] bytes = new byte[Math.Min(RequiredSize, miBufferSize)];
                Marshal.Copy(miBuffer, bytes, 0, bytes.Length);

                // The error is captured right after the native call and copy, before another
                // interop call could replace it.
                int getLastError = Marshal.GetLastWin32Error();
                if (getLastError == 13)
                    return null;

                ThrowLastSetupApiError("Invoking SetupDiGetDeviceRegistryPropertyW", getLastError);
                return System.Text.Encoding.Unicode.GetString(bytes);
            }
            finally
            {
                if (miBuffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(miBuffer);
            }
        }

        /// <summary>
        /// Enumerates devices of all classes (flag 0x4 requests all classes, so classGuid is not
        /// used to filter), keeps those whose class matches FormatGuid and whose property text
        /// contains "Video BIOS", and starts an enable or disable thread for each whose devnode
        /// status can be read. The method does not wait for those threads, and any exception ends
        /// it silently.
        /// </summary>
        public static void NVPCF_DisableEnable(bool bIsEnable)
        {
            Guid classGuid = Guid.Empty;
            
            IntPtr DeviceList = IntPtr.Zero;

            try
            {
                DeviceList = SetupDiGetClassDevsW(ref classGuid, null, IntPtr.Zero, 0x00000004);

                // A failure to build the list throws into the catch below, so the method just
                // returns.
                ThrowLastSetupApiError("Invoking SetupDiGetClassDevsW");

                // RequiredSize holds each enumerated device's info record; cbSize is set once
                // before the loop.
                DeviceInfoData RequiredSize = new DeviceInfoData();
                RequiredSize.cbSize = (uint)Marshal.SizeOf(RequiredSize);
                uint i = 0;


                while (true)
                {

                    SetupDiEnumDeviceInfo(DeviceList, i, out RequiredSize);

                    if (Marshal.GetLastWin32Error() == 0x103)
                    {
                        // No more devices in the device information set.
                        break;
                    }

                    string theData = string.Empty;

                    if (RequiredSize.classGuid == FormatGuid)
                    {
                        RequiredSize.devInst.ToString();
                        theData = SetupDiGetDeviceRegistryPropertyW(DeviceList, RequiredSize, 0x00000001);
                        if (theData != null)
                        {
                            if (theData.Contains("Video BIOS"))
                            {
                                ///Get video bios status
                                int Status = 0;
                                int problemNumber = 0;
                                // A nonzero CONFIGRET means the status could not be read; the
                                // device is skipped and the index still advances so the same
                                // device is not read again.
                                Int32 _temp = CM_Get_DevNode_Status(ref Status, ref problemNumber, RequiredSize.devInst, 0);
                                if (_temp != 0)
                                {
                                    ++i;
                                    continue;
                                }
                                if (bIsEnable)
                                {
                                    // Threads created this way are foreground threads, so the
                                    // process does not end until they finish; devInst is boxed
                                    // here and unboxed as uint in the thread procedure.
                                    Thread td = new Thread(check_and_Enable);
                                    td.Start(RequiredSize.devInst);
                                }
                                else
                                {
                                    Thread td = new Thread(check_and_Disable);
                                    td.Start(RequiredSize.devInst);
                                }
                            }
                        }
                    }
                    ++i;
                }
            }
            catch
            {
                return;
            }
            finally
            {
                if (DeviceList != IntPtr.Zero)
                {
                    SetupDiDestroyDeviceInfoList(DeviceList);
                }
            }
        }

        /// <summary>
        /// Sends WMI request 0x22 with data 1, which the code's comments describe as disabling the
        /// hotkey function, waits, enables the devnode, waits again, then sets Capabilities to 0
        /// under the PCI enumeration keys. This path does not send 0x22 with data 0 afterwards,
        /// unlike check_and_Disable.
        /// </summary>
        static void check_and_Enable(object value)
        {
            
            ///Disable garnelia notebook hotkey function
            ///
            byte[] requestData = new byte[256];
            byte[] responseData = new byte[256];
            requestData[0] = 0x22;
            requestData[1] = 0x01;///0x01 disable garnelia notebook hotkey function
            InsydeDriver.SetWMIPackageEx((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);

            EventLogWriter.WriteEventLog("Garnelia hotkey is disable");
            
            System.Threading.Thread.Sleep(100);
            //EnableDevice
            uint _temp = (uint)value;
            // The CONFIGRET result is not checked.
            CM_Enable_DevNode(_temp, 0);
            System.Threading.Thread.Sleep(100);
            SetDeviceRemovable();

            EventLogWriter.WriteEventLog("Enabled NVPCF video bios device");
        }

        /// <summary>
        /// Disables the devnode three times, 100 ms apart and without checking results, then checks
        /// for the display adapter by name. If it is found, 0x22 is sent with data 1 and a pause
        /// follows; in every case it finishes by sending 0x22 with data 0, which the log records as
        /// the hotkey being enabled.
        /// </summary>
        static void check_and_Disable(object value)
        {
            // value must be a boxed uint; any other boxed type throws InvalidCastException on this
            // unbox.
            uint _temp = (uint)value;
            ///Disable device
            ///
            CM_Disable_DevNode(_temp, 0);
            System.Threading.Thread.Sleep(100);
            CM_Disable_DevNode(_temp, 0);
            System.Threading.Thread.Sleep(100);
            CM_Disable_DevNode(_temp, 0);

            EventLogWriter.WriteEventLog("Disabled NVPCF video bios device");

            System.Threading.Thread.Sleep(100);
            // The adapter check runs only after the disable calls and a 100 ms pause.
            Boolean IsExistNVIDIA_VGA = IsNVIDIAVGAExistInDeviceManager();

            if (IsExistNVIDIA_VGA)
            {
                ///Disable garnelia notebook hotkey function
                ///
                byte[] requestData = new byte[256];
                byte[] responseData = new byte[256];
                requestData[0] = 0x22;
                requestData[1] = 0x01;///0x01 disable garnelia notebook hotkey function
                InsydeDriver.SetWMIPackageEx((int)InsydeDriver.CMD.CMD_READ_WMI, requestData, ref responseData);
                EventLogWriter.WriteEventLog("Garnelia hotkey is disable");
                
                System.Threading.Thread.Sleep(100);
            }

            byte[] requestData2 = new byte[256];
            byte[] responseData2 = new byte[256];
            requestData2[0] = 0x22;
            requestData2[1] = 0x00;
            InsydeDriver.SetWMIPackageEx((int)InsydeDriver.CMD.CMD_READ_WMI, requestData2, ref responseData2);


            EventLogWriter.WriteEventLog("Garnelia hotkey is enable");

        }

        /// <summary>
        /// Opens HKLM\SYSTEM\CurrentControlSet\Enum through CreateSubKey, which returns a writable
        /// key and needs administrative rights. For each subkey whose lowercased name contains
        /// "pci", it writes a Capabilities DWORD of 0 into each direct child key, and only that
        /// level. The first exception is logged and stops the remaining writes, while keys already
        /// changed keep the new value.
        /// </summary>
        public static void SetDeviceRemovable()
        {
            try
            {
                // The following is to eliminate the effect of HOT swap).
                RegistryKey hklm = Registry.LocalMachine;

                // All entries under "HKLM" should only be readable, because this library 
                // impacts th entire system, only enable this library to be writable under 
                // the administer privilege. 
                hklm = hklm.CreateSubKey("SYSTEM\\CurrentControlSet\\Enum");

                using (hklm)
                {
                    string[] optionNames = hklm.GetSubKeyNames();
                    foreach (string subItemName in optionNames)
                    {
                        if (subItemName.ToLower().Contains("pci"))
                        {
                            // This empty RegistrySecurity is passed to each CreateSubKey call,
                            // where it would take effect only if the key had to be created; the
                            // enumerated keys already exist.
                            RegistrySecurity securityPolicy1 = new RegistrySecurity();
                            using (RegistryKey h1 = Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Enum\\" + subItemName))
                            {
                                string[] subSubItemNames = h1.GetSubKeyNames();
                                foreach (string subSubItem in subSubItemNames)
                                {
                                    using (RegistryKey hklm1 = Registry.LocalMachine.CreateSubKey(
                                                                      "SYSTEM\\CurrentControlSet\\Enum\\" + subItemName
                                                                      + "\\" + subSubItem,
                                                                       Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree,
                                                                      securityPolicy1))
                                    {
                                        hklm1.SetValue("Capabilities", 0, RegistryValueKind.DWord);
                                        hklm1.Close();
                                    }
                                }
                                h1.Close();
                            }
                        }
                    }
                    hklm.Close();
                }
            }
            catch (Exception ex)
            {
                EventLogWriter.WriteEventLog("Remove device HOT failed:" + ex.Message);
                return;
            }
        }

        ///Check device manager contains "VGA" device or not
        public static Boolean IsNVIDIAVGAExistInDeviceManager()
        {
            // Lists present devices of the given class (flag 2 keeps only present devices) and
            // returns true at the first whose uppercased property text contains the vendor name
            // searched for. A list that cannot be built returns false, and so does any exception,
            // which is logged.
            IntPtr DeviceList = IntPtr.Zero;
            bool IsExistNVIDIA = false;
            Guid classGuid = new Guid("{4d36e968-e325-11ce-bfc1-08002be10318}");

            try
            {
                // Get the device list
                DeviceList = SetupDiGetClassDevsW(ref classGuid, null, IntPtr.Zero, 2);
                // Both a zero handle and -1, the invalid handle value, mean the list could not be
                // built.
                if (DeviceList == IntPtr.Zero || DeviceList.ToInt64() == -1)
                {
                    return false;
                }

                DeviceInfoData DevInfo = new DeviceInfoData();
                DevInfo.cbSize = (uint)Marshal.SizeOf(DevInfo);
                uint i = 0;

                while (true)
                {
                    // Enumeration stops at the first false return, whether at the end of the list
                    // or on an error.
                    if (!SetupDiEnumDeviceInfo(DeviceList, i, out DevInfo)) break;
                    // A property read that fails with error 13 gives null and the device is
                    // skipped; other errors throw into the catch and end the search with false.
                    string theData = SetupDiGetDeviceRegistryPropertyW(DeviceList, DevInfo, 0x00000001);
                    if (theData != null && theData.ToUpper().Contains("NVIDIA"))
                    {
                        IsExistNVIDIA = true;
                        break;
                    }
                    ++i;
                }
            }
            catch (Exception ex)
            {
                EventLogWriter.WriteEventLog("IsNvidiaVGAExist failed:" + ex.Message);
                IsExistNVIDIA = false;
            }
            finally
            {
                if (DeviceList != IntPtr.Zero)
                {
                    SetupDiDestroyDeviceInfoList(DeviceList);
                }
            }
            return IsExistNVIDIA;
        }
        #endregion
        #endregion
    }
}
