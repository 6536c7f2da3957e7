/*
 * 我的帖子: the signed-in user's own posts, a page at a time (Page, Size; SkipIndex jumps to a
 * page). A double-click raises SkipClick, and the forum opens SelectdPostingBindingMode; Back
 * raises BackClick.
 */
using System.Threading;
using System.Windows;
using Stylet;
using torveNex.App.BindingModels;
using torveNex.Web.nordeTiaServer;

namespace torveNex.App.ViewModels.PlayerClub.Forum
{
    public class MyPostViewModel : Screen
    {
        private IiGameServerClient iiGameServerClient;
        private IWindowManager windowManager;
        private Timer Timer;

        public MyPostViewModel(IiGameServerClient iiGameServerClient, IWindowManager windowManager)
        {
            this.iiGameServerClient = iiGameServerClient;
            this.windowManager = windowManager;
            this.Timer = new Timer(state => GetUserPostingList());
        }

        public event RoutedEventHandler BackClick;

        public event RoutedEventHandler SkipClick;

        protected override void OnViewLoaded()
        {
            Page = 1;
            Timer.Change(500, Timeout.Infinite);
        }

        private int page = 1;
        public int Page { get => page; set => SetAndNotify(ref page, value); }

        private int size = 10;
        public int Size { get => size; set => SetAndNotify(ref size, value); }

        private int pageCount;
        public int PageCount { get => pageCount; set => SetAndNotify(ref pageCount, value); }

        private bool nullData = true;
        /// <summary>At most one page: the page jump is hidden</summary>
        public bool NullData { get => nullData; set => SetAndNotify(ref nullData, value); }

        private int skipIndex = 1;
        public int SkipIndex { get => skipIndex; set => SetAndNotify(ref skipIndex, value); }

        public BindableCollection<PostingBindingMode> PostingBindingModes { get; } = new BindableCollection<PostingBindingMode>();

        private PostingBindingMode selectdPostingBindingMode;
        public PostingBindingMode SelectdPostingBindingMode { get => selectdPostingBindingMode; set => SetAndNotify(ref selectdPostingBindingMode, value); }

        private async void GetUserPostingList()
        {
            if (ConstConfig.UserDto == null)
            {
                return;
            }
            var responseInfo = await iiGameServerClient.GetUserPostingList(ConstConfig.UserDto.UserId, Page, Size);
            if (responseInfo == null)
            {
                return;
            }
            if (responseInfo.Code == 0 && responseInfo.Success && responseInfo.Data?.DataList != null)
            {
                Execute.OnUIThreadSync(() =>
                {
                    PostingBindingModes.Clear();
                    foreach (var postingDto in responseInfo.Data.DataList)
                    {
                        var postingBindingMode = new PostingBindingMode(postingDto.Id, postingDto.ModuleId, postingDto.User, postingDto.UserId,
                            postingDto.UserPhone, postingDto.UserHeadImgUrl, postingDto.UserAvatar, postingDto.UserLevel, postingDto.UserLevelIcon,
                            postingDto.Title, postingDto.Content, postingDto.Pictures, postingDto.Tag, postingDto.TagText, postingDto.IsTop,
                            postingDto.IsEnabled, postingDto.IsBan, postingDto.CreatedTime, postingDto.ViewCount, postingDto.ReplyCount,
                            postingDto.LastReplyUser, postingDto.LastReplyUserId, postingDto.LastReplyTime, postingDto.IsView,
                            postingDto.BanDescription, postingDto.AuditDescription, postingDto.NewReplyCount, postingDto.PostLikeCount,
                            postingDto.IsLike, postingDto.CommentCount);
                        postingBindingMode.SetTopics(postingDto.Topic);
                        PostingBindingModes.Add(postingBindingMode);
                    }
                    PageCount = (responseInfo.Data.Total + Size - 1) / Size;
                    NullData = PageCount <= 1;
                });
            }
            else if (!string.IsNullOrEmpty(responseInfo.Message))
            {
                windowManager.ShowMessageBoxEx(responseInfo.Message);
            }
        }

        public void SkipDoubleClick()
        {
            SkipClick?.Invoke(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Shows page SkipIndex, kept within 1 and PageCount.
        /// </summary>
        public void Skip()
        {
            SkipIndex = System.Math.Max(1, System.Math.Min(SkipIndex, PageCount));
            Page = SkipIndex;
            Timer.Change(500, Timeout.Infinite);
        }

        public void Back()
        {
            BackClick?.Invoke(this, new RoutedEventArgs());
        }
    }
}
