/*
 * Runs one email dialog for two jobs chosen by EmailType: signing in or registering by email, and
 * resetting the password. Both jobs check the email, password and verification code, then send the
 * same EmailUserLoginDto with a hashed and encrypted password. A successful sign-in installs the
 * token, publishes UserInfoEventMessage, binds the PC and closes; a successful reset shows a
 * message and closes. GetVerifyCode sends the email code and lets the view start its verification
 * handling.
 */
namespace dravoLia.Lite.ViewModels.Setting.Login
{
    using Castle.Core.Logging;
    using torveNex.ConfigManager;
    using torveNex.ConfigManager.Security;
    using torveNex.Utils;
    using torveNex.Web.nordeTiaServer;
    using torveNex.Web.nordeTiaServer.Dtos;
    using dravoLia.Lite.BindingModels;
    using dravoLia.Lite.EventMessages;
    using dravoLia.Lite.Utils;
    using dravoLia.Lite.ViewModels.MessageBox;
    using dravoLia.Lite.Views.Setting.Login;
    using Stylet;
    using System;
    using System.Linq;
    using System.Security.Policy;
    using System.Windows;
    using System.Windows.Input;

    public class RegisterEmailViewModel : Screen, IHandle<LoginOutEventMessage>
    {
        private readonly IiGameServerClient iiGameServerClient;
        private readonly IEventAggregator eventAggregator;
        private readonly IWindowManager windowManager;
        /// <summary>
        /// OnViewLoaded resets this to 1, so a caller opening the reset form has to set 2 after the
        /// view has loaded. Values other than 1 and 2 make Login send nothing.
        /// </summary>
        public int EmailType=1;//1邮箱注册，2重置密码
        public RegisterEmailViewModel(IiGameServerClient iiGameServerClient, IEventAggregator eventAggregator, IWindowManager windowManager)
        {
            eventAggregator.Subscribe(this);
            this.windowManager = windowManager;
            this.iiGameServerClient = iiGameServerClient;
            this.eventAggregator = eventAggregator;
        }
        /// <summary>
        /// Every load clears all fields and errors and falls back to mode 1; Title is kept.
        /// </summary>
        protected override void OnViewLoaded()
        {
            this.Email = "";
            this.Password = "";
            this.Code = "";
            this.EmailType = 1;
            this.PasswordErr = this.CodeErr=this.EmailErr = "";
        }

        #region 绑定数据
        private string title;
        /// <summary>
        /// 标题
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
        private string email = "";
        /// <summary>
        /// 邮箱
        /// </summary>
        public string Email
        {
            get { return this.email; }
            set
            {
                if (string.Equals(this.email, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.email = value;
                this.OnPropertyChanged(nameof(this.Email));
            }
        }

        private string emailErr;
        /// <summary>
        /// 邮箱错误验证
        /// </summary>
        public string EmailErr
        {
            get { return this.emailErr; }
            set
            {
                if (string.Equals(this.emailErr, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.emailErr = value;
                this.OnPropertyChanged(nameof(this.EmailErr));
            }
        }
        private string pwd = "";
        public string Password
        {
            get { return this.pwd; }
            set
            {
                if (string.Equals(this.pwd, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.pwd = value;
                this.OnPropertyChanged(nameof(this.Password));
            }
        }

        string pwdErr;
        public string PasswordErr
        {
            get { return this.pwdErr; }
            set
            {
                if (string.Equals(this.pwdErr, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.pwdErr = value;
                this.OnPropertyChanged(nameof(this.PasswordErr));
            }
        }
        /// <summary>
        /// 验证码
        /// </summary>
        private string code = "";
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

        private string codeErr;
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
        #endregion
        /// <summary>
        /// The checks stop at the first failure, in the order email empty, email format, password
        /// empty, password length, code empty, so one error shows at a time.
        /// </summary>
        public async void Login()
        {
            PasswordErr = CodeErr=EmailErr= "";
            if (string.IsNullOrEmpty(this.Email))
            {
                this.EmailErr = Language.Login_BS0057;
                return;
            }
            if (!VerifyHelper.IsEmail(this.Email))
            {
                this.EmailErr = Language.Login_BS0058;
                return;
            }
            if (string.IsNullOrEmpty(this.Password))
            {
                this.PasswordErr = Language.Login_BS0060;
                return;
            }
            // Length is measured after trimming and must be 6 to 13: "  abc12  " trims to 5 and is
            // rejected, while "abc123" passes. The untrimmed Password is what gets hashed.
            if (this.Password.Trim().Length<6|| this.Password.Trim().Length>13)
            {
                this.PasswordErr = Language.Login_BS0061;
                return;
            }
            if (string.IsNullOrEmpty(this.Code))
            {
                this.CodeErr = Language.Login_BS0065;
                return;
            }
            // The password goes through Md5Helper.GetMD5_32 and then DEncrypt.Encrypt; the server
            // receives only the result.
            var pwd = Md5Helper.GetMD5_32(this.Password);
            pwd = DEncrypt.Encrypt(pwd);
            // The same dto, with LoginType 2, serves both sign-in and reset.
            var dto = new EmailUserLoginDto()
            {
                Code = this.Code,
                Email=this.Email,
                Password=pwd,
                LoginType=2
            };
            if (this.EmailType==1)
            {
                // EmailLogin is sent only in mode 1.
                var result = await this.iiGameServerClient.EmailLogin(dto);
                if (result != null)
                {
                    if (result.Success && result.Code == 0)
                    {
                        var user = result.Data;
                        if (user != null)
                        {
                            if (!string.IsNullOrEmpty(user.Token))
                            {
                                // The token is installed before BindUserComputer is called.
                                this.iiGameServerClient.SetToken(user.Token);
                            }
                            this.eventAggregator.Publish(new UserInfoEventMessage()
                            {
                                UserDto = user
                            });
                            // Binds the PC with the first network card's MacAdress, as the phone
                            // login does. It is skipped when there are no cards, and the result is
                            // not checked.
                            var listTemporary = ComputerHelper.GetNetworkCardDtos();
                            if (listTemporary != null && listTemporary.Count > 0)
                            {
                                string key = listTemporary.First().MacAdress;
                                var res = await this.iiGameServerClient.BindUserComputer(user.UserId, key);
                            }
                            //关闭当前页面
                            this.View.Dispatcher.Invoke(() =>
                            {
                                // Close is requested only after the bind call completes.
                                this.RequestClose();
                            });
                        }
                    }
                    else if(result.Code==10021)
                    {
                       // Server code 10021 shows a message box; other failures show nothing.
                       this.windowManager.ShowMessageBoxEx(Language.Login_BS0066);
                    }
                }
            }
            else if(this.EmailType == 2)
            {
                // The reset sends the new password together with the email and code in the same
                // dto.
                var result = await this.iiGameServerClient.EmailResetPassword(dto);
                if (result != null)
                {
                    if (result.Success && result.Code == 0)
                    {
                        // The success message is shown first, then the close is requested.
                        this.windowManager.ShowMessageBoxEx(Language.Login_BS0067);
                        this.View.Dispatcher.Invoke(() =>
                        {
                            this.RequestClose();
                        });
                    }
                    else if (result.Code == 10010)
                    {
                        // Codes 10010 and 10013 each map to their own message; any other failure
                        // is silent.
                        this.windowManager.ShowMessageBoxEx(Language.Login_BS0068);
                    }
                    else if (result.Code == 10013)
                    {
                        this.windowManager.ShowMessageBoxEx(Language.Login_BS0069);
                    }
                }
            }
        }

        /// <summary>
        /// Checks only the email, because the password is not needed to request a code.
        /// </summary>
        public async void GetVerifyCode()
        {
            PasswordErr = CodeErr = EmailErr = "";
            if (string.IsNullOrEmpty(this.Email))
            {
                this.EmailErr = Language.Login_BS0057;
                return;
            }
            if (!VerifyHelper.IsEmail(this.Email))
            {
                this.EmailErr = Language.Login_BS0058;
                return;
            }
            try
            {
                //发送验证码
                var result=await this.iiGameServerClient.SendEmailVerifyCode(this.Email);
                // Only a non-null result with Success and Code 0 starts the view's verification
                // handling, which requires View to be a RegisterEmailView. A failed reply shows
                // no message; an exception shows its own.
                if (result!=null)
                {
                    if (result.Success && result.Code == 0)
                    {
                        ((RegisterEmailView)this.View).GetVerification();
                    }
                }
               
            }
            catch (Exception ex)
            {
                this.windowManager.ShowMessageBoxEx(ex.Message);
            }
        }

        public void Close()
        {
            this.RequestClose();
        }
        public void ESCKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.RequestClose();
            }
        }


        /// <summary>
        /// Logout clears the three inputs but not the errors, Title or EmailType.
        /// </summary>
        public void Handle(LoginOutEventMessage message)
        {
            if (message != null)
            {
                if (message.LoginOut)
                {
                    this.Email = "";
                    this.Password = "";
                    this.Code = "";
                }
            }
        }
    }
}
