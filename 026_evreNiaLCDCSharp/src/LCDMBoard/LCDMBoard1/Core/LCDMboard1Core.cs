/*
 * Drives a serial-attached LCD board. It packs CPU, GPU, memory and motherboard readings into
 * framed commands and writes them to a SerialPort, and it reads replies for settings, storage
 * size, file lists and uploads. Every outgoing frame is built by CreateCommand and sent through
 * WriteData. Requests that expect an answer go through ReadDataC, and CheckData or CheckDataEx
 * validate replies against the same frame layout. OpenCom must open the port before any exchange,
 * and most public operations lock on the instance so one exchange finishes before another starts.
 * Image upload runs GetSDSize, then ModeUpload to send a file header, then UploadFile to stream
 * numbered packets with per-packet acknowledgements.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using evreNia.Contracts.LCD;
using evreNia.LCD.CSharp;
using torveNex.Contracts.Hardware;

namespace evreNia.LCD.CSharp.LCDMBoard.LCDMBoard1.Core
{
    /// <summary>
    /// Holds the serial port, the latest hardware readings supplied through the public *LoadInfo
    /// and MboardInfo properties, and cached name encodings. SetModeTwo and SetTime read those
    /// properties when they build a frame, so callers refresh them first to send current values.
    /// </summary>
    public class LCDMboard1Core : LCDCoreBase
    {
        /// <summary>
        /// Number of file bytes in each upload packet. A 2-byte packet index is prepended and
        /// CreateCommand adds 9 framing bytes, so the default gives 16384 + 2 + 9 = 16395-byte
        /// frames, which fit the 16640-byte write buffer set in OpenCom.
        /// </summary>
        public int PackageSizeUSB { get; set; } = 16384;
        public string LCDMboard1PortName { get; set; } = "";
        /// <summary>
        /// Frame marker written as the first two bytes of every outgoing frame and required in the
        /// same place in every reply checked by CheckData and CheckDataEx.
        /// </summary>
        public const int LCDMboard1Flag = 23199;
        /// <summary>
        /// Set to true for the duration of UploadImage and reset in its finally block, so it also
        /// clears after an early return or an exception.
        /// </summary>
        public bool IsUploading { get; set; } = false;

        private LogCallbackFun logFun;

        /// <summary>
        /// GetSetting fills this one instance and returns it every time, so all callers of
        /// GetSetting hold the same object.
        /// </summary>
        private evreNia.Contracts.LCD.LCDMboard1Setting LcdMboard1Setting = new evreNia.Contracts.LCD.LCDMboard1Setting();
        /// <summary>
        /// Sent as a raw byte in the time frame and folded into bit 0 of the lang/style byte built
        /// by GetLangAndStyle.
        /// </summary>
        public LCDMboard1Lang CurrentLang { get; set; } = LCDMboard1Lang.Ch;
        public LCDMboard1Core(LogCallbackFun logCallback = null)
        {
            logFun = logCallback;
        }
        #region private
        private string gpuName = "";
        byte[] GPUName { get; set; }
        byte[] CPUName { get; set; }
        /// <summary>
        /// A single zero byte, sent in place of a name when the matching load info has not been
        /// supplied.
        /// </summary>
        byte[] nullGPUByte = new byte[1];
        byte[] nullCPUByte = new byte[1];
        SerialPort LCDMboard1SerialPort { get; set; }
        public torveNex.Contracts.Hardware.CPULoadInfo CpuLoadInfo { get; set; }
        public torveNex.Contracts.Hardware.DRAMLoadInfo DramLoadInfo { get; set; }
        public torveNex.Contracts.Hardware.GPULoadInfo GpuLoadInfo { get; set; }
        public torveNex.Contracts.Hardware.MBoardInfo MboardInfo { get; set; }
        public LCDMboard1CPU CurrentCPU { get; set; }
        private byte[] GetCPUName()
        {
            // A missing CpuLoadInfo returns the placeholder without caching anything, so a later
            // call can still build the real name.
            if (CpuLoadInfo == null)
            {
                return nullCPUByte;
            }
            // Once built, the encoding is reused for the life of the object. A later change to
            // CpuLoadInfo.Name is not picked up, and CurrentCPU is set only on the first
            // successful build.
            if (CPUName != null)
            {
                return CPUName;
            }
            string gpuname = CpuLoadInfo.Name;
            if (string.IsNullOrWhiteSpace(gpuname))
            {
                // A blank name is encoded but not cached, so the next call tries again.
                return GetData2Byte("");
            }

            // Strips the vendor prefix and shortens the series word. For example, "AMD Ryzen 5
            // X100" becomes "Ryzen 5 X100" and then "R5 X100".
            if (gpuname.ToUpper().Contains("AMD"))
            {
                gpuname = gpuname?.Replace("AMD ", "").Replace("Ryzen ", "R");
                CurrentCPU = LCDMboard1CPU.AMD;
            }
            else if (gpuname.ToUpper().Contains("INTEL"))
            {
                // Removes generation and trademark markers and the vendor words, then trims. For
                // example, "12th Gen Intel(R) Core(TM) i5-X" loses "12th Gen", "(R)", "(TM)" and
                // "Intel Core" and ends as "I5-X". A name that matches neither vendor is only
                // upper-cased, and CurrentCPU keeps its previous value.
                gpuname = gpuname?.Replace("11th Gen", "").Replace("12th Gen", "").Replace("13th Gen", "").Replace("14th Gen", "").Replace("(R)", "").Replace("(TM)", "").Replace(" CPU", "").Replace("Intel Core Ultra", "U").Replace("Intel Core", "").Trim().ToUpper();
                CurrentCPU = LCDMboard1CPU.Intel;
            }
            CPUName = GetData2Byte(gpuname.ToUpper());
            return CPUName;
        }
        /// <summary>
        /// Rebuilt on every call. An empty name keeps the previously stored GPUName, and an empty
        /// encoded name is returned only if there has never been one.
        /// </summary>
        private byte[] GetGPUName()
        {
            if (GpuLoadInfo == null)
            {
                return nullGPUByte;
            }
            string gpuname = GpuLoadInfo.Name;
            // The vendor test also sets IsNVDIA. A name that matches neither vendor leaves the
            // flag unchanged and is upper-cased as it stands.
            if (gpuname.ToUpper().Contains("AMD"))
                {
                    gpuname = gpuname?.Replace("AMD Radeon RX", "RX");
                    IsNVDIA = false;
                }
            else if (gpuname.ToUpper().Contains("NVIDIA"))
                {
                    gpuname = gpuname?.Replace("GeForce ", "").Replace("NVIDIA ", "");
                    IsNVDIA = true;
                }
                if (gpuname != null && gpuname.Length>0)
                {
                    GPUName = GetData2Byte(gpuname.ToUpper());
                }
                if (GPUName != null)
                {
                    return GPUName;
                }
            return GetData2Byte("");
        }
        public bool IsNVDIA { get; set; }
        /// <summary>
        /// Builds a 4-byte record: the sensor type code, the raw value as two bytes through
        /// HighByte and LowByte, and a 0–100 gauge byte. When the needed load info is missing, the
        /// type byte is still set and the other three bytes stay zero.
        /// </summary>
        byte[] GetSensorData(LCDMboard1SensorType type)
        {
            byte[] data = new byte[4];
            data[0] = (byte)type;
            double value;
            switch (type)
            {
                case LCDMboard1SensorType.GPULoad:
                    if (GpuLoadInfo != null)
                    {
                        value = GpuLoadInfo.Load;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        data[3] = (byte)value;
                    }
                    break;
                case LCDMboard1SensorType.GPUTemperature:
                    if (GpuLoadInfo != null)
                    {
                        value = GpuLoadInfo.CoreTemp;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        data[3] = (byte)value;
                    }
                    break;
                case LCDMboard1SensorType.GPUFrequency:
                    if (GpuLoadInfo != null)
                    {
                        value = GpuLoadInfo.CoreClockValue;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        // The gauge is the clock scaled against 3500. For example, 1750 gives 1750
                        // / 3500 * 100 = 50.
                        data[3] = (byte)(value / 3500d * 100d);

                    }
                    break;
                case LCDMboard1SensorType.GPUVoltage:
                    if (GpuLoadInfo != null)
                    {
                        // Voltage is multiplied by 1000 before encoding. For example, 1.08 becomes
                        // 1080, and the gauge is 1080 / 1350 * 100 = 80.
                        value = GpuLoadInfo.CoreVolt*1000d;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        data[3] = (byte)(value / 1350d * 100d);
                    }
                    break;
                case LCDMboard1SensorType.GPUVRAMLoad:
                    if (GpuLoadInfo != null)
                    {
                        value = (double)GpuLoadInfo.MemoryLoad;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        data[3] = (byte)GpuLoadInfo.MemoryLoad;
                    }
                    break;
                case LCDMboard1SensorType.GPUVRAMTemperature:
                    if (GpuLoadInfo != null)
                    {
                        value = GpuLoadInfo.MemoryTemp;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        data[3] = (byte)GpuLoadInfo.MemoryTemp;
                    }
                    break;
                case LCDMboard1SensorType.GPUPower:
                    if (GpuLoadInfo != null)
                    {
                        value = GpuLoadInfo.Power;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        data[3] = (byte)(value / 800d * 100d);
                    }
                    break;
                case LCDMboard1SensorType.GPUFan1:
                    // Each GPU fan case reads a fixed position in FanDatas and checks that the
                    // list is long enough and that the entry is not null.
                    if (GpuLoadInfo != null && GpuLoadInfo.FanDatas != null && GpuLoadInfo.FanDatas.Count >= 1 && GpuLoadInfo.FanDatas[0] != null)
                    {
                        double fs = GpuLoadInfo.FanDatas[0].Speed;
                        data[1] = HighByte((int)fs);
                        data[2] = LowByte((int)fs);
                        // Fan gauges are capped at 100. A speed of 1500 gives 50, and any speed
                        // above 3000 gives 100.
                        if (fs > 3000d)
                        {
                            data[3] = 100;
                        }
                        else
                        {
                            data[3] = (byte)(fs / 3000d * 100d);
                        }
                    }
                    break;
                case LCDMboard1SensorType.GPUFan2:
                    if (GpuLoadInfo != null && GpuLoadInfo.FanDatas != null && GpuLoadInfo.FanDatas.Count >= 2 && GpuLoadInfo.FanDatas[1] != null)
                    {
                        double fs = GpuLoadInfo.FanDatas[1].Speed;
                        data[1] = HighByte((int)fs);
                        data[2] = LowByte((int)fs);
                        if (fs > 3000d)
                        {
                            data[3] = 100;
                        }
                        else
                        {
                            data[3] = (byte)(fs / 3000d * 100d);
                        }
                    }
                    break;
                case LCDMboard1SensorType.GPUFan3:
                    if (GpuLoadInfo != null && GpuLoadInfo.FanDatas != null && GpuLoadInfo.FanDatas.Count >= 3 && GpuLoadInfo.FanDatas[2] != null)
                    {
                        double fs = GpuLoadInfo.FanDatas[2].Speed;
                        data[1] = HighByte((int)fs);
                        data[2] = LowByte((int)fs);
                        if (fs > 3000d)
                        {
                            data[3] = 100;
                        }
                        else
                        {
                            data[3] = (byte)(fs / 3000d * 100d);
                        }
                    }
                    break;
                case LCDMboard1SensorType.GPUFan4:
                    if (GpuLoadInfo != null && GpuLoadInfo.FanDatas != null && GpuLoadInfo.FanDatas.Count >= 4 && GpuLoadInfo.FanDatas[3] != null)
                    {
                        double fs = GpuLoadInfo.FanDatas[3].Speed;
                        data[1] = HighByte((int)fs);
                        data[2] = LowByte((int)fs);
                        if (fs > 3000d)
                        {
                            data[3] = 100;
                        }
                        else
                        {
                            data[3] = (byte)(fs / 3000d * 100d);
                        }
                    }
                    break;
                case LCDMboard1SensorType.CPULoad:
                    if (CpuLoadInfo != null)
                    {
                        value = CpuLoadInfo.Load;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        data[3] = (byte)value;
                    }
                    break;
                case LCDMboard1SensorType.CPUTemperature:
                    if (CpuLoadInfo != null)
                    {
                        value = CpuLoadInfo.CoreTemp;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        data[3] = (byte)value;
                    }
                    break;
                case LCDMboard1SensorType.CPUFrequency:
                    if (CpuLoadInfo != null)
                    {
                        value = (double)CpuLoadInfo.CoreClockValue;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        // CPU clock gauge is scaled against 8000. For example, 4000 gives 50.
                        data[3] = (byte)(value / 8000d * 100d);
                    }
                    break;
                case LCDMboard1SensorType.CPUVoltage:
                    if (CpuLoadInfo != null)
                    {
                        value = CpuLoadInfo.Volt*1000d;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        data[3] = (byte)(value / 1500d * 100d);
                    }
                    break;
                    case LCDMboard1SensorType.CPUPower:
                    if (CpuLoadInfo != null)
                    {
                        value = CpuLoadInfo.PackagePower;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        // Package power is capped for the gauge. For example, 200 gives 50, and
                        // anything above 400 gives 100.
                        if (value > 400)
                        {
                            data[3] = 100;
                        }
                        else
                        {
                            data[3] = (byte)(value / 400d * 100d);
                        }

                    }
                    break;
                case LCDMboard1SensorType.DRAMFrequency:
                    if (DramLoadInfo != null)
                    {
                        // The reported frequency is doubled before encoding. For example, Freq
                        // 3000 becomes 6000, and the gauge is 6000 / 10000 * 100 = 60, capped at
                        // 100 above 10000.
                        value = (double)DramLoadInfo.Freq*2;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        if (value > 10000)
                        {
                            data[3] = 100;
                        }
                        else
                        {
                            data[3] = (byte)(value / 10000d * 100);
                        }
                    }
                    break;
                case LCDMboard1SensorType.DRAMTemperature:
                    if (DramLoadInfo != null)
                    {
                        value = DramLoadInfo.Temp;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        data[3] = (byte)DramLoadInfo.Temp;
                    }
                    break;
                case LCDMboard1SensorType.DRAMVoltage:
                    if (DramLoadInfo != null)
                    {
                        value = DramLoadInfo.Volt*1000;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        data[3] = (byte)(value / 1800d * 100d);
                    }
                    break;
                case LCDMboard1SensorType.DRAMLoad:
                    if (DramLoadInfo != null)
                    {
                        value = DramLoadInfo.Load;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        data[3] = (byte)DramLoadInfo.Load;
                    }
                    break;
                case LCDMboard1SensorType.CPUFan1:
                    if (MboardInfo != null && MboardInfo.FanDatas != null && MboardInfo.FanDatas.Count > 0)
                    {
                        // Motherboard fans are matched by upper-cased name. When no fan has the
                        // name, the speed falls back to 0, so bytes 1–3 are zero.
                        value = MboardInfo.FanDatas?.Where(p => p.Name.ToUpper() == "CPU_FAN1")?.FirstOrDefault()?.Speed ?? 0;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        if (value > 3000)
                        {
                            data[3] = 100;
                        }
                        else
                        {
                            data[3] = (byte)(value / 3000d * 100d);
                        }
                    }
                    break;
                case LCDMboard1SensorType.CPUFan2:
                    if (MboardInfo != null && MboardInfo.FanDatas != null && MboardInfo.FanDatas.Count > 0)
                    {
                        value = MboardInfo.FanDatas?.Where(p => p.Name.ToUpper() == "CPU_FAN2")?.FirstOrDefault()?.Speed ?? 0;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        if (value > 3000)
                        {
                            data[3] = 100;
                        }
                        else
                        {
                            data[3] = (byte)(value / 3000d * 100d);
                        }
                    }
                    break;
                case LCDMboard1SensorType.SysFan1:
                    if (MboardInfo != null && MboardInfo.FanDatas != null && MboardInfo.FanDatas.Count > 0)
                    {
                        value = MboardInfo.FanDatas?.Where(p => p.Name.ToUpper() == "CHA_FAN1")?.FirstOrDefault()?.Speed ?? 0;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        if (value > 3000)
                        {
                            data[3] = 100;
                        }
                        else
                        {
                            data[3] = (byte)(value / 3000d * 100d);
                        }
                    }
                    break;
                case LCDMboard1SensorType.SysFan2:
                    if (MboardInfo != null && MboardInfo.FanDatas != null && MboardInfo.FanDatas.Count > 0)
                    {
                        value = MboardInfo.FanDatas?.Where(p => p.Name.ToUpper() == "CHA_FAN2")?.FirstOrDefault()?.Speed ?? 0;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        if (value > 3000)
                        {
                            data[3] = 100;
                        }
                        else
                        {
                            data[3] = (byte)(value / 3000d * 100d);
                        }
                    }
                    break;
                case LCDMboard1SensorType.SysFan3:
                    if (MboardInfo != null && MboardInfo.FanDatas != null && MboardInfo.FanDatas.Count > 0)
                    {
                        value = MboardInfo.FanDatas?.Where(p => p.Name.ToUpper() == "CHA_FAN3")?.FirstOrDefault()?.Speed ?? 0;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        if (value > 3000)
                        {
                            data[3] = 100;
                        }
                        else
                        {
                            data[3] = (byte)(value / 3000d * 100d);
                        }
                    }
                    break;
                case LCDMboard1SensorType.SysFan4:
                    if (MboardInfo != null && MboardInfo.FanDatas != null && MboardInfo.FanDatas.Count > 0)
                    {
                        value = MboardInfo.FanDatas?.Where(p => p.Name.ToUpper() == "CHA_FAN4")?.FirstOrDefault()?.Speed ?? 0;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        if (value > 3000)
                        {
                            data[3] = 100;
                        }
                        else
                        {
                            data[3] = (byte)(value / 3000d * 100d);
                        }
                    }
                    break;
                case LCDMboard1SensorType.PumpFan1:
                    if (MboardInfo != null && MboardInfo.FanDatas != null && MboardInfo.FanDatas.Count > 0)
                    {
                        value = MboardInfo.FanDatas?.Where(p => p.Name.ToUpper() == "PUMP_FAN1")?.FirstOrDefault()?.Speed ?? 0;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        if (value > 3000)
                        {
                            data[3] = 100;
                        }
                        else
                        {
                            data[3] = (byte)(value / 3000d * 100d);
                        }
                    }
                    break;
                case LCDMboard1SensorType.PumpFan2:
                    if (MboardInfo != null && MboardInfo.FanDatas != null && MboardInfo.FanDatas.Count > 0)
                    {
                        value = MboardInfo.FanDatas?.Where(p => p.Name.ToUpper() == "PUMP_FAN2")?.FirstOrDefault()?.Speed ?? 0;
                        data[1] = HighByte((int)value);
                        data[2] = LowByte((int)value);
                        if (value > 3000)
                        {
                            data[3] = 100;
                        }
                        else
                        {
                            data[3] = (byte)(value / 3000d * 100d);
                        }
                    }
                    break;
                // Any other type code yields a record with only the type byte set.
                default: break;
            }
            return data;
        }
        /// <summary>
        /// Maps a command ID to a reply size: 296 for GetSetting, 17 for GetSD, 512 for GetFiles
        /// and 12 for either file-write command. Every other command maps to 0.
        /// </summary>
        private int GetNeedReadDataSize(LCDMboard1CmdID cmd)
        {
            int size = 0;
            if (cmd == LCDMboard1CmdID.GetSetting)
             {
                size = 296;
            }
            else if (cmd == LCDMboard1CmdID.GetSD)
             {
                size = 17;
            }
            else if (cmd == LCDMboard1CmdID.GetFiles)
                {
                size = 512;
            }
            else if (cmd == LCDMboard1CmdID.WriteFileHeader || cmd == LCDMboard1CmdID.WriteFileData)
            {
                size = 12;
            }
            return size;
        }
        /// <summary>
        /// Frame layout: flag (2 bytes), header ID 0xA9 (1), length (2), command ID (2), body, then
        /// 2 checksum bytes. For example, SetID with a 1-byte body has a length field of 5 and a
        /// 10-byte frame.
        /// </summary>
        private byte[] CreateCommand(LCDMboard1CmdID id, byte[] body = null)
        {
            byte[] data;
            byte[] header = new byte[] { HighByte(LCDMboard1Flag), LowByte(LCDMboard1Flag), (byte)LCDMboard1HeaderID.Display };
            int bodylen = 0;
            if (body != null)
            {
                bodylen = body.Length;
            }
            // The length field counts the command ID, the body and the checksum. The whole frame
            // is therefore the length field + 5, which is how CheckData finds the end of a reply.
            int length = bodylen + 2 + 2;
            byte[] len = new byte[] { HighByte(length), LowByte(length) };
            byte[] cmd = new byte[] { HighByte((int)id), LowByte((int)id) };
            data = new byte[3 + 2 + 2 + bodylen + 2];
            int startindex = 0;
            header.CopyTo(data, startindex);
            startindex += header.Length;
            len.CopyTo(data, startindex);
            startindex += len.Length;
            cmd.CopyTo(data, startindex);
            startindex += cmd.Length;
            if (body != null)
            {
                body.CopyTo(data, startindex);
            }
            // CheckSum receives the finished frame with its last two bytes still zero. CheckData
            // expects those bytes to hold the 16-bit sum of all earlier bytes.
            CheckSum(ref data);
            return data;
        }
        /// <summary>
        /// The time body is GetTime's bytes, one language byte, the encoded GPU name and one style
        /// byte, in that order, wrapped into a Time command.
        /// </summary>
        private byte[] CreateTimeData(LCDMboard1StyleType style)
        {
            byte[] time = GetTime();
            byte[] gpuname = GetGPUName();
            byte[] all = new byte[time.Length + 1 + gpuname.Length + 1];
            int a = 0;
            time.CopyTo(all, 0);
            a += time.Length;
            new byte[] { (byte)CurrentLang }.CopyTo(all, a);
            a += 1;
            gpuname.CopyTo(all, a);
            a += gpuname.Length;
            new byte[] { (byte)style }.CopyTo(all, a);
            return CreateCommand(LCDMboard1CmdID.Time, all);
        }
        /// <summary>
        /// Returns only the body: the lang/style byte, two 4-byte sensor records, the CPU name and
        /// the GPU name. SetModeTwo wraps it in a Two command.
        /// </summary>
        private byte[] CreateModeTwo(LCDMboard1SensorType type1, LCDMboard1SensorType type2, LCDMboard1StyleType style)
        {
            byte[] sensor1Data = GetSensorData(type1);
            byte[] sensor2Data = GetSensorData(type2);
            byte[] cpuname = GetCPUName();
            byte[] gpuname = GetGPUName();
            int ls = GetLangAndStyle((int)CurrentLang, (int)style);
            byte[] datebuffer = new byte[1 + 4 + 4];
            datebuffer[0] = (byte)ls;
            sensor1Data.CopyTo(datebuffer, 1);
            sensor2Data.CopyTo(datebuffer, 5);
            byte[] body = new byte[datebuffer.Length + cpuname.Length + gpuname.Length];
            int s = 0;
            datebuffer.CopyTo(body, s);
            s += datebuffer.Length;
            cpuname.CopyTo(body, s);
            s += cpuname.Length;
            gpuname.CopyTo(body, s);
            return body;
        }
        /// <summary>
        /// Bit 0 is set for any language other than 0 and bit 1 for style 1. For example, Ch (1)
        /// with Game (1) gives 3, and En with Pixel gives 0.
        /// </summary>
        private int GetLangAndStyle(int lang, int style)
        {
            int value = 0;
            if (lang == 0)
            {
                value = 0;
            }
            else
            {
                value = 1;
            }
            if (style == 1)
            {
                value = value + 0x02;
            }
            return value;
        }
        public bool SetModeTwo(LCDMboard1SensorType type1, LCDMboard1SensorType type2, LCDMboard1StyleType style)
        {
            // Locking on the instance keeps this write from interleaving with another thread's
            // command–reply exchange on the same port.
            lock (this)
            {
                return WriteData(CreateCommand(LCDMboard1CmdID.Two, CreateModeTwo(type1, type2, style)));
            }
        }
        public bool SetTime(LCDMboard1StyleType type)
        {
            lock (this)
            {
                return WriteData(CreateTimeData(type));
            }
        }
        public bool SetOP()
        {
            lock (this)
            {
                return   WriteData(CreateCommand(LCDMboard1CmdID.SetOP, null));
            }            
        }
        public bool SetID(int id)
        {
            lock (this)
            {
                return WriteData(CreateCommand(LCDMboard1CmdID.SetID, new byte[] { (byte)id }));
            }
        }
        /// <summary>
        /// Sends GetSetting up to 5 times, 100 ms apart, until a reply passes CheckDataEx. It
        /// returns -1 when every attempt fails.
        /// </summary>
        public int GetID()
        {
            lock (this)
            {
                for (int i = 0; i < 5; i++)
                {
                var data = ReadDataC(CreateCommand(LCDMboard1CmdID.GetSetting, new byte[0]), (int)LCDMboard1CmdID.GetSetting);
                // The length field sits in bytes 3–4. Adding 4 gives the index of the last
                // checksum byte, which is where CheckDataEx looks for it.
                int datalength = data != null && data.Length > 4 ? data[4] + (data[3] << 8) : 0;
                if (data != null && CheckDataEx((int)LCDMboard1CmdID.GetSetting, data, datalength + 4))
                {
                    string str = "";
                    foreach (var b in data)
                    {
                        str += b.ToString("X2") + " ";
                    }
                        // Byte 13 is the same byte GetSetting stores as Id (body offset 6 after
                        // the 7-byte preamble).
                        return data[13];
                }
                else
                {
                        Thread.Sleep(100);
                    continue;
                }
                }
                return -1;
            }
        }
        public void DeleteMov(string lcdFileName)
        {
            lock (this)
            {
                // The body starts with a zero byte, followed by the encoded file name.
                var name = GetData2Byte(lcdFileName);
                byte[] bdata = new byte[name.Length + 1];
                name.CopyTo(bdata, 1);
                WriteData(CreateCommand(LCDMboard1CmdID.DeleteFile, bdata));
            }
        }
        public void SetSetting(evreNia.Contracts.LCD.LCDMboard1Setting setting)
        {
            lock (this)
            {
                // An 8-byte body: brightness in byte 0 and 100 in byte 1, with the remaining bytes
                // zero. Only Bri is read from the setting.
                byte[] bdata = new byte[2+2+2+2];
                bdata[0] = (byte)(setting.Bri);
                bdata[1] = 100;
                WriteData(CreateCommand(LCDMboard1CmdID.SetSetting, bdata));
            }
        }
        public List<evreNia.Contracts.LCD.LCDMboard1FileInfo> GetImages()
        {
            lock (this)
            {
                List<evreNia.Contracts.LCD.LCDMboard1FileInfo> images = new List<evreNia.Contracts.LCD.LCDMboard1FileInfo>();
                var data = ReadDataC(CreateCommand(LCDMboard1CmdID.GetFiles,null), (int)LCDMboard1CmdID.GetFiles);
                // A reply of 10 bytes or fewer is logged and yields an empty list.
                if (data.Length <= 10)
                {
                    logFun?.Invoke("读取数据为空");
                    return images;
                }
                // After the 7-byte preamble, each entry is 1 index byte, 4 size bytes and an ASCII
                // name ended by a zero byte. The index byte is read but not kept.
                List<byte> ldata = data.Skip(7).ToList();
                while (ldata.Count > 7)
                {
                    var index = ldata.Take(1).FirstOrDefault();
                    ldata = ldata.Skip(1).ToList();
                    var len = ldata.Take(4);
                    ldata = ldata.Skip(4).ToList();
                    // Parsing stops when no zero terminator is left (IndexOf gives -1) or when the
                    // name would be shorter than 2 bytes.
                    if (ldata.IndexOf(0) <= 1)
                    {
                        break;
                    }
                    var bname = ldata.Take(ldata.IndexOf(0));
                    ldata = ldata.Skip(ldata.IndexOf(0) + 1).ToList();
                    images.Add(new evreNia.Contracts.LCD.LCDMboard1FileInfo
                    {
                        FileName = System.Text.Encoding.ASCII.GetString(bname.ToArray()),
                            FileSize = BytesToInt(len.ToArray())
                    });
                }
                return images;
            }
        }
        /// <summary>
        /// Return codes: 3 when the file does not fit, 12 when the header is not acknowledged, 11
        /// on an exception, otherwise whatever UploadFile returns (0 on success).
        /// </summary>
        public int UploadImage(byte[] fileData, string pakName, LCDMboard1_UploadImgProgressFunc func = null)
        {
            lock (this)
            {
                try
                {
                    IsUploading = true;
                    // GetSDSize locks on the same object, which succeeds because Monitor locks are
                    // re-entrant on the owning thread.
                    double sdsize = GetSDSize();
                    // Compares against the total size GetSDSize reports minus 1024. A short reply
                    // makes GetSDSize return 0, so every file then returns 3.
                    if (fileData.Length > sdsize - 1024)
                    {
                        return 3;
                    }
                    Thread.Sleep(100);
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
                catch (Exception e)
                {
                    logFun?.Invoke(e.ToString());
                    return 11;
                }
                finally
                {
                    IsUploading = false;
                }
            }
        }
        public double GetSDSize()
        {
            lock (this)
            {
                // Reply bytes 7–10 hold the total size and bytes 11–14 the used size. Only the
                // total is returned, and a reply shorter than 15 bytes gives 0.
                var data = ReadDataC(CreateCommand(LCDMboard1CmdID.GetSD, null), (int)LCDMboard1CmdID.GetSD);
                if (data.Length < 15)
                {
                    return 0;
                }
                byte[] total = new byte[4];
                byte[] usesize = new byte[4];
                for (int i = 0; i < 4; i++)
                {
                    total[i] = data[7 + i];
                    usesize[i] = data[11 + i];
                }
                return BytesToInt(total);
            }
        }
        public bool SetStartIMG(string name)
        {
            lock (this)
            {
                return WriteData(CreateCommand(LCDMboard1CmdID.SetStartImg, GetData2Byte(name)));
            }
        }
        public void SetLang(int lang)
        {
            // Any int is cast without a range check, and GetLangAndStyle treats every value other
            // than 0 alike.
            CurrentLang = (LCDMboard1Lang)lang;
        }
        #endregion
        #region  public functions 
        public void PlayOP()
        {
            lock (this)
            {
                WriteData(CreateCommand(LCDMboard1CmdID.PlayOP, null));
            }
        }
        /// <summary>
        /// Closes without taking the lock, so it can run while another thread is mid-exchange.
        /// </summary>
        public void CloseCOM()
        {
            if (LCDMboard1SerialPort != null)
                LCDMboard1SerialPort.Close();  
        }
        public void SetImg(string name)
        {
            lock (this)
            {
                WriteData(CreateCommand(LCDMboard1CmdID.PlayFile, GetData2Byte(name)));
            }
        }
        public evreNia.Contracts.LCD.LCDMboard1Setting GetSetting()
        {
            lock (this)
            {
                try
                {
                    var data = ReadDataC(CreateCommand(LCDMboard1CmdID.GetSetting, null), (int)LCDMboard1CmdID.GetSetting);
                    // Offsets count from the end of the 7-byte preamble: brightness at 0, major at
                    // 2, minor at 3 and id at 6.
                    var b = data.ToList().Skip(7).ToList();
                    LcdMboard1Setting.Bri = b[0];
                    LcdMboard1Setting.Major = b[2];
                    LcdMboard1Setting.Minor = b[3];
                    LcdMboard1Setting.Id = b[6];
                    // The start-image name runs from byte 14 up to the byte just before the two
                    // checksum bytes. For example, a length field of 20 gives a frame of 25 bytes
                    // and a name in bytes 14..22.
                    var length = data[4] + (data[3] << 8) + 4 - 2;
                    List<byte> bs = new List<byte>();
                    for (int i = 14; i <= length; i++)
                    {
                        bs.Add(data[i]);
                    }
                    LcdMboard1Setting.StartIMG = System.Text.Encoding.ASCII.GetString(bs.ToArray());
                }
                catch (Exception)
                {
                    // A reply too short for these offsets throws. The failure is logged and the
                    // cached object is returned, with any fields already set by this call kept.
                    logFun?.Invoke("LCD设置读取失败");
                    return LcdMboard1Setting;
                }
                return LcdMboard1Setting;
            }
        }
        private bool ModeUpload(byte[] fileData, string fileName)
        {
            List<byte> index = new List<byte>();
            int sum = 0;
            // The byte sum goes into the header as two bytes through HighByte and LowByte. For
            // example, a file of bytes 1, 2, 3 sends a sum of 6.
            foreach (var b in fileData)
            {
                sum += b;
            }
            index.Add(0x00);
            index.AddRange(IntToBytes(fileData.Length));
            index.Add(HighByte(sum));
            index.Add(LowByte(sum));
            // The header always carries the Game style bit together with the current language.
            index.Add((byte)GetLangAndStyle((int)CurrentLang, (int)LCDMboard1StyleType.Game));//大数字样式
            index.AddRange(GetData2Byte(fileName));
            byte[] data = index.ToArray();
            WriteData(CreateCommand(LCDMboard1CmdID.WriteFileHeader, data));
            // Waits one second for the board to answer the header. ReadData does not use its
            // argument.
            Thread.Sleep(1000);
            var result = ReadData((int)LCDMboard1CmdID.WriteFileData);
            // The status byte is the one just before the 2-byte checksum, and 0x01 there counts as
            // acceptance.
            return result != null && result.Length >= 3 ? result[result.Length - 3] == 0x01 : false;
        }
        private int UploadFile(byte[] file, LCDMboard1_UploadImgProgressFunc func = null)
        {
            // The packet count is rounded up. For example, 40000 bytes at 16384 per packet gives 3
            // packets: 16384, 16384 and 7232 bytes.
            int Package_size = PackageSizeUSB;
            int packetCount = file.Length / Package_size;
            if (file.Length % Package_size != 0)
            {
                packetCount++;
            }
            for (int i = 0; i < packetCount; i++)
            {
                if (i < 0)
                {
                    logFun("数据包下标异常");
                    return 4;
                }
                byte[] bytes;
                if (i == packetCount - 1 && file.Length % Package_size > 0)
                {
                    bytes = new byte[file.Length % Package_size + 2];
                    for (int j = 0; j < file.Length % Package_size; j++)
                    {
                        bytes[j + 2] = file[i * Package_size + j];
                    }
                }
                else
                {
                    bytes = new byte[Package_size + 2];
                    for (int j = 0; j < Package_size; j++)
                    {
                        bytes[j + 2] = file[i * Package_size + j];
                    }
                }
                // Each packet body begins with its 2-byte index, so the board can report which
                // packet it expects next.
                bytes[0] = HighByte(i);
                bytes[1] = LowByte(i);
                byte[] data = CreateCommand(LCDMboard1CmdID.WriteFileData, bytes);
                Thread.Sleep(10);
                var w = false;
                WriteData(data);
                int reti = -1;
                // Polls up to 10 times, 2 ms apart, and each ReadData may wait up to the 500 ms
                // read timeout. Only replies that pass CheckData under the WriteFileHeader ID are
                // examined.
                for (int j = 0; j < 10; j++)
                {
                    Thread.Sleep(2);
                    var retdata = ReadData((int)LCDMboard1CmdID.WriteFileHeader);
                    if (CheckData((int)LCDMboard1CmdID.WriteFileHeader, retdata))
                    {

                        // Status 0x04 with an index other than the one just sent marks a lost
                        // packet, and that index is kept for the resend.
                        if ((retdata[8] + (retdata[7] << 8)) != i && retdata[retdata.Length - 3] == 0x04)
                        {
                            //丢包
                            reti = retdata[8] + (retdata[7] << 8);
                            break;
                        }
                        else if (retdata[retdata.Length - 3] == 0x01)
                        {
                            // Progress is the percentage of packets acknowledged. For example,
                            // after packet 2 of 4 it reports 50. func may be null.
                            func?.Invoke((i + 1) / (double)packetCount * 100.0);
                            w = true;
                            break;
                        }
                        else if (retdata[retdata.Length - 3] == 0x02)
                        {
                            return 7;
                        }
                        else if (retdata[retdata.Length - 3] == 0x03)
                        {
                            return 8;
                        }
                        else if (retdata[retdata.Length - 3] == 0x05)
                        {
                            return 10;
                        }
                    }
                }
                // For packets after the first, i becomes reti - 1, so the loop's increment resends
                // from the index the board reported.
                if (reti != -1)
                {
                    i = i == 0 ? 0 : reti - 1;
                    continue;
                }
                else
                {
                    // An acknowledged packet moves on to the next one.
                    if (w)
                    {
                        continue;
                    }
                    // No usable reply to the first packet ends the upload with 5.
                    if (i - 1 == -1)
                    {
                        return 5;
                    }
                    else
                    {
                        // Stepping back by 2 means the loop's increment resends the previous
                        // packet.
                        i = i - 2;
                    }

                }


            }
            // Reached only after the last packet has been acknowledged.
            return 0;
        }
        /// <summary>
        /// Like CheckData, but the caller supplies the index of the last checksum byte instead of
        /// taking it from the length field. A lastIndex beyond the received data fails.
        /// </summary>
        private bool CheckDataEx(int cmd, byte[] data, int lastIndex)
        {

            if (data == null || data.Length < 9)
                return false;
            if (LCDMboard1SerialPort != null && LCDMboard1SerialPort.IsOpen)
            {
            }
            else
            {
                // This check applies only while the port is not open: a reply starting with 0xCF
                // fails if any of bytes 1–3 is zero.
                if (data[0] == 0xCF)
                {
                    if (data[1] == 00 || data[2] == 00 || data[3] == 00)
                        return false;
                }
            }
            ///是否丢包
            if (lastIndex > data.Length)
            {
                return false;
            }

            // The frame span is taken as the 16-bit length field + 5.
            var l1 = ((data[3] << 8) | data[4]) + 5;
            if (data.Length < l1)
            {
                return false;
            }
            ///计算地位
            ushort cs = 0;
            // The sum is kept in a ushort, so it wraps modulo 65536. It covers every byte before
            // the two checksum bytes.
            for (int i = 0; i < l1 - 2; i++)
            {
                cs += data[i];
            }
            // Header byte 2 must be 0xA9, the Display header ID, and bytes 5–6 must repeat the
            // command ID the caller expects.
            if (data[lastIndex - 1] == HighByte(cs) && data[lastIndex] == LowByte(cs)
               && data[0] == HighByte(LCDMboard1Flag) && data[1] == LowByte(LCDMboard1Flag) && data[2] == 0xA9 &&
                data[5] == HighByte(cmd) && data[6] == LowByte(cmd))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Checks the marker, the header ID, the command ID and the checksum at the end of the
        /// frame the length field describes. Replies shorter than 9 bytes or than that frame fail.
        /// </summary>
        private bool CheckData(int cmd,byte[] data)
        {
            if (data == null || data.Length < 9)
                return false;
            var l1 = ((data[3] << 8) | data[4]) + 5;
            if (data.Length < l1)
            {
                return false;
            }
            ///计算地位
            ushort cs = 0;
            for (int i = 0; i < l1-2; i++)
            {
                cs += data[i];
            }
            if (data[l1 - 2] == HighByte(cs) && data[l1 - 1] == LowByte(cs)
                && data[0] == HighByte(LCDMboard1Flag) && data[1] == LowByte(LCDMboard1Flag) && data[2] == 0xA9
                && data[5] == HighByte(cmd) && data[6] == LowByte(cmd))
            {
                return true;
            }
            return false;
        }
        public bool Reconnection()
        {
           // Reopens only when a port object exists but is closed. It returns true once OpenCom
           // has been called, whatever OpenCom achieved.
           if (LCDMboard1SerialPort != null && !LCDMboard1SerialPort.IsOpen)
            {
                OpenCom();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only Display is used here, both for outgoing frames and as the required byte 2 of
        /// replies.
        /// </summary>
        public enum LCDMboard1HeaderID
        {
            Display = 0xA9,
            TestMode = 0x99,
            MassStorage = 0xD0,
        }
        public enum LCDMboard1CPU
        {
            Intel,
            AMD,
        }
        public enum LCDMboard1Lang
        {
            En, Ch
        }
        public enum LCDMboard1StyleType
        {
            Pixel, Game
        }

        /// <summary>
        /// Each value is sent as byte 0 of a sensor record, so reordering or inserting members
        /// changes the codes the board receives.
        /// </summary>
        public enum LCDMboard1SensorType
        {
            GPULoad,
            GPUTemperature,
            GPUFrequency,
            GPUFan1,
            GPUFan2,
            GPUFan3,
            GPUVoltage,
            GPUVRAMLoad,
            CPULoad,
            CPUTemperature,
            CPUFrequency,
            CPUVoltage,
            DRAMLoad,
            PumpFan1,
            PumpFan2,
            SysFan1,
            SysFan2,
            CPUPower, GPUPower, DRAMFrequency, DRAMTemperature, DRAMVoltage,
            CPUFan1, CPUFan2, SysFan3, SysFan4, GPUVRAMTemperature,  GPUFan4,
            
        }
        /// <summary>
        /// In every ID, the high and low bytes add up to 0xFF. For example, 0x44 + 0xBB and 0xE0 +
        /// 0x1F.
        /// </summary>
        public enum LCDMboard1CmdID
        {
            Two = 0x44BB,
            Time = 0xDD22,
            GetSetting = 0xE01F,
            SetSetting = 0xE11E,
            PlayOP = 0xE21D,
            GetSD = 0xEA15,
            SetOP = 0xEB14,
            SetID = 0xEC13,
            WriteFileHeader = 0xE31C,
            WriteFileData = 0xE41B,
            GetFiles = 0xE619,
            DeleteFile = 0xE718,
            PlayFile = 0xE51A,
            GetDevice = 0xED12,
            SetStartImg = 0xE916
        }

        /// <summary>
        /// Receives upload progress as a percentage of packets acknowledged.
        /// </summary>
        public delegate void LCDMboard1_UploadImgProgressFunc(double value);
        #endregion
   

        public void OpenCom()
        {
            // Does nothing when no port name is set, when the port is already open, or when the
            // name is not among the system's port names.
            if (string.IsNullOrEmpty(LCDMboard1PortName)) return;
            try
            {
                if (LCDMboard1SerialPort != null && LCDMboard1SerialPort.IsOpen)
                {
                    return;
                }
                if (SerialPort.GetPortNames().Contains(LCDMboard1PortName))
                {
                    // Opens at 115200 baud. Any exception is swallowed, so a failed open shows up
                    // later as WriteData returning false.
                    LCDMboard1SerialPort = new SerialPort(LCDMboard1PortName, 115200);
                    LCDMboard1SerialPort.WriteBufferSize = 16 * 1024 + 256;
                    // Reads give up after 500 ms and writes after 1000 ms, which bounds each poll
                    // in UploadFile and ReadDataByCOM.
                    LCDMboard1SerialPort.ReadTimeout = 500;
                    LCDMboard1SerialPort.WriteTimeout = 1000;
                    LCDMboard1SerialPort.ReceivedBytesThreshold = 10;
                    LCDMboard1SerialPort.Open();

                }
            }
            catch (Exception)
            {

                return;
            }
        }
        #region 连接
        /// <summary>
        /// Writes the request, waits 100 ms, then reads. It returns an empty array without reading
        /// when the write fails.
        /// </summary>
        private byte[] ReadDataC(byte[] data, int cmd=0)
        {
            byte[] retdata = new byte[0];
            if (!WriteData(data))
            {
                return retdata;
            }
            Thread.Sleep(100);
            retdata =  ReadData(cmd);
            return retdata;
        }
        private byte[] ReadData(int cmd=0)
        {
            return ReadDataByCOM();
        }
        /// <summary>
        /// Accumulates reads into a 1024-byte buffer until at least 10 bytes have arrived or a read
        /// times out. It returns what was collected, or an empty array when the port is not open.
        /// </summary>
        private byte[] ReadDataByCOM()
        {
            byte[] Return = new byte[0];
            if (LCDMboard1SerialPort != null && LCDMboard1SerialPort.IsOpen)
            {
                byte[] array = new byte[1024];
                int count = 0;
                var w1 = new Stopwatch();
                while (true)
                {
                    w1.Restart();
                    try
                    {
                        count += LCDMboard1SerialPort.Read(array, count, array.Length - count);
                        w1.Stop();
                        if (count >= 10)
                        {
                            break;
                        }
                    }
                    catch(TimeoutException)
                    {
                        break;
                    }
                }
                Return = array.Take(count).ToArray();
                w1.Stop();
            }
            return Return;
        }
        /// <summary>
        /// Returns false without writing when the port is null or closed, so nothing is sent before
        /// OpenCom succeeds.
        /// </summary>
        private bool WriteData(byte[] data)
        {
            if (LCDMboard1SerialPort != null && LCDMboard1SerialPort.IsOpen)
            {
                return WriteDataByCOM(data);
            }
             return false;
        }
        private bool WriteDataByCOM(byte[] data)
        {
            try
            {
                if (LCDMboard1SerialPort != null && LCDMboard1SerialPort.IsOpen)
                {
                    LCDMboard1SerialPort.Write(data, 0, data.Count());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.TimeoutException)
            {
                // A write that exceeds the 1000 ms timeout is logged and reported as false. Any
                // other exception returns false without logging.
                logFun?.Invoke("写入USB超时");
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
