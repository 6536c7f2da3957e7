/*
 * Connects the Colorful_SuperIO fan interface to a NuvotonCore set up for NCT6793D/NCT6795D chips
 * with six fans. A fan name's position in _channelNames selects both its bank and its RPM
 * register, so the three tables must stay aligned. GetFan walks the tables in order and GetFanRPM
 * returns the same list. Write methods convert the caller's values and pass them to the core,
 * returning early with no write for unknown names or short curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evreNia.Contracts.MBFan;
using evreNia.MBoard.WinRing0.SuperIOChip;

namespace evreNia.MBoard.WinRing0.SuperIOChip
{
    /// <summary>
    /// NCT6793D / NCT6795D
    /// 6 路风扇：SYSFan, CPUFan, AUXFan0, AUXFan1, AUXFan2, AUXFan3
    /// 注意：NCT6793 的 CPUFan 固定为 Fan2（bank 2）
    /// </summary>
    public class NCT6793D_Service : Colorful_SuperIO
    {
        /// <summary>
        /// This order fixes both the output order of GetFan and the channel index given to the
        /// core.
        /// </summary>
        private static readonly string[] _channelNames = new string[]
        {
            SuperIO_NCT6793D.SYSFan,
            SuperIO_NCT6793D.CPUFan,
            SuperIO_NCT6793D.AUXFan0,
            SuperIO_NCT6793D.AUXFan1,
            SuperIO_NCT6793D.AUXFan2,
            SuperIO_NCT6793D.AUXFan3,
        };

        // NCT6793/NCT6795：CPUFan 在 bank 2，SYSFan 在 bank 1
        private static readonly int[] _channelBanks   = { 0x01, 0x02, 0x03, 0x08, 0x09, 0x0A };
        /// <summary>
        /// Paired by position with the tables above; for example AUXFan1 at position 3 reads
        /// register 0xC6 and is controlled through bank 0x08.
        /// </summary>
        private static readonly int[] _rpmHighRegs = { 0xC0, 0xC2, 0xC4, 0xC6, 0xC8, 0xCA };

        private readonly NuvotonCore _core;

        public NCT6793D_Service(Ols _ols, MbSioDetailInfo detail = null)
            : base(_ols, null)
        {
            // The core is initialized before any fan call can run.
            _core = new NuvotonCore(_ols, SioVariant.NCT6793D, detail);
            _core.Initialize();
        }

        /// <summary>
        /// Returns -1 for names not in the table, using case-sensitive ordinal comparison.
        /// </summary>
        private int GetBank(string fanName)
        {
            for (int i = 0; i < _channelNames.Length; i++)
                if (_channelNames[i] == fanName) return _channelBanks[i];
            return -1;
        }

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
            // Reads each channel at bank 0 with its RPM register, so the output has six entries in
            // table order.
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
        /// Returns a freshly built list from GetFan, with identical content.
        /// </summary>
        public override List<MBoardDataModel> GetFanRPM() => GetFan();

        public override void SetFanSpeed(string superIOFanType, uint num)
        {
            int bank  = GetBank(superIOFanType);
            int index = GetIndex(superIOFanType);
            // Checking bank alone is enough, because index comes from the same table.
            if (bank < 0) return;

            System.Threading.Thread.Sleep(1);
            // Only the low byte of num is used, so 256 would become 0.
            _core.SetFanSpeed(bank, index, (byte)num);
        }

        public override void SetSMARTFan(string superIOFanType, List<evreNia.Contracts.MBFan.Point> list = null)
        {
            int bank = GetBank(superIOFanType);
            // Unknown names, a null list or fewer than four points make this return without
            // touching the chip.
            if (bank < 0 || list == null || list.Count < 4) return;

            System.Threading.Thread.Sleep(1);
            var pts = new List<SioSmartFanPoint>();
            foreach (var p in list) pts.Add(new SioSmartFanPoint(p.X, p.Y));
            _core.SetSmartFanPoints(bank, pts);
        }

        public override Point GetSMARTFanPointCurrent(string superIOFanType)
        {
            int bank = GetBank(superIOFanType);
            // Returns (0,0) for an unknown name instead of throwing.
            if (bank < 0) return new Point(0, 0);

            var p = _core.GetSmartFanPointCurrent(bank, superIOFanType);
            return new Point(p.Temp, p.Pwm);
        }

        public override List<Point> GetSMARTFanPointList(string superIOFanType)
        {
            int bank = GetBank(superIOFanType);
            var fanTable = new List<Point>();
            // Returns an empty list for an unknown name.
            if (bank < 0) return fanTable;

            var pts = _core.GetSmartFanPoints(bank);
            foreach (var p in pts) fanTable.Add(new Point(p.Temp, p.Pwm));
            return fanTable;
        }
    }
}
