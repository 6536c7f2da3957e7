/*
 * One like in the forum's like lists (likes the user gave, likes on the user's posts and on the
 * user's replies). SetStatus says which of the three lists the row stands in, so the row template
 * words it accordingly.
 */
using System;

namespace torveNex.App.BindingModels
{
    public class UserLikeRemindModel
    {
        public UserLikeRemindModel(string likeId, string postId, string postReplyId, string parentReplyId, string title, string content, string pictures
            , string userNickName, string parentUserNickName, string userHeadImgUrl, DateTime createdTime, bool isView, bool isLike, int floors, string remark)
        {
            LikeId = likeId;
            PostId = postId;
            PostReplyId = postReplyId;
            ParentReplyId = parentReplyId;
            Title = title;
            Content = content;
            Pictures = pictures;
            UserNickName = userNickName;
            ParentUserNickName = parentUserNickName;
            UserHeadImgUrl = userHeadImgUrl;
            CreatedTime = createdTime;
            IsView = isView;
            IsLike = isLike;
            Floors = floors;
            Remark = remark;
        }

        public string LikeId { get; }
        public string PostId { get; }
        public string PostReplyId { get; }
        public string ParentReplyId { get; }
        public string Title { get; }
        public string Content { get; }
        public string Pictures { get; }
        public string UserNickName { get; }
        public string ParentUserNickName { get; }
        public string UserHeadImgUrl { get; }
        public DateTime CreatedTime { get; }
        public string CreatedTimeStr => CreatedTime.ToString("yyyy-MM-dd HH:mm");
        public bool IsView { get; }
        public bool IsLike { get; }
        public int Floors { get; }
        public string Remark { get; }

        /// <summary>A like the user gave</summary>
        public bool IsMyLike { get; private set; }
        /// <summary>A like on one of the user's posts</summary>
        public bool IsRecPostLike { get; private set; }
        /// <summary>A like on one of the user's replies</summary>
        public bool IsRecReplyLike { get; private set; }

        public void SetStatus(bool isMyLike, bool isRecPostLike, bool isRecReplyLike)
        {
            IsMyLike = isMyLike;
            IsRecPostLike = isRecPostLike;
            IsRecReplyLike = isRecReplyLike;
        }
    }
}
