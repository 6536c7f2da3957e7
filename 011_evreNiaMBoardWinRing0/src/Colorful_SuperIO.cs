using System.Collections.Generic;
using System.Threading;
using evreNia.Contracts.MBFan;

namespace evreNia.MBoard.WinRing0
{
    public enum SuperIOFanType
    {
        SYSFan,
        CPUFan,
        AUXFan3,
        AUXFan4,
    }

    /// <summary>
    /// Base of the Super I/O fan chips: the shared port driver, the ISA bus mutex other monitoring
    /// tools also take, and banked access to the hardware monitor registers.
    /// </summary>
    public abstract class Colorful_SuperIO
    {
        public static Ols ols;
        /// <summary>Bank select register of the hardware monitor.</summary>
        public static int RegisterPort = 0x4E;
        public static Mutex loclMutex;

        /// <summary>Index/data ports of the hardware monitor: base address + 5 and + 6, set from the chip by NuvotonCore.</summary>
        protected internal static ushort HWM_INDEX_PORT = 0x295;
        protected internal static ushort HWM_DATA_PORT = 0x296;

        protected Colorful_SuperIO(Ols _ols, object settings = null)
        {
            ols = _ols;
        }

        public static bool WaitIsaBusMutex(int ms)
        {
            if (loclMutex == null)
            {
                loclMutex = new Mutex(false, "Global\\Access_ISABUS.HTP.Method");
            }
            try
            {
                return loclMutex.WaitOne(ms);
            }
            catch (AbandonedMutexException)
            {
                return true;
            }
        }

        /// <summary>Reads one hardware monitor register of a bank; the caller holds the ISA bus mutex.</summary>
        protected internal static void GetValueWithIO(int bank, int reg, out int value)
        {
            ols.WriteIoPortByte(HWM_INDEX_PORT, (byte)RegisterPort);
            ols.WriteIoPortByte(HWM_DATA_PORT, (byte)bank);
            ols.WriteIoPortByte(HWM_INDEX_PORT, (byte)reg);
            value = ols.ReadIoPortByte(HWM_DATA_PORT);
        }

        /// <summary>Degrees Celsius held as a signed byte.</summary>
        protected string GetTemp(int bank, int reg)
        {
            GetValueWithIO(bank, reg, out int value);
            return ((sbyte)value).ToString();
        }

        /// <summary>Fan speed in RPM from a high/low register pair of bank 4.</summary>
        protected string GetFanRpm(int reg)
        {
            GetValueWithIO(4, reg, out int high);
            GetValueWithIO(4, reg + 1, out int low);
            return ((high << 8) | low).ToString();
        }

        /// <summary>The system and CPU temperature inputs.</summary>
        public virtual List<MBoardDataModel> GetTemp()
        {
            if (!WaitIsaBusMutex(10))
            {
                return null;
            }
            var list = new List<MBoardDataModel>
            {
                new MBoardDataModel { Name = "主板温度", Data = GetTemp(0, 0x27) },
                new MBoardDataModel { Name = "CPU温度", Data = GetTemp(1, 0x50) },
            };
            loclMutex.ReleaseMutex();
            return list;
        }

        public virtual List<MBoardDataModel> GetFan() => new List<MBoardDataModel>();

        public virtual List<MBoardDataModel> GetFanMode() => new List<MBoardDataModel>();

        public virtual List<MBoardDataModel> GetFanRPM() => new List<MBoardDataModel>();

        public virtual void SetFanSpeed(string superIOFanType, uint num)
        {
        }

        public virtual void SetSMARTFan(string superIOFanType, List<Point> list = null)
        {
        }

        public virtual Point GetSMARTFanPointCurrent(string superIOFanType) => new Point(0, 0);

        public virtual List<Point> GetSMARTFanPointList(string superIOFanType) => new List<Point>();
    }
}
