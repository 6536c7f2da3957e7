namespace WallpaperAPI.WallpaperData
{
    /// <summary>
    /// Payload of a data message: the theme's data and the wallpaper it is meant for.
    /// </summary>
    public sealed class WallpaperDataEnvelope
    {
        public string Action { get; set; }
        public string WallpaperGuid { get; set; }
        public int ScreenNumber { get; set; }
        public object Data { get; set; }

        public static WallpaperDataEnvelope Create(string action, string wallpaperGuid, int screenNumber, object data)
        {
            return new WallpaperDataEnvelope { Action = action, WallpaperGuid = wallpaperGuid, ScreenNumber = screenNumber, Data = data };
        }
    }

    public sealed class NightCityWallpaperData
    {
        public string CpuName { get; set; }
        public string CpuData { get; set; }
        public string GpuName { get; set; }
        public string GpuData { get; set; }
        public double CpuTemp { get; set; }
        public double CpuLoad { get; set; }
        public double CpuCoreClock { get; set; }
        public double GpuTemp { get; set; }
        public double GpuLoad { get; set; }
        public double GpuCoreClock { get; set; }
        public double GpuMemoryClock { get; set; }
        public double GpuMemoryTemp { get; set; }
        public double GpuMemoryLoad { get; set; }
    }

    public sealed class GpuMonitorWallpaperData
    {
        public GpuMonitorGraphicsCardData GraphicsCard { get; set; }
    }

    public sealed class GpuMonitorGraphicsCardData
    {
        public GpuMonitorBasicInfoData BasicInfo { get; set; }
        public string RgbStatus { get; set; }
        public string DisplayInterface { get; set; }
        public string OneClickOcStatus { get; set; }
    }

    public sealed class GpuMonitorBasicInfoData
    {
        public string CardName { get; set; }
        public string Fan1 { get; set; }
        public string Fan2 { get; set; }
        public string Fan3 { get; set; }
        public string Fan4 { get; set; }
        public string Power { get; set; }
        public string CoreFrequency { get; set; }
        public string CoreTemperature { get; set; }
        public string VramFrequency { get; set; }
        public string VramTemperature { get; set; }
    }

    public sealed class MotherboardWallpaperData
    {
        public MotherboardNodeData Motherboard { get; set; }
    }

    public sealed class MotherboardNodeData
    {
        public MotherboardBasicInfoData BasicInfo { get; set; }
    }

    public sealed class MotherboardBasicInfoData
    {
        public string CpuName { get; set; }
        public string CpuTemp { get; set; }
        public string MotherboardTemp { get; set; }
        public string MemoryFrequency { get; set; }
        public string MemoryCapacity { get; set; }
        public string NetworkUpload { get; set; }
        public string NetworkDownload { get; set; }
        public string CpuFan { get; set; }
        public string PumpFan { get; set; }
        public string SysFan1 { get; set; }
        public string SysFan2 { get; set; }
        public string SysFan3 { get; set; }
        public string SysFan4 { get; set; }
        public string WifiStatus { get; set; }
        public string EthernetStatus { get; set; }
        public string M2_1SpeedRead { get; set; }
        public string M2_2SpeedRead { get; set; }
        public string M2_3SpeedRead { get; set; }
        public string M2_4SpeedRead { get; set; }
    }
}
