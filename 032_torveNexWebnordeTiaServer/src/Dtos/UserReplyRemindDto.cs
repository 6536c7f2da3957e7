/*
 * Holds one reply notification for the forum reminder list. It carries the post id, both
 * PostReplyId and ReplyId, and ParentReplyId for nested replies, along with title, content,
 * pictures, sender and recipient nicknames, time and a viewed flag. Unlike the like notification,
 * Floors here is a string and there is no like flag. Code shared between the two types therefore
 * has to convert the floor value.
 */
using System;

namespace torveNex.Web.nordeTiaServer.Dtos
{
    public class UserReplyRemindDto
    {
        /// <summary>
        /// 帖子Id
        /// </summary>
        public string PostId { get; set; }
        /// <summary>
        /// 帖子回复Id
        /// </summary>
        public string PostReplyId { get; set; }

        /// <summary>
        /// 帖子回复Id
        /// </summary>
        public string ReplyId { get; set; }

        /// <summary>
        /// 父帖子回复Id（为楼中楼）
        /// </summary>
        public string ParentReplyId { get; set; }
        /// <summary>
        /// 帖子|标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        ///内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        public string Pictures { get; set; }

        /// <summary>
        /// 发送者用户昵称
        /// </summary>
        public string UserNickName { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public DateTime CreatedTime { get; set; }

        /// <summary>
        /// 被回复者昵称
        /// </summary>
        public string ParentUserNickName { get; set; }

        /// <summary>
        /// 是否查看
        /// </summary>
        public bool IsView { get; set; }

        /// <summary>
        /// 楼主楼
        /// </summary>
        public string Floors { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }



    }
}
