/*
 * Handles an OAuth sign-in page shown in a navigation control. Navigating records each distinct
 * URL, and LoadCompleted takes the code query value from the newest one, exchanges it for a token
 * and user profile, and hands the profile to WxLogin on a worker task. WxLogin sends the profile
 * to the server: a user who has a phone is published and the window closes, while a user without
 * one triggers WebChatBingPhoneEventMessage and the LoginViewModel dialog, so the account can be
 * bound through a phone login. The LoginViewModel used for that is created in OnViewLoaded, so the
 * view must have loaded before WxLogin reaches that branch.
 */
using EasyPipes;
using torveNex.App.EventMessages;
using torveNex.App.Hardware;
using torveNex.App.Views.Login;
using torveNex.ConfigManager;
using torveNex.Utils;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.WebChat;
using Newtonsoft.Json;
using Stylet;
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using static System.Net.Mime.MediaTypeNames;

namespace torveNex.App.ViewModels.Login
{
    /// <summary>
    /// 微信内部提供的页面，非登录页面
    /// </summary>
    public class WeChatLoginViewModel : Screen,
          IHandle<LoginOutEventMessage>
    {
        /// <summary>
        /// Distinct URLs in first-visited order; duplicates are skipped, so the last entry is the
        /// newest URL not seen before.
        /// </summary>
        private ArrayList addressList = new ArrayList();
        /// <summary>
        /// Created once on the first view load and shown as a dialog when the server returns a user
        /// without a phone.
        /// </summary>
        private LoginViewModel LoginViewModel;
        private IiGameServerClient iiGameServerClient;
        private IEventAggregator eventAggregator;
        private Castle.Core.Logging.ILogger logger;
        private IWindowManager windowManager;
        private IConfigManager<LoginConfig> configManager;
        private IViewModelFactory viewModelFactory;
        private string _title;
        /// <summary>
        /// Profile from the last WxLogin call; Close, Escape and logout clear it.
        /// </summary>
        private OAuthUser OAuthUser;

        public WeChatLoginViewModel(IiGameServerClient iiGameServerClient,
            IEventAggregator eventAggregator,
            Castle.Core.Logging.ILoggerFactory logFactory,
            IWindowManager windowManager,
            IConfigManager<LoginConfig> configManager,
            IViewModelFactory viewModelFactory)
        {
            eventAggregator.Subscribe(this);
            this.windowManager = windowManager;
            this.iiGameServerClient = iiGameServerClient;
            this.eventAggregator = eventAggregator;
            this.logger = logFactory.Create(this.GetType());
            this.configManager = configManager;
            this.viewModelFactory = viewModelFactory;
        }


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

        private bool Init;
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            //隐式初始化
            if (!Init)
            {
                Init = true;
                this.LoginViewModel = this.viewModelFactory.CreateLoginViewModel();
            }
        }

        public void Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            string url = e.Uri.ToString();

            // The URL text is stored only when new.
            if (!addressList.Contains(url))
            {
                addressList.Add(url);
            }
        }

        public void LoadCompleted()
        {
            try
            {
                // Nothing is read until at least two distinct URLs have been recorded.
                if (addressList.Count <= 1)
                {
                    return;
                }

                var url = addressList[addressList.Count - 1].ToString();

                string tmpStr = "";
                if (url.Contains("code"))
                {
                    // Example: for a?code=ABC&s=1, IndexOf gives 2 and adding 4 points at '=' (6).
                    // The '&' at 10 makes the span 4, and Substring(7, 3) yields ABC. With no '&',
                    // the span runs to the end of the URL.
                    int startidx = url.IndexOf("code=");
                    if (startidx < 0)
                    {
                        return;
                    }
                    startidx += "code".Length;
                    int endidx = url.IndexOf('&', startidx);
                    if (endidx < 0)
                    {
                        endidx = url.Length - startidx;
                    }
                    else
                    {
                        endidx -= startidx;
                    }
                    tmpStr = url.Substring(startidx + 1, endidx - 1);
                }
                else
                {
                    return;
                }
                // An empty value, a failed token exchange or a missing profile each stop quietly
                // and keep the list.
                if (string.IsNullOrEmpty(tmpStr))
                {
                    return;
                }

                OAuth_Token oAuth = new OAuth_Token();
                OAuth_Token tokens = oAuth.Get_token("YOUR_WECHAT_APP_ID", "YOUR_WECHAT_APP_SECRET", tmpStr);
                if (tokens == null)
                {
                    return;
                }

                var OAuthUser_Model = oAuth.Get_UserInfo(tokens.access_token, tokens.openid);

                if (OAuthUser_Model == null)
                {
                    return;
                }

                // Clearing the list once a profile is fetched stops the same code from being
                // exchanged again on a later load.
                this.addressList.Clear();

                // WxLogin is async void and catches its own errors, so failures there never reach
                // this catch.
                Task.Run(() =>
                {
                    this.WxLogin(OAuthUser_Model);
                });

            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 微信登录
        /// </summary>
        /// <param name="OAuthUser_Model"></param>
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

            // Falls back to the shared logged-in user, so that user's phone goes with the profile
            // as Type 2.
            if (UserDto == null && ConstConfig.UserDto != null)
            {
                UserDto = ConstConfig.UserDto;
            }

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
                            this.UserDto = UserDtoInfo;
                            if (!string.IsNullOrEmpty(this.UserDto.Token))
                            {
                                iiGameServerClient.SetToken(this.UserDto.Token);
                            }

                            // A user with a phone is published and MAC-bound, and the window then
                            // closes synchronously on the UI thread.
                            if (!string.IsNullOrEmpty(this.UserDto.Phone))
                            {
                                //登录成功消息推送
                                eventAggregator.Publish(new UserInfoEventMessage() { UserDto = this.UserDto });

                                //绑定用户的网卡地址
                                var netcards = ComputerHelper.GetNetworkCardDtos();
                                if (netcards != null && netcards.Count > 0)
                                {
                                    string macAddress = netcards.First().MacAdress;
                                    var UserBinResult = await this.iiGameServerClient.BindUserComputer(this.UserDto.UserId, macAddress);
                                }

                                Execute.OnUIThreadSync(() =>
                                {
                                    this.RequestClose();
                                });
                            }
                            else
                            {
                                // Without a phone the window closes, and the profile is published
                                // so LoginViewModel stores it and changes its title before that
                                // dialog shows. ShowDialog blocks inside this UI-thread call until
                                // the dialog closes.
                                Execute.OnUIThreadSync(() =>
                                {
                                    this.RequestClose();

                                    this.eventAggregator.Publish(new WebChatBingPhoneEventMessage() { OAuthUser = this.OAuthUser });

                                    windowManager.ShowDialog(LoginViewModel);
                                });
                            }

                            return;
                        }
                    }
                    else
                    {
                        // Any server failure closes this window first, then shows the server's
                        // Message if there is one.
                        View.Dispatcher.Invoke(() =>
                        {
                            this.RequestClose();
                        });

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
            if (e.Key == Key.Escape)
            {
                this.OAuthUser = null;
                this.RequestClose();
            }
        }

        public void Close()
        {
            this.OAuthUser = null;
            this.RequestClose();
        }


        public void Handle(LoginOutEventMessage message)
        {
            if (message != null && message.LoginOut == true)
            {
                // With the cached user cleared, the next WxLogin takes ConstConfig.UserDto again
                // if it is set.
                UserDto = null;
                OAuthUser = null;
            }
        }

        /// <summary>
        /// Last user returned by the server, or one copied from ConstConfig.UserDto.
        /// </summary>
        public UserDto UserDto;

    }
}
