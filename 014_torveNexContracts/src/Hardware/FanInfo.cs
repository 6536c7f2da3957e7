/*
 * Holds a fan's current speed and maximum speed as long integers.
 */
namespace torveNex.Contracts.Hardware
{
    public class FanInfo
    {
        public long FanSpeed { get; set; }
        public long MaxFanSpeed { get; set; }
    }
}
