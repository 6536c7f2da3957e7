namespace evreNia.Contracts.LCD
{
    /// <summary>
    /// File entry; FileSize counts bytes, so the int caps a file just under 2 GB.
    /// </summary>
    public struct LCDMboard1FileInfo
    {
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 文件大小 单位 byte
        /// </summary>
        public int FileSize { get; set; }
    }
}
