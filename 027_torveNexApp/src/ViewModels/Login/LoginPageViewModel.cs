/*
 * Drives the login page: it opens the phone, WeChat and email sign-in dialogs, manages the
 * signed-in user's profile, and edits the nickname and address. Sign-in dialogs open only once the
 * protocol flag IsSign is set; that flag is persisted through the ProtocoConfig manager and
 * broadcast as a ProtocoEventMessage. When a UserInfoEventMessage arrives, the user is stored both
 * here and in the static ConstConfig.UserDto. LoginSucces then loads the province list, restores
 * the province/city/area cascade, starts a token refresh timer and sets the avatar frame, and a
 * local HttpServiceHelper is started to answer requests with an auth login token. Nickname and
 * address edits are validated, debounced by one shared one-shot timer and sent by
 * EditUserInfoAsync, which republishes the saved user. OnViewLoaded must run first, because it
 * sets Init and creates the child dialog models that the login methods and the message handler
 * use.
 */
using Castle.Core.Logging;
using EasyPipes;
using torveNex.App.BindingModels;
using torveNex.App.Common;
using torveNex.App.EventMessages;
using torveNex.App.Views.Login;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts;
using torveNex.DB;
using torveNex.Utils;
using torveNex.Web.nordeTiaServer;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using Newtonsoft.Json;
using Panuon.UI.Silver;
using Panuon.UI.Silver.Core;
using QRCoder;
using Stylet;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using static System.Net.Mime.MediaTypeNames;
using User = torveNex.Web.nordeTiaServer.User;

namespace torveNex.App.ViewModels.Login
{
    /// <summary>
    /// Receives six message types through the Stylet event aggregator; the constructor subscribes,
    /// so handlers can be called as soon as any of these messages is published.
    /// </summary>
    public class LoginPageViewModel : Screen,
                                      IHandle<UserInfoEventMessage>,
                                      IHandle<LanguageHandover>,
                                      IHandle<ProtocoEventMessage>,
                                      IHandle<HeadPortraitsEventMessage>,
                                      IHandle<AvatarFrameEventMessage>,
                                      IHandle<UpdateUserInfoEventMessage>

    {
        /// <summary>
        /// Phone-login dialog model, created on the first OnViewLoaded; until then it is null,
        /// which LoginPhone and Handle(UserInfoEventMessage) both dereference.
        /// </summary>
        private LoginViewModel LoginViewModel = null;

        /// <summary>
        /// Reused WeChat dialog model, created with the other dialog models on the first view load;
        /// LoginWeChat only changes its title before showing it.
        /// </summary>
        private WeChatLoginViewModel weChatLoginViewModel;

        private LoginEmailViewModel LoginEmailViewModel = null;

        private readonly IWindowManager windowManager;

        private readonly IViewModelFactory viewModelFactory;

        private readonly IiGameServerClient iiGameServerClient;

        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Holds ProtocoConfig, whose IsSign value is read by InitConfig and written back by
        /// SaveConfig.
        /// </summary>
        IConfigManager<ProtocoConfig> configManager;

        /// <summary>
        /// Holds OtherConfig; IsContainsBLG resets its IsBLG flag to false and sets it to true
        /// after a successful avatar-frame unlock, saving it each time.
        /// </summary>
        IConfigManager<OtherConfig> OtherConfigManager;

        private readonly ILanguageManager languageManager;

        private readonly ILogger logger;

        /// <summary>
        /// Created lazily by ShowHeadPortraits and reused for every later dialog.
        /// </summary>
        private HeadPortraitsViewModel HeadPortraitsViewModel;

        private bool isChinese;

        /// <summary>
        /// True only when the language manager reports exactly "zh-CN"; recomputed on each view
        /// load and on every LanguageHandover message.
        /// </summary>
        public bool IsChinese
        {
            get { return isChinese; }
            set
            {
                if (isChinese != value)
                {
                    isChinese = value;
                    OnPropertyChanged(nameof(IsChinese));
                }
            }
        }

        /// <summary>
        /// Created once, the first time Handle(UserInfoEventMessage) runs while ConstConfig.UserDto
        /// is set; its RequestHandler is answered by HttpServiceHelper_RequestHandler.
        /// </summary>
        private HttpServiceHelper? HttpServiceHelper = null;

        /// <summary>
        /// Set on the first OnViewLoaded; InitConfig, SaveConfig, UserInfoChange and
        /// UserInfoChange1 do nothing while it is false.
        /// </summary>
        private bool Init;

        public LoginPageViewModel(
            IWindowManager windowManager,
            IViewModelFactory viewModelFactory,
            IiGameServerClient iiGameServerClient,
            IEventAggregator eventAggregator,
            ILoggerFactory logFactory,
            ILanguageManager languageManager,
            IConfigManager<ProtocoConfig> configManager,
            IConfigManager<OtherConfig> OtherConfigManager)
        {
            // Subscribing registers this instance for all six IHandle interfaces it implements.
            eventAggregator.Subscribe(this);

            this.windowManager = windowManager;
            this.viewModelFactory = viewModelFactory;
            this.iiGameServerClient = iiGameServerClient;
            this.eventAggregator = eventAggregator;

            this.languageManager = languageManager;

            this.configManager = configManager;

            this.OtherConfigManager = OtherConfigManager;

            // The logger is named after the runtime type, so log lines come from this view model's
            // class.
            logger = logFactory.Create(GetType());
        }

        /// <summary>
        /// Runs on every view load; the guarded block runs once, while the language flag and the
        /// server refresh of the user repeat on each load.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            if (!Init)
            {
                // Init must be set before InitConfig, because InitConfig copies the stored IsSign
                // only when Init is already true.
                Init = true;

                InitConfig();

                LoginViewModel = viewModelFactory.CreateLoginViewModel();

                weChatLoginViewModel = viewModelFactory.CreateWeChatLoginViewModel();

                LoginEmailViewModel = viewModelFactory.CreateLoginEmailViewModel();

                LoginViewModel.Load();
            }

            IsChinese = languageManager.CurrentLanguage == "zh-CN";

            // When a user is already signed in, for example on returning to this page, the profile
            // is reloaded from the server.
            if (ConstConfig.UserDto != null)
            {
                GetUserInfo();
            }
        }

        /// <summary>
        /// Answers the local HTTP helper; the json argument is not read. With no signed-in user it
        /// returns Code 10006. Otherwise it requests an auth token: on success it returns Code 0
        /// with the token, head image URL and nickname, and on failure Code 10004 with Message set
        /// to whatever text UserAuthLogin returned in its Token slot.
        /// </summary>
        private async Task<string> HttpServiceHelper_RequestHandler(string json)
        {
            string str = "";
            if (ConstConfig.UserDto == null)
            {
                ResponseInfo<string> responseInfo = new ResponseInfo<string>
                {
                    Code = 10006,
                    Success = false,
                    Message = ""
                };
                str = JsonConvert.SerializeObject(responseInfo);

                return str;
            }

            str = "";
            // UserAuthLogin reads the instance UserDto, not ConstConfig.UserDto, for the user id.
            var AssUser = await UserAuthLogin();
            if(AssUser.isSuccess)
            {
                User.UserAuthLoginOut UserAuthLoginOut = new User.UserAuthLoginOut
                {
                    AuthLoginToken = AssUser.Token,
                    HeadImgUrl = ConstConfig.UserDto.HeadImgUrl,
                    NickName = ConstConfig.UserDto.NickName
                };

                ResponseInfo<User.UserAuthLoginOut> responseInfo = new ResponseInfo<User.UserAuthLoginOut>
                {
                    Code = 0,
                    Success = true,
                    Message = "",
                    Data = UserAuthLoginOut
                };
                str = JsonConvert.SerializeObject(responseInfo);
            }
            else
            {
                ResponseInfo<User.UserAuthLoginOut> responseInfo = new ResponseInfo<User.UserAuthLoginOut>
                {
                    Code = 10004,
                    Success = false,
                    Message = AssUser.Token
                };
                str = JsonConvert.SerializeObject(responseInfo);
            }
            return str;
        }

        /// <summary>
        /// Returns (true, token) only when the response has Code 0, Success true and non-null Data.
        /// Example: Code 0, Success true, Data null gives (false, ""). A non-zero code gives
        /// (false, response.Message), and a null response gives (false, ""). Exceptions from the
        /// client call are not caught here and reach the awaiting caller.
        /// </summary>
        public async Task<(bool isSuccess,string Token)> UserAuthLogin()
        {
            string message = "";
            // Clears the phone-binding error flag before every token request.
            BingPhoneErr = false;
            var response = await iiGameServerClient.UserAuthLogin(UserDto.UserId);
            if (response != null)
            {
                if (response.Code == 0 && response.Success)
                {
                    if (response.Data != null)
                    {
                        var Data = response.Data;
                        message = Data.AuthLoginToken;
                        return (true,message);
                    }
                    return (false, message); 
                }
                else
                {
                    message = response.Message;
                    return (false, message);
                }
            }
            return (false,message);
        }


        /// <summary>
        /// Copies the persisted protocol flag into IsSign; it must be called after Init is set, or
        /// it does nothing.
        /// </summary>
        private void InitConfig()
        {
            if (Init)
            {
                IsSign = configManager.Config.IsSign;
            }
        }

        /// <summary>
        /// Writes IsSign into ProtocoConfig and saves it; it is a no-op before the first view load.
        /// </summary>
        public void SaveConfig()
        {
            if (Init)
            {
                configManager.Config.IsSign = IsSign;
                configManager.SaveConfig();
            }
        }
        /// <summary>
        /// Discards uncommitted edits: both error texts and IsUpdate are cleared, and NickName and
        /// Address are reloaded from the stored user and address objects, when those exist.
        /// </summary>
        public void IsVisibleChanged()
        {
            NickNameErr = "";

            IsUpdate = false;

            if (ConstConfig.UserDto != null)
            {
                NickName = ConstConfig.UserDto.NickName;
            }

            AddresseErr = "";

            if (UserAddressDto != null)
            {
                Address = UserAddressDto.Address;
            }
        }

        /// <summary>
        /// The protocol must be accepted first. If it is not, the protocol dialog is shown and the
        /// method returns even when the user accepts there, so a second click is needed to reach
        /// the login dialog.
        /// </summary>
        public void LoginPhone()
        {
            if (!IsSign)
            {
                 ShowProtocol();
                return;
            }

            // The dialog model is reused across attempts, so the input, loading state and OAuth
            // user left from the previous attempt are cleared before showing it.
            LoginViewModel.Phone = "";
            LoginViewModel.Code = "";
            LoginViewModel.Loading = false;
            LoginViewModel.OAuthUser = null;
            LoginViewModel.Title = Language.Login_BS0031;
            windowManager.ShowDialog(LoginViewModel);
        }


        /// <summary>
        /// With nobody signed in, this behaves like the other logins and is gated on IsSign. With a
        /// user signed in, the gate is skipped and the dialog opens under a different title;
        /// BindWeChat takes this path.
        /// </summary>
        public void LoginWeChat()
        {
            if (UserDto == null)
            {
                if (!IsSign)
                {
                    ShowProtocol();
                    return;
                }
                weChatLoginViewModel.Title = Language.Login_BS0031;
            }
            else
            {
                weChatLoginViewModel.Title = Language.Login_BS0037;
            }

            windowManager.ShowDialog(weChatLoginViewModel);
        }

        /// <summary>
        /// The same protocol gate as LoginPhone applies; the email and password left from a
        /// previous attempt are cleared before the modal dialog opens.
        /// </summary>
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

        /// <summary>
        /// Editable nickname text bound to the page; it differs from UserDto.NickName until
        /// UserInfoChange copies it across.
        /// </summary>
        public string NickName
        {
            get { return _NickName; }
            set
            {
                if (string.Equals(_NickName, value))
                {
                    return;
                }
                _NickName = value;
                OnPropertyChanged(nameof(NickName));
            }
        }
        /// <summary>
        /// Editable address text; UserInfoChange1 commits it into UserAddressDto.Address.
        /// </summary>
        public string Address
        {
            get { return _Address; }
            set
            {
                if (string.Equals(_Address, value))
                {
                    return;
                }
                _Address = value;
                OnPropertyChanged(nameof(Address));
            }
        }

        /// <summary>
        /// The page's copy of the signed-in user. Because the setter returns early when Equals
        /// reports the values equal, the handlers below set it to null and then back to
        /// ConstConfig.UserDto to force a change notification.
        /// </summary>
        public UserDto? UserDto
        {
            get { return _UserDto; }
            set
            {
                if (Equals(_UserDto, value))
                {
                    return;
                }
                _UserDto = value;
                OnPropertyChanged(nameof(UserDto));
            }
        }

        /// <summary>
        /// The user's first address entry, or a new empty entry built by LoginSucces when the user
        /// has none. The cascade methods write into it without a null check, so it must exist
        /// before they run.
        /// </summary>
        public UserAddressDto? UserAddressDto
        {
            get { return _UserAddressDto; }
            set
            {
                if (Equals(_UserAddressDto, value))
                {
                    return;
                }
                _UserAddressDto = value;
                OnPropertyChanged(nameof(UserAddressDto));
            }
        }

        private int pageIndex;
        /// <summary>
        /// Set to 1 when a user arrives through UserInfoEventMessage and to 0 on logout.
        /// </summary>
        public int PageIndex
        {
            get { return pageIndex; }
            set
            {
                if (pageIndex != value)
                {
                    pageIndex = value;
                    OnPropertyChanged(nameof(PageIndex));
                }
            }
        }

        /// <summary>
        /// Loaded once per login by LoginSucces. While it is non-null, LoginSucces returns right
        /// after its first checks, so repeated UserInfoEventMessages do not reload the address
        /// cascade.
        /// </summary>
        public ProvinceDto[]? ProvinceDtos
        {
            get { return provinceDtos; }
            set
            {
                if (Equals(provinceDtos, value))
                {
                    return;
                }
                provinceDtos = value;

                OnPropertyChanged(nameof(ProvinceDtos));
            }
        }

        /// <summary>
        /// Selected province; SelectProvinceDtoChange copies its name into the address and loads
        /// its cities.
        /// </summary>
        public ProvinceDto? SelectProvinceDto
        {
            get { return selectProvinceDto; }
            set
            {
                if (Equals(selectProvinceDto, value))
                {
                    return;
                }
                selectProvinceDto = value;
                OnPropertyChanged(nameof(SelectProvinceDto));
            }
        }

        /// <summary>
        /// Cities of the selected province; GetCitysAsync replaces the list and clears the area
        /// level below it.
        /// </summary>
        public CityDto[]? CityDtos
        {
            get { return cityDtos; }
            set
            {
                if (Equals(cityDtos, value))
                {
                    return;
                }
                cityDtos = value;

                OnPropertyChanged(nameof(CityDtos));
            }
        }
        public CityDto? SelectCityDto
        {
            get { return selectCityDto; }
            set
            {
                if (Equals(selectCityDto, value))
                {
                    return;
                }
                selectCityDto = value;
                OnPropertyChanged(nameof(SelectCityDto));
            }
        }
        /// <summary>
        /// Areas of the selected city; each new city list sets this back to null.
        /// </summary>
        public AreaDto[]? AreaDtos
        {
            get { return areaDtos; }
            set
            {
                if (Equals(areaDtos, value))
                {
                    return;
                }
                areaDtos = value;

                OnPropertyChanged(nameof(AreaDtos));
            }
        }

        public AreaDto? SelectAreaDto
        {
            get { return selectAreaDto; }
            set
            {
                if (Equals(selectAreaDto, value))
                {
                    return;
                }
                selectAreaDto = value;
                OnPropertyChanged(nameof(SelectAreaDto));
            }
        }

        /// <summary>
        /// Writes the province name into the address, then fetches cities on a thread-pool task so
        /// the caller is not blocked.
        /// </summary>
        public void SelectProvinceDtoChange()
        {
            if (SelectProvinceDto != null)
            {
                UserAddressDto.Province = SelectProvinceDto.Name;
                Task.Run(() =>
                {
                    GetCitysAsync();
                });
            }
           
        }

        /// <summary>
        /// Async void, so every error must be caught here; failures are logged at Info level only.
        /// A non-null city list replaces CityDtos and clears the area list, the area selection and
        /// the city and area text, so no value from the previous province remains. A null result
        /// changes nothing.
        /// </summary>
        private async void GetCitysAsync()
        {
            try
            {
                CityDto[] cityDtos = await iiGameServerClient.GetCitysAsync(SelectProvinceDto.Code);

                if (cityDtos != null)
                {
                    CityDtos = cityDtos;
                    AreaDtos = null;
                    SelectAreaDto = null;

                    UserAddressDto.City = "";
                    UserAddressDto.Area = "";
                }
            }
            catch (Exception v)
            {
                logger.Info(v.ToString());
            }
        }

        /// <summary>
        /// Both selections are required because the area request takes the province code and the
        /// city code together.
        /// </summary>
        public void SelectCityDtoChange()
        {
            if (SelectProvinceDto != null && SelectCityDto != null)
            {
                UserAddressDto.City = SelectCityDto.Name;
                Task.Run(() =>
                {
                    GetAreasAsync();
                });
            }
        }

        /// <summary>
        /// Same pattern as GetCitysAsync one level down: a non-null result replaces the areas and
        /// clears the area selection and area text; errors are logged.
        /// </summary>
        private async void GetAreasAsync()
        {
            try
            {
                AreaDto[] areaDtos = await iiGameServerClient.GetAreasAsync(SelectProvinceDto.Code, SelectCityDto.Code);

                if (areaDtos != null)
                {
                    AreaDtos = areaDtos;
                    SelectAreaDto = null;

                    UserAddressDto.Area = "";
                }
            }
            catch (Exception v)
            {
                logger.Info(v.ToString());
            }
        }

        /// <summary>
        /// Only the area name is written into the address; it reaches the server with the next edit
        /// that EditUserInfoAsync sends.
        /// </summary>
        public void SelectAreaDtoChange()
        {
            if (SelectAreaDto != null)
            {
                UserAddressDto.Area = SelectAreaDto.Name;
            }
        }

        /// <summary>
        /// Set true when nickname validation fails, and UserInfoChange returns at once while it is
        /// true. It is cleared by IsVisibleChanged, by UserInfoKeyDown before it retries, and by a
        /// successful nickname save.
        /// </summary>
        public bool IsUpdate
        {
            get { return isUpdate; }
            set
            {
                if (isUpdate != value)
                {
                    isUpdate = value;
                    OnPropertyChanged(nameof(IsUpdate));
                }
            }
        }
        /// <summary>
        /// One-shot System.Threading.Timer shared by the nickname and address edits. Change(500,
        /// -1) restarts a single 500 ms countdown with no repeat, so two edits within 500 ms
        /// produce one callback, which runs on a thread-pool thread.
        /// </summary>
        private Timer Timer;
        /// <summary>
        /// Checks run in this order: pending error, Init, unchanged name, empty name, length over
        /// 12. Example: a 13-character name sets the length error and IsUpdate, so nothing is sent.
        /// A valid name is written into UserDto.NickName, IsName is set, and the timer is armed.
        /// </summary>
        public void UserInfoChange()
        {
            if (IsUpdate)
            {
                return;
            }

            if (Timer == null)
            {
                Timer = new Timer(UserInfoChangeTimerCallback);
            }
            if (!Init)
            {
                return;
            }

            if (NickName == UserDto.NickName)
            {
                return;
            }

            if (string.IsNullOrEmpty(NickName))
            {
                NickNameErr = Language.Login_BS0029;
                IsUpdate = true;
                return;
            }

            if (NickName.Length > 12)
            {
                NickNameErr = Language.Login_BS0040;
                IsUpdate = true;
                return;
            }

            UserDto.NickName = NickName;

            IsName = true;

            Timer.Change(500, -1);


        }
        /// <summary>
        /// Address counterpart of UserInfoChange. An empty address is allowed, and text over 60
        /// characters sets the address error. There is no unchanged-value check, so each call that
        /// passes validation arms the timer.
        /// </summary>
        public void UserInfoChange1()
        {
            if (Timer == null)
            {
                Timer = new Timer(UserInfoChangeTimerCallback);
            }

            if (!Init)
            {
                return;
            }

            if (!string.IsNullOrEmpty(Address) && Address.Length > 60)
            {
                AddresseErr = Language.Login_BS0041;
                return;
            }
            UserAddressDto.Address = Address;

            // IsName false makes EditUserInfoAsync show the address success message and leave
            // NickName and IsUpdate alone.
            IsName = false;

            Timer.Change(500, -1);
            
        } 
        /// <summary>
        /// The edited address entry is put into the first slot of UserDto.Address when that list
        /// has entries, and the whole user is then sent on a separate task.
        /// </summary>
        public void UserInfoChangeTimerCallback(object state)
        {
            if (UserDto.Address != null)
            {
                if (UserDto.Address.Count> 0)
                {
                    UserDto.Address[0] = UserAddressDto;
                }
            }
            
            Task.Run(() =>
            {
                EditUserInfoAsync();
            });
        }

        /// <summary>
        /// Records which edit armed the shared timer last; the last call before the callback fires
        /// decides the success message.
        /// </summary>
        private bool IsName;

        public string NickNameErr
        {
            get { return nickNameErr; }
            set
            {
                if (string.Equals(nickNameErr, value))
                {
                    return;
                }
                nickNameErr = value;
                OnPropertyChanged(nameof(NickNameErr));
            }
        }
        public string AddresseErr
        {
            get { return addresseErr; }
            set
            {
                if (string.Equals(addresseErr, value))
                {
                    return;
                }
                addresseErr = value;
                OnPropertyChanged(nameof(AddresseErr));
            }
        }
        /// <summary>
        /// Async void with all errors logged. It sends the current UserDto; on a successful reply
        /// the server's user replaces both the instance copy and ConstConfig.UserDto, and the BLG
        /// achievement check runs again on the new nickname.
        /// </summary>
        private async void EditUserInfoAsync()
        {
            NickNameErr = "";
            AddresseErr = "";
            try
            {
                ResponseInfo<UserDto> userDto = null;
                // For the one LoginWay value compared here, an EitUserDto is built field by field
                // with Phone set to empty and sent instead; any other login way sends UserDto
                // unchanged.
                if (UserDto.LoginWay != "邮箱")
                {
                    userDto = await iiGameServerClient.EditUserInfoAsync(UserDto);
                }
                else
                {
                    EitUserDto eitUserDto = new EitUserDto
                    {
                        Address = UserDto.Address,
                        Birthday = UserDto.Birthday,
                        HeadImgUrl = UserDto.HeadImgUrl,
                        IsWxBind = UserDto.IsWxBind,
                        LevelIcon = UserDto.LevelIcon,
                        LevelTitle = UserDto.LevelTitle,
                        LevelUpgradeExp = UserDto.LevelUpgradeExp,
                        LoginWay = UserDto.LoginWay,
                        NickName = UserDto.NickName,
                        Phone = "",
                        Sex = UserDto.Sex,
                        Token = UserDto.Token,
                        UserAccount = UserDto.UserAccount,
                        UserId = UserDto.UserId,
                        UserLevel = UserDto.UserLevel,
                        UserLevelExp = UserDto.UserLevelExp
                    };

                    userDto = await iiGameServerClient.EditUserInfoAsync(eitUserDto);
                }
                // A null reply shows nothing. A failed reply shows its Message only when that text
                // is non-empty.
                if (userDto != null)
                {
                    if (userDto.Code == 0 && userDto.Success)
                    {
                        UserDto user = userDto.Data;
                        if (user != null)
                        {
                            UserDto = user;

                            ConstConfig.UserDto = UserDto;

                            if (!string.IsNullOrWhiteSpace(UserDto.NickName))
                            {
                                IsContainsBLG(UserDto.NickName, "BLG");
                            }
                            // When the local address entry has no Id, it is swapped for the first
                            // address the server returned.
                            if (UserAddressDto != null)
                            {
                                if (string.IsNullOrEmpty(UserAddressDto.Id))
                                {
                                    if (ConstConfig.UserDto.Address != null)
                                    {
                                        if (ConstConfig.UserDto.Address.Count > 0)
                                        {
                                            UserAddressDto = ConstConfig.UserDto.Address.First();
                                        }
                                    }
                                }
                            }
                            // IsReadOnly ends up false only for a WeChat-bound account with no
                            // phone, which is the case WxBindPhone serves.
                            IsReadOnly = true;

                            if (IsName)
                            {
                                IsUpdate = false;

                                NickName = UserDto.NickName;

                                WindowManagerEx.ShowMessageBoxEx(this.windowManager, Language.Login_BS0038, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430);
                            }
                            else
                            {
                                WindowManagerEx.ShowMessageBoxEx(this.windowManager, Language.Login_BS0039, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430);
                            }

                            // Other view models learn of the saved user through this message; it
                            // is published before the read-only check, which may return early.
                            eventAggregator.Publish(new EditUserInfoEventMessage
                            {
                                UserDto = UserDto
                            });
                            if (UserDto.IsWxBind && string.IsNullOrEmpty(UserDto.Phone))
                            {
                                IsReadOnly = false;
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(userDto.Message))
                        {
                            WindowManagerEx.ShowMessageBoxEx(this.windowManager, userDto.Message, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430);
                        }
                    }
                }
            }
            catch (Exception v)
            {
                logger.Info(v.ToString());
            }
        }

        /// <summary>
        /// Stores the arriving user in both places, saves the phone-login config and starts
        /// LoginSucces without awaiting it. GetUserInfo publishes this same message, so this runs
        /// again after every profile refresh; LoginSucces then stops at its ProvinceDtos check.
        /// </summary>
        public void Handle(UserInfoEventMessage message)
        {
            if (message != null)
            {
                PageIndex = 1;
                UserDto = message.UserDto;
                // Assumes message.UserDto is non-null whenever the message itself is.
                NickName = UserDto.NickName;
                ConstConfig.UserDto = UserDto;

                LoginViewModel.SaveConfig();
                LoginSucces();
            }

            // Starts the local HTTP helper on the first signed-in message; the null check keeps
            // later messages from adding a second handler.
            if (ConstConfig.UserDto != null)
            {
                if (HttpServiceHelper == null)
                {
                    HttpServiceHelper = new HttpServiceHelper();
                    HttpServiceHelper.RequestHandler += HttpServiceHelper_RequestHandler;
                    HttpServiceHelper.Init();
                }
            }
        }


        /// <summary>
        /// Avatar frame image, always built on the UI thread because it is bound to the view.
        /// </summary>
        private BitmapImage imageSource;

        public BitmapImage ImageSource
        {
            get { return imageSource; }
            set
            {
                if (Equals(imageSource, value))
                {
                    return;
                }
                imageSource = value;
                OnPropertyChanged(nameof(ImageSource));
            }
        }

        private bool isReadOnly;

        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                if (isReadOnly != value)
                {
                    isReadOnly = value;
                    OnPropertyChanged(nameof(IsReadOnly));
                }
            }
        }

        /// <summary>
        /// Runs after each login message but does its work once per login, because ProvinceDtos
        /// acts as the guard. It loads the provinces, starts the refresh timer, runs the BLG check,
        /// sets the read-only state and the images, and then rebuilds the address cascade from the
        /// stored names.
        /// </summary>
        private async void LoginSucces()
        {
            if (UserDto == null)
            {
                return;
            }
            try
            {
                if (ProvinceDtos != null)
                {
                    return;
                }

                var provinces = await iiGameServerClient.GetProvincesAsync();

                if (provinces == null)
                {
                    return;
                }
                // An empty province array leaves ProvinceDtos null while the method carries on, so
                // the next login message loads the provinces again.
                if (provinces.Length > 0)
                {
                    ProvinceDtos = provinces;
                }

                // A DispatcherTimer ticks on the dispatcher of the thread that created it, so it
                // is created through the view's dispatcher. The interval of 14 days and 23 hours
                // comes from TimeSpan(days, hours, minutes, seconds). This step needs View to be
                // set.
                View.Dispatcher.Invoke(new Action(() =>
                {
                    if (RefreshTokenTimer == null)
                    {
                        RefreshTokenTimer = new DispatcherTimer();
                        RefreshTokenTimer.Tick += RefreshTokenTimerTimerCallback;
                        RefreshTokenTimer.Interval = new TimeSpan(14, 23, 0, 0);
                        RefreshTokenTimer.Start();
                    }
                }));

                if (!string.IsNullOrWhiteSpace(UserDto.NickName))
                {
                    IsContainsBLG(UserDto.NickName, "BLG");

                }
                IsReadOnly = true;

                if (UserDto.IsWxBind && string.IsNullOrEmpty(UserDto.Phone))
                {
                    IsReadOnly = false;
                }

                // WPF BitmapImage objects belong to their creating thread, so the head image
                // default and the frame image are set synchronously on the UI thread.
                Execute.OnUIThreadSync(() =>
                {
                    if (string.IsNullOrEmpty(UserDto.HeadImgUrl))
                    {
                        UserDto.HeadImgUrl = "/Resource/Images/MainView/logo.png";
                    }

                    if (string.IsNullOrEmpty(UserDto.AvatarFrame))
                    {
                        ImageSource = new BitmapImage(new Uri("/Resource/Images/MainView/AvatarFrame.png", UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        ImageSource = new BitmapImage(new Uri(UserDto.AvatarFrame, UriKind.RelativeOrAbsolute));
                    }
                });

                // A fresh entry is used when the user has no addresses; otherwise the first stored
                // address replaces it.
                UserAddressDto = new UserAddressDto();

                if (UserDto.Address != null)
                {
                    if (UserDto.Address.Count > 0)
                    {
                        UserAddressDto = UserDto.Address.First();

                        Address = UserAddressDto.Address;

                        if (!string.IsNullOrEmpty(UserAddressDto.Province) && ProvinceDtos != null)
                        {
                            // The cascade is restored by matching names: province, then cities of
                            // that province, then areas of that city. Each level is fetched from
                            // the server only when the level above matched.
                            var ProvinceDto = ProvinceDtos.Where(p => p.Name == UserAddressDto.Province).FirstOrDefault();

                            if (ProvinceDto != null)
                            {
                                SelectProvinceDto = ProvinceDto;
                            }

                            if (!string.IsNullOrEmpty(UserAddressDto.City) && SelectProvinceDto != null)
                            {
                                var cityDtos = await iiGameServerClient.GetCitysAsync(SelectProvinceDto.Code);

                                if (cityDtos != null)
                                {

                                    CityDtos = cityDtos;
                                    var CityDtoValue = CityDtos.Where(p => p.Name == UserAddressDto.City).ToArray();
                                    // A city name with no match ends the method here, before the
                                    // Address list sync at the end.
                                    if (CityDtoValue.Length == 0)
                                    {
                                        return;
                                    }
                                    var CityDto = CityDtos.Where(p => p.Name == UserAddressDto.City).First();

                                    // The city is selected only when the province name matched in
                                    // this call, not just when an earlier selection exists.
                                    if (ProvinceDto != null)
                                    {
                                        SelectCityDto = CityDto;
                                    }

                                    if (!string.IsNullOrEmpty(UserAddressDto.Area) && SelectCityDto != null && SelectProvinceDto != null)
                                    {
                                        var areaDtos = await iiGameServerClient.GetAreasAsync(SelectProvinceDto.Code, SelectCityDto.Code);
                                        if (areaDtos != null)
                                        {
                                            AreaDtos = areaDtos;

                                            var areaDtoValue = AreaDtos.Where(p => p.Name == UserAddressDto.Area).ToArray();
                                            // An area name with no match also returns before the
                                            // Address list sync below.
                                            if (areaDtoValue.Length == 0)
                                            {
                                                return;
                                            }

                                            var AreaDto = areaDtoValue.First();
                                            if (ProvinceDto != null)
                                            {
                                                SelectAreaDto = AreaDto;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Ensures UserDto.Address has a first entry holding UserAddressDto, so the timer
                // callback's write to slot 0 has a target; a newly added entry gets an empty
                // address text.
                if (UserDto.Address == null)
                {
                    UserDto.Address = new List<UserAddressDto>();
                }
                if (UserDto.Address.Count == 0)
                {
                    UserAddressDto.Address = "";
                    UserDto.Address.Add(UserAddressDto);
                }
                else
                {
                    UserDto.Address[0] = UserAddressDto;
                }
            }
            catch (Exception v)
            {
                logger.Info(v.ToString());
            }
        }
        /// <summary>
        /// Serializes this class's reads and writes of ConstConfig.AchievementInfos, since
        /// IsContainsBLG is also reached from thread-pool work in EditUserInfoAsync.
        /// </summary>
        private readonly object LockObj = new object();

        /// <summary>
        /// Resets the IsBLG flag on every call. Only a name containing the literal "BLG" can load
        /// an achievement, and when one is found the frame is unlocked on the server and the flag
        /// is set again. Under the lock, a found achievement is added unless an entry with the same
        /// ClassNo, Type, Detail and TradeName exists; when none is found, the one fixed entry
        /// matched below is removed. Exceptions inside the lock are swallowed.
        /// </summary>
        private async void IsContainsBLG(string Name, string ContainsStr)
        {
            if (UserDto == null)
            {
                return;
            }
            OtherConfigManager.Config.IsBLG = false;
            AchievementInfo? AchievementInfo = null;
            // The second condition means only a ContainsStr of exactly "BLG" takes this branch,
            // whatever the caller passes.
            if (Name.Contains(ContainsStr) && ContainsStr == "BLG")
            {
                AchievementInfo = AchievementInfo.LoadOther(Name, ContainsStr);
                if (AchievementInfo != null)
                {
                    await iiGameServerClient.UserUnlockAvatarFrame(UserDto.UserId, ContainsStr);
                    if (OtherConfigManager != null)
                    {
                        OtherConfigManager.Config.IsBLG = true;
                    }
                }
            }
            // The await above finishes before the lock is taken, so no lock is held across an
            // await.
            OtherConfigManager.SaveConfig();
            lock (LockObj)
            {
                try
                {
                    if (AchievementInfo != null)
                    {
                        if (ConstConfig.AchievementInfos.Where(a => a.ClassNo == AchievementInfo.ClassNo && a.Type == AchievementInfo.Type && a.Detail == AchievementInfo.Detail && a.TradeName == AchievementInfo.TradeName).ToList().Count == 0)
                        {
                            // The achievement is stamped with the user id before it joins the
                            // shared list, and listeners are told that the collection count
                            // changed.
                            AchievementInfo.SNCode = UserDto.UserId;

                            ConstConfig.AchievementInfos.Add(AchievementInfo);

                            eventAggregator.Publish(new CollectionCountEventMessage());

                        }
                    }
                    else
                    {
                        // 查找并移除元素
                        var itemToRemove = ConstConfig.AchievementInfos.Where(a => a.ClassNo == 4 && a.Type == "Other" && a.Detail == "BLG" && a.TradeName == "20231231").FirstOrDefault();
                        if (itemToRemove != null)
                        {
                            ConstConfig.AchievementInfos.Remove(itemToRemove);

                            eventAggregator.Publish(new CollectionCountEventMessage());

                        }
                    }
                }
                catch (Exception)
                {


                }
            }
        }

        /// <summary>
        /// Runs on the UI thread on each tick, about every 15 days; an exception thrown by the
        /// refresh call is logged rather than stopping the timer.
        /// </summary>
        private void RefreshTokenTimerTimerCallback(object? sender, EventArgs e)
        {
            try
            {
                iiGameServerClient.RefreshToken();
            }
            catch (Exception v)
            {
                logger.Info(v.ToString());
            }
        }

  

        /// <summary>
        /// When the signed-in user already has a UserAccount, a message is shown and binding stops.
        /// Otherwise LoginWeChat runs, and with a user signed in it skips the protocol gate and
        /// opens the dialog under its second title.
        /// </summary>
        public void BindWeChat()
        {
            if (ConstConfig.UserDto != null)
            {
                if (!string.IsNullOrEmpty(ConstConfig.UserDto.UserAccount))
                {
                    WindowManagerEx.ShowMessageBoxEx(this.windowManager, Language.Login_BS0071, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430);
                    return;
                }
            }

            LoginWeChat();
        }
        private bool isBingPhoneErr;
        /// <summary>
        /// Set true only when WxBindPhone gets the message text "10009"; cleared at the start of
        /// WxBindPhone and UserAuthLogin.
        /// </summary>
        public bool BingPhoneErr
        {
            get { return isBingPhoneErr; }
            set
            {
                if (isBingPhoneErr != value)
                {
                    isBingPhoneErr = value;
                    OnPropertyChanged(nameof(BingPhoneErr));
                }
            }
        }
        /// <summary>
        /// Sends the phone currently on UserDto. On success only the instance UserDto is replaced
        /// and the read-only state is recomputed; a failure whose Message is "10009" raises
        /// BingPhoneErr, and any other failure is silent. Client errors are logged and end the
        /// method.
        /// </summary>
        public async void WxBindPhone()
        {
            BingPhoneErr = false;
            ResponseInfo<UserDto> responseInfo = null;
            try
            {
               responseInfo= await iiGameServerClient.WxBindPhone(UserDto.UserId,UserDto.Phone);
            }
            catch (Exception v)
            {
                logger.Info(v.ToString());
                return;
            }
            if (responseInfo != null)
            {
                if(responseInfo.Code==0 && responseInfo.Success)
                {
                    if (responseInfo.Data != null)
                    {
                        var data = responseInfo.Data;
                        UserDto = data;
                        IsReadOnly = true;

                        if (UserDto.IsWxBind && string.IsNullOrEmpty(UserDto.Phone))
                        {
                            IsReadOnly = false;
                            return;
                        }
                    }
                }
                else
                {
                    var str = responseInfo.Message;

                    if (str == "10009")
                    {
                        BingPhoneErr = true;

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Logout runs on a thread-pool task; LogOutAction is async void and catches the server
        /// call's errors itself.
        /// </summary>
        public void LogOut()
        {
            Task.Run(() =>
            {
                LogOutAction();
            });
        }
        /// <summary>
        /// If the server logout throws, local state is kept and the user stays signed in here. On
        /// success, the timer, the address cascade and both copies of the user are cleared before
        /// LoginOutEventMessage is published.
        /// </summary>
        private async void LogOutAction()
        {
            if (UserDto != null)

            {
                try
                {
                    await iiGameServerClient.LogOut(UserDto.UserId);
                }
                catch (Exception v)
                {
                    logger.Info(v.ToString());
                    return;
                }
                PageIndex = 0;
                if (RefreshTokenTimer != null)
                {
                    RefreshTokenTimer.Stop();
                    RefreshTokenTimer = null;
                }
                ProvinceDtos = null;
                SelectProvinceDto = null;
                CityDtos = null;
                SelectCityDto = null;
                AreaDtos = null;
                SelectAreaDto = null;
                UserDto = null;
                ConstConfig.UserDto = null;

                iiGameServerClient.SetToken("");

                eventAggregator.Publish(new LoginOutEventMessage
                {
                    LoginOut = true
                });
            }
        }

        /// <summary>
        /// Recomputes the language flag and reloads the profile from the server; the reload does
        /// nothing when nobody is signed in.
        /// </summary>
        public void Handle(LanguageHandover message)
        {
            IsChinese = languageManager.CurrentLanguage == "zh-CN";
            GetUserInfo();
        }

        /// <summary>
        /// On a successful reply, the instance user and NickName are replaced and a
        /// UserInfoEventMessage is published. This class also handles that message, and the handler
        /// is what updates ConstConfig.UserDto.
        /// </summary>
        private async void GetUserInfo()
        {
            if (ConstConfig.UserDto != null)
            {
                try
                {
                    var response = await iiGameServerClient.GetUserInfo();
                    if (response != null)
                    {
                        if (response.Success && response.Code == 0 && response.Data != null)
                        {
                            UserDto = response.Data;
                            NickName = UserDto.NickName;
                            eventAggregator.Publish(new UserInfoEventMessage
                            {
                                UserDto = UserDto
                            });
                        }
                    }
                }
                catch (Exception v)
                {
                    logger.Info(v.ToString());
                }
            }
        }

        private bool isSign;

        /// <summary>
        /// Protocol acceptance flag. SaveConfig persists it and a ProtocoEventMessage broadcasts
        /// it; this class handles that message too, and setting the same value again raises no
        /// notification.
        /// </summary>
        public bool IsSign
        {
            get { return isSign; }
            set
            {
                if (isSign != value)
                {
                    isSign = value;
                    OnPropertyChanged(nameof(IsSign));
                }
            }
        }
        /// <summary>
        /// Created lazily and reused; after each modal dialog its IsSign value becomes this page's.
        /// </summary>
        private ProtocolViewModel ProtocolViewModel = null;
        /// <summary>
        /// ShowDialog is modal and returns only when the dialog closes, so the IsSign read
        /// afterwards is the dialog's final state, which is then saved and broadcast.
        /// </summary>
        public void ShowProtocol()
        {
            //加载协议
            if (ProtocolViewModel == null)
            {
                ProtocolViewModel = viewModelFactory.CreateProtocolViewModel();
            }
            windowManager.ShowDialog(ProtocolViewModel);

            IsSign = ProtocolViewModel.IsSign;

            SaveConfig();

            eventAggregator.Publish(new ProtocoEventMessage
            {
                IsSign = IsSign
            });
        }

        /// <summary>
        /// Saves the current IsSign and broadcasts it, the same last two steps as ShowProtocol
        /// without showing the dialog.
        /// </summary>
        public void SignCheck()
        {
            SaveConfig();

            eventAggregator.Publish(new ProtocoEventMessage
            {
                IsSign = IsSign
            });
        }

        public void ShowHeadPortraits()
        {
            if (HeadPortraitsViewModel == null)
            {
                HeadPortraitsViewModel = viewModelFactory.CreateHeadPortraitsViewModel();
            }

            windowManager.ShowDialog(HeadPortraitsViewModel);
        }

        /// <summary>
        /// Opens no dialog; it switches the shared PageManager's settings child page to the AI
        /// entry.
        /// </summary>
        public void ShowAIHeadPortraits()
        {
            PageManager.pgm.SettingChildPageIndex = (int)SettingChildPagEnum.AI;
        }

        private ProvinceDto[]? provinceDtos;
        private ProvinceDto? selectProvinceDto;
        private CityDto[]? cityDtos;
        private CityDto? selectCityDto;
        private AreaDto[]? areaDtos;
        private AreaDto? selectAreaDto;
        /// <summary>
        /// Created in LoginSucces and set to null on logout, so the next login starts a new timer.
        /// </summary>
        private DispatcherTimer? RefreshTokenTimer = null;
        private bool isUpdate;
        private string _NickName;
        private string _Address;
        private UserDto? _UserDto = null;
        private UserAddressDto? _UserAddressDto;

        private string nickNameErr;
        private string addresseErr;
        

        /// <summary>
        /// Enter first clears IsUpdate, so a retry after a validation error gets past
        /// UserInfoChange's first check; any exception is swallowed.
        /// </summary>
        public void UserInfoKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try
                {
                    IsUpdate = false;
                    UserInfoChange();
                }
                catch (Exception)
                {

                }

            }
        }

        /// <summary>
        /// Enter commits the address through UserInfoChange1; any exception is swallowed.
        /// </summary>
        public void UserInfo1KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try
                {
                    UserInfoChange1();
                }
                catch (Exception)
                {

                }
            }
        }

        public void Handle(ProtocoEventMessage message)
        {
            IsSign = message.IsSign;
        }

        /// <summary>
        /// The null-then-reassign step forces a UserDto change notification, so bindings reread the
        /// head image even when ConstConfig still holds the same object.
        /// </summary>
        public void Handle(HeadPortraitsEventMessage message)
        {
            if (message != null)
            {
                UserDto = null;

                UserDto = ConstConfig.UserDto;
            }
        }

        public void Handle(AvatarFrameEventMessage message)
        {
            if (message != null)
            {
                UserDto = null;

                UserDto = ConstConfig.UserDto;

                // OnUIThread may queue the work rather than run it now, so the frame image is
                // updated on the UI thread after this handler returns.
                Execute.OnUIThread(() =>
                {
                    if (string.IsNullOrEmpty(UserDto.AvatarFrame))
                    {
                        ImageSource = new BitmapImage(new Uri("/Resource/Images/MainView/AvatarFrame.png", UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        ImageSource = new BitmapImage(new Uri(UserDto.AvatarFrame, UriKind.RelativeOrAbsolute));
                    }
                });
            }
        }

        public void Handle(UpdateUserInfoEventMessage message)
        {
            if (message != null)
            {
                // The null-then-reassign runs synchronously on the UI thread, so bound controls
                // refresh before the handler returns.
                Execute.OnUIThreadSync(() =>
                {
                    UserDto = null;
                    UserDto = ConstConfig.UserDto;
                });
            }
        }
    }

   
}
