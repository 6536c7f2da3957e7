/*
 * Talks to a display device through two links: a graphics card's I2C bus, and a matching serial
 * port when one is found. Each public LCD3_ method builds a framed, checksummed command and sends
 * it; for queries it also reads back a reply, which CheckData validates before fields are taken
 * from fixed offsets. Sensor screens are framed by CreateDisplayData (with colour and direction)
 * and control commands by CreateOtherData, both fed by small payload builders that read live
 * values from NvCard and the CpuLoadInfo/DramLoadInfo properties. RecordDisplayData must be called
 * periodically to fill the per-metric history queues that LCD3_SetMonitorRecord sends. Commands
 * share the instance lock and the IsUploading flag, and LCD3_UploadFile holds the lock for its
 * whole block-by-block transfer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using evreNia.Contracts.LCD;
using evreNia.NVAPI.CSharp;
using torveNex.Contracts.Hardware;

namespace evreNia.LCD.CSharp
{
    /// <summary>
    /// LCD3内核
    /// </summary>
    internal class LCD3Core
    {
        #region 数据结构

        /// <summary>
        /// 其他报文ID定义
        /// </summary>
        enum LCD3CommandID_Other : int
        {
            /// <summary>
            /// 设置GPU型号
            /// </summary>
            SetGPUModel = 0xF00F,

            /// <summary>
            /// 读取系统配置
            /// </summary>
            ReadSetting = 0xE01F,

            /// <summary>
            /// 写入系统配置
            /// </summary>
            WriteSetting = 0xE11E,

            /// <summary>
            /// 播放开机动画
            /// </summary>
            PlayOpening = 0xE21D,

            /// <summary>
            /// 写文件操作
            /// </summary>
            WriteFILE = 0xE31C,

            /// <summary>
            /// 写数据操作
            /// </summary>
            WriteData = 0xE41B,

            /// <summary>
            /// 播放动画
            /// </summary>
            PlayCustomMovie = 0xE51A,

            /// <summary>
            /// 读取文件列表
            /// </summary>
            ReadFileList = 0xE619,

            /// <summary>
            /// 删除某个文件
            /// </summary>
            DeleteFile = 0xE718,

            /// <summary>
            /// 设置自定义文字
            /// </summary>
            SetCustomText = 0xE817,

            /// <summary>
            /// 设置背景图片
            /// </summary>
            SetBackground = 0xE916,

            /// <summary>
            /// 获取SD卡状态
            /// </summary>
            GetSDSpace = 0xEA15,

            SetOPType = 0xEB14,
            /// <summary>
            /// 设置ID
            /// </summary>
            SetID = 0xEC13,

            /// <summary>
            /// 监控记录
            /// </summary>
            SetMonitorRecord = 0xED12
        }

        /// <summary>
        /// 单屏显示ID定义
        /// </summary>
        enum LCD3CommandID_SingleDisplay : int
        {
            /// <summary>
            /// 动画显示
            /// </summary>
            Movie = 0x00FF,

            /// <summary>
            /// CPU频率显示
            /// </summary>
            CpuFrequency = 0x11EE,

            /// <summary>
            /// CPU占用显示
            /// </summary>
            CpuUsage = 0x22DD,

            /// <summary>
            /// CPU温度显示
            /// </summary>
            CpuTemperature = 0x33CC,

            /// <summary>
            /// GPU频率显示
            /// </summary>
            GpuFrequency = 0x44BB,

            /// <summary>
            /// GPU占用显示
            /// </summary>
            GpuUsage = 0x55AA,

            /// <summary>
            /// GPU温度显示
            /// </summary>
            GpuTemperature = 0x6699,

            /// <summary>
            /// GPU风扇显示
            /// </summary>
            GpuFanSpeed = 0x7788,

            /// <summary>
            /// VRAM频率显示
            /// </summary>
            VRAMFrequency = 0x8877,

            /// <summary>
            /// VRAM占用显示
            /// </summary>
            VRAMUsage = 0x9966,

            /// <summary>
            /// 此电脑RAM频率显示
            /// </summary>
            RAMFrequency = 0xAA55,

            /// <summary>
            ///  此电脑RAM占用显示
            /// </summary>
            RAMUsage = 0xBB44,

            /// <summary>
            /// 此电脑RAM温度显示
            /// </summary>
            RAMTemperature = 0xCC33,

            /// <summary>
            /// 时间显示
            /// </summary>
            Time = 0xDD22,
        }

        /// <summary>
        /// 数据报头定义
        /// </summary>
        enum LCD3Header : int
        {
            /// <summary>
            /// 显示类报头
            /// </summary>
            Display = 0xA9,

            /// <summary>
            /// [测试模式]报头
            /// </summary>
            TestMode = 0x99,

            /// <summary>
            /// [固件升级]报头
            /// </summary>
            FirmwareUpdateMode = 0xEE,

            /// <summary>
            /// [存储模式]报头
            /// </summary>
            MassStorage = 0xD0
        }
        #endregion

        /// <summary>
        /// LCD3驱动版本
        /// </summary>
        public const int Version1 = 0x76;

        /// <summary>
        /// Optional sink for diagnostic text; every use is null-checked, so passing no callback
        /// just drops the messages.
        /// </summary>
        private LogCallbackFun logFun;

        System.Timers.Timer DetectCOMTimer;

        /// <summary>
        /// Two-byte marker that opens every frame, high byte first. CheckData rejects any reply
        /// whose first two bytes differ, which also rejects an all-zero buffer from a failed I2C
        /// read.
        /// </summary>
        private const int LCD3DateFlag = 0xF65A;
        /// <summary>
        /// Both parts are filled by InitLCD3GpuName and sent as two zero-terminated strings by
        /// LCD3_SetGpuModel. The prefix keeps this default, without a leading space, when the card
        /// name lacks "GeForce".
        /// </summary>
        private string GPUNamePrefix = "GeForce";
        private string GPUNameSuffix;

        /// <summary>
        /// Used both as the I2C transport for every non-serial write and read and as the source of
        /// live GPU clock, load, temperature, fan and memory readings.
        /// </summary>
        private NvCard NvCard;

        /// <summary>
        /// 最大文件大小
        /// </summary>
        private const int MAXFILESIZE = 1048576 * 20;

        /// <summary>
        /// COM 模式下单次上传的数据大小
        /// </summary>
        private const int fileUploadPacketSizeCOM = 16 * 1024;


        /// <summary>
        /// Payload bytes per upload block when falling back to I2C. It is also the fixed reply size
        /// read for ReadFileList.
        /// </summary>
        private const int fileUploadPacketSizeI2C = 512;

        /// <summary>
        /// 判断显卡上是否存在LCD3设备
        /// </summary>
        public static bool ExistLCD3(NvCard nvCard)
        {
            // Only the low 16 bits of the subsystem id are compared. Any other value skips the bus
            // probe entirely and returns false.
            if ((nvCard.CardInfo.subSystemId & 0xFFFF) == 0x7377)
            {
                // Up to five rounds. Each round tries the same 8-byte read at 33, 100, 200 and
                // then 400 kHz, and the first three stop early on success.
                int retry = 5;
                bool exist = false;
                do
                {
                    retry--;
                    byte[] buffer = new byte[8];

                    exist = nvCard.ReadFromi2c(0x21, 0x00, 0x00, buffer, (uint)buffer.Count(), evreNia_NV_I2C_SPEED.I2C_SPEED_33KHZ);
                    if (exist) break;

                    exist = nvCard.ReadFromi2c(0x21, 0x00, 0x00, buffer, (uint)buffer.Count(), evreNia_NV_I2C_SPEED.I2C_SPEED_100KHZ);
                    if (exist) break;

                    exist = nvCard.ReadFromi2c(0x21, 0x00, 0x00, buffer, (uint)buffer.Count(), evreNia_NV_I2C_SPEED.I2C_SPEED_200KHZ);
                    if (exist) break;

                    exist = nvCard.ReadFromi2c(0x21, 0x00, 0x00, buffer, (uint)buffer.Count(), evreNia_NV_I2C_SPEED.I2C_SPEED_400KHZ);

                    // The result returned is whatever the last attempt made reported.
                    Thread.Sleep(100);
                } while (retry > 0);

                return exist;
            }

            return false;
        }

        /// <summary>
        /// 固件版本
        /// </summary>
        public string FWVersion { get; private set; }

        /// <summary>
        /// Raw firmware type byte from offset 11 of the ReadSetting reply. It stays 0 if the
        /// constructor's read failed.
        /// </summary>
        public int FWType { get; private set; }

        public string Name
        {
            get { return NvCard.Name; }
        }

        /// <summary>
        /// Name of the serial port opened by DetectCOM, or empty when detection found none.
        /// </summary>
        public string LCD3PortName { get; private set; } = "";

        /// <summary>
        /// Default is white. It is copied into every display frame as three colour bytes in R, G, B
        /// order.
        /// </summary>
        public Contracts.LCD.Color FontColor { get; set; } = new Contracts.LCD.Color() { R = 255, B = 255, G = 255 };

        /// <summary>
        /// One rolling history of byte samples per metric, filled by RecordDisplayData and read by
        /// LCD3_SetMonitorRecord. Movie and Time have no entry, so those modes cannot be recorded.
        /// </summary>
        private Dictionary<LCD3CommandID_SingleDisplay, Queue<byte>> DisplayDataBuffers = new Dictionary<LCD3CommandID_SingleDisplay, Queue<byte>>()
        {
            { LCD3CommandID_SingleDisplay.CpuFrequency, new Queue<byte>() },
            { LCD3CommandID_SingleDisplay.GpuFrequency, new Queue<byte>() },
            { LCD3CommandID_SingleDisplay.RAMFrequency, new Queue<byte>() },
            { LCD3CommandID_SingleDisplay.VRAMFrequency, new Queue<byte>() },
            { LCD3CommandID_SingleDisplay.CpuUsage, new Queue<byte>() },
            { LCD3CommandID_SingleDisplay.GpuUsage, new Queue<byte>() },
            { LCD3CommandID_SingleDisplay.RAMUsage, new Queue<byte>() },
            { LCD3CommandID_SingleDisplay.VRAMUsage, new Queue<byte>() },
            { LCD3CommandID_SingleDisplay.CpuTemperature, new Queue<byte>() },
            { LCD3CommandID_SingleDisplay.GpuTemperature, new Queue<byte>() },
            { LCD3CommandID_SingleDisplay.RAMTemperature, new Queue<byte>() },
            { LCD3CommandID_SingleDisplay.GpuFanSpeed, new Queue<byte>() },
        };

        /// <summary>
        /// The handle is passed straight to NvCard. The firmware version is read over I2C here, so
        /// FWVersion stays null when the device does not answer.
        /// </summary>
        public LCD3Core(IntPtr gHandle, LogCallbackFun logCallback = null)
        {
            logFun = logCallback;
            NvCard = new NvCard(gHandle);
            // Must run before any LCD3_SetGpuModel call, which sends the fields it fills.
            InitLCD3GpuName();

            Thread.Sleep(100);

            LCD3Setting setting;
            if (LCD3_GetSetting(out setting))
            {
                // Concatenates decimal digits with no separator: Major 1 and Minor 18 give "118".
                // LCD3_UploadFile later parses that back to 118 and compares it with Version1.
                FWVersion = setting.Major.ToString() + setting.Minor.ToString();
                FWType = setting.FWType;
            }
        }

        /// <summary>
        /// Only stores the values. Lang feeds the Time payload, while Dir and the colour go into
        /// the next display frame.
        /// </summary>
        public void SetDisplaySetting(int lang, int dir, Contracts.LCD.Color fontColor)
        {
            Lang = lang;
            Dir = dir;
            FontColor = fontColor;
        }

        /// <summary>
        /// 检测LCD3设备的USB串口，并打开
        /// </summary>
        public void DetectCOM()
        {
            // Detection runs on a worker task so the caller can stop waiting after ten seconds. A
            // timed-out task is not cancelled and may still open the port later.
            var detectTask = Task.Run(() =>
            {
                try
                {
                    // Does nothing when a port is already open, so repeated calls reuse the
                    // existing connection.
                    if (LCD3SerialPort == null || !LCD3SerialPort.IsOpen)
                    {
                        // Writes cardIndex+1 to the device over I2C first. IsLCD3SerialPort then
                        // accepts only a port whose ReadSetting reply carries that same value at
                        // byte 13, which ties the port to this card.
                        LCD3_SetID(NvCard.CardInfo.cardIndex + 1);
                        Thread.Sleep(200);

                        string portName = DetectLCD3SerialPort();
                        if (!string.IsNullOrEmpty(portName))
                        {
                            LCD3PortName = portName;
                            LCD3SerialPort = new SerialPort(portName, 115200);
                            // The write buffer exceeds the largest upload frame: 16384 data bytes
                            // + 2 index bytes + 9 framing bytes = 16395.
                            LCD3SerialPort.WriteBufferSize = 16640;
                            LCD3SerialPort.ReadTimeout = 500;
                            LCD3SerialPort.WriteTimeout = 1000;
                            LCD3SerialPort.ReceivedBytesThreshold = 10;
                            LCD3SerialPort.Open();
                        }
                        else
                        {
                            LCD3PortName = "";
                        }
                    }
                }
                catch (Exception e)
                {
                    if (logFun != null) logFun(e.Message);
                }
            });

            // Blocks the caller for at most 10 seconds. A timeout is only logged; LCD3PortName and
            // the port keep whatever state the task reached.
            if (!detectTask.Wait(10000))
            {
                if (logFun != null) logFun("检测USB口超时");
            }
        }

        /// <summary>
        /// Worked example: "GeForce ABC 100 Super" loses "GeForce", becomes "ABC 100 Super" after
        /// Trim, then "ABC 100S", so the suffix is " ABC 100S" and the prefix " GeForce". Any
        /// exception is only logged, which leaves the suffix null.
        /// </summary>
        private void InitLCD3GpuName()
        {
            try
            {
                string gpuName = NvCard.Name;

                if (gpuName.Contains("GeForce"))
                {
                    GPUNamePrefix = " GeForce";
                    gpuName = gpuName.Replace("GeForce", "");
                    gpuName = gpuName.Trim();
                }

                if (gpuName.Contains(" Super"))
                {
                    gpuName = gpuName.Replace(" Super", "S");
                }

                GPUNameSuffix = " " + gpuName;
            }
            catch (Exception e)
            {
                if (logFun != null) logFun(e.ToString());
            }
        }

        public void Open()
        {
            DetectCOM();
        }

        /// <summary>
        /// Setting the property to null lets the next DetectCOM open a fresh port, since it only
        /// probes when the port is null or closed.
        /// </summary>
        public void Close()
        {
            if (LCD3SerialPort != null)
            {
                LCD3SerialPort.Close();
                LCD3SerialPort = null;
            }
        }

        ~LCD3Core()
        {
        }

        /// <summary>
        /// Byte count to read over I2C for a command's reply; 256 when the command is not listed.
        /// ReadSetting's 16 = 7 header bytes + 7 setting bytes + 2 checksum bytes; GetSDSpace's 17
        /// = 7 + 8 + 2; WriteFILE and WriteData use 10 = 7 + 1 status byte + 2.
        /// </summary>
        static int GetNeedReadDataSize(LCD3CommandID_Other cmd)
        {
            int dataSize = 256;
            if (cmd == LCD3CommandID_Other.ReadSetting)
            {
                dataSize = 16;
            }

            if (cmd == LCD3CommandID_Other.ReadFileList)
            {
                dataSize = fileUploadPacketSizeI2C;
            }

            if (cmd == LCD3CommandID_Other.WriteFILE)
            {
                dataSize = 10;
            }

            if (cmd == LCD3CommandID_Other.GetSDSpace)
            {
                dataSize = 17;
            }

            if (cmd == LCD3CommandID_Other.WriteData)
            {
                dataSize = 10;
            }

            return dataSize;
        }

       

        /// <summary>
        /// Keeps the upper nibble of each byte from the first id and the lower nibble of each byte
        /// from the second. CpuUsage 0x22DD and GpuTemperature 0x6699 give 0x20D0 | 0x0609 =
        /// 0x26D9.
        /// </summary>
        int CalcCommandID_DoubleDispaly(LCD3CommandID_SingleDisplay display1, LCD3CommandID_SingleDisplay display2)
        {
            return ((int)display1 & 0xF0F0) | ((int)display2 & 0x0F0F);
        }

        /// <summary>
        /// Big-endian decode of at most the first four bytes: {0x00,0x01,0x00,0x00} gives 65536.
        /// Null gives 0, and a leading byte of 0x80 or more yields a negative int.
        /// </summary>
        static int BytesToInt(byte[] bs)
        {
            int value = 0;
            if (bs != null)
            {
                for (int i = 0; i < bs.Length; i++)
                {
                    if (i > 3) break;
                    value <<= 8;
                    value |= bs[i];
                }
            }
            return value;
        }

        /// <summary>
        /// Big-endian encode into exactly four bytes, most significant first, matching BytesToInt.
        /// </summary>
        static byte[] IntToBytes(int value)
        {
            return new byte[] { (byte)((value & 0xFF000000) >> 24), (byte)((value & 0x00FF0000) >> 16), (byte)((value & 0x0000FF00) >> 8), (byte)(value & 0x000000FF) };
        }

        /// <summary>
        /// Only bits 8-15 survive, so these two helpers together carry just the low 16 bits of any
        /// int, and larger counts wrap.
        /// </summary>
        static byte HighByte(int value)
        {
            return (byte)((value & 0xFF00) >> 8);
        }

        static byte LowByte(int value)
        {
            return (byte)(value & 0x00FF);
        }

        /// <summary>
        /// Five-byte frame start: the marker in two bytes, the Display header type, then a 16-bit
        /// length. The length counts everything after these five bytes, including the two checksum
        /// bytes.
        /// </summary>
        static byte[] CreateDisplayHeader(int datalength)
        {
            var datas = new byte[]
                {
                    HighByte(LCD3DateFlag),
                    LowByte(LCD3DateFlag),
                    (byte)LCD3Header.Display,
                    HighByte(datalength),
                    LowByte(datalength)
                };

            return datas;
        }

        /// <summary>
        /// Six-byte command block for display frames: 16-bit command id, direction byte, then
        /// colour in R, G, B order.
        /// </summary>
        static byte[] CreateDisplayHeader1(int cmd, Contracts.LCD.Color color, int dir = 0)
        {
            var datas = new byte[]
                {
                    HighByte(cmd),
                    LowByte(cmd),
                    (byte)dir,
                    color.R,
                    color.G,
                    color.B,
                };
            return datas;
        }

        /// <summary>
        /// Two-byte command block used by control frames, with no colour or direction.
        /// </summary>
        static byte[] CreateDisplayHeader1(int cmd)
        {
            var datas = new byte[]
                {
                    HighByte(cmd),
                    LowByte(cmd),
                };

            return datas;
        }

        #region 所有param vars
        /// <summary>
        /// Supplied from outside and read without copying by RecordDisplayData and
        /// CreateSingleDisplayData. While null, the CPU and RAM values fall back to zero.
        /// </summary>
        public CPULoadInfo CpuLoadInfo { get; set; }
        public DRAMLoadInfo DramLoadInfo { get; set; }
        /// <summary>
        /// 显示语言
        /// </summary>
        public int Lang { get; set; }
        /// <summary>
        /// Sent as the direction byte of every display frame.
        /// </summary>
        public int Dir { get; set; }
        /// <summary>
        /// File name used by the Movie display mode and by LCD3_PlayMovie. Null or empty is sent as
        /// a lone zero byte.
        /// </summary>
        public string MovName { get; set; }

        /// <summary>
        /// 是否正在上传文件
        /// </summary>
        private bool IsUploading { get; set; }

        /// <summary>
        /// Null until DetectCOM opens a port and again after Close. Every user checks both null and
        /// IsOpen before touching it.
        /// </summary>
        private SerialPort LCD3SerialPort { get; set; }
        #endregion


        /// <summary>
        /// 记录各个要显示的数据到Buffers里
        /// </summary>
        public void RecordDisplayData()
        {
            // Drops the oldest sample once a queue holds more than 110, before this call adds one,
            // so each queue settles at 111 samples.
            foreach (var kvp in DisplayDataBuffers)
            {
                if (kvp.Value.Count > (110))
                {
                    kvp.Value.Dequeue();
                }
            }

            // Each source is read once into a local so every percentage below comes from a single
            // snapshot.
            var cpuLoadInfo = CpuLoadInfo;
            var dramLoadInfo = DramLoadInfo;
            var gpuAndMemClock = NvCard.GpuAndMemoryClock;
            var gpuFanInfo = NvCard.FanInfoEx1;

            var gpuUsage = NvCard.NvCardUtilization;
            var thermalInfo = NvCard.ThermalInfo;
            var memoryInfo = NvCard.MemoryInfo;

            int cpuFrequency = 0;
            int gpuFrequency = 0;
            int ram = 0;
            int gram = 0;

            int cpu = 0;
            int gpu = 0;
            int tram = 0;
            int tgram = 0;

            int cpuTemperature = 0;
            int gpuTemperature = 0;
            int ramTemperature = 0;

            int gpuFanSpeed = 0;

            if (cpuLoadInfo != null)
            {
                if (cpuLoadInfo.CoreClockMax != 0)
                {
                    // Current CPU clock as a percent of its maximum; skipped, leaving 0, when the
                    // maximum is 0.
                    cpuFrequency = (int)(cpuLoadInfo.CoreClockValue / cpuLoadInfo.CoreClockMax * 100);
                }

                cpu = (int)cpuLoadInfo.Load;
                cpuTemperature = (int)cpuLoadInfo.CoreTemp;

            }

            if (dramLoadInfo != null)
            {
                if (dramLoadInfo.TotalMemory > 0.001)
                {
                    tram = (int)(dramLoadInfo.UsedMemory / dramLoadInfo.TotalMemory * 100);
                }
            }

            //100% = 2500MHZ
            gpuFrequency = (int)((double)gpuAndMemClock.gpuClock / 2500 * 100);

            //100% = 8000MHZ
            gram = (int)((double)gpuAndMemClock.memoryClock / 8000 * 100);

            gpu = (int)gpuUsage.GPULoad;

            if (memoryInfo.totalMemory != 0)
            {
                tgram = (int)((double)memoryInfo.Used / (double)memoryInfo.totalMemory * 100);
            }

            // Stored as reported; the byte cast below keeps only its low 8 bits.
            gpuTemperature = thermalInfo.thermalCurrent;

            // Only the first fan is used. When its maximum is not positive, 4000 stands in as the
            // full-scale value, so 2000 gives 50.
            if (gpuFanInfo.count > 0)
            {
                if (gpuFanInfo.fanInfo[0].maxSpeed > 0)
                {
                    gpuFanSpeed = (int)((double)gpuFanInfo.fanInfo[0].currentSpeed / gpuFanInfo.fanInfo[0].maxSpeed * 100);
                }
                else
                {
                    gpuFanSpeed = (int)((double)gpuFanInfo.fanInfo[0].currentSpeed / 4000 * 100);
                }
            }


            // Every value is cast to byte, so anything above 255 wraps: a GPU clock of 6500 MHz
            // gives 260% and is stored as 4.
            DisplayDataBuffers[LCD3CommandID_SingleDisplay.CpuFrequency].Enqueue((byte)(cpuFrequency));
            DisplayDataBuffers[LCD3CommandID_SingleDisplay.GpuFrequency].Enqueue((byte)(gpuFrequency));
            DisplayDataBuffers[LCD3CommandID_SingleDisplay.RAMFrequency].Enqueue((byte)(ram));
            DisplayDataBuffers[LCD3CommandID_SingleDisplay.VRAMFrequency].Enqueue((byte)(gram));

            DisplayDataBuffers[LCD3CommandID_SingleDisplay.CpuUsage].Enqueue((byte)(cpu));
            DisplayDataBuffers[LCD3CommandID_SingleDisplay.GpuUsage].Enqueue((byte)(gpu));
            DisplayDataBuffers[LCD3CommandID_SingleDisplay.RAMUsage].Enqueue((byte)(tram));
            DisplayDataBuffers[LCD3CommandID_SingleDisplay.VRAMUsage].Enqueue((byte)(tgram));

            DisplayDataBuffers[LCD3CommandID_SingleDisplay.CpuTemperature].Enqueue((byte)(cpuTemperature));
            DisplayDataBuffers[LCD3CommandID_SingleDisplay.GpuTemperature].Enqueue((byte)(gpuTemperature));
            DisplayDataBuffers[LCD3CommandID_SingleDisplay.RAMTemperature].Enqueue((byte)(ramTemperature));

            DisplayDataBuffers[LCD3CommandID_SingleDisplay.GpuFanSpeed].Enqueue((byte)(gpuFanSpeed));
        }

        /// <summary>
        /// Builds only the payload, without framing. RAMFrequency and RAMTemperature have no case
        /// here and so yield an empty payload.
        /// </summary>
        private byte[] CreateSingleDisplayData(LCD3CommandID_SingleDisplay display)
        {
            byte[] data = new byte[0];

            switch (display)
            {
                case LCD3CommandID_SingleDisplay.CpuFrequency:
                    {
                        CPULoadInfo info = CpuLoadInfo;
                        if (info != null)
                        {
                            data = CreateFreOrFanSpeedData((int)info.CoreClockValue, (int)info.CoreClockMax);
                        }
                        else
                        {
                            // With no CPU data the frame still carries a 0 value against a 5000
                            // maximum.
                            data = CreateFreOrFanSpeedData(0, 5000);
                        }
                    }
                    break;
                case LCD3CommandID_SingleDisplay.GpuFrequency:
                    {
                        evreNia_GpuAndMemoryClock gpuAndMemClock = NvCard.GpuAndMemoryClock;
                        // These payloads send the raw clock plus the same fixed ceiling that
                        // RecordDisplayData uses for its percentage.
                        data = CreateFreOrFanSpeedData(gpuAndMemClock.gpuClock, 2500);
                    }
                    break;
                case LCD3CommandID_SingleDisplay.VRAMFrequency:
                    {
                        evreNia_GpuAndMemoryClock gpuAndMemClock = NvCard.GpuAndMemoryClock;
                        data = CreateFreOrFanSpeedData(gpuAndMemClock.memoryClock, 8000);
                    }
                    break;
                case LCD3CommandID_SingleDisplay.GpuFanSpeed:
                    {
                        var gpuFanInfo = NvCard.FanInfoEx1;

                        if (gpuFanInfo.count > 0)
                        {
                            if (gpuFanInfo.fanInfo[0].maxSpeed > 0)
                            {
                                //实际风扇转速和最大风扇转速。
                                data = CreateFreOrFanSpeedData((int)gpuFanInfo.fanInfo[0].currentSpeed, (int)gpuFanInfo.fanInfo[0].maxSpeed);
                            }
                            else
                            {
                                // Falls back to the same 4000 full-scale value as
                                // RecordDisplayData when the fan reports no maximum.
                                data = CreateFreOrFanSpeedData((int)gpuFanInfo.fanInfo[0].currentSpeed, 4000);
                            }
                        }
                        else
                        {
                            data = CreateFreOrFanSpeedData(0, 4000);
                        }
                    }
                    break;
                case LCD3CommandID_SingleDisplay.CpuUsage:
                    {
                        CPULoadInfo info = CpuLoadInfo;
                        if (info != null)
                        {
                            data = CreateUsageOrTempData((int)info.Load);
                        }
                        else
                        {
                            data = CreateUsageOrTempData(0);
                        }

                    }
                    break;
                case LCD3CommandID_SingleDisplay.GpuUsage:
                    {
                        evreNia_NvCardUtilization nvCardUtilization = NvCard.NvCardUtilization;
                        data = CreateUsageOrTempData((int)nvCardUtilization.GPULoad);

                    }
                    break;
                case LCD3CommandID_SingleDisplay.RAMUsage:
                    {
                        var dramLoadInfo = DramLoadInfo;
                        if (dramLoadInfo != null)
                        {
                            if (dramLoadInfo.TotalMemory > 0.001)
                            {
                                data = CreateUsageOrTempData((int)(dramLoadInfo.UsedMemory / dramLoadInfo.TotalMemory * 100));
                            }
                            else
                            {
                                data = CreateUsageOrTempData(0);
                            }
                        }
                        else
                        {
                            data = CreateUsageOrTempData(0);
                        }
                    }
                    break;
                case LCD3CommandID_SingleDisplay.VRAMUsage:
                    {
                        evreNia_MemoryInfo memoryInfo = NvCard.MemoryInfo;
                        if (memoryInfo.totalMemory != 0)
                        {
                            data = CreateUsageOrTempData((int)((double)memoryInfo.Used / (double)memoryInfo.totalMemory * 100));
                        }
                        else
                        {
                            data = CreateUsageOrTempData(0);
                        }
                    }
                    break;
                case LCD3CommandID_SingleDisplay.CpuTemperature:
                    {
                        CPULoadInfo info = CpuLoadInfo;
                        if (info != null)
                        {
                            data = CreateUsageOrTempData((int)info.CoreTemp);

                        }
                        else
                        {
                            data = CreateUsageOrTempData(0);
                        }
                    }
                    break;
                case LCD3CommandID_SingleDisplay.GpuTemperature:
                    {
                        evreNia_ThermalInfo thermalInfo = NvCard.ThermalInfo;
                        data = CreateUsageOrTempData(thermalInfo.thermalCurrent);

                    }
                    break;
                // Nine bytes of local date and time, plus the Lang byte at the end.
                case LCD3CommandID_SingleDisplay.Time:
                    {
                        data = CreateTimeData(Lang);
                    }
                    break;
                case LCD3CommandID_SingleDisplay.Movie:
                    {
                        // Sends the movie name as a zero-terminated ASCII string.
                        data = CreateStringData(this.MovName);
                    }
                    break;
            }

            return data;
        }

        /// <summary>
        /// The two payloads are concatenated with no separator, so the device must know each mode's
        /// payload length from the combined command id.
        /// </summary>
        private byte[] CreateDoubleDisplayData(LCD3CommandID_SingleDisplay display1, LCD3CommandID_SingleDisplay display2)
        {
            byte[] data1 = CreateSingleDisplayData(display1);
            byte[] data2 = CreateSingleDisplayData(display2);

            byte[] data = new byte[data1.Length + data2.Length];

            data1.CopyTo(data, 0);
            data2.CopyTo(data, data1.Length);

            return data;
        }

        /// <summary>
        /// Full display frame: five-byte start, six-byte command block, payload, then a 16-bit sum
        /// of every earlier byte. With a 4-byte payload the length field is 6 + 4 + 2 = 12 and the
        /// frame is 17 bytes.
        /// </summary>
        static byte[] CreateDisplayData(int cmd, byte[] d, Contracts.LCD.Color color, int dir = 0)
        {
            byte[] header;


            byte[] cmdHeader = CreateDisplayHeader1(cmd, color, dir);

            // The 2 reserves room for the checksum bytes written at the end.
            int datalength = cmdHeader.Length + d.Length + 2;
            header = CreateDisplayHeader(datalength);

            byte[] targetData = new byte[datalength + header.Length];

            header.CopyTo(targetData, 0);
            cmdHeader.CopyTo(targetData, header.Length);
            d.CopyTo(targetData, header.Length + cmdHeader.Length);

            int sum = 0;


            // Plain byte sum over header, command block and payload. Only its low 16 bits are
            // stored, matching the ushort sum CheckData recomputes.
            for (int i = 0; i < targetData.Length - 2; i++)
            {
                sum += targetData[i];
            }

            targetData[targetData.Length - 2] = HighByte(sum);
            targetData[targetData.Length - 1] = LowByte(sum);

            return targetData;

        }

        /// <summary>
        /// Same layout as CreateDisplayData but with the two-byte command block. A null payload
        /// becomes empty, so a bare query frame is 5 + 2 + 2 = 9 bytes, the minimum CheckData
        /// accepts.
        /// </summary>
        static byte[] CreateOtherData(int cmd, byte[] src)
        {
            byte[] sourceData = src ?? new byte[0];

            byte[] cmdHeader = CreateDisplayHeader1(cmd);

            int datalength = cmdHeader.Length + sourceData.Length + 2;

            byte[] header = CreateDisplayHeader(datalength);

            byte[] targetData = new byte[datalength + header.Length];

            header.CopyTo(targetData, 0);
            cmdHeader.CopyTo(targetData, header.Length);
            sourceData.CopyTo(targetData, header.Length + cmdHeader.Length);

            int sum = 0;


            for (int i = 0; i < targetData.Length - 2; i++)
            {
                sum += targetData[i];
            }

            targetData[targetData.Length - 2] = HighByte(sum);
            targetData[targetData.Length - 1] = LowByte(sum);

            return targetData;

        }


        /// <summary>
        /// Packs two strings as ASCII, each followed by a zero byte. Null or empty becomes a single
        /// space, so "A" and null produce 'A', 0, ' ', 0.
        /// </summary>
        private byte[] CreateStringData(string str1, string str2)
        {
            if (string.IsNullOrEmpty(str1))
            {
                str1 = " ";
            }

            if (string.IsNullOrEmpty(str2))
            {
                str2 = " ";
            }
            byte[] bytes1 = Encoding.ASCII.GetBytes(str1);
            byte[] bytes2 = Encoding.ASCII.GetBytes(str2);

            // The two extra slots stay zero and act as terminators after each string.
            byte[] data = new byte[bytes1.Length + 1 + bytes2.Length + 1];

            bytes1.CopyTo(data, 0);
            bytes2.CopyTo(data, bytes1.Length + 1);

            return data;
        }

        /// <summary>
        /// Single zero-terminated ASCII string. Null or empty gives just the terminator byte;
        /// characters outside ASCII are replaced by '?' by the encoder.
        /// </summary>
        private byte[] CreateStringData(string str)
        {
            byte[] data = new byte[0];
            if (!string.IsNullOrEmpty(str))
            {
                data = Encoding.ASCII.GetBytes(str);
            }

            byte[] add = new byte[data.Length + 1];

            data.CopyTo(add, 0);

            return add;
        }

        private byte[] CreateTimeData(int lang)
        {
            // Layout: year as two bytes, then month, day, weekday, hour, minute, second and
            // language, one byte each. The weekday runs 1 for Monday to 7 for Sunday, since
            // DayOfWeek's 0 for Sunday is remapped.
            return new byte[]
            {
                HighByte(DateTime.Now.Year),
                LowByte(DateTime.Now.Year),
                LowByte(DateTime.Now.Month),
                LowByte(DateTime.Now.Day),
                LowByte(DateTime.Now.DayOfWeek == DayOfWeek.Sunday ? 7 : ((int)DateTime.Now.DayOfWeek)),
                LowByte(DateTime.Now.Hour),
                LowByte(DateTime.Now.Minute),
                LowByte(DateTime.Now.Second),
                LowByte(lang)
            };
        }

        /// <summary>
        /// Two big-endian 16-bit fields, current value then full-scale value; 1800 and 2500 encode
        /// as 07 08 09 C4.
        /// </summary>
        private byte[] CreateFreOrFanSpeedData(int value, int maxValue)
        {
            return new byte[]
            {
                HighByte(value),
                LowByte(value),
                HighByte(maxValue),
                LowByte(maxValue)
            };
        }

        /// <summary>
        /// One byte; values outside 0-255 keep only their low 8 bits.
        /// </summary>
        private byte[] CreateUsageOrTempData(int value)
        {
            return new byte[]
            {
                LowByte(value)
            };
        }

        /// <summary>
        /// Eleven fixed bytes — colour mode, colour period, font, R, G, B, motion mode, then X and
        /// Y as 16-bit big-endian — followed by the three lines as zero-terminated strings.
        /// </summary>
        private byte[] CreateCustomTextData(LCD3CustomTextModel customTextModel)
        {
            var bybtes1 = CreateStringData(customTextModel.TextLine1);
            var bybtes2 = CreateStringData(customTextModel.TextLine2);
            var bybtes3 = CreateStringData(customTextModel.TextLine3);

            // The 11 is the fixed prefix; each string length already includes its terminator.
            var byteArry = new byte[bybtes1.Length + bybtes2.Length + bybtes3.Length + 11];

            byteArry[0] = (byte)customTextModel.ColorMode;
            byteArry[1] = (byte)customTextModel.ColorTimePeriod;

            byteArry[2] = (byte)customTextModel.Font;
            byteArry[3] = customTextModel.FontColor.R;
            byteArry[4] = customTextModel.FontColor.G;
            byteArry[5] = customTextModel.FontColor.B;

            byteArry[6] = (byte)customTextModel.MotionMode;

            byteArry[7] = HighByte(customTextModel.X);
            byteArry[8] = LowByte(customTextModel.X);
            byteArry[9] = HighByte(customTextModel.Y);
            byteArry[10] = LowByte(customTextModel.Y);

            bybtes1.CopyTo(byteArry, 11);
            bybtes2.CopyTo(byteArry, 11 + bybtes1.Length);
            bybtes3.CopyTo(byteArry, 11 + bybtes1.Length + bybtes2.Length);

            return byteArry;
        }

        /// <summary>
        /// Seven bytes: brightness, background opacity, then five zero bytes.
        /// </summary>
        private byte[] CreateSettingData(LCD3Setting setting)
        {
            var bt = new byte[]
            {
                            (byte)setting.Brightness,
                            (byte)setting.BackgroundOpacity,
                            0, 0, 0, 0, 0
            };

            return bt;
        }

        /// <summary>
        /// 校验收到的报文
        /// </summary>
        static bool CheckData(int cmd, byte[] data)
        {
            // Nine bytes is the smallest valid frame: five-byte start, two-byte command id,
            // two-byte checksum.
            if (data == null || data.Length < 9)
            {
                return false;
            }

            // Whole frame length taken from the embedded length field plus the five start bytes.
            // Bytes past it, such as padding from a fixed-size I2C read, are ignored.
            int length = ((data[3] << 8) | data[4]) + 5;

            if (data.Length < length)
            {
                return false;
            }

            // ushort wraps the same way the senders' int sum is truncated to 16 bits, so both
            // sides compare the same value.
            ushort sum = 0;
            for (int i = 0; i < length - 2; i++)
            {
                sum += data[i];
            }

            // Besides the checksum, the reply must carry the marker, the Display header type and
            // the expected command id. A reply to a different command is rejected even when its
            // checksum is good.
            if (data[length - 2] == HighByte(sum)
                && data[length - 1] == LowByte(sum)
                && data[0] == HighByte(LCD3DateFlag)
                && data[1] == LowByte(LCD3DateFlag)
                && data[2] == (byte)LCD3Header.Display
                && data[5] == HighByte(cmd)
                && data[6] == LowByte(cmd))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps the public display mode to its wire id. Any unlisted mode falls back to Time.
        /// </summary>
        static LCD3CommandID_SingleDisplay ToLCD3CommandID_SingleDisplay(Contracts.LCD.LCD3DisplayMode content)
        {
            switch (content)
            {
                case Contracts.LCD.LCD3DisplayMode.CpuFrequency:
                    return LCD3CommandID_SingleDisplay.CpuFrequency;
                case Contracts.LCD.LCD3DisplayMode.CpuTemperature:
                    return LCD3CommandID_SingleDisplay.CpuTemperature;
                case Contracts.LCD.LCD3DisplayMode.CpuUsage:
                    return LCD3CommandID_SingleDisplay.CpuUsage;
                case Contracts.LCD.LCD3DisplayMode.GpuFanSpeed:
                    return LCD3CommandID_SingleDisplay.GpuFanSpeed;
                case Contracts.LCD.LCD3DisplayMode.GpuFrequency:
                    return LCD3CommandID_SingleDisplay.GpuFrequency;
                case Contracts.LCD.LCD3DisplayMode.GpuTemperature:
                    return LCD3CommandID_SingleDisplay.GpuTemperature;
                case Contracts.LCD.LCD3DisplayMode.GpuUsage:
                    return LCD3CommandID_SingleDisplay.GpuUsage;
                case Contracts.LCD.LCD3DisplayMode.Movie:
                    return LCD3CommandID_SingleDisplay.Movie;
                case Contracts.LCD.LCD3DisplayMode.RAMFrequency:
                    return LCD3CommandID_SingleDisplay.RAMFrequency;
                case Contracts.LCD.LCD3DisplayMode.RAMTemperature:
                    return LCD3CommandID_SingleDisplay.RAMTemperature;
                case Contracts.LCD.LCD3DisplayMode.RAMUsage:
                    return LCD3CommandID_SingleDisplay.RAMUsage;
                case Contracts.LCD.LCD3DisplayMode.Time:
                    return LCD3CommandID_SingleDisplay.Time;
                case Contracts.LCD.LCD3DisplayMode.VRAMFrequency:
                    return LCD3CommandID_SingleDisplay.VRAMFrequency;
                case Contracts.LCD.LCD3DisplayMode.VRAMUsage:
                    return LCD3CommandID_SingleDisplay.VRAMUsage;
                // Unknown modes therefore show the clock rather than failing.
                default:
                    return LCD3CommandID_SingleDisplay.Time;
            }
        }

        /// <summary>
        /// Sends one sensor screen over I2C and returns whether the bus write reported success; no
        /// reply is read. Returns false without sending while an upload is flagged.
        /// </summary>
        public bool LCD3_SingleDisplay(Contracts.LCD.LCD3DisplayMode display)
        {
            lock (this)
            {
                if (IsUploading)
                {
                    return false;
                }

                LCD3CommandID_SingleDisplay CommandID = ToLCD3CommandID_SingleDisplay(display);
                byte[] data = CreateSingleDisplayData(CommandID);
                byte[] cmdData = CreateDisplayData((int)CommandID, data, this.FontColor, Dir);

                return WriteData(cmdData);
            }
        }

        /// <summary>
        /// Two screens in one frame: the id combines both modes' nibbles and the payload is both
        /// payloads back to back.
        /// </summary>
        public bool LCD3_DoubleDisplay(Contracts.LCD.LCD3DisplayMode display1, Contracts.LCD.LCD3DisplayMode display2)
        {
            lock (this)
            {
                if (IsUploading)
                {
                    return false;
                }

                LCD3CommandID_SingleDisplay CommandID1 = ToLCD3CommandID_SingleDisplay(display1);

                LCD3CommandID_SingleDisplay CommandID2 = ToLCD3CommandID_SingleDisplay(display2);

                int cmd = CalcCommandID_DoubleDispaly(CommandID1, CommandID2);

                byte[] data = CreateDoubleDisplayData(CommandID1, CommandID2);

                return WriteData(CreateDisplayData(cmd, data, this.FontColor, Dir));
            }
        }

        /// <summary>
        /// Sends the prefix and suffix prepared by InitLCD3GpuName as two zero-terminated strings.
        /// </summary>
        public bool LCD3_SetGpuModel()
        {
            lock (this)
            {
                if (IsUploading)
                {
                    return false;
                }

                var data = CreateOtherData((int)LCD3CommandID_Other.SetGPUModel, CreateStringData(GPUNamePrefix, GPUNameSuffix));

                return WriteData(data);
            }
        }

        /// <summary>
        /// Queries the device's settings over I2C. setting is always assigned, and only carries
        /// device values when true is returned.
        /// </summary>
        public bool LCD3_GetSetting(out LCD3Setting setting)
        {
            lock (this)
            {

                setting = new LCD3Setting();

                if (IsUploading)
                {
                    return false;
                }

                // do-while with a post-decrement from 5 makes at most six attempts, about 100 ms
                // apart after each failure.
                int count = 5;
                do
                {
                    var cmdBytes = CreateOtherData((int)LCD3CommandID_Other.ReadSetting, null);

                    var dataBytes = ReadDataC(cmdBytes, (int)LCD3CommandID_Other.ReadSetting);

                    if (CheckData((int)LCD3CommandID_Other.ReadSetting, dataBytes))
                    {
                        // Payload starts at offset 7, after the five start bytes and the two
                        // command-id bytes. Offset 13 is the same byte IsLCD3SerialPort compares
                        // with the card's id.
                        setting.Brightness = dataBytes[7];
                        setting.BackgroundOpacity = dataBytes[8];
                        setting.Major = dataBytes[9];
                        setting.Minor = dataBytes[10];
                        setting.FWType = dataBytes[11];
                        setting.OpeningMode = dataBytes[12];
                        setting.UserByte = dataBytes[13];

                        return true;
                    }
                    else
                    {
                        // Formats the received bytes as space-separated decimals; an empty array,
                        // from a failed write, yields an empty string.
                        string log = "";
                        foreach (var b in dataBytes)
                        {
                            log += b.ToString() + " ";
                        }

                        AddLog("读取到的数据异常:" + log);

                        Thread.Sleep(100);
                    }

                } while (count-- > 0);

                return false;
            }
        }

        /// <summary>
        /// Control command with an empty payload; success only means the I2C write was accepted.
        /// </summary>
        public bool LCD3_PlayOpening()
        {
            lock (this)
            {
                if (IsUploading)
                {
                    return false;
                }

                var data = CreateOtherData((int)LCD3CommandID_Other.PlayOpening, new byte[] { });

                return WriteData(data);
            }
        }

        /// <summary>
        /// Plays the clip named by MovName; an empty name still sends a single zero byte.
        /// </summary>
        public bool LCD3_PlayMovie()
        {
            lock (this)
            {
                if (IsUploading)
                {
                    return false;
                }

                var data = CreateOtherData((int)LCD3CommandID_Other.PlayCustomMovie, CreateStringData(MovName));

                return WriteData(data);
            }
        }

        /// <summary>
        /// Sends the layout built by CreateCustomTextData; there is no acknowledgement to read.
        /// </summary>
        public bool LCD3_PlayCustomText(LCD3CustomTextModel customTextModel)
        {
            lock (this)
            {
                if (IsUploading)
                {
                    return false;
                }

                var data = CreateOtherData((int)LCD3CommandID_Other.SetCustomText, CreateCustomTextData(customTextModel));

                return WriteData(data);
            }
        }

        /// <summary>
        /// Only brightness and background opacity are sent. This method does not check IsUploading
        /// and only waits on the lock.
        /// </summary>
        public bool LCD3_SetSetting(LCD3Setting setting)
        {
            lock (this)
            {
                var data = CreateOtherData((int)LCD3CommandID_Other.WriteSetting, CreateSettingData(setting));

                return WriteData(data);
            }
        }

        /// <summary>
        /// Returns the files stored on the device. An empty list results from an upload in
        /// progress, from six failed reads, or from a valid reply with no records.
        /// </summary>
        public List<LCD3FileInfo> LCD3_GetMovList()
        {
            lock (this)
            {
                List<LCD3FileInfo> list = new List<LCD3FileInfo>();

                if (IsUploading)
                {
                    return list;
                }

                // Built once and resent on each attempt, up to six in total.
                var cmdBytes = CreateOtherData((int)LCD3CommandID_Other.ReadFileList, null);

                int count = 5;
                do
                {
                    var dataBytes = ReadDataC(cmdBytes, (int)LCD3CommandID_Other.ReadFileList);

                    if (CheckData((int)LCD3CommandID_Other.ReadFileList, dataBytes))
                    {
                        List<Byte> data = new List<byte>();

                        //7ByteHead  ... 2byteSum 
                        for (int i = 7; i < dataBytes.Length - 2; i++)
                        {
                            data.Add(dataBytes[i]);
                        }

                        // Each record is one index byte (discarded), a 4-byte big-endian size,
                        // then a zero-terminated ASCII name. Parsing continues while more than 7
                        // bytes remain.
                        while (data.Count > 7)
                        {
                            var index = data.Take(1).FirstOrDefault();
                            data = data.Skip(1).ToList();

                            var take4Bytes = data.Take(4);
                            data = data.Skip(4).ToList();

                            var idxFileName = data.IndexOf(0);
                            // Stops at the first record whose name is shorter than two characters
                            // or has no terminator (IndexOf gives -1). Trailing zero padding stops
                            // here because its terminator sits at index 0.
                            if (idxFileName > 1)
                            {
                                var fileName = data.Take(idxFileName);
                                data = data.Skip(idxFileName + 1).ToList();


                                LCD3FileInfo result = new LCD3FileInfo();

                                result.FileSize = BytesToInt(take4Bytes.ToArray());
                                result.FileName = Encoding.ASCII.GetString(fileName.ToArray());

                                list.Add(result);
                            }
                            else
                            {
                                break;
                            }
                        }
                        // A valid reply ends the retries even if it held no records.
                        break;

                    }
                    else
                    {
                        string log = "";
                        foreach (var b in dataBytes)
                        {
                            log += b.ToString() + " ";
                        }

                        AddLog("读取到的数据异常:" + log);

                        Thread.Sleep(100);
                    }

                } while (count-- > 0);

                return list;
            }
        }

        /// <summary>
        /// Payload is a zero byte followed by the zero-terminated name.
        /// </summary>
        public bool LCD3_DeleteMov(string movName)
        {
            lock (this)
            {
                if (IsUploading)
                {
                    return false;
                }

                var bytes = CreateStringData(movName);

                List<byte> ss = new List<byte>();
                ss.Add(0);
                ss.AddRange(bytes);

                var data = CreateOtherData((int)LCD3CommandID_Other.DeleteFile, ss.ToArray());

                return WriteData(data);
            }
        }

        /// <summary>
        /// Payload is only the zero-terminated name, with no leading zero byte, unlike
        /// LCD3_DeleteMov.
        /// </summary>
        public bool LCD3_SetBackground(string movName)
        {
            lock (this)
            {
                if (IsUploading)
                {
                    return false;
                }

                var bytes = CreateStringData(movName);

                List<byte> ss = new List<byte>();
                ss.AddRange(bytes);

                var data = CreateOtherData((int)LCD3CommandID_Other.SetBackground, ss.ToArray());

                return WriteData(data);
            }
        }

        /// <summary>
        /// Reads the storage space figures over I2C, with the same six-attempt retry as
        /// LCD3_GetSetting.
        /// </summary>
        bool LCD3_GetSDSpace(out LCD3SDSpace sdspace)
        {
            lock (this)
            {

                sdspace = new LCD3SDSpace();

                if (IsUploading)
                {
                    return false;
                }
                int count = 5;
                do
                {
                    var cmdBytes = CreateOtherData((int)LCD3CommandID_Other.GetSDSpace, null);


                    var dataBytes = ReadDataC(cmdBytes, (int)LCD3CommandID_Other.GetSDSpace);

                    if (CheckData((int)LCD3CommandID_Other.GetSDSpace, dataBytes))
                    {
                        byte[] free = new byte[4];
                        byte[] total = new byte[4];

                        // Free space is taken from bytes 7-10 and total space from 11-14, each
                        // big-endian.
                        for (int i = 0; i < 4; i++)
                        {
                            free[i] = dataBytes[7 + i];
                            total[i] = dataBytes[11 + i];
                        }

                        sdspace.FreeSpace = BytesToInt(free);

                        sdspace.TotalSpace = BytesToInt(total);

                        return true;
                    }
                    else
                    {
                        string log = "";
                        foreach (var b in dataBytes)
                        {
                            log += b.ToString() + " ";
                        }

                        AddLog("读取到的数据异常:" + log);

                        Thread.Sleep(100);
                    }

                } while (count-- > 0);

                return false;
            }

        }


        /// <summary>
        /// Stores an identifier on the device. Convert.ToByte throws for ids above 255; within
        /// DetectCOM that exception is caught and logged.
        /// </summary>
        bool LCD3_SetID(int id)
        {
            lock (this)
            {
                if (IsUploading)
                {
                    return false;
                }

                var data = CreateOtherData((int)LCD3CommandID_Other.SetID, new byte[] { Convert.ToByte(id) });

                return WriteData(data);
            }
        }

        /// <summary>
        /// Announces an upload and waits for the device to accept it. Uses the serial port when it
        /// is open and I2C otherwise, and makes up to six attempts.
        /// </summary>
        bool LCD3_UploadMode(string name, string filePath)
        {
            if (File.Exists(filePath))
            {
                FileInfo file = new FileInfo(filePath);

                {
                    // 16-bit wrapping byte sum of the entire file, sent so the receiver can check
                    // the reassembled data.
                    ushort sum = 0;
                    byte[] sourceData = File.ReadAllBytes(filePath);

                    foreach (var b in sourceData)
                    {
                        sum += b;
                    }

                    var bytesName = CreateStringData(name);

                    // Payload: zero byte, 4-byte big-endian file length, 2-byte checksum,
                    // zero-terminated target name.
                    List<byte> temp = new List<byte>();
                    temp.Add(0);

                    temp.AddRange(IntToBytes(sourceData.Length));

                    temp.Add(HighByte(sum));
                    temp.Add(LowByte(sum));

                    temp.AddRange(bytesName);


                    var data = CreateOtherData((int)LCD3CommandID_Other.WriteFILE, temp.ToArray());

                    {
                        int UploadModeCount = 5;
                        do
                        {
                            byte[] cb = new byte[0];
                            // A failed write aborts at once; only bad or negative replies are
                            // retried.
                            if (LCD3SerialPort == null || !LCD3SerialPort.IsOpen)
                            {
                                if (!WriteData(data))
                                {
                                    return false;
                                }
                                Thread.Sleep(100);
                                cb = ReadData((int)LCD3CommandID_Other.WriteFILE);
                            }
                            else
                            {
                                if (!WriteDataByCOM(data))
                                {
                                    return false;
                                }
                                Thread.Sleep(100);
                                cb = ReadDataByCOM();
                            }

                            if (CheckData((int)LCD3CommandID_Other.WriteFILE, cb))
                            {
                                // Status byte at offset 7; only 0x01 counts as acceptance.
                                if (cb[7] == 0x01)
                                {
                                    return true;
                                }
                            }

                            Thread.Sleep(100);
                        } while (UploadModeCount-- > 0);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Transfers a file to device storage and returns a status code: 0 success, 1 no source
        /// file, 2 empty target name, 3 upload mode refused, 4 larger than MAXFILESIZE, 5 device
        /// rejected a block, 6 no acknowledgement, 7 not enough space, 9 already uploading, 10
        /// serial port required but unavailable, 11 exception, 12 serial write failed, 20 I2C write
        /// failed.
        /// </summary>
        public int LCD3_UploadFile(string lcdFileName, string uploadFileName, ref object uploadImageProgressFuncParam, LCD3_UploadImageProgressFunc uploadImageProgressFunc = null)
        {
            if (IsUploading)
            {
                return 9;
            }

            int currectProgress = 0;
            int target = -1;


            if (string.IsNullOrEmpty(lcdFileName))
            {
                //lcd named  is void!
                return 2;
            }

            if (!File.Exists(uploadFileName))
            {
                //源文件不存在
                return 1;
            }

            FileInfo file = new FileInfo(uploadFileName);

            Stopwatch stopwatch = new Stopwatch();

            try
            {
                byte[] sourceData = File.ReadAllBytes(uploadFileName);

                // MAXFILESIZE is 20 × 1,048,576 = 20,971,520 bytes.
                if (sourceData.Length > MAXFILESIZE)
                {
                    return 4;
                }

                {
                    LCD3SDSpace sdspace;
                    // Requires FreeSpace to exceed the file length by 1,048,576. When the space
                    // query fails, this check is skipped and the upload continues.
                    if (LCD3_GetSDSpace(out sdspace) && sourceData.Length > sdspace.FreeSpace - (1024 * 1024 * 1))
                    {
                        return 7;
                    }
                }


                {
                    // Opens the serial port if possible; it may block for up to ten seconds.
                    DetectCOM();
                }

                //是否是 COM 模式上传
                bool isCOMUpload = true;

                // With no known firmware version, or one at or below Version1 (for example "118"
                // parsed as 118), the serial port is mandatory. Newer firmware may fall back to
                // I2C. A version string that is not a number makes Int32.Parse throw, which ends
                // in code 11.
                if (string.IsNullOrEmpty(FWVersion))
                {
                    if (LCD3SerialPort == null || !LCD3SerialPort.IsOpen)
                    {
                        //获取固件版本失败 && COM打开失败
                        return 10;
                    }
                }
                else
                {
                    if (Int32.Parse(FWVersion) <= Version1)
                    {
                        if (LCD3SerialPort == null || !LCD3SerialPort.IsOpen)
                        {
                            //需要切换到COM口下载资源; COM打开失败
                            return 10;
                        }
                    }
                }

                //判断当前要上传的文件是否已经在存储列表之中，如果已存在就先删除
                int cnt1 = LCD3_GetMovList().Where(mmm => mmm.FileName == lcdFileName).Count();
                // The one-second pause after deleting gives the device time before the same name
                // is written again.
                if (cnt1 > 0)
                {
                    Thread.Sleep(100);
                    LCD3_DeleteMov(lcdFileName);
                    Thread.Sleep(1000);
                }

                {
                    // The transport chosen here is used for every block below; it is not
                    // re-checked per block.
                    if (LCD3SerialPort == null || !LCD3SerialPort.IsOpen)
                    {
                        if (logFun != null) logFun("上传图片USB连接失败");
                        isCOMUpload = false;
                    }
                    else
                    {
                        if (logFun != null) logFun("上传图片USB连接成功");
                        isCOMUpload = true;
                    }
                }

                // The lock is held for the whole transfer, so the other locked commands wait until
                // it finishes.
                lock (this)
                {
                    IsUploading = true;
                    if (!LCD3_UploadMode(lcdFileName, uploadFileName))
                    {
                        //进入上传模式失败
                        return 3;
                    }

                    // Fixed pause after the device accepts the upload, before the first block is
                    // sent.
                    Thread.Sleep(1000);

                    int fileUploadPacketSize = 0;
                    if (isCOMUpload)
                    {
                        fileUploadPacketSize = fileUploadPacketSizeCOM;
                    }
                    else
                    {
                        fileUploadPacketSize = fileUploadPacketSizeI2C;
                    }

                    // Ceiling division: 40,000 bytes over serial at 16,384 per block gives 2 full
                    // blocks plus 7,232 bytes, so 3 blocks.
                    int blockCount = sourceData.Length / fileUploadPacketSize;

                    if (sourceData.Length % fileUploadPacketSize > 0)
                    {
                        blockCount++;
                    }

                    stopwatch.Start();

                    for (int i = 0; i < blockCount; i++)
                    {
                        byte[] src;

                        // The last block is sized to the remainder; all others carry a full
                        // packet. The first two bytes of every block are reserved for its index.
                        if (i == (blockCount - 1) && sourceData.Length % fileUploadPacketSize > 0)
                        {
                            src = new byte[sourceData.Length % fileUploadPacketSize + 2];
                            for (int j = 0; j < sourceData.Length % fileUploadPacketSize; j++)
                            {
                                if ((i * fileUploadPacketSize) + j < sourceData.Length)
                                {
                                    src[j + 2] = sourceData[i * fileUploadPacketSize + j];
                                }
                            }
                        }
                        else
                        {

                            src = new byte[fileUploadPacketSize + 2];

                            for (int j = 0; j < fileUploadPacketSize; j++)
                            {
                                if ((i * fileUploadPacketSize) + j < sourceData.Length)
                                {
                                    src[j + 2] = sourceData[i * fileUploadPacketSize + j];
                                }
                            }
                        }

                        // Block index as 16 bits, big-endian. The largest allowed file over I2C
                        // needs 40,960 blocks, which still fits.
                        src[0] = HighByte(i);
                        src[1] = LowByte(i);

                        // Wrapped as a WriteData frame, while acknowledgements are validated as
                        // WriteFILE replies below.
                        var byteData = CreateOtherData((int)LCD3CommandID_Other.WriteData, src);
                        if (isCOMUpload)
                        {
                            if (!WriteDataByCOM(byteData))
                            {
                                return 12;
                            }
                        }
                        else
                        {
                            if (!WriteData(byteData))
                            {
                                return 20;
                            }
                        }

                        // Polls for an acknowledgement: 10 ms before each serial read, 20 ms
                        // before each 10-byte I2C read.
                        int count = 0;

                        do
                        {
                            byte[] ack;
                            if (isCOMUpload)
                            {
                                Thread.Sleep(10);
                                ack = ReadDataByCOM();
                            }
                            else
                            {
                                Thread.Sleep(20);
                                ack = ReadData((int)LCD3CommandID_Other.WriteFILE);
                            }

                            // Invalid or empty replies are not errors; they just lead to another
                            // poll.
                            if (CheckData((int)LCD3CommandID_Other.WriteFILE, ack))
                            {
                                // The status sits just before the checksum; for a 10-byte reply
                                // that is offset 7. 0x01 moves on to the next block.
                                if (ack[ack.Length - 3] == 0x01)
                                {
                                    break;
                                }

                                // 0x00 resends the same block frame and keeps polling without
                                // resetting the counter; any other status aborts with code 5.
                                if (ack[ack.Length - 3] == 0x00)
                                {
                                    if (isCOMUpload)
                                    {
                                        if (!WriteDataByCOM(byteData))
                                        {
                                            return 12;
                                        }
                                    }
                                    else
                                    {
                                        if (!WriteData(byteData))
                                        {
                                            return 20;
                                        }
                                    }
                                }
                                else
                                {
                                    return 5;
                                }
                            }

                            // The counter is checked before it is incremented, so code 6 is
                            // returned on the 52nd poll that ends without acceptance.
                            if (count > 50)
                            {
                                return 6;
                            }
                            count++;
                        } while (true);


                        // Reported after block i is accepted, so three blocks give 0, 33 and 66,
                        // followed by 100 after the loop. The callback only fires when the value
                        // changes.
                        currectProgress = (int)(((double)i / blockCount) * 100);

                        if (uploadImageProgressFunc != null && target != currectProgress)
                        {
                            target = currectProgress;
                            uploadImageProgressFunc(ref uploadImageProgressFuncParam, currectProgress);
                        }
                    }

                    stopwatch.Stop();

                    currectProgress = 100;
                    if (uploadImageProgressFunc != null)
                    {
                        uploadImageProgressFunc(ref uploadImageProgressFuncParam, currectProgress);
                    }

                    if (logFun != null) logFun("上传结束,时间：" + stopwatch.ElapsedMilliseconds.ToString() + "ms");


                    // After the last block, the uploaded file is played by name over I2C; the
                    // result of that write is not used for the return code.
                    Thread.Sleep(1000);
                    var uploadCompleteData = CreateOtherData((int)LCD3CommandID_Other.PlayCustomMovie, CreateStringData(lcdFileName));
                    WriteData(uploadCompleteData);
                    Thread.Sleep(2000);

                    return 0;
                }
            }
            catch (Exception e)
            {
                if (logFun != null) logFun(e.ToString());
                return 11;
            }
            finally
            {
                // Runs on every exit path, including early returns, so the IsUploading flag never
                // stays set after this method ends.
                stopwatch.Stop();
                IsUploading = false;
            }
        }

        /// <summary>
        /// Sends a metric's recorded history. Returns false for modes without a queue (Movie,
        /// Time), while an upload is flagged, or before any sample has been recorded.
        /// </summary>
        public bool LCD3_SetMonitorRecord(Contracts.LCD.LCD3DisplayMode displayMode)
        {
            lock (this)
            {
                var CommandID = ToLCD3CommandID_SingleDisplay(displayMode);

                if (!DisplayDataBuffers.ContainsKey(CommandID))
                {
                    return false;
                }

                // Reverse puts the newest sample first.
                byte[] data = DisplayDataBuffers[CommandID].Reverse().ToArray();

                if (IsUploading)
                {
                    return false;
                }

                if (data == null || data.Length == 0)
                {
                    return false;
                }

                // Always exactly 110 bytes: a full queue of 111 loses its oldest sample, while 30
                // samples leave 80 trailing zeros.
                byte[] TempData = new byte[110];

                if (data.Length > 110)
                {
                    for (int i = 0; i < 110; i++)
                    {
                        TempData[i] = data[i];
                    }
                }
                else
                {
                    data.CopyTo(TempData, 0);
                }

                var cmdData = CreateOtherData((int)LCD3CommandID_Other.SetMonitorRecord, TempData);

                return WriteData(cmdData);
            }
        }

        private void AddLog(string log)
        {
        }

        /// <summary>
        /// 判断一个串口是不是LCD3设备的串口
        /// </summary>
        /// <param name="serialPort"></param>
        /// <returns></returns>
        private bool IsLCD3SerialPort(SerialPort serialPort)
        {
            // Probes a port by sending a ReadSetting frame and checking the reply.
            var txBuffer = CreateOtherData((int)LCD3CommandID_Other.ReadSetting, null);

            byte[] clearBytes = null;

            if (serialPort != null && serialPort.IsOpen)
            {
                serialPort.Write(txBuffer, 0, txBuffer.Count());
                //等待数据
                Thread.Sleep(100);

                byte[] temp1 = new byte[1024];

                int allCnt = 0;

                // Accumulates into one buffer until at least 10 bytes have arrived or a read times
                // out, using the port's ReadTimeout.
                do
                {
                    try
                    {
                        allCnt += serialPort.Read(temp1, allCnt, temp1.Length - allCnt);

                        if (allCnt >= 10)
                        {
                            break;
                        }
                    }
                    catch (TimeoutException)
                    {
                        break;
                    }

                } while (true);

                // Keeps only the bytes actually received, so CheckData sees the real length.
                clearBytes = temp1.Take(allCnt).ToArray();
            }
            else
            {
                return false;
            }

            if (CheckData((int)LCD3CommandID_Other.ReadSetting, clearBytes))
            {
                if (clearBytes.Length > 13)
                {
                    // Byte 13 must equal the id LCD3_SetID wrote (cardIndex + 1). This keeps
                    // another card's device on a different port from matching.
                    if (clearBytes[13] == ((NvCard.CardInfo.cardIndex + 1)))
                    {
                        return true;
                    }
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// 自动检测一个LCD3 的端口
        /// 
        /// </summary>
        /// <returns></returns>
        private string DetectLCD3SerialPort()
        {
            // Tries every port at 115,200 baud and returns the first that answers as this card's
            // device, or an empty string when none does.
            string[] portNames = SerialPort.GetPortNames();

            foreach (var portName in portNames)
            {
                try
                {
                    // The probe connection is disposed either way. DetectCOM opens its own
                    // long-lived SerialPort on the returned name.
                    using (SerialPort serialPort = new SerialPort(portName, 115200))
                    {
                        serialPort.WriteTimeout = 500;
                        serialPort.ReadTimeout = 500;
                        serialPort.ReceivedBytesThreshold = 1;

                        serialPort.Open();

                        if (serialPort.IsOpen)
                        {
                            // An exception on one port, for example one already in use, is only
                            // logged, and the loop moves on to the next port.
                            if (IsLCD3SerialPort(serialPort))
                            {
                                serialPort.Close();

                                return portName;
                            }
                            serialPort.Close();
                        }
                    }
                }
                catch (Exception e)
                {
                    if (logFun != null) logFun(e.ToString());
                }
            }

            return "";
        }

        /// <summary>
        /// I2C read sized by GetNeedReadDataSize for the given command; the default 0 is not a
        /// listed command and so reads 256 bytes.
        /// </summary>
        byte[] ReadData(int cmd = 0)
        {
            return ReadDataByI2C(NvCard, cmd);
        }

        /// <summary>
        /// All ordinary commands go over I2C, even when a serial port is open; only LCD3_UploadMode
        /// and the upload blocks use the serial port.
        /// </summary>
        public bool WriteData(byte[] data)
        {
            return WriteDataByI2C(NvCard, data);
        }

        static bool WriteDataByI2C(NvCard nvCard, byte[] data)
        {
            if (nvCard == null)
            {
                return false;
            }
            // Writes at 200 kHz, while ExistLCD3 probes at several speeds and reads use 400 kHz.
            return nvCard.WriteToi2c(0x21, 0x00, 0x00, data, (uint)data.Count(), evreNia_NV_I2C_SPEED.I2C_SPEED_200KHZ);
        }

        static byte[] ReadDataByI2C(NvCard nvCard, int cmd = 0)
        {
            byte[] clearBytes = new byte[GetNeedReadDataSize((LCD3CommandID_Other)cmd)];

            // The read's return value is ignored. On failure the buffer stays all zeros, which
            // CheckData rejects because the marker bytes do not match.
            nvCard.ReadFromi2c(0x21, 0x00, 0x01, clearBytes, (uint)clearBytes.Count(), evreNia_NV_I2C_SPEED.I2C_SPEED_400KHZ);


            return clearBytes;
        }

        /// <summary>
        /// Returns false when no port is open or the write throws; only timeouts are logged.
        /// </summary>
        private bool WriteDataByCOM(byte[] data)
        {
            try
            {

                if (LCD3SerialPort != null && LCD3SerialPort.IsOpen)
                {
                    LCD3SerialPort.Write(data, 0, data.Count());
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (TimeoutException)
            {
                if (logFun != null) logFun("写入USB超时");
                return false;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Returns an empty array when no port is open; otherwise it returns up to 1024 bytes
        /// gathered like IsLCD3SerialPort's read loop.
        /// </summary>
        private byte[] ReadDataByCOM()
        {
            byte[] readBytes = new byte[0];
            if (LCD3SerialPort != null && LCD3SerialPort.IsOpen)
            {
                byte[] temp1 = new byte[1024];

                int allCnt = 0;

                Stopwatch sp = new Stopwatch();

                do
                {
                    sp.Restart();
                    try
                    {
                        allCnt += LCD3SerialPort.Read(temp1, allCnt, temp1.Length - allCnt);

                        sp.Stop();

                        // Stops at 10 bytes, the size of a WriteFILE acknowledgement frame.
                        if (allCnt >= 10)
                        {
                            break;
                        }
                    }
                    catch (TimeoutException)
                    {
                        break;
                    }

                } while (true);

                readBytes = temp1.Take(allCnt).ToArray();

                sp.Stop();
            }
            return readBytes;
        }

        /// <summary>
        /// Request-reply over I2C: write the command frame, pause, then read the reply size
        /// registered for cmd. A failed write returns an empty array, which CheckData rejects.
        /// </summary>
        private byte[] ReadDataC(byte[] data, int cmd = 0)
        {
            byte[] bytes = new byte[0];

            if (!this.WriteData(data))
            {
                return bytes;
            }
            //这里需要等待100ms，否则会造成i2c读取到错误数据
            Thread.Sleep(100);

            bytes = ReadData(cmd);

            return bytes;
        }
    }
}
