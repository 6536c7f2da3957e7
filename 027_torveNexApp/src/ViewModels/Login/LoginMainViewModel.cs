/*
 * Drives the login landing screen: it tracks whether a user is signed in and whether the UI
 * language is Chinese, and it gates the phone, WeChat and email login dialogs behind acceptance of
 * the value-added service agreement. The three login view models are created once in the
 * constructor and reused each time their dialog opens. Agreement state lives in IsSign. It is
 * loaded from the config on the first view load, written back by SaveConfig, and shared through
 * ProtocoEventMessage, which this class also handles. LanguageChangedEventMessage recomputes
 * IsChinese.
 */
using System;
using Stylet;
using torveNex.ConfigManager;
using torveNex.App.EventMessages;

namespace torveNex.App.ViewModels.Login
{
    public class LoginMainViewModel : Screen, IHandle<ProtocoEventMessage>, IHandle<LanguageChangedEventMessage>
    {
        #region 字段

        private LoginViewModel LoginViewModel;
        private WeChatLoginViewModel WeChatLoginViewModel;
        private LoginEmailViewModel LoginEmailViewModel;
        private IViewModelFactory viewModelFactory;
        private IWindowManager windowManager;
        private IEventAggregator eventAggregator;
        private IConfigManager<ProtocoConfig> configManager;
        private ILanguageManager languageManager;
        /// <summary>
        /// Set on the first OnViewLoaded. Until then SaveConfig writes nothing, so a save before
        /// the view loads cannot overwrite the stored IsSign with the default false.
        /// </summary>
        private bool Init = false;
        //判断是否登录
        private bool isLogin;

        /// <summary>
        /// Mirrors whether ConstConfig.UserDto is non-null, but is refreshed only in OnViewLoaded.
        /// The setter raises change notification only when the value actually changes.
        /// </summary>
        public bool IsLogin
        {
            get { return isLogin; }
            set
            {
                if (this.isLogin == value)
                    return;

                this.isLogin = value;
                NotifyOfPropertyChange(() => IsLogin);
            }
        }

        private bool isChinese;

        public bool IsChinese
        {
            get { return isChinese; }
            set
            {
                if (this.isChinese == value)
                    return;

                this.isChinese = value;
                NotifyOfPropertyChange(() => IsChinese);
            }
        }


        #endregion

        #region 构造函数

        public LoginMainViewModel(IViewModelFactory viewModelFactory, IWindowManager windowManager,
            IConfigManager<ProtocoConfig> configManager, IEventAggregator eventAggregator
            , ILanguageManager languageManager)
        {
            eventAggregator.Subscribe(this);
            this.eventAggregator = eventAggregator;
            this.windowManager = windowManager;
            this.viewModelFactory = viewModelFactory;
            this.configManager = configManager;
            this.languageManager = languageManager;
            this.LoginViewModel = viewModelFactory.CreateLoginViewModel();
            this.WeChatLoginViewModel = viewModelFactory.CreateWeChatLoginViewModel();
            this.LoginEmailViewModel = viewModelFactory.CreateLoginEmailViewModel();
        }

        /// <summary>
        /// Runs on each view load. The login and language flags are recomputed every time, while
        /// the stored agreement flag is read only on the first load.
        /// </summary>
        protected override void OnViewLoaded()
        {
            if (ConstConfig.UserDto == null)
            {
                IsLogin = false;
            }
            else
            {
                IsLogin = true;
            }

            this.IsChinese = languageManager.CurrentLanguage == "zh-CN";

            if (!Init)
            {
                Init = true;
                InitConfig();
            }
        }

        /// <summary>
        /// Called only after Init has been set, so the guard passes and IsSign takes the persisted
        /// value.
        /// </summary>
        private void InitConfig()
        {
            if (Init)
            {
                IsSign = configManager.Config.IsSign;
            }
        }

        public void SaveConfig()
        {
            if (Init)
            {
                configManager.Config.IsSign = IsSign;
                configManager.SaveConfig();
            }
        }

        #endregion

        #region 打开登录窗口

        /// <summary>
        /// Each login entry point opens the agreement dialog instead of logging in while IsSign is
        /// false, and returns without showing the login dialog even if the user accepts. The user
        /// must then invoke the action again.
        /// </summary>
        public void LoginPhone()
        {
            if (!IsSign)
            {
                ShowProtocol();
                return;
            }
            // The same LoginViewModel instance is reused, so phone and code are cleared to keep
            // the previous attempt's input from showing.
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
            windowManager.ShowDialog(LoginEmailViewModel);
        }
        #endregion

        #region 增值服务协议
        private bool isSign;

        public bool IsSign
        {
            get { return isSign; }
            set
            {
                if (this.isSign == value)
                    return;

                this.isSign = value;
                NotifyOfPropertyChange(() => IsSign);
            }
        }

        private ProtocolViewModel ProtocolViewModel;

        /// <summary>
        /// ShowDialog is modal, so ProtocolViewModel.IsSign is read only after the dialog closes.
        /// The instance is cached and keeps its last state across openings.
        /// </summary>
        public void ShowProtocol()
        {
            if (ProtocolViewModel == null)
            {
                ProtocolViewModel = viewModelFactory.CreateProtocolViewModel();
            }
            windowManager.ShowDialog(ProtocolViewModel);
            IsSign = ProtocolViewModel.IsSign;
            SaveConfig();

            // This instance is subscribed too, so it receives its own message. The equality check
            // in IsSign makes that a no-op here.
            eventAggregator.Publish(new ProtocoEventMessage()
            {
                IsSign = IsSign
            });

        }

        /// <summary>
        /// Persists and broadcasts IsSign as it already stands, without opening the agreement
        /// dialog.
        /// </summary>
        public void SignCheck()
        {
            SaveConfig();

            eventAggregator.Publish(new ProtocoEventMessage()
            {
                IsSign = IsSign
            });
        }
        /// <summary>
        /// Keeps IsSign in step with agreement changes published elsewhere. The value is not saved
        /// here.
        /// </summary>
        public void Handle(ProtocoEventMessage message)
        {
            IsSign = message.IsSign;
        }

        #endregion

        #region 中英文切换
        public void Handle(LanguageChangedEventMessage message)
        {
            IsChinese = languageManager.CurrentLanguage == "zh-CN";
        }
        #endregion
    }
}
