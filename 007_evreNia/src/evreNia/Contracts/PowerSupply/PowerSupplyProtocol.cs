/*
 * Builds and parses the power supply's serial frames. Each frame is the 0x55 0x7E header, a length
 * byte, a command byte, the payload, a CRC-8 byte and the 0xAE tail. The length byte counts
 * command, payload and CRC, so a whole frame is length + 4 bytes. The Pack methods fill that
 * layout and compute the CRC over everything before the CRC slot. ValidateFrame checks header,
 * tail and CRC. The Parse methods read fixed offsets and return null when the frame is too short.
 * Sensor words are little-endian, but RatedPower is read big-endian.
 */
using System;
using System.Text;

namespace evreNia.Contracts.PowerSupply
{
    /// <summary>
    /// 电源设备的协议处理类，涵盖指令封包打包、CRC 校验以及传感器/属性回传解析
    /// </summary>
    public static class PowerSupplyProtocol
    {
        /// <summary>帧头第一字节</summary>
        public const byte FRAME_HEADER_1 = 0x55;
        /// <summary>帧头第二字节</summary>
        public const byte FRAME_HEADER_2 = 0x7E;
        /// <summary>帧尾字节</summary>
        public const byte FRAME_TAIL = 0xAE;

        /// <summary>实时传感器数据命令字</summary>
        public const byte CMD_SENSOR_DATA = 0x02;
        /// <summary>设备属性查询命令字</summary>
        public const byte CMD_DEVICE_INFO = 0x03;
        /// <summary>握手请求命令字</summary>
        public const byte CMD_HANDSHAKE = 0x04;
        /// <summary>设备序列号查询命令字</summary>
        public const byte CMD_DEVICE_SN = 0x05;
        /// <summary>设置风扇功能模式</summary>
        public const byte CMD_SET_FAN_MODE = 0x13;
        /// <summary>下发自定义温-速控制曲线参数 (21 点温-速映射)</summary>
        public const byte CMD_CUSTOM_FAN_CURVE = 0x1B;

        /// <summary>自定义风扇策略标段长度 (固定包含 21 个温度点映射数值)</summary>
        public const int CustomFanCurvePointCount = 21;

        /// <summary>
        /// 构造握手指令包
        /// 格式: [55] [7E] [02(总长)] [04(握手指令)] [CRC CHECK] [AE]
        /// </summary>
        public static byte[] PackHandshake()
        {
            // Six bytes, because length 2 covers command and CRC, and 2 + 4 = 6.
            var frame = new byte[6];
            frame[0] = FRAME_HEADER_1;
            frame[1] = FRAME_HEADER_2;
            frame[2] = 0x02;
            frame[3] = CMD_HANDSHAKE;
            // The CRC covers bytes 0..3 (header, length, command) and goes into the slot right
            // after them.
            frame[4] = CalculateCRC(frame, 4);
            frame[5] = FRAME_TAIL;
            return frame;
        }

        /// <summary>
        /// 计算协议中定义的 CRC 多项式校验值
        /// 采用 8-bit 位运算多项式校验 (多项式 0x07)。
        /// </summary>
        public static byte CalculateCRC(byte[] data, int length)
        {
            // MSB-first CRC-8, initial value 0, no final XOR. Example: for the single byte 0x01
            // the value shifts left seven times to 0x80, and the eighth step gives (0x100 ^ 0x07)
            // truncated to 0x07.
            byte crc = 0;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int j = 0; j < 8; j++)
                {
                    if ((crc & 0x80) != 0)
                    {
                        // The shift is done in int, so the byte cast drops the bit pushed out of
                        // the top.
                        crc = (byte)((crc << 1) ^ 0x07);
                    }
                    else
                    {
                        crc <<= 1;
                    }
                }
            }
            return crc;
        }

        /// <summary>
        /// 验证数据包的 CRC 校验码与结构合法性
        /// </summary>
        public static bool ValidateFrame(byte[] frame, int length)
        {
            // Six bytes is the smallest frame (header, length, command, CRC, tail). length, not
            // frame.Length, bounds every check, so callers may pass a larger buffer.
            if (length < 6)
            {
                return false;
            }
            if (frame[0] != FRAME_HEADER_1 || frame[1] != FRAME_HEADER_2)
            {
                return false;
            }
            if (frame[length - 1] != FRAME_TAIL)
            {
                return false;
            }
            // The CRC spans bytes 0..length-3 and is compared with the byte just before the tail.
            // ParseRxBuffer derives length from byte 2 (+4), so the two agree when called from
            // there.
            byte calcCrc = CalculateCRC(frame, length - 2);
            return frame[length - 2] == calcCrc;
        }

        /// <summary>
        /// 解析设备回传的 Command 0x02 实时传感器数据包
        /// </summary>
        public static PowerSupplySensorData ParseSensorData(byte[] frame, int length)
        {
            // 最小测量数据包长度要求
            if (length < 32)
            {
                return null;
            }

            // A 32-byte frame (length byte 28) puts the payload at 4..29, the CRC at 30 and the
            // tail at 31; shorter frames returned null above before any read.
            var data = new PowerSupplySensorData();

            // Payload 起始偏移从 Index 4 开始 (小端字节序)
            ushort vol3v3Raw = GetUInt16(frame, 4);
            ushort vol5vRaw = GetUInt16(frame, 6);
            ushort vol12vRaw = GetUInt16(frame, 8);
            ushort vol5vSbRaw = GetUInt16(frame, 10);

            // Byte 12 is the raw fan-mode byte; bytes 13..15 are not read.
            data.FanMode = frame[12];

            // Offsets 16..29 hold seven more little-endian words; e.g. bytes 0x80 0x2A at offset
            // 20 read as 0x2A80.
            ushort inWRaw = GetUInt16(frame, 16);
            ushort vacFreqRaw = GetUInt16(frame, 18);
            ushort tempPfcRaw = GetUInt16(frame, 20);
            ushort tempSecRaw = GetUInt16(frame, 22);
            ushort tempAmbRaw = GetUInt16(frame, 24);
            ushort vacVoltRaw = GetUInt16(frame, 26);
            ushort fanSpeedRaw = GetUInt16(frame, 28);

            // 物理转换及精度标定
            data.Volt3V3 = vol3v3Raw / 1000.0f;
            // All four rails use raw/1000, e.g. raw 12050 gives 12.05. The other scales work the
            // same way: power raw/20 (6000 gives 300.0), Vin raw × 0.1 (2300 gives 230.0), FanRpm
            // raw × 30 (40 gives 1200).
            data.Volt5V = vol5vRaw / 1000.0f;
            data.Volt12V = vol12vRaw / 1000.0f;
            data.Volt5VSb = vol5vSbRaw / 1000.0f;

            // 功率小数点缩放
            data.AcInPower = inWRaw / 20.0f;

            // 频率缩放: 如 500 表示 50.0Hz
            data.VacFreq = vacFreqRaw * 0.1f;

            // 交流输入电压
            data.Vin = vacVoltRaw * 0.1f;

            // 风扇转速 (x30)
            data.FanRpm = fanSpeedRaw * 30;

            // 温度读数 (>>8 还原小数)
            data.TempPfc = tempPfcRaw / 256.0f;
            // The temperatures divide by 256, e.g. raw 0x2A80 (10880) gives 42.5.
            data.TempSec = tempSecRaw / 256.0f;
            data.TempAmb = tempAmbRaw / 256.0f;

            return data;
        }

        /// <summary>
        /// 解析设备返回的属性帧 (0x03 指令字)
        /// </summary>
        /// <param name="frame">完整帧字节</param>
        /// <param name="length">实际数据长度</param>
        public static PowerSupplyDeviceInfo ParseDeviceInfo(byte[] frame, int length)
        {
            // 最小属性数据包长度要求
            if (length < 14)
            {
                return null;
            }

            // The command byte decides the layout; any command other than 0x03 returns an object
            // with only RawHex set.
            byte identType = frame[3];

            var info = new PowerSupplyDeviceInfo();

            // McuVersion prints byte 12 as two hex digits, e.g. 0x1A gives "V1A"; byte 13 is not
            // read.
            if (identType == 0x03)
            {
                // 型号 ASCII 为 Index 4 开始的连续 8 字节拷贝
                info.Model = Encoding.ASCII.GetString(frame, 4, 8).Replace("\0", "").Trim();

                // MCU 固件版本（按两位十六进制显示）
                info.McuVersion = string.Format("V{0:X2}", frame[12]);

                // Each later field is read only when the frame is long enough to hold it, so a
                // 14-byte frame yields just Model and McuVersion and leaves the rest at 0, None or
                // null.
                if (length >= 15)
                {
                    // 交流输入最大电流处理
                    info.AcInMaxCurrent = frame[14];
                }
                if (length >= 16)
                {
                    // 直流输出最大电流处理
                    info.DcOutMaxCurrent = frame[15];
                }
                if (length >= 17)
                {
                    info.AcInMinVoltage = frame[16];
                }
                if (length >= 18)
                {
                    info.AcInMaxVoltage = frame[17];
                }
                if (length >= 20)
                {
                    // Big-endian, unlike GetUInt16: bytes 0x03 0x20 give 800.
                    info.RatedPower = (ushort)((frame[18] << 8) | frame[19]);
                }
                if (length >= 21)
                {
                    info.WarrantyYears = frame[20];
                }
                if (length >= 22)
                {
                    // The byte is read as an ASCII character, e.g. 'G' (0x47) gives Gold, 0 gives
                    // None and anything unlisted gives Unknown.
                    info.CertificateLevel = PowerSupplyDeviceInfo.ParseCertificateLevel((char)frame[21]);
                }
                // At length 31, bytes 22..28 are the brand, ending just before the CRC at 29 and
                // the tail at 30.
                if (length >= 31)
                {
                    info.BrandIdentifier = Encoding.ASCII.GetString(frame, 22, 7).Replace("\0", "").Trim();
                }
            }

            // Formats as dash-separated hex pairs such as "55-7E-…", covering only the first
            // length bytes of the buffer.
            info.RawHex = BitConverter.ToString(frame, 0, length);

            return info;
        }

        /// <summary>
        /// 解析设备返回的 Command 0x05 序列号包
        /// 格式: [55] [7E] [帧长] [05] [16字节序列号ASCII] [CRC] [AE]
        /// </summary>
        /// <param name="frame">完整帧字节</param>
        /// <param name="length">实际数据长度</param>
        public static string ParseDeviceSN(byte[] frame, int length)
        {
            // 22 bytes = header (2), length, command, 16 serial bytes, CRC and tail.
            if (length < 22)
            {
                return null;
            }
            if (frame[3] != CMD_DEVICE_SN)
            {
                return null;
            }

            // 0x05 序号 ASCII 定长为 Index 4 开始的 16 字节
            return Encoding.ASCII.GetString(frame, 4, 16).Replace("\0", "").Trim();
        }

        #region 1. 属性查询打包方法

        /// <summary>
        /// 查询设备属性
        /// 请求帧: [ 55 ] [ 7E ] [ 02 ] [ 03 ] [ CRC CHECK ] [ AE ]
        /// </summary>
        public static byte[] PackQueryDeviceInfo()
        {
            // Same 6-byte layout as PackHandshake, with command 0x03; the reply is the frame that
            // ParseDeviceInfo reads.
            byte[] frame = new byte[6];
            frame[0] = FRAME_HEADER_1;
            frame[1] = FRAME_HEADER_2;
            frame[2] = 0x02;
            frame[3] = CMD_DEVICE_INFO;
            frame[4] = CalculateCRC(frame, 4);
            frame[5] = FRAME_TAIL;
            return frame;
        }

        #endregion

        #region 2. 风扇控制下发封包方法

        /// <summary>
        /// 风扇模式控制
        /// [ 55 ] [ 7E ] [ 04 ] [ 13 ] [ 00 ] [ mode ] [ CRC CHECK ] [ AE ]
        /// </summary>
        public static byte[] PackSetFanMode(byte mode)
        {
            byte[] frame = new byte[8];
            frame[0] = FRAME_HEADER_1;
            frame[1] = FRAME_HEADER_2;
            frame[2] = 0x04;
            frame[3] = CMD_SET_FAN_MODE;
            // Byte 4 is always 0 and the mode byte follows; the CRC at 6 covers bytes 0..5.
            frame[4] = 0x00;
            frame[5] = mode;
            frame[6] = CalculateCRC(frame, 6);
            frame[7] = FRAME_TAIL;
            return frame;
        }

        #endregion

        #region 3. 自定义风扇曲线

        /// <summary>
        /// 自定义风扇策略下发 (CMD_CUSTOM_FAN_CURVE = 0x1B)
        /// </summary>
        /// <param name="tempSpeedMap">包含 21 个温度点阈值所对应的转速数值</param>
        /// <returns>构建后的对应封包字节帧</returns>
        public static byte[] PackCustomFanCurve(byte[] tempSpeedMap)
        {
            // Null or any length other than 21 throws ArgumentException; SetCustomFanCurve turns
            // that into an ErrorOccurred event.
            if (tempSpeedMap == null || tempSpeedMap.Length != CustomFanCurvePointCount)
            {
                throw new ArgumentException("自定义曲线必须包含正好21个温度点的数据。");
            }

            byte[] frame = new byte[32];           // 帧长字段(28) + 4
            frame[0] = FRAME_HEADER_1;
            frame[1] = FRAME_HEADER_2;
            frame[2] = 28;                         // 帧长字段
            frame[3] = CMD_CUSTOM_FAN_CURVE;

            // 填充具体的 21 个温-速策略映射至固定位置的数据域中，区域从 Index 4 开头
            for (int i = 0; i < CustomFanCurvePointCount; i++)
            {
                // Points land at offsets 4..24. Bytes 25..29 stay 0 from the allocation, so length
                // 28 = command + 21 points + 5 zero bytes + CRC.
                frame[4 + i] = tempSpeedMap[i];
            }

            frame[30] = CalculateCRC(frame, 30);   // frameLen(28) + 4 = 32
            frame[31] = FRAME_TAIL;
            return frame;
        }

        #endregion

        #region Private Helpers

        private static ushort GetUInt16(byte[] buffer, int offset)
        {
            // Little-endian: buffer[offset] is the low byte, e.g. 0xF4 0x01 gives 500. The
            // callers' length checks keep offset + 1 inside the frame.
            return (ushort)(buffer[offset] | (buffer[offset + 1] << 8));
        }

        #endregion
    }
}
