using System;
using System.Collections.Generic;

namespace torveNex.Web.nordeTiaServer.Dtos.BBS
{
    /// <summary>
    /// 评论回复内容
    /// </summary>
    public class PostReplyContentDto
    {
        /// <summary>
        /// 数据ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 帖子ID
        /// </summary>
        public string PostId { get; set; }
        /// <summary>
        /// 帖子标题
        /// </summary>
        public string PostTitle { get; set; }
        /// <summary>
        /// 发帖人ID
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 评论ID
        /// </summary>
        public string ReplyId { get; set; }
        /// <summary>
        /// 父评论ID
        /// </summary>
        public string ParentReplyId { get; set; }
        /// <summary>
        /// 发布人昵称
        /// </summary>
        public string UserNickName { get; set; }
        /// <summary>
        /// 发布人头像
        /// </summary>
        public string UserHeadImgUrl { get; set; }
        /// <summary>
        /// 发布人头像框
        /// </summary>
        public string UserAvatarFrame { get; set; }
        /// <summary>
        /// 发布人等级
        /// </summary>
        public int UserLevel { get; set; }
        /// <summary>
        /// 发布人等级图标
        /// </summary>
        public string UserLevelIcon { get; set; }
        /// <summary>
        /// 发布人等级称号
        /// </summary>
        public string UserLevelTitle { get; set; }
        /// <summary>
        /// 发布人发帖数量
        /// </summary>
        public int UserPostCount { get; set; }
        /// <summary>
        /// 用户发布评论数量
        /// </summary>
        public int UserPostReplyCount { get; set; }
        /// <summary>
        /// 评论内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 图片
        /// </summary>
        public string Pictures { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreatedTime { get; set; }
        /// <summary>
        /// 是否首评
        /// </summary>
        public bool IsDefaultReply { get; set; }
        /// <summary>
        /// 是否查看
        /// </summary>
        public bool IsView { get; set; }
        /// <summary>
        /// 是否屏蔽评论
        /// </summary>
        public bool IsBan { get; set; }
        /// <summary>
        /// 帖子是否屏蔽
        /// </summary>
        public bool PostIsBan { get; set; }
        /// <summary>
        /// 封禁说明
        /// </summary>
        public string BanDescription { get; set; }
        /// <summary>
        /// 主帖子是否启用
        /// </summary>
        public bool IsEnabled { get; set; }
        /// <summary>
        /// 帖子是否启动
        /// </summary>
        public bool PostIsEnabled { get; set; }
        /// <summary>
        /// 审核说明
        /// </summary>
        public string AuditDescription { get; set; }
        /// <summary>
        /// 评论次数
        /// </summary>
        public int CommentNumber { get; set; }
        /// <summary>
        /// 父ID用户昵称
        /// </summary>
        public string ParentUserNickName { get; set; }
        /// <summary>
        /// 楼层
        /// </summary>
        public int Floors { get; set; }
        /// <summary>
        /// 新评论数量
        /// </summary>
        public int NewCommentCount { get; set; }
        /// <summary>
        /// 是否本人
        /// </summary>
        public bool IsSelf { get; set; }
        /// <summary>
        /// 是否已点赞
        /// </summary>
        public bool IsLike { get; set; }
        /// <summary>
        /// 点赞次数
        /// </summary>
        public int LikeNumber { get; set; }
        /// <summary>
        /// 点赞时间
        /// </summary>
        public DateTime? LikeDateTime { get; set; }
        /// <summary>
        /// 回复列表
        /// </summary>
        public List<PostReplyContentDto> ReplyList { get; set; }
    }

    /// <summary>
    /// 评论回复
    /// </summary>
    public class PostReplyDto
    {
        /// <summary>
        /// 帖子ID
        /// </summary>
        public string PostId { get; set; }
        /// <summary>
        /// 模块名称
        /// </summary>
        public string ModuleName { get; set; }
        /// <summary>
        /// 模块ID
        /// </summary>
        public string ModuleId { get; set; }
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
        /// 发帖用户头像边框
        /// </summary>
        public string UserAvatarFrame { get; set; }
        /// <summary>
        /// 用户等级
        /// </summary>
        public int UserLevel { get; set; }

        /// <summary>
        /// 用户等级图标
        /// </summary>
        public string UserLevelIcon { get; set; }
        /// <summary>
         /// 用户等级称号
        /// </summary>
        public string UserLevelTitle { get; set; }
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
        /// 话题
        /// </summary>
        public string Topic { get; set; }

        /// <summary>
        /// 标签
        /// </summary>
        public int Tag { get; set; }
        /// <summary>
        /// 标签文本
        /// </summary>
        public string TagText { get; set; }
        /// <summary>
        /// 是否置顶 0:未置顶 1：已置顶
        /// </summary>
        public bool IsTop { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }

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
        /// 是否已点赞
        /// </summary>
        public bool IsLike { get; set; }
        /// <summary>
        /// 总评论数
        /// </summary>
        public int CommentCount { get; set; }
        /// <summary>
        /// 总记录数
        /// </summary>
        public int Total { get; set; }
        /// <summary>
        /// 总页数
        /// </summary>
        public int PageTotal { get; set; }
        /// <summary>
        /// 帖子点赞数
        /// </summary>
        public int PostLikeCount { get; set; }
        /// <summary>
        /// 回复列表
        /// </summary>
        public List<PostReplyContentDto> PostReplyList { get; set; } = new List<PostReplyContentDto>();
    }
}
