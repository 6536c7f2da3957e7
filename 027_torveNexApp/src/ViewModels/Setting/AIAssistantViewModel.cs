/*
 * Backs a settings page for a desktop pet program. It loads a feature-vote list from the server
 * and lets a logged-in user cast a vote, then reloads the list. It shows the user's energy and
 * favour-level figures and plays a language-specific audio clip. It also starts or closes the
 * external pet executable and talks to it through a socket-based control center. The IsOpenVPet
 * switch is shared state: socket connect and close events, the process check on view load,
 * ClickiGCVPet and CloseVPetEventMessage all write to it. Notices fetched on the first view load
 * are sent to the pet right after it is launched.
 */
using Castle.Core.Logging;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using static torveNex.App.Utils.DownloadCenter;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;
using iGCExtendsAPI.VPet;
using iGCExtendsModels.VPet;
using Newtonsoft.Json;
using Stylet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace torveNex.App.ViewModels.Setting
{
    public class AIAssistantViewModel : Screen, IHandle<CloseVPetEventMessage>, IHandle<SystemInfoEventMessage>, IHandle<LanguageChangedEventMessage>
    {
        /// <summary>
        /// One server client is used for every remote call here: the vote list, voting, desk pet
        /// data, notices and usage statistics.
        /// </summary>
        private IiGameServerClient _nordeTiaServerClient;
        private IiGameServerClient nordeTiaServerClient
        {
            get => _nordeTiaServerClient;
            set
            {
                if (Equals(_nordeTiaServerClient, value))
                    return;
                _nordeTiaServerClient = value;
                this.OnPropertyChanged(nameof(nordeTiaServerClient));
            }
        }

        private IWindowManager _windowManager;
        private IWindowManager windowManager
        {
            get => _windowManager;
            set
            {
                if (Equals(_windowManager, value))
                    return;
                _windowManager = value;
                this.OnPropertyChanged(nameof(windowManager));
            }
        }

        private readonly IEventAggregator eventAggregator;
        private readonly ILanguageManager LanguageManager;
        private readonly ILogger _logger;

        /// <summary>
        /// Palette assigned to vote items in list order and reused in a cycle. With eight items,
        /// items one to six get brushes 0 to 5, and items seven and eight wrap back to brushes 0
        /// and 1.
        /// </summary>
        private List<SolidColorBrush> SolidColorBrushs = new List<SolidColorBrush>
        {
            new SolidColorBrush(Color.FromRgb(218,43,46)),
            new SolidColorBrush(Color.FromRgb(248,65,93)),
            new SolidColorBrush(Color.FromRgb(255,85,184)),
            new SolidColorBrush(Color.FromRgb(240,198,18)),
            new SolidColorBrush(Color.FromRgb(111,127,249)),
            new SolidColorBrush(Color.FromRgb(28,93,213))
        };

        private BindableCollection<FunctionModel> _functionModels = new BindableCollection<FunctionModel>();
        public BindableCollection<FunctionModel> FunctionModels
        {
            get => _functionModels;
            set
            {
                if (Equals(_functionModels, value))
                    return;
                _functionModels = value;
                this.OnPropertyChanged(nameof(FunctionModels));
            }
        }

        /// <summary>
        /// Mirrors iGCVPet.DownloadInfo.ShowList through DownloadInfo_PropertyChanged rather than
        /// being set by this page's own logic.
        /// </summary>
        private bool _showList = false;
        public bool ShowList
        {
            get => _showList;
            set
            {
                if (_showList == value)
                    return;
                _showList = value;
                this.OnPropertyChanged(nameof(ShowList));
            }
        }


        /// <summary>
        /// Starts as the image for the default (zh-CN) layout. The language handler later swaps
        /// between logo.png and logo4.png.
        /// </summary>
        private BitmapImage _logoSouce = new BitmapImage(new Uri("/Resource/Images/Setting/AI/logo.png", UriKind.Relative));
        public BitmapImage LogoSouce
        {
            get => _logoSouce;
            set
            {
                if (_logoSouce == value)
                    return;
                _logoSouce = value;
                this.OnPropertyChanged(nameof(LogoSouce));
            }
        }

        /// <summary>
        /// The default of 100 stays in place until GetUserDeskPet replaces it with the server's
        /// InitElectricalValue. Users who are not logged in keep 100.
        /// </summary>
        private int _electricalCount = 100;
        public int ElectricalCount
        {
            get => _electricalCount;
            set
            {
                if (_electricalCount == value)
                    return;
                _electricalCount = value;
                this.OnPropertyChanged(nameof(ElectricalCount));
            }
        }

        #region --页面属性--

        /// <summary>
        /// Page-level flag, not per item. GetFunctionVoteList resets it to true, then clears it as
        /// soon as any returned item has its own IsToDayVote set.
        /// </summary>
        private bool _isToDayVote = true;

        /// <summary>  
        /// 今日未投票  
        /// </summary>  
        public bool IsToDayVote
        {
            get => _isToDayVote;
            set
            {
                if (value == _isToDayVote)
                    return;
                _isToDayVote = value;
                this.OnPropertyChanged(nameof(IsToDayVote));
            }
        }

        #endregion

        public AIAssistantViewModel(IiGameServerClient iiGameServerClient, IWindowManager windowManager,
            IEventAggregator eventAggregator, ILoggerFactory logFactory, ILanguageManager LanguageManager)
        {
            // Subscribing registers this instance for the three IHandle message types declared on
            // the class.
            eventAggregator.Subscribe(this);
            this.LanguageManager = LanguageManager;
            this.nordeTiaServerClient = iiGameServerClient;
            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;
            this._logger = logFactory.Create(GetType());
            // Only the ShowList property of this shared download info is forwarded to the page.
            iGCVPet.DownloadInfo.PropertyChanged += DownloadInfo_PropertyChanged;
        }
        #region 投票

        /// <summary>
        /// Guards GetNoticeVPet so notices are fetched on the first view load only. Everything
        /// after the guard runs on every load.
        /// </summary>
        private bool Inited = false;
        protected override void OnViewLoaded()
        {
            if(!Inited)
            {
                GetNoticeVPet();
                Inited = true;
            } 
            InitVPetControlCenter();
            // Clearing the switch first means a true result from the process check still raises
            // PropertyChanged when the flag was already true, because the setter ignores equal
            // values.
            IsOpenVPet = false;
            IsOpenVPet = FilePath.GetProcessesByName(FilePath.AppName);
            iGCVPet.LoadtDownloadState();
            // The vote list is requested with or without a user id. Desk pet figures are fetched
            // only when a user is logged in.
            if (ConstConfig.UserDto != null)
            {
                GetFunctionVoteList(ConstConfig.UserDto.UserId);
            }
            else
            {
                GetFunctionVoteList(null);
            }
            if (ConstConfig.UserDto != null)
            {
                GetUserDeskPet(ConstConfig.UserDto.UserId);
            }
        }

        private void DownloadInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ShowList")
            {
                // The value is posted to the UI thread, so the bound property is updated there and
                // not on the thread that raised the event.
                Execute.PostToUIThread(() => { this.ShowList = iGCVPet.DownloadInfo.ShowList; });
            }
        }
        /// <summary>  
        /// 初始化VPet控制器  
        /// </summary>  
        private void InitVPetControlCenter()
        {
            // The control center is created once and kept for the lifetime of this view model.
            // Handlers are attached before Init so any event raised during Init already reaches
            // them.
            if (nordeTiaControlCenter == null)
            {
                nordeTiaControlCenter = new iGCExtendsAPI.VPet.nordeTiaControlCenter();
                nordeTiaControlCenter.SocketClient.MessageReceived += SocketClient_MessageReceived;
                nordeTiaControlCenter.SocketClient.Connectioned += SocketClient_Connected;
                nordeTiaControlCenter.SocketClient.ConnectionClose += SocketClient_ConnectionClose;
                nordeTiaControlCenter.Init();
            }
        }
        private void SocketClient_Connected(object sender)
        {
            // The socket connection state drives the switch, so it turns on when the pet connects,
            // whichever code path started it.
            Execute.OnUIThreadSync(() =>
            {
                IsOpenVPet = true;
            });
        }
        // 连接关闭
        private void SocketClient_ConnectionClose(object sender)
        {
            Execute.OnUIThreadSync(() =>
            {
                IsOpenVPet = false;
            });
        }
        // 接收到数据
        private void SocketClient_MessageReceived(object sender, string Message)
        {
            // Each message is a Reply whose Parameter is turned back into a string and parsed a
            // second time as a Response. A missing reply or parameter ends handling quietly.
            var reply = JsonConvert.DeserializeObject<iGCExtendsModels.Reply>(Message);
            if (reply == null || reply.Parameter == null) return;
            var response = JsonConvert.DeserializeObject<Response>(reply.Parameter.ToString());
            // Only the ColseVPet action is acted on, by publishing OOSDSwitchMessage from the UI
            // thread. Every other action is ignored.
            if (response.Action == ReplyAction.ColseVPet)
            {
                Execute.OnUIThreadAsync(() =>
                {
                    this.eventAggregator.Publish(new OOSDSwitchMessage());
                });
            }
        }
        /// <summary>
        /// Nothing changes unless the response has Code 0, Success and non-null Data, so a failed
        /// call leaves the current list on screen. Items are sorted by Sort ascending, converted
        /// and coloured in that order, then swapped into the bound collection in one step.
        /// </summary>
        public async void GetFunctionVoteList(string userId = null)
        {
            ResponseInfo<List<FunctionVoteDto>> response = await nordeTiaServerClient.GetFunctionVoteList(userId);
            if (response != null && response.Code == 0 && response.Success && response.Data != null)
            {
                // 排序
                response.Data.Sort((x, y) => x.Sort.CompareTo(y.Sort));
                int solidColorBrushIndex = 0;
                var FunctionModelLists = new List<FunctionModel>();
                // Reset before the loop so a refresh in which no item is flagged sets the page
                // flag back to true.
                IsToDayVote = true;
                foreach (var FunctionVoteDto in response.Data)
                {
                    if (solidColorBrushIndex >= SolidColorBrushs.Count)
                    {
                        solidColorBrushIndex = 0;
                    }
                    FunctionModelLists.Add(new FunctionModel()
                    {
                        FunctionVoteId = FunctionVoteDto.FunctionVoteId,
                        Icon = FunctionVoteDto.Icon,
                        IsVote = FunctionVoteDto.IsVote,
                        MaxValue = FunctionVoteDto.MaxValue,
                        Remarks = FunctionVoteDto.Remarks,
                        Sort = FunctionVoteDto.Sort,
                        Title = FunctionVoteDto.Title,

                        VoteNumber = FunctionVoteDto.VoteNumber > FunctionVoteDto.MaxValue ? FunctionVoteDto.MaxValue : FunctionVoteDto.VoteNumber,

                        VoteNumberStr=  FunctionVoteDto.VoteNumber>999? 999: FunctionVoteDto.VoteNumber,
                        PathSolidColorBrush = SolidColorBrushs[solidColorBrushIndex],
                        XcxIcon = FunctionVoteDto.XcxIcon,
                        IsToDayVote = FunctionVoteDto.IsToDayVote
                    });
                    if (FunctionVoteDto.IsToDayVote)
                    {
                        IsToDayVote = false;
                    }
                    solidColorBrushIndex++;
                }
                // The whole list is built first and then replaced on the UI thread with Clear plus
                // AddRange, so the bound view never sees a half-built list.
                Execute.OnUIThread(() =>
                {
                    FunctionModels.Clear();
                    FunctionModels.AddRange(FunctionModelLists);
                });
            }
        }
        /// <summary>  
        /// 功能投票  
        /// </summary>  
        /// <param name="userId">当前登录人的唯一标识</param>  
        /// <param name="functionVoteId">投票功能的唯一标识</param>  
        public async void FunctionVote(string userId, string functionVoteId)
        {
            // On success the whole list is refetched with the same user id so counts and flags
            // reflect the new vote. On failure nothing changes and no message is shown.
            ResponseInfo<string> response = await nordeTiaServerClient.FunctionVote(userId, functionVoteId);
            if (response != null && response.Code == 0 && response.Success)
            {
                GetFunctionVoteList(userId);
            }
        }
        /// <summary>  
        /// 投票  
        /// </summary>  
        /// <param name="FunctionModel"></param>  
        public void PromptCorrection(FunctionModel FunctionModel)
        {
            // 检查是否登陆
            if (ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator))
            {
                // When ShowLogin returns true the vote is abandoned here, so the later use of
                // ConstConfig.UserDto.UserId happens only after this check has passed.
                return;
            }
            // If any loaded item has IsToDayVote set, message AIPet_BS0016 is shown and no vote
            // request is sent.
            foreach (var model in FunctionModels)
            {
                if (model.IsToDayVote)
                {
                    windowManager.ShowMessageBoxEx(Language.AIPet_BS0016, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430);
                    return;
                }
            }
            if (FunctionModel == null) return;
            FunctionVote(ConstConfig.UserDto.UserId, FunctionModel.FunctionVoteId);
        }
        #endregion

        #region --用户电量数据--

        private int _userElectricalValue;

        /// <summary>  
        /// 用户电量  
        /// </summary>  
        public int UserElectricalValue
        {
            get => _userElectricalValue;
            set
            {
                if (value == _userElectricalValue)
                    return;
                _userElectricalValue = value;
                this.OnPropertyChanged(nameof(UserElectricalValue));
            }
        }

        private int _userGoodFeelingLevel;

        /// <summary>  
        /// 用户好感等级  
        /// </summary>  
        public int UserGoodFeelingLevel
        {
            get => _userGoodFeelingLevel;
            set
            {
                if (value == _userGoodFeelingLevel)
                    return;
                _userGoodFeelingLevel = value;
                this.OnPropertyChanged(nameof(UserGoodFeelingLevel));
            }
        }

        private int _userGoodFeelingLevelExp;

        /// <summary>  
        /// 用户当前好感等级经验  
        /// </summary>  
        public int UserGoodFeelingLevelExp
        {
            get => _userGoodFeelingLevelExp;
            set
            {
                if (value == _userGoodFeelingLevelExp)
                    return;
                _userGoodFeelingLevelExp = value;
                this.OnPropertyChanged(nameof(UserGoodFeelingLevelExp));
            }
        }

        private int _upgradeExp;

        /// <summary>  
        /// 用户升级所需要的经验值  
        /// </summary>  
        public int UpgradeExp
        {
            get => _upgradeExp;
            set
            {
                if (value == _upgradeExp)
                    return;
                _upgradeExp = value;
                this.OnPropertyChanged(nameof(UpgradeExp));
            }
        }

        #endregion

        #region --获取用户桌宠--
        /// <summary>  
        /// 获取用户桌宠  
        /// </summary>  
        /// <param name="userId"></param>  
        public async void GetUserDeskPet(string userId)
        {
            // Energy is the sum of the user, initial and VIP dialogue values minus chats used,
            // floored at zero. For example, 20 + 100 + 10 - 150 = -20, which is stored as 0. The
            // initial value also becomes ElectricalCount, the figure shown alongside.
            ResponseInfo<UserDeskPetDto> response = await nordeTiaServerClient.GetUserDeskPet(userId);
            if (response != null && response.Code == 0 && response.Success)
            {
                UserElectricalValue = response.Data.UserElectricalValue + response.Data.InitElectricalValue + response.Data.UserVipAiDialogueNum - response.Data.UseChatNum;
                UserElectricalValue = UserElectricalValue > 0 ? UserElectricalValue : 0;
                UserGoodFeelingLevel = response.Data.UserGoodFeelingLevel;
                ElectricalCount = response.Data.InitElectricalValue;
                UserGoodFeelingLevelExp = response.Data.UserGoodFeelingLevelExp;
                UpgradeExp = response.Data.UpgradeExp;
            }
        }
        #endregion

        /// <summary>  
        /// 立即下载  
        /// </summary>  
        public void Download()
        {
            // 检查是否登陆
            if (ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator))
            {
                return;
            }
            // This page does not start the download itself. It publishes a message with
            // IsShowDownload set for another subscriber to handle.
            eventAggregator.Publish(new DownloadEventMessage() { IsShowDownload=true });
        }

        /// <summary>  
        /// 播放音效  
        /// </summary>  
        public void OpenAudio()
        {
            // "zh-CN" selects the CN clip and any other language selects the EN clip, both under
            // Resource\Audio in the current working directory. A missing file plays nothing, and
            // exceptions while playing are swallowed. One SoundPlayer is created lazily and reused
            // for every call.
            string language = this.LanguageManager.CurrentLanguage;
            string Path = Environment.CurrentDirectory + "\\Resource\\Audio";
            if (player == null)
            {
                player = new SoundPlayer();
            }
            try
            {
                if (language == "zh-CN")
                {
                    string AudioFileName = Path + "\\QiXiaoXi-CN.wav";
                    if (File.Exists(AudioFileName))
                    {
                        player.SoundLocation = AudioFileName;
                        player.Play();
                    }
                }
                else
                {
                    string AudioFileName = Path + "\\QiXiaoXi-EN.wav";
                    if (File.Exists(AudioFileName))
                    {
                        player.SoundLocation = AudioFileName;
                        player.Play();
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        // iGCVPet电控
        private bool _isOpenVPet;
        /// <summary>  
        /// 开关控件  
        /// </summary>  
        public bool IsOpenVPet
        {
            get => _isOpenVPet;
            set
            {
                if (_isOpenVPet == value)
                    return;
                _isOpenVPet = value;
                this.OnPropertyChanged(nameof(IsOpenVPet));
            }
        }

        // iGCVPet控制中心
        private iGCExtendsAPI.VPet.nordeTiaControlCenter nordeTiaControlCenter;

        SoundPlayer player;

        public void ClickiGCVPet()
        {
            // The switch is flipped before acting, so the new value decides whether to start the
            // pet or ask it to close. If the executable is missing, the switch is turned back off.
            IsOpenVPet = !IsOpenVPet;
            if (IsOpenVPet)
            {
                if (File.Exists(FilePath.VPetFilePath))
                {
                    // 打开桌宠程序
                    Process.Start(FilePath.VPetFilePath);

                    // The statistics task is kept in t and not awaited, so the launch does not
                    // wait on it. An empty user id is sent when nobody is logged in.
                    var t= nordeTiaServerClient.AddStatistics(new StatisticsDto()
                    {
                        UserId = ConstConfig.UserDto?.UserId??"",
                        Action = StatisticsActionEnum.UseVPetOffline
                    });

                    // Notices are sent only when at least one was loaded. They go as a JSON string
                    // array in Content under the VPetNotice action.
                    if (Notices.Count > 0)
                    {
                        string[] Strings = new string[Notices.Count];
                        for (int i = 0; i < Notices.Count; i++)
                        {
                            Strings[i] = Notices[i];
                        }


                        iGCExtendsModels.Reply reply = new iGCExtendsModels.Reply();
                        Response response = new Response();
                        response.Action = ReplyAction.VPetNotice;
                        response.Content = JsonConvert.SerializeObject(Strings);
                        reply.Parameter = response;
                        reply.Version = "1.0";
                        reply.ExtendType = "0";

                        // The freshly started process needs time to connect, so up to six attempts
                        // are made 500 ms apart, about three seconds in all. The first connected
                        // attempt sends once and stops. If none connects, the notices are not
                        // sent.
                        Task.Run(() =>
                        {
                            int i = 0;
                            while (i < 6)
                            {
                                if (nordeTiaControlCenter != null)
                                {
                                    if (nordeTiaControlCenter.IsConnect())
                                    {
                                        nordeTiaControlCenter.Communicate(reply);
                                        break;
                                    }
                                }
                                i++;
                                Thread.Sleep(500);
                            }
                        });
                    }
                }
                else
                {
                    IsOpenVPet = false;
                }
            }
            else
            {
                // Closing sends a COLSE action through the same six-attempt, 500 ms retry loop.
                // The switch is already off at this point, and the socket close event would also
                // keep it off.
                iGCExtendsModels.Reply reply = new iGCExtendsModels.Reply();
                Response response = new Response();
                response.Action = ReplyAction.COLSE;
                reply.Parameter = response;
                reply.Version = "1.0";
                reply.ExtendType = "0";

                Task.Run(() =>
                {
                    if (nordeTiaControlCenter != null)
                    {
                        int i = 0;
                        while (i < 6)
                        {
                            if (nordeTiaControlCenter != null)
                            {
                                if (nordeTiaControlCenter.IsConnect())
                                {
                                    nordeTiaControlCenter.Communicate(reply);
                                    break;
                                }
                            }
                            i++;
                            Thread.Sleep(500);
                        }
                    }
                });
            }
        }
        /// <summary>  
        /// 获取最新公告  
        /// </summary>  
        public async void GetNoticeVPet()
        {
            ResponseInfo<List<QuickQaDto>> response = await nordeTiaServerClient.GetNoticeVPet();
            if (response != null && response.Code == 0 && response.Success && response.Data != null)
            {
                Notices.Clear();
                foreach (var QuickQaDto in response.Data)
                {
                    Notices.Add(QuickQaDto.Question);
                }
            }
        }
        /// <summary>
        /// Filled by GetNoticeVPet on the first view load and replaced on each successful fetch.
        /// ClickiGCVPet reads it when launching the pet.
        /// </summary>
        List<string> Notices = new List<string>();

        /// <summary>
        /// The switch is set to message.Close and then inverted by ClickiGCVPet. Close true leaves
        /// it false and sends the close request. Close false leaves it true and launches the pet.
        /// The 100 ms sleep runs on the UI thread because it sits inside OnUIThreadSync.
        /// </summary>
        public void Handle(CloseVPetEventMessage message)
        {
            if (message != null)
            {
                Execute.OnUIThreadSync(() =>
                {
                    IsOpenVPet = message.Close;
                    Thread.Sleep(100);
                    ClickiGCVPet();
                });
            }
        }

        /// <summary>
        /// Starts true whatever LanguageManager.CurrentLanguage is at construction. Only
        /// LanguageChangedEventMessage changes it.
        /// </summary>
        private bool _isZh = true;
        public bool IsZh
        {
            get => _isZh;
            set
            {
                if (_isZh == value)
                    return;
                _isZh = value;
                this.OnPropertyChanged(nameof(IsZh));
            }
        }

        /// <summary>
        /// SystemInfoEventMessage is received through the subscription but causes no action.
        /// </summary>
        public void Handle(SystemInfoEventMessage message) { }
        public void Handle(LanguageChangedEventMessage message)
        {
            Execute.OnUIThreadSync(() =>
            {
                // Only the exact "zh-CN" value selects the Chinese layout and logo.png. Any other
                // language gets logo4.png, and in either case the vote list is refetched using the
                // same user-id rule as OnViewLoaded.
                if (message.CurrentLanguage == "zh-CN")
                {
                    IsZh = true;
                    LogoSouce = new BitmapImage(new Uri("/Resource/Images/Setting/AI/logo.png", UriKind.Relative));
                }
                else
                {
                    IsZh = false;
                    LogoSouce = new BitmapImage(new Uri("/Resource/Images/Setting/AI/logo4.png", UriKind.Relative));
                }
                if (ConstConfig.UserDto != null)
                {
                    GetFunctionVoteList(ConstConfig.UserDto.UserId);
                }
                else
                {
                    GetFunctionVoteList(null);
                }
            });
        }

    }
}
