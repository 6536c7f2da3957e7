using System;

namespace torveNex.Web.nordeTiaServer.Entity
{
    /// <summary>
    /// LCD素材参数
    /// </summary>
    public class LcdMaterialEntity
    {
        #region 属性
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 资源标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 类别 SNOW雪花，FLOWER花朵，CARTOON卡通，GIRLISH少女，…
        /// </summary>
        public string Classify { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 封面图URL
        /// </summary>
        public string Cover { get; set; }
        /// <summary>
        /// 资源URL
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 使用标识 true启用|false未启用
        /// </summary>
        public bool IsEnabled { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreatedTime { get; set; }
        #endregion
    }
}
