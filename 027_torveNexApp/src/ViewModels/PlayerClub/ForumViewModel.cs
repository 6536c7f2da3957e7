/*
 * Runs a forum screen: it loads the rules, up to eight modules, a paged post list, one post's
 * replies with their comments, and the user's reply and like counters, and turns each response
 * into binding models. PostsSelectIndex switches between the post list (0) and one post's replies
 * (1), while PageSelectIndex chooses the main page (0) or one of four child pages built on first
 * use. Most reloads go through TimerAction and a one-shot 500 ms timer, so only the last request
 * in a burst runs. Page and Size are shared by both loaders, and Postings marks opened posts as
 * read.
 */
using torveNex.App.BindingModels;
using torveNex.App.Controls;
using torveNex.App.EventMessages;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos.BBS;
using torveNex.Web.nordeTiaServer.Entity;
using Newtonsoft.Json;
using Stylet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace torveNex.App.ViewModels.PlayerClub
{
    public class ForumViewModel : Screen, IHandle<LoginOutEventMessage>
    {
        /// <summary>
        /// Folder under the application base directory. It is deleted with all its contents the
        /// first time the view loads. Image downloads go to a different folder,
        /// Resource\ForumResources under the current directory, which is not cleared here.
        /// </summary>
        private string CopyPath = AppDomain.CurrentDomain.BaseDirectory + "\\Resource\\Forum";
        #region 字段
        /// <summary>
        /// Server client used for every forum request. Handlers check a response for Code 0, and
        /// most also check Success, before they read its Data.
        /// </summary>
        private IiGameServerClient iiGameServerClient;
        private IWindowManager windowManager;
        private IEventAggregator eventAggregator;
        /// <summary>
        /// Creates the four child page view models on first use. Each one is kept and reused
        /// afterwards.
        /// </summary>
        private IViewModelFactory viewModelFactory;
        /// <summary>
        /// Child pages stay null until the matching Show method first runs, and are reused after
        /// that. Because of this, their BackClick and SkipClick handlers are attached exactly once.
        /// </summary>
        private Forum.MyPostViewModel myPostViewModel;
        private Forum.ReplyViewModel replyViewModel;
        private Forum.LikeViewModel likeViewModel;
        private Forum.MyLikeViewModel myLikeViewModel;
        private bool loading;
        /// <summary>
        /// One-shot timer shared by every deferred reload. Each Change(500, Timeout.Infinite)
        /// restarts its countdown, so a burst of requests yields one callback, and that callback
        /// uses the TimerAction assigned last.
        /// </summary>
        protected Timer Timer;
        /// <summary>
        /// Loader run when Timer fires, either the post list loader or the reply list loader. Every
        /// site that starts the timer assigns this first, so it is set before the first callback.
        /// </summary>
        private Action TimerAction;
        /// <summary>
        /// Dialog view models are built directly rather than through the factory. Each is created
        /// on first use and reused on later openings.
        /// </summary>
        private Forum.InvitationViewModel InvitationViewModel;
        private Forum.PostReplyViewModel PostReplyViewModel;
        /// <summary>
        /// Page is 1-based and Size is the page size, and both loaders share them. Back, BackClick,
        /// SelectionChanged, PostDetails and the three SkipClick handlers that load replies all
        /// reset Page to 1.
        /// </summary>
        private int page = 1;
        private int size = 20;
        private int moduleIdSelectedIndex;
        private int pageCount;
        /// <summary>
        /// Starts true, and every load sets it true whenever PageCount is 1 or less.
        /// </summary>
        private bool nullData = true;
        private BindableCollection<PostingBindingMode> postingBindingModes = new BindableCollection<PostingBindingMode>();
        private BindableCollection<ModuleBindingModel> moduleBindingModels = new BindableCollection<ModuleBindingModel>();
        private ModuleBindingModel selectedModuleBindingModel;
        private PostingBindingMode selectedPostingBindingMode;
        /// <summary>
        /// 0 shows the post list and 1 shows the replies of one post. Skip and PageChanged choose
        /// their loader from this value, and its setter keeps IsInvitation true only at 0.
        /// </summary>
        private int postsSelectIndex;
        /// <summary>
        /// 0 is the main forum page. Values 1 to 4 are set by ShowMyPost, ShowMyReply, ShowLike and
        /// ShowMyLike in that order.
        /// </summary>
        private int pageSelectIndex;
        private PostReplyBindingModel postReplyBindingModel;
        private bool isSimple;
        /// <summary>
        /// Ids of posts opened through the parameterless reply loader, which list loads use to mark
        /// matching posts as read. An id is appended on each opening, so one id may appear more
        /// than once, and nothing in this class removes ids.
        /// </summary>
        private List<string> postings = new List<string>();
        private bool isInvitation = true;
        private bool isPosted;
        private bool isSpeech;
        /// <summary>
        /// Set by the first OnViewLoaded. Until then SelectionChanged, PostDetails and Skip return
        /// without scheduling anything, and the folder cleanup runs only once per instance.
        /// </summary>
        private bool Inited;
        private KeyValueModel selectedKeyValueModel;
        #endregion 字段

        /// <summary>
        /// Subscribing here lets Handle receive LoginOutEventMessage. The timer uses the
        /// single-callback constructor, which leaves it stopped with an infinite due time until the
        /// first Change call.
        /// </summary>
        public ForumViewModel(IEventAggregator eventAggregator,
                              IiGameServerClient iiGameServerClient, IWindowManager windowManager, IViewModelFactory viewModelFactory)
        {
            eventAggregator.Subscribe(this);
            this.iiGameServerClient = iiGameServerClient;
            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;
            this.viewModelFactory = viewModelFactory;

            Timer = new Timer(PageChangedTimerCallback);
        }

        protected override void OnViewLoaded()
        {
            // Runs once per instance. Any exception from deleting the folder is swallowed, so the
            // loads below still start.
            if (!Inited)
            {
                try
                {
                    if (Directory.Exists(CopyPath))
                    {
                        Directory.Delete(CopyPath, true);
                    }
                }
                catch (Exception)
                {
                }

                Inited = true;
            }

            // These loaders are async void and are not awaited, so rules, modules and counters
            // arrive in whatever order the server answers. The post list itself is scheduled only
            // after GetModuleList has chosen a module.
            GetForumRuleList();
            GetModuleList();

            // Each load of the view returns to list mode. The setter does nothing if the index is
            // already 0, so IsInvitation is left as it is in that case.
            PostsSelectIndex = 0;

            // Reply and like counters need a logged-in user. Without ConstConfig.UserDto they keep
            // their last values, which are "0" initially.
            if (ConstConfig.UserDto != null)
            {
                UserRemind(ConstConfig.UserDto.UserId);
            }
        }

        /// <summary>
        /// System.Threading.Timer calls this on a thread-pool thread about 500 ms after the last
        /// Change call. It runs the loader TimerAction holds when the timer fires, not the one it
        /// held when the timer was started.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            TimerAction();
        }

        public Forum.MyPostViewModel MyPostViewModel
        {
            get => myPostViewModel;
            set
            {
                if (Equals(myPostViewModel, value))
                {
                    return;
                }

                myPostViewModel = value;
                NotifyOfPropertyChange(() => MyPostViewModel);
            }
        }

        public Forum.ReplyViewModel ReplyViewModel
        {
            get => replyViewModel;
            set
            {
                if (Equals(replyViewModel, value))
                {
                    return;
                }

                replyViewModel = value;
                NotifyOfPropertyChange(() => ReplyViewModel);
            }
        }

        public Forum.LikeViewModel LikeViewModel
        {
            get => likeViewModel;
            set
            {
                if (Equals(likeViewModel, value))
                {
                    return;
                }

                likeViewModel = value;
                NotifyOfPropertyChange(() => LikeViewModel);
            }
        }


        public Forum.MyLikeViewModel MyLikeViewModel
        {
            get => myLikeViewModel;
            set
            {
                if (Equals(myLikeViewModel, value))
                {
                    return;
                }

                myLikeViewModel = value;
                NotifyOfPropertyChange(() => MyLikeViewModel);
            }
        }

        /// <summary>
        /// True from the moment GetPostingList clears the list until its overload finishes. The
        /// reply loader never changes it.
        /// </summary>
        public bool Loading
        {
            get => loading;
            set
            {
                if (loading == value)
                {
                    return;
                }

                loading = value;
                NotifyOfPropertyChange(() => Loading);
            }
        }

        public int ModuleIdSelectedIndex
        {
            get => moduleIdSelectedIndex;
            set
            {
                if (moduleIdSelectedIndex == value)
                {
                    return;
                }

                moduleIdSelectedIndex = value;
                NotifyOfPropertyChange(() => ModuleIdSelectedIndex);
            }
        }

        public int Page
        {
            get => page;
            set
            {
                if (page == value)
                {
                    return;
                }

                page = value;
                NotifyOfPropertyChange(() => Page);
            }
        }

        /// <summary>
        /// Both loaders send this as the page size, and the list loader divides Total by it, so it
        /// has to stay above 0.
        /// </summary>
        public int Size
        {
            get => size;
            set
            {
                if (size == value)
                {
                    return;
                }

                size = value;
                NotifyOfPropertyChange(() => Size);
            }
        }

        /// <summary>
        /// Page count for the current mode. The list loader computes it from Total and Size, while
        /// the reply loader takes PageTotal as sent. Skip clamps the requested page to this value.
        /// </summary>
        public int PageCount
        {
            get => pageCount;
            set
            {
                if (pageCount == value)
                {
                    return;
                }

                pageCount = value;
                NotifyOfPropertyChange(() => PageCount);
            }
        }

        public bool NullData
        {
            get => nullData;
            set
            {
                if (nullData == value)
                {
                    return;
                }

                nullData = value;
                NotifyOfPropertyChange(() => NullData);
            }
        }

        /// <summary>
        /// True when PageCount is below 6. Both loaders set it together with PageCount.
        /// </summary>
        public bool IsSimple
        {
            get => isSimple;
            set
            {
                if (isSimple == value)
                {
                    return;
                }

                isSimple = value;
                NotifyOfPropertyChange(() => IsSimple);
            }
        }

        /// <summary>
        /// Rows of the post list. They are cleared before every list request and refilled only when
        /// a successful response carries DataList.
        /// </summary>
        public BindableCollection<PostingBindingMode> PostingBindingModes
        {
            get => postingBindingModes;
            set
            {
                if (Equals(postingBindingModes, value))
                {
                    return;
                }

                postingBindingModes = value;
                NotifyOfPropertyChange(() => PostingBindingModes);
            }
        }

        /// <summary>
        /// Holds at most eight modules, because GetModuleList stops adding once the count reaches
        /// 8.
        /// </summary>
        public BindableCollection<ModuleBindingModel> ModuleBindingModels
        {
            get => moduleBindingModels;
            set
            {
                if (Equals(moduleBindingModels, value))
                {
                    return;
                }

                moduleBindingModels = value;
                NotifyOfPropertyChange(() => ModuleBindingModels);
            }
        }

        /// <summary>
        /// Module whose posts GetPostingList loads. It is set to the first module after the module
        /// load and to the invitation dialog's choice. After a reply load it becomes the module of
        /// the opened post, or null when that module is not among the loaded modules.
        /// </summary>
        public ModuleBindingModel SelectedModuleBindingModel
        {
            get => selectedModuleBindingModel;
            set
            {
                if (Equals(selectedModuleBindingModel, value))
                {
                    return;
                }

                selectedModuleBindingModel = value;
                NotifyOfPropertyChange(() => SelectedModuleBindingModel);
            }
        }

        /// <summary>
        /// Post whose replies the parameterless reply loader fetches. After replies load, it is
        /// replaced by a new object that holds only the post id and module id.
        /// </summary>
        public PostingBindingMode SelectedPostingBindingMode
        {
            get => selectedPostingBindingMode;
            set
            {
                if (Equals(selectedPostingBindingMode, value))
                {
                    return;
                }

                selectedPostingBindingMode = value;
                NotifyOfPropertyChange(() => SelectedPostingBindingMode);
            }
        }

        public int PostsSelectIndex
        {
            get => postsSelectIndex;
            set
            {
                if (postsSelectIndex == value)
                {
                    return;
                }

                postsSelectIndex = value;
                NotifyOfPropertyChange(() => PostsSelectIndex);
                // IsInvitation follows this index: it is true for list mode (0) and false for any
                // other value.
                if (postsSelectIndex == 0)
                {
                    IsInvitation = true;
                }
                else
                {
                    IsInvitation = false;
                }
            }
        }

        public int PageSelectIndex
        {
            get => pageSelectIndex;
            set
            {
                if (pageSelectIndex == value)
                {
                    return;
                }

                pageSelectIndex = value;
                NotifyOfPropertyChange(() => PageSelectIndex);
            }
        }

        public PostReplyBindingModel PostReplyBindingModel
        {
            get => postReplyBindingModel;
            set
            {
                if (Equals(postReplyBindingModel, value))
                {
                    return;
                }

                postReplyBindingModel = value;
                NotifyOfPropertyChange(() => PostReplyBindingModel);
            }
        }

        private List<string> Postings
        {
            get => postings;
            set
            {
                if (Equals(postings, value))
                {
                    return;
                }

                postings = value;
                NotifyOfPropertyChange(() => Postings);
            }
        }

        public bool IsInvitation
        {
            get => isInvitation;
            set
            {
                if (isInvitation == value)
                {
                    return;
                }

                isInvitation = value;
                NotifyOfPropertyChange(() => IsInvitation);
            }
        }

        /// <summary>
        /// 是否可发帖
        /// </summary>
        public bool IsPosted
        {
            get => isPosted;
            set
            {
                if (isPosted == value)
                {
                    return;
                }

                isPosted = value;
                NotifyOfPropertyChange(() => IsPosted);
            }
        }

        /// <summary>
        /// 是否可发言
        /// </summary>
        public bool IsSpeech
        {
            // Besides gating speech here, the current value is copied into every reply and comment
            // row built afterwards.
            get => isSpeech;
            set
            {
                if (isSpeech == value)
                {
                    return;
                }

                isSpeech = value;
                NotifyOfPropertyChange(() => IsSpeech);
            }
        }

        /// <summary>
        /// Clears the visible rows and raises Loading before any request. Returns at once when no
        /// module is selected, as after an empty module response. The overload is async void and
        /// not awaited, so the counter refresh below runs alongside the list request.
        /// </summary>
        private async void GetPostingList()
        {
            if (SelectedModuleBindingModel == null)
            {
                return;
            }

            PostingBindingModes.Clear();
            Loading = true;

            GetPostingList(SelectedModuleBindingModel.Id, Page, Size);
            if (ConstConfig.UserDto != null)
            {
                UserRemind(ConstConfig.UserDto.UserId);
            }
        }

        /// <summary>
        /// Fills the post list for one module page and sets the posting rights read by the view and
        /// by reply rows. It clears Loading at the end.
        /// </summary>
        private async void GetPostingList(string moduleId, int page, int size)
        {
            // Rights are decided before the list request. An unrestricted module allows both
            // posting and speaking. A restricted module starts with both false, and only the
            // module-auth response for a logged-in user can turn them on, so a guest keeps both
            // false.
            if (!SelectedModuleBindingModel.IsLimitSpeech)
            {
                IsPosted = true;
                IsSpeech = true;
            }
            else
            {
                IsPosted = false;
                IsSpeech = false;
                if (ConstConfig.UserDto != null)
                {
                    //获取模块用户的权限
                    var ModuleAuthResponse = await iiGameServerClient?.GetModuleAuth(ConstConfig.UserDto.UserId, moduleId);

                    // A failed auth response, or one with no Data, leaves both flags false for the
                    // restricted module.
                    if (ModuleAuthResponse.Code == 0 && ModuleAuthResponse.Success)
                    {
                        if (ModuleAuthResponse.Data != null)
                        {
                            IsPosted = ModuleAuthResponse.Data.IsPosted;
                            IsSpeech = ModuleAuthResponse.Data.IsSpeech;
                        }
                    }
                }
            }

            // The list request starts only after the auth check has finished, so IsPosted and
            // IsSpeech are settled before any rows appear.
            var responseInfo = await iiGameServerClient?.GetPostingList(moduleId, page, size);
            if (responseInfo != null)
            {
                if (responseInfo.Code == 0 && responseInfo.Success)
                {
                    if (responseInfo.Data != null)
                    {
                        if (responseInfo.Data.DataList != null)
                        {
                            // Cleared again right before refilling, so the collection holds only
                            // the rows of this response.
                            PostingBindingModes.Clear();
                            foreach (var postingDto in responseInfo.Data.DataList)
                            {
                                var postingBindingMode = new PostingBindingMode(postingDto.Id,
                                                                                postingDto.ModuleId,
                                                                                postingDto.User,
                                                                                postingDto.UserId,
                                                                                postingDto.UserPhone,
                                                                                postingDto.UserHeadImgUrl,
                                                                                postingDto.UserAvatar,
                                                                                postingDto.UserLevel,
                                                                                postingDto.UserLevelIcon,
                                                                                postingDto.Title,
                                                                                postingDto.Content,
                                                                                postingDto.Pictures,
                                                                                postingDto.Tag,
                                                                                postingDto.TagText,
                                                                                postingDto.IsTop,
                                                                                postingDto.IsEnabled,
                                                                                postingDto.IsBan,
                                                                                postingDto.CreatedTime,
                                                                                postingDto.ViewCount,
                                                                                postingDto.ReplyCount,
                                                                                postingDto.LastReplyUser,
                                                                                postingDto.LastReplyUserId,
                                                                                postingDto.LastReplyTime,
                                                                                postingDto.IsView,
                                                                                postingDto.BanDescription,
                                                                                postingDto.AuditDescription,
                                                                                postingDto.NewReplyCount,
                                                                                postingDto.PostLikeCount,
                                                                                postingDto.IsLike,
                                                                                postingDto.CommentCount);

                                postingBindingMode.SetTopics(postingDto.Topic);

                                // The read flag comes from Postings in this instance, not from the
                                // server. The server's IsView value is passed to the constructor
                                // separately.
                                if (Postings.Contains(postingDto.Id))
                                {
                                    postingBindingMode.IsRead = true;
                                }

                                PostingBindingModes.Add(postingBindingMode);
                            }

                            // Ceiling division of Total by Size. With Size 20, Total 45 gives 45 /
                            // 20 = 2, plus 1 for the remainder 5, so 3 pages. Total 40 gives
                            // exactly 2 pages, and Total 0 gives 0.
                            PageCount = responseInfo.Data.Total % Size == 0 ?
                                        responseInfo.Data.Total / Size :
                                        responseInfo.Data.Total / Size + 1;

                            // Both flags follow the new count. For example, 3 pages give IsSimple
                            // true and NullData false, 1 or 0 pages give NullData true, and 6 or
                            // more give IsSimple false.
                            IsSimple = PageCount < 6;

                            if (PageCount <= 1)
                            {
                                NullData = true;
                            }
                            else
                            {
                                NullData = false;
                            }
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(responseInfo.Message))
                {
                    // A failure is reported only when the server supplied text, so a failure with
                    // an empty Message is silent. The module, rule, counter and reply loaders
                    // follow the same pattern.
                    WindowManagerEx.ShowMessageBoxEx(windowManager, responseInfo.Message,
                                      string.Empty, System.Windows.MessageBoxButton.OK,
                                      System.Windows.MessageBoxImage.None,
                                      System.Windows.MessageBoxResult.None,
                                      System.Windows.MessageBoxResult.None,
                                      null, null, 430);
                }
            }

            // Reached whether the response was null, failed or succeeded, so Loading clears after
            // any answer that does not throw.
            Loading = false;
        }

        private async void GetModuleList()
        {
            var responseInfo = await iiGameServerClient?.GetModuleList();

            if (responseInfo != null)
            {
                if (responseInfo.Code == 0 && responseInfo.Success)
                {
                    if (responseInfo.Data != null)
                    {
                        // The module list is replaced only when a successful response has Data.
                        // Otherwise the previous modules and selection stay.
                        ModuleBindingModels.Clear();
                        foreach (var moduleDto in responseInfo.Data)
                        {
                            var moduleBindingModel = new ModuleBindingModel(moduleDto.Id, moduleDto.Name,
                                                                            moduleDto.Remarks, moduleDto.Description,
                                                                            moduleDto.Sort, moduleDto.IsLimitSpeech);

                            ModuleBindingModels.Add(moduleBindingModel);


                            // Stops after the eighth module, so later modules in the response are
                            // never shown. With 11 modules returned, the first 8 are kept in the
                            // order the server sent them. Sort is stored but not used to reorder.
                            if (ModuleBindingModels.Count == 8)
                            {
                                break;
                            }
                        }

                        // The first module is selected on each successful load, replacing any
                        // earlier selection. The first list load is scheduled only now because
                        // GetPostingList needs a selected module.
                        SelectedModuleBindingModel = ModuleBindingModels.FirstOrDefault();

                        TimerAction = GetPostingList;

                        Timer.Change(500, Timeout.Infinite);
                    }
                }
                else if (!string.IsNullOrEmpty(responseInfo.Message))
                {
                    WindowManagerEx.ShowMessageBoxEx(windowManager, responseInfo.Message,
                                      string.Empty, System.Windows.MessageBoxButton.OK,
                                      System.Windows.MessageBoxImage.None,
                                      System.Windows.MessageBoxResult.None,
                                      System.Windows.MessageBoxResult.None,
                                      null, null, 430);
                }
            }
        }

        private ForumRuleModel forumRuleModel;
        public ForumRuleModel ForumRuleModel
        {
            get => forumRuleModel;
            set
            {
                if (Equals(forumRuleModel, value))
                {
                    return;
                }

                forumRuleModel = value;
                NotifyOfPropertyChange(() => ForumRuleModel);
            }
        }

        /// <summary>
        /// Only the first rule in the response is kept. A failed response, empty Data or a null
        /// first item leaves ForumRuleModel unchanged.
        /// </summary>
        private async void GetForumRuleList()
        {
            var responseInfo = await iiGameServerClient.GetForumRuleList();

            if (responseInfo != null)
            {
                if (responseInfo.Success && responseInfo.Code == 0)
                {
                    if (responseInfo.Data != null && responseInfo.Data.Count > 0)
                    {
                        var ForumRuleDto = responseInfo.Data.FirstOrDefault();
                        if (ForumRuleDto != null)
                        {
                            ForumRuleModel = new ForumRuleModel()
                            {
                                Content = ForumRuleDto.Content,
                                Description = ForumRuleDto.Description,
                                Id = ForumRuleDto.Id,
                                Remarks = ForumRuleDto.Remarks,
                                Sort = ForumRuleDto.Sort,
                                Title = ForumRuleDto.Title
                            };
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(responseInfo.Message))
                {
                    WindowManagerEx.ShowMessageBoxEx(windowManager, responseInfo.Message,
                                      string.Empty, System.Windows.MessageBoxButton.OK,
                                      System.Windows.MessageBoxImage.None,
                                      System.Windows.MessageBoxResult.None,
                                      System.Windows.MessageBoxResult.None,
                                      null, null, 430);
                }
            }
        }

        /// <summary>
        /// Counters are held as text because UserRemind caps them as the string "99".
        /// </summary>
        private string remind = "0";
        public string Remind
        {
            get => remind;
            set
            {
                if (string.Equals(remind, value, StringComparison.Ordinal))
                {
                    return;
                }

                remind = value;
                NotifyOfPropertyChange(() => Remind);
            }
        }

        private bool isRemindEnabled;
        public bool IsRemindEnabled
        {
            get => isRemindEnabled;
            set
            {
                if (isRemindEnabled == value)
                {
                    return;
                }

                isRemindEnabled = value;
                NotifyOfPropertyChange(() => IsRemindEnabled);
            }
        }

        private string likeNumber = "0";
        public string LikeNumber
        {
            get => likeNumber;
            set
            {
                if (string.Equals(likeNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                likeNumber = value;
                NotifyOfPropertyChange(() => LikeNumber);
            }
        }

        private bool isLikeNumberEnabled;
        public bool IsLikeNumberEnabled
        {
            get => isLikeNumberEnabled;
            set
            {
                if (isLikeNumberEnabled == value)
                {
                    return;
                }

                isLikeNumberEnabled = value;
                NotifyOfPropertyChange(() => IsLikeNumberEnabled);
            }
        }

        private async void UserRemind(string UserId)
        {
            var responseInfo = await iiGameServerClient?.UserRemind(UserId);
            if (responseInfo != null)
            {
                if (responseInfo.Code == 0 && responseInfo.Success)
                {
                    if (responseInfo.Data != null)
                    {
                        // Counts above 99 are shown as "99", so NewCmtNum 150 gives "99" and 7
                        // gives "7". The Enabled flags use the raw counts: they are true for any
                        // count above 0 and false for 0 or less.
                        Remind = responseInfo.Data.NewCmtNum > 99 ? "99" : responseInfo.Data.NewCmtNum.ToString();
                        LikeNumber = responseInfo.Data.LikeNum > 99 ? "99" : responseInfo.Data.LikeNum.ToString();

                        if (responseInfo.Data.NewCmtNum > 0)
                        {
                            IsRemindEnabled = true;
                        }
                        else
                        {
                            IsRemindEnabled = false;
                        }


                        if (responseInfo.Data.LikeNum > 0)
                        {
                            IsLikeNumberEnabled = true;
                        }
                        else
                        {
                            IsLikeNumberEnabled = false;
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(responseInfo.Message))
                {
                    WindowManagerEx.ShowMessageBoxEx(windowManager, responseInfo.Message,
                                      string.Empty, System.Windows.MessageBoxButton.OK,
                                      System.Windows.MessageBoxImage.None,
                                      System.Windows.MessageBoxResult.None,
                                      System.Windows.MessageBoxResult.None,
                                      null, null, 430);
                }
            }
        }

        /// <summary>
        /// Returns to list mode at page 1 and schedules a list load for whatever module
        /// SelectedModuleBindingModel holds when the timer fires. Before the first OnViewLoaded it
        /// does nothing.
        /// </summary>
        public void SelectionChanged()
        {
            if (!Inited)
            {
                return;
            }
            PostsSelectIndex = 0;
            Page = 1;
            TimerAction = GetPostingList;

            Timer.Change(500, Timeout.Infinite);
        }

        #region 邀请码
        public void ShowInvitation()
        {
            // When ShowLogin returns true the action stops here. The same guard opens every action
            // in this class that needs a user.
            if (ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator))
            {
                return;
            }

            if (InvitationViewModel == null)
            {
                InvitationViewModel = new Forum.InvitationViewModel(iiGameServerClient, windowManager);
            }

            // The dialog receives the current modules and selection each time it opens. ShowDialog
            // blocks until it closes, and its SelectedModule is adopted only when it reports
            // IsVerify.
            InvitationViewModel.SetModuleBindingModels(ModuleBindingModels, SelectedModuleBindingModel);
            windowManager.ShowDialog(InvitationViewModel);

            if (InvitationViewModel.IsVerify)
            {
                SelectedModuleBindingModel = InvitationViewModel.SelectedModule;
            }


            // The list is reloaded after every close, whether or not verification succeeded.
            TimerAction = GetPostingList;

            Timer.Change(500, Timeout.Infinite);
        }
        #endregion 邀请码

        #region 帖子系统
        #region 帖子详情
        /// <summary>
        /// Switches to reply mode at page 1 and schedules the reply loader for
        /// SelectedPostingBindingMode. ShowPostReply calls this after its dialog closes to reload
        /// the open post. The counters refresh immediately rather than through the timer.
        /// </summary>
        public void PostDetails()
        {
            if (!Inited)
            {
                return;
            }

            PostsSelectIndex = 1;
            Page = 1;
            TimerAction = GetPostReplyList;

            Timer.Change(500, Timeout.Infinite);

            if (ConstConfig.UserDto != null)
            {
                UserRemind(ConstConfig.UserDto.UserId);
            }
        }

        /// <summary>
        /// Records the post id in Postings before loading, so the next list load shows the post as
        /// read even if the reply request fails.
        /// </summary>
        private async void GetPostReplyList()
        {
            if (SelectedPostingBindingMode == null)
            {
                return;
            }

            Postings.Add(SelectedPostingBindingMode.Id);

            PostsSelectIndex = 1;

            GetPostReplyList(SelectedPostingBindingMode.Id, Page, Size);
        }

        private async void GetPostReplyList(string postId, int page, int size)
        {
            // Guests send a null user id, and the request is otherwise the same.
            string userId = ConstConfig.UserDto != null ? ConstConfig.UserDto.UserId : null;

            var responseInfo = await iiGameServerClient?.GetPostReplyList(postId, page, size, userId);
            if (responseInfo != null)
            {
                if (responseInfo.Code == 0 && responseInfo.Success)
                {
                    if (responseInfo.Data != null)
                    {
                        var postReplyDto = responseInfo.Data;
                        // A null reply list is replaced by an empty one, so the post header still
                        // updates when there are no rows.
                        if (postReplyDto.PostReplyList == null)
                        {
                            postReplyDto.PostReplyList = new List<PostReplyContentDto>();
                        }

                        var PostReplyContentBindingModels = new BindableCollection<PostReplyContentBindingModel>();
                        for (var i = 0; i < postReplyDto.PostReplyList.Count; i++)
                        {
                            var postReplyContentDto = postReplyDto.PostReplyList[i];
                            // Banned entries are skipped, but i still counts them, so the IsDelete
                            // and comment rules below use the server's positions. If entry 0 is
                            // banned, the first row shown has i equal to 1 and is treated like any
                            // later reply.
                            if (postReplyContentDto.IsBan) continue;//加入屏蔽功能
                            List<KeyValueModel> keyValueModels = null;
                            if (postReplyContentDto.Pictures != null)
                            {
                                keyValueModels = JsonConvert.DeserializeObject<List<KeyValueModel>>(postReplyContentDto.Pictures);
                            }

                            //修改头像 

                            string strpath =  "/Resource/Images/MainView/AvatarFrame.png";
                            // Entries with no frame of their own fall back to the bundled
                            // AvatarFrame.png. Only this loader applies that default; comment rows
                            // from GetCommentList receive UserAvatarFrame as sent.
                            if (!string.IsNullOrEmpty(postReplyContentDto.UserAvatarFrame))
                            {
                                strpath = postReplyContentDto.UserAvatarFrame;
                            }

                            // Each row takes the IsSpeech value current at this moment, which the
                            // list loader last computed.
                            var postReplyContentBindingModel = new PostReplyContentBindingModel(postReplyContentDto.Id,
                                                                                                postReplyContentDto.PostId,
                                                                                                postReplyContentDto.PostTitle,
                                                                                                postReplyContentDto.UserId,
                                                                                                postReplyContentDto.ReplyId,
                                                                                                postReplyContentDto.ParentReplyId,
                                                                                                postReplyContentDto.UserNickName,
                                                                                                postReplyContentDto.UserHeadImgUrl,
                                                                                                strpath,
                                                                                                postReplyContentDto.UserLevel,
                                                                                                postReplyContentDto.UserLevelIcon,
                                                                                                postReplyContentDto.UserLevelTitle,
                                                                                                postReplyContentDto.UserPostCount,
                                                                                                postReplyContentDto.UserPostReplyCount,
                                                                                                postReplyContentDto.Content,
                                                                                                keyValueModels,
                                                                                                postReplyContentDto.CreatedTime,
                                                                                                postReplyContentDto.IsDefaultReply,
                                                                                                postReplyContentDto.IsView,
                                                                                                postReplyContentDto.IsBan,
                                                                                                postReplyContentDto.BanDescription,
                                                                                                postReplyContentDto.IsEnabled,
                                                                                                postReplyContentDto.AuditDescription,
                                                                                                postReplyContentDto.CommentNumber,
                                                                                                postReplyContentDto.ParentUserNickName,
                                                                                                postReplyContentDto.Floors,
                                                                                                postReplyContentDto.NewCommentCount,
                                                                                                postReplyContentDto.IsSelf,
                                                                                                postReplyContentDto.PostIsBan,
                                                                                                postReplyContentDto.PostIsEnabled,
                                                                                                postReplyContentDto.LikeNumber,
                                                                                                postReplyContentDto.IsLike,
                                                                                                IsSpeech,
                                                                                                postReplyContentDto.LikeDateTime);

                            // Only entry 0 on page 1 gets IsDelete false; every other entry gets
                            // true. A page 1 with three entries gives false, true, true, and page
                            // 2 gives true for all.
                            if (page == 1)
                            {
                                if (i == 0)
                                {
                                    postReplyContentBindingModel.IsDelete = false;
                                }
                                else
                                {
                                    postReplyContentBindingModel.IsDelete = true;
                                }
                            }
                            else
                            {
                                postReplyContentBindingModel.IsDelete = true;
                            }

                            // Comments are fetched for every entry except entry 0 of page 1. Each
                            // entry makes one awaited request, in order, so a page of 20 replies
                            // can make up to 20 sequential comment requests before
                            // PostReplyBindingModel is set.
                            if (page != 1 || i > 0)
                            {
                                await GetCommentList(postReplyContentBindingModel, postReplyContentDto.PostId, postReplyContentDto.ReplyId);
                            }

                            PostReplyContentBindingModels.Add(postReplyContentBindingModel);
                        }


                        // The new reply model and page counters are applied synchronously on the
                        // UI thread, because this method can be reached from the timer's
                        // thread-pool callback.
                        Execute.OnUIThreadSync(() =>
                        {
                            PostReplyBindingModel = new PostReplyBindingModel(postReplyDto.PostId,
                                                                              postReplyDto.ModuleName,
                                                                              postReplyDto.ModuleId,
                                                                              postReplyDto.Title,
                                                                              postReplyDto.Total,
                                                                              PostReplyContentBindingModels);

                            PostReplyBindingModel.SetTopics(postReplyDto.Topic);

                            // PageCount is taken from the server's PageTotal here, not computed
                            // from Total and Size. IsSimple and NullData use the same thresholds
                            // as the list loader.
                            PageCount = responseInfo.Data.PageTotal;

                            IsSimple = PageCount < 6;

                            if (PageCount <= 1)
                            {
                                NullData = true;
                            }
                            else
                            {
                                NullData = false;
                            }
                        }
                        );

                        // The selected post becomes a minimal object that holds only ids, and
                        // later reloads read its Id. The module is looked up among the loaded
                        // modules by id and becomes null if it is not one of them.
                        SelectedPostingBindingMode = new PostingBindingMode(postReplyDto.PostId, postReplyDto.ModuleId);
                        SelectedModuleBindingModel = ModuleBindingModels.Where(m => m.Id == postReplyDto.ModuleId).FirstOrDefault();
                    }
                }
                else if (!string.IsNullOrEmpty(responseInfo.Message))
                {
                    WindowManagerEx.ShowMessageBoxEx(windowManager, responseInfo.Message,
                                      string.Empty, System.Windows.MessageBoxButton.OK,
                                      System.Windows.MessageBoxImage.None,
                                      System.Windows.MessageBoxResult.None,
                                      System.Windows.MessageBoxResult.None,
                                      null, null, 430);
                }
            }
        }

        public void ShowPostReply()
        {
            if (ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator))
            {
                return;
            }

            if (PostReplyViewModel == null)
            {
                PostReplyViewModel = new Forum.PostReplyViewModel(iiGameServerClient, windowManager);
            }

            // The dialog receives the current SelectedPostingBindingMode each time it opens. After
            // it closes, PostDetails reloads page 1 of the post whether or not a reply was sent.
            PostReplyViewModel.SetPostingBindingMode(SelectedPostingBindingMode);
            windowManager.ShowDialog(PostReplyViewModel);

            //刷新界面
            PostDetails();
        }
        #endregion 帖子详情

        /// <summary>
        /// Returns to list mode at page 1 and schedules a list reload for the selected module.
        /// Handle calls this on logout. Unlike BackClick, it leaves PageSelectIndex unchanged.
        /// </summary>
        public void Back()
        {
            Page = 1;
            PostsSelectIndex = 0;

            TimerAction = GetPostingList;

            Timer.Change(500, Timeout.Infinite);
        }

        #region 我的帖子，帖子回复，我收到的赞
        public void ShowMyPost()
        {
            if (ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator))
            {
                return;
            }

            // Handlers are attached only when the child is created, so reopening the page adds no
            // duplicate handlers. BackClick is shared with the other child pages.
            if (MyPostViewModel == null)
            {
                MyPostViewModel = viewModelFactory.CreateMyPostViewModel();
                MyPostViewModel.BackClick += BackClick;
                MyPostViewModel.SkipClick += MyPostViewModel_SkipClick;
            }

            // Only switches the visible page. Unlike ShowMyReply and ShowLike, it passes no
            // counter values to the child.
            PageSelectIndex = 1;
        }

        /// <summary>
        /// Opens the post chosen on the my-posts page. It switches to the main page in reply mode
        /// at page 1 and loads the replies directly, bypassing the timer, so
        /// SelectedPostingBindingMode changes only when the response arrives. The id is not added
        /// to Postings, so the post is not marked as read in the list.
        /// </summary>
        private void MyPostViewModel_SkipClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (MyPostViewModel == null)
            {
                return;
            }

            if (MyPostViewModel.SelectdPostingBindingMode == null)
            {
                return;
            }

            PageSelectIndex = 0;
            PostsSelectIndex = 1;
            Page = 1;

            GetPostReplyList(MyPostViewModel.SelectdPostingBindingMode.Id, Page, Size);
            if (ConstConfig.UserDto != null)
            {
                UserRemind(ConstConfig.UserDto.UserId);
            }
        }

        public void ShowMyReply()
        {
            if (ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator))
            {
                return;
            }

            if (ReplyViewModel == null)
            {
                ReplyViewModel = viewModelFactory.CreateReplyViewModel();
                ReplyViewModel.BackClick += BackClick;
                ReplyViewModel.SkipClick += ReplyViewModel_SkipClick;
            }

            // The child receives the current comment counter text and flag each time it is shown,
            // so it reflects the last UserRemind result.
            ReplyViewModel.SetRemind(Remind, IsRemindEnabled);
            PageSelectIndex = 2;
        }

        /// <summary>
        /// Same flow as the my-posts handler, using the PostId of the selected reply reminder. It
        /// does nothing when no reminder is selected.
        /// </summary>
        private void ReplyViewModel_SkipClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ReplyViewModel == null)
            {
                return;
            }

            if (ReplyViewModel.SelectedUserReplyRemindViewModel == null)
            {
                return;
            }

            PageSelectIndex = 0;
            PostsSelectIndex = 1;
            Page = 1;

            GetPostReplyList(ReplyViewModel.SelectedUserReplyRemindViewModel.PostId, Page, Size);
            if (ConstConfig.UserDto != null)
            {
                UserRemind(ConstConfig.UserDto.UserId);
            }
        }

        /// <summary>
        /// Shared by all four child pages. It returns to the list at page 1, like Back.
        /// </summary>
        private void BackClick(object sender, System.Windows.RoutedEventArgs e)
        {
            PageSelectIndex = 0;
            PostsSelectIndex = 0;
            Page = 1;
            TimerAction = GetPostingList;

            Timer.Change(500, Timeout.Infinite);
        }

        public void ShowLike()
        {
            if (ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator))
            {
                return;
            }

            if (LikeViewModel == null)
            {
                LikeViewModel = viewModelFactory.CreateLikeViewModel();
                LikeViewModel.BackClick += BackClick;
                LikeViewModel.SkipClick += LikeViewModel_SkipClick;
            }

            // The like counter text and flag are handed over on every opening, as ShowMyReply does
            // with the comment counter.
            LikeViewModel.SetLikeNumber(LikeNumber, IsLikeNumberEnabled);
            PageSelectIndex = 3;
        }

        /// <summary>
        /// Same flow as the my-posts handler, using the PostId of the selected like reminder.
        /// </summary>
        private void LikeViewModel_SkipClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (LikeViewModel == null)
            {
                return;
            }

            if (LikeViewModel.SelectedUserLikeRemindModel == null)
            {
                return;
            }

            PageSelectIndex = 0;
            PostsSelectIndex = 1;
            Page = 1;

            GetPostReplyList(LikeViewModel.SelectedUserLikeRemindModel.PostId, Page, Size);
            if (ConstConfig.UserDto != null)
            {
                UserRemind(ConstConfig.UserDto.UserId);
            }
        }

        public void ShowMyLike()
        {
            if (ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator))
            {
                return;
            }

            if (MyLikeViewModel == null)
            {
                MyLikeViewModel = viewModelFactory.CreateMyLikeViewModel();
                MyLikeViewModel.BackClick += BackClick;
                MyLikeViewModel.SkipClick += MyLikeViewModel_SkipClick;
            }

            // No counters are passed to this child page.
            PageSelectIndex = 4;
        }

        /// <summary>
        /// Same flow as the other SkipClick handlers, using the PostId of the selected reminder on
        /// the my-likes page.
        /// </summary>
        private void MyLikeViewModel_SkipClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (MyLikeViewModel == null)
            {
                return;
            }

            if (MyLikeViewModel.SelectedUserLikeRemindModel == null)
            {
                return;
            }

            PageSelectIndex = 0;
            PostsSelectIndex = 1;
            Page = 1;

            GetPostReplyList(MyLikeViewModel.SelectedUserLikeRemindModel.PostId, Page, Size);
            if (ConstConfig.UserDto != null)
            {
                UserRemind(ConstConfig.UserDto.UserId);
            }
        }
        #endregion 我的帖子，帖子回复，我收到的赞

        /// <summary>
        /// Page number requested for a jump, 1 by default. Skip clamps it into range before copying
        /// it into Page.
        /// </summary>
        private int skipIndex = 1;
        public int SkipIndex
        {
            get => skipIndex;
            set
            {
                if (skipIndex == value)
                {
                    return;
                }

                skipIndex = value;
                NotifyOfPropertyChange(() => SkipIndex);
            }
        }

        public void Skip()
        {
            if (!Inited)
            {
                return;
            }

            if (string.IsNullOrEmpty(SkipIndex.ToString()))
            {
                SkipIndex = 0;
            }

            // Clamped to PageCount first and to 1 second, so the result is at least 1 even when
            // PageCount is 0. PageCount 3 with SkipIndex 7 gives 3. PageCount 0 with SkipIndex 5
            // gives 0 and then 1. SkipIndex -2 gives 1.
            if (SkipIndex > PageCount)
            {
                SkipIndex = PageCount;
            }
            if (SkipIndex < 1)
            {
                SkipIndex = 1;
            }

            Page = SkipIndex;

            // Only modes 0 and 1 have a loader. For any other PostsSelectIndex, TimerAction keeps
            // its previous value and the timer still restarts.
            if (PostsSelectIndex == 0)
            {
                TimerAction = GetPostingList;
            }
            else if (PostsSelectIndex == 1)
            {
                TimerAction = GetPostReplyList;
            }

            Timer.Change(500, Timeout.Infinite);
        }

        /// <summary>
        /// Reads nothing from e and does not change Page. The chosen loader uses whatever Page
        /// holds when the timer fires, so Page has to be updated within the 500 ms delay.
        /// </summary>
        public void PageChanged(object o, PageChangedEventArgs e)
        {
            if (PostsSelectIndex == 0)
            {
                TimerAction = GetPostingList;
            }
            else if (PostsSelectIndex == 1)
            {
                TimerAction = GetPostReplyList;
            }

            Timer.Change(500, Timeout.Infinite);
        }

        public KeyValueModel SelectedKeyValueModel
        {
            get => selectedKeyValueModel;
            set
            {
                if (Equals(selectedKeyValueModel, value))
                {
                    return;
                }

                selectedKeyValueModel = value;
                NotifyOfPropertyChange(() => SelectedKeyValueModel);
            }
        }

        public void DoubleClickImage(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string ImageSource = "";
            // Single clicks are ignored, and only a click with ClickCount 2 opens the image.
            if (e.ClickCount == 2)
            {
                try
                {
                    System.Windows.FrameworkElement EventSender = (System.Windows.FrameworkElement)sender;
                    // The sender's Tag holds the image source. A sender that is not a
                    // FrameworkElement, or a null Tag, throws here, and the outer catch swallows
                    // it.
                    ImageSource = EventSender.Tag.ToString();

                    // Download and launch run on a thread-pool task, so the click handler returns
                    // at once.
                    Task.Run(() =>
                    {
                        var ResourcesPath = Directory.GetCurrentDirectory() + "\\Resource\\ForumResources";
                        // Files are cached under the last segment of the source path. A source
                        // ending in /img/a1.png is stored as Resource\ForumResources\a1.png, and
                        // an already cached file is opened without downloading again.
                        var Name = Path.GetFileName(ImageSource);

                        if (!Directory.Exists(ResourcesPath))
                        {
                            Directory.CreateDirectory(ResourcesPath);
                        }

                        var FileName = Path.Combine(ResourcesPath, Name);

                        if (!System.IO.File.Exists(FileName))
                        {
                            try
                            {
                                HttpHelper.HttpDownload(ImageSource, FileName);
                            }
                            catch (Exception)
                            {
                                // A failed download shows a message and continues. The file is
                                // then normally absent, so the check below does not launch
                                // anything.
                                WindowManagerEx.ShowMessageBoxEx(windowManager, "文件正在下载请稍后",
                                                                    string.Empty, System.Windows.MessageBoxButton.OK,
                                                                    System.Windows.MessageBoxImage.None,
                                                                    System.Windows.MessageBoxResult.None,
                                                                    System.Windows.MessageBoxResult.None,
                                                                    null, null, 430);
                            }
                        }

                        // The file is started only if it exists and its content decodes as an
                        // image whose codec lists the file's extension.
                        if (File.Exists(FileName) && IsImageFile(FileName))
                        {
                            Process.Start(new ProcessStartInfo(FileName.ToString()));
                        }
                    });
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Decides from the content, not the name alone. The file is opened, a WPF BitmapDecoder is
        /// created for it, and the extension must appear in that codec's comma-separated extension
        /// list. photo.JPG decoded by the JPEG codec matches its .jpg entry ignoring case, but PNG
        /// data saved as photo.jpg does not. A missing extension, undecodable data or any I/O error
        /// gives false.
        /// </summary>
        private static bool IsImageFile(string fileName)
        {
            try
            {
                var extension = Path.GetExtension(fileName);
                if (string.IsNullOrEmpty(extension))
                {
                    return false;
                }

                using (var stream = File.OpenRead(fileName))
                {
                    var decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.None);
                    var codecExtensions = decoder.CodecInfo?.FileExtensions;
                    if (string.IsNullOrEmpty(codecExtensions))
                    {
                        return false;
                    }

                    return codecExtensions.Split(',')
                                          .Any(x => string.Equals(x.Trim(), extension, StringComparison.OrdinalIgnoreCase));
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        #region 评论，回复
        /// <summary>
        /// Attaches the clicked row as the reply target on its top-level entry, which is the entry
        /// in PostReplyList whose Id equals the row's ReplyId. PublishRecover later reads that
        /// target. A loaded PostReplyBindingModel is required, and a row with no matching entry is
        /// ignored.
        /// </summary>
        public void ReplyRecover(PostReplyContentBindingModel SelectedPostReplyContentBindingModel)
        {
            if (ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator))
            {
                return;
            }

            if (SelectedPostReplyContentBindingModel != null)
            {
                var PostReplyContentBindingModel = PostReplyBindingModel.PostReplyList.Where(x => x.Id == SelectedPostReplyContentBindingModel.ReplyId).ToList().FirstOrDefault();

                if (PostReplyContentBindingModel != null)
                {
                    PostReplyContentBindingModel.SelectedPostReplyContentBindingModel = SelectedPostReplyContentBindingModel;
                }
            }
        }

        /// <summary>
        /// Same lookup as ReplyRecover. It also sets IsClickReply on the matching entry.
        /// </summary>
        public void ReplyReview(PostReplyContentBindingModel SelectedPostReplyContentBindingModel)
        {
            if (ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator))
            {
                return;
            }

            if (SelectedPostReplyContentBindingModel != null)
            {
                var PostReplyContentBindingModel = PostReplyBindingModel.PostReplyList.Where(x => x.Id == SelectedPostReplyContentBindingModel.ReplyId).ToList().FirstOrDefault();

                if (PostReplyContentBindingModel != null)
                {
                    PostReplyContentBindingModel.IsClickReply = true;
                    PostReplyContentBindingModel.SelectedPostReplyContentBindingModel = SelectedPostReplyContentBindingModel;
                }
            }
        }

        public async void PublishRecover(PostReplyContentBindingModel SelectedPostReplyContentBindingModel)
        {
            // The argument is the top-level entry that holds the typed ReviewContent. Its
            // SelectedPostReplyContentBindingModel, set by ReplyRecover or ReplyReview, is the row
            // being answered. Without a user, a loaded post or a chosen target, nothing is sent.
            if (ConstConfig.UserDto != null && PostReplyBindingModel != null && SelectedPostReplyContentBindingModel != null && SelectedPostReplyContentBindingModel.SelectedPostReplyContentBindingModel != null)
            {
                if (string.IsNullOrWhiteSpace(SelectedPostReplyContentBindingModel.ReviewContent)) // 如果回复为空
                {
                    //从语言包获取提示信息
                    WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Forum_BS0022,
                                                     string.Empty, System.Windows.MessageBoxButton.OK,
                                                     System.Windows.MessageBoxImage.None,
                                                     System.Windows.MessageBoxResult.None,
                                                     System.Windows.MessageBoxResult.None,
                                                     null, null, 430);
                    return;
                }

                // ReplyId is copied from the answered row, and ParentReplyId is that row's own Id.
                // An empty picture list is always sent.
                var postReplyInputDto = new PostReplyInputDto();
                postReplyInputDto.ReplyId = SelectedPostReplyContentBindingModel.SelectedPostReplyContentBindingModel.ReplyId;
                postReplyInputDto.ParentReplyId = SelectedPostReplyContentBindingModel.SelectedPostReplyContentBindingModel.Id;
                postReplyInputDto.PostId = PostReplyBindingModel.PostId;
                postReplyInputDto.UserId = ConstConfig.UserDto.UserId;
                postReplyInputDto.Content = SelectedPostReplyContentBindingModel.ReviewContent;
                postReplyInputDto.Pictures = new List<KeyValueModel>();

                await PostReply(postReplyInputDto, SelectedPostReplyContentBindingModel);
            }
            // Counters refresh after a send attempt, and also when the guard above failed. They do
            // not refresh after the empty-content return.
            if (ConstConfig.UserDto != null)
            {
                UserRemind(ConstConfig.UserDto.UserId);
            }
        }

        /// <summary>
        /// Code 0 counts as success here. On success the target entry's comments are reloaded,
        /// which clears its input when comments come back, and then the confirmation message is
        /// shown. Every path returns true, so the outcome shows only through the messages.
        /// </summary>
        public async Task<bool> PostReply(PostReplyInputDto PostReplyInputDto, PostReplyContentBindingModel SelectedPostReplyContentBindingModel)
        {
            var responseInfo = await iiGameServerClient?.PostReply(PostReplyInputDto);
            if (responseInfo != null)
            {
                if (responseInfo.Code == 0)
                {
                    await GetCommentList(SelectedPostReplyContentBindingModel, PostReplyBindingModel.PostId, SelectedPostReplyContentBindingModel.ReplyId);

                    //从语言包获取提示信息
                    WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Forum_BS0020,
                                                     string.Empty, System.Windows.MessageBoxButton.OK,
                                                     System.Windows.MessageBoxImage.None,
                                                     System.Windows.MessageBoxResult.None,
                                                     System.Windows.MessageBoxResult.None,
                                                     null, null, 430);
                }
                else if (!string.IsNullOrWhiteSpace(responseInfo.Message))
                {
                    WindowManagerEx.ShowMessageBoxEx(windowManager, responseInfo.Message,
                                                     string.Empty, System.Windows.MessageBoxButton.OK,
                                                     System.Windows.MessageBoxImage.None,
                                                     System.Windows.MessageBoxResult.None,
                                                     System.Windows.MessageBoxResult.None,
                                                     null, null, 430);
                }
            }

            return true;
        }

        /// <summary>
        /// Reloads comments only while IsShowReview is true, so no request is made when it is
        /// false.
        /// </summary>
        public async void ClickCommentBtn(PostReplyContentBindingModel SelectedPostReplyContentBindingModel)
        {
            if (SelectedPostReplyContentBindingModel != null)
            {
                if (SelectedPostReplyContentBindingModel.IsShowReview)
                {
                    await GetCommentList(SelectedPostReplyContentBindingModel, PostReplyBindingModel.PostId, SelectedPostReplyContentBindingModel.ReplyId);
                }
            }
        }

        public async Task<bool> GetCommentList(PostReplyContentBindingModel SelectedPostReplyContentBindingModel, string postId, string replyId)
        {
            ResponseInfo<List<PostReplyContentDto>> responseInfo = null;
            if (ConstConfig.UserDto != null)
            {
                responseInfo = await iiGameServerClient?.GetCommentList(postId, replyId, ConstConfig.UserDto.UserId);
            }
            else
            {
                responseInfo = await iiGameServerClient?.GetCommentList(postId, replyId, null);
            }

            // Nothing changes unless the response has Code 0 and at least one item. A failed or
            // empty answer keeps the old comment lists, CommentNumber and typed ReviewContent.
            if (responseInfo != null && responseInfo.Code == 0 && responseInfo.Data != null && responseInfo.Data.Count > 0 && SelectedPostReplyContentBindingModel != null)
            {
                // Both collections are replaced by new objects on each successful load rather than
                // cleared.
                SelectedPostReplyContentBindingModel.AllPostReplyContentBingModels = new BindableCollection<PostReplyContentBindingModel>();
                SelectedPostReplyContentBindingModel.PostReplyContentBingModels = new BindableCollection<PostReplyContentBindingModel>();
                // The first returned item is always skipped, and j stays 1 after it, so only that
                // item is dropped; banned items are skipped after it. For example, 5 items with
                // item 3 banned give 3 comments and a CommentNumber of 3.
                int j = 0;
                foreach (var item in responseInfo.Data)
                {
                    if (j == 0)
                    {
                        j++;
                        continue;
                    }

                    if (item.IsBan) continue;//加入屏蔽功能

                    List<KeyValueModel> keyValueModels = null;
                    if (item.Pictures != null)
                    {
                        keyValueModels = JsonConvert.DeserializeObject<List<KeyValueModel>>(item.Pictures);
                    }

                    var postReplyContentBindingModel = new PostReplyContentBindingModel(item.Id,
                                                                                        item.PostId,
                                                                                        item.PostTitle,
                                                                                        item.UserId,
                                                                                        item.ReplyId,
                                                                                        item.ParentReplyId,
                                                                                        item.UserNickName,
                                                                                        item.UserHeadImgUrl,
                                                                                        item.UserAvatarFrame,
                                                                                        item.UserLevel,
                                                                                        item.UserLevelIcon,
                                                                                        item.UserLevelTitle,
                                                                                        item.UserPostCount,
                                                                                        item.UserPostReplyCount,
                                                                                        item.Content,
                                                                                        keyValueModels,
                                                                                        item.CreatedTime,
                                                                                        item.IsDefaultReply,
                                                                                        item.IsView,
                                                                                        item.IsBan,
                                                                                        item.BanDescription,
                                                                                        item.IsEnabled,
                                                                                        item.AuditDescription,
                                                                                        item.CommentNumber,
                                                                                        item.ParentUserNickName,
                                                                                        item.Floors,
                                                                                        item.NewCommentCount,
                                                                                        item.IsSelf,
                                                                                        item.PostIsBan,
                                                                                        item.PostIsEnabled,
                                                                                        item.LikeNumber,
                                                                                        item.IsLike,
                                                                                        IsSpeech,
                                                                                        item.LikeDateTime);

                    SelectedPostReplyContentBindingModel.AllPostReplyContentBingModels.Add(postReplyContentBindingModel);
                    // CommentNumber follows the count of kept comments, and it changes only when
                    // at least one comment is kept.
                    SelectedPostReplyContentBindingModel.CommentNumber = SelectedPostReplyContentBindingModel.AllPostReplyContentBingModels.Count;
                }

                // With IsAllShow false, more than three comments show only the first three. Three
                // or fewer show all of them and switch IsAllShow on, so later reloads of this
                // entry show every comment. For example, 5 comments give 3 visible, while 2 give 2
                // visible and IsAllShow true.
                if (!SelectedPostReplyContentBindingModel.IsAllShow)
                {
                    if (SelectedPostReplyContentBindingModel.AllPostReplyContentBingModels.Count > 3)
                    {
                        foreach (var item in SelectedPostReplyContentBindingModel.AllPostReplyContentBingModels)
                        {
                            if (SelectedPostReplyContentBindingModel.PostReplyContentBingModels.Count == 3)
                            {
                                break;
                            }
                            SelectedPostReplyContentBindingModel.PostReplyContentBingModels.Add(item);
                        }
                    }
                    else
                    {
                        SelectedPostReplyContentBindingModel.IsAllShow = true;
                        SelectedPostReplyContentBindingModel.PostReplyContentBingModels.AddRange(SelectedPostReplyContentBindingModel.AllPostReplyContentBingModels);
                    }
                }
                else
                {
                    SelectedPostReplyContentBindingModel.PostReplyContentBingModels.AddRange(SelectedPostReplyContentBindingModel.AllPostReplyContentBingModels);
                }

                // The input is cleared only after a successful load, which is how a sent comment's
                // text disappears once PostReply reloads the comments.
                SelectedPostReplyContentBindingModel.ReviewContent = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Copies every loaded comment into the visible list. IsAllShow stays true afterwards, so
        /// later reloads of this entry keep showing all comments.
        /// </summary>
        public void ShowAllPostReplyContent(PostReplyContentBindingModel SelectedPostReplyContentBindingModel)
        {
            SelectedPostReplyContentBindingModel.IsAllShow = true;
            if (SelectedPostReplyContentBindingModel.IsAllShow)
            {
                SelectedPostReplyContentBindingModel.PostReplyContentBingModels.Clear();
                SelectedPostReplyContentBindingModel.PostReplyContentBingModels.AddRange(SelectedPostReplyContentBindingModel.AllPostReplyContentBingModels);
            }
        }

        /// <summary>
        /// Only clears IsShowReview. Loaded comments stay in both lists, and IsAllShow is kept.
        /// </summary>
        public void HiddenAllPostReplyContent(PostReplyContentBindingModel SelectedPostReplyContentBindingModel)
        {
            SelectedPostReplyContentBindingModel.IsShowReview = false;
        }

        /// <summary>
        /// IsLike is read as the state to apply. True sends Like and adds 1 to LikeNumber, and
        /// false sends UnLike and subtracts 1, each only after a response with Success and Code 0.
        /// This variant sends the row's ReplyId as the target; Like1 sends the row's own Id
        /// instead.
        /// </summary>
        public async void Like(PostReplyContentBindingModel SelectedPostReplyContentBindingModel)
        {
            if (ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator))
            {
                // A guest is prompted to log in, and IsLike is set back to false.
                SelectedPostReplyContentBindingModel.IsLike = false;
                return;
            }


            if (SelectedPostReplyContentBindingModel != null)
            {
                if (SelectedPostReplyContentBindingModel.IsLike)
                {
                    var Response = await iiGameServerClient?.Like(ConstConfig.UserDto.UserId,
                                                                  SelectedPostReplyContentBindingModel.PostId,
                                                                  SelectedPostReplyContentBindingModel.ReplyId);

                    if (Response != null && Response.Success && Response.Code == 0)
                    {
                        SelectedPostReplyContentBindingModel.LikeNumber++;
                    }
                }
                else
                {
                    var Response = await iiGameServerClient?.UnLike(ConstConfig.UserDto.UserId,
                                                                    SelectedPostReplyContentBindingModel.PostId,
                                                                    SelectedPostReplyContentBindingModel.ReplyId);
                    if (Response != null && Response.Success && Response.Code == 0)
                    {
                        SelectedPostReplyContentBindingModel.LikeNumber--;
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as Like, except that the third argument is the row's Id rather than its
        /// ReplyId.
        /// </summary>
        public async void Like1(PostReplyContentBindingModel SelectedPostReplyContentBindingModel)
        {
            if (ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator))
            {
                SelectedPostReplyContentBindingModel.IsLike = false;
                return;
            }


            if (SelectedPostReplyContentBindingModel != null)
            {
                if (SelectedPostReplyContentBindingModel.IsLike)
                {
                    var Response = await iiGameServerClient?.Like(ConstConfig.UserDto.UserId,
                                                                  SelectedPostReplyContentBindingModel.PostId,
                                                                  SelectedPostReplyContentBindingModel.Id);

                    if (Response != null && Response.Success && Response.Code == 0)
                    {
                        SelectedPostReplyContentBindingModel.LikeNumber++;
                    }
                }
                else
                {
                    var Response = await iiGameServerClient?.UnLike(ConstConfig.UserDto.UserId,
                                                                    SelectedPostReplyContentBindingModel.PostId,
                                                                    SelectedPostReplyContentBindingModel.Id);
                    if (Response != null && Response.Success && Response.Code == 0)
                    {
                        SelectedPostReplyContentBindingModel.LikeNumber--;
                    }
                }
            }
        }
        #endregion 评论，回复
        #endregion 帖子系统
        /// <summary>
        /// On logout the screen returns to the list at page 1 and reloads it. The child page chosen
        /// by PageSelectIndex and the counters are left as they are.
        /// </summary>
        public void Handle(LoginOutEventMessage message)
        {
            Back();
        }
    }
}
