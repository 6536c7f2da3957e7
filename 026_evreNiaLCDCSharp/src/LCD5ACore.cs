/*
 * Drives a small display over one of two links: I2C transfers through an NvCard, or a serial port
 * once one is open. Public Set* methods turn the current CPU, RAM and GPU sensor objects into
 * 4-byte records. They add language, kind and name bytes, wrap the result in a frame from
 * CreateCommand and pass it to WriteData. Query methods send a frame the same way and parse the
 * reply that ReadData returns. WriteData and ReadData use the serial port whenever it is open and
 * fall back to I2C otherwise, so finding a port during an upload moves all later traffic onto it.
 * Most senders and queries lock on the instance, and CPU and GPU name bytes are normally cached in
 * fields after the first non-empty result.
 */
using evreNia.Contracts.LCD;
using evreNia.NVAPI.CSharp;
using torveNex.Contracts.Hardware;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;

namespace evreNia.LCD.CSharp
{
    /// <summary>
    /// LCD5A屏幕核心API
    /// </summary>
    public class LCD5ACore : LCDCoreBase
    {
        // LCD5A标志
        public const int LCD5AFlag = 0x5A9F;

        // NvCard
        private NvCard NvCard { get; set; }

        // 屏幕设置
        private LCD5ASetting Lcd5Setting;

        /// <summary>
        /// I2C上传时是否使用512字节包
        /// </summary>
        public bool Upload512Flag;

        /// <summary>
        /// 是否正在上传
        /// </summary>
        public bool IsUploading { get; set; }

        /// <summary>
        /// 日志回调
        /// </summary>
        private LogCallbackFun logFun = null;

        #region 自定义

        /// <summary>
        /// CPU类型
        /// </summary>
        public enum LCD5ACPU
        {
            /// <summary>
            /// Stored as the first body byte of CPU1 and CPU5 frames; CurrentCPU takes one of these
            /// values as a side effect of GetCPUName.
            /// </summary>
            Intel = 0,
            AMD = 1
        }

        /// <summary>
        /// 固定帧格式
        /// </summary>
        private static byte[] LCDCmdFlag = new byte[9] { 0x5A, 0x9F, 0xA9, 0x00, 0x04, 0xED, 0x12, 0x02, 0xA5 };

        /// <summary>
        /// CPU传输参数类型
        /// </summary>
        public enum LCD5ACPUType
        {
            /// <summary>
            /// These values are the first byte of a 4-byte CPU record when GetCPUData runs without
            /// isGeneral; with isGeneral the byte comes from CPU2General instead, e.g. Temp (1)
            /// becomes CpuTemp (9).
            /// </summary>
            Load = 0,       // 占用率
            Temp = 1,       // 温度
            Freq = 2,       // 频率
            Volt = 3,       // 电压
            Ram = 4,        // 内存
        }

        /// <summary>
        /// 命令ID
        /// </summary>
        public enum LCD5ACmdID
        {
            /// <summary>
            /// In every ID the low byte is the bitwise complement of the high byte (0x11 and 0xEE);
            /// CreateCommand places HighByte then LowByte of the ID at bytes 5 and 6, where
            /// CheckData and CheckDataEx look for it in replies.
            /// </summary>
            CPU1 = 0x11EE,
            CPU5 = 0x12ED,
            GPU1 = 0x22DD,
            GPU3 = 0x23DC,
            One = 0x33CC,
            Two = 0x44BB,
            Time = 0xDD22,

            /// <summary>
            /// The GetSetting reply is read as 296 bytes over I2C; GetID and GetSetting both take
            /// the device ID from byte 13 of it.
            /// </summary>
            GetSetting = 0xE01F,
            SetSetting = 0xE11E,
            PlayOP = 0xE21D,

            /// <summary>
            /// The GetSD reply is read as 17 bytes over I2C; GetSDSize takes its value from bytes 7
            /// to 10.
            /// </summary>
            GetSD = 0xEA15,
            SetOP = 0xEB14,

            SetID = 0xEC13,

            /// <summary>
            /// The upload pair: the header frame announces size, byte sum and name, then each data
            /// frame carries a 2-byte packet index; acknowledgements are read with the 12-byte size
            /// both IDs share in GetNeedReadDataSize.
            /// </summary>
            WriteFileHeader = 0xE31C,
            WriteFileData = 0xE41B,

            /// <summary>
            /// GetFiles replies are read as 512 bytes over I2C and parsed by GetImages;
            /// DeleteFile's body is a zero byte followed by the name.
            /// </summary>
            GetFiles = 0xE619,
            DeleteFile = 0xE718,

            /// <summary>
            /// Sent by SetImg with the encoded name as its whole body.
            /// </summary>
            PlayFile = 0xE51A,

            SetStartImg = 0xE916,

            GetDevice = 0xED12
        }

        /// <summary>
        /// GPU类型
        /// </summary>
        public enum LCD5AGPU
        {
            /// <summary>
            /// Written as the first body byte of GPU1 and GPU3 frames.
            /// </summary>
            Vulcan = 0,     // 黄金眼 Vulcan
            Kudan = 1,      // 猛禽/缠绕 eagle
        }

        #endregion 自定义

        /// <summary>
        /// GPU传输参数类型
        /// </summary>
        public enum LCD5AGPUType
        {
            /// <summary>
            /// These values are the record's first byte in GPU1 and GPU3 frames; GPU2General maps
            /// them onto the general numbering, where only Volt (4 to 6) and VRam (5 to 7) change
            /// value.
            /// </summary>
            Load = 0,   // GPU占用率
            Temp = 1,   // GPU温度
            Freq = 2,   // GPU频率
            FanSpeed = 3,  // 显卡键速
            Volt = 4,   // GPU电压
            VRam = 5,   // 显存占用率
        }

        /// <summary>
        /// 通用传输数据类型
        /// </summary>
        public enum LCD5AGeneralType
        {
            /// <summary>
            /// This numbering is the first byte of every record from GetGeneralData, which
            /// overwrites byte 0 with it whatever the source method wrote. IsGPUType treats values
            /// 0 to 7 as GPU types, and IsGeneralCPU treats 8 to 12 as CPU types.
            /// </summary>
            GpuLoad = 0,    // GPU占用率
            GpuTemp = 1,    // GPU温度
            GpuFreq = 2,    // GPU频率
            GpuFanSpeed1 = 3,    // 显卡键速1
            GpuFanSpeed2 = 4,    // 显卡键速2
            GpuFanSpeed3 = 5,    // 显卡键速3
            GpuVolt = 6,
            GpuVRam = 7,   // 显存占用率
            CpuLoad = 8,    // CPU占用率
            CpuTemp = 9,    // CPU温度
            CpuFreq = 10,   // CPU频率
            CpuVolt = 11,   // CPU电压
            CpuRam = 12,    // 内存占用率
        }

        /// <summary>
        /// 头ID
        /// </summary>
        public enum LCD5AHeaderID
        {
            /// <summary>
            /// Only Display appears in the frames built here; it is the third byte of every
            /// outgoing frame and is checked at byte 2 of replies.
            /// </summary>
            Display = 0xA9, // 显示
            TestMode = 0x99,
            MassStorage = 0xD0,
        }


        /// <summary>
        /// 语言
        /// </summary>
        public enum LCD5ALang
        {
            /// <summary>
            /// CurrentLang is cast to a byte and placed in every sensor frame, every time frame and
            /// the upload header.
            /// </summary>
            En = 0,
            Ch = 1
        }

        /// <summary>
        /// 开机动画类型
        /// </summary>
        public enum LCD5AOpType
        {
            /// <summary>
            /// PlayOP sends the chosen value as its only body byte.
            /// </summary>
            Vulcan = 1,   // 黄金眼
            Kudan = 2     // 猛禽
        }
        /// <summary>
        /// 时间类型
        /// </summary>
        public enum LCD5ATimeType
        {
            /// <summary>
            /// CraeteTimeData appends this value as the final body byte.
            /// </summary>
            General = 0,
            Vulcan = 1,   // 黄金眼
            Kudan = 2     // 猛禽
        }

        #region 公开的方法，暴露给外部调用，大部分是数据发送，部分是数据接收

        #region 公开

        /// <summary>
        /// 是否为NVIDIA显卡
        /// </summary>
        public bool IsNVDIA { get; set; }

        /// <summary>
        /// 当前CPU传感器数据
        /// </summary>
        public CPULoadInfo CpuLoadInfo { get; set; }

        /// <summary>
        /// 当前RAM传感器数据
        /// </summary>
        public DRAMLoadInfo DramLoadInfo { get; set; }

        /// <summary>
        /// 当前GPU传感器数据
        /// </summary>
        public GPULoadInfo GpuLoadInfo { get; set; }

        /// <summary>
        /// 当前CPU类型
        /// </summary>
        public LCD5ACPU CurrentCPU { get; set; }

        /// <summary>
        /// USB最大传输包字节数
        /// </summary>
        public int PackageSizeUSB { get; set; } = 0x4000;

        /// <summary>
        /// I2C最大传输包字节数(支持)
        /// </summary>
        public int PackageSizeI2C_1024 { get; set; } = 0x400;

        /// <summary>
        /// I2C最大传输包字节数(支持)
        /// </summary>
        public int PackageSizeI2C_512 { get; set; } = 0x200;

        /// <summary>
        /// I2C速度
        /// </summary>
        public int I2CSpeed { get; set; } = 0x05;

        /// <summary>
        /// Name of the serial port to reopen; UploadFile sets it when it finds a matching port, and
        /// OpenCom does nothing while it is empty.
        /// </summary>
        public string LCD5APortName { get; set; } = "";

        /// <summary>
        /// 当前语言
        /// </summary>
        public LCD5ALang CurrentLang { get; set; } = LCD5ALang.Ch;

        #endregion 公开

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="gHandle"></param>
        /// <param name="logCallback"></param>
        public LCD5ACore(IntPtr gHandle, LogCallbackFun logCallback = null)
        {
            // The callback may stay null; every log call below goes through a null check.
            logFun = logCallback;
            // With a zero handle no NvCard exists, so WriteDataByI2C returns false and only a
            // serial port can carry traffic.
            if (gHandle != IntPtr.Zero)
            {
                NvCard = new NvCard(gHandle);
            }
        }

        #region 获取通用数据

        /// <summary>
        /// Fan speed counted as 100 percent for the bar byte of fan records; e.g. 1800 gives 60,
        /// and any speed above 3000 gives 100.
        /// </summary>
        private double GpuFanMax = 3000;

        private string gpuName = "";

        /// <summary>
        /// Holds the prefixed display name built in the second vendor branch of GetGPUName; for
        /// other names it stays empty, so AllGPUName then encodes an empty string.
        /// </summary>
        private string allGpuName = "";

        // GPU名称
        private byte[] GPUName { get; set; }

        // 所有GPU名称
        private byte[] AllGPUName { get; set; }

        // CPU名称
        private byte[] CPUName { get; set; }

        // 串口类
        private SerialPort LCD5ASerialPort { get; set; }
        /// <summary>
        /// One zero byte returned in place of a GPU name when no GPU data exists, so the frame
        /// layouts still have a name slot.
        /// </summary>
        private byte[] nullGPUByte = new byte[1];

        /// <summary>
        /// 获取CPU名称
        /// </summary>
        /// <returns></returns>
        private byte[] GetCPUName()
        {
            // Without CPU data a single zero byte stands in for the name and nothing is cached, so
            // a later call with data still computes the name.
            if (CpuLoadInfo == null)
            {
                return nullCPUByte;
            }
            // The cached bytes are reused, so CurrentCPU is only updated on the first successful
            // computation.
            if (CPUName != null)
            {
                return CPUName;
            }
            string name = CpuLoadInfo.Name;
            // An empty name is encoded but not cached, and CurrentCPU keeps its previous value.
            if (string.IsNullOrWhiteSpace(name))
            {
                return GetData2Byte("");
            }
            // The vendor test runs on uppercased text, while the replacements below are
            // case-sensitive.
            if (name.ToUpper().Contains("AMD"))
            {
                // Drops the vendor prefix and shortens the series word to a single R.
                name = name?.Replace("AMD ", "").Replace("Ryzen ", "R");
                CurrentCPU = LCD5ACPU.AMD;
            }
            else if (name.ToUpper().Contains("INTEL"))
            {
                // Removes generation prefixes, trademark marks and the " CPU" word. The longer
                // series phrase is replaced before its shorter prefix; otherwise the shorter
                // replacement would match first and leave the trailing word in place.
                name = name?
                    .Replace("11th Gen", "")
                    .Replace("12th Gen", "")
                    .Replace("13th Gen", "")
                    .Replace("14th Gen", "")
                    .Replace("(R)", "")
                    .Replace("(TM)", "")
                    .Replace(" CPU", "")
                    .Replace("Intel Core Ultra", "U")
                    .Replace("Intel Core", "")
                    .Trim().ToUpper();
                CurrentCPU = LCD5ACPU.Intel;
            }
            // A name matching neither vendor branch is encoded uppercased but not trimmed.
            CPUName = GetData2Byte(name.ToUpper());
            return CPUName;
        }
        /// <summary>
        /// One zero byte shared as the CPU name placeholder; callers copy it into their frames like
        /// a real name.
        /// </summary>
        private byte[] nullCPUByte = new byte[1];

        /// <summary>
        /// 获取GPU名称
        /// </summary>
        /// <returns></returns>
        private byte[] GetGPUName(bool isAllName = true)
        {
            // With no GPU data the shared one-byte placeholder is returned and IsNVDIA keeps its
            // previous value.
            if (GpuLoadInfo == null)
            {
                return nullGPUByte;
            }
            string name = GpuLoadInfo.Name;
            // isAllName chooses which cache answers: false gives the short name used by One and
            // Two frames, true gives the prefixed name used by GPU1, GPU3 and time frames.
            if (GPUName != null & !isAllName)
                return GPUName;
            if (AllGPUName != null & isAllName)
                return AllGPUName;
            if (name.ToUpper().Contains("AMD"))
            {
                // Shortens the vendor's series phrase; allGpuName is not set in this branch, so
                // the all-name cache for such cards encodes an empty string.
                name = name?.Replace("AMD Radeon RX", "RX");
                IsNVDIA = false;
            }
            else if (name.ToUpper().Contains("NVIDIA"))
            {
                // Strips the brand words, then the all-name gets a fixed prefix back, so the short
                // name and the all-name differ only by that prefix.
                name = name?
                    .Replace("GeForce ", "")
                    .Replace("NVIDIA ", "");
                allGpuName = "GEFORCE " + name;
                IsNVDIA = true;
            }

            // 获取名字
            if (name != null && name.Length > 0)
            {
                // Both caches are filled together from one name, so afterwards a request for
                // either kind returns without recomputing.
                GPUName = GetData2Byte(name.ToUpper());
                AllGPUName = GetData2Byte(allGpuName.ToUpper());
            }

            if (GPUName != null && !isAllName)
                return GPUName;
            if (AllGPUName != null & isAllName)
                return AllGPUName;
            // Returns a one-byte placeholder when the name is empty and nothing is cached yet;
            // callers copy the result without checking.
            return nullGPUByte;
        }

        /// <summary>
        /// Maps CPU-only numbering onto the general numbering so a CPU record can be tagged for One
        /// and Two frames; values outside the switch fall back to CpuLoad.
        /// </summary>
        private LCD5AGeneralType CPU2General(LCD5ACPUType type)
        {
            switch (type)
            {
                case LCD5ACPUType.Load:
                    return LCD5AGeneralType.CpuLoad;

                case LCD5ACPUType.Temp:
                    return LCD5AGeneralType.CpuTemp;

                case LCD5ACPUType.Freq:
                    return LCD5AGeneralType.CpuFreq;

                case LCD5ACPUType.Volt:
                    return LCD5AGeneralType.CpuVolt;

                case LCD5ACPUType.Ram:
                    return LCD5AGeneralType.CpuRam;

                default:
                    return LCD5AGeneralType.CpuLoad;
            }
        }

        /// <summary>
        /// 获取CPU参数
        /// 1byte - Cmd
        /// 2byte-3byte - value
        /// 4byte - 百分比
        /// </summary>
        /// <returns></returns>
        private byte[] GetCPUData(LCD5ACPUType type, bool isGeneral = false)
        {
            // Record layout: byte 0 is the tag, bytes 1 and 2 the integer value as a
            // HighByte/LowByte pair, and byte 3 the progress-bar value, usually a percentage.
            byte[] data = new byte[4];
            if (!isGeneral)
            {
                data[0] = (byte)type;
            }
            else
            {
                data[0] = (byte)CPU2General(type);
            }
            // Without CPU data the record keeps its tag followed by three zero bytes.
            if (CpuLoadInfo == null)
            {
                return data;
            }

            double value;
            switch (type)
            {
                case LCD5ACPUType.Load:
                    // Load is already a percentage, so the bar byte is the load itself; e.g. 37.8
                    // gives value 37 and bar 37.
                    value = CpuLoadInfo.Load;
                    data[1] = HighByte((int)value);
                    data[2] = LowByte((int)value);
                    //第4byte是进度条长度
                    data[3] = (byte)(value);
                    break;

                case LCD5ACPUType.Temp:
                    value = CpuLoadInfo.CoreTemp;
                    data[1] = HighByte((int)value);
                    data[2] = LowByte((int)value);
                    data[3] = (byte)(value);
                    break;

                case LCD5ACPUType.Freq:
                    value = CpuLoadInfo.CoreClockValue;
                    data[1] = HighByte((int)value);
                    data[2] = LowByte((int)value);
                    // The bar is the clock as a share of CoreClockMax; e.g. 4200 of 5000 gives 84.
                    data[3] = (byte)(value / CpuLoadInfo.CoreClockMax * 100.0);
                    break;

                case LCD5ACPUType.Volt:
                    // Volts are sent as millivolts so they fit in two bytes: 1.25 V becomes 1250,
                    // and with VoltMax 1.5 the bar is 1250 / 1500 * 100 = 83.
                    value = CpuLoadInfo.Volt * 1000.0;
                    data[1] = HighByte((int)value);
                    data[2] = LowByte((int)value);
                    data[3] = (byte)(value / (CpuLoadInfo.VoltMax * 1000.0) * 100.0);
                    break;

                case LCD5ACPUType.Ram:
                    // The RAM record reads DramLoadInfo, a separate sensor object, while keeping
                    // the CPU tag numbering.
                    value = DramLoadInfo.Load;
                    data[1] = HighByte((int)value);
                    data[2] = LowByte((int)value);
                    data[3] = (byte)(value);
                    break;
            }

            return data;
        }

        /// <summary>
        /// 获取通用数据
        /// 1byte - Cmd
        /// 2byte-3byte - value
        /// 4byte - 百分比
        /// </summary>
        /// <returns></returns>
        private byte[] GetGeneralData(LCD5AGeneralType type)
        {
            // Dispatches to the CPU or GPU builders with isGeneral set; the second and third fans
            // are built inline because the GPU numbering has only one fan type.
            byte[] data = new byte[4];
            switch (type)
            {
                case LCD5AGeneralType.GpuLoad:
                    data = GetGPUData(LCD5AGPUType.Load, true);
                    break;

                case LCD5AGeneralType.GpuTemp:
                    data = GetGPUData(LCD5AGPUType.Temp, true);
                    break;

                case LCD5AGeneralType.GpuFreq:
                    data = GetGPUData(LCD5AGPUType.Freq, true);
                    break;

                case LCD5AGeneralType.GpuFanSpeed1:
                    data = GetGPUData(LCD5AGPUType.FanSpeed, true);
                    break;

                case LCD5AGeneralType.GpuFanSpeed2:
                    // With fewer than two fans reported, the record stays all zero apart from the
                    // tag written at the end.
                    if (GpuLoadInfo.FanDatas == null || GpuLoadInfo.FanDatas.Count < 2)
                    {
                        break;
                    }
                    if (GpuLoadInfo.FanDatas == null || GpuLoadInfo.FanDatas[1] == null)
                    {
                        break;
                    }
                    double speed2 = GpuLoadInfo.FanDatas[1].Speed;
                    double percent2 = 0;
                    // Same clamp as the first fan: speeds above GpuFanMax give a bar of 100,
                    // otherwise speed / GpuFanMax * 100.
                    if (GpuFanMax < speed2)
                    {
                        percent2 = 100;
                    }
                    else
                    {
                        percent2 = (speed2 / (GpuFanMax) * 100);
                    }

                    // This tag equals the value the final assignment writes for GpuFanSpeed2.
                    data[0] = 4;
                    data[1] = HighByte((int)speed2);
                    data[2] = LowByte((int)speed2);
                    data[3] = (byte)(percent2);
                    break;

                case LCD5AGeneralType.GpuFanSpeed3:
                    // Needs at least three fan entries; otherwise the record stays zero apart from
                    // the tag.
                    if (GpuLoadInfo.FanDatas == null || GpuLoadInfo.FanDatas.Count < 3)
                    {
                        break;
                    }
                    if (GpuLoadInfo.FanDatas == null || GpuLoadInfo.FanDatas[2] == null)
                    {
                        break;
                    }

                    double speed = GpuLoadInfo.FanDatas[2].Speed;
                    double percent = 0;
                    if (GpuFanMax < speed)
                    {
                        percent = 100;
                    }
                    else
                    {
                        percent = (speed / (GpuFanMax) * 100);
                    }

                    data[0] = 5;
                    data[1] = HighByte((int)speed);
                    data[2] = LowByte((int)speed);
                    data[3] = (byte)percent;
                    break;

                case LCD5AGeneralType.GpuVolt:
                    data = GetGPUData(LCD5AGPUType.Volt, true);
                    break;

                case LCD5AGeneralType.GpuVRam:
                    data = GetGPUData(LCD5AGPUType.VRam, true);
                    break;

                case LCD5AGeneralType.CpuLoad:
                    data = GetCPUData(LCD5ACPUType.Load, true);
                    break;

                case LCD5AGeneralType.CpuTemp:
                    data = GetCPUData(LCD5ACPUType.Temp, true);
                    break;

                case LCD5AGeneralType.CpuFreq:
                    data = GetCPUData(LCD5ACPUType.Freq, true);
                    break;

                case LCD5AGeneralType.CpuVolt:
                    data = GetCPUData(LCD5ACPUType.Volt, true);
                    break;

                case LCD5AGeneralType.CpuRam:
                    data = GetCPUData(LCD5ACPUType.Ram, true);
                    break;
            }
            // Every record ends up tagged with the general type, including the fan branches that
            // broke out early with a zeroed record.
            data[0] = (byte)type;

            return data;
        }

        /// <summary>
        /// Maps GPU numbering to the general numbering; Load, Temp, Freq and FanSpeed keep their
        /// values, and values outside the switch fall back to GpuLoad.
        /// </summary>
        private LCD5AGeneralType GPU2General(LCD5AGPUType type)
        {
            switch (type)
            {
                case LCD5AGPUType.Load:
                    return LCD5AGeneralType.GpuLoad;

                case LCD5AGPUType.Temp:
                    return LCD5AGeneralType.GpuTemp;

                case LCD5AGPUType.Freq:
                    return LCD5AGeneralType.GpuFreq;

                case LCD5AGPUType.FanSpeed:
                    return LCD5AGeneralType.GpuFanSpeed1;

                case LCD5AGPUType.Volt:
                    return LCD5AGeneralType.GpuVolt;

                case LCD5AGPUType.VRam:
                    return LCD5AGeneralType.GpuVRam;

                default:
                    return LCD5AGeneralType.GpuLoad;
            }
        }

        /// <summary>
        /// 获取GPU参数
        /// 1byte - Cmd
        /// 2byte-3byte - value
        /// 4byte - 百分比
        /// </summary>
        /// <returns></returns>
        private byte[] GetGPUData(LCD5AGPUType type, bool isGeneral = false)
        {
            byte[] data = new byte[4];
            data[0] = (byte)type;
            if (!isGeneral)
            {
                data[0] = (byte)type;
            }
            else
            {
                data[0] = (byte)GPU2General(type);
            }

            // Without GPU data the record is the tag plus three zeros; the public GPU senders
            // return false before reaching here in that case.
            if (GpuLoadInfo == null)
            {
                return data;
            }
            double value;
            switch (type)
            {
                case LCD5AGPUType.Load:
                    value = GpuLoadInfo.Load;
                    data[1] = HighByte((int)value);
                    data[2] = LowByte((int)value);
                    //第4byte是进度条长度
                    data[3] = (byte)(value);
                    break;

                case LCD5AGPUType.Temp:
                    // The GPU1/GPU3 layout carries temperature in tenths of a degree, e.g. 65
                    // becomes 650 with bar 65; the general layout sends 65 with bar 65.
                    value = GpuLoadInfo.CoreTemp;
                    if (!isGeneral)
                    {
                        value = GpuLoadInfo.CoreTemp * 10;
                    }
                    data[1] = HighByte((int)value);
                    data[2] = LowByte((int)value);
                    //第4byte温度计进度条
                    //第4byte是黄金眼温度进度条长度单位是10
                    if (!isGeneral)
                    {
                        data[3] = (byte)(value / 10.0);
                    }
                    else
                    {
                        data[3] = (byte)(value);
                    }
                    break;

                case LCD5AGPUType.Freq:
                    value = GpuLoadInfo.CoreClockValue;
                    data[1] = HighByte((int)value);
                    data[2] = LowByte((int)value);
                    // The bar is the core clock as a share of CoreClockMax; e.g. 1500 of 2000
                    // gives 75.
                    data[3] = (byte)(value / (GpuLoadInfo.CoreClockMax) * 100);
                    break;

                case LCD5AGPUType.FanSpeed:
                    // Only the first fan is used; with no fan list or a null first entry, the
                    // value and bar stay zero.
                    if (GpuLoadInfo.FanDatas != null && GpuLoadInfo.FanDatas.FirstOrDefault() != null)
                    {
                        double speed = GpuLoadInfo.FanDatas.FirstOrDefault().Speed;
                        double percent = 0;
                        if (GpuFanMax < speed)
                        {
                            percent = 100;
                        }
                        else
                        {
                            percent = (speed / (GpuFanMax) * 100);
                        }
                        data[1] = HighByte((int)speed);
                        data[2] = LowByte((int)speed);
                        data[3] = (byte)percent;
                    }
                    break;

                case LCD5AGPUType.Volt:
                    // Millivolts as on the CPU side; e.g. 0.95 V against a 1.1 V maximum gives 950
                    // and bar 86.
                    value = GpuLoadInfo.CoreVolt * 1000;
                    data[1] = HighByte((int)value);
                    data[2] = LowByte((int)value);
                    data[3] = (byte)(value / ((GpuLoadInfo.CoreVoltMax) * 1000) * 100);
                    break;

                case LCD5AGPUType.VRam:
                    // Memory load is a percentage, so the value bytes and the bar byte carry the
                    // same number.
                    value = GpuLoadInfo.MemoryLoad;
                    data[1] = HighByte((int)value);
                    data[2] = LowByte((int)value);
                    data[3] = (byte)GpuLoadInfo.MemoryLoad;
                    break;
            }

            return data;
        }

        #endregion 获取通用数据

        #region 获取心跳包数据

        /// <summary>
        /// Gives the I2C read length for a reply; commands not listed get 0, so ReadDataByI2C reads
        /// a single byte for them.
        /// </summary>
        private int GetNeedReadDataSize(LCD5ACmdID cmd)
        {
            int size = 0;

            if (cmd == LCD5ACmdID.GetSetting)
                size = 296;
            else if (cmd == LCD5ACmdID.GetSD)
                size = 17;
            else if (cmd == LCD5ACmdID.GetFiles)
                size = 512;
            else if (cmd == LCD5ACmdID.WriteFileHeader || cmd == LCD5ACmdID.WriteFileData)
                size = 12;

            return size;
        }

        /// <summary>
        /// 创建命令数据
        /// </summary>
        /// <param name="id"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        private byte[] CreateCommand(LCD5ACmdID id, byte[] body)
        {
            // Frame layout: 3 header bytes, 2 length bytes, 2 command bytes, the body, then 2
            // trailing bytes left for CheckSum. The length field counts the command, body and
            // trailing bytes, so a 1-byte body gives length 5 and a 10-byte frame.
            byte[] package;
            // 头
            byte[] header = new byte[] { HighByte(LCD5AFlag), LowByte(LCD5AFlag), (byte)LCD5AHeaderID.Display };

            int bodyLen = 0;
            if (body != null)
                bodyLen = body.Length;

            // 长度
            var len = bodyLen + 2 + 2;

            // 长度+命令
            byte[] lenCmd = new byte[] { HighByte(len), LowByte(len), HighByte((int)id), LowByte((int)id) };

            package = new byte[7 + bodyLen + 2];
            int index = 0;

            // 装填头
            header.CopyTo(package, index);
            index += header.Length;

            // 装填长度+命令
            lenCmd.CopyTo(package, index);
            index += lenCmd.Length;

            if (body != null)
                body.CopyTo(package, index);

            // CheckSum from the base class finishes the frame in place; replies pass CheckData
            // only when their last two bytes hold the 16-bit sum of all earlier bytes.
            CheckSum(ref package);

            return package;
        }

        /// <summary>
        /// Returns only the header and length bytes of a frame, with no command, body or checksum.
        /// </summary>
        private byte[] CreateDisplayHeader(int datalength)
        {
            byte[] header = new byte[] { HighByte(LCD5AFlag), LowByte(LCD5AFlag), (byte)LCD5AHeaderID.Display, HighByte(datalength), LowByte(datalength) };

            return header;
        }

        /// <summary>
        /// 构建cpu1参数数据
        /// </summary>
        /// <param name="type">参数类型</param>
        /// <returns></returns>
        private byte[] CreateCPU1Data(LCD5ACPUType type)
        {
            // 获取显示数据
            var value = GetCPUData(type);
            // 获取CPU名称(不带AMD INTEL)
            var name = GetCPUName();

            // Body: CPU kind, language, the 4-byte record, then the name, so a 9-byte name gives a
            // 15-byte body. The kind byte reads CurrentCPU after GetCPUName has run, so even the
            // first call carries the kind detected from the name.
            byte[] package = new byte[2 + value.Length + name.Length];

            package[0] = (byte)CurrentCPU;
            package[1] = (byte)CurrentLang;
            int index = 2;
            value.CopyTo(package, index);
            index += value.Length;
            name.CopyTo(package, index);

            return CreateCommand(LCD5ACmdID.CPU1, package);
        }

        /// <summary>
        /// 构建cpu5参数数据
        /// </summary>
        /// <returns></returns>
        private byte[] CreateCPU5Data()
        {
            // Five records in the fixed order load, temperature, clock, voltage, RAM, 4 bytes
            // each, so the name starts at offset 22 of the body.
            var load = GetCPUData(LCD5ACPUType.Load);
            var temp = GetCPUData(LCD5ACPUType.Temp);
            var freq = GetCPUData(LCD5ACPUType.Freq);
            var volt = GetCPUData(LCD5ACPUType.Volt);
            var ram = GetCPUData(LCD5ACPUType.Ram);

            // 获取CPU名称(不带AMD INTEL)
            var name = GetCPUName();
            byte[] package = new byte[2 + 4 * 5 + name.Length];

            package[0] = (byte)CurrentCPU;
            package[1] = (byte)CurrentLang;
            int index = 2;
            // 装载load数据
            load.CopyTo(package, index);
            index += load.Length;
            // 装载temp数据
            temp.CopyTo(package, index);
            index += temp.Length;
            // 装载freq数据
            freq.CopyTo(package, index);
            index += freq.Length;
            // 装载volt数据
            volt.CopyTo(package, index);
            index += volt.Length;
            // 装载ram数据
            ram.CopyTo(package, index);
            index += ram.Length;
            // CPU名称
            name.CopyTo(package, index);

            return CreateCommand(LCD5ACmdID.CPU5, package);
        }

        /// <summary>
        /// 构建gpu1参数数据
        /// </summary>
        /// <param name="gpuType"></param>
        /// <param name="paramType"></param>
        /// <returns></returns>
        private byte[] CreateGPU1Data(LCD5AGPU gpuType, LCD5AGPUType paramType)
        {
            // data数据
            var paramData = GetGPUData(paramType);
            // 时间
            var time = GetTime();
            // 显卡名称
            var name = GetGPUName();
            // Body: GPU kind, language, the 4-byte record, the time bytes from GetTime, then the
            // prefixed GPU name.
            byte[] package = new byte[2 + paramData.Length + name.Length + time.Length];
            package[0] = (byte)gpuType;
            package[1] = (byte)CurrentLang;
            int index = 2;
            // 数据
            paramData.CopyTo(package, index);
            index += paramData.Length;
            // 时间
            time.CopyTo(package, index);
            index += time.Length;
            // 显卡名称
            name.CopyTo(package, index);

            return CreateCommand(LCD5ACmdID.GPU1, package);
        }

        /// <summary>
        /// 构建gpu3参数数据
        /// </summary>
        /// <param name="gpuType">显卡类型</param>
        /// <param name="type">1:load+temp+freq,2:fanspeed+power+vram</param>
        /// <returns></returns>
        private byte[] CreateGPU3Data(LCD5AGPU gpuType, int type)
        {
            // type 1 selects load, temperature and clock; any other value selects fan, voltage and
            // VRAM.
            byte[] par1, par2, par3;
            // 获取显示数据
            if (type == 1)
            {
                par1 = GetGPUData(LCD5AGPUType.Load);
                par2 = GetGPUData(LCD5AGPUType.Temp);
                par3 = GetGPUData(LCD5AGPUType.Freq);
            }
            else
            {
                par1 = GetGPUData(LCD5AGPUType.FanSpeed);
                par2 = GetGPUData(LCD5AGPUType.Volt);
                par3 = GetGPUData(LCD5AGPUType.VRam);
            }
            // 名称
            var name = GetGPUName();

            // Three 4-byte records after the kind and language bytes put the name at offset 14.
            byte[] package = new byte[2 + 4 * 3 + name.Length];

            package[0] = (byte)gpuType;
            package[1] = (byte)CurrentLang;
            int index = 2;
            par1.CopyTo(package, index);
            index += par1.Length;
            par2.CopyTo(package, index);
            index += par2.Length;
            par3.CopyTo(package, index);
            index += par3.Length;
            name.CopyTo(package, index);

            return CreateCommand(LCD5ACmdID.GPU3, package);
        }

        /// <summary>
        /// 是否为CPU类型
        /// </summary>
        /// <param name="paramType"></param>
        /// <returns></returns>
        private bool IsGeneralCPU(LCD5AGeneralType paramType)
        {
            // Decides which name goes into a One frame; any value not listed here, including
            // values outside the enum, gets the GPU name.
            if (paramType == LCD5AGeneralType.CpuTemp ||
                paramType == LCD5AGeneralType.CpuFreq ||
                paramType == LCD5AGeneralType.CpuLoad ||
                paramType == LCD5AGeneralType.CpuVolt ||
                paramType == LCD5AGeneralType.CpuRam)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 构建通用数据
        /// </summary>
        /// <param name="paramType"></param>
        /// <returns></returns>
        private byte[] CreateGeneral1Data(LCD5AGeneralType paramType)
        {
            // data数据
            var paramData = new byte[5];
            // The fifth byte of paramData is never written, so each One frame carries a zero after
            // the 4-byte record.
            GetGeneralData(paramType).CopyTo(paramData, 0);
            byte[] names = new byte[1];

            if (IsGeneralCPU(paramType))
            {
                names = GetCPUName();
            }
            else
            {
                names = GetGPUName(false);
            }

            // Body: language, the 5 record bytes, then the CPU name or short GPU name; e.g. a
            // 5-byte name gives an 11-byte body.
            byte[] package = new byte[1 + paramData.Length + names.Length];
            package[0] = (byte)CurrentLang;
            int index = 1;
            // 数据
            paramData.CopyTo(package, index);
            index += paramData.Length;

            // 显卡/CPU名称
            names.CopyTo(package, index);

            return CreateCommand(LCD5ACmdID.One, package);
        }

        /// <summary>
        /// 构建通用数据
        /// </summary>
        /// <param name="cpuParam"></param>
        /// <param name="gpuParam"></param>
        /// <returns></returns>
        private byte[] CreateGeneral2Data(LCD5AGeneralType cpuParam, LCD5AGeneralType gpuParam)
        {
            // data数据
            var cpu = GetGeneralData(cpuParam);
            var gpu = GetGeneralData(gpuParam);

            var cpuName = GetCPUName();
            var gpuName = GetGPUName(false);

            // The records go CPU then GPU, but the names go GPU then CPU, so the names appear in
            // the opposite order to the records.
            byte[] package = new byte[1 + cpu.Length + gpu.Length + cpuName.Length + gpuName.Length];
            package[0] = (byte)CurrentLang;
            int index = 1;
            // CPU数据
            cpu.CopyTo(package, index);
            index += cpu.Length;
            // GPU数据
            gpu.CopyTo(package, index);
            index += gpu.Length;

            // GPU名称
            gpuName.CopyTo(package, index);
            index += gpuName.Length;

            // CPU名称
            cpuName.CopyTo(package, index);

            return CreateCommand(LCD5ACmdID.Two, package);
        }

        /// <summary>
        /// Body: time bytes, language, prefixed GPU name, then the time type as the last byte.
        /// </summary>
        private byte[] CraeteTimeData(LCD5ATimeType type)
        {
            // 时间
            var time = GetTime();
            // 显卡名称
            var name = GetGPUName(true);
            byte[] package = new byte[time.Length + 1 + name.Length + 1];
            int index = 0;
            // 时间
            time.CopyTo(package, 0);
            index += time.Length;

            new byte[1] { (byte)CurrentLang }.CopyTo(package, index);
            index++;
            // 显卡名称
            name.CopyTo(package, index);
            index += name.Length;

            new byte[] { (byte)type }.CopyTo(package, index);
            return CreateCommand(LCD5ACmdID.Time, package);
        }

        #endregion 获取心跳包数据

        /// <summary>
        /// 写入cpu1参数
        /// </summary>
        /// <param name="type"></param>
        public bool SetCPU1(LCD5ACPUType type)
        {
            // Each sender locks the instance, so building and writing a frame is serialised with
            // every other locked call; the lock is re-entrant, so nested locked calls on the same
            // thread do not block.
            lock (this)
            {
                return WriteData(CreateCPU1Data(type));
            }
        }

        /// <summary>
        /// 写入cpu5参数
        /// </summary>
        public bool SetCPU5()
        {
            lock (this)
            {
                return WriteData(CreateCPU5Data());
            }
        }

        /// <summary>
        /// 写入GPU1参数
        /// </summary>
        /// <param name="gpuType"></param>
        /// <param name="type"></param>
        public bool SetGPU1(LCD5AGPU gpuType, LCD5AGPUType type)
        {
            lock (this)
            {
                // Returns false without touching the bus when no GPU data is set; SetCPU1 and
                // SetCPU5 have no such check and send zeroed records with the placeholder name
                // instead.
                if (GpuLoadInfo == null)
                {
                    return false;
                }
                return WriteData(CreateGPU1Data(gpuType, type));
            }
        }

        /// <summary>
        /// 写入GPU3参数
        /// </summary>
        /// <param name="gpuType"></param>
        /// <param name="type"></param>
        public bool SetGPU3(LCD5AGPU gpuType, int type)
        {
            lock (this)
            {
                if (GpuLoadInfo == null)
                {
                    return false;
                }
                return WriteData(CreateGPU3Data(gpuType, type));
            }
        }

        /// <summary>
        /// 写入通用参数
        /// </summary>
        /// <param name="paramType"></param>
        public bool SetGeneral1(LCD5AGeneralType paramType)
        {
            lock (this)
            {
                // GPU-typed requests need GPU data and all others need CPU data, the same split
                // IsGeneralCPU uses later when picking the name.
                if (GpuLoadInfo == null && IsGPUType(paramType))
                {
                    return false;
                }
                if (CpuLoadInfo == null && !IsGPUType(paramType))
                {
                    return false;
                }
                return WriteData(CreateGeneral1Data(paramType));
            }
        }

        /// <summary>
        /// 写入通用参数
        /// </summary>
        /// <param name="cpuParam"></param>
        /// <param name="gpuParam"></param>
        public bool SetGeneral2(LCD5AGeneralType cpuParam, LCD5AGeneralType gpuParam)
        {
            lock (this)
            {
                // Both sensor objects are required because the frame carries one record and one
                // name from each side.
                if (GpuLoadInfo == null)
                {
                    return false;
                }
                if (CpuLoadInfo == null)
                {
                    return false;
                }
                return WriteData(CreateGeneral2Data(cpuParam, gpuParam));
            }
        }

        /// <summary>
        /// 写入时间参数
        /// </summary>
        /// <param name="type"></param>
        public bool SetTime(LCD5ATimeType type)
        {
            // No sensor check here; the name slot falls back to the one-byte placeholder when GPU
            // data is missing.
            lock (this)
            {
                return WriteData(CraeteTimeData(type));
            }
        }

        /// <summary>
        /// 是否是GPU类型
        /// </summary>
        /// <returns></returns>
        private bool IsGPUType(LCD5AGeneralType type)
        {
            #region 判断条件

            // Covers general values 0 to 7, the GPU records and the three fan slots.
            if (type == LCD5AGeneralType.GpuVolt ||
                type == LCD5AGeneralType.GpuFreq ||
                type == LCD5AGeneralType.GpuLoad ||
                type == LCD5AGeneralType.GpuTemp ||
                type == LCD5AGeneralType.GpuVRam ||
                type == LCD5AGeneralType.GpuVolt ||
                type == LCD5AGeneralType.GpuFanSpeed1 ||
                type == LCD5AGeneralType.GpuFanSpeed2 ||
                type == LCD5AGeneralType.GpuFanSpeed3)
            {
                return true;
            }
            return false;

            #endregion 判断条件
        }
        #region LCD修改_功能指令

        /// <summary>
        /// 设置ID，1-99
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns></returns>
        public bool SetID(int id)
        {
            // Only the low byte of id is sent; e.g. 300 goes out as 44.
            lock (this)
            {
                byte[] OptionId = new byte[1] { (byte)id };
                return WriteData(CreateCommand(LCD5ACmdID.SetID, OptionId));
            }
        }

        /// <summary>
        /// 获取当前lcd的ID
        /// </summary>
        /// <returns></returns>
        public int GetID()
        {
            lock (this)
            {
                // Up to five attempts, with a 100 ms pause after each failed one; returns -1 if no
                // reply validates.
                for (int i = 0; i < 5; i++)
                {
                    // index is the reply's length field; the last checksum byte sits at length + 4
                    // because the frame adds 5 header and length bytes, e.g. length 20 gives a
                    // 25-byte frame ending at index 24.
                    int index = 0;
                    var resultE = ReadDataC(CreateCommand(LCD5ACmdID.GetSetting, new byte[0]), (int)LCD5ACmdID.GetSetting);
                    if (resultE != null && resultE.Length > 4)
                        index = (resultE[4] + (resultE[3] << 8));
                    if (resultE != null && CheckDataEx((int)LCD5ACmdID.GetSetting, resultE, index + 4))
                    {
                        // Byte 13 is the position GetSetting stores as Id, offset 6 after the
                        // 7-byte header.
                        return resultE[13];
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// LCD5设备子系统ID
        /// </summary>
        private const int LCD5ID = 0x7377;    // 29559

        //枚举LCD设备
        public static bool ExistLCD5A(NvCard nvCard)
        {
            // Only boards whose low 16 bits of subSystemId equal LCD5ID are probed; the upper bits
            // are ignored.
            if ((nvCard.CardInfo.subSystemId & 0x0000FFFF) == LCD5ID)
            {
                // Each of five rounds tries an 8-byte read at rising bus speeds and stops at the
                // first success among the first three. The 850 kHz result has no break after it,
                // so it decides the answer only when it comes in the final round.
                int trys = 5;
                bool ret = false;
                do
                {
                    trys--;

                    byte[] buff = new byte[8];
                    ret = nvCard.ReadFromi2c(0x79, 0x0, 0, buff, (uint)buff.Count(), evreNia_NV_I2C_SPEED.NVAPI_I2C_SPEED_400KHZ);
                    if (ret)
                        break;

                    ret = nvCard.ReadFromi2c(0x79, 0x0, 0, buff, (uint)buff.Count(), evreNia_NV_I2C_SPEED.NVAPI_I2C_SPEED_600KHZ);
                    if (ret)
                        break;

                    ret = nvCard.ReadFromi2c(0x79, 0x0, 0, buff, (uint)buff.Count(), evreNia_NV_I2C_SPEED.NVAPI_I2C_SPEED_700KHZ);
                    if (ret)
                        break;

                    ret = nvCard.ReadFromi2c(0x79, 0x0, 0, buff, (uint)buff.Count(), evreNia_NV_I2C_SPEED.NVAPI_I2C_SPEED_850KHZ);
                    Thread.Sleep(100);

                } while (trys > 0);

                return ret;
            }

            return false;
        }

        /// <summary>
        /// 删除mov,传递文件名
        /// </summary>
        /// <param name="lcdFileName"></param>
        public void DeleteMov(string lcdFileName)
        {
            lock (this)
            {
                byte[] lcdFileNameByte = GetData2Byte(lcdFileName);
                // The body is a zero byte followed by the name bytes; e.g. a 6-byte name gives a
                // 7-byte body.
                byte[] OptionId = new byte[lcdFileNameByte.Length + 1];
                lcdFileNameByte.CopyTo(OptionId, 1);
                WriteData(CreateCommand(LCD5ACmdID.DeleteFile, OptionId));
            }
        }

        /// <summary>
        /// 写对应机型开机信息
        /// </summary>
        public void SetOP(int opType)
        {
            lock (this)
            {
                // Only the low byte of opType is sent.
                byte[] bytes = new byte[1] { (byte)opType };
                WriteData(CreateCommand(LCD5ACmdID.SetOP, bytes));
            }
        }

        /// <summary>
        /// 写下一个开机的图片名称
        /// </summary>
        public void SetImg(string name)
        {
            lock (this)
            {
                byte[] bytes = GetData2Byte(name);
                WriteData(CreateCommand(LCD5ACmdID.PlayFile, bytes));
            }
        }

        /// <summary>
        /// 获得存储在mov中的文件名
        /// </summary>
        /// <returns></returns>
        public List<LCD5AFileInfo> GetImages()
        {
            lock (this)
            {
                List<LCD5AFileInfo> fileNames = new List<LCD5AFileInfo>();
                // The reply is read using the GetFiles size, so over I2C 512 bytes are read.
                byte[] resultE = ReadDataC(CreateCommand(LCD5ACmdID.GetFiles, null), (int)LCD5ACmdID.GetFiles);
                // A reply of 10 bytes or fewer is treated as empty. An empty array from a failed
                // write or a serial timeout also ends here with an empty list.
                if (resultE.Length <= 10)
                {
                    logFun?.Invoke("读取数据为空");
                    return fileNames;
                }

                // Parsing starts after the 7-byte header; each entry is one skipped byte, a 4-byte
                // size, and a zero-terminated ASCII name.
                List<byte> resultData = (resultE.Skip(7)).ToList();
                // Stops once 7 or fewer bytes remain, so trailing bytes after the last entry are
                // not parsed.
                while (resultData.Count > 7)
                {
                    resultData = (resultData.Skip(1)).ToList();
                    var bytes = resultData.Take(4);
                    resultData = (resultData.Skip(4)).ToList();

                    // IndexOf returns -1 when no terminator is left, and 0 or 1 for names shorter
                    // than two bytes; all three end the list.
                    if (resultData.IndexOf((byte)0x00) <= 1)
                    {
                        break;
                    }

                    var byteName = resultData.Take(resultData.IndexOf((byte)0x00));
                    // Skips past the name and its terminator to the next entry.
                    resultData = (resultData.Skip(resultData.IndexOf((byte)0x00) + 1)).ToList();

                    LCD5AFileInfo fileInfo = new LCD5AFileInfo()
                    {
                        FileName = Encoding.ASCII.GetString(byteName.ToArray()),
                        FileSize = BytesToInt(bytes.ToArray())
                    };
                    fileNames.Add(fileInfo);
                }

                return fileNames;
            }
        }

        /// <summary>
        /// 获取SD总大小
        /// </summary>
        /// <returns></returns>
        public double GetSDSize()
        {
            lock (this)
            {
                byte[] resultE = ReadDataC(CreateCommand(LCD5ACmdID.GetSD, null), (int)LCD5ACmdID.GetSD);
                // Needs bytes 7 to 10; a short or empty reply reports 0.
                if (resultE == null || resultE.Length < 11)
                {
                    return 0;
                }
                byte[] sizeByte = new byte[4];
                for (int j = 0; j < 4; j++)
                {
                    // The four bytes after the 7-byte header hold the size, which BytesToInt
                    // converts.
                    sizeByte[j] = resultE[7 + j];
                }

                return BytesToInt(sizeByte);
            }
        }

        /// <summary>
        /// 设置开机动画命令
        /// </summary>
        /// <param name="name">PAK名字</param>
        /// <returns></returns>
        public bool SetStartIMG(string name)
        {
            lock (this)
            {
                byte[] bytes = GetData2Byte(name);
                return WriteData(CreateCommand(LCD5ACmdID.SetStartImg, bytes));
            }
        }

        /// <summary>
        /// 上传镜像
        /// </summary>
        /// <param name="fileData">文件数据</param>
        /// <param name="pakName">PAK名字</param>
        /// <param name="func">进度回调</param>
        /// <returns></returns>
        public int UploadImage(byte[] fileData, string pakName, LCD5A_UploadImgProgressFunc func = null)
        {
            // Holds the instance lock for the whole upload, so other locked senders wait until it
            // ends; the nested GetSDSize and GetSetting calls re-enter the same lock.
            lock (this)
            {
                try
                {
                    // Set for the whole upload and cleared in finally, which also covers early
                    // returns and exceptions.
                    IsUploading = true;

                    // 检查数据
                    var emptySpace = GetSDSize();
                    // Requires 1024 bytes to spare; if GetSDSize reports 0 because no reply came,
                    // the limit is -1024 and every upload returns 3.
                    if (fileData.Length > (emptySpace - 1024))
                    {
                        return 3;
                    }

                    // 模式选择
                    Thread.Sleep(100);
                    // The header frame must be accepted before any data frame is sent; otherwise
                    // 12 is returned.
                    if (ModeUpload(fileData, pakName))
                    {
                        Thread.Sleep(100);
                        return UploadFile(fileData, func);
                    }
                    else
                    {
                        return 12;
                    }
                }
                catch (Exception ex)
                {
                    logFun?.Invoke(ex.ToString());
                    // Any exception, for example from indexing a short reply, is logged and
                    // reported as 11.
                    return 11;
                }
                finally
                {
                    IsUploading = false;
                }
            }
        }

        /// <summary>
        /// Builds the header body: a zero byte, the file length from IntToBytes, two bytes of the
        /// byte sum, the language, and the name.
        /// </summary>
        private bool ModeUpload(byte[] fileData, string fileName)
        {
            List<byte> list = new List<byte>();
            // head
            list.Add(0x00);
            // size
            list.AddRange(IntToBytes(fileData.Length));
            // sum
            var sum = 0;
            // Sums every file byte as an int; e.g. bytes 0x10, 0x20 and 0xFF sum to 0x12F, and
            // HighByte and LowByte take two bytes of that total.
            foreach (var item in fileData)
            {
                sum += item;
            }
            list.Add(HighByte(sum));
            list.Add(LowByte(sum));
            // 语言
            list.Add((byte)CurrentLang);
            // name
            list.AddRange(GetData2Byte(fileName));

            // 转byte
            var bytes = list.ToArray();

            WriteData(CreateCommand(LCD5ACmdID.WriteFileHeader, bytes));
            // The device gets a full second before its answer is read.
            Thread.Sleep(1000);
            // Read with the WriteFileData size key, which like WriteFileHeader gives 12 bytes over
            // I2C.
            var result = ReadData((int)LCD5ACmdID.WriteFileData);
            // The status byte sits three from the end, just before the two checksum bytes; only
            // 0x01 counts as acceptance.
            if (result != null && result[result.Length - 3] == 0x01)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns 0 when every packet is acknowledged, and 5 when I2C writes keep failing or the
        /// first packet is never acknowledged. Device status bytes 2, 3 and 5 return 7, 8 and 10.
        /// </summary>
        private int UploadFile(byte[] file, LCD5A_UploadImgProgressFunc func = null)
        {
            // check com
            bool isCOM = (LCD5ASerialPort != null && LCD5ASerialPort.IsOpen);
            // On I2C, asks the device for its ID and looks for a serial port reporting the same
            // ID. If one is found it becomes LCD5ASerialPort, and the rest of this upload and
            // later traffic go through it.
            if (NvCard != null && !isCOM)
            {
                var info = GetSetting();
                var port = GetCOMCheckID(info.Id);
                if (port != null)
                {
                    LCD5ASerialPort = port;
                    LCD5APortName = port.PortName;
                    isCOM = true;
                }
            }

            // choose package size
            int packageSize;

            // Serial packets hold 16384 data bytes, and I2C packets hold 512 or 1024, chosen by
            // Upload512Flag.
            if (isCOM)
            {
                packageSize = PackageSizeUSB;
            }
            else
            {
                if (Upload512Flag)
                {
                    packageSize = PackageSizeI2C_512;
                }
                else
                {
                    packageSize = PackageSizeI2C_1024;
                }

            }
            // package size
            var count = file.Length / packageSize;
            // Rounds up; e.g. 2500 bytes at 1024 per packet give 3 packets, the last holding 452
            // bytes.
            if ((file.Length % packageSize) != 0)
            {
                count++;
            }

            for (int i = 0; i < count; i++)
            {
                if (i < 0)
                {
                    logFun?.Invoke("数据包下标异常");
                    return 4;
                }

                byte[] package;
                // Only the last packet may be short, and every packet reserves two leading bytes
                // for its index.
                if (i == (count - 1) && (file.Length % packageSize) > 0)
                {
                    package = new byte[(file.Length % packageSize) + 2];
                    for (int j = 0; j < (file.Length % packageSize); j++)
                    {
                        package[j + 2] = file[(i * packageSize) + j];
                    }
                }
                else
                {
                    package = new byte[packageSize + 2];
                    for (int j = 0; j < packageSize; j++)
                    {
                        package[j + 2] = file[(i * packageSize) + j];
                    }
                }

                package[0] = HighByte(i);
                package[1] = LowByte(i);

                // A full 1024-byte I2C packet becomes a 1026-byte body and a 1035-byte frame.
                byte[] dataCommand = CreateCommand(LCD5ACmdID.WriteFileData, package);

                // Pause before each packet: 10 ms on serial, 30 ms on I2C.
                if (isCOM)
                {
                    Thread.Sleep(10);
                }
                else
                {
                    Thread.Sleep(30);
                }
                bool isSuccess = false;
                bool isWriteOK = false;
                if (isCOM)
                {
                    // Serial writes are sent once and their result is not checked; the
                    // acknowledgement loop below decides success.
                    WriteData(dataCommand);
                }
                else
                {
                    // 循环写入数据10次
                    for (int writeCount = 0; writeCount < 10; writeCount++)
                    {
                        // I2C writes are retried up to 10 times, 100 ms apart after a failure,
                        // with a 30 ms pause after a success; ten failures end the upload with 5.
                        if (isWriteOK)
                        {
                            break;
                        }
                        else
                        {
                            // 写入数据
                            if (WriteData(dataCommand))
                            {
                                isWriteOK = true;
                                Thread.Sleep(30);
                            }
                            else
                            {
                                Thread.Sleep(100);
                            }
                        }
                    }
                    if (!isWriteOK)
                    {
                        return 5;
                    }
                }

                // 读取10次数据
                int resendIndex = -1;
                // Up to 10 reads per packet wait for an acknowledgement, 2 ms apart on serial and
                // 30 ms on I2C; replies that fail CheckData are ignored.
                for (int writeCount = 0; writeCount < 10; writeCount++)
                {
                    if (isCOM)
                    {
                        Thread.Sleep(2);
                    }
                    else
                    {
                        Thread.Sleep(30);
                    }

                    // Acknowledgements carry the WriteFileHeader command ID, which CheckData
                    // compares at bytes 5 and 6.
                    var result = ReadData((int)LCD5ACmdID.WriteFileHeader);
                    if (!isCOM)
                    {
                        // On I2C a leading 0xCF byte is dropped before the frame is checked.
                        if (result[0] == 0xcf)
                        {
                            result = (result.Skip(1)).ToArray();
                        }
                    }

                    if (CheckData((int)LCD5ACmdID.WriteFileHeader, result))
                    {
                        // Bytes 7 and 8 hold the packet index the device refers to; a different
                        // index together with status 0x04 requests a resend from that index.
                        if ((((result[8] + (result[7] << 8)) != i) &&
                            result[result.Length - 3] == 0x04))
                        {
                            resendIndex = result[8] + (result[7] << 8);
                            break;
                        }
                        else
                        {
                            // Status 0x01 confirms the packet and reports progress as a
                            // percentage, e.g. packet 0 of 4 reports 25; statuses not listed here
                            // keep the read loop running.
                            if (result[result.Length - 3] == 0x01)
                            {
                                func?.Invoke(((double)(i + 1) / count) * 100);
                                isSuccess = true;
                                break;
                            }
                            else if (result[result.Length - 3] == 0x02)
                            {
                                return 7;
                            }
                            else if (result[result.Length - 3] == 0x03)
                            {
                                return 8;
                            }
                            else if (result[result.Length - 3] == 0x05)
                            {
                                return 10;
                            }
                        }
                    }
                }

                // The loop's i++ follows, so setting i to resendIndex - 1 resends from
                // resendIndex: e.g. at packet 5 a request for 3 sets i to 2, and the next pass
                // sends 3. At packet 0 the loop moves on to packet 1.
                if (resendIndex != -1)
                {
                    i = ((i == 0) ? 0 : (resendIndex - 1));
                }
                else if (!isSuccess)
                {
                    // With no acknowledgement, packet 0 ends the upload with 5; later packets step
                    // back two so the previous packet is sent again, e.g. from 4 to 2, then i++
                    // gives 3.
                    if ((i - 1) == -1)
                    {
                        return 5;
                    }
                    else
                    {
                        i = i - 2;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 检查数据
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="data"></param>
        /// <param name="lastIndex"></param>
        /// <returns></returns>
        private bool CheckDataEx(int cmd, byte[] data, int lastIndex)
        {
            // Needs at least the 7 header bytes plus the two checksum bytes.
            if (data == null || data.Length < 9)
            {
                return false;
            }
            // On the I2C path, a reply starting with 0xCF is rejected when any of bytes 1 to 3 is
            // zero.
            if (LCD5ASerialPort == null || !LCD5ASerialPort.IsOpen)
            {
                if (data[0] == 0xCF)
                {
                    if (data[1] == 0 || data[2] == 0 || data[3] == 0)
                    {
                        return false;
                    }
                }
            }

            // lastIndex is the caller's position for the low checksum byte and must lie inside the
            // array.
            if (lastIndex >= data.Length)
            {
                return false;
            }

            // The full 16-bit length field gives the frame size.
            int length = ((data[3] << 8) | data[4]) + 5;
            if (data.Length < length)
            {
                return false;
            }

            // The sum is kept in a ushort and wraps at 65536; it covers every byte before the two
            // checksum bytes.
            ushort sum = 0;
            for (int i = 0; i < length - 2; i++)
            {
                sum += data[i];
            }

            // The checksum is read at the caller's lastIndex rather than at the end of the
            // computed frame; GetID passes the length field plus 4, the same position CheckData
            // would use.
            if (data[lastIndex - 1] == HighByte(sum) &&
                data[lastIndex] == LowByte(sum) &&
                data[0] == HighByte(LCD5AFlag) &&
                data[1] == LowByte(LCD5AFlag) &&
                data[2] == (byte)LCD5AHeaderID.Display &&
                data[5] == HighByte(cmd) &&
                data[6] == LowByte(cmd))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 检查数据
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool CheckData(int cmd, byte[] data)
        {
            // Same frame rules as CheckDataEx, with the checksum taken from the last two bytes of
            // the computed frame; extra bytes after the frame are allowed.
            if (data == null || data.Length < 9)
            {
                return false;
            }

            // The frame size is the length field plus 5; e.g. a field of 7 gives 12 bytes, the
            // acknowledgement size the uploads read.
            int length = ((data[3] << 8) | data[4]) + 5;
            if (data.Length < length)
            {
                return false;
            }

            ushort sum = 0;
            for (int i = 0; i < length - 2; i++)
            {
                sum += data[i];
            }

            if (data[length - 2] == HighByte(sum) &&
                data[length - 1] == LowByte(sum) &&
                data[0] == HighByte(LCD5AFlag) &&
                data[1] == LowByte(LCD5AFlag) &&
                data[2] == (byte)LCD5AHeaderID.Display &&
                data[5] == HighByte(cmd) &&
                data[6] == LowByte(cmd))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 读取当前使用的lcd数据
        /// </summary>
        /// <returns></returns>
        public LCD5ASetting GetSetting()
        {
            lock (this)
            {
                try
                {
                    // Any failure in the parsing below, such as a reply shorter than 14 bytes, is
                    // caught, and the previously stored setting is returned.
                    byte[] resultE = ReadDataC(CreateCommand(LCD5ACmdID.GetSetting, null), (int)LCD5ACmdID.GetSetting);

                    List<byte> tempE;
                    tempE = (resultE.Skip(7)).ToList();

                    // Offsets after the 7-byte header: 0 is Bri, 2 and 3 are Major and Minor, 5 is
                    // OPType, 6 is Id; offsets 1 and 4 are not read.
                    Lcd5Setting.Bri = tempE[0];
                    Lcd5Setting.Major = tempE[2];
                    Lcd5Setting.Minor = tempE[3];
                    Lcd5Setting.OPType = tempE[5];
                    Lcd5Setting.Id = tempE[6];
                    // Index of the last byte before the checksum: the length field + 5 frame bytes
                    // - 2 checksum bytes - 1. E.g. a field of 20 gives 22, so the name is bytes 14
                    // to 22.
                    int fileIndex = resultE[4] + (resultE[3] << 8) + 4 - 2;

                    var fileName = new List<byte>();

                    for (int i = 14; i <= fileIndex; i++)
                    {
                        fileName.Add(resultE[i]);
                    }
                    Lcd5Setting.StartIMG = Encoding.ASCII.GetString(fileName.ToArray());
                }
                catch (Exception)
                {
                    // Fields assigned before the failure keep their new values, so the returned
                    // setting can mix old and new data.
                    logFun?.Invoke("LCD设置读取失败");
                    return Lcd5Setting;
                }

                return Lcd5Setting;
            }
        }

        /// <summary>
        /// 写入屏幕设置
        /// </summary>
        /// <param name="setting"></param>
        public void SetSetting(LCD5ASetting setting)
        {
            lock (this)
            {
                // Only Bri is sent, followed by a zero byte; the other setting fields are ignored.
                WriteData(CreateCommand(LCD5ACmdID.SetSetting, new byte[2] { (byte)setting.Bri, 0x00 }));
            }
        }

        /// <summary>
        /// 设置语言
        /// </summary>
        /// <param name="lang"></param>
        public void SetLang(int lang)
        {
            // The value is not range-checked; later frames carry the low byte of CurrentLang.
            CurrentLang = (LCD5ALang)lang;
        }

        /// <summary>
        /// 播放开机动画
        /// </summary>
        /// <param name="opType">1-黄金眼，2-猛禽</param>
        public void PlayOP(LCD5AOpType opType)
        {
            lock (this)
            {
                WriteData(CreateCommand(LCD5ACmdID.PlayOP, new byte[1] { (byte)opType }));
            }
        }

        /// <summary>
        /// 是否Ⅰ2C模式, 串口存在时，I2C依然可以存在，例如默认模式是I2C，在操作COM口数据一段时间后，会进入COM口模式
        /// </summary>
        /// <returns></returns>
        public bool IsI2C()
        {
            // True whenever an NvCard exists, even while traffic actually goes over an open serial
            // port.
            return (NvCard != null);
        }

        /// <summary>
        /// 是否存在串口
        /// </summary>
        /// <returns></returns>
        public bool IsCOM()
        {
            // True once a port object exists, even after CloseCOM; IsOpenCom tells whether it is
            // open.
            return (LCD5ASerialPort != null);
        }

        #region 串口

        /// <summary>
        /// 是否是LCD5A屏幕串口
        /// </summary>
        /// <param name="serialPort">串口</param>
        /// <returns></returns>
        private static bool IsLCD5ASeriaPort(SerialPort serialPort)
        {
            // Writes the fixed LCDCmdFlag probe and waits 100 ms before reading; the reply is
            // matched by prefix against LCDNameByte_LCD5A.
            serialPort.Write(LCDCmdFlag, 0, LCDCmdFlag.Count());
            Thread.Sleep(100);
            var recvData = ReadData(serialPort);
            if (recvData != null && recvData.Length != 0)
            {
                byte[] recvDataTmp = new byte[recvData.Length];
                recvData.CopyTo(recvDataTmp, 0);
                return StartsWithBytes(recvDataTmp, LCDNameByte_LCD5A);
            }
            return false;
        }

        /// <summary>
        /// Same probe as IsLCD5ASeriaPort but matched against LCDNameByte_LCD5B; called after the
        /// first probe fails, it sends the probe a second time.
        /// </summary>
        private static bool IsLCD5BSeriaPort(SerialPort serialPort)
        {
            serialPort.Write(LCDCmdFlag, 0, LCDCmdFlag.Count());
            Thread.Sleep(100);
            var recvData = ReadData(serialPort);
            if (recvData != null && recvData.Length != 0)
            {
                byte[] recvDataTmp = new byte[recvData.Length];
                recvData.CopyTo(recvDataTmp, 0);
                return StartsWithBytes(recvDataTmp, LCDNameByte_LCD5B);
            }
            return false;
        }

        /// <summary>
        /// 读取串口数据
        /// </summary>
        /// <param name="serialPort">串口</param>
        /// <returns></returns>
        private static byte[] ReadData(SerialPort serialPort)
        {
            // Accumulates up to 1024 bytes until at least 10 have arrived; a read timeout returns
            // null even when some bytes came in, unlike ReadDataByCOM.
            byte[] recvData = new byte[1024];
            int receivedBytesValue = 0;
            while (true)
            {
                try
                {
                    receivedBytesValue = receivedBytesValue + serialPort.Read(recvData, receivedBytesValue, recvData.Length - receivedBytesValue);
                    if (receivedBytesValue >= 10)
                    {
                        return recvData.Take(receivedBytesValue).ToArray();
                    }
                }
                catch (TimeoutException)
                {
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取LCD5A屏幕的串口，并比较ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private SerialPort GetCOMCheckID(int id)
        {
            // Walks every serial port that IsCOMCondition accepts, keeps the first one whose
            // GetSetting reply has the given ID at byte 13, and closes all the others.
            SerialPort result = null;
            foreach (var portName in SerialPort.GetPortNames())
            {
                SerialPort serialPort = null;
                try
                {
                    if (IsCOMCondition(portName))
                    {
                        serialPort = new SerialPort(portName, 115200);
                        // 0x4100 is 16640 bytes, room for a full 16384-byte USB packet frame of
                        // 16395 bytes; the 500 ms read timeout bounds how long each ReadData loop
                        // waits.
                        serialPort.WriteBufferSize = 0x4100;
                        serialPort.ReadTimeout = 500;
                        serialPort.WriteTimeout = 1000;
                        serialPort.ReceivedBytesThreshold = 10;
                        serialPort.Open();
                        if (IsLCD5ASeriaPort(serialPort) || IsLCD5BSeriaPort(serialPort))
                        {
                            logFun?.Invoke("检测到LCD5设备");
                            Thread.Sleep(100);
                            var data = CreateCommand(LCD5ACmdID.GetSetting, null);
                            serialPort.Write(data, 0, data.Length);
                            Thread.Sleep(100);
                            byte[] recvData = ReadData(serialPort);
                            // A null reply from a timed-out read throws here and the catch below
                            // swallows it, so the port is closed and the search continues.
                            if (recvData.Length > 13 && recvData[13] == id)
                            {
                                logFun?.Invoke("IIC和串口ID一致，ID为" + id);
                                result = serialPort;
                                break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Only the matching port stays open, and the caller takes it over.
                    if (serialPort != null && serialPort != result)
                    {
                        serialPort.Close();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        public void CloseCOM()
        {
            if (LCD5ASerialPort != null)
            {
                // The port object is kept, so IsCOM stays true and Reconnection can reopen it by
                // name.
                LCD5ASerialPort.Close();
            }
        }

        /// <summary>
        /// 是否打开了串口
        /// </summary>
        /// <returns></returns>
        public bool IsOpenCom()
        {
            if (LCD5ASerialPort != null && LCD5ASerialPort.IsOpen)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 重又连接串口设备
        /// </summary>
        public bool Reconnection()
        {
            // Reopens only a port that was found before and later closed; returns true even when
            // OpenCom fails, since OpenCom swallows its errors.
            if (LCD5ASerialPort != null && !LCD5ASerialPort.IsOpen)
            {
                OpenCom();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 打开串口
        /// </summary>
        public void OpenCom()
        {
            if (string.IsNullOrEmpty(LCD5APortName))
            {
                return;
            }
            try
            {
                if (LCD5ASerialPort == null || !LCD5ASerialPort.IsOpen)
                {
                    // A new SerialPort with the discovery settings is created only when the saved
                    // name is currently listed; otherwise nothing changes.
                    if (SerialPort.GetPortNames().Contains(LCD5APortName))
                    {
                        LCD5ASerialPort = new SerialPort(LCD5APortName, 115200);
                        LCD5ASerialPort.WriteBufferSize = 0x4100;
                        LCD5ASerialPort.ReadTimeout = 500;
                        LCD5ASerialPort.WriteTimeout = 1000;
                        LCD5ASerialPort.ReceivedBytesThreshold = 10;
                        LCD5ASerialPort.Open();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion 串口

        #endregion LCD修改_功能指令

        #endregion

        #region 私有的方法

        /// <summary>
        /// I2C发送数据
        /// </summary>
        /// <param name="nvCard"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool WriteDataByI2C(NvCard nvCard, byte[] data)
        {
            if (nvCard == null)
            {
                return false;
            }

            // Writes the whole frame in one transfer to address 0x79 at 700 kHz.
            return nvCard.WriteToi2c(0x79, 0x0, 0, data, (uint)data.Count(), evreNia_NV_I2C_SPEED.NVAPI_I2C_SPEED_700KHZ);
        }

        /// <summary>
        /// I2C接收数据
        /// </summary>
        /// <param name="nvCard"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        private byte[] ReadDataByI2C(NvCard nvCard, int cmd = 0)
        {
            // Reads one byte more than the expected reply and drops the first byte when 10 or more
            // were read; e.g. GetSetting reads 297 bytes and returns 296.
            byte[] buff = new byte[(GetNeedReadDataSize((LCD5ACmdID)cmd) + 1)];
            if (nvCard.ReadFromi2c(0x79, 0x0, 0x1, buff, (uint)buff.Count(), evreNia_NV_I2C_SPEED.NVAPI_I2C_SPEED_700KHZ))
            {
                // I2C数据
                if (buff.Length >= 10)
                {
                    var byteI2cT = new byte[buff.Length - 1];
                    buff.ToList().Skip(1).ToArray().CopyTo(byteI2cT, 0);
                    return byteI2cT;
                }
                else
                {
                    return buff;
                }
            }
            else
            {
                // A failed read returns the zero-filled buffer rather than null, so callers see
                // zeros instead of a missing reply.
                return buff;
            }
        }

        /// <summary>
        /// 从串口读取数据
        /// </summary>
        /// <returns></returns>
        private byte[] ReadDataByCOM()
        {
            // Returns an empty array when no port is open.
            byte[] test = new byte[0];
            if (LCD5ASerialPort != null && LCD5ASerialPort.IsOpen)
            {
                //Continuous read data
                byte[] recvData = new byte[1024];
                int receivedBytesValue = 0;
                while (true)
                {
                    try
                    {
                        receivedBytesValue = receivedBytesValue + LCD5ASerialPort.Read(recvData, receivedBytesValue, recvData.Length - receivedBytesValue);
                        // Stops once 10 bytes have accumulated or a read times out; whatever
                        // arrived is returned, which can be fewer than 10 bytes or a partial
                        // frame.
                        if (receivedBytesValue >= 10)
                        {
                            break;
                        }
                    }
                    catch (TimeoutException)
                    {
                        break;
                    }
                }
                test = recvData.Take(receivedBytesValue).ToArray();
            }
            return test;
        }

        /// <summary>
        /// 写入串口数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool WriteDataByCOM(byte[] data)
        {
            try
            {
                if (LCD5ASerialPort != null && LCD5ASerialPort.IsOpen)
                {
                    LCD5ASerialPort.Write(data, 0, data.Count());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (TimeoutException)
            {
                if (logFun != null)
                {
                    logFun("写入USB超时");
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 读取并等待数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        private byte[] ReadDataC(byte[] data, int cmd = 0)
        {
            // Returns an empty array when the write fails; otherwise waits 100 ms and reads
            // whatever the device has sent.
            byte[] recvData = new byte[0];
            if (!WriteData(data))
            {
                return recvData;
            }
            Thread.Sleep(100);
            recvData = ReadData(cmd);
            return recvData;
        }

        /// <summary>
        /// 写入数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool WriteData(byte[] data)
        {
            // The link is chosen per call: an open serial port always wins, otherwise I2C, which
            // returns false without an NvCard.
            if (LCD5ASerialPort != null && LCD5ASerialPort.IsOpen)
            {
                return WriteDataByCOM(data);
            }
            else
            {
                return WriteDataByI2C(NvCard, data);
            }
        }

        /// <summary>
        /// 读取设备的数据，需要先发送数据格式，再读取数据
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        private byte[] ReadData(int cmd = 0)
        {
            // Uses the same test as WriteData, so a write and the read after it go over the same
            // link; cmd only matters on I2C, where it sets the read length.
            if (LCD5ASerialPort != null && LCD5ASerialPort.IsOpen)
            {
                return ReadDataByCOM();
            }
            else
            {
                return ReadDataByI2C(NvCard, cmd);
            }
        }

        #endregion 私有的方法
    }
}
