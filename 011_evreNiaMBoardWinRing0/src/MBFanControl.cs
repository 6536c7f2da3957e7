using System;
using System.Collections.Generic;
using System.Linq;
using evreNia.Contracts.MBFan;
using evreNia.MBoard.WinRing0.SuperIOChip;
using torveNex.Hardware.ComputerInfo;

namespace evreNia.MBoard.WinRing0
{
    /// <summary>
    /// Finds the board's fan chip by its ID and hands every call on to that chip's driver.
    /// </summary>
    public class MBFanControl : IDisposable
    {
        private static readonly (string Name, int ID, Func<Ols, MbSioDetailInfo, Colorful_SuperIO> Create)[] Chips =
        {
            (SuperIO_NCT5585D.Name, SuperIO_NCT5585D.ID, (o, d) => new NCT5585D_Service(o, d)),
            (SuperIO_NCT6793D.Name, SuperIO_NCT6793D.ID, (o, d) => new NCT6793D_Service(o, d)),
            (SuperIO_NCT6796DS.Name, SuperIO_NCT6796DS.ID, (o, d) => new NCT6796DS_Service(o, d)),
        };

        private Ols ols;
        private Colorful_SuperIO superIO;
        private string chipName = string.Empty;

        public SmartFanStd SmartStd { get; private set; }

        public MbSioDetailInfo MbSioDetailInfo { get; private set; }

        public string Init() => Init(string.Empty, null);

        /// <summary>
        /// name is the chip the board's profile names (several chips share an ID); empty takes the
        /// first chip with the ID read. Returns the chip's name, or empty when it is not found.
        /// </summary>
        public string Init(string name, string board)
        {
            if (superIO != null)
            {
                return chipName;
            }
            var helper = new MBFanSensorHelper();
            SmartStd = helper.GetSmartFanStd(board);
            MbSioDetailInfo = helper.GetMbFanDetailInfo(board);
            ols = ols ?? new Ols();
            int id = NuvotonCore.ReadChipId(ols);
            var chip = Chips.FirstOrDefault(c => c.ID == id && (string.IsNullOrEmpty(name) || c.Name == name));
            if (chip.Create != null)
            {
                superIO = chip.Create(ols, MbSioDetailInfo);
                chipName = chip.Name;
            }
            return chipName;
        }

        public List<MBoardDataModel> GetFan() => superIO?.GetFan();

        public List<MBoardDataModel> GetFanMode() => superIO?.GetFanMode();

        public List<MBoardDataModel> GetFanRPM() => superIO?.GetFanRPM();

        public List<MBoardDataModel> GetTemp() => superIO?.GetTemp();

        public void SetFanSpeed(string superIOFanType, uint num) => superIO?.SetFanSpeed(superIOFanType, num);

        public void SetSMARTFan(string superIOFanType, List<Point> list) => superIO?.SetSMARTFan(superIOFanType, list);

        public List<Point> GetSMARTFanPointList(string superIOFanType) => superIO?.GetSMARTFanPointList(superIOFanType);

        public Point GetSMARTFanPointCurrent(string superIOFanType) => superIO?.GetSMARTFanPointCurrent(superIOFanType) ?? new Point(0, 0);

        public void Dispose()
        {
            ols?.Dispose();
            ols = null;
            superIO = null;
            chipName = string.Empty;
        }
    }
}
