using System.Collections.Generic;

namespace torveNex.Web.nordeTiaServer.Dtos.BBS
{
    /// <summary>
    /// 帖子评论
    /// </summary>
    public class PostReplyInputDto
    {
        /// <summary>
        /// 帖子Id
        /// </summary>
        public string PostId { get; set; }
        /// <summary>
        /// 评论ID
        /// </summary>
        public string ReplyId { get; set; }
        /// <summary>
        /// 父级ID
        /// </summary>
        public string ParentReplyId { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 文本内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 图片
        /// </summary>
        public List<KeyValueModel> Pictures { get; set; }
    }
}
