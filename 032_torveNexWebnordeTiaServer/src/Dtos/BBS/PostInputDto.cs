using System.Collections.Generic;

namespace torveNex.Web.nordeTiaServer.Dtos.BBS
{
    /// <summary>
    /// 发帖
    /// </summary>
    public class PostInputDto
    {
        /// <summary>
        /// 模块ID
        /// </summary>
        public string ModuleId { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 内容文本
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 话题
        /// </summary>
        public string Topic { get; set; }
        /// <summary>
        /// 图片
        /// </summary>
        public List<KeyValueModel> Pictures { get; set; }
    }
}
