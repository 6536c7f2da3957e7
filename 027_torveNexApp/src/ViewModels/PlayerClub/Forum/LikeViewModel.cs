/*
 * Drives a forum screen with two tabs that list likes the signed-in user has received: tab 0 for
 * their posts and tab 1 for their replies. UserRecReplySelectionChanged is the entry point from
 * view load, paging and jumping. It starts the fetch for the active tab and points
 * SelectedUserLikeRemind and SelectedPage at that tab's own collection and PageMessage. Because
 * those are shared references, the fetch's later Clear/Add calls and PageCount updates show up
 * through the bound properties. A separate path, through SelectedUserRecReply and UserRemind,
 * refreshes the like-count badge.
 */
using torveNex.App.BindingModels;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos.BBS;
using Stylet;
using System.Collections.Generic;
using System.Windows;

namespace torveNex.App.ViewModels.PlayerClub.Forum
{
    public class LikeViewModel : Screen
    {
        /// <summary>
        /// Server client shared by the two list fetches and by UserRemind; each of them awaits the
        /// call through it.
        /// </summary>
        private readonly IiGameServerClient iiGameServerClient;
        private readonly IWindowManager windowManager;
        /// <summary>
        /// Set on the first view load and never cleared; Skip does nothing until it is true.
        /// </summary>
        bool Inited;
        /// <summary>
        /// Raised by Back and SkipDoubleClick with no null check, so each needs at least one
        /// subscriber before it is invoked.
        /// </summary>
        public event RoutedEventHandler BackClick;
        public event RoutedEventHandler SkipClick;

        public LikeViewModel(IiGameServerClient iiGameServerClient, IWindowManager windowManager)
        {
            this.iiGameServerClient = iiGameServerClient;
            this.windowManager = windowManager;
        }
        /// <summary>
        /// Loads the active tab only when a view exists and is visible; Inited is set first so Skip
        /// works afterwards.
        /// </summary>
        protected override void OnViewLoaded()
        {
            if (!Inited)
            {
                Inited = true;
            }

            if (View != null && View.IsVisible)
            {
                UserRecReplySelectionChanged();
            }
        }

        /// <summary>
        /// Always refers to the active tab's PageMessage object (set in
        /// UserRecReplySelectionChanged), so the pager bound to it edits that tab's paging state
        /// directly.
        /// </summary>
        private PageMessage selectedPage = new PageMessage();
        /// <summary>
        /// 选择那个页面的信息
        /// </summary>
        public PageMessage SelectedPage
        {
            get { return selectedPage; }
            set
            {
                if (Equals(selectedPage, value))
                    return;
                selectedPage = value;
                NotifyOfPropertyChange(nameof(SelectedPage));
            }
        }

        /// <summary>
        /// Paging state for tab 0; its Page and Size feed the post-like fetch, and the fetch writes
        /// PageCount, IsSimple and NullData back into it.
        /// </summary>
        private PageMessage userRecPostLikePage = new PageMessage();
        /// <summary>
        /// 帖子页面
        /// </summary>
        private PageMessage UserRecPostLikePage
        {
            get { return userRecPostLikePage; }
            set
            {
                if (Equals(userRecPostLikePage, value))
                    return;
                userRecPostLikePage = value;
                NotifyOfPropertyChange(nameof(UserRecPostLikePage));
            }
        }

        private PageMessage userRecReplyLikePage = new PageMessage();
        /// <summary>
        /// 回帖页面
        /// </summary>
        private PageMessage UserRecReplyLikePage
        {
            get { return userRecReplyLikePage; }
            set
            {
                if (Equals(userRecReplyLikePage, value))
                    return;
                userRecReplyLikePage = value;
                NotifyOfPropertyChange(nameof(UserRecReplyLikePage));
            }
        }

        /// <summary>
        /// Collection the view lists; it is swapped to whichever of the two tab lists is active
        /// rather than copied.
        /// </summary>
        private BindableCollection<UserLikeRemindModel> selectedUserLikeRemind = new BindableCollection<UserLikeRemindModel>();
        /// <summary>
        /// 选中页面UserLikeRemind
        /// </summary>
        public BindableCollection<UserLikeRemindModel> SelectedUserLikeRemind
        {
            get { return selectedUserLikeRemind; }
            set
            {
                if (Equals(selectedUserLikeRemind, value))
                    return;
                selectedUserLikeRemind = value;
                NotifyOfPropertyChange(nameof(SelectedUserLikeRemind));
            }
        }
        /// <summary>
        /// 帖子集合列表
        /// </summary>
        private BindableCollection<UserLikeRemindModel> userRecPostLikeList = new BindableCollection<UserLikeRemindModel>();

        /// <summary>
        /// Rebuilt in place by GetUserRecPostLikeList; keeping the same instance matters because
        /// SelectedUserLikeRemind may already point at it.
        /// </summary>
        public BindableCollection<UserLikeRemindModel> UserRecPostLikeList
        {
            get { return userRecPostLikeList; }
            set
            {
                if (Equals(userRecPostLikeList, value))
                    return;
                userRecPostLikeList = value;
                NotifyOfPropertyChange(nameof(UserRecPostLikeList));
            }
        }

        /// <summary>
        /// 回帖集合列表
        /// </summary>
        private BindableCollection<UserLikeRemindModel> userRecReplyLikeList = new BindableCollection<UserLikeRemindModel>();

        public BindableCollection<UserLikeRemindModel> UserRecReplyLikeList
        {
            get { return userRecReplyLikeList; }
            set
            {
                if (Equals(userRecReplyLikeList, value))
                    return;
                userRecReplyLikeList = value;
                NotifyOfPropertyChange(nameof(UserRecReplyLikeList));
            }
        }
        /// <summary>
        /// 帖子中选中的集合实体
        /// </summary>
        private UserLikeRemindModel selectedUserLikeRemindModel;
        /// <summary>
        /// 选中页面的单个UserLikeRemind
        /// </summary>
        public UserLikeRemindModel SelectedUserLikeRemindModel
        {
            get { return selectedUserLikeRemindModel; }
            set
            {
                if (Equals(selectedUserLikeRemindModel, value))
                    return;
                selectedUserLikeRemindModel = value;
                NotifyOfPropertyChange("SelectedUserLikeRemindModel");
            }
        }
        /// <summary>
        /// 获取指定用户的，被赞的帖子列表
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="page"></param>
        /// <param name="size"></param>
        private async void GetUserRecPostLikeList(string userId, int page, int size)
        {
            // Fire-and-forget: callers do not await this, so SelectedUserLikeRemind and
            // SelectedPage are assigned before the data arrives. A null response leaves the list
            // and paging unchanged.
            var response = await iiGameServerClient?.GetUserRecPostLikeList(userId, page, size);
            if (response != null)
            {
                // Both Code 0 and Success must hold; anything else falls through to the message
                // box branch. A successful response with null Data or DataList changes nothing.
                if (response.Code == 0 && response.Success)
                {
                    if (response.Data != null && response.Data.DataList != null)
                    {
                        var temp = response.Data;
                        // Empties the list before refilling, so a page with zero items leaves an
                        // empty list while still recomputing PageCount from Total.
                        UserRecPostLikeList.Clear();
                        for (int i = 0; i < temp.DataList.Count; i++)
                        {
                            var item = temp.DataList[i];
                            // Each item is built and added on the UI thread synchronously, one
                            // dispatch per item, because the collection is bound to the view.
                            Execute.OnUIThreadSync(() =>
                            {
                                if (item.Pictures != null)
                                {
                                    var dic = Newtonsoft.Json.JsonConvert.DeserializeObject
                                        <List<KeyValueModel>>(item.Pictures);
                                }

                                var userLikeRemindModel = new UserLikeRemindModel(item.LikeId,
                            item.PostId, item.PostReplyId, item.ParentReplyId
                            , item.Title, item.Content, item.Pictures
                            , item.UserNickName, item.ParentUserNickName, item.UserHeadImgUrl
                            , item.CreatedTime, item.IsView, item.IsLike, item.Floors, item.Remark);
                                // Marks these entries with the second status flag; the reply list
                                // sets the third and the my-likes screen sets the first, which is
                                // how the shared model tells the three sources apart.
                                userLikeRemindModel.SetStatus(false, true, false);
                                UserRecPostLikeList.Add(userLikeRemindModel);
                            });
                        }

                        // Ceiling division of Total by Size. Total 25 with Size 10 gives 25/10+1 =
                        // 3 pages, Total 20 gives 2, and Total 0 gives 0. Size must be nonzero for
                        // this arithmetic.
                        UserRecPostLikePage.PageCount = response.Data.Total % UserRecPostLikePage.Size == 0 ?
                            response.Data.Total / UserRecPostLikePage.Size
                            : response.Data.Total / UserRecPostLikePage.Size + 1;
                        // Five pages or fewer use the simple pager, so 5 gives true and 6 gives
                        // false.
                        UserRecPostLikePage.IsSimple = UserRecPostLikePage.PageCount < 6;

                        // NullData is true for 0 or 1 page; for example, Total 8 with Size 10
                        // gives PageCount 1, so NullData is true even though items are listed.
                        if (UserRecPostLikePage.PageCount <= 1)
                        {
                            UserRecPostLikePage.NullData = true;
                        }
                        else
                        {
                            UserRecPostLikePage.NullData = false;
                        }
                    }
                }
                else
                {
                    // Server errors surface only when a message is present; an empty or null
                    // Message fails silently with the list untouched.
                    if (!string.IsNullOrEmpty(response.Message))
                        windowManager.ShowMessageBoxEx(response.Message, "");
                }
            }
        }

        /// <summary>
        /// 获取指定用户的，被赞的回复列表
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="page"></param>
        /// <param name="size"></param>
        private async void GetUserRecReplyLikeList(string userId, int page, int size)
        {
            // Same flow as the post-like fetch, but against the reply-like endpoint and the tab-1
            // collection and PageMessage.
            var response = await iiGameServerClient?.GetUserRecReplyLikeList(userId, page, size);
            if (response != null)
            {
                if (response.Code == 0 && response.Success)
                {
                    if (response.Data != null && response.Data.DataList != null)
                    {
                        var temp = response.Data;
                        UserRecReplyLikeList.Clear();
                        for (int i = 0; i < temp.DataList.Count; i++)
                        {
                            var item = temp.DataList[i];
                            Execute.OnUIThreadSync(() =>
                            {
                                if (item.Pictures != null)
                                {
                                    var dic = Newtonsoft.Json.JsonConvert.DeserializeObject
                                        <List<KeyValueModel>>(item.Pictures);
                                }

                                var userLikeRemindModel = new UserLikeRemindModel(item.LikeId,
                            item.PostId, item.PostReplyId, item.ParentReplyId
                            , item.Title, item.Content, item.Pictures
                            , item.UserNickName, item.ParentUserNickName, item.UserHeadImgUrl
                            , item.CreatedTime, item.IsView, item.IsLike, item.Floors, item.Remark);
                                // Third status flag marks these as received reply likes.
                                userLikeRemindModel.SetStatus(false, false, true);
                                UserRecReplyLikeList.Add(userLikeRemindModel);
                            });
                        }

                        // Same ceiling-division rule applied to the tab-1 page; Total 31 with Size
                        // 10 gives 4.
                        UserRecReplyLikePage.PageCount = response.Data.Total % UserRecReplyLikePage.Size == 0 ?
                            response.Data.Total / UserRecReplyLikePage.Size
                            : response.Data.Total / UserRecReplyLikePage.Size + 1;
                        UserRecReplyLikePage.IsSimple = UserRecReplyLikePage.PageCount < 6;

                        if (UserRecReplyLikePage.PageCount <= 1)
                        {
                            UserRecReplyLikePage.NullData = true;
                        }
                        else
                        {
                            UserRecReplyLikePage.NullData = false;
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(response.Message))
                        windowManager.ShowMessageBoxEx(response.Message, "");
                }
            }
        }


        private string likeNumber = "0";
        /// <summary>
        /// 赞数量
        /// </summary>
        public string LikeNumber
        {
            get { return likeNumber; }
            set
            {
                // Ordinal comparison, so only an exact string change raises a notification.
                if (string.Equals(likeNumber, value, System.StringComparison.Ordinal))
                    return;

                likeNumber = value;
                NotifyOfPropertyChange("LikeNumber");
            }
        }

        private bool isLikeNumberEnabled = false;
        /// <summary>
        /// 赞数量是否可用
        /// </summary>
        public bool IsLikeNumberEnabled
        {
            get { return isLikeNumberEnabled; }
            set
            {
                if (isLikeNumberEnabled == value)
                    return;

                isLikeNumberEnabled = value;
                NotifyOfPropertyChange("IsLikeNumberEnabled");
            }
        }
        /// <summary>
        /// 设置赞数量与是否可用
        /// </summary>
        public void SetLikeNumber(string LikeNumber, bool IsLikeNumberEnabled)
        {
            // Assigns through the properties, so each one notifies only if its value actually
            // changed.
            this.LikeNumber = LikeNumber;
            this.IsLikeNumberEnabled = IsLikeNumberEnabled;
        }

        /// <summary>
        /// 跳转双击确定
        /// </summary>
        public void SkipDoubleClick()
        {
            // Invoked directly on the event; throws if nothing has subscribed to SkipClick.
            SkipClick(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Page number typed into the jump box, starting at 1; Skip clamps it before use.
        /// </summary>
        private int skipIndex = 1;
        /// <summary>
        /// 跳转页码
        /// </summary>
        public int SkipIndex
        {
            get { return skipIndex; }
            set
            {
                if (skipIndex == value) return;
                skipIndex = value;
                NotifyOfPropertyChange("SkipIndex");
            }
        }

        /// <summary>
        /// 跳转
        /// </summary>
        public void Skip()
        {
            // Ignored until the view has loaded once, so a jump before then changes no paging
            // state.
            if (!Inited) return;

            if (string.IsNullOrEmpty(SkipIndex.ToString()))
            {
                SkipIndex = 0;
            }
            // Clamps the typed page into 1..PageCount for the active tab. With PageCount 0 it ends
            // at 1.
            var a = UserRecReplyIndex;
            // Only the active tab's PageMessage is clamped and updated. For example, with 3 pages
            // a typed 7 becomes 3 and a typed -2 becomes 1. Any index other than 0 or 1 skips
            // paging entirely.
            switch (a)
            {
                case 0:
                    if (SkipIndex > UserRecPostLikePage.PageCount)
                    {
                        SkipIndex = UserRecPostLikePage.PageCount;
                    }
                    if (SkipIndex < 1)
                    {
                        SkipIndex = 1;
                    }
                    // Setting Page here is what the following reload reads; the fetch uses Page
                    // and Size from this same object.
                    UserRecPostLikePage.Page = SkipIndex;
                    break;
                case 1:
                    if (SkipIndex > UserRecReplyLikePage.PageCount)
                    {
                        SkipIndex = UserRecReplyLikePage.PageCount;
                    }
                    if (SkipIndex < 1)
                    {
                        SkipIndex = 1;
                    }
                    UserRecReplyLikePage.Page = SkipIndex;
                    break;
                default:
                    break;
            }
            // Reloads the active tab with the new page, also for an index other than 0 or 1, where
            // the reload itself does nothing.
            UserRecReplySelectionChanged();
        }

        /// <summary>
        /// 返回
        /// </summary>
        public void Back()
        {
            // Raises BackClick to whoever hosts this screen; it needs a subscriber just as
            // SkipClick does.
            BackClick(this, new RoutedEventArgs());
        }

        /// <summary>
        /// 当前页面，0:被赞的帖子，1:被赞的回复
        /// </summary>
        private int userRecReplyIndex = 0;
        /// <summary>
        /// The setter only notifies; no data loads until UserRecReplySelectionChanged is called for
        /// the new tab.
        /// </summary>
        public int UserRecReplyIndex
        {
            get { return userRecReplyIndex; }
            set
            {
                if (userRecReplyIndex == value)
                    return;
                userRecReplyIndex = value;
                NotifyOfPropertyChange(nameof(UserRecReplyIndex));
            }
        }

        /// <summary>
        /// The event arguments are ignored; the page number is read from SelectedPage, which the
        /// pager has already updated.
        /// </summary>
        public void PageChanged(object o, Controls.PageChangedEventArgs e)
        {
            if (UserRecReplyIndex == 0)
            {
                // Reassigns the tab's page to SelectedPage. Normally this is the same object, so
                // the main effect is that later reads see the pager's edits.
                UserRecPostLikePage = SelectedPage;
            }
            else if (UserRecReplyIndex == 1)
            {
                UserRecReplyLikePage = SelectedPage;
            }

            // Reloads using the page just stored for the active tab.
            UserRecReplySelectionChanged();
        }

        /// <summary>
        /// 选择改变
        /// </summary>
        public void UserRecReplySelectionChanged()
        {
            // Nothing loads without a signed-in user, and SelectedUserLikeRemind and SelectedPage
            // stay as they were.
            if (ConstConfig.UserDto == null) return;
            if (UserRecReplyIndex == 0)
            {
                // The fetch runs asynchronously; the two assignments below happen immediately and
                // rely on the fetch filling those same instances later.
                GetUserRecPostLikeList(ConstConfig.UserDto.UserId, UserRecPostLikePage.Page, UserRecPostLikePage.Size);
                SelectedUserLikeRemind = UserRecPostLikeList;
                SelectedPage = UserRecPostLikePage;
            }
            else if (UserRecReplyIndex == 1)
            {
                GetUserRecReplyLikeList(ConstConfig.UserDto.UserId, UserRecReplyLikePage.Page, UserRecReplyLikePage.Size);
                SelectedUserLikeRemind = UserRecReplyLikeList;
                SelectedPage = UserRecReplyLikePage;
            }
        }

        /// <summary>
        /// 消息
        /// </summary>
        public void SelectedUserRecReply()
        {
            // Refreshes the like badge only for a signed-in user; otherwise the current LikeNumber
            // stays.
            if (ConstConfig.UserDto != null)
                UserRemind(ConstConfig.UserDto.UserId);
        }

        /// <summary>
        /// 获取用户提醒信息
        /// </summary>
        /// <returns></returns>
        private async void UserRemind(string UserId)
        {
            // Same success and error handling as the list fetches, but it updates only the badge
            // fields.
            var response = await iiGameServerClient?.UserRemind(UserId);
            if (response != null)
            {
                if (response.Code == 0 && response.Success)
                {
                    if (response.Data != null)
                    {
                        // Caps the displayed count at "99". A LikeNum of 150 shows "99" and 42
                        // shows "42".
                        this.LikeNumber = response.Data.LikeNum > 99 ? "99" : response.Data.LikeNum.ToString();

                        // The badge is enabled only for a positive count; 0 disables it while
                        // LikeNumber reads "0".
                        if (response.Data.LikeNum > 0)
                        {
                            this.IsLikeNumberEnabled = true;
                        }
                        else
                        {
                            this.IsLikeNumberEnabled = false;
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(response.Message))
                        windowManager.ShowMessageBoxEx(response.Message, "");
                }
            }
        }
    }
}
