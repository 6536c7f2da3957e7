using evreNia.Contracts.PowerSupply;
using Xunit;

namespace Tests.Part007
{
    public class PowerSupplyProtocolTests
    {
        [Fact]
        public void FramesCarryHeaderCrc8AndTail()
        {
            var frame = PowerSupplyProtocol.PackSetFanMode((byte)EnumPowerSupplyFanMode.Silent);
            Assert.Equal(new byte[] { 0x55, 0x7E, 0x04, 0x13, 0x00, 0x01 }, System.Linq.Enumerable.Take(frame, 6));
            Assert.Equal(0xAE, frame[7]);
            Assert.True(PowerSupplyProtocol.ValidateFrame(frame, frame.Length));
            // CRC-8, polynomial 0x07: the check value of "123456789" is 0xF4.
            Assert.Equal(0xF4, PowerSupplyProtocol.CalculateCRC(System.Text.Encoding.ASCII.GetBytes("123456789"), 9));
            frame[5] ^= 1;
            Assert.False(PowerSupplyProtocol.ValidateFrame(frame, frame.Length));
        }

        [Fact]
        public void SensorFrameIsScaledAndShortOneRefused()
        {
            var frame = new byte[32];
            frame[4] = 0xE4; frame[5] = 0x0C;   // 3300 mV
            frame[12] = 2;                      // fan mode
            frame[20] = 0x00; frame[21] = 0x28; // 40.0 °C (x256)
            frame[28] = 100;                    // 100 x 30 rpm
            var data = PowerSupplyProtocol.ParseSensorData(frame, 32);
            Assert.Equal(3.3f, data.Volt3V3, 3);
            Assert.Equal(2, data.FanMode);
            Assert.Equal(40f, data.TempPfc);
            Assert.Equal(3000, data.FanRpm);
            Assert.Null(PowerSupplyProtocol.ParseSensorData(frame, 31));
        }
    }
}
