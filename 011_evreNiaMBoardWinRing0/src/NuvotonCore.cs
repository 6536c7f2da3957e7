using System;
using System.Collections.Generic;
using evreNia.Contracts.MBFan;

namespace evreNia.MBoard.WinRing0
{
    public class SioSmartFanPoint
    {
        public SioSmartFanPoint(double temp, double pwm)
        {
            Temp = temp;
            Pwm = pwm;
        }

        public double Temp { get; set; }

        /// <summary>Duty in percent.</summary>
        public double Pwm { get; set; }
    }

    /// <summary>
    /// Register access shared by the table-driven Nuvoton chips. Each fan channel has its own bank:
    /// 0x02 mode (high nibble 0 manual, 4 SMART FAN IV), 0x09 manual duty, 0x21-0x24 curve
    /// temperatures, 0x27-0x2A curve duties, 0x35 critical temperature. Fan speeds are RPM words in
    /// bank 4.
    /// </summary>
    public class NuvotonCore
    {
        private const ushort ConfigIndexPort = 0x2E;
        private const ushort ConfigDataPort = 0x2F;
        private const int HwmLogicalDevice = 0x0B;
        private const int RpmBank = 4;
        private const int CurvePoints = 4;

        private readonly Ols _ols;
        private readonly MbSioDetailInfo _detail;

        public NuvotonCore(Ols ols, SioVariant variant, MbSioDetailInfo detail)
        {
            _ols = ols;
            _detail = detail;
        }

        /// <summary>Chip ID from the configuration space (registers 0x20, 0x21).</summary>
        public static int ReadChipId(Ols ols)
        {
            return (ReadConfig(ols, -1, 0x20) << 8) | ReadConfig(ols, -1, 0x21);
        }

        private static int ReadConfig(Ols ols, int logicalDevice, int reg)
        {
            ols.WriteIoPortByte(ConfigIndexPort, 0x87);
            ols.WriteIoPortByte(ConfigIndexPort, 0x87);
            if (logicalDevice >= 0)
            {
                ols.WriteIoPortByte(ConfigIndexPort, 0x07);
                ols.WriteIoPortByte(ConfigDataPort, (byte)logicalDevice);
            }
            ols.WriteIoPortByte(ConfigIndexPort, (byte)reg);
            int value = ols.ReadIoPortByte(ConfigDataPort);
            ols.WriteIoPortByte(ConfigIndexPort, 0xAA);
            return value;
        }

        /// <summary>Points the hardware monitor ports at the base address the chip reports.</summary>
        public void Initialize()
        {
            int address = (ReadConfig(_ols, HwmLogicalDevice, 0x60) << 8) | ReadConfig(_ols, HwmLogicalDevice, 0x61);
            Colorful_SuperIO.HWM_INDEX_PORT = (ushort)(address + 5);
            Colorful_SuperIO.HWM_DATA_PORT = (ushort)(address + 6);
        }

        private T Locked<T>(Func<T> access)
        {
            if (!Colorful_SuperIO.WaitIsaBusMutex(10))
            {
                return default;
            }
            try
            {
                return access();
            }
            finally
            {
                Colorful_SuperIO.loclMutex.ReleaseMutex();
            }
        }

        private int Read(int bank, int reg)
        {
            Colorful_SuperIO.GetValueWithIO(bank, reg, out int value);
            return value;
        }

        private void Write(int bank, int reg, int value)
        {
            _ols.WriteIoPortByte(Colorful_SuperIO.HWM_INDEX_PORT, (byte)Colorful_SuperIO.RegisterPort);
            _ols.WriteIoPortByte(Colorful_SuperIO.HWM_DATA_PORT, (byte)bank);
            _ols.WriteIoPortByte(Colorful_SuperIO.HWM_INDEX_PORT, (byte)reg);
            _ols.WriteIoPortByte(Colorful_SuperIO.HWM_DATA_PORT, (byte)value);
        }

        /// <summary>RPM from the high/low register pair at reg, in the fan bank plus bank.</summary>
        public int GetFanRpm(int bank, int reg)
        {
            return Locked(() => (Read(RpmBank + bank, reg) << 8) | Read(RpmBank + bank, reg + 1));
        }

        /// <summary>Fixed duty (0-255) in manual mode.</summary>
        public void SetFanSpeed(int bank, int index, byte duty)
        {
            Locked(() =>
            {
                Write(bank, 0x02, 0x00);
                Write(bank, 0x09, duty);
                return true;
            });
        }

        /// <summary>SMART FAN IV curve from the first four points, with the critical temperature at 99.</summary>
        public void SetSmartFanPoints(int bank, List<SioSmartFanPoint> points)
        {
            Locked(() =>
            {
                Write(bank, 0x35, 99);
                Write(bank, 0x02, 0x40);
                for (int i = 0; i < CurvePoints; i++)
                {
                    Write(bank, 0x21 + i, (int)points[i].Temp);
                    Write(bank, 0x27 + i, (int)Math.Ceiling(points[i].Pwm * 2.55));
                }
                return true;
            });
        }

        public List<SioSmartFanPoint> GetSmartFanPoints(int bank)
        {
            return Locked(() =>
            {
                var points = new List<SioSmartFanPoint>();
                for (int i = 0; i < CurvePoints; i++)
                {
                    points.Add(new SioSmartFanPoint(Read(bank, 0x21 + i), Math.Round(Read(bank, 0x27 + i) / 2.55)));
                }
                return points;
            });
        }

        /// <summary>
        /// The channel's duty now and the temperature it follows: the board's override for the fan
        /// when it has one (a low register adds half degrees), else the CPU input.
        /// </summary>
        public SioSmartFanPoint GetSmartFanPointCurrent(int bank, string fanName)
        {
            return Locked(() =>
            {
                ChannelTempOverride source = null;
                _detail?.ChannelTempOverrides?.TryGetValue(fanName, out source);
                double temp = source == null
                    ? (sbyte)Read(1, 0x50)
                    : (sbyte)Read(source.Bank, source.Register) + (source.RegisterLow.HasValue ? (Read(source.Bank, source.RegisterLow.Value) >> 7) * 0.5 : 0);
                return new SioSmartFanPoint(temp, Math.Round(Read(bank, 0x09) / 2.55));
            });
        }
    }
}
