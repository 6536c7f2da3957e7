/*
 * Connects the Colorful_SuperIO fan interface to a NuvotonCore set up for the NCT6796D-S with
 * seven fans. Each fan name's position in _channelNames picks its bank and its RPM register, so
 * the three tables must have equal length and matching order. The constructor initializes the
 * core. GetFan reads every channel in table order, and GetFanRPM returns the same result. Set and
 * get methods for speed and smart-fan curves map the name to a bank and then call the core,
 * returning early with no write or an empty result when the name is unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evreNia.Contracts.MBFan;
using evreNia.MBoard.WinRing0.SuperIOChip;

namespace evreNia.MBoard.WinRing0.SuperIOChip
{
    /// <summary>
    /// NCT6796D-S
    /// 7 路风扇：SYSFan, CPUFan, AUXFan0, AUXFan1, AUXFan2, AUXFan3, AUXFan4
    /// 注意：NCT6796 的 CPUFan 在 bank 2（Fan2）
    /// </summary>
    public class NCT6796DS_Service : Colorful_SuperIO
    {
        /// <summary>
        /// Seven entries; every other table here is indexed by position in this one.
        /// </summary>
        private static readonly string[] _channelNames = new string[]
        {
            SuperIO_NCT6796DS.SYSFan,
            SuperIO_NCT6796DS.CPUFan,
            SuperIO_NCT6796DS.AUXFan0,
            SuperIO_NCT6796DS.AUXFan1,
            SuperIO_NCT6796DS.AUXFan2,
            SuperIO_NCT6796DS.AUXFan3,
            SuperIO_NCT6796DS.AUXFan4,
        };

        // NCT6796：CPUFan 在 bank 2，SYSFan 在 bank 1
        // SYSFan, CPUFan, AUXFan0, AUXFan1, AUXFan2, AUXFan3, AUXFan4
        private static readonly int[] _channelBanks   = { 0x01, 0x02, 0x03, 0x08, 0x09, 0x0A, 0x0B };
        // RPM 寄存器
        private static readonly int[] _rpmHighRegs = { 0xB0, 0xB2, 0xB4, 0xB6, 0xB8, 0xBA, 0xCC };

        private readonly NuvotonCore _core;

        public NCT6796DS_Service(Ols _ols, MbSioDetailInfo detail = null)
            : base(_ols, null)
        {
            // The core is built and initialized here, before any read or write.
            _core = new NuvotonCore(_ols, SioVariant.NCT6796DS, detail);
            _core.Initialize();
        }

        /// <summary>
        /// Returns the bank for a matching name, for example AUXFan2 → 0x09; returns -1 when
        /// nothing matches, with case-sensitive ordinal comparison.
        /// </summary>
        private int GetBank(string fanName)
        {
            for (int i = 0; i < _channelNames.Length; i++)
                if (_channelNames[i] == fanName) return _channelBanks[i];
            return -1;
        }

        /// <summary>
        /// Channel position for the core: SYSFan is 0, AUXFan4 is 6, and a miss gives -1.
        /// </summary>
        private int GetIndex(string fanName)
        {
            for (int i = 0; i < _channelNames.Length; i++)
                if (_channelNames[i] == fanName) return i;
            return -1;
        }

        // =========================================================================
        // Colorful_SuperIO 重写
        // =========================================================================

        public override List<MBoardDataModel> GetFan()
        {
            var rv = new List<MBoardDataModel>();
            // One read per channel at bank 0, so the result has seven entries named after the
            // table.
            for (int i = 0; i < _channelNames.Length; i++)
            {
                rv.Add(new MBoardDataModel
                {
                    Name = _channelNames[i],
                    Data = _core.GetFanRpm(0, _rpmHighRegs[i]).ToString()
                });
            }
            return rv;
        }

        /// <summary>
        /// Returns the same content as GetFan.
        /// </summary>
        public override List<MBoardDataModel> GetFanRPM() => GetFan();

        public override void SetFanSpeed(string superIOFanType, uint num)
        {
            int bank  = GetBank(superIOFanType);
            int index = GetIndex(superIOFanType);
            // Only bank needs checking, since both lookups use the same table.
            if (bank < 0) return;

            System.Threading.Thread.Sleep(1);
            // The byte cast drops the high bits of num; for example 260 becomes 4.
            _core.SetFanSpeed(bank, index, (byte)num);
        }

        public override void SetSMARTFan(string superIOFanType, List<evreNia.Contracts.MBFan.Point> list = null)
        {
            int bank = GetBank(superIOFanType);
            // A null list, fewer than four points, or an unknown name means nothing is written.
            if (bank < 0 || list == null || list.Count < 4) return;

            System.Threading.Thread.Sleep(1);
            var pts = new List<SioSmartFanPoint>();
            // X then Y of each Point go into a SioSmartFanPoint, in list order.
            foreach (var p in list) pts.Add(new SioSmartFanPoint(p.X, p.Y));
            _core.SetSmartFanPoints(bank, pts);
        }

        public override Point GetSMARTFanPointCurrent(string superIOFanType)
        {
            int bank = GetBank(superIOFanType);
            // Unknown names give (0,0) instead of an exception.
            if (bank < 0) return new Point(0, 0);

            var p = _core.GetSmartFanPointCurrent(bank, superIOFanType);
            return new Point(p.Temp, p.Pwm);
        }

        public override List<Point> GetSMARTFanPointList(string superIOFanType)
        {
            int bank = GetBank(superIOFanType);
            var fanTable = new List<Point>();
            // An empty list, not null, signals an unknown name.
            if (bank < 0) return fanTable;

            var pts = _core.GetSmartFanPoints(bank);
            foreach (var p in pts) fanTable.Add(new Point(p.Temp, p.Pwm));
            return fanTable;
        }
    }
}
