/*
 * Holds three string constants naming data actions, each ending in ".data".
 */
namespace WallpaperAPI.WallpaperData
{
    public static class WallpaperDataActions
    {
        public const string NightCityData = "night_city.data";
        public const string GpuMonitorData = "gpu_monitor.data";
        public const string MotherboardData = "motherboard.data";
    }
}
