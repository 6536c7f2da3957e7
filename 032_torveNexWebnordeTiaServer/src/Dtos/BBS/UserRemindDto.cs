using System;

namespace torveNex.Web.nordeTiaServer.Dtos.BBS
{
    /// <summary>
    /// 用户提醒
    /// </summary>
    public class UserRemindDto
    {
        /// <summary>
        /// 提醒
        /// </summary>
        public int Remind { get; set; }

        /// <summary>
        /// 新评论数量
        /// </summary>
        public int NewCmtNum { get; set; }

        /// <summary>
        /// 点赞数量
        /// </summary>
        public int LikeNum { get; set; }
    }

    /// <summary>
    /// 用户提醒列表
    /// </summary>
    public class UserRemindListDto
    {

        /// <summary>
        /// 帖子ID
        /// </summary>
        public string PostId { get; set; }
        /// <summary>
        /// 帖子标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 评论ID
        /// </summary>
        public string PostReplyId { get; set; }
        /// <summary>
        /// 父评论Id
        /// </summary>
        public string ParentReplyId { get; set; }
        /// <summary>
        /// 评论内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 图片
        /// </summary>
        public string Pictures { get; set; }
        /// <summary>
        /// 用户昵称
        /// </summary>
        public string UserNickName { get; set; }
        /// <summary>
        /// 父级用户昵称
        /// </summary>
        public string ParentUserNickName { get; set; }
        /// <summary>
        /// 是否查看
        /// </summary>
        public bool IsView { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatedTime { get; set; }
        /// <summary>
        /// 楼层
        /// </summary>
        public int Floors { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

    }
}
