/*
 * Bits 16 to 128, with All (240) as their sum; the last three names reuse FanSpeed, RamUsage and
 * GPUClock.
 */
namespace evreNia.Contracts.LCD
{
    public enum LCD1DisplayMode
    {
        FanSpeed = 16,

        RamUsage = 32,

        Temperature = 64,

        GPUClock = 128,

        All = 240,

        FanRange = FanSpeed,

        RamLaod = RamUsage,

        CPULoad = GPUClock
    }
}
