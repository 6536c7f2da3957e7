namespace evreNia.Contracts.LED
{
    /// <summary>
    /// Colour in Lab space, stored as floats.
    /// </summary>
    public struct CIELAB
    {
        /// <summary>
        /// Luminance                         亮度
        /// </summary>
        public float L;

        /// <summary>
        /// Red/green chromaticity axis       红绿色指标
        /// </summary>
        public float A;

        /// <summary>
        /// Yellow/blue chromaticity axis     黄蓝色色度轴
        /// </summary>
        public float B;
    }
}
