namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// OSD 显示位置
    /// </summary>
    public enum EnumOSDLocation
    {
        /// <summary>
        /// 底部中间（默认值）
        /// </summary>
        BottomCenter = 0,
        /// <summary>
        /// 左上
        /// </summary>
        TopLeft = 1,
        /// <summary>
        /// 上中
        /// </summary>
        TopCenter = 2,
        /// <summary>
        /// 右上
        /// </summary>
        TopRight = 3,
        /// <summary>
        /// 左下
        /// </summary>
        BottomLeft = 4,
        /// <summary>
        /// 右下
        /// </summary>
        BottomRight = 5
    }
}
