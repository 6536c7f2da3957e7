using System.Collections.Generic;
using System.Linq;
using evreNia.Contracts.MBFan;
using evreNia.MBoard.WinRing0;
using Xunit;

namespace Tests.Part011
{
    public class FanChipTests
    {
        private static int Reg(int bank, int reg)
        {
            var ols = new Ols();
            ols.WriteIoPortByte(0x295, 0x4E);
            ols.WriteIoPortByte(0x296, (byte)bank);
            ols.WriteIoPortByte(0x295, (byte)reg);
            return ols.ReadIoPortByte(0x296);
        }

        [Fact]
        public void Chip_found_then_curve_and_fixed_speed_written_to_its_registers()
        {
            var control = new MBFanControl();
            Assert.Equal(SuperIO_NCT6793D.Name, control.Init(SuperIO_NCT6793D.Name, "CVN B550M GAMING FROZEN V15"));
            Assert.Equal(SmartFanStd.Std_Auto, control.SmartStd);
            Assert.Equal(Enumerable.Repeat("1200", 6), control.GetFan().Select(f => f.Data));

            var curve = new List<Point> { new Point(30, 20), new Point(50, 40), new Point(70, 70), new Point(85, 100) };
            control.SetSMARTFan(SuperIO_NCT6793D.CPUFan, curve);
            Assert.Equal(0x40, Reg(2, 0x02));
            Assert.Equal(new[] { 30, 50, 70, 85, 51, 102, 179, 255 }, new[] { 0x21, 0x22, 0x23, 0x24, 0x27, 0x28, 0x29, 0x2A }.Select(r => Reg(2, r)));
            Assert.Equal(curve, control.GetSMARTFanPointList(SuperIO_NCT6793D.CPUFan));

            control.SetFanSpeed(SuperIO_NCT6793D.SYSFan, 128);
            Assert.Equal(new[] { 0, 128 }, new[] { Reg(1, 0x02), Reg(1, 0x09) });
            Assert.Equal(new Point(47, 50), control.GetSMARTFanPointCurrent(SuperIO_NCT6793D.SYSFan));
            Assert.Equal(new[] { "34", "47" }, control.GetTemp().Select(t => t.Data));
            control.Dispose();
        }

        [Fact]
        public void Other_chip_unknown_fan_or_short_curve_writes_nothing()
        {
            var control = new MBFanControl();
            Assert.Equal("", control.Init(SuperIO_NCT6796DS.Name, null));
            Assert.Null(control.GetFan());
            control.Dispose();

            Assert.Equal(SuperIO_NCT6793D.Name, control.Init());
            int before = Reg(3, 0x09);
            control.SetFanSpeed("NOFAN", 200);
            control.SetSMARTFan(SuperIO_NCT6793D.AUXFan0, new List<Point> { new Point(40, 100) });
            Assert.Equal(new[] { before, 0 }, new[] { Reg(3, 0x09), Reg(3, 0x02) });
            control.Dispose();
        }
    }
}
