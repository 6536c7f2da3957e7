namespace torveNex.Web.nordeTiaServer.Dtos.BBS
{
    /// <summary>
    /// Key值模型
    /// </summary>
    public class KeyValueModel
    {
        /// <summary>
        /// Key键
        /// </summary>
        public int Key { get; set; }
        /// <summary>
        /// Value值
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// 文件格式
        /// </summary>
        public string FileClass { get; set; }
    }
}
