namespace evreNia.Contracts.LED
{
    /// <summary>
    /// X and Y locate the sample in the scaled-down capture grid, not in screen pixels.
    /// </summary>
    public struct LEDRGBData
    {
        /// <summary>
        ///         截屏后缩小后    240倍缩小矩阵截屏位置 X
        /// </summary>
        public int X;

        /// <summary>
        ///         截屏后缩小后    240倍缩小矩阵截屏位置 Y
        /// </summary>
        public int Y;

        public RGB rgb;
    }
}
