/*
 * One notice in the forum's notice list: a reply to the user's post or a like on it (IsLike),
 * ordered by ReplyTime.
 */
using System;

namespace torveNex.App.BindingModels
{
    public class UserRemindListModel
    {
        public UserRemindListModel(string postId, string title, string postReplyId, string parentReplyId, string content
            , string userNickName, string parentUserNickName, DateTime replyTime, bool isView, bool isLike)
        {
            PostId = postId;
            Title = title;
            PostReplyId = postReplyId;
            ParentReplyId = parentReplyId;
            Content = content;
            UserNickName = userNickName;
            ParentUserNickName = parentUserNickName;
            ReplyTime = replyTime;
            IsView = isView;
            IsLike = isLike;
        }

        public string PostId { get; }
        public string Title { get; }
        public string PostReplyId { get; }
        public string ParentReplyId { get; }
        public string Content { get; }
        public string UserNickName { get; }
        public string ParentUserNickName { get; }
        public DateTime ReplyTime { get; }
        public string ReplyTimeStr => ReplyTime.ToString("yyyy-MM-dd HH:mm");
        public bool IsView { get; }
        public bool IsLike { get; }
    }
}
