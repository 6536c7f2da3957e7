namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// AI绘图主题库配置
    /// </summary>
    public class DrawThemeConfig
    {

        #region 属性

        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 类型(SINGLE 单一 COMPOSED 组合)
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 关键词(XML)
        /// </summary>
        public string Keyword { get; set; }

        /// <summary>
        /// 模型Id
        /// </summary>
        public string ModelId { get; set; }

        /// <summary>
        /// 颜色风格编号(若是落实到女性，那是传1，男性传2)
        /// </summary>
        public string StyleIndex { get; set; }

        /// <summary>
        /// 脸部标准登记图标URL
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// 脸部小程序登记图标URL
        /// </summary>
        public string XcxIcon { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public string Sort { get; set; }

        /// <summary>
        /// 是否启用（数据库类型BIT 1启用 0关闭）
        /// </summary>
        public string IsEnabled { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        #endregion
    }
}
