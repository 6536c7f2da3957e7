using evreNia.Contracts.LCD;
using evreNia.NVAPI.CSharp;
using torveNex.Contracts.Hardware;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;
using System.Timers;

namespace evreNia.LCD.CSharp.LCD4.Core
{
    /// <summary>
    /// An instance holds at most one open serial port plus an optional NvCard. The two constructors
    /// differ only in whether an NvCard exists, and without one the I2C write path returns false.
    /// </summary>
    public class LCD4ACore : LCDCoreBase
    {
        /// <summary>
        /// Third byte of every frame. Only Display is written by CreateDisplayHeader and accepted
        /// by CheckData and CheckDataEx.
        /// </summary>
        public enum LCD4AHeaderID
        {
            Display = 0xA9,
            TestMode = 0x99,
            MassStorage = 0xD0
        }

        /// <summary>
        /// Command codes go out high byte first at frame offsets 5 and 6, and replies must echo
        /// them there. In every code the low byte is the bitwise complement of the high byte, e.g.
        /// 0xE0 and 0x1F for ReadSetting.
        /// </summary>
        public enum LCD4ACmdID
        {
            ModeCPU = 0x11EE,
            ModeGPU = 0x22DD,
            ModeSingle = 0x33CC,
            ModeDouble = 0x44BB,
            ModeTime = 0xDD22,
            ReadSetting = 0xE01F,
            WriteSetting = 0xE11E,
            PlayOP = 0xE21D,

            GetSDSpace = 0xEA15,

            SetOpType = 0xEB14,
            SetIDByte = 0xEC13,

            WriteFileHeader = 0xE31C,
            WriteFileData = 0xE41B,
            ReadFileList = 0xE619,
            DeleteFile = 0xE718,
            PlayFile = 0xE51A,
            StartIMG = 0xE916
        }

        /// <summary>
        /// First payload byte of PlayOP, where 0 means None. LCD4AStartOPType numbers the same
        /// names from 0 for SetOpType, so values of the two enums are not interchangeable.
        /// </summary>
        public enum LCD4AOPType
        {
            None = 0,
            Vulcan = 1,
            Kudan = 2,
            WuShanWuxing = 3
        }

        public enum LCD4AStartOPType
        {
            Vulcan = 0,
            Kudan = 1,
            WuShanWuxing = 2,
        }

        /// <summary>
        /// Second payload byte of PlayOP.
        /// </summary>
        public enum LCD4AOPState
        {
            Begin = 0,
            Loop = 1,
        }

        /// <summary>
        /// First byte of the CPU mode payload built by CreateCPUData.
        /// </summary>
        public enum LCD4ACPU
        {
            Intel = 0,
            AMD = 1
        }

        /// <summary>
        /// First byte of the GPU mode payload built by CreateGPUData.
        /// </summary>
        public enum LCD4AGPU
        {
            Vulcan = 0,
            Kudan = 1
        }

        /// <summary>
        /// First byte of each parameter page from CreateParamPage, telling the device which reading
        /// the value holds.
        /// </summary>
        public enum LCD4AParam
        {
            Usage = 0,
            Temp = 1,
            Freq = 2,
            Fan = 3
        }

        /// <summary>
        /// Selects whether CreateSingleData reads CPU sources (CpuLoadInfo, SysFanInfo) or NvCard.
        /// </summary>
        public enum LCD4ASingleMode
        {
            CPU = 0,
            GPU = 1
        }

        /// <summary>
        /// First byte of the file header payload sent by LCD4A_UploadMode.
        /// </summary>
        public enum LCD4AUploadType
        {
            IMG = 0,
            FW = 1,
        }

        public const int FWVersion = 133;
        /// <summary>
        /// Relative path, so File.Exists and File.ReadAllBytes in LCD4A_FWUpdate resolve it against
        /// the process working directory; only its file name part is sent to the device.
        /// </summary>
        public const string FWUri = ".\\FW\\LCD4A\\lcdcode1_33.bin";
        /// <summary>
        /// Sync value at the start of every frame; HighByte and LowByte split it into 0xAF and
        /// 0x65.
        /// </summary>
        public const int LCD4AFlag = 0xAF65;

        /// <summary>
        /// Null when the constructor without a GPU handle is used; WriteDataByI2C then returns
        /// false and the GPU cases of CreateSingleData leave their page empty.
        /// </summary>
        NvCard NvCard;
        LogCallbackFun logFun = null;

        public static bool UseCOM { get; set; } = true;
        /// <summary>
        /// Payload bytes per upload package while the serial port is open. With the 2-byte index
        /// and 9 bytes of framing a full package frame is 16395 bytes, which fits the 16512-byte
        /// write buffer set in OpenCom.
        /// </summary>
        public int PackageSizeUSB { get; set; } = 16 * 1024;
        /// <summary>
        /// Payload bytes per upload package on the I2C path.
        /// </summary>
        public int PackageSizeI2C { get; set; } = 1 * 1024;

        public int I2CSpeed { get; set; } = 5;
        public int WriteTime { get; set; } = 1000;
        public string LCD4APortName { get; set; } = "";
        /// <summary>
        /// Language byte copied into the display payloads, the time payload and the file header.
        /// </summary>
        public int Lang { get; set; } = 1;
        public string GPUName { get; set; } = "";
        private string GPUNameSuffix;
        public string CPUName { get; set; } = "";
        /// <summary>
        /// Divisor for the CPU fan bar in CreateSingleData: a fan at 1500 rpm gives a bar of 50.
        /// </summary>
        private int MaxFanSpeed = 3000;
        private System.Timers.Timer fwUpdateTime;

        /// <summary>
        /// Checked under the instance lock by the display and query methods; LCD4A_UploadIMG and
        /// LCD4A_FWUpdate set it while a transfer runs.
        /// </summary>
        public bool IsUploading { get; set; }



        /// <summary>
        /// Source of the CPU fan speed; CreateSingleData uses the first CpuFans entry whose value
        /// is zero or more.
        /// </summary>
        public torveNex.Contracts.Hardware.SystemFanInfo SysFanInfo { get; set; }

        /// <summary>
        /// Source of CPU load, temperature and clock readings; when null the CPU pages carry zeros
        /// and CreateCPUData returns null.
        /// </summary>
        public torveNex.Contracts.Hardware.CPULoadInfo CpuLoadInfo { get; set; }

        public string Name { get => NvCard.Name; }

        /// <summary>
        /// When open, this port carries all traffic; when null or closed, WriteData and ReadData
        /// fall back to I2C through NvCard.
        /// </summary>
        SerialPort LCD4ASerialPort { get; set; }

        /// <summary>
        /// Binds the LCD to the GPU behind gHandle so the I2C path is available, and derives
        /// GPUName from the card name.
        /// </summary>
        public LCD4ACore(IntPtr gHandle, LogCallbackFun logCallback = null)
        {
            this.logFun = logCallback;
            NvCard = new NvCard(gHandle);
            InitLCD4GpuName();
        }



        /// <summary>
        /// Releases the serial port if the object is collected without CloseCOM having been called.
        /// </summary>
        ~LCD4ACore()
        {
            CloseCOM();
        }

        /// <summary>
        /// Serial-only construction: NvCard stays null, so traffic can only go through a port
        /// opened with OpenCom.
        /// </summary>
        public LCD4ACore(LogCallbackFun logCallback = null)
        {
            this.logFun = logCallback;
            GPUName = "";
        }

        public bool IsOpenCom()
        {
            if (LCD4ASerialPort != null && LCD4ASerialPort.IsOpen)
                return true;
            return false;
        }

        /// <summary>
        /// Acts only when a port object exists but is closed. True means a reopen was attempted
        /// through OpenCom, which swallows its own errors, so IsOpenCom tells whether the port is
        /// really open now.
        /// </summary>
        public bool Reconnection()
        {
            if (LCD4ASerialPort != null && !LCD4ASerialPort.IsOpen)
            {
                OpenCom();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Probes the I2C bus for the LCD: each round reads 8 bytes at 33, 100, 200 and 400 kHz in
        /// turn, a success at the first three speeds ends the probe at once, and rounds are 100 ms
        /// apart with at most five rounds. A device that answers is then confirmed with IsLCD4IIC.
        /// ComName is always returned empty.
        /// </summary>
        public bool ExistLCD4AToIIC(NvCard nvCard, out string ComName)
        {
            ComName = "";
            if (nvCard != null)
            {
                int count = 5;
                bool result = false;
                do
                {
                    count--;
                    byte[] emptyData = new byte[8];
                    // Same bus address 0x67 as every other I2C transfer in this class.
                    result = nvCard.ReadFromi2c(0x67, 0, 0, emptyData, (uint)emptyData.Count(), evreNia_NV_I2C_SPEED.NVAPI_I2C_SPEED_33KHZ);
                    if (result)
                        break;
                    result = nvCard.ReadFromi2c(0x67, 0, 0, emptyData, (uint)emptyData.Count(), evreNia_NV_I2C_SPEED.NVAPI_I2C_SPEED_100KHZ);
                    if (result)
                        break;
                    result = nvCard.ReadFromi2c(0x67, 0, 0, emptyData, (uint)emptyData.Count(), evreNia_NV_I2C_SPEED.NVAPI_I2C_SPEED_200KHZ);
                    if (result)
                        break;
                    result = nvCard.ReadFromi2c(0x67, 0, 0, emptyData, (uint)emptyData.Count(), evreNia_NV_I2C_SPEED.NVAPI_I2C_SPEED_400KHZ);
                    Thread.Sleep(100);
                } while (count > 0);
                // No successful read after the last round means no device answered on any speed.
                if (!result)
                {
                    return false;
                }

                return IsLCD4IIC(nvCard);

            }
            return false;
        }

        /// <summary>
        /// Sends an empty WriteSetting frame (9 bytes, see CreateOtherData) at 200 kHz and reports
        /// only whether the write was accepted; no reply is read.
        /// </summary>
        public bool IsLCD4IIC(NvCard nvCard)
        {
            byte[] testComData = CreateOtherData((int)LCD4ACmdID.WriteSetting, null);
            return WriteDataByI2C(nvCard, testComData);
        }

        /// <summary>
        /// Removes the word GeForce and the spaces around the rest, and rewrites " SUPER" as "
        /// Super". Exceptions, such as a failed name query, are only passed to logFun, leaving
        /// GPUName as it was.
        /// </summary>
        private void InitLCD4GpuName()
        {
            try
            {
                var gpuname = NvCard.Name;
                if (gpuname.Contains("GeForce"))
                {
                    gpuname = gpuname.Replace("GeForce", "");
                    gpuname = gpuname.Trim();
                }
                if (gpuname.Contains(" SUPER"))
                {
                    gpuname = gpuname.Replace(" SUPER", " Super");
                }
                GPUName = gpuname;
            }
            catch (Exception e)
            {
                if (logFun != null)
                    logFun(e.ToString());
            }
        }

        /// <summary>
        /// Wraps a command and optional payload into a full frame of payload length + 9 bytes. For
        /// ReadSetting with no payload the result is AF 65 A9 00 04 E0 1F 02 C0: the checksum
        /// 0x02C0 is 175+101+169+0+4+224+31 = 704. A null payload is treated as empty.
        /// </summary>
        static byte[] CreateOtherData(int cmd, byte[] param)
        {
            byte[] displayHeader;
            var resultHeader = CreateDisplayHeader1(cmd);

            var param2 = param == null ? new byte[0] : param;

            // The length field counts the command (2), the payload and the checksum (2), not the
            // five header bytes.
            int dataLength = resultHeader.Length + param2.Length + 2;

            displayHeader = CreateDisplayHeader(dataLength);

            var result = new byte[dataLength + displayHeader.Length];

            displayHeader.CopyTo(result, 0);
            resultHeader.CopyTo(result, displayHeader.Length);
            param2.CopyTo(result, displayHeader.Length + resultHeader.Length);

            // The checksum covers header, command and payload. Only bits 0-15 of the sum survive
            // HighByte and LowByte, which matches the ushort sum in CheckData.
            int sum = 0;
            for (int i = 0; i < result.Length - 2; i++)
            {
                sum += result[i];
            }
            result[result.Length - 2] = HighByte(sum);
            result[result.Length - 1] = LowByte(sum);
            return result;
        }

        /// <summary>
        /// Command half of the frame, high byte first.
        /// </summary>
        static byte[] CreateDisplayHeader1(int cmd)
        {
            return new byte[]
            {
                HighByte(cmd),
                LowByte(cmd),
            };
        }

        /// <summary>
        /// Five-byte frame header: flag, header ID, then the 16-bit length field.
        /// </summary>
        static byte[] CreateDisplayHeader(int datalength)
        {
            return new byte[]
            {
                HighByte(LCD4AFlag),
                LowByte(LCD4AFlag),
                (byte)LCD4AHeaderID.Display,
                HighByte(datalength),
                LowByte(datalength),
            };
        }

        /// <summary>
        /// Only bits 8-15 are kept, so values of 65536 or more wrap: HighByte(0x12345) is 0x23.
        /// </summary>
        private static byte HighByte(int value)
        {
            return (byte)((value & 0xff00) >> 8);
        }

        private static byte LowByte(int value)
        {
            return (byte)((value & 0x00ff));
        }

        /// <summary>
        /// Big-endian decode of at most the first four bytes; null or empty gives 0. Bytes 00 00 10
        /// 00 give 4096.
        /// </summary>
        private static int BytesToInt(byte[] bs)
        {
            int value = 0;
            if (bs != null)
            {
                for (int i = 0; i < bs.Length; i++)
                {
                    if (i > 3)
                        break;
                    value <<= 8;
                    value |= bs[i];
                }
            }
            return value;
        }

        /// <summary>
        /// Big-endian inverse of BytesToInt: 40000 becomes 00 00 9C 40.
        /// </summary>
        private byte[] IntToBytes(int value)
        {
            return new byte[4]
            {
                (byte)((value& 0xff000000)>>24),
                (byte)((value& 0x00ff0000)>>16),
                (byte)((value& 0x0000ff00)>>8),
                (byte)((value&0x000000ff))
            };
        }

        /// <summary>
        /// Expected reply length for commands that return data. SD space is 17 bytes = 5 header + 2
        /// command + 4 free + 4 total + 2 checksum, and file write acknowledgements are 12 = 9
        /// framing + 2 index + 1 status. Any other command gives 0, so ReadDataByI2C then reads a
        /// single byte.
        /// </summary>
        private static int GetNeedReadDataSize(LCD4ACmdID cmd)
        {
            int size = 0;

            if (cmd == LCD4ACmdID.ReadSetting)
            {
                size = 296;
            }
            else if (cmd == LCD4ACmdID.GetSDSpace)
            {
                size = 17;
            }
            else if (cmd == LCD4ACmdID.ReadFileList)
            {
                size = 512;
            }
            else if (cmd == LCD4ACmdID.WriteFileHeader || cmd == LCD4ACmdID.WriteFileData)
            {
                size = 12;
            }
            return size;
        }

        /// <summary>
        /// Accepts a reply only if it is at least 9 bytes, holds as many bytes as its length field
        /// promises, its checksum matches and it carries the flag, the Display header ID and the
        /// echoed command. Extra trailing bytes beyond the declared length are ignored.
        /// </summary>
        private static bool CheckData(int cmd, byte[] data)
        {
            if (data == null || data.Length < 9)
            {
                return false;
            }
            // Total frame size from the length field: a length of 12 gives 17 bytes, as in the SD
            // space reply.
            var count = (data[3] << 8) + data[4] + 5;
            if (data.Length < count)
            {
                return false;
            }
            ushort correctsum = 0;
            for (int i = 0; i < count - 2; i++)
            {
                correctsum += data[i];
            }
            if (data[count - 2] == HighByte(correctsum) && data[count - 1] == LowByte(correctsum) &&
                data[0] == HighByte(LCD4AFlag) && data[1] == LowByte(LCD4AFlag) && data[2] == (byte)LCD4AHeaderID.Display &&
                data[5] == HighByte(cmd) && data[6] == LowByte(cmd))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Variant of CheckData used for the long ReadSetting and ReadFileList replies, where the
        /// caller passes the index of the checksum's low byte as lastIndex.
        /// </summary>
        private bool CheckDataEx(int cmd, byte[] data, int lastIndex)
        {
            if (data == null || data.Length < 9)
            {
                return false;
            }

            // On the I2C path a frame that still starts with 207 and has a zero in any of bytes
            // 1-3 is rejected before any checksum work.
            if (LCD4ASerialPort == null || LCD4ASerialPort.IsOpen == false)
            {
                if (data[0] == 207)
                {
                    if (data[1] == 0 || data[2] == 0 || data[3] == 0)
                        return false;
                }
            }



            // Only the low byte of the length field sets the summed range here, while the checksum
            // position comes from lastIndex.
            var count = data[4] + 5;
            if (data.Length < count || data.Length < lastIndex)
            {
                return false;
            }
            ushort correctsum = 0;
            for (int i = 0; i < count - 2; i++)
            {
                correctsum += data[i];
            }
            if (data[lastIndex - 1] == HighByte(correctsum) && data[lastIndex] == LowByte(correctsum) &&
                data[0] == HighByte(LCD4AFlag) && data[1] == LowByte(LCD4AFlag) && data[2] == (byte)LCD4AHeaderID.Display &&
                data[5] == HighByte(cmd) && data[6] == LowByte(cmd))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ASCII bytes followed by a 0 terminator; null or empty input gives the single byte 0.
        /// Characters outside ASCII become '?' under Encoding.ASCII.
        /// </summary>
        private byte[] CreateStringData(string str)
        {
            byte[] data = new byte[0];
            if (!string.IsNullOrEmpty(str))
            {
                data = Encoding.ASCII.GetBytes(str);
            }

            var result = new byte[data.Length + 1];
            data.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Time payload: year (2 bytes, high first), month, day, weekday, hour, minute, second,
        /// Lang, then the CPU and GPU names, each 0-terminated. DateTime.Now is read separately for
        /// each field.
        /// </summary>
        private byte[] CreateTimeData()
        {
            var cpu = Encoding.ASCII.GetBytes(CPUName);
            var gpu = Encoding.ASCII.GetBytes(GPUName);


            List<byte> data = new List<byte>();
            data.Add(HighByte(DateTime.Now.Year));
            data.Add(LowByte(DateTime.Now.Year));
            data.Add((byte)DateTime.Now.Month);
            data.Add((byte)DateTime.Now.Day);
            // DayOfWeek numbers Sunday as 0; the device gets 1 for Monday through 6 for Saturday
            // and 7 for Sunday.
            data.Add((byte)(DateTime.Now.DayOfWeek == 0 ? 7 : (int)DateTime.Now.DayOfWeek));
            data.Add((byte)DateTime.Now.Hour);
            data.Add((byte)DateTime.Now.Minute);
            data.Add((byte)DateTime.Now.Second);
            data.Add((byte)Lang);
            data.AddRange(cpu);
            data.Add(0);
            data.AddRange(gpu);
            data.Add(0);
            return data.ToArray();
        }

        private byte[] CreateCPUDisplayData(LCD4ACPU mode)
        {
            return CreateCPUData(mode);
        }

        private byte[] CreateGPUDisplayData(LCD4AGPU mode)
        {
            return CreateGPUData(mode);
        }

        /// <summary>
        /// Five-byte page: parameter, Lang, value as a 16-bit integer (fraction dropped) and a bar
        /// byte. A CPU clock of 3600 with a bar of 75 gives 02 Lang 0E 10 4B for Freq.
        /// </summary>
        byte[] CreateParamPage(LCD4AParam param, double value, double bar)
        {
            return new byte[5]
            {
                 (byte)param,
                 (byte)Lang,
                 HighByte((int)value),
                 LowByte((int)value),
                 (byte)(bar),
            };
        }

        /// <summary>
        /// Four-byte page without the bar, used for both halves of the double mode.
        /// </summary>
        byte[] CreateParamPage(LCD4AParam param, double value)
        {
            return new byte[4]
            {
                 (byte)param,
                 (byte)Lang,
                 HighByte((int)value),
                 LowByte((int)value),
            };
        }
        /// <summary>
        /// Builds one parameter page for CPU or GPU, with the bar byte when isSingle is true. CPU
        /// cases always produce a page, using zeros when no reading is available. GPU cases need
        /// NvCard, and without it Usage, Temp, Freq and Fan all return an empty array.
        /// </summary>
        private byte[] CreateSingleData(LCD4AParam param, LCD4ASingleMode mode, bool isSingle = true)
        {
            byte[] res = new byte[0];
            if (mode == LCD4ASingleMode.CPU)
            {
                switch (param)
                {
                    case LCD4AParam.Usage:
                        var cpuload = CpuLoadInfo;
                        if (cpuload != null)
                            res = isSingle ? CreateParamPage(param, cpuload.Load, cpuload.Load) : CreateParamPage(param, cpuload.Load);
                        else
                            res = isSingle ? CreateParamPage(param, 0, 0) : CreateParamPage(param, 0);
                        break;
                    case LCD4AParam.Temp:
                        var cputemp = CpuLoadInfo;
                        if (cputemp != null)
                            res = isSingle ? CreateParamPage(param, cputemp.CoreTemp, cputemp.CoreTemp) : CreateParamPage(param, cputemp.CoreTemp);
                        else
                            res = isSingle ? CreateParamPage(param, 0, 0) : CreateParamPage(param, 0);
                        break;
                    case LCD4AParam.Freq:
                        var cpufreq = CpuLoadInfo;
                        if (cpufreq != null)
                            res = isSingle ? CreateParamPage(param, cpufreq.CoreClockValue, (double)cpufreq.CoreClockValue / (double)cpufreq.CoreClockMax * 100) : CreateParamPage(param, cpufreq.CoreClockValue);
                        else
                            res = isSingle ? CreateParamPage(param, 0, 0) : CreateParamPage(param, 0);
                        break;
                    case LCD4AParam.Fan:
                        if (SysFanInfo != null)
                        {
                            // The first CPU fan reporting zero or more is used, with MaxFanSpeed
                            // as the bar scale; if none qualifies the zero page below is sent.
                            for (int i = 0; i < SysFanInfo.CpuFans.Count(); i++)
                            {
                                var cpufan = SysFanInfo.CpuFans.ElementAt(i).Value;
                                if (cpufan >= 0)
                                {
                                    res = isSingle ? CreateParamPage(param, cpufan, (double)cpufan / MaxFanSpeed * 100) : CreateParamPage(param, cpufan);
                                    break;
                                }
                            }
                        }
                        if (res.Length == 0)
                            res = isSingle ? CreateParamPage(param, 0, 0) : CreateParamPage(param, 0);
                        break;
                }
            }
            else if (mode == LCD4ASingleMode.GPU)
            {
                switch (param)
                {
                    case LCD4AParam.Usage:
                        if (NvCard != null)
                        {
                            uint gpuload = NvCard.NvCardUtilization.GPULoad;
                            // The bar is capped at 100 while the two value bytes carry the raw
                            // load.
                            res = isSingle ? CreateParamPage(param, gpuload, gpuload >= 100 ? 100 : gpuload) : CreateParamPage(param, gpuload);
                        }
                        break;
                    case LCD4AParam.Temp:
                        if (NvCard != null)
                        {
                            int gputemp = NvCard.ThermalInfo.thermalCurrent;
                            res = isSingle ? CreateParamPage(param, gputemp, gputemp >= 100 ? 100 : gputemp) : CreateParamPage(param, gputemp);
                        }
                        break;
                    case LCD4AParam.Freq:
                        if (NvCard != null)
                        {
                            // The bar scale is OverClock.gpuClock plus
                            // GPUFrequencyLimit.maxOverFreq: with 1500 + 300 = 1800, a current
                            // clock of 1350 gives a bar of 75.
                            var gpumaxfreq = NvCard.OverClock.gpuClock + NvCard.GPUFrequencyLimit.maxOverFreq * 1.0;
                            evreNia_GpuAndMemoryClock gpu = new evreNia_GpuAndMemoryClock();
                            NvCard.GetNvCardClock(ref gpu);
                            res = isSingle ? CreateParamPage(param, gpu.gpuClock, gpu.gpuClock / gpumaxfreq * 100) : CreateParamPage(param, gpu.gpuClock);
                        }
                        break;
                    case LCD4AParam.Fan:
                        if (NvCard != null)
                        {
                            foreach (var f in NvCard.FanInfoEx1.fanInfo)
                            {
                                // Fans reporting 0 are skipped, so the first spinning fan is shown
                                // with its own maxSpeed as the bar scale.
                                if (f.currentSpeed != 0 && f.currentSpeed >= 0)
                                {
                                    res = isSingle ? CreateParamPage(param, f.currentSpeed, (double)f.currentSpeed / f.maxSpeed * 100) : CreateParamPage(param, f.currentSpeed);
                                    break;
                                }
                            }
                            if (res.Length == 0)
                                res = isSingle ? CreateParamPage(param, 0, 0) : CreateParamPage(param, 0);
                        }
                        break;
                }
            }

            return res;
        }

        /// <summary>
        /// CPU mode payload: mode, Lang, core temperature, clock (2 bytes, high first) and load.
        /// Returns null when CpuLoadInfo is null, which CreateOtherData then treats as an empty
        /// payload.
        /// </summary>
        private byte[] CreateCPUData(LCD4ACPU mode)
        {
            var load = CpuLoadInfo;
            if (load == null)
                return null;
            int cpuValue = (int)load.CoreClockValue;


            return new byte[6]
            {
                (byte)mode,
                (byte)Lang,
                (byte)load.CoreTemp,
                HighByte(cpuValue),
                LowByte(cpuValue),
                (byte)load.Load,
            };
        }

        /// <summary>
        /// GPU mode payload: mode, Lang, load, clock (2 bytes, high first), temperature and memory
        /// use in percent. Any exception while reading the card is swallowed; since the results are
        /// only copied out at the end, a failure leaves every field at 0.
        /// </summary>
        private byte[] CreateGPUData(LCD4AGPU mode)
        {
            int gputemp = 0;
            int gpufreq = 0;
            uint gpuload = 0;
            int gpumemoryload = 0;

            try
            {
                if (NvCard != null)
                {
                    evreNia_GpuAndMemoryClock gpu = new evreNia_GpuAndMemoryClock();
                    NvCard.GetNvCardClock(ref gpu);

                    int memoryclock = 0;
                    if (NvCard.MemoryInfo.totalMemory != 0)
                    {
                        // Memory use as a rounded percentage, skipped when the total is 0 so no
                        // division by zero occurs: 3 GB used of 8 GB gives 38.
                        memoryclock = Convert.ToInt32((double)NvCard.MemoryInfo.Used / (double)NvCard.MemoryInfo.totalMemory * 100);
                    }
                    int gpuvalue = gpu.gpuClock;
                    gputemp = NvCard.ThermalInfo.thermalCurrent;
                    gpufreq = gpuvalue;
                    gpuload = NvCard.NvCardUtilization.GPULoad;
                    gpumemoryload = memoryclock;
                }
            }
            catch
            {

            }


            // The byte casts keep only the low eight bits of load, temperature and memory
            // percentage.
            return new byte[7]
            {
                (byte)mode,
                (byte)Lang,
                (byte)gpuload,
                HighByte(gpufreq),
                LowByte(gpufreq),
                (byte)gputemp,
                (byte)gpumemoryload,
            };

        }

        /// <summary>
        /// Single-mode payload: one five-byte page followed by the matching CPU or GPU name with a
        /// 0 terminator. A GPU page may be empty when NvCard is null, leaving only the name.
        /// </summary>
        byte[] CreateSingleDisplayData(LCD4AParam param, LCD4ASingleMode mode)
        {
            List<byte> result = new List<byte>();
            if (mode == LCD4ASingleMode.CPU)
            {
                byte[] cpudata = CreateSingleData(param, LCD4ASingleMode.CPU);
                result.AddRange(cpudata);
                result.AddRange(Encoding.ASCII.GetBytes(CPUName));
                result.Add(0);
            }
            else
            {
                byte[] gpudata = CreateSingleData(param, LCD4ASingleMode.GPU);
                result.AddRange(gpudata);
                result.AddRange(Encoding.ASCII.GetBytes(GPUName));
                result.Add(0);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Double-mode payload: two four-byte pages, each followed by its 0-terminated name, with
        /// the CPU block first unless CpuFirst is false.
        /// </summary>
        byte[] CreateDoubleDisplayData(LCD4AParam param, LCD4AParam param1, bool CpuFirst = true)
        {
            List<byte> result = new List<byte>();
            byte[] cpudata = CreateSingleData(param, LCD4ASingleMode.CPU, false);
            byte[] gpudata = CreateSingleData(param1, LCD4ASingleMode.GPU, false);
            if (CpuFirst)
            {
                result.AddRange(cpudata);
                result.AddRange(Encoding.ASCII.GetBytes(CPUName));
                result.Add(0);
                result.AddRange(gpudata);
                result.AddRange(Encoding.ASCII.GetBytes(GPUName));
                result.Add(0);
            }
            else
            {
                result.AddRange(gpudata);
                result.AddRange(Encoding.ASCII.GetBytes(GPUName));
                result.Add(0);
                result.AddRange(cpudata);
                result.AddRange(Encoding.ASCII.GetBytes(CPUName));
                result.Add(0);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Setting payload of 8 bytes: brightness, option, then six zero bytes.
        /// </summary>
        private byte[] CreateSettingData(LCD4ASetting setting)
        {
            return new byte[8]
            {
                (byte)setting.Bri,
                (byte)setting.Opt,
                0,
                0,
                0,
                0,
                0,
                0,

            };
        }

        /// <summary>
        /// Reads the device settings. The payload holds brightness, option, firmware major and
        /// minor, firmware type, start animation type and Id in bytes 0-6, and from byte 7 the
        /// start image name as ASCII. Returns false with a default setting while uploading or after
        /// all attempts fail.
        /// </summary>
        public bool LCD4A_GetSetting(out LCD4ASetting setting)
        {
            lock (this)
            {
                setting = new LCD4ASetting();
                if (IsUploading)
                    return false;
                // The do-while with count-- > 0 makes up to six attempts, 100 ms apart after each
                // failure.
                int count = 5;
                byte[] testComData = CreateOtherData((int)LCD4ACmdID.ReadSetting, null);
                do
                {
                    var comData = ReadDataC(testComData, (int)LCD4ACmdID.ReadSetting);


                    // I2C reads return one byte more than the reply size (see ReadDataByI2C). When
                    // that first byte is 207 it is dropped so the frame starts at index 0. The
                    // same step appears in every I2C read. A failed write gives an empty array.
                    if (LCD4ASerialPort == null || LCD4ASerialPort.IsOpen == false)
                    {
                        if (comData.Length > 0 && comData[0] == 207)
                        {
                            comData = comData.Skip(1).ToArray();
                        }
                    }
                    // The length field counts the command (2 bytes), the payload and the checksum
                    // (2 bytes). So the payload is bytes 7 through size + 2, which is size - 4
                    // bytes. A reply too short to hold the length field counts as size 0, which
                    // CheckDataEx rejects.
                    var size = comData.Length > 4 ? (comData[3] << 8) + comData[4] : 0;
                    if (CheckDataEx((int)LCD4ACmdID.ReadSetting, comData, size + 4))
                    {
                        List<byte> list = new List<byte>();
                        for (int i = 7; i <= size + 2; i++)
                        {
                            list.Add(comData[i]);
                        }
                        // Everything after the first seven setting bytes is the start image name;
                        // any 0 bytes in it are kept in the string.
                        var imgData = list.Skip(7);
                        setting.Bri = list[0];
                        setting.Opt = list[1];
                        setting.Major = list[2];
                        setting.Minor = list[3];
                        setting.FWType = list[4];
                        setting.OPType = list[5];
                        setting.Id = list[6];
                        setting.StartIMG = Encoding.ASCII.GetString(imgData.ToArray());
                        return true;
                    }
                    else
                    {
                        string res = "";
                        foreach (var item in comData)
                        {
                            res += item + " ";
                        }
                        // Failed replies are logged as space-separated decimal bytes before the
                        // next attempt.
                        AddLog("读取到的数据异常:" + res);
                        Thread.Sleep(100);
                    }
                }
                while (count-- > 0);

                return false;

            }
        }

        /// <summary>
        /// Writes brightness and option bytes. No reply is read, so true only means the write went
        /// out; unlike the display methods it does not check IsUploading.
        /// </summary>
        public bool LCD4A_SetSetting(LCD4ASetting setting)
        {
            lock (this)
            {
                byte[] setSettingData = CreateOtherData((int)LCD4ACmdID.WriteSetting, CreateSettingData(setting));
                return WriteData(setSettingData);
            }
        }

        /// <summary>
        /// Sends one CPU or GPU reading with its name as a ModeSingle frame; the reading is sampled
        /// when the frame is built.
        /// </summary>
        public bool LCD4A_SingleDisplay(LCD4AParam param, LCD4ASingleMode mode)
        {
            lock (this)
            {
                if (IsUploading)
                    return false;
                byte[] singleData = CreateSingleDisplayData(param, mode);
                byte[] singleDisplay = CreateOtherData((int)LCD4ACmdID.ModeSingle, singleData);
                return WriteData(singleDisplay);
            }
        }

        /// <summary>
        /// Sends one CPU page and one GPU page as a ModeDouble frame, in the order chosen by
        /// CpuFirst.
        /// </summary>
        public bool LCD4A_DoubleDisplay(LCD4AParam param, LCD4AParam param1, bool CpuFirst = true)
        {
            lock (this)
            {
                if (IsUploading)
                    return false;
                byte[] doubleData = CreateDoubleDisplayData(param, param1, CpuFirst);
                byte[] doubleDisplay = CreateOtherData((int)LCD4ACmdID.ModeDouble, doubleData);
                return WriteData(doubleDisplay);
            }
        }

        /// <summary>
        /// Sends the GPU load, clock, temperature and memory frame; sensor errors produce zeros
        /// rather than a failure.
        /// </summary>
        public bool LCD4A_GPUDisplay(LCD4AGPU mode)
        {
            lock (this)
            {
                if (IsUploading)
                    return false;
                byte[] gpuData = CreateGPUDisplayData(mode);
                byte[] gpuDisplay = CreateOtherData((int)LCD4ACmdID.ModeGPU, gpuData);
                return WriteData(gpuDisplay);
            }
        }

        /// <summary>
        /// Sends the CPU temperature, clock and load frame; without CpuLoadInfo the frame carries
        /// no payload.
        /// </summary>
        public bool LCD4A_CPUDisplay(LCD4ACPU mode)
        {
            lock (this)
            {
                if (IsUploading)
                    return false;

                byte[] cpuData = CreateCPUDisplayData(mode);
                byte[] cpuDisplay = CreateOtherData((int)LCD4ACmdID.ModeCPU, cpuData);
                return WriteData(cpuDisplay);
            }
        }

        /// <summary>
        /// Sends the current local date and time with the language and both names as a ModeTime
        /// frame.
        /// </summary>
        public bool LCD4A_TimeDisplay()
        {
            lock (this)
            {
                if (IsUploading)
                    return false;
                byte[] timeData = CreateTimeData();

                byte[] timeDisplay = CreateOtherData((int)LCD4ACmdID.ModeTime, timeData);
                return WriteData(timeDisplay);
            }
        }

        /// <summary>
        /// Sends a one-byte device Id. Convert.ToByte throws OverflowException for values outside
        /// 0-255, and the exception leaves the method.
        /// </summary>
        public bool LCD4A_SetID(int id)
        {
            lock (this)
            {
                if (IsUploading)
                    return false;
                byte[] setIDData = CreateOtherData((int)LCD4ACmdID.SetIDByte, new byte[]
                {
                Convert.ToByte(id),
                });
                return WriteData(setIDData);
            }
        }

        /// <summary>
        /// Reads free and total storage space. Up to six attempts are made, 100 ms apart, and false
        /// is returned while uploading or when no valid reply arrives.
        /// </summary>
        public bool LCD4A_GetSDSpace(out LCD4ACoreType.LCD4ASDSpace sdspace)
        {
            lock (this)
            {
                sdspace = new LCD4ACoreType.LCD4ASDSpace();
                if (IsUploading)
                    return false;
                int count = 5;
                byte[] getSDSpaceData = CreateOtherData((int)LCD4ACmdID.GetSDSpace, null);
                do
                {
                    var comData = ReadDataC(getSDSpaceData, (int)LCD4ACmdID.GetSDSpace);


                    if (LCD4ASerialPort == null || LCD4ASerialPort.IsOpen == false)
                    {
                        if (comData.Length > 0 && comData[0] == 207)
                        {
                            comData = comData.Skip(1).ToArray();
                        }
                    }
                    if (CheckData((int)LCD4ACmdID.GetSDSpace, comData))
                    {
                        byte[] free = new byte[4];
                        byte[] total = new byte[4];
                        for (int i = 0; i < 4; i++)
                        {
                            // Free space is bytes 7-10 and total space bytes 11-14, both
                            // big-endian.
                            free[i] = comData[7 + i];
                            total[i] = comData[11 + i];
                        }
                        sdspace.FreeSpace = BytesToInt(free);
                        sdspace.TotalSpace = BytesToInt(total);
                        return true;
                    }

                    Thread.Sleep(100);
                } while (count-- > 0);
                return false;
            }
        }

        /// <summary>
        /// Payload is the animation type and its state, one byte each.
        /// </summary>
        public bool LCD4A_PlayOP(LCD4AOPType type = LCD4AOPType.None, LCD4AOPState state = LCD4AOPState.Begin)
        {
            lock (this)
            {
                if (IsUploading)
                    return false;
                byte[] data = new byte[2];
                data[0] = (byte)type;
                data[1] = (byte)state;
                byte[] playOpData = CreateOtherData((int)LCD4ACmdID.PlayOP, data);
                return WriteData(playOpData);
            }
        }

        /// <summary>
        /// Convert.ToByte on the enum gives its underlying value, so Kudan is sent as 1.
        /// </summary>
        public bool LCD4A_SetStartOP(LCD4AStartOPType type)
        {
            lock (this)
            {
                if (IsUploading)
                    return false;
                byte[] startOpData = CreateOtherData((int)LCD4ACmdID.SetOpType, new byte[]
                {
                Convert.ToByte(type),
                });
                return WriteData(startOpData);
            }
        }

        /// <summary>
        /// Sends the image name as ASCII with a 0 terminator.
        /// </summary>
        public bool LCD4A_SetStartIMG(string pakName)
        {
            lock (this)
            {
                if (IsUploading)
                    return false;
                var data = Encoding.ASCII.GetBytes(pakName);
                byte[] data1 = new byte[data.Length + 1];
                data.CopyTo(data1, 0);
                byte[] startImgData = CreateOtherData((int)LCD4ACmdID.StartIMG, data1);
                return WriteData(startImgData);
            }
        }

        /// <summary>
        /// Fetches the file list. An empty list is returned while uploading, when all six attempts
        /// fail, or when the device lists no files.
        /// </summary>
        public List<LCD4AFileInfo> LCD4A_GetIMGList()
        {
            lock (this)
            {
                List<LCD4AFileInfo> fileInfoList = new List<LCD4AFileInfo>();
                if (IsUploading)
                    return fileInfoList;
                byte[] getImgListData = CreateOtherData((int)LCD4ACmdID.ReadFileList, new byte[0]);
                int count = 5;
                do
                {
                    var comData = ReadDataC(getImgListData, (int)LCD4ACmdID.ReadFileList);
                    if (comData.Length == 0)
                    {
                        AddLog("读取数据为空");
                    }
                    else
                    {
                        if (LCD4ASerialPort == null || LCD4ASerialPort.IsOpen == false)
                        {
                            if (comData[0] == 207)
                            {
                                comData = comData.Skip(1).ToArray();
                            }
                        }
                        var size = (comData[3] << 8) + comData[4];
                        if (CheckDataEx((int)LCD4ACmdID.ReadFileList, comData, size + 4))
                        {
                            List<byte> list = new List<byte>();
                            for (int i = 7; i <= size + 2; i++)
                            {
                                list.Add(comData[i]);
                            }
                            // Each entry is a status byte (read and discarded), a 4-byte
                            // big-endian size and a 0-terminated ASCII name: 01 00 00 10 00 then
                            // the bytes of "abc" and 00 yield "abc" with size 4096. Parsing stops
                            // once seven or fewer bytes remain.
                            while (list.Count > 7)
                            {
                                var fileStatus = list.Take(1).FirstOrDefault();
                                list = list.Skip(1).ToList();
                                var fileSize = list.Take(4);
                                list = list.Skip(4).ToList();
                                var zeroIndex = list.IndexOf(0);
                                // A missing terminator (-1) or a name of zero or one characters
                                // ends the parse.
                                if (zeroIndex <= 1)
                                    break;
                                var fileName = list.Take(zeroIndex);
                                list = list.Skip(zeroIndex + 1).ToList();
                                fileInfoList.Add(new LCD4AFileInfo()
                                {
                                    FileName = Encoding.ASCII.GetString(fileName.ToArray()),
                                    FileSize = BytesToInt(fileSize.ToArray())
                                });
                            }

                            // A valid frame ends the retries even when it lists no files.
                            break;
                        }
                        else
                        {
                            string res = "";
                            foreach (var item in comData)
                            {
                                res += item + " ";
                            }
                            AddLog("读取到的数据异常:" + res);
                            Thread.Sleep(100);
                        }
                    }

                } while (count-- > 0);
                return fileInfoList;
            }
        }

        /// <summary>
        /// The payload is a 0 byte, the ASCII name, then a 0 terminator, since the name is copied
        /// at offset 1 into an array two bytes longer.
        /// </summary>
        public bool LCD4A_DeleteIMG(string pakName)
        {
            lock (this)
            {
                if (IsUploading)
                    return false;
                var data = Encoding.ASCII.GetBytes(pakName);
                byte[] data1 = new byte[data.Length + 2];
                data.CopyTo(data1, 1);
                byte[] deleteImgData = CreateOtherData((int)LCD4ACmdID.DeleteFile, data1);
                return WriteData(deleteImgData);
            }
        }

        /// <summary>
        /// Sends the image name as ASCII with a 0 terminator.
        /// </summary>
        public bool LCD4A_PlayIMG(string pakName)
        {
            lock (this)
            {
                if (IsUploading)
                    return false;
                var data = Encoding.ASCII.GetBytes(pakName);
                byte[] data1 = new byte[data.Length + 1];
                data.CopyTo(data1, 0);
                byte[] playImgData = CreateOtherData((int)LCD4ACmdID.PlayFile, data1);

                return WriteData(playImgData);
            }
        }

        /// <summary>
        /// Uploads an image file: checks free space, sends the file header, then streams the
        /// packages. Returns an LCD4AUploadMsg code: a space or header failure, the result of
        /// LCD4A_UploadFile, or UploadTimeOutOrError after an exception, which is logged.
        /// </summary>
        public int LCD4A_UploadIMG(byte[] fileData, string pakName, LCD4A_UploadImageProgressFunc func = null)
        {
            lock (this)
            {
                try
                {
                    // IsUploading is set inside the try so the finally always clears it, even
                    // after an early return or an exception. While it is set, the display and
                    // query methods return without sending anything.
                    LCD4ACoreType.LCD4ASDSpace sdspace;

                    // The SD query runs before IsUploading is set because LCD4A_GetSDSpace returns
                    // false while it is set; the lock is re-entrant, so its nested lock succeeds
                    // on this thread.
                    var gsdspaceResult = LCD4A_GetSDSpace(out sdspace);
                    IsUploading = true;
                    if (gsdspaceResult)
                    {
                        // One MiB is kept free: with 5,000,000 bytes free the largest accepted
                        // file is 3,951,424 bytes. If the query failed, this check is skipped and
                        // the upload proceeds.
                        if (fileData.Length > (sdspace.FreeSpace - (1024 * 1024)))
                        {
                            return (int)LCD4AUploadMsg.NotEnoughtMemory;
                        }
                    }
                    Thread.Sleep(100);
                    var uploadModeResult = LCD4A_UploadMode(LCD4AUploadType.IMG, pakName, fileData);
                    if (uploadModeResult)
                    {
                        Thread.Sleep(100);
                        return LCD4A_UploadFile(fileData, func);
                    }
                    return (int)LCD4AUploadMsg.APIError;
                }
                catch (Exception ex)
                {
                    AddLog(ex.ToString());
                    return (int)LCD4AUploadMsg.UploadTimeOutOrError;
                }
                finally
                {
                    IsUploading = false;
                }
            }
        }

        /// <summary>
        /// Uploads the firmware file found at FWUri, following the same space check, header and
        /// package steps as LCD4A_UploadIMG. A missing file gives FirmwareNotFound.
        /// </summary>
        public int LCD4A_FWUpdate(LCD4A_UploadImageProgressFunc func = null)
        {
            lock (this)
            {
                if (!File.Exists(FWUri))
                {
                    AddLog("未找到更新固件");
                    return (int)LCD4AUploadMsg.FirmwareNotFound;
                }

                // ReadAllBytes runs outside the try, so its exceptions reach the caller and
                // IsUploading is not touched.
                var fileData = File.ReadAllBytes(FWUri);
                try
                {
                    LCD4ACoreType.LCD4ASDSpace sdspace;

                    var gsdspaceResult = LCD4A_GetSDSpace(out sdspace);
                    IsUploading = true;
                    if (gsdspaceResult)
                    {
                        if (fileData.Length > (sdspace.FreeSpace - (1024 * 1024)))
                        {
                            return (int)LCD4AUploadMsg.NotEnoughtMemory;
                        }
                    }
                    // Only the file name is sent, not the folder path.
                    var uploadModeResult = LCD4A_UploadMode(LCD4AUploadType.FW, Path.GetFileName(FWUri), fileData);
                    if (uploadModeResult)
                    {
                        return LCD4A_UploadFile(fileData, func);
                    }
                    return (int)LCD4AUploadMsg.APIError;
                }
                catch (Exception ex)
                {
                    AddLog(ex.ToString());
                    return (int)LCD4AUploadMsg.UploadTimeOutOrError;
                }
                finally
                {
                    IsUploading = false;
                }
            }
        }

        /// <summary>
        /// Sends the file header and waits for its reply. The payload is the upload type, the file
        /// length (4 bytes big-endian), the low 16 bits of the byte sum of the file, Lang and the
        /// 0-terminated name. A 3-byte image 01 02 03 named "a" gives 00, 00 00 00 03, 00 06, Lang,
        /// 61 00.
        /// </summary>
        private bool LCD4A_UploadMode(LCD4AUploadType uploadType, string fileName, byte[] fileData)
        {
            List<byte> list = new List<byte>();
            int sum = 0;
            foreach (var d in fileData)
            {
                sum += d;
            }
            list.Add((byte)uploadType);
            list.AddRange(IntToBytes(fileData.Length));
            list.Add(HighByte(sum));
            list.Add(LowByte(sum));
            list.Add((byte)Lang);
            list.AddRange(CreateStringData(fileName));
            byte[] data = list.ToArray();

            byte[] uploadModeData = CreateOtherData((int)LCD4ACmdID.WriteFileHeader, data);
            var comData = ReadDataC(uploadModeData, (int)LCD4ACmdID.WriteFileHeader);

            if (LCD4ASerialPort == null || LCD4ASerialPort.IsOpen == false)
            {
                if (comData.Length > 0 && comData[0] == 207)
                {
                    comData = comData.Skip(1).ToArray();
                }
            }

            if (CheckData((int)LCD4ACmdID.WriteFileHeader, comData))
            {
                // The status byte sits just before the checksum. 1 means the header was accepted;
                // any other value is logged through AddLog(int, bool) with the upload-mode prefix
                // and fails the call.
                if (comData[comData.Length - 3] != 1)
                {
                    AddLog(comData[comData.Length - 3], true);
                    return false;
                }
                return true;
            }
            else
            {
                string res = "";
                foreach (var item in comData)
                {
                    res += item + " ";
                }
                AddLog("读取到的数据异常:" + res);
                return false;
            }
        }

        /// <summary>
        /// Streams the file in numbered packages, waiting for an acknowledgement after each.
        /// Returns Success after the last package, or an LCD4AUploadMsg error code from a device
        /// status or a failed I2C write. The device can send the loop back to an earlier index, so
        /// packages may be sent more than once.
        /// </summary>
        int LCD4A_UploadFile(byte[] file, LCD4A_UploadImageProgressFunc func = null)
        {
            bool comStatus = false;
            if (LCD4ASerialPort != null && LCD4ASerialPort.IsOpen)
            {
                comStatus = true;
            }
            // Package size follows the transport: 16 KiB over serial, 1 KiB over I2C.
            int packageSize = PackageSizeUSB;
            if (!comStatus)
            {
                packageSize = PackageSizeI2C;
            }
            // Rounded up: 40,000 bytes over serial make 2 full packages of 16,384 plus a last one
            // of 7,232.
            int packageCount = file.Length / (packageSize);
            if (file.Length % (packageSize) != 0)
            {
                packageCount++;
            }

            for (int i = 0; i < packageCount; i++)
            {
                if (i < 0)
                {
                    AddLog("数据包下标异常");
                    return (int)LCD4AUploadMsg.DataIndexError;
                }
                byte[] data;
                //最后1个数据包
                if (i == packageCount - 1 && file.Length % (packageSize) > 0)
                {
                    data = new byte[file.Length % (packageSize) + 2];
                    for (int j = 0; j < file.Length % (packageSize); j++)
                    {
                        data[j + 2] = file[i * (packageSize) + j];
                    }
                }
                else
                {
                    data = new byte[packageSize + 2];
                    for (int j = 0; j < packageSize; j++)
                    {
                        data[j + 2] = file[i * (packageSize) + j];
                    }
                }
                // Each package starts with its 16-bit index, high byte first, so the device can
                // tell which one arrived.
                data[0] = HighByte(i);
                data[1] = LowByte(i);



                byte[] uploadImgData = CreateOtherData((int)LCD4ACmdID.WriteFileData, data);
                // Pauses between packages: 10 ms over serial, 30 ms over I2C.
                if (comStatus)
                    Thread.Sleep(10);
                else
                    Thread.Sleep(30);
                bool isok = false;
                bool iswrite = false;
                // Over serial the write result is not checked; a lost package shows up as a
                // missing acknowledgement below.
                if (comStatus)
                {
                    WriteData(uploadImgData);
                }
                else
                {
                    // Over I2C a package write is tried up to ten times, 100 ms apart, and the
                    // upload ends with DataIOError if none succeeds.
                    for (int j = 0; j < 10; j++)
                    {
                        if (iswrite)
                            break;
                        if (WriteData(uploadImgData))
                        {
                            iswrite = true;
                            Thread.Sleep(30);
                        }
                        else
                        {
                            Thread.Sleep(100);
                        }
                    }
                    if (!iswrite)
                    {
                        return (int)LCD4AUploadMsg.DataIOError;
                    }
                }

                var nextIndex = -1;
                // Polls for the acknowledgement up to ten times, 2 ms apart over serial and 30 ms
                // over I2C.
                for (int j = 0; j < 10; j++)
                {
                    if (comStatus)
                    {
                        Thread.Sleep(2);
                    }
                    else
                    {
                        Thread.Sleep(30);
                    }

                    // WriteFileHeader and WriteFileData share the 12-byte reply size, so this
                    // selects the same I2C read length; the reply must echo WriteFileHeader.
                    var comData = ReadData((int)LCD4ACmdID.WriteFileHeader);


                    if (!comStatus)
                    {
                        if (comData[0] == 207)
                        {
                            comData = comData.Skip(1).ToArray();
                        }
                    }

                    if (CheckData((int)LCD4ACmdID.WriteFileHeader, comData))
                    {
                        // Status 4 with an index other than the one just sent means the device
                        // expects another package; that index is kept as nextIndex.
                        if (comData[8] + (comData[7] << 8) != i && comData[comData.Length - 3] == 4)
                        {
                            nextIndex = comData[8] + (comData[7] << 8);


                            break;
                        }
                        else if (comData[comData.Length - 3] == 1)
                        {
                            // Progress is reported in percent after each acknowledged package: the
                            // second of three gives 66.67.
                            func?.Invoke((i + 1) / (double)packageCount * 100);
                            isok = true;
                            break;
                        }
                        else if (comData[comData.Length - 3] == 2)
                        {
                            return (int)LCD4AUploadMsg.DataWriteError;
                        }
                        else if (comData[comData.Length - 3] == 3)
                        {
                            return (int)LCD4AUploadMsg.IndexError;
                        }
                        else if (comData[comData.Length - 3] == 5)
                        {
                            return (int)LCD4AUploadMsg.TooBigTotalSize;
                        }

                    }
                }
                // Because the for loop increments i afterwards, setting i to nextIndex - 1 resends
                // from nextIndex: if the device asks for 5 while 7 was sent, i becomes 4 and
                // package 5 goes next. At package 0 the loop simply moves on to package 1.
                if (nextIndex != -1)
                {
                    i = i == 0 ? 0 : nextIndex - 1;
                }
                else if (isok == false)
                {
                    // Without any acknowledgement the previous package is sent again: at i = 3, i
                    // becomes 1 and the loop sends package 2. A silent first package ends the
                    // upload with DataIOError.
                    if ((i - 1) == -1)
                    {
                        return (int)LCD4AUploadMsg.DataIOError;
                    }
                    else
                        i = i - 2;
                }
            }
            return (int)LCD4AUploadMsg.Success;
        }


        void AddLog(string log)
        {
        }
        /// <summary>
        /// Maps a device status code 0-5 to a log message, with a prefix when the code came from
        /// the upload-mode header; the codes are the same status values handled in
        /// LCD4A_UploadFile.
        /// </summary>
        void AddLog(int type, bool header)
        {
            string h = "";
            if (header)
            {
                h = "切换上传模式时，";
            }
            switch (type)
            {
                case 0:
                    AddLog(h + "失败");
                    break;
                case 1:
                    AddLog(h + "成功");
                    break;
                case 2:
                    AddLog(h + "写异常,自动删除, 需要重新开始");
                    break;
                case 3:
                    AddLog(h + "已超时或已发生写异常,所以已退出上传模式, 需要重新开始");
                    break;
                case 4:
                    AddLog(h + "收到的PACKAGE INDEX, 比现在预期的PACKAGE INDEX大");
                    break;
                case 5:
                    AddLog(h + "单个数据太长或者总长度已超过 档案总长度");
                    break;
                default:
                    AddLog(h + "未知状态");
                    break;
            }
        }

        /// <summary>
        /// Writes one whole frame to bus address 0x67 at 200 kHz; false without an NvCard.
        /// </summary>
        private static bool WriteDataByI2C(NvCard nvCard, byte[] data)
        {
            if (nvCard != null)
            {
                return nvCard.WriteToi2c(0x67, 0, 0, data, (uint)data.Count(), evreNia_NV_I2C_SPEED.NVAPI_I2C_SPEED_200KHZ);
            }
            return false;
        }

        /// <summary>
        /// Reads the expected reply size plus one byte. The extra first byte is why callers strip a
        /// leading 207 on the I2C path. The read result is not returned, so a failed read yields an
        /// array of zeros that the frame checks reject.
        /// </summary>
        private static byte[] ReadDataByI2C(NvCard nvCard, int cmd = 0)
        {
            int needSize = GetNeedReadDataSize((LCD4ACmdID)cmd) + 1;
            byte[] templibData = new byte[needSize];

            bool rfiiio = nvCard.ReadFromi2c(0x67, 0, 1, templibData, (uint)templibData.Count(), evreNia_NV_I2C_SPEED.NVAPI_I2C_SPEED_200KHZ);
            return templibData;
        }

        /// <summary>
        /// Collects serial bytes into a 1 KiB buffer until at least ten have arrived or a read
        /// times out, and returns what arrived, possibly nothing. The port's ReadTimeout decides
        /// how long an idle read waits.
        /// </summary>
        private byte[] ReadDataByCOM()
        {
            byte[] result = new byte[0];
            if (LCD4ASerialPort != null && LCD4ASerialPort.IsOpen)
            {
                byte[] buffer = new byte[1024];
                int i = 0;
                Stopwatch sw = new Stopwatch();
                while (true)
                {
                    sw.Restart();
                    try
                    {
                        i += LCD4ASerialPort.Read(buffer, i, buffer.Length - i);
                        sw.Stop();
                        if (i >= 10)
                            break;
                    }
                    catch (TimeoutException)
                    {
                        break;
                    }
                }
                result = buffer.Take(i).ToArray();
                sw.Stop();
            }
            return result;
        }

        /// <summary>
        /// Sends a frame on the open port. Timeouts are reported through logFun, other exceptions
        /// and a closed port give false.
        /// </summary>
        private bool WriteDataByCOM(byte[] data)
        {
            try
            {
                if (LCD4ASerialPort != null && LCD4ASerialPort.IsOpen)
                {
                    LCD4ASerialPort.Write(data, 0, data.Count());
                    return true;
                }
                return false;
            }
            catch (TimeoutException te)
            {
                if (this.logFun != null)
                    logFun("写入USB超时");
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Request and reply in one step: write, wait 100 ms, then read the reply for cmd. If the
        /// write fails, an empty array is returned and nothing is read.
        /// </summary>
        private byte[] ReadDataC(byte[] data, int cmd = 0)
        {
            byte[] temp = new byte[0];
            if (WriteData(data))
            {
                Thread.Sleep(100);
                temp = ReadData(cmd);
            }
            return temp;
        }

        /// <summary>
        /// Uses the serial port when it is open, otherwise I2C through NvCard.
        /// </summary>
        public bool WriteData(byte[] data)
        {
            if (LCD4ASerialPort != null && LCD4ASerialPort.IsOpen)
            {
                return WriteDataByCOM(data);
            }
            else
                return WriteDataByI2C(NvCard, data);
        }

        /// <summary>
        /// Same transport choice as WriteData; cmd only matters on I2C, where it sets the read
        /// length.
        /// </summary>
        private byte[] ReadData(int cmd = 0)
        {
            if (LCD4ASerialPort != null && LCD4ASerialPort.IsOpen)
            {
                return ReadDataByCOM();
            }
            else
                return ReadDataByI2C(NvCard, cmd);
        }

        /// <summary>
        /// Opens LCD4APortName at 115200 baud if it is set and currently present on the system. Any
        /// exception is swallowed, so the port may remain closed; check IsOpenCom afterwards.
        /// </summary>
        public void OpenCom()
        {
            if (string.IsNullOrEmpty(LCD4APortName))
                return;
            try
            {
                if (LCD4ASerialPort == null || !LCD4ASerialPort.IsOpen)
                {
                    var portnames = SerialPort.GetPortNames();
                    if (portnames.Contains(LCD4APortName))
                    {
                        LCD4ASerialPort = new SerialPort(LCD4APortName, 115200);
                        // Large enough for a full 16 KiB upload package frame of 16395 bytes.
                        LCD4ASerialPort.WriteBufferSize = 16 * 1024 + 128;
                        // ReadDataByCOM depends on this timeout to stop waiting when fewer than
                        // ten bytes arrive.
                        LCD4ASerialPort.ReadTimeout = 500;
                        LCD4ASerialPort.WriteTimeout = 1000;
                        LCD4ASerialPort.ReceivedBytesThreshold = 10;
                        LCD4ASerialPort.Open();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// After closing, the field is null, so WriteData and ReadData fall back to I2C.
        /// </summary>
        public void CloseCOM()
        {
            if (LCD4ASerialPort != null)
            {
                LCD4ASerialPort.Close();
                LCD4ASerialPort = null;
            }
        }

        /// <summary>
        /// Sends a ReadSetting request straight to the given port, waits 100 ms, reads until ten or
        /// more bytes or a timeout, and accepts the port when CheckData validates the reply.
        /// </summary>
        private bool IsLCD4ASerialPort(SerialPort serialPort)
        {
            byte[] testComData = CreateOtherData((int)LCD4ACmdID.ReadSetting, null);

            byte[] comdata;
            if (serialPort != null && serialPort.IsOpen)
            {
                serialPort.Write(testComData, 0, testComData.Count());
                Thread.Sleep(100);
                byte[] buffer = new byte[1024];
                int i = 0;
                while (true)
                {
                    try
                    {
                        i += serialPort.Read(buffer, i, buffer.Length - i);
                        if (i >= 10)
                            break;
                    }
                    catch (TimeoutException)
                    {
                        break;
                    }
                }
                comdata = buffer.Take(i).ToArray();
            }
            else
                return false;

            if (CheckData((int)LCD4ACmdID.ReadSetting, comdata))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lists ports that answer as an LCD and report Id 0. Each candidate is opened at 115200
        /// baud, 8 data bits, no parity and one stop bit, probed with IsLCD4ASerialPort and then
        /// queried with LCD4A_GetSetting. Errors on one port are logged and the scan continues.
        /// </summary>
        public List<string> GetLCD4ASerialPortToCom()
        {
            List<string> comList = new List<string>();
            var ports = SerialPort.GetPortNames();
            foreach (var portname in ports)
            {
                try
                {
                    if (!IsCOMCondition(portname))
                        continue;

                    using (SerialPort serialPort = new SerialPort(portname, 115200))
                    {
                        serialPort.WriteBufferSize = 16 * 1024 + 128;
                        serialPort.WriteTimeout = 500;
                        serialPort.ReadTimeout = 500;
                        serialPort.ReceivedBytesThreshold = 1;

                        serialPort.Parity = Parity.None;
                        serialPort.StopBits = StopBits.One;
                        serialPort.DataBits = 8;
                        serialPort.Open();
                        if (serialPort.IsOpen)
                        {
                            var result = IsLCD4ASerialPort(serialPort);
                            if (result)
                            {
                                LCD4ASetting setting = new LCD4ASetting();
                                // The port is assigned temporarily so LCD4A_GetSetting talks over
                                // it. The field still refers to this port after it is closed, so
                                // later calls use I2C until OpenCom replaces it.
                                LCD4ASerialPort = serialPort;
                                bool rs = LCD4A_GetSetting(out setting);
                                if (rs)
                                {
                                    // Only devices reporting Id 0 are listed.
                                    if (setting.Id == 0)
                                    {
                                        serialPort.Close();
                                        comList.Add(portname);
                                    }
                                    else
                                    {
                                        serialPort.Close();
                                    }
                                }
                                else
                                {
                                    serialPort.Close();
                                }
                            }
                            else
                            {
                                serialPort.Close();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    if (this.logFun != null)
                        logFun(e.ToString());
                }
            }
            return comList;
        }

        /// <summary>
        /// Looks up Plug and Play devices whose caption contains "(portName)" through WMI and
        /// reports whether any of their device IDs contains BTHENUM.
        /// </summary>
        private bool IsBthenumDevice(string portName)
        {
            //查询ComPort是"COMx"的USB设备
            string safePortName = (portName ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE Caption LIKE '%(" + safePortName + ")%'");
            ManagementObjectCollection collection = searcher.Get();
            bool isbthenum = false;
            foreach (ManagementObject obj in collection)
            {
                if (((string)obj["DeviceID"]).Contains("BTHENUM"))
                {
                    isbthenum = true;
                }
            }
            return isbthenum;
        }

        /// <summary>
        /// Returns the name of the first serial port whose LCD reports the given Id, or an empty
        /// string if none does. Ports are probed the same way as in GetLCD4ASerialPortToCom.
        /// </summary>
        public string GetLCD4AiicAndCom(int id)
        {
            List<string> comList = new List<string>();
            var ports = SerialPort.GetPortNames();
            foreach (var portname in ports)
            {
                if (!IsCOMCondition(portname))
                    continue;

                try
                {
                    using (SerialPort serialPort = new SerialPort(portname, 115200))
                    {
                        serialPort.WriteBufferSize = 16 * 1024 + 128;
                        serialPort.WriteTimeout = 500;
                        serialPort.ReadTimeout = 500;
                        serialPort.ReceivedBytesThreshold = 1;
                        serialPort.Open();
                        if (serialPort.IsOpen)
                        {
                            var result = IsLCD4ASerialPort(serialPort);
                            if (result)
                            {
                                LCD4ASetting setting = new LCD4ASetting();
                                LCD4ASerialPort = serialPort;
                                bool rs = LCD4A_GetSetting(out setting);
                                if (rs)
                                {
                                    if (setting.Id == id)
                                    {
                                        serialPort.Close();
                                        return portname;
                                    }
                                    // A device with another Id is not kept: the field is cleared
                                    // and the using block disposes the port.
                                    LCD4ASerialPort = null;
                                }
                                else
                                {
                                    serialPort.Close();
                                }
                            }
                            else
                            {
                                serialPort.Close();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    if (this.logFun != null)
                        logFun(e.ToString());
                }

            }
            return "";
        }
    }
}
