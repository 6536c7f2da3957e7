/*
 * Drives the OAuth sign-in page. The view's browser reports each navigation to Navigating, which
 * records distinct URIs. Once a redirect has happened, LoadCompleted pulls the authorization code
 * out of the newest URI, trades it for a token and a user profile, and hands the profile to
 * WxLogin on a worker thread. WxLogin sends the profile, with a phone number if a user is already
 * known, to the game server. A reply that carries a phone number links this computer's first
 * network card and closes the window; a reply without one closes it and opens the login dialog so
 * the user can bind a phone. Logout messages and closing the window clear the cached profile.
 */
using Castle.Core.Logging;
using torveNex.ConfigManager;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.WebChat;
using dravoLia.Lite.BindingModels;
using dravoLia.Lite.EventMessages;
using dravoLia.Lite.Utils;
using dravoLia.Lite.ViewModels.MessageBox;
using Newtonsoft.Json;
using Stylet;
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace dravoLia.Lite.ViewModels.Setting.Login
{
    public class WeChatLoginViewModel : Screen, IHandle<LoginOutEventMessage>
    {
        /// <summary>
        /// Created once, on the first view load. WxLogin shows it as the phone-binding dialog, so
        /// that path needs the view to have loaded first.
        /// </summary>
        private LoginViewModel LoginViewModel;
        private IiGameServerClient iiGameServerClient;
        private IEventAggregator eventAggregator;
        private ILogger logger;
        private IWindowManager windowManager;
        private IConfigManager<LoginConfig> configManager;
        private IViewModelFactory viewModelFactory;

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }

                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Current signed-in user. WxLogin falls back to ConstConfig.UserDto when this is null,
        /// replaces it with the server's reply on success, and a logout message sets it to null.
        /// </summary>
        public UserDto UserDto;
        /// <summary>
        /// Guards OnViewLoaded so a view that loads again keeps the same LoginViewModel instead of
        /// creating another one.
        /// </summary>
        private bool Init = false;

        public WeChatLoginViewModel(IiGameServerClient iiGameServerClient, IEventAggregator eventAggregator, ILoggerFactory logFactory, IWindowManager windowManager
            ,IConfigManager<LoginConfig> configManager, IViewModelFactory viewModelFactory)
        {
            eventAggregator.Subscribe(this);
            this.windowManager = windowManager;
            this.iiGameServerClient = iiGameServerClient;
            this.eventAggregator = eventAggregator;
            this.logger = logFactory.Create(GetType());
            this.configManager = configManager;
            this.viewModelFactory = viewModelFactory;
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!Init)
            {
                Init = true;
                this.LoginViewModel = viewModelFactory.CreateLoginViewModel();
            }
        }

        /// <summary>
        /// Distinct URIs in navigation order. A URI already present is not added again, so a page
        /// reloaded keeps its first position. The list is emptied only after a profile has been
        /// fetched.
        /// </summary>
        ArrayList addressList = new ArrayList();
        public void Navigating(object sender, NavigatingCancelEventArgs e)
        {
            string uri = e.Uri.ToString();
            if (!addressList.Contains(uri))
            {
                addressList.Add(uri);
            }
        }

        public void LoadCompleted()
        {
            try
            {
                // A count above one means the browser has left the first page, so the OAuth
                // provider has redirected. Only the newest URI is checked for a code.
                if (addressList.Count > 1)
                {
                    OAuthUser OAuthUser_Model;
                    string url = addressList[addressList.Count - 1].ToString();
                    string code = "";
                    if (url.Contains("code"))
                    {
                        int start = url.IndexOf("code=");
                        if (start < 0)
                        {
                            return;
                        }
                        start += "code".Length;
                        int end = url.IndexOf('&', start);
                        if (end < 0)
                        {
                            end = url.Length - start;
                        }
                        else
                        {
                            end = end - start;
                        }
                        code = url.Substring(start + 1, end - 1);
                    }
                    else
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(code))
                    {
                        return;
                    }
                    // Two blocking calls: the code is exchanged for an access token and open id,
                    // which then fetch the profile. A null at either step returns without clearing
                    // the list or starting a login.
                    OAuth_Token oAuth_Token = new OAuth_Token();
                    OAuth_Token aa = oAuth_Token.Get_token("YOUR_WECHAT_APP_ID", "YOUR_WECHAT_APP_SECRET", code);
                    if (aa != null)
                    {
                        OAuthUser_Model = oAuth_Token.Get_UserInfo(aa.access_token, aa.openid);
                        if (OAuthUser_Model != null)
                        {
                            // Cleared before the login starts, so a later LoadCompleted with the
                            // same URIs cannot submit the used code again.
                            addressList.Clear();

                            // Runs off the UI thread, which is why WxLogin sends all window work
                            // through View.Dispatcher.
                            Task.Run(() =>
                            {
                                WxLogin(OAuthUser_Model);
                            });
                        }
                    }

                }
            }
            catch (Exception e)
            {
                this.logger.Info(e.ToString());
            }
        }

        OAuthUser OAuthUser;
        /// <summary>
        /// async void, so callers cannot await it; every failure of the server calls below is
        /// caught and only logged.
        /// </summary>
        public async void WxLogin(OAuthUser OAuthUser_Model)
        {
            OAuthUser = OAuthUser_Model;
            WxLoginDto loginDto = new WxLoginDto();

            loginDto.HeadImgurl = OAuthUser_Model.headimgurl;
            loginDto.NickName = OAuthUser_Model.nickname;
            loginDto.OpenId = OAuthUser_Model.openid;
            loginDto.Sex = OAuthUser_Model.sex;
            loginDto.UnionId = OAuthUser_Model.unionid;
            // Type 1 sends the profile alone. Type 2 is used when a phone number is already known,
            // for example from a user held in ConstConfig.UserDto, and sends that number along.
            loginDto.Type = 1;
            if (UserDto == null && ConstConfig.UserDto != null)
            {
                UserDto = ConstConfig.UserDto;
            }

            if (UserDto != null && !string.IsNullOrEmpty(UserDto.Phone))
            {
                loginDto.Phone = UserDto.Phone;
                loginDto.Type = 2;
            }
            else
            {
                loginDto.Phone = "";
            }

            try
            {
                var response = await iiGameServerClient.WxLogin(loginDto);
                if (response != null)
                {
                    if (response.Code == 0 && response.Success)
                    {
                        var userDtoResponse = response.Data;
                        if (userDtoResponse != null)
                        {
                            UserDto = userDtoResponse;
                            if (!string.IsNullOrEmpty(UserDto.Token))
                            {
                                // Later server calls, including BindUserComputer below, rely on
                                // this token being set first.
                                iiGameServerClient.SetToken(UserDto.Token);
                            }

                            if (!string.IsNullOrEmpty(UserDto.Phone))
                            {
                                this.eventAggregator.Publish(new UserInfoEventMessage { UserDto = UserDto });
                                // Only the first network card reported is bound. With no cards the
                                // binding is skipped, but the window still closes.
                                var networkCardDtos = ComputerHelper.GetNetworkCardDtos();
                                if (networkCardDtos != null && networkCardDtos.Count > 0)
                                {
                                    var networkCardDto = networkCardDtos.First();
                                    await iiGameServerClient.BindUserComputer(UserDto.UserId, networkCardDto.MacAdress);
                                }

                                View.Dispatcher.Invoke(new Action(() =>
                                {
                                    this.RequestClose();
                                }));
                            }
                            else
                            {
                                // No phone on the account: on the UI thread, the window closes,
                                // the profile is published for the phone-binding screen, and the
                                // login dialog is shown modally.
                                View.Dispatcher.Invoke(new Action(() =>
                                {
                                    this.RequestClose();
                                    this.eventAggregator.Publish(new WebChatBingPhoneEventMessage { OAuthUser = OAuthUser });
                                    this.windowManager.ShowDialog(LoginViewModel);
                                }));
                            }


                        }
                    }
                    else
                    {
                        // A non-zero code or an unsuccessful reply closes the window. The server's
                        // message is shown afterwards, but only when it is not empty.
                        View.Dispatcher.Invoke(new Action(() =>
                        {
                            this.RequestClose();
                        }));

                        if (!string.IsNullOrEmpty(response.Message))
                        {
                            this.windowManager.ShowMessageBoxEx(response.Message, "");
                        }

                    }
                }
            }
            catch (Exception exception)
            {
                this.logger.Info(exception.ToString());
            }

        }

        /// <summary>
        /// Clearing OAuthUser here and in Close drops the profile of an abandoned sign-in.
        /// </summary>
        public void ESCKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                OAuthUser = null;
                this.RequestClose();
            }
        }

        public void Close()
        {
            OAuthUser = null;
            this.RequestClose();
        }

        /// <summary>
        /// On logout both the cached user and the profile are dropped, so WxLogin next reads the
        /// user from ConstConfig.UserDto again.
        /// </summary>
        public void Handle(LoginOutEventMessage message)
        {
            if (message != null && message.LoginOut)
            {
                UserDto = null;
                OAuthUser = null;
            }
        }
    }
}
