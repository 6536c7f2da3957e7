/*
 * Drives the phone sign-in dialog and keeps the saved session token. Load reads the stored token
 * once, hands it to the server client and refreshes it in the background. A successful refresh
 * reloads the user, publishes UserInfoEventMessage and writes the token back through SaveConfig. A
 * phone login checks the input, sends an SMS code through a one-shot timer, then signs in, binds
 * the PC and closes the dialog. When a WebChatBingPhoneEventMessage has supplied an OAuthUser, a
 * phone login continues into WxLogin so the WeChat account is linked to that phone.
 */
namespace dravoLia.Lite.ViewModels.Setting.Login
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using torveNex.ConfigManager;
    using torveNex.Web;
    using torveNex.Web.nordeTiaServer;
    using dravoLia.Lite.BindingModels;
    using dravoLia.Lite.EventMessages;
    using dravoLia.Lite.Utils;
    using dravoLia.Lite.ViewModels.MessageBox;
    using dravoLia.Lite.Views.Setting.Login;
    using Castle.Core.Logging;
    using Stylet;
    using torveNex.ConfigManager.Security;
    using torveNex.Web.WebChat;

    public class LoginViewModel : Screen, IHandle<LoginOutEventMessage>, IHandle<WebChatBingPhoneEventMessage>
    {
        private readonly IiGameServerClient iiGameServerClient;
        private readonly IEventAggregator eventAggregator;
        private readonly ILogger logger;
        private readonly IWindowManager windowManager;
        private readonly IConfigManager<LoginConfig> configManager;
        private IViewModelFactory viewModelFactory;
        /// <summary>
        /// One-shot timer that delays the SMS request; it is created disabled and only
        /// GetVerifyCode arms it.
        /// </summary>
        private System.Threading.Timer Timer;
        /// <summary>
        /// Set by Load after InitConfig. SaveConfig writes nothing until it is true, so a refresh
        /// or logout that arrives before Load leaves the stored config untouched.
        /// </summary>
        private bool Init;
        private string phone = "";
        private string code = "";
        private string phoneErr;
        private string codeErr;
        private string title;
        private bool loading;

        public LoginViewModel(IiGameServerClient iiGameServerClient, IEventAggregator eventAggregator, ILoggerFactory logFactory, IWindowManager windowManager, IConfigManager<LoginConfig> configManager, IViewModelFactory viewModelFactory)
        {
            // Subscribing here routes LoginOutEventMessage and WebChatBingPhoneEventMessage to the
            // Handle methods below for the life of this instance.
            eventAggregator.Subscribe(this);
            this.windowManager = windowManager;
            this.iiGameServerClient = iiGameServerClient;
            this.eventAggregator = eventAggregator;
            this.logger = logFactory.Create(this.GetType());
            this.configManager = configManager;
            this.viewModelFactory = viewModelFactory;
            // Constructed with only a callback, the timer has no due time and never fires until
            // GetVerifyCode calls Change.
            this.Timer = new System.Threading.Timer(this.PageChangedTimerCallback);
        }

        /// <summary>
        /// Can be called on every opening, because the Init flag limits the token restore to the
        /// first call.
        /// </summary>
        public void Load()
        {
            if (!this.Init)
            {
                this.InitConfig();
                this.Init = true;
            }
        }

        /// <summary>
        /// Clears input and errors each time the view loads, but not Title or OAuthUser, so a
        /// pending WeChat binding survives reopening the dialog.
        /// </summary>
        protected override void OnViewLoaded()
        {
            this.Phone = "";
            this.Code = "";
            this.PhoneErr = "";
            this.CodeErr = "";
        }

        private void InitConfig()
        {
            try
            {
                if (!this.Init)
                {
                    if (!string.IsNullOrEmpty(this.configManager.Config.Token))
                    {
                        string loginName = this.configManager.Config.Token;
                        if (string.IsNullOrEmpty(loginName))
                        {
                            return;
                        }

                        this.iiGameServerClient.SetToken(loginName);

                        // The refresh runs on the thread pool so Load returns at once; its outcome
                        // reaches the rest of the program only through UserInfoEventMessage.
                        Task.Run(() => { this.RefreshToken(); });
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Persists the token from ConstConfig.UserDto, not from this instance's UserDto field.
        /// With no user or an empty token, and also when saving throws, the stored token is set to
        /// empty, so the next start skips the refresh. Does nothing before Load has set Init.
        /// </summary>
        public void SaveConfig()
        {
            try
            {
                if (this.Init)
                {
                    if (ConstConfig.UserDto != null && !string.IsNullOrEmpty(ConstConfig.UserDto.Token))
                    {
                        this.configManager.Config.Token = ConstConfig.UserDto.Token;
                        // UpdateTime is stored as local time text in year-month-day
                        // hour:minute:second form on a 24-hour clock.
                        this.configManager.Config.UpdateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        this.configManager.SaveConfig();
                    }
                    else
                    {
                        this.configManager.Config.Token = "";
                        this.configManager.SaveConfig();
                    }
                }
            }
            catch (Exception ex)
            {
                this.configManager.Config.Token = "";
                this.configManager.SaveConfig();
            }
        }

        /// <summary>
        /// Last user returned by token refresh, phone login or WxLogin; WxLogin reads its Phone to
        /// decide whether it is linking to a phone.
        /// </summary>
        public UserDto UserDto;


        /// <summary>
        /// Chains three server calls: refresh the token, fetch the user, then record the login
        /// time. Each step needs a non-null result with Success and Code 0 from the step before it.
        /// Any other outcome or exception stops quietly, with nothing published or saved. The
        /// RefreshLoginTime result is not checked.
        /// </summary>
        public async void RefreshToken()
        {
            try
            {
                var result=await this.iiGameServerClient.RefreshToken();
                if(result!=null&&result.Success&&result.Code==0)
                {
                    var datares = await this.iiGameServerClient.GetUserInfo();
                    if (datares != null && datares.Success && datares.Code == 0)
                    {
                        UserDto = datares.Data;
                        var res = await this.iiGameServerClient.RefreshLoginTime(this.UserDto.UserId);
                        this.eventAggregator.Publish(new UserInfoEventMessage()
                        {
                            UserDto = this.UserDto
                        });
                        // Saves only if Load has already set Init, and takes the token from
                        // ConstConfig.UserDto.
                        SaveConfig();
                    }
                }

            }
            catch (Exception ex)
            {
            }
        }



        /// <summary>
        /// Dropping OAuthUser here means the next phone login is an ordinary one rather than a
        /// WeChat binding.
        /// </summary>
        public void Close()
        {
            this.OAuthUser = null;
            this.RequestClose();
        }

        #region 绑定字段

        /// <summary>
        /// 手机号码
        /// </summary>
        public string Phone
        {
            get { return this.phone; }
            set
            {
                if (string.Equals(this.phone, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.phone = value;
                this.OnPropertyChanged(nameof(this.Phone));
            }
        }

        /// <summary>
        /// 手机号码错误验证
        /// </summary>
        public string PhoneErr
        {
            get { return this.phoneErr; }
            set
            {
                if (string.Equals(this.phoneErr, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.phoneErr = value;
                this.OnPropertyChanged(nameof(this.PhoneErr));
            }
        }
        /// <summary>
        /// 验证码
        /// </summary>
        public string Code
        {
            get { return this.code; }
            set
            {
                if (string.Equals(this.code, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.code = value;
                this.OnPropertyChanged(nameof(this.Code));
            }
        }

        public string CodeErr
        {
            get { return this.codeErr; }
            set
            {
                if (string.Equals(this.codeErr, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.codeErr = value;
                this.OnPropertyChanged(nameof(this.CodeErr));
            }
        }

        /// <summary>
        /// Set only by the WeChat binding handler; nothing in this class resets it.
        /// </summary>
        public string Title
        {
            get { return this.title; }
            set
            {
                if (string.Equals(this.title, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.title = value;
                this.OnPropertyChanged(nameof(this.Title));
            }
        }
        /// <summary>
        /// Raised while UserLoginPhoneAsync runs and lowered on every path out of it, including
        /// exceptions.
        /// </summary>
        public bool Loading
        {
            get { return this.loading; }
            set
            {
                if (this.loading == value)
                {
                    return;
                }

                this.loading = value;
                this.OnPropertyChanged(nameof(this.Loading));
            }
        }
        #endregion
        /// <summary>
        /// Runs on a thread-pool thread when the one-shot timer fires and starts the SMS request.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            Task.Run(() => { this.SendSmsAsync(); });
        }

        /// <summary>
        /// Checks that the phone is not empty and then its format, and arms the timer only when
        /// both pass.
        /// </summary>
        public void GetVerifyCode()
        {
            this.PhoneErr = "";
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
            // A due time of 1000 ms with period -1 fires once. Change replaces any pending due
            // time, so three clicks within one second send a single SMS, one second after the last
            // click.
            this.Timer.Change(1000, -1);
        }


        private async void SendSmsAsync()
        {
            try
            {
                var result = await this.iiGameServerClient.SendSmsAsync(Phone);
                if (result != null)
                {
                    // On success the view starts its own verification-code handling, which
                    // requires View to be a LoginView.
                    if (result.Success && result.Code == 0)
                    {
                        ((LoginView)this.View).GetVerification();
                    }
                    else if (result.Code == 10013)
                    {
                        // Server code 10013 is shown under the code box; other failure codes leave
                        // the dialog silent.
                        CodeErr = Language.Login_BS0043;
                    }
                }

            }
            catch (Exception ex)
            {
                logger.Info(ex.ToString());
            }
        }
        /// <summary>
        /// Both error texts are cleared first so a corrected field loses its old message. The
        /// checks then run in the order phone empty, phone format, code empty and stop at the first
        /// failure, so only one error shows at a time.
        /// </summary>
        public void Login()
        {
            CodeErr = "";
            PhoneErr = "";
            if (string.IsNullOrEmpty(Phone))
            {
                PhoneErr = Language.Login_BS0025;
                return;
            }
            if (!VerifyHelper.IsMobile(Phone))
            {
                PhoneErr = Language.Login_BS0024;
                return;
            }
            if (string.IsNullOrEmpty(Code))
            {
                CodeErr = Language.Login_BS0026;
                return;
            }
            Loading = true;
            // The sign-in runs on the thread pool, which is why closing the dialog later goes
            // through the view Dispatcher.
            Task.Run(() => { this.UserLoginPhoneAsync(); });

        }



        private async void UserLoginPhoneAsync()
        {
            try
            {
                var result = await this.iiGameServerClient.UserLoginPhoneAsync(Phone, Code);
                if(result!=null)
                {
                    if(result.Success && result.Code==0)
                    {
                        this.UserDto = result.Data;
                        if(this.UserDto!=null)
                        {
                            if (!string.IsNullOrEmpty(this.UserDto.Token))
                            {
                                // The new token is installed before either branch makes further
                                // server calls.
                                this.iiGameServerClient.SetToken(this.UserDto.Token);
                            }
                            // When an OAuthUser is pending and the account is not yet linked to
                            // WeChat, this sign-in becomes the first step of a binding. WxLogin
                            // then sends this user's phone, and the dialog stays open until
                            // WxLogin closes it.
                            if (this.OAuthUser!=null && !this.UserDto.IsWxBind) //微信登录绑定手机号
                            {
                                this.WxLogin(this.OAuthUser);
                            }
                            else
                            {
                                this.eventAggregator.Publish(new UserInfoEventMessage()
                                {
                                    UserDto = this.UserDto
                                });

                                # region 绑定电脑
                                // The PC is bound with the MacAdress of the first entry from
                                // ComputerHelper.GetNetworkCardDtos. With no entries no binding is
                                // sent and the login still completes; the bind result is not
                                // checked.
                                var listTemporary = ComputerHelper.GetNetworkCardDtos();
                                if (listTemporary != null && listTemporary.Count > 0)
                                {
                                    string key = listTemporary.First().MacAdress;
                                    var res = await this.iiGameServerClient.BindUserComputer(this.UserDto.UserId, key);
                                }
                                #endregion
                                Loading = false;
                                // RequestClose is marshalled to the view's thread because this
                                // method runs on the thread pool.
                                this.View.Dispatcher.Invoke(() =>
                                {
                                    this.RequestClose();
                                });
                            }
                        }
                    }
                    else if(result.Code==10010)
                    {
                        // Server code 10010 gets its own message. Every other failure, including a
                        // non-null result with Success false, falls back to the generic code
                        // error.
                        CodeErr = Language.Login_BS0034;
                    }
                    else
                    {
                        CodeErr = Language.Login_BS0026;
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.Info(ex.ToString());
                this.Loading = false;
                return;
            }
            Loading = false;
        }

        /// <summary>
        /// Builds a WxLoginDto from the OAuthUser fields. Type 1 sends no phone; Type 2 sends
        /// UserDto.Phone, which after a phone login holds the phone being linked. The dialog
        /// closes, the user is published and the PC is bound only when the returned user has a
        /// phone; otherwise the dialog stays open for a phone login that will call back here.
        /// </summary>
        public async void WxLogin(OAuthUser OAuthUser_Model)
        {
            // Keeping the OAuthUser lets a later phone login call back into this method.
            OAuthUser = OAuthUser_Model;
            //微信登录，如果没有绑定手机号时，则用绑定的手机号。
            WxLoginDto dto = new WxLoginDto();
            dto.HeadImgurl = OAuthUser_Model.headimgurl;
            dto.NickName = OAuthUser_Model.nickname;
            dto.OpenId = OAuthUser_Model.openid;
            dto.Sex = OAuthUser_Model.sex;
            dto.UnionId = OAuthUser_Model.unionid;
            dto.Type = 1;
            if (this.UserDto != null && !string.IsNullOrEmpty(this.UserDto.Phone))
            {
                dto.Phone = this.UserDto.Phone;
                dto.Type = 2;
            }
            else
            {
                dto.Phone = "";
            }
            try
            {
                var result = await this.iiGameServerClient.WxLogin(dto);
                if (result != null)
                {
                    if (result.Code == 0 && result.Success)
                    {
                        var user = result.Data;
                        if (user != null)
                        {
                            this.UserDto = user;
                            if (!string.IsNullOrEmpty(this.UserDto.Token))
                            {
                                this.iiGameServerClient.SetToken(this.UserDto.Token);
                            }
                            if (!string.IsNullOrEmpty(this.UserDto.Phone))
                            {
                                // Close is requested before the user is published and the PC is
                                // bound.
                                this.View.Dispatcher.Invoke(() =>
                                {
                                    this.RequestClose();
                                });
                                this.eventAggregator.Publish(new UserInfoEventMessage()
                                {
                                    UserDto = this.UserDto
                                });
                                var listTemporary = ComputerHelper.GetNetworkCardDtos();
                                if (listTemporary != null && listTemporary.Count > 0)
                                {
                                    string key = listTemporary.First().MacAdress;
                                    var res = await this.iiGameServerClient.BindUserComputer(this.UserDto.UserId, key);
                                }
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(result.Message))
                    {
                        //提示错误
                        this.windowManager.ShowMessageBoxEx(result.Message);
                    }
                }
            }
            catch (Exception e)
            {
                this.logger.Info(e.ToString());
            }
        }

        /// <summary>
        /// Any key other than Escape is ignored.
        /// </summary>
        public void ESCKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.RequestClose();
            }
        }


        /// <summary>
        /// Pending WeChat identity: set by the binding event and by WxLogin, and cleared by Close
        /// and logout. While it is set, a phone login of an account without WeChat turns into a
        /// binding.
        /// </summary>
        public OAuthUser OAuthUser;

        /// <summary>
        /// On logout clears the input and both identities, then SaveConfig stores whatever
        /// ConstConfig.UserDto holds at that moment, or empties the token.
        /// </summary>
        public void Handle(LoginOutEventMessage message)
        {
            if (message != null)
            {
                if (message.LoginOut)
                {
                    this.Phone = "";
                    this.Code = "";
                    this.UserDto = null;
                    this.OAuthUser = null;
                    this.SaveConfig();
                }
            }
        }

        /// <summary>
        /// Switches the dialog into binding mode: the Title changes and the OAuthUser is kept for
        /// the next phone login.
        /// </summary>
        public void Handle(WebChatBingPhoneEventMessage message)
        {
            if (message != null)
            {
                if (message.OAuthUser != null)
                {
                    this.Title = Language.Login_BS0036;
                    this.OAuthUser = message.OAuthUser;
                }
            }
        }
    }
}
