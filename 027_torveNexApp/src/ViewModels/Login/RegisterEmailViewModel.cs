/*
 * Backs an email dialog that either logs in or resets a password, chosen by EmailType. Login
 * checks the email, password and code in that order and stops at the first failure, putting a
 * localized message in the matching error property. It then transforms the password and calls the
 * server. A successful login sets the client token, publishes the user through
 * UserInfoEventMessage, binds the first network card's MAC address to the user and closes the
 * dialog. A successful reset shows a message and closes. GetVerifyCode asks the server to email a
 * code and, on success, calls the view's GetVerification. Logout messages clear the typed inputs.
 */
using Stylet;
using System;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using torveNex.Web.nordeTiaServer.Dtos;
using torveNex.Web.nordeTiaServer;
using torveNex.ConfigManager.Security;
using torveNex.App.EventMessages;
using torveNex.App.Hardware;
using torveNex.App.Views.Login;
using torveNex.Utils;

namespace torveNex.App.ViewModels.Login
{
    public class RegisterEmailViewModel : Screen, IHandle<LoginOutEventMessage>
    {
        private IiGameServerClient iiGameServerClient;
        private IEventAggregator eventAggregator;
        private IWindowManager windowManager;

        public RegisterEmailViewModel(IiGameServerClient iiGameServerClient, IEventAggregator eventAggregator,
            IWindowManager windowManager)
        {
            eventAggregator.Subscribe(this);
            this.windowManager = windowManager;
            this.iiGameServerClient = iiGameServerClient;
            this.eventAggregator = eventAggregator;
        }

        #region 控件绑定

        private string title;

        public string Title
        {
            get { return title; }
            set
            {
                if (string.Equals(this.title, value, StringComparison.Ordinal)) return;
                this.title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }

        private string email = "";

        public string Email
        {
            get { return email; }
            set
            {
                if (string.Equals(this.email, value, StringComparison.Ordinal)) return;
                this.email = value;
                NotifyOfPropertyChange(() => Email);
            }
        }

        private string emailErr;

        public string EmailErr
        {
            get { return emailErr; }
            set
            {
                if (string.Equals(this.emailErr, value, StringComparison.Ordinal)) return;
                this.emailErr = value;
                NotifyOfPropertyChange(() => EmailErr);
            }
        }

        private string password = "";

        public string Password
        {
            get { return password; }
            set
            {
                if (string.Equals(this.password, value, StringComparison.Ordinal)) return;
                this.password = value;
                NotifyOfPropertyChange(() => Password);
            }
        }

        private string passwordErr;

        public string PasswordErr
        {
            get { return passwordErr; }
            set
            {
                if (string.Equals(this.passwordErr, value, StringComparison.Ordinal)) return;
                this.passwordErr = value;
                NotifyOfPropertyChange(() => PasswordErr);
            }
        }

        private string code = "";

        public string Code
        {
            get { return code; }
            set
            {
                if (string.Equals(this.code, value, StringComparison.Ordinal)) return;
                this.code = value;
                NotifyOfPropertyChange(() => Code);
            }
        }

        private string codeErr;

        public string CodeErr
        {
            get { return codeErr; }
            set
            {
                if (string.Equals(this.codeErr, value, StringComparison.Ordinal)) return;
                this.codeErr = value;
                NotifyOfPropertyChange(() => CodeErr);
            }
        }

        /// <summary>
        /// Selects the server call in Login: 1 calls EmailLogin, 2 calls EmailResetPassword, and
        /// any other value sends nothing. It is a field, so changes raise no notification. It is
        /// reset to 1 on every view load.
        /// </summary>
        public int EmailType = 1;
        #endregion


        /// <summary>
        /// The view model is reused between openings, so each load clears the inputs, the errors
        /// and the mode.
        /// </summary>
        protected override void OnViewLoaded()
        {
            Email = "";
            Password = "";
            Code = "";
            EmailType = 1;
            EmailErr=PasswordErr=CodeErr = "";
        }

        #region 公开方法

        public async void Login()
        {
            // Errors are cleared first so that only the first failing check below shows a message.
            EmailErr=PasswordErr=CodeErr = "";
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

            // Length is checked on the trimmed text, so "  abc12  " counts as 5 and is rejected.
            // The untrimmed password is what gets hashed below.
            if (Password.Trim().Length < 6 || Password.Trim().Length > 13)
            {
                PasswordErr = Language.Login_BS0061;
                return;
            }

            if (string.IsNullOrEmpty(Code))
            {
                CodeErr = Language.Login_BS0065;
                return;
            }

            // The DTO carries only the hashed and encrypted value. The same dto, LoginType 2
            // included, serves both the login and the reset call.
            var pass = Md5Helper.GetMD5_32(Password);
            pass = DEncrypt.Encrypt(pass);

            var dto = new EmailUserLoginDto()
            {
                Code = Code,
                Email = Email,
                Password = pass,
                LoginType = 2
            };

            if (EmailType == 1)
            {
                var result = await iiGameServerClient.EmailLogin(dto);
                if (result != null)
                {
                    // A null result does nothing. Success needs both Success true and Code 0, and
                    // a null Data on success leaves the dialog open.
                    if (result.Success && result.Code == 0)
                    {
                        var data = result.Data;
                        if (data != null)
                        {
                            // An empty token leaves the client's current token unchanged.
                            if (!string.IsNullOrEmpty(data.Token))
                            {
                                iiGameServerClient.SetToken(data.Token);
                            }

                            eventAggregator.Publish(new UserInfoEventMessage()
                            {
                                UserDto = data,
                            });

                            // Only the first network card returned is bound. With no cards the
                            // binding is skipped, but the dialog still closes.
                            var networkCards = ComputerHelper.GetNetworkCardDtos();
                            if (networkCards != null && networkCards.Count > 0)
                            {
                                var mac = networkCards.First().MacAdress;
                                await iiGameServerClient.BindUserComputer(data.UserId, mac);
                            }
                            // RequestClose is run through the view's Dispatcher, which puts the
                            // close on the view's UI thread after the awaits.
                            View.Dispatcher.Invoke(() =>
                            {
                                this.RequestClose();
                            });
                        }
                    }
                    else if (result.Code == 10021)
                    {
                        // Specific server codes map to localized messages. Any other failure falls
                        // back to the server's own message, and an empty message shows nothing.
                        windowManager.ShowMessageBoxEx(Language.Login_BS0066, "");
                    }
                    else if (!string.IsNullOrEmpty(result.Message))
                    {
                        windowManager.ShowMessageBoxEx(result.Message, "");
                    }
                }
            }
            else if (EmailType == 2)
            {
                // Reset uses the same validated dto, so a verification code is required here as
                // well.
                var result = await iiGameServerClient.EmailResetPassword(dto);
                if (result != null)
                {
                    if (result.Success && result.Code == 0)
                    {
                        windowManager.ShowMessageBoxEx(Language.Login_BS0067, "");
                        View.Dispatcher.Invoke(() =>
                        {
                            this.RequestClose();
                        });
                    }
                    else if (result.Code == 10010)
                    {
                        windowManager.ShowMessageBoxEx(Language.Login_BS0068, "");
                    }
                    else if (result.Code == 10013)
                    {
                        windowManager.ShowMessageBoxEx(Language.Login_BS0069, "");
                    }
                    else if (!string.IsNullOrEmpty(result.Message))
                    {
                        windowManager.ShowMessageBoxEx(result.Message, "");
                    }
                }
            }

        }

        /// <summary>
        /// Validates only the email, then asks the server to send a code. Unlike Login, exceptions
        /// from the call are caught and their message is shown.
        /// </summary>
        public async void GetVerifyCode()
        {
            EmailErr=PasswordErr=CodeErr = "";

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

            try
            {
                var result = await iiGameServerClient.SendEmailVerifyCode(Email);
                if (result != null)
                {
                    if (result.Success && result.Code == 0)
                    {
                        // The cast expects the bound view to be a RegisterEmailView.
                        // GetVerification is called only when the send succeeded.
                        var view = (RegisterEmailView)View;
                        view.GetVerification();
                    }
                    else if (result.Code == 10013)
                    {
                        windowManager.ShowMessageBoxEx(Language.Login_BS0069, "");
                    }
                    else if (!string.IsNullOrEmpty(result.Message))
                    {
                        windowManager.ShowMessageBoxEx(result.Message, "");
                    }
                }
            }
            catch (Exception ex)
            {
                windowManager.ShowMessageBoxEx(ex.Message, "");
            }
        }

        public void Close()
        {
            this.RequestClose();
        }

        /// <summary>
        /// Bound to a key event on the view. Only Escape closes the dialog, and other keys are
        /// ignored.
        /// </summary>
        public void ESCKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.RequestClose();
            }
        }

        /// <summary>
        /// On a logout message with LoginOut true, the typed email, password and code are cleared.
        /// The error texts and EmailType stay until the next view load.
        /// </summary>
        public void Handle(LoginOutEventMessage message)
        {
            if (message != null && message.LoginOut)
            {
                Email = "";
                Password = "";
                Code = "";
            }
        }

    }
    #endregion

}
