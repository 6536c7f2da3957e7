/*
 * Groups a post id, post-reply id and reply id to identify where a review comment belongs.
 */
namespace torveNex.App.BindingModels
{
    /// <summary>
    /// 评论参数
    /// </summary>
    public class ReviewParameter
    {
        public string PostId { get; set; }
        public string PostReplyId { get; set; }
        public string ReplyId { get; set; }
    }
}
