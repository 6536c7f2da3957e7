/*
 * Runs the email-and-password login dialog. Login checks its inputs in a fixed order, shows one
 * error and stops at the first failure, then sends the email and the transformed password to
 * EmailLogin. On success it stores the token, publishes a UserInfoEventMessage, binds the first
 * network card's MAC address to the user and closes the dialog; known failure codes and server
 * messages go to a message box instead. Register and ForgetPassword close this dialog and reopen
 * one shared RegisterEmailViewModel in different modes. A LoginOutEventMessage clears the entered
 * credentials.
 */
using torveNex.App.EventMessages;
using torveNex.App.Hardware;
using torveNex.ConfigManager.Security;
using torveNex.DB;
using torveNex.Utils;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;
using Scree = Stylet.Screen;

namespace torveNex.App.ViewModels.Login
{
    public class LoginEmailViewModel : Scree, Stylet.IHandle<LoginOutEventMessage>
    {
        private IiGameServerClient iiGameServerClient;
        private Stylet.IEventAggregator eventAggregator;
        private Stylet.IWindowManager windowManager;
        private IViewModelFactory viewModelFactory;
        /// <summary>
        /// Created in OnViewLoaded, so it stays null until the view has loaded once; until then
        /// Register and ForgetPassword do nothing.
        /// </summary>
        private RegisterEmailViewModel RegisterEmailViewModel;
        /// <summary>
        /// Guards the creation so that later view loads reuse the same RegisterEmailViewModel
        /// instance.
        /// </summary>
        private bool Init;
        private string emailErr;
        private string passwordErr;
        private string email = "";
        private string password = "";
        public LoginEmailViewModel(IiGameServerClient iiGameServerClient, Stylet.IEventAggregator eventAggregator, Stylet.IWindowManager windowManager, IViewModelFactory viewModelFactory)
        {
            // Subscribing in the constructor lets Handle receive logout messages even while the
            // view is not shown.
            eventAggregator.Subscribe(this);
            this.windowManager = windowManager;
            this.iiGameServerClient = iiGameServerClient;
            this.eventAggregator = eventAggregator;
            this.viewModelFactory = viewModelFactory;
        }
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!Init)
            {
                this.RegisterEmailViewModel = viewModelFactory.CreateRegisterEmailViewModel();
                Init = true;
            }
            // Runs on every view load, so error text from an earlier attempt is gone when the
            // dialog reopens.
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
                // Assigning an equal string (ordinal comparison) raises no PropertyChanged; the
                // other setters here follow the same pattern.
                if (string.Equals(email, value, StringComparison.Ordinal)) return;
                email = value;
                OnPropertyChanged(nameof(Email));
            }
        }
        /// <summary>
        /// 邮箱错误提示
        /// </summary>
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
        /// <summary>
        /// 密码错误提示
        /// </summary>
        public string PasswordErr
        {
            get
            {
                return passwordErr;
            }
            set
            {
                if (string.Equals(passwordErr, value, StringComparison.Ordinal)) return;
                passwordErr = value;
                OnPropertyChanged(nameof(PasswordErr));
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        public async void Login()
        {
            // Both errors are reset first so that only the failure found on this attempt is shown.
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
            // The length check uses the trimmed text and must fall within 6 to 13 characters, e.g.
            // "  abc12  " trims to 5 and fails. The untrimmed Password is what gets hashed below.
            if (Password.Trim().Length < 6 || Password.Trim().Length > 13)
            {
                PasswordErr = Language.Login_BS0061;
                return;
            }
            // The password is hashed by Md5Helper.GetMD5_32 and that hash is then passed through
            // DEncrypt.Encrypt; only this second value goes into the DTO.
            string pswDES = Md5Helper.GetMD5_32(Password);
            pswDES = DEncrypt.Encrypt(pswDES);
            EmailUserLoginDto EmailUserLoginDto = new EmailUserLoginDto()
            {
                Email = Email,
                Password = pswDES,
                LoginType = 1,
            };
            // A null result ends the method without any message, and the dialog stays open.
            var result = await iiGameServerClient.EmailLogin(EmailUserLoginDto);
            if (result != null)
            {
                // Success needs both the Success flag and Code 0.
                if (result.Success && result.Code == 0)
                {
                    UserDto UserDto = result.Data;
                    // With no user data the dialog stays open and nothing is shown.
                    if (UserDto == null)
                    {
                        return;
                    }
                    if (!string.IsNullOrEmpty(UserDto.Token))
                    {
                        // The token is set before BindUserComputer runs, so the client already
                        // holds it for that call.
                        iiGameServerClient.SetToken(UserDto.Token);
                    }
                    UserInfoEventMessage userInfoEventMessage = new UserInfoEventMessage() { UserDto = UserDto };
                    eventAggregator.Publish(userInfoEventMessage);
                    //获取所有网卡
                    List<NetworkCardDto> networkCardDtos = ComputerHelper.GetNetworkCardDtos();
                    // Only the first card returned is bound. With no cards the binding is skipped,
                    // but the dialog still closes.
                    if (networkCardDtos != null && networkCardDtos.Count > 0)
                    {
                        var networkCardDto = networkCardDtos.First();
                        string macAdress = networkCardDto.MacAdress;
                        await iiGameServerClient.BindUserComputer(UserDto.UserId, macAdress);
                    }
                    // RequestClose is marshalled onto the view's dispatcher thread.
                    View.Dispatcher.Invoke(() =>
                    {
                        this.RequestClose();
                    });
                }
                else if (result.Code == 10022)
                {
                    // Codes 10022 and 10018 each map to a fixed localized message instead of the
                    // server text.
                    windowManager.ShowMessageBoxEx(Language.Login_BS0062, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430);
                }
                else if (result.Code == 10018)
                {
                    windowManager.ShowMessageBoxEx(Language.Login_BS0063, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430);
                }
                else if (!string.IsNullOrEmpty(result.Message))
                {
                    // Any other failure is shown only when the server sent a non-empty message;
                    // otherwise nothing appears.
                    windowManager.ShowMessageBoxEx(result.Message, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxResult.None, null, null, 430);
                }
            }
        }

        /// <summary>
        /// Closes this dialog before showing the shared view model as a modal dialog with EmailType
        /// 1. ForgetPassword does the same with EmailType 2 and another title.
        /// </summary>
        public void Register()
        {
            if (RegisterEmailViewModel != null)
            {
                this.RequestClose();
                RegisterEmailViewModel.Title = Language.Login_BS0055;
                RegisterEmailViewModel.EmailType = 1;
                windowManager.ShowDialog(RegisterEmailViewModel);
            }
        }
        /// <summary>
        /// 忘记密码
        /// </summary>
        public void ForgetPassword()
        {
            if (RegisterEmailViewModel != null)
            {
                this.RequestClose();
                RegisterEmailViewModel.EmailType = 2;
                RegisterEmailViewModel.Title = Language.Login_BS0064;
                windowManager.ShowDialog(RegisterEmailViewModel);
            }
        }

        public void Close()
        {
            this.RequestClose();
        }

        /// <summary>
        /// 监听键盘事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ESCKeyDown(object sender, KeyEventArgs e)
        {
            // Only the Escape key closes the dialog; every other key is ignored here.
            if (e.Key == Key.Escape)
            {
                this.RequestClose();
            }
        }

        /// <summary>
        /// Clears the fields only when LoginOut is true. Going through the properties raises change
        /// notifications, so the bound inputs empty too.
        /// </summary>
        public void Handle(LoginOutEventMessage message)
        {
            if (message != null)
            {
                if (message.LoginOut)
                {
                    Email = "";
                    Password = "";
                }
            }
        }
    }
}
