/*
 * Shared helpers for LCD cores: finding a panel over a GPU's I2C bus or over USB serial ports, and
 * building byte frames. COM detection filters ports through PortDeviceIds and IsCOMCondition,
 * sends ReadLCDNameCMD, and collects the reply with ReadData. ParseLCDName then matches the
 * reply's prefix against the known name replies in lCDCmdModels with StartsWithBytes to choose an
 * IC version. The protected helpers split ints into big-endian bytes, write a two-byte checksum at
 * a frame's end and encode dates and names.
 */
using evreNia.Contracts.LCD;
using evreNia.LCD.CSharp.Model;
using evreNia.NVAPI.CSharp;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Threading;

namespace evreNia.LCD.CSharp
{
    public class LCDCoreBase
    {
        public LCDCoreBase()
        {

        }
        public static byte[] ReadLCDNameCMD = new byte[] { 0x5A, 0x9F, 0xA9, 0x00, 0x04, 0xED, 0x12, 0x02, 0xA5 };
        public static byte[] LCDNameByte_LCD5A = new byte[] { 0x5A, 0x9F, 0xA9, 0x00, 0x11, 0xED, 0x12, 0x63, 0x6F, 0x6C, 0x6F, 0x72, 0x66, 0x75, 0x6C, 0x6C, 0x63, 0x64, 0x35, 0x00, 0x07, 0x80 };
        public static byte[] LCDNameByte_LCD5B = new byte[] { 0x5A, 0x9F, 0xA9, 0x00, 0x12, 0xED, 0x12, 0x63, 0x6F, 0x6C, 0x6F, 0x72, 0x66, 0x75, 0x6C, 0x6C, 0x63, 0x64, 0x35, 0x62, 0x00, 0x07, 0xE3 };
        public static byte[] LCDNameByte_LCDMBoard1 = new byte[] { 0x5A, 0x9F, 0xA9, 0x00, 0x17, 0xED, 0x12, 0x63, 0x6F, 0x6C, 0x6F, 0x72, 0x66, 0x75, 0x6C, 0x6C, 0x63, 0x64, 0x6D, 0x62, 0x6F, 0x61, 0x72, 0x64, 0x31, 0x00, 0x09, 0xF7 };
        /// <summary>
        /// Pairs each expected name reply with an IC version; ParseLCDName takes the first entry
        /// whose bytes prefix the reply.
        /// </summary>
        private static LCDCmdModel[] lCDCmdModels = new LCDCmdModel[]
           {
                new LCDCmdModel { DeviceNameCmd = LCDNameByte_LCD5A, CommModel = new LCDCommModel { LCDVersion = LCD_IC_VERSION.V5 } },
                new LCDCmdModel { DeviceNameCmd = LCDNameByte_LCD5B, CommModel = new LCDCommModel { LCDVersion = LCD_IC_VERSION.V6 } },
                new LCDCmdModel { DeviceNameCmd = LCDNameByte_LCDMBoard1, CommModel = new LCDCommModel { LCDVersion = LCD_IC_VERSION.VM } }
           };

        #region 通用方法

        /// <summary>
        /// 是否存在I2C通讯的LCD
        /// </summary>
        /// <param name="nvCard"></param>
        /// <returns></returns>
        public static bool ExistLCD_GeneralI2C(NvCard nvCard)
        {
            // Only cards whose low 16 subsystem-ID bits equal this value are probed; all others
            // return false without I2C traffic.
            if ((nvCard.CardInfo.subSystemId & 0xFFFF) == 0x7377)
            {
                // Up to five rounds, each trying four speeds from fastest to slowest. A success at
                // one of the first three speeds breaks out, and each full round ends with a 100 ms
                // pause.
                var count = 5;
                bool found = false;
                do
                {
                    count--;
                    var buffer = new byte[8];
                    found = nvCard.ReadFromi2c(0x79, 0x00, 0, buffer, (uint)buffer.Count(), evreNia_NV_I2C_SPEED.NV_I2C_SPEED_100);
                    if (found)
                        break;
                    found = nvCard.ReadFromi2c(0x79, 0x00, 0, buffer, (uint)buffer.Count(), evreNia_NV_I2C_SPEED.NV_I2C_SPEED_64);
                    if (found)
                        break;
                    found = nvCard.ReadFromi2c(0x79, 0x00, 0, buffer, (uint)buffer.Count(), evreNia_NV_I2C_SPEED.NV_I2C_SPEED_33);
                    if (found)
                        break;
                    found = nvCard.ReadFromi2c(0x79, 0x00, 0, buffer, (uint)buffer.Count(), evreNia_NV_I2C_SPEED.NV_I2C_SPEED_10);
                    Thread.Sleep(100);
                } while (count > 0);
                return found;
            }
            return false;
        }

        /// <summary>
        /// Returns one entry per USB port whose reply matches a known name, or an empty list. An
        /// exception on a port is logged when logFun is given, and that port is skipped.
        /// </summary>
        public static List<LCDCommModel> ExistLCD_GeneralCOM(LogCallbackFun logFun = null) {
            List<LCDCommModel> arrLcdRes = new List<LCDCommModel>();
            //获取到所有com
            string[] portNames = SerialPort.GetPortNames();
            foreach (string portName in portNames)
            {
                if (IsCOMCondition(portName))
                {
                    try
                    {
                        using (SerialPort serialPort = new SerialPort(portName, 115200))
                        {
                            // The 500 ms timeouts bound how long ReadData waits on a silent port.
                            serialPort.WriteBufferSize = 1024 * 16 + 512;
                            serialPort.WriteTimeout = 500;
                            serialPort.ReadTimeout = 500;
                            serialPort.ReceivedBytesThreshold = 1;
                            serialPort.Open();
                            if (serialPort.IsOpen)
                            {
                                serialPort.Write(ReadLCDNameCMD, 0, ReadLCDNameCMD.Count());
                                // Gives the device time to answer before the first read.
                                Thread.Sleep(100);
                                var res = ReadData(serialPort);
                                if (res != null)
                                {
                                    var bytes = new byte[64];
                                    // A reply longer than 64 bytes makes CopyTo throw, and the
                                    // catch below logs and skips that port.
                                    res.CopyTo(bytes, 0);
                                    var lcdType = ParseLCDName(bytes, portName);
                                    if (lcdType != null)
                                        arrLcdRes.Add(new LCDCommModel { ComPortName = portName, LCDVersion = lcdType.CommModel.LCDVersion });
                                }

                                serialPort.Close();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (logFun != null)
                            logFun(ex.ToString());
                    }
                }
            }
            return arrLcdRes;
        }
        private static LCDCmdModel ParseLCDName(byte[] data,string comName) {
            for (int i = 0; i < lCDCmdModels.Length; i++)
            {
                if (StartsWithBytes(data, lCDCmdModels[i].DeviceNameCmd))
                {
                    return new LCDCmdModel { CommModel = new LCDCommModel { ComPortName = comName, LCDVersion = lCDCmdModels[i].CommModel.LCDVersion } };
                }
            }
            return null;
        }
        /// <summary>
        /// Accumulates reads until at least 10 bytes arrive and returns exactly that many, e.g.
        /// reads of 6 and 8 bytes return 14. A read timeout before then returns null.
        /// </summary>
        private static byte[] ReadData(SerialPort serialPort)
        {
            byte[] buffer = new byte[1024];
            int bytesRead = 0;
            while (true)
            {
                try
                {
                    bytesRead += serialPort.Read(buffer, bytesRead, buffer.Length - bytesRead);
                    if (bytesRead >= 10)
                    {
                        return buffer.Take(bytesRead).ToArray();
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
        /// True when shortArray is a prefix of longArray, which includes an empty shortArray.
        /// </summary>
        public static bool StartsWithBytes(byte[] longArray, byte[] shortArray)
        {
            if (shortArray.Length > longArray.Length)
                return false;
            for (var i = 0; i < shortArray.Length; i++)
            {
                if (longArray[i] != shortArray[i])
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Keeps only bits 8 to 15, e.g. 0x1234 gives 0x12 and 0x12345 gives 0x23.
        /// </summary>
        protected byte HighByte(int value)
        {
            return (byte)((value & 0xFF00) >> 8);
        }
        protected byte LowByte(int value)
        {
            return (byte)(value & 0xFF);
        }

        /// <summary>
        /// Big-endian over at most the first four bytes, e.g. {0x01, 0x02} gives 258. Null or empty
        /// input gives 0.
        /// </summary>
        protected int BytesToInt(byte[] bs)
        {
            int value = 0;
            if (bs != null)
            {
                for (int i = 0; i < bs.Length; ++i)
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
        /// Inverse of BytesToInt, big-endian: 258 gives {0, 0, 1, 2}.
        /// </summary>
        protected byte[] IntToBytes(int value)
        {
            return new byte[] {
                (byte)((value & 0xFF000000L) >> 24),
                (byte)((value & 0xFF0000) >> 16),
                (byte)((value & 0xFF00) >> 8),
                (byte)(value & 0xFF)
            };
        }

        /// <summary>
        /// Sums every byte except the last two and stores the sum big-endian in those two, so it
        /// wraps modulo 65536. Example: {0x10, 0x20, 0, 0} ends as {0x10, 0x20, 0x00, 0x30}. The
        /// array needs at least two bytes.
        /// </summary>
        protected void CheckSum(ref byte[] data)
        {
            int sum = 0;
            for (int i = 0; i < data.Length - 2; i++)
            {
                sum += data[i];
            }
            data[data.Length - 2] = HighByte(sum);
            data[data.Length - 1] = LowByte(sum);
        }

        /// <summary>
        /// Eight bytes: the year as two big-endian bytes, then month, day, day of week with Sunday
        /// as 0, hour, minute and second.
        /// </summary>
        protected byte[] GetData2Byte(DateTime time)
        {
            return new byte[]{
                HighByte(time.Year),
                LowByte(time.Year),
                (byte)time.Month,
                (byte)time.Day,
                (byte)time.DayOfWeek,
                (byte)time.Hour,
                (byte)time.Minute,
                (byte)time.Second,
            };
        }

        /// <summary>
        /// ASCII bytes plus one trailing zero byte; Encoding.ASCII turns non-ASCII characters into
        /// '?'.
        /// </summary>
        protected byte[] GetData2Byte(string name)
        {
            var tmp = System.Text.Encoding.ASCII.GetBytes(name);
            var res = new byte[tmp.Length + 1];
            tmp.CopyTo(res, 0);
            return res;
        }

        /// <summary>
        /// Same layout as GetData2Byte(DateTime), for the local current time.
        /// </summary>
        protected byte[] GetTime()
        {
            var _time = DateTime.Now;

            return new byte[] {

                 HighByte( _time.Year),
                 LowByte( _time.Year),
                 (byte) _time.Month,
                 (byte) _time.Day,
                 (byte) _time.DayOfWeek,
                 (byte) _time.Hour,
                 (byte) _time.Minute,
                 (byte) _time.Second,
            };
        }

        /// <summary>
        /// The PnP device IDs behind a COM port, from WMI. A host without WMI (Mono) sets its own.
        /// </summary>
        public static Func<string, IEnumerable<string>> PortDeviceIds { get; set; } = portName =>
        {
            // Backslashes are escaped before quotes, so the backslashes added for quotes are not
            // doubled again. A null name is treated as empty.
            var safePortName = (portName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
            var searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_PnPEntity WHERE Caption LIKE '%({safePortName})%'");
            return searcher.Get().Cast<ManagementBaseObject>().Select(device => device["DeviceID"] as string).ToList();
        };

        /// <summary>
        /// True when any device ID behind the port is USB and not Bluetooth-enumerated; a port with
        /// no devices returns false.
        /// </summary>
        protected static bool IsCOMCondition(string portName)
        {
            var isUsbPort = false;
            foreach (var deviceId in PortDeviceIds(portName))
            {
                if (!deviceId.Contains("BTHENUM") && deviceId.Contains("USB\\VID"))
                {
                    isUsbPort = true;
                    break;
                }
            }
            return isUsbPort;
        }
        #endregion

    }
}
