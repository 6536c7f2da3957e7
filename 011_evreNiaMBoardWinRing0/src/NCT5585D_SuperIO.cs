/*
 * Reads temperatures, fan speeds and fan-control settings from the hardware-monitor chip, and
 * writes either a fixed manual duty or a four-point SMART curve to one fan. All of this goes
 * through byte reads and writes on an index/data port pair via the inherited ols object. Each
 * overriding method first calls the shared WaitIsaBusMutex(10), returns null, nothing or a (0, 0)
 * point if that fails, and releases loclMutex before its normal return. Registers are banked: the
 * fans use banks 0x02 (CPUFan), 0x01 (SYSFan), 0x0a (AUXFan3) and 0x0b (AUXFan4), each holding a
 * mode byte at 0x02, a duty byte at 0x09 and curve points at 0x21–0x24 and 0x27–0x2a, while speed
 * counts sit in bank 0x04.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using evreNia.Contracts.MBFan;

namespace evreNia.MBoard.WinRing0
{
    /// <summary>
    /// Adds no fields; ols, RegisterPort and loclMutex are reached as static members of
    /// Colorful_SuperIO, so the selected bank and the mutex are shared by every caller of these
    /// methods.
    /// </summary>
    public class NCT5585D_SuperIO : Colorful_SuperIO
    {
        public NCT5585D_SuperIO(Ols _ols) : base(_ols) { }

        /// <summary>
        /// Returns board temperature from GetTemp(0, 0x27) and CPU temperature from GetTemp(1,
        /// 0x50), with the Chinese display labels, or null without touching the chip if the mutex
        /// wait fails.
        /// </summary>
        public override List<MBoardDataModel> GetTemp()
        {
            if (Colorful_SuperIO.WaitIsaBusMutex(10) == false)
            {
                return null;
            }
            var list = new List<MBoardDataModel>
            {
                //主板温度
                new MBoardDataModel
                {
                    Name = "主板温度",
                    Data = GetTemp(0, 0x27),
                },
                //CPU温度
                new MBoardDataModel
                {
                    Name = "CPU温度",
                    Data = GetTemp(1, 0x50),
                },
            };
            Colorful_SuperIO.loclMutex?.ReleaseMutex();
            return list;



        }
        /// <summary>
        /// Reads four speeds through GetFanRpm, passing the registers that GetFanRPM uses as high
        /// bytes: 0xc2 CPUFan, 0xc0 SYSFan, 0xca AUXFan3, 0xce AUXFan4. Returns null if the mutex
        /// wait fails.
        /// </summary>
        public override List<MBoardDataModel> GetFan()
        {
            if (Colorful_SuperIO.WaitIsaBusMutex(10) == false)
            {
                return null;
            }
            var list = new List<MBoardDataModel>
            {
                new MBoardDataModel
                {
                    Name = "CPUFan",
                    Data = GetFanRpm(0xc2),
                },
                new MBoardDataModel
                {
                    Name = "SYSFan",
                    Data = GetFanRpm(0xc0),
                },
                 new MBoardDataModel
                {
                    Name = "AUXFan3",
                    Data = GetFanRpm(0xca),
                },
                  new MBoardDataModel
                {
                    Name = "AUXFan4",
                    Data = GetFanRpm(0xce),
                },
            };
            Colorful_SuperIO.loclMutex?.ReleaseMutex();
            return list;

        }

        /// <summary>
        /// Puts one fan into manual mode: after its bank is selected, register 0x02 gets 0x00,
        /// which GetFanMode reports as Manual, and register 0x09 gets num. num is a raw 0–255 duty,
        /// not a percent; GetSMARTFanPointCurrent reads 128 back as 50. The byte cast keeps only
        /// the low eight bits, so 300 becomes 44.
        /// </summary>
        public override void SetFanSpeed(string superIOFanType, uint num)
        {
            Thread.Sleep(1);
            if (Colorful_SuperIO.WaitIsaBusMutex(10) == false)//探测是否被别的锁占用
            {
                return;
            }
            // Names are compared case-sensitively. A name matching none of the four selects no
            // bank, so the 0x02 and 0x09 writes below go to whichever bank was selected last.
            if (superIOFanType == "CPUFan")
            {
                int bank = 0x02;
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, (byte)Colorful_SuperIO.RegisterPort);
                // Bank select: RegisterPort goes to the index port, then the data port gets the
                // byte read back from the index port with its low four bits replaced by the bank
                // number. Every bank used here fits in four bits.
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, (byte)((Colorful_SuperIO.ols.ReadIoPortByte(HWM_INDEX_PORT) & 0xF0) | bank));
            }
            else if (superIOFanType == "SYSFan")
            {

                int bank = 0x01;
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, (byte)Colorful_SuperIO.RegisterPort);
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, (byte)((Colorful_SuperIO.ols.ReadIoPortByte(HWM_INDEX_PORT) & 0xF0) | bank));
            }
            else if (superIOFanType == "AUXFan3")
            {

                int bank = 0x0a;
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, (byte)Colorful_SuperIO.RegisterPort);
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, (byte)((Colorful_SuperIO.ols.ReadIoPortByte(HWM_INDEX_PORT) & 0xF0) | bank));
            }
            else if (superIOFanType == "AUXFan4")
            {


                int bank = 0x0b;
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, (byte)Colorful_SuperIO.RegisterPort);
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, (byte)((Colorful_SuperIO.ols.ReadIoPortByte(HWM_INDEX_PORT) & 0xF0) | bank));
            }

            // These writes must follow the bank select, since registers 0x02 and 0x09 exist once
            // per fan bank.
            Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, 0x02);
            Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, 0x00);

            Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, 0x09);
            Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, (byte)num);

            Colorful_SuperIO.loclMutex?.ReleaseMutex();
        }



        /// <summary>
        /// Switches one fan to SMART mode. The bank is selected as in SetFanSpeed. Only when list
        /// is non-null and the name matched does it write 0x63 to register 0x35 and 0x40 to mode
        /// byte 0x02, whose upper nibble 4 GetFanMode reports as SMART. The curve points are
        /// written only when there are exactly four. With any other count the fan is still switched
        /// to SMART and keeps its previous curve registers.
        /// </summary>
        public override void SetSMARTFan(string superIOFanType, List<Point> list = null)
        {
            Thread.Sleep(1);
            if (Colorful_SuperIO.WaitIsaBusMutex(10) == false)//探测是否被别的锁占用
            {
                return;
            }
            bool haveFan = false;
            if (superIOFanType == "CPUFan")
            {
                int bank = 0x02;
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, (byte)Colorful_SuperIO.RegisterPort);
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, (byte)((Colorful_SuperIO.ols.ReadIoPortByte(HWM_INDEX_PORT) & 0xF0) | bank));
                haveFan = true;
            }
            else if (superIOFanType == SuperIOFanType.SYSFan.ToString())
            {

                int bank = 0x01;
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, (byte)Colorful_SuperIO.RegisterPort);
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, (byte)((Colorful_SuperIO.ols.ReadIoPortByte(HWM_INDEX_PORT) & 0xF0) | bank));
                haveFan = true;
            }
            else if (superIOFanType == SuperIOFanType.AUXFan3.ToString())
            {

                int bank = 0x0a;
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, (byte)Colorful_SuperIO.RegisterPort);
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, (byte)((Colorful_SuperIO.ols.ReadIoPortByte(HWM_INDEX_PORT) & 0xF0) | bank));
                haveFan = true;
            }
            else if (superIOFanType == SuperIOFanType.AUXFan4.ToString())
            {


                int bank = 0x0b;
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, (byte)Colorful_SuperIO.RegisterPort);
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, (byte)((Colorful_SuperIO.ols.ReadIoPortByte(HWM_INDEX_PORT) & 0xF0) | bank));
                haveFan = true;
            }


            if ((list != null) & haveFan)
            {
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, 0x35);
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, 0x63);

                Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, 0x02);
                Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, 0x40);
                // ToList copies the sequence, so the count check and indexing below use that copy.
                var points = list.ToList<Point>();
                if (points.Count == 4)
                {
                    // The X of each point, in list order, goes to 0x21–0x24 with a plain byte
                    // cast.
                    Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, 0x21);
                    Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, (byte)(points[0]).X);

                    Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, 0x22);
                    Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, (byte)(points[1]).X);

                    Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, 0x23);
                    Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, (byte)(points[2]).X);

                    Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, 0x24);
                    Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, (byte)(points[3]).X);

                    Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, 0x27);
                    // Y is treated as a percent, scaled to 0–255 and rounded up: Y = 50 gives
                    // 127.5, written as 128, and Y = 100 gives 255. GetSMARTFanPointList reads
                    // these registers back without undoing the scaling.
                    Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, (byte)Math.Ceiling(points[0].Y * 2.55));
                    Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, 0x28);
                    Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, (byte)Math.Ceiling(points[1].Y * 2.55));
                    Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, 0x29);
                    Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, (byte)Math.Ceiling(points[2].Y * 2.55));
                    Colorful_SuperIO.ols.WriteIoPortByte(HWM_INDEX_PORT, 0x2a);
                    Colorful_SuperIO.ols.WriteIoPortByte(HWM_DATA_PORT, (byte)Math.Ceiling(points[3].Y * 2.55));

                }
            }
            Colorful_SuperIO.loclMutex?.ReleaseMutex();
        }
        /// <summary>
        /// Reads the four curve points of one fan from the registers SetSMARTFan writes, pairing
        /// 0x21 with 0x27, 0x22 with 0x28 and so on. Values are returned as read, so a point
        /// written with Y = 50 comes back with Y = 128. An unrecognised name gives an empty list,
        /// and a failed mutex wait gives null.
        /// </summary>
        public override List<Point> GetSMARTFanPointList(string superIOFanType)
        {
            if (Colorful_SuperIO.WaitIsaBusMutex(10) == false)//探测是否被别的锁占用
            {
                return null;
            }
            // 0x87 is written twice to port 0x2E before any register is read; no other method in
            // this class writes this port.
            Colorful_SuperIO.ols.WriteIoPortByte(0x2e, 0x87);
            Colorful_SuperIO.ols.WriteIoPortByte(0x2e, 0x87);

            var tmps = new List<Point>();
            if (superIOFanType == "CPUFan")
            {
                int tmp, tmp2 = 0;
                // tmp and tmp2 are reused for each pair. Each Point is built from their values at
                // that moment, so later reads do not alter earlier points.
                GetValueWithIO(0x02, 0x21, out tmp);
                GetValueWithIO(0x02, 0x27, out tmp2);
                tmps.Add(new Point(tmp, tmp2));
                GetValueWithIO(0x02, 0x22, out tmp);
                GetValueWithIO(0x02, 0x28, out tmp2);
                tmps.Add(new Point(tmp, tmp2));
                GetValueWithIO(0x02, 0x23, out tmp);
                GetValueWithIO(0x02, 0x29, out tmp2);
                tmps.Add(new Point(tmp, tmp2));
                GetValueWithIO(0x02, 0x24, out tmp);
                GetValueWithIO(0x02, 0x2a, out tmp2);
                tmps.Add(new Point(tmp, tmp2));
            }
            else if (superIOFanType == SuperIOFanType.SYSFan.ToString())
            {
                int tmp, tmp2 = 0;
                GetValueWithIO(0x01, 0x21, out tmp);
                GetValueWithIO(0x01, 0x27, out tmp2);
                tmps.Add(new Point(tmp, tmp2));
                GetValueWithIO(0x01, 0x22, out tmp);
                GetValueWithIO(0x01, 0x28, out tmp2);
                tmps.Add(new Point(tmp, tmp2));
                GetValueWithIO(0x01, 0x23, out tmp);
                GetValueWithIO(0x01, 0x29, out tmp2);
                tmps.Add(new Point(tmp, tmp2));
                GetValueWithIO(0x01, 0x24, out tmp);
                GetValueWithIO(0x01, 0x2a, out tmp2);
                tmps.Add(new Point(tmp, tmp2));
            }
            else if (superIOFanType == SuperIOFanType.AUXFan3.ToString())
            {
                int tmp, tmp2 = 0;
                GetValueWithIO(0x0a, 0x21, out tmp);
                GetValueWithIO(0x0a, 0x27, out tmp2);
                tmps.Add(new Point(tmp, tmp2));
                GetValueWithIO(0x0a, 0x22, out tmp);
                GetValueWithIO(0x0a, 0x28, out tmp2);
                tmps.Add(new Point(tmp, tmp2));
                GetValueWithIO(0x0a, 0x23, out tmp);
                GetValueWithIO(0x0a, 0x29, out tmp2);
                tmps.Add(new Point(tmp, tmp2));
                GetValueWithIO(0x0a, 0x24, out tmp);
                GetValueWithIO(0x0a, 0x2a, out tmp2);
                tmps.Add(new Point(tmp, tmp2));
            }
            else if (superIOFanType == SuperIOFanType.AUXFan4.ToString())
            {
                int tmp, tmp2 = 0;
                GetValueWithIO(0x0b, 0x21, out tmp);
                GetValueWithIO(0x0b, 0x27, out tmp2);
                tmps.Add(new Point(tmp, tmp2));
                GetValueWithIO(0x0b, 0x22, out tmp);
                GetValueWithIO(0x0b, 0x28, out tmp2);
                tmps.Add(new Point(tmp, tmp2));
                GetValueWithIO(0x0b, 0x23, out tmp);
                GetValueWithIO(0x0b, 0x29, out tmp2);
                tmps.Add(new Point(tmp, tmp2));
                GetValueWithIO(0x0b, 0x24, out tmp);
                GetValueWithIO(0x0b, 0x2a, out tmp2);
                tmps.Add(new Point(tmp, tmp2));
            }

            Colorful_SuperIO.loclMutex?.ReleaseMutex();
            return tmps;
        }
        /// <summary>
        /// Reports where one fan currently sits on its curve. Y is the duty byte at 0x09 of the
        /// fan's bank, expressed as a rounded percent. X is GetTemp(1, 0x50), the same CPU reading
        /// GetTemp() labels, for all four fans. A failed mutex wait returns (0, 0) rather than
        /// null, and an unrecognised name returns the point from new Point() unchanged.
        /// </summary>
        public override Point GetSMARTFanPointCurrent(string superIOFanType)
        {
            if (Colorful_SuperIO.WaitIsaBusMutex(10) == false)//探测是否被别的锁占用
            {
                return new Point(0, 0);
            }
            var tmps = new Point();
            if (superIOFanType == "CPUFan")
            {
                int tmp = 0;
                GetValueWithIO(0x02, 0x09, out tmp);
                // Example: a duty byte of 128 gives 128 / 255 * 100 = 50.196, rounded to 50, and
                // 255 gives 100.
                tmps.Y = Convert.ToInt32(Math.Round((Convert.ToDouble(tmp) / 255) * 100, 0));
                tmps.X = Convert.ToInt32(GetTemp(1, 0x50));
            }
            else if (superIOFanType == SuperIOFanType.SYSFan.ToString())
            {
                int tmp = 0;
                GetValueWithIO(0x01, 0x09, out tmp);
                tmps.Y = Convert.ToInt32(Math.Round((Convert.ToDouble(tmp) / 255) * 100, 0));
                tmps.X = Convert.ToInt32(GetTemp(1, 0x50));

            }
            else if (superIOFanType == SuperIOFanType.AUXFan3.ToString())
            {
                int tmp = 0;
                GetValueWithIO(0x0a, 0x09, out tmp);
                tmps.Y = Convert.ToInt32(Math.Round((Convert.ToDouble(tmp) / 255) * 100, 0));
                tmps.X = Convert.ToInt32(GetTemp(1, 0x50));
            }
            else if (superIOFanType == SuperIOFanType.AUXFan4.ToString())
            {
                int tmp = 0;
                GetValueWithIO(0x0b, 0x09, out tmp);
                tmps.Y = Convert.ToInt32(Math.Round((Convert.ToDouble(tmp) / 255) * 100, 0));
                tmps.X = Convert.ToInt32(GetTemp(1, 0x50));
            }
            Colorful_SuperIO.loclMutex?.ReleaseMutex();
            return tmps;
        }


        /// <summary>
        /// Builds four 16-bit counts from bank 0x04. Each one joins a high-byte register with the
        /// next register as its low byte: C0/C1 SYSFan, C2/C3 CPUFan, CA/CB AUXFan3, CE/CF AUXFan4.
        /// SYSFan comes first here, unlike GetFan. Returns null if the mutex wait fails.
        /// </summary>
        public override List<MBoardDataModel> GetFanRPM()
        {
            if (Colorful_SuperIO.WaitIsaBusMutex(10) == false)//探测是否被别的锁占用
            {
                return null;
            }
            var tmps = new List<MBoardDataModel>();
            //风扇 RPM

            int tmp_0x00C0, tmp_0x00C1, tmp_0x00C2, tmp_0x00C3;
            int _sysfan1 = 0x00;
            int _cpufan = 0x00;
            int _sysfan2 = 0x00;
            int _sysfan3 = 0x00;
            int _sysfan4 = 0x00;
            int _sysfan5 = 0x00;
            GetValueWithIO(0x04, 0x00C0, out tmp_0x00C0);
            GetValueWithIO(0x04, 0x00C1, out tmp_0x00C1);
            GetValueWithIO(0x04, 0x00C2, out tmp_0x00C2);
            GetValueWithIO(0x04, 0x00C3, out tmp_0x00C3);

            // _sysfan3 and _sysfan5 only hold low bytes. _sysfan2 and _sysfan4 hold the high bytes
            // first and the combined counts afterwards.
            GetValueWithIO(0x04, 0x00CA, out _sysfan2);
            GetValueWithIO(0x04, 0x00CB, out _sysfan3);
            GetValueWithIO(0x04, 0x00CE, out _sysfan4);
            GetValueWithIO(0x04, 0x00CF, out _sysfan5);

            // Example: a high byte of 0x03 and a low byte of 0xE8 give 0x03E8 = 1000.
            _sysfan1 = (tmp_0x00C0 << 8);
            _sysfan1 |= tmp_0x00C1;

            _cpufan = (tmp_0x00C2 << 8);
            _cpufan |= tmp_0x00C3;

            _sysfan2 = (_sysfan2 << 8);
            _sysfan2 |= _sysfan3;

            _sysfan4 = (_sysfan4 << 8);
            _sysfan4 |= _sysfan5;
            tmps.Add(new MBoardDataModel() { Name = "SYSFan", Data = _sysfan1.ToString() });
            tmps.Add(new MBoardDataModel() { Name = "CPUFan", Data = _cpufan.ToString() });
            tmps.Add(new MBoardDataModel() { Name = "AUXFan3", Data = _sysfan2.ToString() });
            tmps.Add(new MBoardDataModel() { Name = "AUXFan4", Data = _sysfan4.ToString() });

            Colorful_SuperIO.loclMutex?.ReleaseMutex();
            return tmps;
        }

        /// <summary>
        /// Reads mode byte 0x02 of each fan bank and decodes its upper nibble, the field that
        /// SetFanSpeed sets to 0 and SetSMARTFan sets to 4. Returns null if the mutex wait fails.
        /// </summary>
        public override List<MBoardDataModel> GetFanMode()
        {
            if (Colorful_SuperIO.WaitIsaBusMutex(10) == false)//探测是否被别的锁占用
            {
                return null;
            }
            var tmps = new List<MBoardDataModel>();
            int mode;
            GetValueWithIO(0x01, 0x02, out mode);
            tmps.Add(new MBoardDataModel() { Name = "SYSFan", Data = GetFanMode(mode >> 4) });
            GetValueWithIO(0x02, 0x02, out mode);
            tmps.Add(new MBoardDataModel() { Name = "CPUFan", Data = GetFanMode(mode >> 4) });
            GetValueWithIO(0x0a, 0x02, out mode);
            tmps.Add(new MBoardDataModel() { Name = "AUXFan3", Data = GetFanMode(mode >> 4) });
            GetValueWithIO(0x0b, 0x02, out mode);
            tmps.Add(new MBoardDataModel() { Name = "AUXFan4", Data = GetFanMode(mode >> 4) });
            Colorful_SuperIO.loclMutex?.ReleaseMutex();
            return tmps;
        }

        /// <summary>
        /// Only nibbles 0 and 4 are named, matching the two values this class writes. Any other
        /// value, such as 3 from a mode byte of 0x30, falls through to the string "Unknow", which
        /// callers must match with that exact spelling.
        /// </summary>
        private string GetFanMode(int mode)
        {

            if (mode == 0)
            {
                return "Manual";
            }

            if (mode == 4)
            {
                return "SMART";
            }

            return "Unknow";
        }
    }
}
