namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// DrawV2是参数模型
    /// </summary>
    public class DrawV2Input
    {
        /// <summary>
        /// 用户id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 绘图关键词
        /// </summary>
        public string Prompt { get; set; }

        /// <summary>
        /// 图片风格Id
        /// </summary>
        public string StyleIndex { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public string Gender { get; set; }

        /// <summary>
        /// 模型选择
        /// </summary>
        public string ModelId { get; set; }

        /// <summary>
        /// 图片base64数据
        /// </summary>
        public string Base64Image { get; set; }
    }
}
