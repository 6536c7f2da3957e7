using System;

namespace torveNex.Web.nordeTiaServer.Dtos.BBS
{
    /// <summary>
    /// 帖子
    /// </summary>
    public class PostingDto
    {
        /// <summary>
        /// 数据ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 模块ID
        /// </summary>
        public string ModuleId { get; set; }

        /// <summary>
        /// 模块名称
        /// </summary>
        public string ModuleName { get; set; }

        /// <summary>
        /// 发帖用户名
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// 用户主键
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 发帖用户手机号
        /// </summary>
        public string UserPhone { get; set; }

        /// <summary>
        /// 发帖用户头像链接
        /// </summary>
        public string UserHeadImgUrl { get; set; }

        /// <summary>
        /// 用户头像框
        /// </summary>
        public string UserAvatar { get; set; }

        /// <summary>
        /// 用户等级
        /// </summary>
        public int UserLevel { get; set; }

        /// <summary>
        /// 用户等级图标
        /// </summary>
        public string UserLevelIcon { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        public string Pictures { get; set; }

        /// <summary>
        ///话题
        /// </summary>
        public string Topic { get; set; }

        /// <summary>
        /// 标签
        /// </summary>
        public int Tag { get; set; }

        /// <summary>
        /// Display text for the numeric Tag above, carried beside it as a separate field.
        /// </summary>
        public string TagText { get; set; }

        /// <summary>
        /// 是否置顶 0:未置顶 1：已置顶
        /// </summary>
        public bool IsTop { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// 是否禁用
        /// </summary>
        public bool IsBan { get; set; }

        /// <summary>
        /// 发布时间
        /// </summary>
        public DateTime CreatedTime { get; set; }

        /// <summary>
        /// 浏览次数
        /// </summary>
        public int ViewCount { get; set; }

        /// <summary>
        /// 回复次数
        /// </summary>
        public int ReplyCount { get; set; }

        /// <summary>
        /// 最后回复用户
        /// </summary>
        public string LastReplyUser { get; set; }

        /// <summary>
        /// 最后回复用户ID
        /// </summary>
        public string LastReplyUserId { get; set; }

        /// <summary>
        /// 最后回复时间
        /// </summary>
        public DateTime LastReplyTime { get; set; }
        /// <summary>
        /// 用户是否查看
        /// </summary>
        public bool IsView { get; set; }

        /// <summary>
        /// 禁用说明
        /// </summary>
        public string BanDescription { get; set; }
        /// <summary>
        /// 审核说明
        /// </summary>
        public string AuditDescription { get; set; }
        /// <summary>
        /// 新回复数量
        /// </summary>
        public int NewReplyCount { get; set; }
        /// <summary>
        /// 帖子点赞数量
        /// </summary>
        public int PostLikeCount { get; set; }
        /// <summary>
        /// 用户是否点赞
        /// </summary>
        public bool IsLike { get; set; }
        /// <summary>
        /// 评论数量
        /// </summary>
        public int CommentCount { get; set; }
    }
}
