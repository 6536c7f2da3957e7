/*
 * Shows the replies the signed-in user has received, one server page at a time, and lets the user
 * delete a reply or jump to a page. Every reload goes through a one-shot timer: view load, page
 * change, jump and a successful delete all call Timer.Change(500, -1). The callback then fetches
 * the current Page and Size for ConstConfig.UserDto. A successful fetch replaces
 * PostReplyContentBindingModels and recomputes PageCount and IsSimple. Back and double-click
 * navigation are raised as events for subscribers to handle.
 */
using torveNex.App.BindingModels;
using torveNex.Utils;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos.BBS;
using torveNex.Web.nordeTiaServer.Entity;
using Newtonsoft.Json;
using Stylet;
using StyletIoC;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace torveNex.App.ViewModels.PlayerClub.Forum
{
    /// <summary>
    /// 我收到的回复
    /// </summary>
    public class MyReplyViewModel : Screen
    {
        private IiGameServerClient iiGameServerClient;
        private IWindowManager windowManager;
        /// <summary>
        /// Set on the first view load; Skip does nothing until then.
        /// </summary>
        private bool Inited = false;
        protected System.Threading.Timer Timer;

        public MyReplyViewModel(IiGameServerClient iiGameServerClient,IWindowManager windowManager)
        {
            this.iiGameServerClient = iiGameServerClient;
            this.windowManager = windowManager;
            // A timer created without a due time does not fire until Change is called.
            this.Timer = new Timer(PageChangedTimerCallback);
        }

        protected override void OnViewLoaded()
        {
            if (!Inited)
            {
                Inited = true;
            }
            // Every view load returns to the first page before the fetch is scheduled.
            this.Page = 1;
            // Fires once after 500 ms, and -1 turns off repeating. Calling Change again before it
            // fires restarts the wait, so several quick triggers lead to one fetch.
            Timer.Change(500, -1);
        }

        public void PageChangedTimerCallback(object state)
        {
            // There is no fetch without a signed-in user, and the list keeps whatever it already
            // shows.
            if (ConstConfig.UserDto != null)
            {
                this.GetUserPostReplyList(ConstConfig.UserDto.UserId, this.Page, this.Size);
            }
        }

        /// <summary>
        /// The page number starts at 1. The timer callback reads it when the timer fires, not when
        /// the reload was requested.
        /// </summary>
        private int page = 1;
        public int Page
        {
            get
            {
                return page;
            }
            set 
            {
                if (page == value)
                {
                    return;
                }
                page = value;
                this.OnPropertyChanged(nameof(this.Page));
            }
        }

        private int size = 10;
        public int Size
        {
            get
            {
                return size;
            }
            set
            {
                if (size == value)
                {
                    return;
                }
                size = value;
                this.OnPropertyChanged(nameof(this.Size));
            }
        }

        private int pageCount;
        /// <summary>
        /// 总分页
        /// </summary>
        public int PageCount
        {
            get
            {
                return pageCount;
            }
            set
            {
                if (pageCount == value)
                {
                    return;
                }
                pageCount = value;
                this.OnPropertyChanged(nameof(this.PageCount));
            }
        }

        /// <summary>
        /// Starts true, so the view treats the list as empty until a fetch sets it.
        /// </summary>
        private bool nullData =true;
        /// <summary>
        /// 无数据
        /// </summary>
        public bool NullData
        {
            get
            {
                return nullData;
            }
            set
            {
                if (nullData == value)
                {
                    return;
                }
                nullData = value;
                this.OnPropertyChanged(nameof(this.NullData));
            }
        }


        private bool isSimple = false;
        /// <summary>
        /// 是否简单模式
        /// </summary>
        public bool IsSimple
        {
            get
            {
                return isSimple;
            }
            set
            {
                if (isSimple == value)
                {
                    return;
                }
                isSimple = value;
                this.OnPropertyChanged(nameof(this.IsSimple));
            }
        }

        /// <summary>
        /// 返回点击事件
        /// </summary>
        public event RoutedEventHandler BackClick;


        /// <summary>
        /// 双击跳转点击事件
        /// </summary>
        public event RoutedEventHandler SkipClick;


        private BindableCollection<PostReplyContentBindingModel> postReplyContentBindingModels = new BindableCollection<PostReplyContentBindingModel>();
        /// <summary>
        /// 帖子回复
        /// </summary>
        public BindableCollection<PostReplyContentBindingModel> PostReplyContentBindingModels
        {
            get
            {
                return this.postReplyContentBindingModels;
            }

            set
            {
                if (object.Equals(this.postReplyContentBindingModels, value))
                {
                    return;
                }

                this.postReplyContentBindingModels = value;
                this.OnPropertyChanged("PostReplyContentBindingModels");
            }
        }

        private PostReplyContentBindingModel selectdPostReplyContentBindingModel;
        /// <summary>
        /// 选择 回复
        /// </summary>
        public PostReplyContentBindingModel SelectdPostReplyContentBindingModel
        {
            get
            {
                return this.selectdPostReplyContentBindingModel;
            }

            set
            {
                if (object.Equals(this.selectdPostReplyContentBindingModel, value))
                {
                    return;
                }

                this.selectdPostReplyContentBindingModel = value;
                this.OnPropertyChanged("SelectdPostReplyContentBindingModel");
            }
        }


        /// <summary>
        /// 我收到的回复
        /// </summary>
        private async void GetUserPostReplyList(string userId, int page, int size)
        {
            var result = await this.iiGameServerClient?.GetUserPostReplyList(userId, page, size);
            if (result != null)
            {
                // The result is applied only when Code is 0 and Success is true.
                if (result.Code == 0 && result.Success)
                {
                    if (result.Data != null &&result.Data.DataList !=null)
                    {
                        var data = result.Data;
                        // The list is rebuilt from scratch for each page instead of being appended
                        // to.
                        this.PostReplyContentBindingModels.Clear();
                        for (int i = 0; i < data.DataList.Count; i++)
                        {
                            var dto = data.DataList[i];
                            List<KeyValueModel> picUrls = null;
                            if (dto.Pictures != null)
                            {
                                // Pictures holds a JSON array that is turned into KeyValueModel
                                // items. A null field leaves picUrls null.
                                picUrls = JsonConvert.DeserializeObject<List<KeyValueModel>>(dto.Pictures);
                            }

                            // Every reply is created with IsDelete set to true.
                            this.PostReplyContentBindingModels.Add(new PostReplyContentBindingModel(dto.Id, dto.PostId, dto.PostTitle, dto.UserId, dto.ReplyId, dto.ParentReplyId, dto.UserNickName,
                                dto.UserHeadImgUrl, dto.UserAvatarFrame, dto.UserLevel, dto.UserLevelIcon, dto.UserLevelTitle, dto.UserPostCount,
                                dto.UserPostReplyCount, dto.Content, picUrls, dto.CreatedTime, dto.IsDefaultReply, dto.IsView, dto.IsBan, dto.BanDescription,
                                dto.IsEnabled, dto.AuditDescription, dto.CommentNumber, dto.ParentUserNickName, dto.Floors, dto.NewCommentCount, dto.IsSelf,
                                dto.PostIsBan, dto.PostIsEnabled, dto.LikeNumber, dto.IsLike, false, dto.LikeDateTime) { IsDelete =true});
                        }

                        // Rounds up: Total 25 with Size 10 gives 25 / 10 + 1 = 3 pages, and Total
                        // 20 gives exactly 2.
                        this.PageCount = result.Data.Total % this.Size == 0 ? result.Data.Total / this.Size : result.Data.Total / this.Size + 1;
                        // Fewer than 6 pages turns on simple mode, so 3 pages gives true and 6
                        // gives false.
                        this.IsSimple = this.PageCount < 6;

                        if (this.PageCount <= 1)
                        {
                            this.NullData = true;
                        }
                        else
                        {
                            this.NullData = false;
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(result.Message))
                {
                    this.windowManager.ShowMessageBoxEx(result.Message);
                }
            }
        }

        /// <summary>
        /// 删除回复
        /// </summary>
        public async void DeletePostReplyContentBindingModel()
        {
            // Needs both a signed-in user and a selected reply, and otherwise returns without
            // asking.
            if (ConstConfig.UserDto == null)
            {
                return;
            }

            if (this.SelectdPostReplyContentBindingModel == null)
            {
                return;
            }

            // The delete request is sent only after the user picks Yes in the confirmation box.
            if (this.windowManager.ShowMessageBoxEx("请确定是否删除", messageBoxButton:MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                this.UserDeletePostReply(ConstConfig.UserDto.UserId, this.SelectdPostReplyContentBindingModel.Id);
            }
        }

        /// <summary>
        /// 自己删除回复
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="postId"></param>
        private async  void UserDeletePostReply(string userId,string postId)
        {
            var result = await this.iiGameServerClient?.UserDeletePostReply(userId, postId);
            if (result != null)
            {
                if (result.Code == 0 && result.Success)
                {
                    this.windowManager.ShowMessageBoxEx(Language.Forum_BS0019);
                    if (ConstConfig.UserDto != null)
                    {
                        // After a successful delete, the current page is reloaded after the same
                        // 500 ms delay.
                        Timer.Change(500, -1);
                    }
                }
                else if (!string.IsNullOrEmpty(result.Message))
                {
                    this.windowManager.ShowMessageBoxEx(result.Message);
                }
            }
        }

        /// <summary>
        /// 跳转列表
        /// </summary>
        public void SkipDoubleClick()
        {
            this.SkipClick(this,new RoutedEventArgs());
        }


        private int skipIndex =1;
        /// <summary>
        /// 跳转Index
        /// </summary>
        public int SkipIndex
        {
            get
            {
                return skipIndex;
            }
            set
            {
                if (skipIndex == value)
                {
                    return;
                }
                skipIndex = value;
                this.OnPropertyChanged(nameof(this.SkipIndex));
            }
        }

        /// <summary>
        /// 跳转
        /// </summary>
        public void Skip()
        {
            if (!Inited)
            {
                return;
            }
            if (string.IsNullOrEmpty(this.SkipIndex.ToString()))
            {
                this.SkipIndex = 0;
            }

            // Keeps the requested page within 1..PageCount. With 3 pages, 7 becomes 3 and 0
            // becomes 1, and with no pages the result is 1.
            if (this.SkipIndex > this.PageCount)
            {
                this.SkipIndex = this.PageCount;
            }
            if (this.SkipIndex < 1)
            {
                this.SkipIndex = 1;
            }

            // Changing Page only raises a notification; the fetch comes from the timer set below.
            this.Page = this.SkipIndex;

            Timer.Change(500, -1);  
        }

        /// <summary>
        /// 返回
        /// </summary>
        public void Back()
        {
            this.BackClick(this,new RoutedEventArgs());
        }

        /// <summary>
        /// 更改页
        /// </summary>
        public void SelectionChanged(object o,Controls.PageChangedEventArgs e)
        {
                // Called when the pager changes page. The reload uses whatever Page holds when the
                // timer fires.
                Timer.Change(500, -1);
        }
    }
}
