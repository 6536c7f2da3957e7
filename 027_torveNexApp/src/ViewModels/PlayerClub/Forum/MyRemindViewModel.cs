/*
 * Builds the notification list a signed-in player sees. Replies to their posts and likes on their
 * posts are requested from the game server and collected into one shared list. That list is sorted
 * by reply time, newest first, and the first 20 items are published to the bound collection.
 * GetUserRemindList() is the entry point: it clears the shared list and starts both requests, and
 * each request appends its results, re-sorts the whole list and rebuilds the displayed page on the
 * UI thread. A response that is not successful shows its server message in a dialog. Back and item
 * double-click are passed on as events to the hosting screen.
 */
using torveNex.App.BindingModels;
using torveNex.Web.nordeTiaServer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using Stylet;

namespace torveNex.App.ViewModels.PlayerClub.Forum
{
    /// <summary>
    /// 我的提醒
    /// </summary>
    public class MyRemindViewModel : Screen
    {
        #region Property
        /// <summary>
        /// The server client, used for both fetches, and the window manager, used for error
        /// dialogs, both arrive through the constructor.
        /// </summary>
        private Web.nordeTiaServer.IiGameServerClient iiGameServerClient;
        private IWindowManager windowManager;
        public MyRemindViewModel(Web.nordeTiaServer.IiGameServerClient iiGameServerClient, IWindowManager windowManager)
        {
            this.iiGameServerClient = iiGameServerClient;
            this.windowManager = windowManager;
        }

        /// <summary>
        /// Raised by Back with this view model as sender and a new, empty RoutedEventArgs, so the
        /// hosting screen decides where to navigate.
        /// </summary>
        public event RoutedEventHandler? BackClick;

        /// <summary>
        /// Raised on item double-click; the args carry no item, so a handler reads
        /// SelectedUserRemindListModel to learn which notification was chosen.
        /// </summary>
        public event RoutedEventHandler? SkipClick;

        /// <summary>
        /// 侯溯按钮
        /// </summary>
        public void Back()
        {
            BackClick.Invoke(this, new RoutedEventArgs());
        }

        public void SkipDoubleClick()
        {
            SkipClick.Invoke(this, new RoutedEventArgs());
        }


        /// <summary>
        ///  初始化参数
        /// </summary>
        bool Inited = false;
        private int remindRequestVersion;
        /// <summary>
        /// Loading the view sets the flag and nothing else; no data is fetched here.
        /// </summary>
        protected override async void OnViewLoaded()
        {
            if (!Inited)
            {
                Inited = true;
            }
        }


        /// <summary>
        /// When UserDto is null, nothing is cleared or fetched and the current page stays as it is.
        /// The two requests are started without waiting for each other, and each merges its results
        /// into the same list when it completes.
        /// </summary>
        public void GetUserRemindList()
        {
            if (ConstConfig.UserDto is not null)
            {
                AllPostingBindingModes.Clear();
                remindRequestVersion++;
                GetUserRemindList(ConstConfig.UserDto.UserId);
                GetUserRecLikeList(ConstConfig.UserDto.UserId);
            }
        }

        /// <summary>
        /// Replaced with a new collection each time a fetch completes, so the setter's change
        /// notification makes the view rebind.
        /// </summary>
        BindableCollection<UserRemindListModel> postingBindingModes;
        /// <summary>
        /// 当前页面数据
        /// </summary>
        public BindableCollection<UserRemindListModel> PostingBindingModes
        {
            get { return postingBindingModes; }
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
        /// Shared by both fetch methods: each one appends its items and then swaps in a sorted
        /// copy.
        /// </summary>
        List<UserRemindListModel> allPostingBindingModes = new List<UserRemindListModel>();
        /// <summary>
        /// 所有方章数据
        /// </summary>
        List<UserRemindListModel> AllPostingBindingModes
        {
            get { return allPostingBindingModes; }
            set
            {
                if (Equals(allPostingBindingModes, value))
                {
                    return;
                }

                allPostingBindingModes = value;
                NotifyOfPropertyChange(() => AllPostingBindingModes);
            }
        }

        /// <summary>
        /// Bound to the view's selection; read by the host after SkipClick.
        /// </summary>
        UserRemindListModel? selectedUserRemindListModel;
        /// <summary>
        ///    选中的数据
        /// </summary>
        public UserRemindListModel? SelectedUserRemindListModel
        {
            get { return selectedUserRemindListModel; }
            set
            {
                if (Equals(selectedUserRemindListModel, value))
                {
                    return;
                }

                selectedUserRemindListModel = value;
                NotifyOfPropertyChange(() => SelectedUserRemindListModel);
            }
        }

      

        /// <summary>
        ///获取回复我的点赞
        /// </summary>
        /// <param name="userId"></param>
        public async void GetUserRecLikeList(string userId)
        {
            // The rest of the method runs after the server responds, independently of the reply
            // request.
            var version = remindRequestVersion;
            var resultDto = await iiGameServerClient?.GetUserRecLikeList(userId);
            if (version != remindRequestVersion)
            {
                return;
            }

            if (resultDto is not null)
            {
                if (resultDto.Code == 0 && resultDto.Success)
                {
                    if (resultDto.Data is not null)
                    {
                        foreach (var dto in resultDto.Data)
                        {
                            // Like items pass the server's IsLike value, while reply items are
                            // built with false in that position.
                            AllPostingBindingModes.Add(new UserRemindListModel(dto.PostId,dto.Title,dto.PostReplyId,dto.ParentReplyId,dto.Content,dto.UserNickName,dto.ParentUserNickName,dto.CreatedTime,dto.IsView,dto.IsLike));
                        }
                        // The whole merged list is re-sorted, including items the other request
                        // added. For example, 15 replies already present plus 10 arriving likes
                        // are ordered together as 25 items.
                        AllPostingBindingModes = AllPostingBindingModes.OrderByDescending(x => x.ReplyTime).ToList();

                        // The bound collection is rebuilt synchronously on the UI thread because
                        // the view observes it.
                        Execute.OnUIThreadSync(() =>
                        {
                            // With 25 items, 25 > 20, so the loop copies the newest 20 and skips
                            // the rest. With 12 items the else branch adds all 12 at once. Exactly
                            // 20 items also take the else branch and all 20 are shown.
                            if (AllPostingBindingModes.Count > PageCount)
                            {
                                PostingBindingModes = new BindableCollection<UserRemindListModel>() { };
                                foreach (var item in AllPostingBindingModes)
                                {
                                    if (PostingBindingModes.Count < PageCount)
                                    {
                                        PostingBindingModes.Add(item);
                                    }
                                }
                            }
                            else
                            {
                                PostingBindingModes = new BindableCollection<UserRemindListModel>() { };
                                PostingBindingModes.AddRange(AllPostingBindingModes);
                            }
                        });
                    }
                }
                else
                {
                    // An empty message leaves the page unchanged with no dialog. A null response
                    // does nothing at all.
                    if (!string.IsNullOrEmpty(resultDto.Message))
                    {
                        windowManager.ShowMessageBoxEx(resultDto.Message);
                    }
                }
            }
        }


        /// <summary>
        /// 获取用户回复提醒列表
        /// </summary>
        /// <param name="userId"></param>
        public async void GetUserRemindList(string userId)
        {
            var version = remindRequestVersion;
            var resultDto = await iiGameServerClient?.UserRemindList(userId);
            if (version != remindRequestVersion)
            {
                return;
            }

            if (resultDto is not null)
            {
                if (resultDto.Code == 0 && resultDto.Success)
                {
                    if (resultDto.Data is not null)
                    {
                        foreach (var dto in resultDto.Data)
                        {
                            AllPostingBindingModes.Add(new UserRemindListModel( dto.PostId, dto.Title, dto.PostReplyId, dto.ParentReplyId, dto.Content, dto.UserNickName, dto.ParentUserNickName, dto.CreatedTime, dto.IsView,false));
                        }
                        // Same merge and paging as the like fetch; whichever request finishes last
                        // sets the page that stays shown.
                        AllPostingBindingModes = AllPostingBindingModes.OrderByDescending(x => x.ReplyTime).ToList();

                        Execute.OnUIThreadSync(() =>
                        {
                            if (AllPostingBindingModes.Count > PageCount)
                            {
                                PostingBindingModes = new BindableCollection<UserRemindListModel>() { };
                                foreach (var item in AllPostingBindingModes)
                                {
                                    if (PostingBindingModes.Count < PageCount)
                                    {
                                        PostingBindingModes.Add(item);
                                    }
                                }
                            }
                            else
                            {
                                PostingBindingModes = new BindableCollection<UserRemindListModel>() { };
                                PostingBindingModes.AddRange(AllPostingBindingModes);
                            }
                        });
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(resultDto.Message))
                    {
                        windowManager.ShowMessageBoxEx(resultDto.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Page size: the largest number of items copied into PostingBindingModes.
        /// </summary>
        private int PageCount = 20;


        /// <summary>
        /// Depth-first search of the visual tree for the first element whose runtime type equals
        /// type exactly, so subclasses don't match. Returns null for a null element or when nothing
        /// matches.
        /// </summary>
        private Visual? GetDescendantByType(Visual element, Type type)
        {

            if (element == null)
            {
                return null;
            }
            if (element.GetType() == type)
            {
                return element;
            }
            Visual? foundElement = null;
            // Applying the template first makes a templated control generate its visual children;
            // otherwise a control that has not been templated yet reports no children to search.
            if (element is FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
                // Children are searched in order and the loop stops at the first hit, so the
                // result is the first match in depth-first order.
                foundElement = GetDescendantByType(visual, type);
                if (foundElement != null)
                {
                    break;
                }
            }
            return foundElement;
        }

        #endregion
    }
}
