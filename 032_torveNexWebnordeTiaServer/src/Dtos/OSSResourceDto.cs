/*
 * Describes one stored resource: its key, name, format, spec and access URL. It has two
 * classifications, Classify as a number and Category as text. It is a plain data holder with no
 * behaviour.
 */
namespace torveNex.Web.nordeTiaServer.Dtos
{
    public class OSSResourceDto
    {
        /// <summary>
        /// 资源标识
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 资源类别
        /// </summary>
        public int Classify { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 分类
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// 格式（本地解析文件类型）
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// 资源授权URL
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string Spec { get; set; }
    }
}
