/*
 * Drives a single-list forum screen of posts and replies that the signed-in user has liked, with
 * paging and an unlike action. UserRecReplySelectionChanged is the one reload path, used by view
 * load, paging, jumping and a successful unlike. It starts GetUserLikeList and points
 * SelectedUserLikeRemind and SelectedPage at the screen's only collection and PageMessage. The
 * fetch then fills those shared instances in place. UserRecReplyIndex exists here, but a value of
 * 0 or 1 leads to the same page object.
 */
using torveNex.App.BindingModels;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos.BBS;
using Stylet;
using System.Collections.Generic;
using System.Windows;

namespace torveNex.App.ViewModels.PlayerClub.Forum
{
    public class MyLikeViewModel : Screen
    {
        private readonly IiGameServerClient iiGameServerClient;
        private readonly IWindowManager windowManager;
        /// <summary>
        /// Set on the first view load and never cleared; Skip ignores input until then.
        /// </summary>
        bool Inited;
        public event RoutedEventHandler BackClick;
        public event RoutedEventHandler SkipClick;

        public MyLikeViewModel(IiGameServerClient iiGameServerClient, IWindowManager windowManager)
        {
            this.iiGameServerClient = iiGameServerClient;
            this.windowManager = windowManager;
        }
        /// <summary>
        /// Loads the list on view load only when the view exists and is visible.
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
        /// Sole paging state; its Page and Size drive the fetch, and the fetch writes PageCount,
        /// IsSimple and NullData into it.
        /// </summary>
        private PageMessage userLikePage = new PageMessage();
        private PageMessage UserLikePage
        {
            get { return userLikePage; }
            set
            {
                if (Equals(userLikePage, value))
                    return;
                userLikePage = value;
                NotifyOfPropertyChange(nameof(UserLikePage));
            }
        }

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
        private BindableCollection<UserLikeRemindModel> userLikeList = new BindableCollection<UserLikeRemindModel>();

        /// <summary>
        /// Rebuilt in place by GetUserLikeList so that SelectedUserLikeRemind, which refers to this
        /// instance, sees the new items.
        /// </summary>
        public BindableCollection<UserLikeRemindModel> UserLikeList
        {
            get { return userLikeList; }
            set
            {
                if (Equals(userLikeList, value))
                    return;
                userLikeList = value;
                NotifyOfPropertyChange(nameof(UserLikeList));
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
        /// 获取指定用户点赞的列表
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="page"></param>
        /// <param name="size"></param>
        private async void GetUserLikeList(string userId, int page, int size)
        {
            // Not awaited by callers. A null response changes nothing, and a failed one shows
            // Message only if it is non-empty.
            var response = await iiGameServerClient?.GetUserLikeList(userId, page, size);
            if (response != null)
            {
                if (response.Code == 0 && response.Success)
                {
                    if (response.Data != null && response.Data.DataList != null)
                    {
                        var temp = response.Data;
                        // The old items are removed before refilling; each new item is then added
                        // through a synchronous UI-thread dispatch.
                        UserLikeList.Clear();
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
                                // The first status flag marks entries as likes the user gave, as
                                // opposed to the received-like lists that set the second or third
                                // flag.
                                userLikeRemindModel.SetStatus(true, false, false);
                                UserLikeList.Add(userLikeRemindModel);
                            });
                        }

                        // Ceiling of Total/Size; for example, Total 12 with Size 5 gives 12/5+1 =
                        // 3 and Total 10 gives 2. Size must be nonzero.
                        UserLikePage.PageCount = response.Data.Total % UserLikePage.Size == 0 ?
                            response.Data.Total / UserLikePage.Size
                            : response.Data.Total / UserLikePage.Size + 1;
                        // Five pages or fewer select the simple pager.
                        UserLikePage.IsSimple = UserLikePage.PageCount < 6;

                        // NullData is true whenever there are 0 or 1 pages.
                        if (UserLikePage.PageCount <= 1)
                        {
                            UserLikePage.NullData = true;
                        }
                        else
                        {
                            UserLikePage.NullData = false;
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

        /// <summary>
        /// 跳转双击确定
        /// </summary>
        public void SkipDoubleClick()
        {
            // Invokes SkipClick directly, so a handler must be attached.
            SkipClick(this, new RoutedEventArgs());
        }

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
            // Jumps are ignored before the first view load.
            if (!Inited) return;

            if (string.IsNullOrEmpty(SkipIndex.ToString()))
            {
                SkipIndex = 0;
            }
            // Clamps the page to 1..PageCount. With PageCount 0 it ends at 1.
            if (SkipIndex > UserLikePage.PageCount)
            {
                SkipIndex = UserLikePage.PageCount;
            }
            if (SkipIndex < 1)
            {
                SkipIndex = 1;
            }
            // For example, a typed 9 with PageCount 4 is stored as 4 and a typed 0 as 1; that
            // value becomes the page to fetch.
            UserLikePage.Page = SkipIndex;
            // Reloads with the clamped page.
            UserRecReplySelectionChanged();
        }

        /// <summary>
        /// 返回
        /// </summary>
        public void Back()
        {
            BackClick(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Affects only PageChanged, and there index 0 and 1 do the same thing.
        /// </summary>
        private int userRecReplyIndex = 0;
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
        /// Event arguments are unused; for index 0 or 1 SelectedPage becomes UserLikePage, and the
        /// reload runs in every case.
        /// </summary>
        public void PageChanged(object o, Controls.PageChangedEventArgs e)
        {
            if (UserRecReplyIndex == 0)
            {
                UserLikePage = SelectedPage;
            }
            else if (UserRecReplyIndex == 1)
            {
                UserLikePage = SelectedPage;
            }

            UserRecReplySelectionChanged();
        }

        /// <summary>
        /// 选择改变
        /// </summary>
        public void UserRecReplySelectionChanged()
        {
            // No signed-in user means no reload and no change to the bound properties.
            if (ConstConfig.UserDto == null) return;

            // The fetch is asynchronous; the assignments below run immediately and rely on it
            // filling these same instances.
            GetUserLikeList(ConstConfig.UserDto.UserId, UserLikePage.Page, UserLikePage.Size);
            SelectedUserLikeRemind = UserLikeList;
            SelectedPage = UserLikePage;
        }

        /// <summary>
        /// 取消赞
        /// </summary>
        public async void UnLike(UserLikeRemindModel UserLikeRemindModel)
        {
            // Only entries that still report IsLike are sent; a null model or one already unliked
            // does nothing.
            if (UserLikeRemindModel != null && UserLikeRemindModel.IsLike)
            {
                // Uses the post id together with the reply id, so a single call covers liking
                // either a post or a reply.
                var response = await iiGameServerClient?.UnLike(ConstConfig.UserDto.UserId, UserLikeRemindModel.PostId, UserLikeRemindModel.PostReplyId);
                if (response != null && response.Success && response.Code == 0)
                {
                    // A successful unlike reloads the current page; a failed one is silent and
                    // leaves the list as it was.
                    UserRecReplySelectionChanged();
                }
            }
        }
    }
}
