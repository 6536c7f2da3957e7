namespace evreNia.Contracts.LED
{
    /// <summary>
    /// Float channels, so correction factors can go past the byte range.
    /// </summary>
    public struct RGB_Calibrate
    {
        /// <summary>
        /// 红色
        /// </summary>
        public float R;

        /// <summary>
        /// 绿色
        /// </summary>
        public float G;

        /// <summary>
        /// 蓝色
        /// </summary>
        public float B;
    }
}
