/*
 * Backs the collection screen that lists collection achievements, their tasks and unlock state,
 * using the server client to fetch lists and to send unlock requests. Matches found on the user's
 * devices or entered activation codes are gathered as AchievementInfo entries in the shared
 * ConstConfig.AchievementInfos list. The user's achievement list is then refetched and matched
 * against those entries. Event aggregator messages drive refreshes: product collection, collection
 * count and logout. The IsLoad flag lets this view model skip the refresh that its own unlock
 * broadcast would otherwise trigger. Most server calls run as async void work started through
 * Task.Run, so their results land on worker threads.
 */
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.ViewModels.PlayerClub.MyCoolection;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;
using torveNex.Web.nordeTiaServer.User;
using Stylet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace torveNex.App.ViewModels.PlayerClub
{
    /// <summary>
    /// 我的藏品 储存已经解锁的收藏成就和任务 以及 未解锁的 玩家可直接查看状态 来解锁收藏成就
    /// </summary>
    public partial class MyCollectionViewModel : Screen, IHandle<UserInfoEventMessage>, IHandle<CollectionCountEventMessage>, IHandle<ProductToCollectionEventMessage>, IHandle<LoginOutEventMessage>
    {
        /// <summary>
        /// Achievement list bound to the view. It is replaced only by a non-empty server result, so
        /// an empty or failed fetch keeps the previous list.
        /// </summary>
        public List<UserFavoriteAchievementDto> UserFavoriteAchievementDtos
        {
            get => this.userFavoriteAchievementDtos;
            set
            {
                // Equals on a List compares references, so assigning the same list instance raises
                // no change notification.
                if (Equals(this.userFavoriteAchievementDtos, value))
                    return;
                this.userFavoriteAchievementDtos = value;
                this.OnPropertyChanged(nameof(UserFavoriteAchievementDtos));
            }
        }

        public UserFavoriteAchievementDto SelectedUserFavoriteAchievementDto
        {
            get => this.selectedUserFavoriteAchievementDto;
            set
            {
                if (Equals(this.selectedUserFavoriteAchievementDto, value))
                    return;
                this.selectedUserFavoriteAchievementDto = value;
                this.OnPropertyChanged(nameof(SelectedUserFavoriteAchievementDto));
            }
        }

        public List<UserFavoriteTaskDto> UserFavoriteTasks
        {
            get => this.userFavoriteTasks;
            set
            {
                if (Equals(this.userFavoriteTasks, value))
                    return;
                this.userFavoriteTasks = value;
                this.OnPropertyChanged(nameof(UserFavoriteTasks));
            }
        }

        /// <summary>
        /// Task chosen in the view; any non-null choice starts an unlock attempt through
        /// UserFavoriteTaskSelectionChanged.
        /// </summary>
        public UserFavoriteTaskDto SelectedUserFavoriteTask
        {
            get => this.selectedUserFavoriteTask;
            set
            {
                if (Equals(this.selectedUserFavoriteTask, value))
                    return;
                this.selectedUserFavoriteTask = value;
                this.OnPropertyChanged(nameof(SelectedUserFavoriteTask));
            }
        }

        private List<UserFavoriteAchievementDto> userFavoriteAchievementDtos;

        private UserFavoriteAchievementDto selectedUserFavoriteAchievementDto;

        private List<UserFavoriteTaskDto> userFavoriteTasks;

        private UserFavoriteTaskDto selectedUserFavoriteTask;

        /// <summary>
        /// 是否初始化完成 比如 UserDto 反序列化完成
        /// </summary>
        private bool Init;

        private IiGameServerClient iiGameServerClient;

        private ILanguageManager languageManager;

        private readonly IEventAggregator eventAggregator;

        private readonly IWindowManager windowManager;

        /// <summary>
        /// Decremented once for each successful unlock in UserUnlockAchievement.
        /// </summary>
        private int AchievementCount;

        /// <summary>
        /// Set just before this class publishes its own UserInfoEventMessage. The next UserInfo or
        /// CollectionCount message handled here clears it and returns early instead of refetching.
        /// </summary>
        private bool IsLoad;

        public MyCollectionViewModel(IiGameServerClient iiGameServerClient, ILanguageManager languageManager, IEventAggregator eventAggregator, IWindowManager windowManager)
        {
            // Subscribing registers all four Handle methods with the aggregator.
            eventAggregator.Subscribe(this);
            this.eventAggregator = eventAggregator;
            this.iiGameServerClient = iiGameServerClient;
            this.languageManager = languageManager;
            this.windowManager = windowManager;

            // While the clock is before a fixed cutoff, one preset ClassNo 4 entry is put into the
            // shared list on each construction.
            if (DateTime.Now < new DateTime(2022, 8, 27))
            {
                AchievementInfo UnlockAIInfo = new AchievementInfo();
                UnlockAIInfo.Type = "Other";
                UnlockAIInfo.Detail = "0826";
                UnlockAIInfo.TradeName = "20220826";
                UnlockAIInfo.ClassNo = 4;
                ConstConfig.AchievementInfos.Add(UnlockAIInfo);
            }
        }

        /// <summary>
        /// Serializes the two product-matching methods while they check and add to
        /// ConstConfig.AchievementInfos.
        /// </summary>
        Object LockObj = new Object();

        /// <summary>
        /// 初始化收藏成就和任务界面 即界面加载时候 
        /// 1.首先获取所有收藏成就和任务列表
        /// </summary>
        protected override void OnViewLoaded()
        {
            //当第一次加载成功时候 恢复为true
            if (!Init)
            {
                Init = true;
            }
            // With no logged-in user, the public list is fetched only if nothing is loaded yet. A
            // logged-in user gets the personal list refetched on every view load.
            if (ConstConfig.UserDto == null)
            {
                Task.Run(() =>
                {
                    if (this.UserFavoriteAchievementDtos == null)
                    {
                        GetFavoriteAchievement();
                    }
                });
                return;
            }
            Task.Run(() =>
            {
                GetUserFavoriteAchievementToPhone();
            });
        }

        //获取我的解锁成就
        public async void GetUserFavoriteAchievementToPhone()
        {
            // Without a user there is no identifier to query by, so nothing is fetched.
            if (ConstConfig.UserDto == null)
            {
                return;
            }
            // Users whose LoginWay is "邮箱" are looked up by UserId, and all others by Phone.
            // UserUnlockAchievement picks the identifier the same way.
            string phone = ConstConfig.UserDto.LoginWay == "邮箱" ? ConstConfig.UserDto.UserId : ConstConfig.UserDto.Phone;
            List<UserFavoriteAchievementDto> UserFavoriteAchievementDtos = await this.iiGameServerClient.GetUserFavoriteAchievement(phone);
            if (UserFavoriteAchievementDtos != null && UserFavoriteAchievementDtos.Count > 0)
            {
                this.UserFavoriteAchievementDtos = UserFavoriteAchievementDtos;
                // Matching runs only after the new list is stored, because LoadEquipment reads
                // UserFavoriteAchievementDtos.
                LoadEquipment();
            }


        }

        /// <summary>
        /// 不登录获取成就列表
        /// </summary>
        public async void GetFavoriteAchievement()
        {
            // Needs no user identifier, so it serves as the fallback before login and after
            // logout.
            List<UserFavoriteAchievementDto> UserFavoriteAchievementDtos = await this.iiGameServerClient.GetFavoriteAchievementList();
            if (UserFavoriteAchievementDtos != null && UserFavoriteAchievementDtos.Count > 0)
            {
                this.UserFavoriteAchievementDtos = UserFavoriteAchievementDtos;
                LoadEquipment();
            }
        }

        public void AchievementSelectionChanged()
        {
            // The task list is shared by reference with the selected achievement, so later
            // in-place changes such as Antitone's Reverse also reorder that achievement's tasks.
            if (SelectedUserFavoriteAchievementDto != null && SelectedUserFavoriteAchievementDto.UserFavoriteTask != null)
            {
                UserFavoriteTasks = SelectedUserFavoriteAchievementDto.UserFavoriteTask;
            }
        }

        /// <summary>
        /// 根据收藏成就内容 匹配自身设备 或者获取已经解锁的设备 显示已解锁
        /// </summary>
        public async void LoadEquipment(AchievementInfo AchievementInfo)
        {
            try
            {
                // Requires a user and a loaded list. Otherwise it returns without contacting the
                // server.
                if (AchievementInfo == null)
                {
                    return;
                }
                if (ConstConfig.UserDto == null)
                {
                    return;
                }
                // This expects UserFavoriteAchievementDtos to be loaded already. With no list
                // loaded there is nothing to match yet.
                if (UserFavoriteAchievementDtos == null)
                {
                    return;
                }
                foreach (var item in UserFavoriteAchievementDtos)
                {
                    // Only achievements with the same ClassNo are searched. A matching achievement
                    // whose task list is null ends the whole method, not just that achievement.
                    if (AchievementInfo.ClassNo == item.ClassNo)
                    {
                        if (item.UserFavoriteTask == null)
                        {
                            return;
                        }
                        foreach (var task in item.UserFavoriteTask)
                        {
                            // TradeName is compared without regard to case, while Type and Detail
                            // must match exactly. A null TradeName only matches another null one.
                            if (task.Type == AchievementInfo.Type && task.TradeName?.ToLower() == AchievementInfo.TradeName?.ToLower() && task.Detail == AchievementInfo.Detail)
                            {
                                // A locked matching task triggers an awaited exchange call. The
                                // first already-unlocked match stops the scan of that
                                // achievement's tasks, so matches after it are not sent.
                                if (task.IsUnlock == false)
                                {
                                    string userId = ConstConfig.UserDto.UserId;
                                    try
                                    {
                                        await this.iiGameServerClient.AddUserAchievementExchange(userId, AchievementInfo.ClassNo.ToString(), task.FavoriteTaskId, AchievementInfo.SNCode);
                                    }
                                    catch (Exception exchangeEx)
                                    {
                                        // A failed exchange is logged and the loop goes on with
                                        // the remaining tasks.
                                        Log.Logger.Error(exchangeEx);
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex);
            }
        }

        public void UserFavoriteTaskSelectionChanged()
        {
            if (SelectedUserFavoriteTask == null)
            {
                return;
            }
            else
            {
                // The unlock runs off the UI thread. It reads SelectedUserFavoriteTask again when
                // it runs rather than capturing it here.
                Task.Run(() =>
                {
                    UserUnlockAchievement();
                });
            }
        }


        private QrCodeViewModel qrCodeViewModel;

        private QrCodeViewModel QrCodeViewModel
        {
            get => this.qrCodeViewModel;
            set
            {
                if (Equals(this.qrCodeViewModel, value))
                    return;
                this.qrCodeViewModel = value;
                this.OnPropertyChanged(nameof(QrCodeViewModel));
            }
        }

        /// <summary>
        /// 点击解锁按钮的事件
        /// </summary>
        public async void UserUnlockAchievement()
        {
            //提示
            if (String.IsNullOrEmpty(SelectedUserFavoriteTask.SNCode))
            {
                this.windowManager.ShowMessageBoxEx(Language.PlayerClub_BS0010);
                return;
            }
            //解锁此任务
            string favoriteTaskId = SelectedUserFavoriteTask.FavoriteTaskId;
            string userId = ConstConfig.UserDto.LoginWay == "邮箱" ? ConstConfig.UserDto.UserId : ConstConfig.UserDto.Phone;
            ResponseInfo<UserDto> ResponseInfo = await this.iiGameServerClient.UserUnlockAchievement(userId, favoriteTaskId, SelectedUserFavoriteTask.SNCode);
            if (ResponseInfo != null)
            {
                // Success needs both Code 0 and Success true. A success with no Data shows a
                // message and changes no local state.
                if (ResponseInfo.Code == 0 && ResponseInfo.Success)
                {
                    if (ResponseInfo.Data != null)
                    {
                        // Marks the broadcast below as self-originated so the handlers here skip
                        // the refresh it would cause.
                        IsLoad = true;
                        this.eventAggregator.Publish(new UserInfoEventMessage() {UserDto = ResponseInfo.Data});
                        //设置图片解锁
                        SelectedUserFavoriteTask.IsUnlock = true;
                        // The local copy is updated at once in yyyy-MM-dd form instead of waiting
                        // for a refetch.
                        SelectedUserFavoriteTask.UnlockTime = DateTime.Now.ToString("yyyy-MM-dd");

                        AchievementCount--;

                        // The selection change runs synchronously on the UI thread because
                        // bindings react to it. If the first achievement is already selected, the
                        // Equals check suppresses the notification.
                        Execute.OnUIThreadSync(() =>
                        {
                            if (UserFavoriteAchievementDtos != null && UserFavoriteAchievementDtos.Count > 0)
                            {
                                SelectedUserFavoriteAchievementDto = UserFavoriteAchievementDtos.First();
                            }
                        });
                    }
                    else
                    {
                        this.windowManager.ShowMessageBoxEx(Language.PlayerClub_BS0011);
                    }
                }
                else
                {
                    // Code 10012 gets its own localized message. Other failures show the server
                    // message only when one is present.
                    if (ResponseInfo.Code == 10012)
                    {
                        this.windowManager.ShowMessageBoxEx(Language.PlayerClub_BS0009);
                    }
                    else if (!string.IsNullOrEmpty(ResponseInfo.Message))
                    {
                        this.windowManager.ShowMessageBoxEx(ResponseInfo.Message);
                    }
                }
            }
        }

        /// <summary>
        /// 点反序列化已解锁任务列表
        /// </summary>
        public void Antitone()
        {
            if (UserFavoriteTasks == null)
            {
                return;
            }
            // This is the same list instance, not a copy, and Reverse reorders it in place.
            List<UserFavoriteTaskDto> AntitoneUserFavoriteTaskDtos = UserFavoriteTasks;

            AntitoneUserFavoriteTaskDtos.Reverse();
            // Setting null first is needed because reassigning the same reference would be ignored
            // by the setter's Equals check. Passing through null raises two notifications so the
            // view re-reads the reversed order.
            UserFavoriteTasks = null;
            UserFavoriteTasks = AntitoneUserFavoriteTaskDtos;


        }

        public void Handle(UserInfoEventMessage message)
        {
            // Handling a message does nothing but clear the IsLoad flag.
            if (IsLoad)
            {
                IsLoad = false;
                return;
            }
        }

        public void Handle(ProductToCollectionEventMessage message)
        {
            if (message != null && message.UserDeviceCollectDtos != null)
            {
                // Both matchers are called for their side effect of adding to
                // ConstConfig.AchievementInfos, and their return values are ignored. One refetch
                // after the loop then matches all additions together.
                foreach (var item in message.UserDeviceCollectDtos)
                {
                    GetProductToAchievementInfo(item);
                    GetProductToAchievementInfos(item);
                }
                GetUserFavoriteAchievementToPhone();
            }
        }

        /// <summary>
        /// 产品成就解锁
        /// </summary>
        /// <param name="UserDeviceCollectDto"></param>
        /// <returns></returns>
        public AchievementInfo GetProductToAchievementInfo(UserDeviceCollectDto UserDeviceCollectDto)
        {
            // Returns null for a missing device or product name, for an unknown DeviceType, when
            // the loader finds nothing, or when an equal entry already exists.
            if (UserDeviceCollectDto == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(UserDeviceCollectDto.ProductName))
            {
                return null;
            }

            lock (LockObj)
            {
                //GPU判断
                if (UserDeviceCollectDto.DeviceType == 1)
                {

                    AchievementInfo AchievementInfo = AchievementInfo.LoadGPU(UserDeviceCollectDto.ProductName);
                    // An entry counts as a duplicate when ClassNo, Type, Detail and TradeName all
                    // match exactly. A new entry gets the device's serial as SNCode before it is
                    // added.
                    if (AchievementInfo != null && ConstConfig.AchievementInfos.Where(a => a.ClassNo == AchievementInfo.ClassNo && a.Type == AchievementInfo.Type && a.Detail == AchievementInfo.Detail && a.TradeName == AchievementInfo.TradeName).ToList().Count == 0)
                    {
                        AchievementInfo.SNCode = UserDeviceCollectDto.Sn;
                        ConstConfig.AchievementInfos.Add(AchievementInfo);
                        return AchievementInfo;
                    }
                }
                else if (UserDeviceCollectDto.DeviceType == 3)
                {
                    AchievementInfo AchievementInfo = AchievementInfo.LoadMBoard(UserDeviceCollectDto.ProductName);
                    if (AchievementInfo != null && ConstConfig.AchievementInfos.Where(a => a.ClassNo == AchievementInfo.ClassNo && a.Type == AchievementInfo.Type && a.Detail == AchievementInfo.Detail && a.TradeName == AchievementInfo.TradeName).ToList().Count == 0)
                    {
                        AchievementInfo.SNCode = UserDeviceCollectDto.Sn;
                        ConstConfig.AchievementInfos.Add(AchievementInfo);
                        return AchievementInfo;
                    }
                }
                else if (UserDeviceCollectDto.DeviceType == 5)
                {
                    AchievementInfo AchievementInfo = AchievementInfo.LoadOther(UserDeviceCollectDto.ProductName);
                    if (AchievementInfo != null && ConstConfig.AchievementInfos.Where(a => a.ClassNo == AchievementInfo.ClassNo && a.Type == AchievementInfo.Type && a.Detail == AchievementInfo.Detail && a.TradeName == AchievementInfo.TradeName).ToList().Count == 0)
                    {
                        AchievementInfo.SNCode = UserDeviceCollectDto.Sn;
                        ConstConfig.AchievementInfos.Add(AchievementInfo);
                        return AchievementInfo;
                    }
                }
                else if (UserDeviceCollectDto.DeviceType == 8)
                {
                    AchievementInfo AchievementInfo = AchievementInfo.LoadEarphone(UserDeviceCollectDto.ProductName);
                    if (AchievementInfo != null && ConstConfig.AchievementInfos.Where(a => a.ClassNo == AchievementInfo.ClassNo && a.Type == AchievementInfo.Type && a.Detail == AchievementInfo.Detail && a.TradeName == AchievementInfo.TradeName).ToList().Count == 0)
                    {
                        AchievementInfo.SNCode = UserDeviceCollectDto.Sn;
                        ConstConfig.AchievementInfos.Add(AchievementInfo);
                        return AchievementInfo;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 多个
        /// </summary>
        /// <param name="UserDeviceCollectDto"></param>
        /// <returns></returns>
        public List<AchievementInfo> GetProductToAchievementInfos(UserDeviceCollectDto UserDeviceCollectDto)
        {
            if (UserDeviceCollectDto == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(UserDeviceCollectDto.ProductName))
            {
                return null;
            }

            lock (LockObj)
            {

                //GPU判断
                if (UserDeviceCollectDto.DeviceType == 1)
                {

                    List<AchievementInfo> ListAchievementInfo = AchievementInfo.LoadAllGPU(UserDeviceCollectDto.ProductName);
                    if (ListAchievementInfo != null && ListAchievementInfo.Count > 0)
                    {
                        List<AchievementInfo> ListResAchievementInfo = new List<AchievementInfo>();
                        foreach (var item in ListAchievementInfo)
                        {
                            // Each candidate is deduplicated on its own. If three are loaded and
                            // one already exists, two are added and returned.
                            if (ConstConfig.AchievementInfos.Where(a => a.ClassNo == item.ClassNo && a.Type == item.Type && a.Detail == item.Detail && a.TradeName == item.TradeName).ToList().Count == 0)
                            {
                                item.SNCode = UserDeviceCollectDto.Sn;
                                ConstConfig.AchievementInfos.Add(item);
                                ListResAchievementInfo.Add(item);
                            }
                        }
                        // Returns null instead of an empty list when nothing new was added.
                        if (ListResAchievementInfo.Count > 0)
                        {
                            return ListResAchievementInfo;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 激活码
        /// </summary>
        private string activationCode;

        public string ActivationCode
        {
            get => this.activationCode;
            set
            {
                // Ordinal comparison avoids raising notifications when the same text is assigned
                // again.
                if (string.Equals(this.activationCode, value, StringComparison.Ordinal))
                    return;
                this.activationCode = value;
                this.OnPropertyChanged(nameof(ActivationCode));
            }
        }

        public void Activation()
        {
            // When ShowLogin returns true, the activation attempt stops there.
            if (torveNex.App.EventMessages.ShowLogintEventMessage.ShowLogin(this.windowManager, this.eventAggregator))
            {
                return;
            }
            if (string.IsNullOrEmpty(ActivationCode))
            {
                this.windowManager.ShowMessageBoxEx(Language.PlayerClub_BS0013);
                return;
            }
            Task.Run(() =>
            {
                // ActivationCode is read inside the task, so the value current when the task runs
                // is sent.
                AchievementCodeSearchDto AchievementCodeSearchDto = new AchievementCodeSearchDto()
                {
                    AchievementCode = ActivationCode
                };

                AchievementCodeSearch(AchievementCodeSearchDto);
            });
        }

        private async void AchievementCodeSearch(AchievementCodeSearchDto AchievementCodeSearchDto)
        {
            ResponseInfo<AchievementCodeDto> ResponseInfo = await this.iiGameServerClient.AchievementCodeSearch(AchievementCodeSearchDto);

            if (ResponseInfo != null)
            {
                if (ResponseInfo.Success && ResponseInfo.Code == 0)
                {
                    if (ResponseInfo.Data != null)
                    {
                        AchievementInfo AchievementInfo = null;
                        AchievementInfo = new AchievementInfo();
                        AchievementInfo.TradeName = ResponseInfo.Data.TradeName;
                        //坏了 也不是细节类的 故坏了也要有个Detail
                        if (string.IsNullOrWhiteSpace(ResponseInfo.Data.Detail))
                        {
                            ResponseInfo.Data.Detail = "";
                        }
                        AchievementInfo.Detail = ResponseInfo.Data.Detail;
                        AchievementInfo.SNCode = ResponseInfo.Data.AchievementCode;
                        AchievementInfo.Type = ResponseInfo.Data.AchievementType;
                        // Only a TradeName of exactly "AI" sets ClassNo to 4. Any other entry
                        // keeps the default ClassNo from AchievementInfo.
                        if (AchievementInfo.TradeName == "AI")
                        {
                            AchievementInfo.ClassNo = 4;
                        }

                        // This duplicate check ignores ClassNo. When an equal entry is already
                        // present, nothing is refreshed and the entered code is not cleared.
                        if (ConstConfig.AchievementInfos.Where(a => a.Type == AchievementInfo.Type && a.Detail == AchievementInfo.Detail && a.TradeName == AchievementInfo.TradeName).ToList().Count == 0)
                        {
                            ConstConfig.AchievementInfos.Add(AchievementInfo);
                            GetUserFavoriteAchievementToPhone();//提高判断频率 
                                                                //刷新数据后 清空激活码
                            ActivationCode = "";
                        }


                    }
                }
                else
                {
                    // Code 10011 gets its own localized message. Other failures show the server
                    // message only when it is non-empty.
                    if (ResponseInfo.Code == 10011)
                    {
                        this.windowManager.ShowMessageBoxEx(Language.PlayerClub_BS0014);
                    }
                    else if (!string.IsNullOrEmpty(ResponseInfo.Message))
                    {
                        this.windowManager.ShowMessageBoxEx(ResponseInfo.Message);
                    }
                }
            }
        }

        public void Handle(CollectionCountEventMessage message)
        {
            // Skips exactly one refresh after this class's own unlock broadcast. Later count
            // messages refetch the user's list.
            if (IsLoad)
            {
                IsLoad = false;
                return;
            }
            GetUserFavoriteAchievementToPhone();
        }

        public void Handle(LoginOutEventMessage message)
        {
            // Clearing the shared entries stops one user's device and code matches from carrying
            // over to the next session. The public list is then loaded in place of the personal
            // one.
            ConstConfig.AchievementInfos.Clear();
            GetFavoriteAchievement();
        }
    }
}
