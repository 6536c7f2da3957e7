/*
 * Holds one like notification for the forum reminder list. It says which post or reply was liked,
 * with its title, content and pictures, who liked it and when, and whether the user has viewed it.
 * PostReplyId and ParentReplyId locate the liked item inside the thread, with ParentReplyId used
 * for nested replies, and Floors holds the floor as an int. IsView and IsLike are separate flags,
 * so the viewed state and the like state change independently.
 */
using System;

namespace torveNex.Web.nordeTiaServer.Dtos
{
    public class UserLikeRemindDto
    {
        /// <summary>
        ///  点赞Id
        /// </summary>
        public string LikeId { get; set; }

        /// <summary>
        /// 帖子Id
        /// </summary>
        public string PostId { get; set; }

        /// <summary>
        /// 帖子回复Id
        /// </summary>
        public string PostReplyId { get; set; }

        /// <summary>
        ///  父帖子回复Id（为楼中楼）
        /// </summary>
        public string ParentReplyId { get; set; }

        /// <summary>
        /// 帖子标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 帖子内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        public string Pictures { get; set; }

        /// <summary>
        /// 点赞者昵称
        /// </summary>
        public string UserNickName { get; set; }

        /// <summary>
        /// 帖子回复者昵称
        /// </summary>
        public string ParentUserNickName { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string UserHeadImgUrl { get; set; }
        /// <summary>
        /// 点赞日期
        /// </summary>
        public DateTime CreatedTime { get; set; }

        /// <summary>
        /// 是否查看
        /// </summary>
        public bool IsView { get; set; }

        /// <summary>
        /// 是否已点赞
        /// </summary>
        public bool IsLike { get; set; }

        /// <summary>
        /// 楼
        /// </summary>
        public int Floors { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }


    }
}
