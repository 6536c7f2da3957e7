/*
 * Account pages named by the factory. LoginPageViewModel is the account tab: signed out it shows
 * LoginMainViewModel (the phone, WeChat and e-mail sign-in buttons behind the user agreement),
 * signed in it shows the user, lets the nickname and address be edited, binds a phone or WeChat,
 * opens the avatar picker (HeadPortraitsViewModel) and logs out. LoginEmailViewModel is the e-mail
 * sign-in dialog, which also opens registration and password reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Castle.Core.Logging;
using Newtonsoft.Json;
using dravoLia.Lite.EventMessages;
using dravoLia.Lite.Utils;
using dravoLia.Lite.ViewModels.MessageBox;
using Stylet;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Security;
using torveNex.Utils;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;

namespace dravoLia.Lite.ViewModels.Setting.Login
{
    public class LoginPageViewModel : Screen, IHandle<UserInfoEventMessage>, IHandle<HeadPortraitsEventMessage>
    {
        private readonly IWindowManager windowManager;
        private readonly IViewModelFactory viewModelFactory;
        private readonly IiGameServerClient iiGameServerClient;
        private readonly IEventAggregator eventAggregator;
        private readonly ILogger logger;
        /// <summary>
        /// Keeps the saved token: Load signs it in, and this instance's SaveConfig stores the token
        /// of each sign-in and clears it on log-out.
        /// </summary>
        private readonly LoginViewModel LoginViewModel;
        private WeChatLoginViewModel weChatLoginViewModel;
        private HeadPortraitsViewModel HeadPortraitsViewModel;
        private Timer Timer;
        /// <summary>
        /// Whether the pending edit is the nickname (true) or the address (false).
        /// </summary>
        private bool IsName;

        public LoginPageViewModel(IWindowManager windowManager, IViewModelFactory viewModelFactory, IiGameServerClient iiGameServerClient, IEventAggregator eventAggregator, ILoggerFactory logFactory)
        {
            eventAggregator.Subscribe(this);
            this.windowManager = windowManager;
            this.viewModelFactory = viewModelFactory;
            this.iiGameServerClient = iiGameServerClient;
            this.eventAggregator = eventAggregator;
            logger = logFactory.Create(GetType());
            Timer = new Timer(UserInfoChangeTimerCallback);
            LoginMainViewModel = viewModelFactory.CreateLoginMainViewModel();
            LoginViewModel = viewModelFactory.CreateLoginViewModel();
            LoginViewModel.Load();
        }

        public LoginMainViewModel LoginMainViewModel { get; }

        private int pageIndex;
        /// <summary>
        /// 0 signed out, 1 signed in
        /// </summary>
        public int PageIndex
        {
            get { return pageIndex; }
            set
            {
                if (pageIndex == value) return;
                pageIndex = value;
                OnPropertyChanged(nameof(PageIndex));
            }
        }

        private UserDto _UserDto;
        public UserDto UserDto
        {
            get { return _UserDto; }
            set
            {
                if (Equals(_UserDto, value)) return;
                _UserDto = value;
                OnPropertyChanged(nameof(UserDto));
            }
        }

        private string _NickName;
        public string NickName
        {
            get { return _NickName; }
            set
            {
                if (string.Equals(_NickName, value, StringComparison.Ordinal)) return;
                _NickName = value;
                OnPropertyChanged(nameof(NickName));
            }
        }

        private string _Address;
        public string Address
        {
            get { return _Address; }
            set
            {
                if (string.Equals(_Address, value, StringComparison.Ordinal)) return;
                _Address = value;
                OnPropertyChanged(nameof(Address));
            }
        }

        private string nickNameErr;
        public string NickNameErr
        {
            get { return nickNameErr; }
            set
            {
                if (string.Equals(nickNameErr, value, StringComparison.Ordinal)) return;
                nickNameErr = value;
                OnPropertyChanged(nameof(NickNameErr));
            }
        }

        private string addresseErr;
        public string AddresseErr
        {
            get { return addresseErr; }
            set
            {
                if (string.Equals(addresseErr, value, StringComparison.Ordinal)) return;
                addresseErr = value;
                OnPropertyChanged(nameof(AddresseErr));
            }
        }

        private string headImgUrl;
        /// <summary>
        /// 头像
        /// </summary>
        public string HeadImgUrl
        {
            get { return headImgUrl; }
            set
            {
                if (string.Equals(headImgUrl, value, StringComparison.Ordinal)) return;
                headImgUrl = value;
                OnPropertyChanged(nameof(HeadImgUrl));
            }
        }

        private bool isReadOnly = true;
        /// <summary>
        /// The phone box is editable only for a WeChat account without a phone, to bind one.
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                if (isReadOnly == value) return;
                isReadOnly = value;
                OnPropertyChanged(nameof(IsReadOnly));
            }
        }

        private bool isBingPhoneErr;
        public bool BingPhoneErr
        {
            get { return isBingPhoneErr; }
            set
            {
                if (isBingPhoneErr == value) return;
                isBingPhoneErr = value;
                OnPropertyChanged(nameof(BingPhoneErr));
            }
        }

        /// <summary>
        /// Puts back the stored nickname and address when the page is shown again.
        /// </summary>
        public void IsVisibleChanged()
        {
            NickNameErr = AddresseErr = "";
            if (UserDto != null)
            {
                NickName = UserDto.NickName;
                Address = UserDto.Address?.FirstOrDefault()?.Address;
            }
        }

        public void UserInfoChange()
        {
            if (UserDto == null || NickName == UserDto.NickName)
            {
                return;
            }
            NickNameErr = "";
            if (string.IsNullOrEmpty(NickName))
            {
                NickNameErr = Language.Login_BS0029;
                return;
            }
            if (NickName.Length > 21)
            {
                NickNameErr = Language.Login_BS0040;
                return;
            }
            IsName = true;
            Timer.Change(500, Timeout.Infinite);
        }

        public void UserInfoChange1()
        {
            if (UserDto == null)
            {
                return;
            }
            AddresseErr = "";
            if (string.IsNullOrEmpty(Address))
            {
                AddresseErr = Language.Login_BS0042;
                return;
            }
            if (Address.Length > 60)
            {
                AddresseErr = Language.Login_BS0041;
                return;
            }
            IsName = false;
            Timer.Change(500, Timeout.Infinite);
        }

        public void UserInfoKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                UserInfoChange();
            }
        }

        public void UserInfo1KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                UserInfoChange1();
            }
        }

        public void UserInfoChangeTimerCallback(object state)
        {
            Task.Run(EditUserInfoAsync);
        }

        /// <summary>
        /// Sends the user with the edited nickname or address; an e-mail account is sent without
        /// its phone.
        /// </summary>
        private async Task EditUserInfoAsync()
        {
            try
            {
                if (IsName)
                {
                    UserDto.NickName = NickName;
                }
                else
                {
                    var address = UserDto.Address?.FirstOrDefault() ?? new UserAddressDto();
                    address.Address = Address;
                    UserDto.Address = new List<UserAddressDto> { address };
                }
                UserDto edited = UserDto;
                if (UserDto.LoginWay == "邮箱")
                {
                    edited = JsonConvert.DeserializeObject<EitUserDto>(JsonConvert.SerializeObject(UserDto));
                    edited.Phone = "";
                }
                var response = await iiGameServerClient.EditUserInfoAsync(edited);
                if (response != null && response.Code == 0 && response.Success && response.Data != null)
                {
                    UserDto = ConstConfig.UserDto = response.Data;
                    NickName = UserDto.NickName;
                    Address = UserDto.Address?.FirstOrDefault()?.Address;
                    eventAggregator.Publish(new EditUserInfoEventMessage { UserDto = UserDto });
                    Tip(IsName ? Language.Login_BS0038 : Language.Login_BS0039);
                }
                else if (!string.IsNullOrEmpty(response?.Message))
                {
                    Tip(response.Message);
                }
            }
            catch (Exception e)
            {
                logger.Info(e.ToString());
            }
        }

        /// <summary>
        /// 微信账号绑定手机
        /// </summary>
        public async void WxBindPhone()
        {
            BingPhoneErr = false;
            try
            {
                var response = await iiGameServerClient.WxBindPhone(UserDto.UserId, UserDto.Phone);
                if (response != null && response.Code == 0 && response.Success && response.Data != null)
                {
                    UserDto = ConstConfig.UserDto = response.Data;
                    IsReadOnly = !(UserDto.IsWxBind && string.IsNullOrEmpty(UserDto.Phone));
                }
                else if (response?.Message == "10009")
                {
                    BingPhoneErr = true;
                }
            }
            catch (Exception e)
            {
                logger.Info(e.ToString());
            }
        }

        /// <summary>
        /// 绑定微信; an e-mail account cannot bind one.
        /// </summary>
        public void BindWeChat()
        {
            if (!string.IsNullOrEmpty(ConstConfig.UserDto?.UserAccount))
            {
                Tip(Language.Login_BS0071);
                return;
            }
            if (weChatLoginViewModel == null)
            {
                weChatLoginViewModel = viewModelFactory.CreateWeChatLoginViewModel();
            }
            weChatLoginViewModel.Title = Language.Login_BS0037;
            windowManager.ShowDialog(weChatLoginViewModel);
        }

        public void ShowHeadPortraits()
        {
            if (HeadPortraitsViewModel == null)
            {
                HeadPortraitsViewModel = viewModelFactory.CreateHeadPortraitsViewModel();
            }
            windowManager.ShowDialog(HeadPortraitsViewModel);
        }

        public void LogOut()
        {
            Task.Run(LogOutAction);
        }

        /// <summary>
        /// Tells the server, then forgets the user and the token and announces the log-out, which
        /// empties the saved token.
        /// </summary>
        private async Task LogOutAction()
        {
            if (UserDto == null)
            {
                return;
            }
            try
            {
                await iiGameServerClient.LogOut(UserDto.UserId);
            }
            catch (Exception e)
            {
                logger.Info(e.ToString());
                return;
            }
            PageIndex = 0;
            UserDto = null;
            ConstConfig.UserDto = null;
            HeadImgUrl = null;
            iiGameServerClient.SetToken("");
            eventAggregator.Publish(new LoginOutEventMessage { LoginOut = true });
        }

        public void Handle(UserInfoEventMessage message)
        {
            if (message?.UserDto == null)
            {
                return;
            }
            PageIndex = 1;
            UserDto = ConstConfig.UserDto = message.UserDto;
            NickName = UserDto.NickName;
            Address = UserDto.Address?.FirstOrDefault()?.Address;
            HeadImgUrl = UserDto.HeadImgUrl;
            IsReadOnly = !(UserDto.IsWxBind && string.IsNullOrEmpty(UserDto.Phone));
            LoginViewModel.SaveConfig();
        }

        public void Handle(HeadPortraitsEventMessage message)
        {
            if (message != null)
            {
                HeadImgUrl = message.HeadImgUrl;
            }
        }

        private void Tip(string text) => windowManager.ShowMessageBoxEx(text);
    }

    /// <summary>
    /// Signed-out account page: each sign-in first needs the user agreement signed (ProtocoConfig).
    /// </summary>
    public class LoginMainViewModel : Screen, IHandle<ProtocoEventMessage>, IHandle<LanguageChangedEventMessage>
    {
        private readonly LoginViewModel LoginViewModel;
        private readonly WeChatLoginViewModel WeChatLoginViewModel;
        private readonly LoginEmailViewModel LoginEmailViewModel;
        private readonly IViewModelFactory viewModelFactory;
        private readonly IWindowManager windowManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IConfigManager<ProtocoConfig> configManager;
        private readonly ILanguageManager languageManager;
        private ProtocolViewModel ProtocolViewModel;

        public LoginMainViewModel(IViewModelFactory viewModelFactory, IWindowManager windowManager, IConfigManager<ProtocoConfig> configManager, IEventAggregator eventAggregator, ILanguageManager languageManager)
        {
            eventAggregator.Subscribe(this);
            this.eventAggregator = eventAggregator;
            this.windowManager = windowManager;
            this.viewModelFactory = viewModelFactory;
            this.configManager = configManager;
            this.languageManager = languageManager;
            LoginViewModel = viewModelFactory.CreateLoginViewModel();
            WeChatLoginViewModel = viewModelFactory.CreateWeChatLoginViewModel();
            LoginEmailViewModel = viewModelFactory.CreateLoginEmailViewModel();
            IsSign = configManager.Config.IsSign;
            IsChinese = languageManager.CurrentLanguage == "zh-CN";
        }

        private bool isChinese;
        /// <summary>
        /// WeChat sign-in is offered in Chinese only.
        /// </summary>
        public bool IsChinese
        {
            get { return isChinese; }
            set
            {
                if (isChinese == value) return;
                isChinese = value;
                NotifyOfPropertyChange(nameof(IsChinese));
            }
        }

        private bool isSign;
        /// <summary>
        /// 增值服务协议
        /// </summary>
        public bool IsSign
        {
            get { return isSign; }
            set
            {
                if (isSign == value) return;
                isSign = value;
                NotifyOfPropertyChange(nameof(IsSign));
            }
        }

        public void LoginPhone()
        {
            if (!IsSign)
            {
                ShowProtocol();
                return;
            }
            LoginViewModel.Phone = "";
            LoginViewModel.Code = "";
            LoginViewModel.Title = Language.Login_BS0031;
            windowManager.ShowDialog(LoginViewModel);
        }

        public void LoginWeChat()
        {
            if (!IsSign)
            {
                ShowProtocol();
                return;
            }
            WeChatLoginViewModel.Title = Language.Login_BS0031;
            windowManager.ShowDialog(WeChatLoginViewModel);
        }

        public void LoginEmail()
        {
            if (!IsSign)
            {
                ShowProtocol();
                return;
            }
            LoginEmailViewModel.Email = "";
            LoginEmailViewModel.Password = "";
            windowManager.ShowDialog(LoginEmailViewModel);
        }

        public void ShowProtocol()
        {
            if (ProtocolViewModel == null)
            {
                ProtocolViewModel = viewModelFactory.CreateProtocolViewModel();
            }
            windowManager.ShowDialog(ProtocolViewModel);
            IsSign = ProtocolViewModel.IsSign;
            SignCheck();
        }

        public void SignCheck()
        {
            configManager.Config.IsSign = IsSign;
            configManager.SaveConfig();
            eventAggregator.Publish(new ProtocoEventMessage { IsSign = IsSign });
        }

        public void Handle(ProtocoEventMessage message)
        {
            IsSign = message.IsSign;
        }

        public void Handle(LanguageChangedEventMessage message)
        {
            IsChinese = languageManager.CurrentLanguage == "zh-CN";
        }
    }

    /// <summary>
    /// Avatar picker: an avatar from the server's library, or an image file under 3 MB uploaded
    /// as the avatar.
    /// </summary>
    public class HeadPortraitsViewModel : Screen
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IiGameServerClient iiGameServerClient;
        private readonly IWindowManager windowManager;
        /// <summary>
        /// Set when HeadImgUrl holds a local file to upload rather than a library address.
        /// </summary>
        private bool IsUploadFile;

        public HeadPortraitsViewModel(IiGameServerClient iiGameServerClient, IEventAggregator eventAggregator, IWindowManager windowManager)
        {
            this.eventAggregator = eventAggregator;
            this.iiGameServerClient = iiGameServerClient;
            this.windowManager = windowManager;
        }

        private string headImgUrl;
        public string HeadImgUrl
        {
            get => headImgUrl;
            set
            {
                if (string.Equals(headImgUrl, value, StringComparison.Ordinal)) return;
                headImgUrl = value;
                OnPropertyChanged(nameof(HeadImgUrl));
            }
        }

        private UserAvatarLibraryDto[] userAvatarLibraryDtos;
        public UserAvatarLibraryDto[] UserAvatarLibraryDtos
        {
            get => userAvatarLibraryDtos;
            set
            {
                if (Equals(userAvatarLibraryDtos, value)) return;
                userAvatarLibraryDtos = value;
                OnPropertyChanged(nameof(UserAvatarLibraryDtos));
            }
        }

        private UserAvatarLibraryDto selectedUserAvatarLibraryDto;
        public UserAvatarLibraryDto SelectedUserAvatarLibraryDto
        {
            get => selectedUserAvatarLibraryDto;
            set
            {
                if (Equals(selectedUserAvatarLibraryDto, value)) return;
                selectedUserAvatarLibraryDto = value;
                OnPropertyChanged(nameof(SelectedUserAvatarLibraryDto));
            }
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            IsUploadFile = false;
            HeadImgUrl = ConstConfig.UserDto?.HeadImgUrl;
            Task.Run(GetUserAvatarLibrary);
        }

        private async Task GetUserAvatarLibrary()
        {
            if (ConstConfig.UserDto == null)
            {
                return;
            }
            var result = await iiGameServerClient.GetUserAvatarLibrary(ConstConfig.UserDto.UserId);
            if (result?.Data != null)
            {
                UserAvatarLibraryDtos = result.Data.Where(x => x.Type == "头像").ToArray();
            }
        }

        public void SelectionChanged()
        {
            if (SelectedUserAvatarLibraryDto != null)
            {
                IsUploadFile = false;
                HeadImgUrl = SelectedUserAvatarLibraryDto.HeadImg;
            }
        }

        public void SelectImage()
        {
            var dlg = new System.Windows.Forms.OpenFileDialog
            {
                Title = Language.Login_BS0047,
                Filter = "Image|*.jpg;*.png;*.jpeg"
            };
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (new FileInfo(dlg.FileName).Length > 3145728)
                {
                    Tip(Language.Login_BS0048);
                    return;
                }
                HeadImgUrl = dlg.FileName;
                IsUploadFile = true;
            }
        }

        public void Save()
        {
            Task.Run(EditUserInfoAsync);
        }

        /// <summary>
        /// Uploads the chosen file, or sets the chosen library avatar, then announces the new
        /// avatar and closes.
        /// </summary>
        private async Task EditUserInfoAsync()
        {
            if (string.IsNullOrEmpty(HeadImgUrl) || ConstConfig.UserDto == null)
            {
                return;
            }
            if (!IsUploadFile && HeadImgUrl == ConstConfig.UserDto.HeadImgUrl)
            {
                Execute.OnUIThread(() => RequestClose());
                return;
            }
            var result = IsUploadFile
                ? await iiGameServerClient.UploadAvatar(HeadImgUrl, ConstConfig.UserDto.UserId)
                : await iiGameServerClient.UpdateUserAvatar(ConstConfig.UserDto.UserId, HeadImgUrl);
            if (result == null)
            {
                return;
            }
            if (result.Code != 0)
            {
                if (!string.IsNullOrEmpty(result.Message))
                {
                    Tip(result.Message);
                }
                return;
            }
            if (IsUploadFile)
            {
                if (string.IsNullOrEmpty(result.Data))
                {
                    return;
                }
                HeadImgUrl = result.Data;
                IsUploadFile = false;
            }
            ConstConfig.UserDto.HeadImgUrl = HeadImgUrl;
            Execute.OnUIThreadSync(() =>
            {
                eventAggregator.Publish(new HeadPortraitsEventMessage { HeadImgUrl = HeadImgUrl });
                RequestClose();
            });
        }

        public void Close()
        {
            RequestClose();
        }

        private void Tip(string text) => windowManager.ShowMessageBoxEx(text);
    }

    public class LoginEmailViewModel : Screen, IHandle<LoginOutEventMessage>
    {
        private readonly IiGameServerClient iiGameServerClient;
        private readonly IEventAggregator eventAggregator;
        private readonly IWindowManager windowManager;
        private readonly IViewModelFactory viewModelFactory;
        private RegisterEmailViewModel RegisterEmailViewModel;
        private string emailErr;
        private string passwordErr;
        private string email = "";
        private string password = "";

        public LoginEmailViewModel(IiGameServerClient iiGameServerClient, IEventAggregator eventAggregator, IWindowManager windowManager, IViewModelFactory viewModelFactory)
        {
            eventAggregator.Subscribe(this);
            this.windowManager = windowManager;
            this.iiGameServerClient = iiGameServerClient;
            this.eventAggregator = eventAggregator;
            this.viewModelFactory = viewModelFactory;
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            EmailErr = PasswordErr = "";
        }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string Email
        {
            get => email;
            set
            {
                if (string.Equals(email, value, StringComparison.Ordinal)) return;
                email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public string EmailErr
        {
            get { return emailErr; }
            set
            {
                if (string.Equals(emailErr, value, StringComparison.Ordinal)) return;
                emailErr = value;
                OnPropertyChanged(nameof(EmailErr));
            }
        }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get { return password; }
            set
            {
                if (string.Equals(password, value, StringComparison.Ordinal)) return;
                password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        public string PasswordErr
        {
            get { return passwordErr; }
            set
            {
                if (string.Equals(passwordErr, value, StringComparison.Ordinal)) return;
                passwordErr = value;
                OnPropertyChanged(nameof(PasswordErr));
            }
        }

        public void PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            Password = ((System.Windows.Controls.PasswordBox)sender).Password;
        }

        /// <summary>
        /// 登录: checks the input, signs in with the hashed password, binds this PC and closes.
        /// </summary>
        public async void Login()
        {
            EmailErr = PasswordErr = "";
            if (string.IsNullOrEmpty(Email))
            {
                EmailErr = Language.Login_BS0057;
                return;
            }
            if (!VerifyHelper.IsEmail(Email))
            {
                EmailErr = Language.Login_BS0058;
                return;
            }
            if (string.IsNullOrEmpty(Password))
            {
                PasswordErr = Language.Login_BS0060;
                return;
            }
            if (Password.Trim().Length < 6 || Password.Trim().Length > 13)
            {
                PasswordErr = Language.Login_BS0061;
                return;
            }
            var result = await iiGameServerClient.EmailLogin(new EmailUserLoginDto
            {
                Email = Email,
                Password = DEncrypt.Encrypt(Md5Helper.GetMD5_32(Password)),
                LoginType = 1,
            });
            if (result == null)
            {
                return;
            }
            if (result.Success && result.Code == 0 && result.Data != null)
            {
                UserDto userDto = result.Data;
                if (!string.IsNullOrEmpty(userDto.Token))
                {
                    iiGameServerClient.SetToken(userDto.Token);
                }
                eventAggregator.Publish(new UserInfoEventMessage { UserDto = userDto });
                var networkCardDtos = ComputerHelper.GetNetworkCardDtos();
                if (networkCardDtos != null && networkCardDtos.Count > 0)
                {
                    await iiGameServerClient.BindUserComputer(userDto.UserId, networkCardDtos.First().MacAdress);
                }
                Execute.OnUIThread(() => RequestClose());
            }
            else if (result.Code == 10022)
            {
                Tip(Language.Login_BS0062);
            }
            else if (result.Code == 10018)
            {
                Tip(Language.Login_BS0063);
            }
            else if (!string.IsNullOrEmpty(result.Message))
            {
                Tip(result.Message);
            }
        }

        public void Register()
        {
            OpenRegister(1, Language.Login_BS0055);
        }

        /// <summary>
        /// 忘记密码
        /// </summary>
        public void ForgetPassword()
        {
            OpenRegister(2, Language.Login_BS0064);
        }

        private void OpenRegister(int emailType, string title)
        {
            if (RegisterEmailViewModel == null)
            {
                RegisterEmailViewModel = viewModelFactory.CreateRegisterEmailViewModel();
            }
            RequestClose();
            RegisterEmailViewModel.Title = title;
            RegisterEmailViewModel.EmailType = emailType;
            windowManager.ShowDialog(RegisterEmailViewModel);
        }

        public void Close()
        {
            RequestClose();
        }

        public void ESCKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                RequestClose();
            }
        }

        public void Handle(LoginOutEventMessage message)
        {
            if (message != null && message.LoginOut)
            {
                Email = "";
                Password = "";
            }
        }

        private void Tip(string text) => windowManager.ShowMessageBoxEx(text);
    }
}
