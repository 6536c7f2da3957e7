/*
 * Holds one forum reply as a Stylet bindable model and turns the constructor's raw reply data into
 * display-ready state. That state includes a picture list split into videos and images,
 * minute-precision time strings, a combined enabled flag, and visibility for the comment count and
 * review area. Every setter returns early when the value is unchanged; otherwise it stores the
 * value and raises a change notification. Several setters also update dependent display
 * properties. Backing fields start at their defaults, so a constructor argument equal to a default
 * skips that setter's side effects.
 */
using Stylet;
using System;
using System.Collections.Generic;
using torveNex.Web.nordeTiaServer.Dtos.BBS;

namespace torveNex.App.BindingModels
{
    /// <summary>
    /// 回复实体
    /// </summary>
    public class PostReplyContentBindingModel : PropertyChangedBase
    {
        /// <summary>
        /// Copies each argument into its property, in an order later steps rely on: IsBan,
        /// IsEnabled and the two post flags are set before the combined enabled check, and
        /// CommentNumber is set before its visibility block. The parameters LikeNumber, IsLike,
        /// IsSpeech and LikeDateTime share names with properties. On the right-hand side those
        /// names mean the parameters, and this. selects the properties.
        /// </summary>
        public PostReplyContentBindingModel(string id, string postId, string postTitle, string userId, string replyId, string parentReplyId
            , string userNickName, string userHeadImgUrl, string userAvatarFrame, int userLevel, string userLevelIcon, string userLevelTitle, int userPostCount
            , int userPostReplyCount, string content, List<KeyValueModel> pictures, DateTime? createdTime, bool isDefaultReply, bool isView, bool isBan
            , string banDescription, bool isEnabled, string auditDescription, int commentNumber, string parentUserNickName, int floors
            , int newCommentCount,bool isSelf, bool postIsBan, bool postIsEnabled, int LikeNumber, bool IsLike, bool IsSpeech, DateTime? LikeDateTime)
        {
            // Strings are stored as given, null included. Since the string fields start null, a
            // null argument raises no notification and runs no setter side effect.
            this.Id = id;
            this.PostId = postId;
            this.PostTitle = postTitle;
            this.UserId = userId;
            this.ReplyId = replyId;
            this.ParentReplyId = parentReplyId;
            this.UserNickName = userNickName;
            this.UserHeadImgUrl = userHeadImgUrl;
            this.UserAvatarFrame = userAvatarFrame;
            this.UserLevel = userLevel;
            this.UserLevelIcon = userLevelIcon;
            this.UserLevelTitle = userLevelTitle;
            this.UserPostCount = userPostCount;
            this.UserPostReplyCount = userPostReplyCount;
            this.Content = content;
            // Always a fresh collection, so Pictures is non-null when the constructor returns. A
            // null pictures list leaves it empty, and items keep the input order.
            this.Pictures = new BindableCollection<ImageModel>();
            if (pictures != null)
            {
                // Each element must be non-null, because its FileClass is read directly.
                foreach (var item in pictures)
                {
                    // Only a FileClass of exactly the string "2" makes a video model. Its FileUrl
                    // and IsVideo are set before Load is called, and it is added to Pictures only
                    // after Load returns. Any other FileClass, null included, takes the image
                    // branch.
                    if (item.FileClass == "2")
                    {
                        var model = new ImageModel();
                        model.FileUrl = item.Value;
                        model.IsVideo = true;
                        model.Load();
                        this.Pictures.Add(model);
                    }
                    else
                    {
                        // Image entries use the same value for FileUrl and ImageFile, and Load is
                        // not called for them.
                        this.Pictures.Add(new ImageModel { FileUrl = item.Value, ImageFile = item.Value });
                    }
                }
            }
            this.Pictures = Pictures;
            // A null time stays null. Otherwise it is written to the minute with seconds dropped,
            // so a time of 14:05:59 ends in 14:05.
            this.CreatedTime = createdTime == null ? null : ((DateTime)createdTime).ToString("yyyy-MM-dd HH:mm");
            this.IsDefaultReply = isDefaultReply;
            this.IsView = isView;
            this.IsBan = isBan;
            this.BanDescription = banDescription;
            this.IsEnabled = isEnabled;
            this.AuditDescription = auditDescription;
            // The setter already handles a positive count. For example, with 3 comments it shows
            // the count, shows the review area and clears IsFirst.
            this.CommentNumber = commentNumber;
            this.NewCommentCount = newCommentCount;
            // This block repeats the setter's logic because the setter returns early when the
            // count equals the field's starting value of 0. For a count of 0 only this else branch
            // does anything: it turns IsShowCommentNumber off from its default of true. For a
            // positive count IsFirst is already false here, so IsShowReview is not touched again.
            if (this.CommentNumber > 0)
            {
                this.IsShowCommentNumber = true;
                if (this.IsFirst == true)
                {
                    this.IsShowReview = true;
                    IsFirst = false;
                }
            }
            else
            {
                this.IsShowCommentNumber = false;
                this.IsShowReview = false;
            }
            this.ParentUserNickName = parentUserNickName;
            this.Floors = floors;
            this.IsSelf = isSelf;
            this.PostIsBan = postIsBan;
            this.PostIsEnabled = postIsEnabled;
            // UIIsEnabled is true only when neither the post nor this reply is banned and both are
            // approved. For example, an approved, unbanned reply under a banned post gets false.
            if (!this.PostIsBan && this.PostIsEnabled && this.IsEnabled && !this.IsBan)
            {
                this.UIIsEnabled = true;
            }
            else
            {
                this.UIIsEnabled = false;
            }
            this.LikeNumber = LikeNumber;
            this.IsLike = IsLike;
            this.IsSpeech = IsSpeech;
            // Same null handling and minute format as CreatedTime.
            this.LikeDateTime = LikeDateTime == null ? null : ((DateTime)LikeDateTime).ToString("yyyy-MM-dd HH:mm");
        }

        /// <summary>
        /// One-shot switch shared by the constructor and the CommentNumber setter. The first
        /// positive comment count turns IsShowReview on and clears this flag, so no later positive
        /// count turns IsShowReview on again.
        /// </summary>
        private bool IsFirst = true;
        #region 回复实体数据
        /// <summary>
        /// Every property below follows the same pattern: compare with the backing field (ordinal
        /// comparison for strings), return without notifying when equal, else store and notify
        /// under the property's name.
        /// </summary>
        private string id;
        /// <summary>
        /// Id
        /// </summary>
        public string Id
        {
            get { return id; }
            set
            {
                if (String.Equals(id, value, StringComparison.Ordinal))
                    return;
                id = value;
                this.NotifyOfPropertyChange(() => Id);
            }
        }

        private string postId;
        /// <summary>
        /// 帖子Id
        /// </summary>
        public string PostId
        {
            get { return postId; }
            set
            {
                if (String.Equals(postId, value, StringComparison.Ordinal))
                    return;
                postId = value;
                this.NotifyOfPropertyChange(() => PostId);
            }
        }

        private string postTitle;
        /// <summary>
        /// 帖子标题
        /// </summary>
        public string PostTitle
        {
            get { return postTitle; }
            set
            {
                if (String.Equals(postTitle, value, StringComparison.Ordinal))
                    return;
                postTitle = value;
                this.NotifyOfPropertyChange(() => PostTitle);
            }
        }
        private string userId;
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserId
        {
            get { return userId; }
            set
            {
                if (String.Equals(userId, value, StringComparison.Ordinal))
                    return;
                userId = value;
                this.NotifyOfPropertyChange(() => UserId);
            }
        }
        private string replyId;
        /// <summary>
        /// 回复Id
        /// </summary>
        public string ReplyId
        {
            get { return replyId; }
            set
            {
                if (String.Equals(replyId, value, StringComparison.Ordinal))
                    return;
                replyId = value;
                this.NotifyOfPropertyChange(() => ReplyId);
            }
        }

        private string parentReplyId;
        /// <summary>
        /// 父回复Id
        /// </summary>
        public string ParentReplyId
        {
            get { return parentReplyId; }
            set
            {
                if (String.Equals(parentReplyId, value, StringComparison.Ordinal))
                    return;
                parentReplyId = value;
                this.NotifyOfPropertyChange(() => ParentReplyId);
            }
        }

        private string userNickName;
        /// <summary>
        /// 用户昵称
        /// </summary>
        public string UserNickName
        {
            get { return userNickName; }
            set
            {
                if (String.Equals(userNickName, value, StringComparison.Ordinal))
                    return;
                userNickName = value;
                this.NotifyOfPropertyChange(() => UserNickName);
                // UserNickNameUI is rebuilt on every nickname change, with the reply prefix before
                // the name and a full-width colon after it. A null nickname passed to the
                // constructor returns before this line, so UserNickNameUI stays null. Any value
                // set directly on UserNickNameUI is replaced at the next nickname change.
                this.UserNickNameUI = "回复 " + userNickName + "：";
            }
        }

        /// <summary>
        /// Written by the UserNickName setter, and also open to direct assignment.
        /// </summary>
        private string userNickNameUI;
        public string UserNickNameUI
        {
            get { return userNickNameUI; }
            set
            {
                if (String.Equals(userNickNameUI, value, StringComparison.Ordinal))
                    return;
                userNickNameUI = value;
                this.NotifyOfPropertyChange(() => UserNickNameUI);
            }
        }

        /// <summary>
        /// Not set by the constructor; starts false and changes only when a caller assigns it.
        /// </summary>
        private bool isClickReply;
        /// <summary>
        /// 回复按钮点击
        /// </summary>
        public bool IsClickReply
        {
            get { return isClickReply; }
            set
            {
                if (isClickReply == value)
                    return;
                isClickReply = value;
                this.NotifyOfPropertyChange(() => IsClickReply);
            }
        }

        private string userHeadImgUrl;
        /// <summary>
        /// 发帖用户头像
        /// </summary>
        public string UserHeadImgUrl
        {
            get { return userHeadImgUrl; }
            set
            {
                if (String.Equals(userHeadImgUrl, value, StringComparison.Ordinal))
                    return;
                userHeadImgUrl = value;
                this.NotifyOfPropertyChange(() => UserHeadImgUrl);
            }
        }
        private string userAvatarFrame;
        /// <summary>
        /// 发帖用户头像框
        /// </summary>
        public string UserAvatarFrame
        {
            get { return userAvatarFrame; }
            set
            {
                if (String.Equals(userAvatarFrame, value, StringComparison.Ordinal))
                    return;
                userAvatarFrame = value;
                this.NotifyOfPropertyChange(() => UserAvatarFrame);
            }
        }
        private int userLevel;
        /// <summary>
        /// 发帖用户等级
        /// </summary>
        public int UserLevel
        {
            get { return userLevel; }
            set
            {
                if (userLevel == value)
                    return;
                userLevel = value;
                this.NotifyOfPropertyChange(() => UserLevel);
            }
        }

        private string userLevelIcon;
        public string UserLevelIcon
        {
            get { return userLevelIcon; }
            set
            {
                if (String.Equals(userLevelIcon, value, StringComparison.Ordinal))
                    return;
                userLevelIcon = value;
                this.NotifyOfPropertyChange(() => UserLevelIcon);
            }
        }
        private string userLevelTitle;
        /// <summary>
        /// 用户等级称号
        /// </summary>
        public string UserLevelTitle
        {
            get { return userLevelTitle; }
            set
            {
                if (String.Equals(userLevelTitle, value, StringComparison.Ordinal))
                    return;
                userLevelTitle = value;
                this.NotifyOfPropertyChange(() => UserLevelTitle);
            }
        }
        private int userPostCount;
        /// <summary>
        /// 发帖用户发帖总数
        /// </summary>
        public int UserPostCount
        {
            get { return userPostCount; }
            set
            {
                if (userPostCount == value)
                    return;
                userPostCount = value;
                this.NotifyOfPropertyChange(() => UserPostCount);
            }
        }

        private int userPostReplyCount;
        /// <summary>
        /// 发帖用户回帖总数
        /// </summary>
        public int UserPostReplyCount
        {
            get { return userPostReplyCount; }
            set
            {
                if (userPostReplyCount == value)
                    return;
                userPostReplyCount = value;
                this.NotifyOfPropertyChange(() => UserPostReplyCount);
            }
        }

        private string content;
        /// <summary>
        /// 内容
        /// </summary>
        public string Content
        {
            get { return content; }
            set
            {
                if (String.Equals(content, value, StringComparison.Ordinal))
                    return;
                content = value;
                this.NotifyOfPropertyChange(() => Content);
            }
        }
        /// <summary>
        /// Not set by the constructor; stays null until a caller fills it.
        /// </summary>
        private string reviewContent;
        /// <summary>
        /// 评论内容
        /// </summary>
        public string ReviewContent
        {
            get { return reviewContent; }
            set
            {
                if (String.Equals(reviewContent, value, StringComparison.Ordinal))
                    return;
                reviewContent = value;
                this.NotifyOfPropertyChange(() => ReviewContent);
            }
        }

        private BindableCollection<ImageModel> pictures;
        /// <summary>
        /// 图片
        /// </summary>
        public BindableCollection<ImageModel> Pictures
        {
            get { return pictures; }
            set
            {
                // Equals compares references for this collection, so assigning the same instance
                // does nothing. Adding or removing items raises no notification for Pictures; only
                // the collection's own change events report that.
                if (Equals(pictures, value))
                    return;
                pictures = value;
                this.NotifyOfPropertyChange(() => Pictures);
            }
        }
        private string createdTime;
        /// <summary>
        /// 回复时间
        /// </summary>
        public string CreatedTime
        {
            get { return createdTime; }
            set
            {
                if (String.Equals(createdTime, value, StringComparison.Ordinal))
                    return;
                createdTime = value;
                this.NotifyOfPropertyChange(() => CreatedTime);
            }
        }
        /// <summary>
        /// Stored from the constructor argument; no other code in this class reads it.
        /// </summary>
        private bool isDefaultReply;
        public bool IsDefaultReply
        {
            get { return isDefaultReply; }
            set
            {
                if (isDefaultReply == value)
                    return;
                isDefaultReply = value;
                this.NotifyOfPropertyChange(() => IsDefaultReply);
            }
        }
        private bool isView;
        /// <summary>
        /// 查看更多按钮显示
        /// </summary>
        public bool IsView
        {
            get { return isView; }
            set
            {
                if (isView == value)
                    return;
                isView = value;
                this.NotifyOfPropertyChange(() => IsView);
            }
        }

        /// <summary>
        /// Changing this after construction leaves UIIsEnabled as it was.
        /// </summary>
        private bool isBan;
        /// <summary>
        /// 是否屏蔽
        /// </summary>
        public bool IsBan
        {
            get { return isBan; }
            set
            {
                if (isBan == value)
                    return;
                isBan = value;
                this.NotifyOfPropertyChange(() => IsBan);
            }
        }

        private bool postIsBan;
        /// <summary>
        /// 帖子是否已经屏蔽
        /// </summary>
        public bool PostIsBan
        {
            get { return postIsBan; }
            set
            {
                if (postIsBan == value)
                    return;
                postIsBan = value;
                this.NotifyOfPropertyChange(() => PostIsBan);
            }
        }

        private string banDescription;
        /// <summary>
        /// 屏蔽原因描述
        /// </summary>
        public string BanDescription
        {
            get { return banDescription; }
            set
            {
                if (String.Equals(banDescription, value, StringComparison.Ordinal))
                    return;
                banDescription = value;
                this.NotifyOfPropertyChange(() => BanDescription);
            }
        }

        private bool isEnabled;
        /// <summary>
        /// 是否通过审核
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                this.NotifyOfPropertyChange(() => IsEnabled);
            }
        }

        private bool postIsEnabled;
        /// <summary>
        /// 帖子是否通过审核
        /// </summary>
        public bool PostIsEnabled
        {
            get { return postIsEnabled; }
            set
            {
                if (postIsEnabled == value)
                    return;
                postIsEnabled = value;
                this.NotifyOfPropertyChange(() => PostIsEnabled);
            }
        }

        /// <summary>
        /// Derived in the constructor from PostIsBan, PostIsEnabled, IsEnabled and IsBan. None of
        /// those setters recompute it, so later changes to them are not reflected here unless a
        /// caller also sets this property.
        /// </summary>
        private bool uIIsEnabled;
        /// <summary>
        /// UI 是否通过审核
        /// </summary>
        public bool UIIsEnabled
        {
            get { return uIIsEnabled; }
            set
            {
                if (uIIsEnabled == value)
                    return;
                uIIsEnabled = value;
                this.NotifyOfPropertyChange(() => UIIsEnabled);
            }
        }

        private string auditDescription;
        /// <summary>
        /// 审核描述
        /// </summary>
        public string AuditDescription
        {
            get { return auditDescription; }
            set
            {
                if (String.Equals(auditDescription, value, StringComparison.Ordinal))
                    return;
                auditDescription = value;
                this.NotifyOfPropertyChange(() => AuditDescription);
            }
        }

        private int commentNumber;
        /// <summary>
        /// 评论数量
        /// </summary>
        public int CommentNumber
        {
            get { return commentNumber; }
            set
            {
                if (commentNumber == value)
                    return;
                commentNumber = value;
                this.NotifyOfPropertyChange(() => CommentNumber);
                // Besides notifying, the count drives visibility. Any positive value shows the
                // count; zero or a negative value hides both the count and the review area.
                // Example: going from 0 to 2 shows both, because IsFirst is still set. Going from
                // 2 to 0 hides both. Going from 0 to 5 after that shows only the count, because
                // IsFirst is already cleared.
                if (commentNumber > 0)
                {
                    this.IsShowCommentNumber = true;
                    if (this.IsFirst == true)
                    {
                        this.IsShowReview = true;
                        this.IsFirst = false;
                    }
                }
                else
                {
                    this.IsShowCommentNumber = false;
                    this.IsShowReview = false;
                }
            }
        }

        /// <summary>
        /// Starts true. When the constructor receives a count of 0, its zero branch is what turns
        /// this off.
        /// </summary>
        private bool isShowCommentNumber = true;
        public bool IsShowCommentNumber
        {
            get { return isShowCommentNumber; }
            set
            {
                if (isShowCommentNumber == value)
                    return;
                isShowCommentNumber = value;
                this.NotifyOfPropertyChange(() => IsShowCommentNumber);
            }
        }

        /// <summary>
        /// Starts false. Code in this class turns it on at most once, at the first positive count,
        /// and turns it off whenever the count is zero or negative.
        /// </summary>
        private bool isShowReview;
        public bool IsShowReview
        {
            get { return isShowReview; }
            set
            {
                if (isShowReview == value)
                    return;
                isShowReview = value;
                this.NotifyOfPropertyChange(() => IsShowReview);
            }
        }

        private string parentUserNickName;
        public string ParentUserNickName
        {
            get { return parentUserNickName; }
            set
            {
                if (String.Equals(parentUserNickName, value, StringComparison.Ordinal))
                    return;
                parentUserNickName = value;
                this.NotifyOfPropertyChange(() => ParentUserNickName);
            }
        }

        /// <summary>
        /// Set in this class only through the Floors setter.
        /// </summary>
        private bool isMainPost;
        public bool IsMainPost
        {
            get { return isMainPost; }
            set
            {
                if (isMainPost == value)
                    return;
                isMainPost = value;
                this.NotifyOfPropertyChange(() => IsMainPost);
            }
        }

        private int floors;
        /// <summary>
        /// 用户楼层
        /// </summary>
        public int Floors
        {
            get { return floors; }
            set
            {
                if (floors == value)
                    return;
                floors = value;
                this.NotifyOfPropertyChange(() => Floors);
                // Floor 1 marks the main post, and any other floor clears IsMainPost. A floor of 0
                // passed to the constructor returns early, leaving IsMainPost at its default of
                // false.
                if (floors == 1)
                {
                    IsMainPost = true;
                }
                else
                {
                    IsMainPost = false;
                }
            }
        }

        /// <summary>
        /// Starts at -1, but the constructor replaces it with the caller's value.
        /// </summary>
        private int newCommentCount = -1;
        /// <summary>
        /// 楼中楼评论数量
        /// </summary>
        public int NewCommentCount
        {
            get { return newCommentCount; }
            set
            {
                if (newCommentCount == value)
                    return;
                newCommentCount = value;
                this.NotifyOfPropertyChange(() => NewCommentCount);
            }
        }

        private bool isSelf;
        /// <summary>
        /// 是否是自己发的
        /// </summary>
        public bool IsSelf
        {
            get { return isSelf; }
            set
            {
                if (isSelf == value)
                    return;
                isSelf = value;
                this.NotifyOfPropertyChange(() => IsSelf);
            }
        }

        private bool isLike;
        /// <summary>
        /// 是否赞
        /// </summary>
        public bool IsLike
        {
            get { return isLike; }
            set
            {
                if (isLike == value)
                    return;
                isLike = value;
                this.NotifyOfPropertyChange(() => IsLike);
            }
        }

        private int likeNumber;
        /// <summary>
        /// 赞数量
        /// </summary>
        public int LikeNumber
        {
            get { return likeNumber; }
            set
            {
                if (likeNumber == value)
                    return;
                likeNumber = value;
                this.NotifyOfPropertyChange(() => LikeNumber);
                // Counts above 99 are capped in the text: 150 shows as "99+", while 99 shows as
                // "99". Negative counts show as their number and are visible. Only an exact 0
                // hides the count.
                this.LikeNumberText = likeNumber > 99 ? "99+" : likeNumber.ToString();
                if(likeNumber == 0)
                {
                    this.IsShowLikeNumber = false;
                }
                else
                {
                    this.IsShowLikeNumber = true;
                }
            }
        }

        /// <summary>
        /// Written only by the LikeNumber setter. When the constructor receives 0 likes, that
        /// setter returns early and this stays null.
        /// </summary>
        private string likeNumberText;
        /// <summary>
        /// 赞数量
        /// </summary>
        public string LikeNumberText
        {
            get { return likeNumberText; }
            set
            {
                if (String.Equals(likeNumberText, value, StringComparison.Ordinal))
                    return;
                likeNumberText = value;
                this.NotifyOfPropertyChange(() => LikeNumberText);
            }
        }

        private string likeDateTime;
        /// <summary>
        /// 赞时间
        /// </summary>
        public string LikeDateTime
        {
            get { return likeDateTime; }
            set
            {
                if (String.Equals(likeDateTime, value, StringComparison.Ordinal))
                    return;
                likeDateTime = value;
                this.NotifyOfPropertyChange(() => LikeDateTime);
            }
        }

        /// <summary>
        /// Starts false, which is what hides the count when the constructor receives 0 likes and
        /// the LikeNumber setter never runs.
        /// </summary>
        private bool isShowLikeNumber = false;
        public bool IsShowLikeNumber
        {
            get { return isShowLikeNumber; }
            set
            {
                if (isShowLikeNumber == value)
                    return;
                isShowLikeNumber = value;
                this.NotifyOfPropertyChange(() => IsShowLikeNumber);
            }
        }

        /// <summary>
        /// Not set by the constructor; false until a caller marks the reply.
        /// </summary>
        private bool isDelete;
        /// <summary>
        /// 是否删除
        /// </summary>
        public bool IsDelete
        {
            get { return isDelete; }
            set
            {
                if (isDelete == value)
                    return;
                isDelete = value;
                this.NotifyOfPropertyChange(() => IsDelete);
            }
        }

        private bool isSpeech;
        /// <summary>
        /// 大神评论
        /// </summary>
        public bool IsSpeech
        {
            get { return isSpeech; }
            set
            {
                if (isSpeech == value)
                    return;
                isSpeech = value;
                this.NotifyOfPropertyChange(() => IsSpeech);
            }
        }

        /// <summary>
        /// Not set by the constructor. Null until a caller assigns a collection, and compared by
        /// reference like Pictures.
        /// </summary>
        private BindableCollection<PostReplyContentBindingModel> postReplyContentBingModels;
        /// <summary>
        /// 楼中楼评论
        /// </summary>
        public BindableCollection<PostReplyContentBindingModel> PostReplyContentBingModels
        {
            get { return postReplyContentBingModels; }
            set
            {
                if (Equals(postReplyContentBingModels, value))
                    return;
                postReplyContentBingModels = value;
                this.NotifyOfPropertyChange(() => PostReplyContentBingModels);
            }
        }

        /// <summary>
        /// Starts false. Nothing in this class changes it or links it to the two reply collections.
        /// </summary>
        private bool isAllShow = false;
        /// <summary>
        /// 是否全部展示
        /// </summary>
        public bool IsAllShow
        {
            get { return isAllShow; }
            set
            {
                if (isAllShow == value)
                    return;
                isAllShow = value;
                this.NotifyOfPropertyChange(() => IsAllShow);
            }
        }

        /// <summary>
        /// Not set by the constructor; null until assigned by a caller.
        /// </summary>
        private BindableCollection<PostReplyContentBindingModel> allPostReplyContentBingModels;
        /// <summary>
        /// 全部评论
        /// </summary>
        public BindableCollection<PostReplyContentBindingModel> AllPostReplyContentBingModels
        {
            get { return allPostReplyContentBingModels; }
            set
            {
                if (Equals(allPostReplyContentBingModels, value))
                    return;
                allPostReplyContentBingModels = value;
                this.NotifyOfPropertyChange(() => AllPostReplyContentBingModels);
            }
        }

        /// <summary>
        /// Holds a reply chosen from the nested collections. It starts null, and no code in this
        /// class sets it.
        /// </summary>
        private PostReplyContentBindingModel selectedPostReplyContentBindingModel;

        public PostReplyContentBindingModel SelectedPostReplyContentBindingModel
        {
            get
            {
                return selectedPostReplyContentBindingModel;
            }
            set
            {
                if (Equals(this.selectedPostReplyContentBindingModel, value))
                    return;
                this.selectedPostReplyContentBindingModel = value;
                this.NotifyOfPropertyChange(() => this.SelectedPostReplyContentBindingModel);
            }
        }
        #endregion
    }
}
