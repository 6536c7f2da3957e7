namespace evreNia.Contracts.LED
{
    /// <summary>
    /// 红绿蓝色值 rgb  值域[0,255]
    /// </summary>
    public struct RGB
    {
        /// <summary>
        /// 红色
        /// </summary>
        public byte R;

        /// <summary>
        /// 绿色
        /// </summary>
        public byte G;

        /// <summary>
        /// 蓝色
        /// </summary>
        public byte B;

        // 小写拼写
        public byte r { get => R; set => R = value; }
        public byte g { get => G; set => G = value; }
        public byte b { get => B; set => B = value; }
    }
}
