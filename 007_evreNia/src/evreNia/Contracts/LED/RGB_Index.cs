namespace evreNia.Contracts.LED
{
    /// <summary>
    /// Channel index 0 to 2, in R, G, B order.
    /// </summary>
    public enum RGB_Index
    {
        /// <summary>
        ///     红色 索引
        /// </summary>
        R = 0,

        /// <summary>
        ///     绿色 索引
        /// </summary>
        G = 1,

        /// <summary>
        ///     蓝色 索引
        /// </summary>
        B = 2,
    }
}
