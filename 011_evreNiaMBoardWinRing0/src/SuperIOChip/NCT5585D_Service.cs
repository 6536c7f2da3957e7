/*
 * Connects the Colorful_SuperIO fan interface to a NuvotonCore set up for the NCT5585D family,
 * which has four fans. Each fan name is looked up in _channelNames. Its position then selects the
 * control bank in _channelBanks and the RPM register in _rpmHighRegs, so all three tables must
 * keep the same length and order. The constructor creates and initializes the core, so every later
 * read or write uses an initialized core. Methods that take a fan name return early with no write,
 * a zero point or an empty list when the name is not in the table.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using evreNia.Contracts.MBFan;

namespace evreNia.MBoard.WinRing0.SuperIOChip
{
    /// <summary>
    /// NCT5585D / NCT5583D / NCT5582D / NCT5581D / NCT5572D
    /// 4 路风扇（SYSFan, CPUFan, AUXFan3, AUXFan4）
    /// </summary>
    public class NCT5585D_Service : Colorful_SuperIO
    {
        /// <summary>通道名称表</summary>
        private static readonly string[] _channelNames = new string[]
        {
            SuperIO_NCT5585D.SYSFan,
            SuperIO_NCT5585D.CPUFan,
            SuperIO_NCT5585D.AUXFan3,
            SuperIO_NCT5585D.AUXFan4,
        };

        /// <summary>
        /// Control bank for each channel, in _channelNames order; for example AUXFan3 sits at
        /// position 2 and uses bank 0x0A.
        /// </summary>
        private static readonly int[] _channelBanks   = { 0x01, 0x02, 0x0A, 0x0B };
        /// <summary>RPM 寄存器地址（与上面一一对应）</summary>
        private static readonly int[] _rpmHighRegs = { 0xC0, 0xC2, 0xCA, 0xCE };

        private readonly NuvotonCore _core;

        /// <param name="_ols">Ols 引用</param>
        /// <param name="detail">保存的 SIO 设置，可为 null</param>
        public NCT5585D_Service(Ols _ols, MbSioDetailInfo detail = null)
            : base(_ols, null)
        {
            // Initialize runs right away, so the service is ready as soon as the constructor
            // returns.
            _core = new NuvotonCore(_ols, SioVariant.NCT5585D, detail);
            _core.Initialize();
        }

        /// <summary>
        /// Linear search using string equality, which is ordinal and case-sensitive;
        /// SuperIO_NCT5585D.AUXFan4 gives 0x0B, and a name not in the table gives -1.
        /// </summary>
        private int GetBank(string fanName)
        {
            for (int i = 0; i < _channelNames.Length; i++)
                if (_channelNames[i] == fanName)
                    return _channelBanks[i];
            return -1;
        }

        /// <summary>
        /// Returns the channel's position in _channelNames, which is the index passed to the core;
        /// SYSFan gives 0, AUXFan4 gives 3, and an unknown name gives -1.
        /// </summary>
        private int GetIndex(string fanName)
        {
            for (int i = 0; i < _channelNames.Length; i++)
                if (_channelNames[i] == fanName)
                    return i;
            return -1;
        }

        // =========================================================================
        // Colorful_SuperIO 重写
        // =========================================================================

        /// <summary>获取所有风扇 RPM</summary>
        public override List<MBoardDataModel> GetFan()
        {
            // Every read passes bank 0 with that channel's RPM register. This list puts CPUFan
            // before SYSFan, unlike GetFanRPM, so callers that read results by position get a
            // different order here.
            var rv = new List<MBoardDataModel>();
            rv.Add(new MBoardDataModel { Name = SuperIO_NCT5585D.CPUFan,  Data = _core.GetFanRpm(0, _rpmHighRegs[1]).ToString() });
            rv.Add(new MBoardDataModel { Name = SuperIO_NCT5585D.SYSFan,  Data = _core.GetFanRpm(0, _rpmHighRegs[0]).ToString() });
            rv.Add(new MBoardDataModel { Name = SuperIO_NCT5585D.AUXFan3, Data = _core.GetFanRpm(0, _rpmHighRegs[2]).ToString() });
            rv.Add(new MBoardDataModel { Name = SuperIO_NCT5585D.AUXFan4, Data = _core.GetFanRpm(0, _rpmHighRegs[3]).ToString() });
            return rv;
        }

        public override List<MBoardDataModel> GetFanRPM()
        {
            var rv = new List<MBoardDataModel>();
            // Same four reads as GetFan, but in table order: SYSFan, CPUFan, AUXFan3, AUXFan4.
            rv.Add(new MBoardDataModel { Name = SuperIO_NCT5585D.SYSFan,  Data = _core.GetFanRpm(0, _rpmHighRegs[0]).ToString() });
            rv.Add(new MBoardDataModel { Name = SuperIO_NCT5585D.CPUFan,  Data = _core.GetFanRpm(0, _rpmHighRegs[1]).ToString() });
            rv.Add(new MBoardDataModel { Name = SuperIO_NCT5585D.AUXFan3, Data = _core.GetFanRpm(0, _rpmHighRegs[2]).ToString() });
            rv.Add(new MBoardDataModel { Name = SuperIO_NCT5585D.AUXFan4, Data = _core.GetFanRpm(0, _rpmHighRegs[3]).ToString() });
            return rv;
        }

        public override void SetFanSpeed(string superIOFanType, uint num)
        {
            int bank  = GetBank(superIOFanType);
            int index = GetIndex(superIOFanType);
            // Only bank is checked, since index comes from the same table and is valid whenever
            // bank is.
            if (bank < 0) return;

            Thread.Sleep(1);
            // The cast keeps only the low 8 bits, so 0–255 pass unchanged while 300 becomes 44.
            _core.SetFanSpeed(bank, index, (byte)num);
        }

        public override void SetSMARTFan(string superIOFanType, List<evreNia.Contracts.MBFan.Point> list = null)
        {
            int bank = GetBank(superIOFanType);
            // Returns without writing when the name is unknown, the list is null, or it has fewer
            // than four points; longer lists are passed on whole.
            if (bank < 0 || list == null || list.Count < 4) return;

            Thread.Sleep(1);
            var pts = new List<SioSmartFanPoint>();
            // Each Point is turned into a SioSmartFanPoint from its X and then its Y, keeping the
            // caller's order.
            foreach (var p in list) pts.Add(new SioSmartFanPoint(p.X, p.Y));
            _core.SetSmartFanPoints(bank, pts);
        }

        public override Point GetSMARTFanPointCurrent(string superIOFanType)
        {
            int bank = GetBank(superIOFanType);
            // An unknown name returns (0,0), so a zero point can also mean the name was not found.
            if (bank < 0) return new Point(0, 0);

            var p = _core.GetSmartFanPointCurrent(bank, superIOFanType);
            return new Point(p.Temp, p.Pwm);
        }

        public override List<Point> GetSMARTFanPointList(string superIOFanType)
        {
            int bank = GetBank(superIOFanType);
            var fanTable = new List<Point>();
            // An unknown name returns an empty list, never null.
            if (bank < 0) return fanTable;

            var pts = _core.GetSmartFanPoints(bank);
            // Temp becomes X and Pwm becomes Y for each point the core returns.
            foreach (var p in pts) fanTable.Add(new Point(p.Temp, p.Pwm));
            return fanTable;
        }
    }
}
