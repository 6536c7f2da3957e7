/*
 * Drives a daily-task and lottery screen that also shows a wallpaper collection built from chips
 * won in draws. When the view loads with a logged-in user, it first asks the server to reset daily
 * tasks if a calendar day has passed. It then starts three unawaited fetches, for the task list,
 * the remaining draw count and the wallpaper list, which may finish in any order. The child
 * LotteryViewModel calls back into DrawOnce and DrawTen; a draw records which wallpapers the won
 * chips belong to and then refreshes the count, the wallpapers and the user info. The code shares
 * login state through the static ConstConfig.UserDto, and the Loading flag keeps draws from
 * overlapping.
 */
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.ViewModels.PlayerClub.Jigsaw;
using torveNex.App.ViewModels.Setting;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;
using MvvmDialogs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace torveNex.App.ViewModels.PlayerClub
{
    /// <summary>
    /// 游戏挑战
    /// </summary>
    public class JigsawViewModel : Stylet.Screen,
        Stylet.IHandle<DailyTaskEventMessage>,
        Stylet.IHandle<UserInfoEventMessage>,
        Stylet.IHandle<LanguageHandover>
    {
        #region 声明
        /// <summary>
        /// Cleared and refilled by GetDailyTaskList in ascending Sort order; the list is left as it
        /// was when the server returns no tasks.
        /// </summary>
        private Stylet.BindableCollection<DailyTaskModel> dailyTaskModels = new Stylet.BindableCollection<DailyTaskModel>();
        public Stylet.BindableCollection<DailyTaskModel> DailyTaskModels
        {
            get => dailyTaskModels;
            set
            {
                if (Equals(dailyTaskModels, value)) return;
                dailyTaskModels = value;
                NotifyOfPropertyChange();
            }
        }

        //奖池说明
        private torveNex.App.ViewModels.PlayerClub.Jigsaw.PrizePoolDescriptionViewModel prizePoolDescriptionViewModel;
        public torveNex.App.ViewModels.PlayerClub.Jigsaw.PrizePoolDescriptionViewModel PrizePoolDescriptionViewModel
        {
            get => prizePoolDescriptionViewModel;
            set
            {
                if (Equals(prizePoolDescriptionViewModel, value)) return;
                prizePoolDescriptionViewModel = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Remaining draws as last reported by the server; both GetUserDailyTaskLottery and
        /// UserDailyTaskLottery overwrite it.
        /// </summary>
        private int lotteryNum;
        public int LotteryNum
        {
            get => lotteryNum;
            set
            {
                if (lotteryNum == value) return;
                lotteryNum = value;
                NotifyOfPropertyChange();
            }
        }


        //任务数量
        private int taskCount;
        /// <summary>
        /// Sum of RewardNum over all tasks, not the number of tasks; for tasks with RewardNum 1, 2
        /// and 1 it is 4.
        /// </summary>
        public int TaskCount
        {
            get => taskCount;
            set
            {
                if (taskCount == value) return;
                taskCount = value;
                NotifyOfPropertyChange();
            }
        }

        //任务完成数量
        private int taskCompletingNum;
        /// <summary>
        /// Sum of RewardNum over tasks whose award is already taken; in the 1, 2, 1 example with
        /// only the second claimed it is 2.
        /// </summary>
        public int TaskCompletingNum
        {
            get => taskCompletingNum;
            set
            {
                if (taskCompletingNum == value) return;
                taskCompletingNum = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Created in the constructor and never replaced there; its draw buttons call back into
        /// this class.
        /// </summary>
        private torveNex.App.ViewModels.PlayerClub.Jigsaw.LotteryViewModel lotteryViewModel;
        public torveNex.App.ViewModels.PlayerClub.Jigsaw.LotteryViewModel LotteryViewModel
        {
            get => lotteryViewModel;
            set
            {
                if (Equals(lotteryViewModel, value)) return;
                lotteryViewModel = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// 挂件
        /// </summary>
        private Stylet.BindableCollection<UserWallpaperBindingModel> userWallpaperBindingModels = new Stylet.BindableCollection<UserWallpaperBindingModel>();
        public Stylet.BindableCollection<UserWallpaperBindingModel> UserWallpaperBindingModels
        {
            get => userWallpaperBindingModels;
            set
            {
                if (Equals(userWallpaperBindingModels, value)) return;
                userWallpaperBindingModels = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// 解锁数据
        /// </summary>
        private List<UserWallpaperBindingModel> downUserWallpaperBindingModels;
        /// <summary>
        /// Snapshot of UserWallpaperBindingModels taken after each wallpaper refresh, so the
        /// background download loop iterates its own list rather than the bound collection.
        /// </summary>
        public List<UserWallpaperBindingModel> DownUserWallpaperBindingModels
        {
            get => downUserWallpaperBindingModels;
            set
            {
                if (Equals(downUserWallpaperBindingModels, value)) return;
                downUserWallpaperBindingModels = value;
                NotifyOfPropertyChange();
            }
        }

        private UserWallpaperBindingModel selectedUserWallpaperBindingModel;
        public UserWallpaperBindingModel SelectedUserWallpaperBindingModel
        {
            get => selectedUserWallpaperBindingModel;
            set
            {
                if (Equals(selectedUserWallpaperBindingModel, value)) return;
                selectedUserWallpaperBindingModel = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// IDs of wallpapers that contain chips won in the latest draw; GetUserWallpaperList
        /// selects the first of them. The list is cleared only by the next draw that returns
        /// prizes.
        /// </summary>
        private List<string> WallpaperIds = new List<string>();

        /// <summary>
        /// Set for the whole of a draw so that a second click while a request is pending returns at
        /// once.
        /// </summary>
        private bool _Loading;
        public bool Loading
        {
            get => _Loading;
            set
            {
                if (_Loading == value) return;
                _Loading = value;
                NotifyOfPropertyChange();
            }
        }

        private IiGameServerClient iiGameServerClient;
        private Stylet.IWindowManager windowManager;
        private Stylet.IEventAggregator eventAggregator;

        /// <summary>
        /// Starts at construction time, so the first reset in OnViewLoaded happens only on a later
        /// calendar day.
        /// </summary>
        private DateTime DailyTaskUpdateTime;

        /// <summary>
        /// False only until the first OnViewLoaded, which therefore skips Load.
        /// </summary>
        private bool Inited;
        #endregion

        /// <summary>
        /// Subscribing here makes the three Handle methods receive published messages for as long
        /// as the aggregator holds this instance.
        /// </summary>
        public JigsawViewModel(IiGameServerClient iiGameServerClient, Stylet.IWindowManager windowManager, Stylet.IEventAggregator eventAggregator, IViewModelFactory iViewModelFactory)
        {
            eventAggregator.Subscribe(this);
            this.eventAggregator = eventAggregator;
            this.iiGameServerClient = iiGameServerClient;
            this.windowManager = windowManager;
            LotteryViewModel = iViewModelFactory.CreateLotteryViewModel();
            // Wiring the callbacks before any draw is possible lets the lottery view start draws
            // that run through UserDailyTaskLottery here.
            LotteryViewModel.DrawOnceAction = this.DrawOnce;
            LotteryViewModel.DrawTenAction = this.DrawTen;
            this.DailyTaskUpdateTime = DateTime.Now;
        }
        /// <summary>
        /// On later loads, Load publishes a login prompt when nobody is logged in, and the method
        /// then stops at the UserDto check below.
        /// </summary>
        protected override async void OnViewLoaded()
        {
            if (!Inited)
            {
                Inited = true;
            }
            else
            {
                this.Load();
            }

            if (ConstConfig.UserDto == null) return;
            // Only the dates are compared. Updated at 23:50 on one day and loaded at 00:10 the
            // next gives 1 day and a reset; 00:10 and 23:50 on the same day give 0.
            DateTime currentTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            DateTime updateTime = new DateTime(this.DailyTaskUpdateTime.Year, this.DailyTaskUpdateTime.Month, this.DailyTaskUpdateTime.Day);
            TimeSpan ts = currentTime - updateTime;
            if (ts.TotalDays >= 1 && ConstConfig.UserDto != null)
            {
                // Awaited so that the fetches below start only after the reset completes; the
                // timestamp is moved only after it does.
                await this.iiGameServerClient?.GetAllDailyTask(ConstConfig.UserDto.UserId);
                DailyTaskUpdateTime = DateTime.Now;
            }
            // These async void calls are not awaited, so each runs on its own and may show its own
            // error message.
            GetDailyTaskList();
            GetUserDailyTaskLottery();
            GetUserWallpaperList();
        }

        /// <summary>
        /// Only prompts for login; it does not load any data itself.
        /// </summary>
        private void Load()
        {
            if (ConstConfig.UserDto == null)
            {
                this.eventAggregator.Publish(new ShowLogintEventMessage());
                return;
            }
        }

        /// <summary>
        /// 重置每日任务
        /// </summary>
        private async void GetAllDailyTask()
        {
            // Reads ConstConfig.UserDto.UserId without a null check; the only caller,
            // Handle(UserInfoEventMessage), checks it first.
            await this.iiGameServerClient?.GetAllDailyTask(ConstConfig.UserDto.UserId);
        }
        /// <summary>
        /// 任务
        /// </summary>
        private async void GetDailyTaskList()
        {
            if (ConstConfig.UserDto == null)
            {
                return;
            }
            ResponseInfo<List<DailyTaskOut>> response = await this.iiGameServerClient?.GetDailyTaskList(ConstConfig.UserDto?.UserId);
            if (response != null)
            {
                if (response.Code == 0 && response.Success)
                {
                    // Only a successful, non-empty result rebuilds the list and counters; every
                    // other case falls through to the zeroing at the end.
                    if (response.Data != null && response.Data.Count > 0)
                    {
                        
                        // Counters restart from zero because the loop below adds into them.
                        TaskCompletingNum = 0;
                        TaskCount = 0;

                        this.DailyTaskModels.Clear();
                        // Sorts ascending by Sort before the models are added, so the bound list
                        // follows the server's Sort values.
                        response.Data = response.Data.OrderBy(x => x.Sort).ToList();

                        foreach (var item in response.Data)
                        {
                            if (item.IsGetAward)
                            {
                                TaskCompletingNum += item.RewardNum;
                            }
                            TaskCount += item.RewardNum;
                            this.DailyTaskModels.Add(new DailyTaskModel(item.Id, item.Type, item.Title, item.Description, item.Sort, item.CreatedTime, item.RewardDescription, item.IsGet, item.IsPerform, item.IsGetAward, item.RewardNum));
                        }
                        return;
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(response.Message))
                    {
                        this.windowManager.ShowMessageBoxEx(response.Message);
                    }
                }
            }
            
            // Reached on a null response, a failed response, or an empty or missing task list, so
            // both counters show zero.
            TaskCompletingNum = 0;
            TaskCount = 0;
        }

        /// <summary>
        /// 获取签到与抽奖次数
        /// </summary>
        private async void GetUserDailyTaskLottery()
        {
            if (ConstConfig.UserDto == null)
            {
                return;
            }


            // On failure LotteryNum keeps its previous value, and a message is shown only when the
            // server supplies one.
            ResponseInfo<UserDailyTaskLotteryOut> response = await this.iiGameServerClient?.GetUserDailyTaskLottery(ConstConfig.UserDto?.UserId);
            if (response != null)
            {
                if (response.Code == 0 && response.Success)
                {
                    if (response.Data != null)
                    {
                        LotteryNum = response.Data.LotteryNum;
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(response.Message))
                    {
                        this.windowManager.ShowMessageBoxEx(response.Message);
                    }
                }
            }
        }

        /// <summary>
        /// 获取挂件列表
        /// </summary>
        private async void GetUserWallpaperList()
        {
            if (ConstConfig.UserDto == null)
            {
                return;
            }
            List<UserWallpaperBindingModel> Wallpapers = new List<UserWallpaperBindingModel>();

            // Wallpapers stays empty unless this response succeeds with data.
            ResponseInfo<List<UserWallpaperDto>> response = await this.iiGameServerClient?.GetUserWallpaperList(ConstConfig.UserDto?.UserId);
            if (response != null)
            {
                if (response.Code == 0 && response.Success && response.Data != null)
                {
                    // The bound collections are rebuilt synchronously on the UI thread, so the
                    // copy taken after this block already sees the new items.
                    Stylet.Execute.OnUIThreadSync(() =>
                    {
                        foreach (var item in response.Data)
                        {
                            Stylet.BindableCollection<WallpaperChipBindingModel> WallpaperChips = new Stylet.BindableCollection<WallpaperChipBindingModel>();
                            foreach (var chip in item.UserWallpaperChipList)
                            {
                                // Keeps at most nine chips per wallpaper; each chip's first
                                // constructor argument is its position, 0 to 8.
                                if (WallpaperChips.Count == 9)
                                {
                                    break;
                                }
                                WallpaperChips.Add(new WallpaperChipBindingModel(WallpaperChips.Count, chip.WallpaperChipId, chip.WallpaperId, chip.Chip, chip.Animate, chip.Sort, chip.UserCompleteStatus));
                            }
                            UserWallpaperBindingModel UserWallpaperBindingModel = new UserWallpaperBindingModel(item.WallpaperId, item.WallpaperTitle, item.WallpaperDescription, item.Wallpaper, item.Animate, item.AvatarFrame, item.Sort, item.CompleteStatus, item.WallpaperExchangeStatus, item.WallpaperChipNumber, WallpaperChips);
                            Wallpapers.Add(UserWallpaperBindingModel);

                        }


                        this.UserWallpaperBindingModels.Clear();
                        // OrderBy on a bool puts false before true, so incomplete wallpapers come
                        // first, and OrderBy keeps the server order within each group.
                        Wallpapers = Wallpapers.OrderBy(b => b.CompleteStatus).ToList();
                        this.UserWallpaperBindingModels.AddRange(Wallpapers);
                        // After a draw that hit wallpapers, this selects the one matching the
                        // first recorded ID, or null if none matches. Otherwise it keeps the
                        // current selection, or picks the first item when there is none.
                        if (this.WallpaperIds != null && this.WallpaperIds.Count > 0)
                        {
                            SelectedUserWallpaperBindingModel = UserWallpaperBindingModels.Where(u => u.WallpaperId == this.WallpaperIds.FirstOrDefault()).FirstOrDefault();
                        }
                        else if (SelectedUserWallpaperBindingModel == null)
                        {
                            SelectedUserWallpaperBindingModel = UserWallpaperBindingModels.FirstOrDefault();
                        }
                    });
                }
                else
                {
                    if (!string.IsNullOrEmpty(response.Message))
                    {
                        this.windowManager.ShowMessageBoxEx(response.Message);
                    }
                }
            }

            // Runs even when the request failed, in which case it copies whatever the collection
            // already holds.
            DownUserWallpaperBindingModels = new List<UserWallpaperBindingModel>(UserWallpaperBindingModels);

            Task.Run(() =>
            {
                // While a download pass is running, a new pass started by another refresh does
                // nothing.
                if (!IsDownloadWallpaper)
                {
                    if (DownUserWallpaperBindingModels != null && DownUserWallpaperBindingModels.Count > 0)
                    {
                        IsDownloadWallpaper = true;
                        foreach (var item in DownUserWallpaperBindingModels)
                        {
                            // Only completed wallpapers with a non-blank URL are downloaded.
                            if (item.CompleteStatus)
                            {
                                if (!string.IsNullOrWhiteSpace(item.Wallpaper))
                                {
                                    //下载挂件
                                    DownloadWallpaper(item.WallpaperTitle, item.Wallpaper);
                                }
                            }
                        }
                        IsDownloadWallpaper = false;
                    }
                }
            });

        }
        private bool IsDownloadWallpaper = false;

        /// <summary>
        /// Builds a target path under ResourcePath/Wallpapers from the title and the URL's
        /// extension, and calls HttpHelper only when no file exists there, so repeated refreshes do
        /// not download the same title again.
        /// </summary>
        private static void DownloadWallpaper(string WallpaperTitle, string Wallpaper)
        {
            string dirPath = Utils.FilePath.ResourcePath + "/Wallpapers";
            // Creates the base Wallpapers directory on first use.
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }


            // The extension comes from the URL; a URL ending in sea.png with title Sea yields a
            // file Sea.png inside a Sea folder.
            string FilePath = dirPath + "\\\\" + WallpaperTitle + "\\\\" + WallpaperTitle + Path.GetExtension(Wallpaper);

            if (!File.Exists(FilePath))
            {
                HttpHelper.HttpDownload(Wallpaper, FilePath);
            }
        }


        /// <summary>
        /// 奖池信息
        /// </summary>
        public void PrizePoolDescriptionShow()
        {
            // Created on first use and then reused, so later calls only show it again.
            if (PrizePoolDescriptionViewModel == null)
            {
                PrizePoolDescriptionViewModel = new PrizePoolDescriptionViewModel(iiGameServerClient);
            }
            PrizePoolDescriptionViewModel.Show();
        }



        private DailyTaskModel selectedDailyTaskModel;
        public DailyTaskModel SelectedDailyTaskModel
        {
            get => selectedDailyTaskModel;
            set
            {
                if (Equals(selectedDailyTaskModel, value)) return;
                selectedDailyTaskModel = value;
                NotifyOfPropertyChange();
            }
        }
        /// <summary>
        /// Records the clicked task as selected before claiming; a null argument does nothing.
        /// </summary>
        public void DailyTaskAward(DailyTaskModel DailyTaskModel)
        {
            if (DailyTaskModel != null)
            {
                SelectedDailyTaskModel = DailyTaskModel;
                GetDailyTaskAward(DailyTaskModel);
            }
        }


        private async void GetDailyTaskAward(DailyTaskModel DailyTaskModel)
        {
            if (ConstConfig.UserDto == null)
            {
                return;
            }
            // On success the task list and draw count are refreshed, since claiming changes both;
            // a failed or null response shows nothing.
            ResponseInfo<string> response = await this.iiGameServerClient?.GetDailyTaskAward(ConstConfig.UserDto?.UserId, DailyTaskModel.Id);

            if (response != null)
            {
                if (response.Code == 0 && response.Success)
                {
                    GetDailyTaskList();
                    GetUserDailyTaskLottery();
                }
            }
        }


        /// <summary>
        /// 抽奖-单次
        /// </summary>
        public void DrawOnce()
        {
            UserDailyTaskLottery(1);
        }
        /// <summary>
        /// 抽奖-十次
        /// </summary>
        public void DrawTen()
        {
            UserDailyTaskLottery(10);
        }


        /// <summary>
        /// The finally block clears Loading on every exit path, including the early returns and
        /// exceptions inside the try.
        /// </summary>
        private async void UserDailyTaskLottery(int num = 1)
        {
            if (Loading)
            {
                return;
            }
            Loading = true;

            try
            {
                // This return happens inside the try, so the finally block still clears Loading.
                if (ConstConfig.UserDto == null)
                {
                    return;
                }

                // Re-reads the draw count from the server immediately before drawing instead of
                // trusting the displayed LotteryNum.
                ResponseInfo<UserDailyTaskLotteryOut> response = await this.iiGameServerClient?.GetUserDailyTaskLottery(ConstConfig.UserDto?.UserId);
                if (response != null)
                {
                    if (response.Code == 0 && response.Success)
                    {
                        if (response.Data != null)
                        {
                            LotteryNum = response.Data.LotteryNum;
                            // With 7 draws left, DrawTen gets the shortage message and sends no
                            // draw request, while DrawOnce proceeds.
                            if (LotteryNum > 0 && LotteryNum >= num)
                            {
                                // Requests num draws; the value passed as the last argument is
                                // fixed at 10.
                                ResponseInfo<List<JackpotDto>> response1 = await this.iiGameServerClient?.UserDailyTaskLottery(ConstConfig.UserDto?.UserId, num, 10);
                                if (response1 != null)
                                {

                                    if (response1.Code == 0 && response1.Success)
                                    {
                                        if (response1.Data != null && response1.Data.Count > 0)
                                        {
                                            // Cleared only when a draw returns prizes, so a failed
                                            // draw leaves the previous IDs in place.
                                            this.WallpaperIds.Clear();
                                            foreach (var item in response1.Data)
                                            {
                                                // 挂件
                                                if (item.Type == 1)
                                                {
                                                    // Each Type 1 prize with a chip is matched against
                                                    // the chip lists of the current wallpapers, and the
                                                    // ID of every wallpaper holding that chip is
                                                    // recorded, possibly more than once.
                                                    if (!string.IsNullOrWhiteSpace(item.AwardChip))
                                                    {
                                                        var WallpaperListDto = UserWallpaperBindingModels?.Where(u => u.UserWallpaperChipList.Where(w => w.Chip == item.AwardChip).FirstOrDefault() != null);
                                                        if (WallpaperListDto != null)
                                                        {
                                                            foreach (var Wallpaper in WallpaperListDto)
                                                            {
                                                                this.WallpaperIds.Add(Wallpaper.WallpaperId);
                                                            }
                                                        }
                                                    }

                                                }
                                            }

                                            // The results are shown first, and the refreshes
                                            // follow; GetUserWallpaperList reads the WallpaperIds
                                            // just collected to choose the selection.
                                            LotteryViewModel.Show(response1.Data, num);
                                            GetUserDailyTaskLottery();
                                            GetUserWallpaperList();
                                            GetUserInfo();
                                            return;
                                        }
                                        // A successful response without prizes shows this fixed
                                        // message instead of the result view.
                                        windowManager.ShowMessageBoxEx("奖品已抽完");
                                        return;
                                    }
                                    else
                                    {
                                        // A failed draw with an empty message shows nothing and
                                        // falls through to the finally block.
                                        if (!string.IsNullOrEmpty(response1.Message))
                                        {
                                            this.windowManager.ShowMessageBoxEx(response1.Message);
                                            return;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                windowManager.ShowMessageBoxEx("抽奖次数不足，请完成任务后在尝试");
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(response.Message))
                        {
                            this.windowManager.ShowMessageBoxEx(response.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from either request is reported with its message, and Loading is
                // still cleared afterwards.
                this.windowManager.ShowMessageBoxEx(ex.Message);
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        private async void GetUserInfo()
        {
            // On success this replaces the shared ConstConfig.UserDto and publishes the new user
            // so that other screens can update.
            if (ConstConfig.UserDto != null)
            {
                //获取用户信息
                ResponseInfo<UserDto> response = await this.iiGameServerClient.GetUserInfo();
                if (response != null)
                {
                    if (response != null && response.Success && response.Code == 0)
                    {

                        //更新用户信息成功后发布事件
                        var UserDto = response.Data;
                        ConstConfig.UserDto = UserDto;
                        eventAggregator.Publish(new UpdateUserInfoEventMessage() { UserDto = UserDto });
                    }
                }
            }
        }

        /// <summary>
        /// Asks the server to reset daily tasks but does not move DailyTaskUpdateTime or refresh
        /// the lists shown here.
        /// </summary>
        public void Handle(UserInfoEventMessage message)
        {
            if (ConstConfig.UserDto != null)
            {
                GetAllDailyTask();
            }
        }

        /// <summary>
        /// Reports progress on the given task type; when no type is passed it uses 4.
        /// </summary>
        private async void UserDailyTask(string userId, int type = 4)
        {
            await this.iiGameServerClient?.UserDailyTask(userId, type);
        }

        public void Handle(DailyTaskEventMessage message)
        {
            // Forwards the message's Type so that the server records the matching task; messages
            // arriving before login are ignored.
            if (message != null && ConstConfig.UserDto != null)
            {
                UserDailyTask(ConstConfig.UserDto.UserId, message.Type);
            }
        }
        /// <summary>
        /// Refetches tasks, draw count and wallpapers, so the texts come back in the new language;
        /// nothing happens when nobody is logged in.
        /// </summary>
        public void Handle(LanguageHandover message)
        {
            if (ConstConfig.UserDto != null)
            {
                GetDailyTaskList();
                GetUserDailyTaskLottery();
                GetUserWallpaperList();
            }
        }
    }
}
