/*
 * Only two values: Open and Auto equal 1; Close and Default equal 0.
 */
namespace evreNia.Contracts.LED
{
    public enum nordeTiaLEDPerformanceMode
    {
        Normal,
        PerformanceMode,
        Open = PerformanceMode,
        Close = Normal,
        Auto = PerformanceMode,
        Default = Normal
    }
}
