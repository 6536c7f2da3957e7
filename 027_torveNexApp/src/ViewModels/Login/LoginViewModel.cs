/*
 * Drives the phone and SMS-code login screen. It checks input, asks the server client for a code
 * and then a login, and on success it puts the token on the client, publishes a
 * UserInfoEventMessage, binds the first network card's MAC address to the user and closes. Load
 * must run before a saved token is replayed through RefreshToken, and before SaveConfig will write
 * anything. Server calls run on thread-pool tasks through async void methods that catch and log
 * their own exceptions. An OAuthUser delivered by WebChatBingPhoneEventMessage makes a phone login
 * for an unbound account go on to WxLogin, and LoginOutEventMessage clears that state and the
 * saved token.
 */
using EasyPipes;
using torveNex.App.EventMessages;
using torveNex.App.Hardware;
using torveNex.App.Views;
using torveNex.App.Views.Login;
using torveNex.ConfigManager;
using torveNex.Utils;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.WebChat;
using Stylet;
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;

namespace torveNex.App.ViewModels.Login
{
    public class LoginViewModel : Screen,
        IHandle<LoginOutEventMessage>,
        IHandle<WebChatBingPhoneEventMessage>
    {
        /// <summary>
        /// Server API client; its token is replaced whenever a login or the saved config yields
        /// one.
        /// </summary>
        private IiGameServerClient iiGameServerClient;
        private IEventAggregator eventAggregator;
        private Castle.Core.Logging.ILogger logger;
        private IWindowManager windowManager;
        /// <summary>
        /// Persisted LoginConfig whose Token and UpdateTime are rewritten by SaveConfig and
        /// LoginOutToken.
        /// </summary>
        private IConfigManager<LoginConfig> configManager;
        private IViewModelFactory viewModelFactory;

        /// <summary>
        /// One-shot timer that delays the SMS request; it is created disarmed and only
        /// GetVerifyCode arms it.
        /// </summary>
        private System.Threading.Timer Timer;

        public LoginViewModel(IiGameServerClient iiGameServerClient,
            IEventAggregator eventAggregator,
            Castle.Core.Logging.ILoggerFactory logFactory,
            IWindowManager windowManager,
            IConfigManager<LoginConfig> configManager,
            IViewModelFactory viewModelFactory)
        {
            // Registers this instance for the logout and phone-binding messages it handles.
            eventAggregator.Subscribe(this);
            this.windowManager = windowManager;
            this.iiGameServerClient = iiGameServerClient;
            this.eventAggregator = eventAggregator;
            this.logger = logFactory.Create(this.GetType());
            this.configManager = configManager;
            this.viewModelFactory = viewModelFactory;
            // No due time or period is given, so the callback cannot fire until Change is called.
            Timer = new System.Threading.Timer(PageChangedTimerCallback);
        }

        /// <summary>
        /// Set by the first Load; SaveConfig writes nothing while this is false.
        /// </summary>
        private bool Init;

        /// <summary>
        /// Only the first call reads the saved config; later calls do nothing.
        /// </summary>
        public void Load()
        {
            if (!this.Init)
            {
                this.Init = true;
                this.InitConfig();
            }
        }

        /// <summary>
        /// Every view load starts with empty inputs and error texts, so a reopened dialog shows
        /// nothing from an earlier attempt.
        /// </summary>
        protected override void OnViewLoaded()
        {
            Phone = "";
            Code = "";
            PhoneErr = "";
            CodeErr = "";
        }

        /// <summary>
        /// 初始化验证是否有登录信息
        /// </summary>
        private void InitConfig()
        {
            logger.Info("开始进入登录初始化");

            try
            {
                // With no saved token there is nothing to resume, and the user has to log in
                // through the form.
                if (Init && !string.IsNullOrEmpty(configManager.Config.Token))
                {
                    var Token = configManager.Config.Token;
                    if (string.IsNullOrEmpty(Token))
                    {
                        return;
                    }

                    // The client's RefreshToken call takes no token argument, so the client must
                    // already hold the saved token before it runs.
                    iiGameServerClient.SetToken(Token);
                    // The refresh runs on the thread pool, so InitConfig returns without waiting
                    // for the server.
                    Task.Run(() =>
                    {
                        RefreshToken(Token);
                    });
                }

            }
            catch (Exception ex)
            {

            }

        }


        /// <summary>
        /// 保存登录信息
        /// </summary>
        public void SaveConfig()
        {
            try
            {
                // The token saved comes from ConstConfig.UserDto, not from this view model's
                // UserDto field.
                if (this.Init)
                {
                    if (ConstConfig.UserDto != null && !string.IsNullOrEmpty(ConstConfig.UserDto.Token))
                    {
                        configManager.Config.Token = ConstConfig.UserDto.Token;
                        // UpdateTime is stored as local-time text in year-month-day
                        // hour:minute:second form.
                        configManager.Config.UpdateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        configManager.SaveConfig();
                        logger.Info("用户令牌已保存到配置文件");

                    }
                    else
                    {
                        logger.Info("用户令牌为空，无法保存到配置文件");
                    }

                }

            }
            catch (Exception ex)
            {
                logger.Error($"用户令牌保存配置异常：{ex}");
            }
        }

        /// <summary>
        /// 退出登录时清除保存的登录信息
        /// </summary>
        public void LoginOutToken()
        {
            try
            {
                // Unlike SaveConfig this does not need Init; with the token emptied, the next
                // InitConfig finds nothing to resume.
                configManager.Config.Token = "";
                configManager.Config.UpdateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                configManager.SaveConfig();
            }
            catch (Exception ex)
            {
                logger.Error($"用户令牌保存配置异常：{ex}");
            }
        }

        /// <summary>
        /// 如果预先获取到Token，会从此刷新
        /// </summary>
        public async void RefreshToken(string Token)
        {
            logger.Info("开始刷新令牌");

            try
            {
                // Both the refresh and the user-info call must report Success with Code 0; any
                // other outcome or an exception ends at the failure log below.
                var result = await iiGameServerClient.RefreshToken();

                if (result != null && result.Success && result.Code == 0)
                {
                    var UserDtoInfo = await iiGameServerClient.GetUserInfo();

                    if (UserDtoInfo != null && UserDtoInfo.Success && UserDtoInfo.Code == 0)
                    {
                        // The fetched user replaces UserDto, and its UserId is then used to
                        // refresh the login time.
                        UserDto = UserDtoInfo.Data;
                        //刷新登录时间
                        await iiGameServerClient.RefreshLoginTime(UserDto.UserId);


                        // Zero values are raised to 1 before publishing, so receivers never see 0
                        // in either field.
                        if (UserDto.LevelUpgradeExp == 0)
                        {
                            UserDto.LevelUpgradeExp = 1;
                        }

                        if (UserDto.UserLevel == 0)
                        {
                            UserDto.UserLevel = 1;
                        }

                        //登录成功消息推送
                        this.eventAggregator.Publish(new UserInfoEventMessage()
                        {
                            UserDto = UserDto,
                        });
                        // Returning here skips the failure log, which every other path reaches.
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Info(ex.ToString());
            }

            logger.Info("RefreshToken刷新失败");
        }

        public void Close()
        {
            // Dropping OAuthUser means a later phone login on this instance no longer goes on to
            // bind an OAuth profile.
            this.OAuthUser = null;
            this.RequestClose();
        }

        string _phone = "";

        public string Phone
        {
            get { return _phone; }
            set
            {
                // Each bound property's setter ignores an ordinally equal value, so
                // PropertyChanged fires only on a real change.
                if (string.Equals(_phone, value, StringComparison.Ordinal))
                {
                    return;
                }
                _phone = value;
                this.OnPropertyChanged(nameof(Phone));
            }
        }

        string _phoneErr;
        public string PhoneErr
        {
            get { return _phoneErr; }
            set
            {
                if (string.Equals(_phoneErr, value, StringComparison.Ordinal))
                {
                    return;
                }
                _phoneErr = value;
                this.OnPropertyChanged(nameof(PhoneErr));
            }
        }

        string _code = "";
        public string Code
        {
            get { return _code; }
            set
            {
                if (string.Equals(_code, value, StringComparison.Ordinal))
                {
                    return;
                }
                _code = value;
                this.OnPropertyChanged(nameof(Code));
            }
        }

        string _codeErr;
        public string CodeErr
        {
            get { return _codeErr; }
            set
            {
                if (string.Equals(_codeErr, value, StringComparison.Ordinal))
                {
                    return;
                }
                _codeErr = value;
                this.OnPropertyChanged(nameof(CodeErr));
            }
        }

        string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }
                _title = value;
                this.OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// True while a phone login is in flight. Login sets it, and every exit of
        /// UserLoginPhoneAsync clears it, including the early return after WxLogin.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// 是否加载中
        /// </summary>
        public bool Loading
        {
            get
            {
                return _loading;
            }

            set
            {
                if (_loading == value)
                {
                    return;
                }
                _loading = value;
                this.OnPropertyChanged(nameof(Loading));
            }
        }


        /// <summary>
        /// Runs on a thread-pool thread after the timer delay and hands the request on to
        /// SendSmsAsync.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            Task.Run(() =>
            {
                SendSmsAsync();
            });
        }
        /// <summary>
        /// 获取验证码
        /// </summary>
        public void GetVerifyCode()
        {
            PhoneErr = "";
            // Checks stop at the first failure: an empty phone and a phone that
            // VerifyHelper.IsMobile rejects each get their own PhoneErr text, and no request is
            // sent.
            if (string.IsNullOrEmpty(Phone))
            {
                this.PhoneErr = Language.Login_BS0025;
                return;
            }

            if (!VerifyHelper.IsMobile(Phone))
            {
                this.PhoneErr = Language.Login_BS0024;
                return;
            }

            // Change(1000, -1) fires the callback once after 1000 ms with no repeat. A second call
            // before it fires restarts the delay, so several clicks within a second send one
            // request.
            Timer.Change(1000, -1);
        }

        /// <summary>
        /// 多线程异步函数中隐式发送verifyCode验证码
        /// </summary>
        private async void SendSmsAsync()
        {
            try
            {
                // Phone is read when the request starts, so an edit made during the delay is what
                // gets sent.
                var result = await iiGameServerClient.SendSmsAsync(Phone);

                if (result != null)
                {
                    // On success the view's GetVerification is called. Code 10013 goes to CodeErr,
                    // other failures show the server's Message if it has one, and a null result is
                    // ignored.
                    if (result.Success && result.Code == 0)
                    {
                        ((LoginView)View).GetVerification();
                    }
                    else if (result.Code == 10013)
                    {
                        this.CodeErr = Language.Login_BS0043;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(result.Message))
                        {
                            return;
                        }

                        var ret = WindowManagerEx.ShowMessageBoxEx(this.windowManager, result.Message, "", System.Windows.MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430d);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Info(ex.ToString());
            }
        }


        public void Login()
        {
            // Both error texts are reset first so only the current failure shows; checks run in
            // the order empty phone, phone format, empty code.
            CodeErr = "";
            PhoneErr = "";
            if (string.IsNullOrEmpty(Phone))
            {
                this.PhoneErr = Language.Login_BS0025;
                return;
            }

            if (!VerifyHelper.IsMobile(Phone))
            {
                this.PhoneErr = Language.Login_BS0024;
                return;
            }

            if (string.IsNullOrEmpty(Code))
            {
                this.CodeErr = Language.Login_BS0026;
                return;
            }

            // Loading is raised before the background login starts; UserLoginPhoneAsync is
            // responsible for clearing it.
            Loading = true;

            Task.Run(() =>
            {
                UserLoginPhoneAsync();
            });
        }

        /// <summary>
        /// 多线程异步函数中执行登录操作
        /// </summary>
        private async void UserLoginPhoneAsync()
        {
            try
            {
                // Phone and Code are read on the worker thread at the moment of the call.
                var result = await this.iiGameServerClient.UserLoginPhoneAsync(Phone, Code);

                if (result != null)
                {
                    if (result.Success && result.Code == 0)
                    {
                        UserDto = result.Data;
                        if (UserDto != null)
                        {
                            if (!string.IsNullOrEmpty(this.UserDto.Token))
                            {
                                // The returned token goes on the client before any follow-up call
                                // such as WxLogin or BindUserComputer.
                                this.iiGameServerClient.SetToken(this.UserDto.Token);
                            }

                            // A pending OAuth profile plus an account without a WeChat binding
                            // hands over to WxLogin, which uses this account's phone if it has
                            // one. WxLogin is not awaited, and this path neither publishes nor
                            // closes.
                            if (OAuthUser != null && !UserDto.IsWxBind)
                            {
                                WxLogin(OAuthUser);
                                this.Loading = false;
                                return;
                            }


                            //登录成功消息推送
                            var message = new UserInfoEventMessage();
                            this.eventAggregator.Publish(new UserInfoEventMessage()
                            {
                                UserDto = UserDto,
                            });

                            //绑定用户的网卡地址
                            var netcards = ComputerHelper.GetNetworkCardDtos();
                            // Only the first card listed is bound, nothing is bound when there are
                            // no cards, and the binding result is not checked.
                            if (netcards != null && netcards.Count > 0)
                            {
                                string macAddress = netcards.First().MacAdress;
                                var UserBinResult = await this.iiGameServerClient.BindUserComputer(this.UserDto.UserId, macAddress);
                            }

                            this.Loading = false;

                            // RequestClose goes through the view's dispatcher because this code
                            // runs off the UI thread.
                            View.Dispatcher.Invoke(() =>
                            {
                                this.RequestClose();
                            });

                        }
                    }
                    else if (result.Code == 10010)
                    {
                        // Code 10010 and every other failure write different CodeErr texts, and
                        // Loading is then cleared below.
                        this.CodeErr = Language.Login_BS0034;
                    }
                    else
                    {
                        this.CodeErr = Language.Login_BS0026;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged at Info level, and Loading is cleared so the screen does
                // not stay busy.
                this.logger.Info(ex.ToString());
                this.Loading = false;
                return;
            }

            this.Loading = false;

            return;
        }



        /// <summary>
        /// Sends the OAuth profile to the server with Type 1 and no phone, or with Type 2 and
        /// UserDto.Phone when the current user has one.
        /// </summary>
        public async void WxLogin(OAuthUser OAuthUser_Model)
        {
            OAuthUser = OAuthUser_Model;

            WxLoginDto wxLoginDto = new WxLoginDto();
            wxLoginDto.HeadImgurl = OAuthUser_Model.headimgurl;
            wxLoginDto.NickName = OAuthUser_Model.nickname;
            wxLoginDto.OpenId = OAuthUser_Model.openid;
            wxLoginDto.Sex = OAuthUser_Model.sex;
            wxLoginDto.UnionId = OAuthUser_Model.unionid;
            wxLoginDto.Type = 1;

            if (UserDto != null && !string.IsNullOrEmpty(UserDto.Phone))
            {
                wxLoginDto.Phone = UserDto.Phone;
                wxLoginDto.Type = 2;
            }
            else
            {
                wxLoginDto.Phone = "";
            }

            try
            {
                var result = await iiGameServerClient.WxLogin(wxLoginDto);

                if (result != null)
                {
                    if (result.Code == 0 && result.Success)
                    {
                        UserDto UserDtoInfo = result.Data;

                        if (UserDtoInfo != null)
                        {
                            UserDto = UserDtoInfo;
                            if (!string.IsNullOrEmpty(UserDto.Token))
                            {
                                iiGameServerClient.SetToken(UserDto.Token);
                            }

                            // Only a returned user with a phone completes the login: the dialog
                            // closes first, then the user is published and the MAC bound. A user
                            // without a phone is stored but the screen stays open.
                            if (!string.IsNullOrEmpty(this.UserDto.Phone))
                            {
                                View.Dispatcher.Invoke(() =>
                                {
                                    this.RequestClose();
                                });

                                //登录成功消息推送
                                eventAggregator.Publish(new UserInfoEventMessage() {
                                    UserDto = UserDto,
                                });

                                //绑定用户的网卡地址
                                var netcards = ComputerHelper.GetNetworkCardDtos();
                                if (netcards != null && netcards.Count > 0)
                                {
                                    string macAddress = netcards.First().MacAdress;
                                    var UserBinResult = await this.iiGameServerClient.BindUserComputer(this.UserDto.UserId, macAddress);
                                }
                            }

                            return;
                        }
                    }
                    else
                    {
                        // A failure with an empty Message shows nothing; a null result or an
                        // exception leaves the screen unchanged except for the log.
                        if (!string.IsNullOrEmpty(result.Message))
                        {
                            var ret = WindowManagerEx.ShowMessageBoxEx(this.windowManager, result.Message, "", System.Windows.MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430d);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Info(ex.ToString());
            }
        }


        /// <summary>
        /// 快捷键
        /// </summary>
        public void ESCKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes without clearing OAuthUser, unlike Close.
            if (e.Key == Key.Escape)
            {
                this.RequestClose();
            }
        }


        /// <summary>
        /// 退出登录时候，清空用户信息
        /// </summary>
        /// <param name="message"></param>
        public void Handle(LoginOutEventMessage message)
        {
            // Only a message with LoginOut true clears the inputs, the user, the pending OAuth
            // profile and the saved token.
            if (message != null && message.LoginOut == true)
            {
                this.Phone = "";
                this.Code = "";
                UserDto = null;
                OAuthUser = null;
                this.LoginOutToken();
            }
        }

        public void Handle(WebChatBingPhoneEventMessage message)
        {
            // Storing OAuthUser sends the next successful phone login into the binding branch of
            // UserLoginPhoneAsync, and Title switches to another Language text.
            if (message != null && message.OAuthUser != null)
            {
                this.Title = Language.Login_BS0036;
                this.OAuthUser = message.OAuthUser;
            }
        }


        /// <summary>
        /// Last user returned by the server; RefreshToken, UserLoginPhoneAsync and WxLogin write
        /// it, and logout clears it.
        /// </summary>
        public UserDto UserDto;

        /// <summary>
        /// OAuth profile waiting to be bound to a phone account; null when no binding is pending.
        /// </summary>
        public OAuthUser OAuthUser;

    }
}
