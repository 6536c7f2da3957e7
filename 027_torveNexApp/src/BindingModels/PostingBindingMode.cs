/*
 * Bindable view state for one post in a list: author, content, tag, flags, counts and last reply,
 * plus brushes derived from some of them. The full constructor formats both DateTime arguments as
 * text, caps three counts at "999+" for display, and computes UIIsEnabled from IsEnabled and IsBan
 * once. Three setters have side effects: Tag recomputes TagBackground, IsRead picks
 * TitleForeground, and NewReplyCount sets Foreground and IsNewCommentsExist from the count and the
 * current IsBan. The two-argument constructor sets only Id and ModuleId and runs none of this.
 */
using Stylet;
using System;
using System.Windows.Media;

namespace torveNex.App.BindingModels
{
    public class PostingBindingMode : PropertyChangedBase
    {

        private string _id;

        public string Id
        {
            get { return _id; }
            set
            {
                // All string setters here compare ordinally, so values differing only in case
                // still count as changes and notify.
                if (string.Equals(_id, value, StringComparison.Ordinal))
                    return;

                _id = value;
                NotifyOfPropertyChange(nameof(Id));
            }
        }

        private string _moduleId;

        public string ModuleId
        {
            get { return _moduleId; }
            set
            {
                if (string.Equals(_moduleId, value, StringComparison.Ordinal))
                    return;

                _moduleId = value;
                NotifyOfPropertyChange(nameof(ModuleId));
            }
        }

        private string _user;

        public string User
        {
            get { return _user; }
            set
            {
                if (string.Equals(_user, value, StringComparison.Ordinal))
                    return;

                _user = value;
                NotifyOfPropertyChange(nameof(User));
            }
        }

        private string _userId;

        public string UserId
        {
            get { return _userId; }
            set
            {
                if (string.Equals(_userId, value, StringComparison.Ordinal))
                    return;

                _userId = value;
                NotifyOfPropertyChange(nameof(UserId));
            }
        }

        private string _userPhone;

        public string UserPhone
        {
            get { return _userPhone; }
            set
            {
                if (string.Equals(_userPhone, value, StringComparison.Ordinal))
                    return;

                _userPhone = value;
                NotifyOfPropertyChange(nameof(UserPhone));
            }
        }

        private string _userHeadImgUrl;

        public string UserHeadImgUrl
        {
            get { return _userHeadImgUrl; }
            set
            {
                if (string.Equals(_userHeadImgUrl, value, StringComparison.Ordinal))
                    return;

                _userHeadImgUrl = value;
                NotifyOfPropertyChange(nameof(UserHeadImgUrl));
            }
        }

        private string _userAvatar;

        public string UserAvatar
        {
            get { return _userAvatar; }
            set
            {
                if (string.Equals(_userAvatar, value, StringComparison.Ordinal))
                    return;

                _userAvatar = value;
                NotifyOfPropertyChange(nameof(UserAvatar));
            }
        }

        private int _userLevel;

        public int UserLevel
        {
            get { return _userLevel; }
            set
            {
                if (_userLevel == value)
                    return;

                _userLevel = value;
                NotifyOfPropertyChange(nameof(UserLevel));
            }
        }

        private string _userLevelIcon;

        public string UserLevelIcon
        {
            get { return _userLevelIcon; }
            set
            {
                if (string.Equals(_userLevelIcon, value, StringComparison.Ordinal))
                    return;

                _userLevelIcon = value;
                NotifyOfPropertyChange(nameof(UserLevelIcon));
            }
        }

        private string _title;

        public string Title
        {
            get { return _title; }
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;

                _title = value;
                NotifyOfPropertyChange(nameof(Title));
            }
        }

        private string _content;

        public string Content
        {
            get { return _content; }
            set
            {
                if (string.Equals(_content, value, StringComparison.Ordinal))
                    return;

                _content = value;
                NotifyOfPropertyChange(nameof(Content));
            }
        }

        private string _pictures;

        public string Pictures
        {
            get { return _pictures; }
            set
            {
                if (string.Equals(_pictures, value, StringComparison.Ordinal))
                    return;

                _pictures = value;
                NotifyOfPropertyChange(nameof(Pictures));
            }
        }

        private BindableCollection<TopicViewModel> _topics;

        public BindableCollection<TopicViewModel> Topics
        {
            get { return _topics; }
            set
            {
                // Neither constructor assigns Topics, so it stays null until SetTopics receives
                // non-blank text.
                if (Equals(_topics, value))
                    return;

                _topics = value;
                NotifyOfPropertyChange(nameof(Topics));
            }
        }

        /// <summary>
        /// Builds one TopicViewModel per comma-separated piece, untrimmed and with empty pieces
        /// kept: "x,,y" gives "x", "" and "y". A new collection replaces the old one so Topics
        /// raises its change; null or whitespace-only input keeps the old value.
        /// </summary>
        public void SetTopics(string topics)
        {
            if (!string.IsNullOrWhiteSpace(topics))
            {
                string[] t_topics = topics.Split(',');
                if (t_topics.Length > 0)
                {
                    Topics = new BindableCollection<TopicViewModel>();
                    foreach (var item in t_topics)
                    {
                        Topics.Add(new TopicViewModel() { TopicName = item });
                    }
                }
            }
        }

        private string _topic;

        /// <summary>
        /// A separate plain string; nothing in this class links it to Topics or SetTopics.
        /// </summary>
        public string Topic
        {
            get { return _topic; }
            set
            {
                if (string.Equals(_topic, value, StringComparison.Ordinal))
                    return;

                _topic = value;
                NotifyOfPropertyChange(nameof(Topic));
            }
        }

        /// <summary>
        /// Holds the raw tag as an int; SetTagBackground casts it to PostTagEnum to choose the
        /// brush.
        /// </summary>
        private int tag;

        public int Tag
        {
            get { return tag; }
            set
            {
                // Returning on an equal value also skips SetTagBackground, so in the full
                // constructor a tag equal to the initial 0 leaves TagBackground at null.
                if (tag == value)
                    return;

                tag = value;
                NotifyOfPropertyChange(nameof(Tag));
                // Runs after Tag's own notification; the brush assignment then raises
                // TagBackground's notification separately.
                SetTagBackground();
            }
        }

        private string _tagText;

        public string TagText
        {
            get { return _tagText; }
            set
            {
                if (string.Equals(_tagText, value, StringComparison.Ordinal))
                    return;

                _tagText = value;
                NotifyOfPropertyChange(nameof(TagText));
            }
        }

        private SolidColorBrush _tagBackground;

        /// <summary>
        /// Null until SetTagBackground reaches a case with a brush; only SetTagBackground writes
        /// it.
        /// </summary>
        public SolidColorBrush TagBackground
        {
            get { return _tagBackground; }
            set
            {
                if (Equals(_tagBackground, value))
                    return;

                _tagBackground = value;
                NotifyOfPropertyChange(nameof(TagBackground));
            }
        }

        /// <summary>
        /// Maps each named PostTagEnum value to a SolidColorBrush with fixed RGB channels, or to
        /// null for the 无 case, and stores it in TagBackground. The cast does not validate, so an
        /// int matching no case leaves TagBackground as it was rather than resetting it. Each
        /// matched brush case builds a new brush instance.
        /// </summary>
        public void SetTagBackground()
        {
            // An unfrozen SolidColorBrush is tied to the thread that creates it, so building it
            // inside Execute.OnUIThread lets UI-thread bindings use it even when Tag is set from
            // another thread.
            Execute.OnUIThread(() =>
            {
                switch ((PostTagEnum)Tag)
                {
                    case PostTagEnum.无:
                        TagBackground = null;
                        break;
                    case PostTagEnum.置顶:
                        TagBackground = new SolidColorBrush(Color.FromRgb(255, 103, 0));
                        break;
                    case PostTagEnum.特殊:
                        TagBackground = new SolidColorBrush(Color.FromRgb(129, 80, 241));
                        break;
                    case PostTagEnum.推荐:
                        TagBackground = new SolidColorBrush(Color.FromRgb(17, 170, 102));
                        break;
                    case PostTagEnum.官方:
                        TagBackground = new SolidColorBrush(Color.FromRgb(50, 150, 250));
                        break;
                    case PostTagEnum.火热:
                        TagBackground = new SolidColorBrush(Color.FromRgb(240, 45, 99));
                        break;
                    case PostTagEnum.活动:
                        TagBackground = new SolidColorBrush(Color.FromRgb(255, 156, 0));
                        break;
                    case PostTagEnum.精华:
                        TagBackground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                        break;
                }
            });
        }

        private bool _isTop;

        public bool IsTop
        {
            get { return _isTop; }
            set
            {
                if (_isTop == value)
                    return;

                _isTop = value;
                NotifyOfPropertyChange(nameof(IsTop));
            }
        }

        private bool _isEnabled;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled == value)
                    return;

                _isEnabled = value;
                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }

        private bool _isBan;

        /// <summary>
        /// Read by the NewReplyCount setter and by the full constructor for UIIsEnabled; changing
        /// it later recomputes neither Foreground nor UIIsEnabled.
        /// </summary>
        public bool IsBan
        {
            get { return _isBan; }
            set
            {
                if (_isBan == value)
                    return;

                _isBan = value;
                NotifyOfPropertyChange(nameof(IsBan));
            }
        }

        private string _createdTime;

        /// <summary>
        /// Kept as text, not DateTime: the full constructor formats it with "yyyy/MM/dd HH:mm:ss",
        /// where "/" and ":" are the current culture's date and time separators.
        /// </summary>
        public string CreatedTime
        {
            get { return _createdTime; }
            set
            {
                if (string.Equals(_createdTime, value, StringComparison.Ordinal))
                    return;

                _createdTime = value;
                NotifyOfPropertyChange(nameof(CreatedTime));
            }
        }

        private int viewCount;

        public int ViewCount
        {
            get { return viewCount; }
            set
            {
                if (viewCount == value)
                    return;

                viewCount = value;
                NotifyOfPropertyChange(nameof(ViewCount));
            }
        }

        private int replyCount;

        /// <summary>
        /// Raw count; ReplyCountText is derived from it only in the full constructor, so setting
        /// ReplyCount later does not update that text.
        /// </summary>
        public int ReplyCount
        {
            get { return replyCount; }
            set
            {
                if (replyCount == value)
                    return;

                replyCount = value;
                NotifyOfPropertyChange(nameof(ReplyCount));
            }
        }

        private string _lastReplyUser;

        public string LastReplyUser
        {
            get { return _lastReplyUser; }
            set
            {
                if (string.Equals(_lastReplyUser, value, StringComparison.Ordinal))
                    return;

                _lastReplyUser = value;
                NotifyOfPropertyChange(nameof(LastReplyUser));
            }
        }

        private string _lastReplyUserId;

        public string LastReplyUserId
        {
            get { return _lastReplyUserId; }
            set
            {
                if (string.Equals(_lastReplyUserId, value, StringComparison.Ordinal))
                    return;

                _lastReplyUserId = value;
                NotifyOfPropertyChange(nameof(LastReplyUserId));
            }
        }

        private string _lastReplyTime;

        /// <summary>
        /// Text in the same "yyyy/MM/dd HH:mm:ss" form as CreatedTime.
        /// </summary>
        public string LastReplyTime
        {
            get { return _lastReplyTime; }
            set
            {
                if (string.Equals(_lastReplyTime, value, StringComparison.Ordinal))
                    return;

                _lastReplyTime = value;
                NotifyOfPropertyChange(nameof(LastReplyTime));
            }
        }

        private bool _isView;

        public bool IsView
        {
            get { return _isView; }
            set
            {
                if (_isView == value)
                    return;

                _isView = value;
                NotifyOfPropertyChange(nameof(IsView));
            }
        }

        private string _banDescription;

        public string BanDescription
        {
            get { return _banDescription; }
            set
            {
                if (string.Equals(_banDescription, value, StringComparison.Ordinal))
                    return;

                _banDescription = value;
                NotifyOfPropertyChange(nameof(BanDescription));
            }
        }

        private string _auditDescription;

        public string AuditDescription
        {
            get { return _auditDescription; }
            set
            {
                if (string.Equals(_auditDescription, value, StringComparison.Ordinal))
                    return;

                _auditDescription = value;
                NotifyOfPropertyChange(nameof(AuditDescription));
            }
        }

        private bool _UIIsEnabled;

        /// <summary>
        /// Set once in the full constructor to IsEnabled &amp;&amp; !IsBan; this property does not
        /// follow later changes to either flag.
        /// </summary>
        public bool UIIsEnabled
        {
            get { return _UIIsEnabled; }
            set
            {
                if (_UIIsEnabled == value)
                    return;

                _UIIsEnabled = value;
                NotifyOfPropertyChange(nameof(UIIsEnabled));
            }
        }

        private int _postLikeCount;

        /// <summary>
        /// As with ReplyCount, changing this later leaves PostLikeCountText as the constructor set
        /// it.
        /// </summary>
        public int PostLikeCount
        {
            get { return _postLikeCount; }
            set
            {
                if (_postLikeCount == value)
                    return;

                _postLikeCount = value;
                NotifyOfPropertyChange(nameof(PostLikeCount));
            }
        }

        private bool _isLike;

        public bool IsLike
        {
            get { return _isLike; }
            set
            {
                if (_isLike == value)
                    return;

                _isLike = value;
                NotifyOfPropertyChange(nameof(IsLike));
            }
        }

        private int _commentCount;

        /// <summary>
        /// Changing this later leaves CommentCountText as the constructor set it.
        /// </summary>
        public int CommentCount
        {
            get { return _commentCount; }
            set
            {
                if (_commentCount == value)
                    return;

                _commentCount = value;
                NotifyOfPropertyChange(nameof(CommentCount));
            }
        }

        /// <summary>
        /// Starts false and neither constructor assigns it, so the setter's brush logic runs only
        /// once a caller sets true.
        /// </summary>
        private bool isRead;

        public bool IsRead
        {
            get { return isRead; }
            set
            {
                if (isRead == value)
                    return;

                isRead = value;
                NotifyOfPropertyChange(nameof(IsRead));

                // Picks TitleForeground on the UI thread: (159,236,255) once read, (56,220,255)
                // when unread, the same RGB the full constructor starts with, so switching back to
                // false restores the initial look.
                Execute.OnUIThread(() =>
                {
                    if (isRead)
                    {
                        TitleForeground = new SolidColorBrush(Color.FromRgb(159, 236, 255));
                    }
                    else
                    {
                        TitleForeground = new SolidColorBrush(Color.FromRgb(56, 220, 255));
                    }
                });
            }
        }

        private SolidColorBrush _foreground;

        /// <summary>
        /// Written only by the NewReplyCount setter, so it stays null until NewReplyCount changes
        /// from its initial -1.
        /// </summary>
        public SolidColorBrush Foreground
        {
            get { return _foreground; }
            set
            {
                if (Equals(_foreground, value))
                    return;

                _foreground = value;
                NotifyOfPropertyChange(nameof(Foreground));
            }
        }

        private SolidColorBrush _titleForeground;

        public SolidColorBrush TitleForeground
        {
            get { return _titleForeground; }
            set
            {
                if (Equals(_titleForeground, value))
                    return;

                _titleForeground = value;
                NotifyOfPropertyChange(nameof(TitleForeground));
            }
        }

        private bool _isNewCommentsExist;

        /// <summary>
        /// Set by the NewReplyCount setter: true only when the post is not banned and the count is
        /// above 0.
        /// </summary>
        public bool IsNewCommentsExist
        {
            get { return _isNewCommentsExist; }
            set
            {
                if (_isNewCommentsExist == value)
                    return;

                _isNewCommentsExist = value;
                NotifyOfPropertyChange(nameof(IsNewCommentsExist));
            }
        }

        /// <summary>
        /// The initial -1 makes a first assignment of 0 a real change, so Foreground still gets
        /// set; assigning -1 itself is skipped and leaves Foreground null.
        /// </summary>
        private int newReplyCount = -1;

        public int NewReplyCount
        {
            get { return newReplyCount; }
            set
            {
                if (newReplyCount == value)
                    return;

                newReplyCount = value;
                NotifyOfPropertyChange(nameof(NewReplyCount));

                // Reads IsBan at this moment, so IsBan has to be set first, as the full
                // constructor does. Not banned with 3 new replies gives (218,43,46) and
                // IsNewCommentsExist true; not banned with 0 gives (33,216,255) and false; banned
                // gives FromArgb(76,255,255,255), alpha 76 of 255, and false whatever the count.
                if (!IsBan)
                {
                    // Any count of 0 or below, including -1 assigned after another value, takes
                    // the else branch.
                    if (newReplyCount > 0)
                    {
                        Foreground = new SolidColorBrush(Color.FromRgb(218, 43, 46));
                        IsNewCommentsExist = true;
                    }
                    else
                    {
                        Foreground = new SolidColorBrush(Color.FromRgb(33, 216, 255));
                        IsNewCommentsExist = false;
                    }
                }
                else
                {
                    Foreground = new SolidColorBrush(Color.FromArgb(76, 255, 255, 255));
                    IsNewCommentsExist = false;
                }
            }
        }

        /// <summary>
        /// Assigns everything through the setters, so the Tag and NewReplyCount side effects run;
        /// IsBan is assigned before NewReplyCount, which the Foreground choice depends on. Topics,
        /// Topic and IsRead are left at their defaults.
        /// </summary>
        public PostingBindingMode(string id, string moduleId, string user, string userId, string userPhone, string userHeadImgUrl, string userAvatar, int userLevel, string userLevelIcon, string title, string content, string pictures, int tag, string tagText, bool isTop, bool isEnabled, bool isBan, DateTime createdTime, int viewCount, int replyCount, string lastReplyUser, string lastReplyUserId, DateTime lastReplyTime, bool isView, string banDescription, string auditDescription, int newReplyCount, int postLikeCount, bool isLike, int commentCount)
        {
            Id = id;
            ModuleId = moduleId;
            User = user;
            UserId = userId;
            UserPhone = userPhone;
            UserHeadImgUrl = userHeadImgUrl;
            UserAvatar = userAvatar;
            UserLevel = userLevel;
            UserLevelIcon = userLevelIcon;
            Title = title;
            Content = content;
            Pictures = pictures;
            Tag = tag;
            TagText = tagText;
            IsTop = isTop;
            IsEnabled = isEnabled;
            IsBan = isBan;
            CreatedTime = createdTime.ToString("yyyy/MM/dd HH:mm:ss");
            ViewCount = viewCount;
            ReplyCount = replyCount;
            // Caps the display text: 1500 gives "999+", 999 gives "999" and 0 gives "0", while
            // ReplyCount keeps 1500; a negative input such as -2 passes through as "-2".
            ReplyCountText = replyCount > 999 ? 999.ToString() + "+" : replyCount.ToString();
            LastReplyUser = lastReplyUser;
            LastReplyUserId = lastReplyUserId;
            LastReplyTime = lastReplyTime.ToString("yyyy/MM/dd HH:mm:ss");
            IsView = isView;
            BanDescription = banDescription;
            AuditDescription = auditDescription;
            NewReplyCount = newReplyCount;
            PostLikeCount = postLikeCount;
            CommentCount = commentCount;
            // The same cap applies to likes and comments: 1000 becomes "999+" and 42 stays "42".
            PostLikeCountText = postLikeCount > 999 ? 999.ToString() + "+" : postLikeCount.ToString();
            CommentCountText = commentCount > 999 ? 999.ToString() + "+" : commentCount.ToString();
            IsLike = isLike;

            // Computed once: true only when the post is enabled and not banned, so IsEnabled true
            // with IsBan true gives false.
            if (IsEnabled && !IsBan)
            {
                UIIsEnabled = true;
            }
            else
            {
                UIIsEnabled = false;
            }

            // Sets the unread title brush on the UI thread, because IsRead starts false and its
            // setter does not run for the default value.
            Execute.OnUIThread(() =>
            {
                TitleForeground = new SolidColorBrush(Color.FromRgb(56, 220, 255));
            });
        }

        /// <summary>
        /// Only Id and ModuleId are set; TagBackground, Foreground and TitleForeground stay null,
        /// NewReplyCount stays -1 and the three count texts stay null.
        /// </summary>
        public PostingBindingMode(string id, string moduleId)
        {
            Id = id;
            ModuleId = moduleId;
        }

        /// <summary>
        /// Display string for ReplyCount with the 999+ cap, written only by the full constructor.
        /// </summary>
        private string _replyCountText;
        public string ReplyCountText
        {
            get { return _replyCountText; }
            set
            {
                if (string.Equals(_replyCountText, value, StringComparison.Ordinal))
                    return;

                _replyCountText = value;
                NotifyOfPropertyChange(nameof(ReplyCountText));
            }
        }

        /// <summary>
        /// Display string for PostLikeCount with the same cap, written only by the full
        /// constructor.
        /// </summary>
        private string _postLikeCountText;
        public string PostLikeCountText
        {
            get { return _postLikeCountText; }
            set
            {
                if (string.Equals(_postLikeCountText, value, StringComparison.Ordinal))
                    return;

                _postLikeCountText = value;
                NotifyOfPropertyChange(nameof(PostLikeCountText));
            }
        }

        /// <summary>
        /// Display string for CommentCount with the same cap, written only by the full constructor.
        /// </summary>
        private string _commentCountText;
        public string CommentCountText
        {
            get { return _commentCountText; }
            set
            {
                if (string.Equals(_commentCountText, value, StringComparison.Ordinal))
                    return;

                _commentCountText = value;
                NotifyOfPropertyChange(nameof(CommentCountText));
            }
        }
    }
}
