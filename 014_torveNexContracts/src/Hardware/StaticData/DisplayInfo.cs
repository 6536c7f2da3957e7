namespace torveNex.Contracts.Hardware.StaticData
{
    /// <summary>
    /// 显示器静态信息;
    /// </summary>
    public class DisplayInfo
    {
        /// <summary>
        /// 制造商;
        /// </summary>
        public string Nanufacturere;

        /// <summary>
        /// 显示器名称;
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 显示器分辨率;X;
        /// </summary>
        public int ResolutionRatioX { get; set; }

        /// <summary>
        /// 显示器分辨率;Y;
        /// </summary>
        public int ResolutionRatioY { get; set; }

        /// <summary>
        /// 显示器尺寸;
        /// </summary>
        public float DisplaySize { get; set; }


        public string CurrentRefreshRate { get; set; }

        public string CurrentBitsPerPixel { get; set; }

    }
}
