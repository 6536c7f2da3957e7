/*
 * Drives the main window: the constructor wires up services and starts a version-statistics call,
 * OnViewLoaded runs the one-time startup, and AppClosed tears everything down and ends the
 * process. Startup loads the hardware monitor and the Lite service off the UI thread while IsWait
 * is true, then creates the four child view models that the window binds to through
 * change-notifying properties. Event-aggregator handlers keep the nickname, level title, avatar
 * and the open/exit captions in step with login, logout, profile edit, avatar and language
 * messages. Login and SkipHomePage move the tab selection, but do nothing while startup is still
 * waiting.
 */
using System.Windows.Media.Imaging;
using Stylet;
using Language = dravoLia.Lite.Language;
using dravoLia.Lite.EventMessages;
using Castle.Core.Logging;
using System;
using System.IO;
using System.Threading.Tasks;
using torveNex.ConfigManager;
using torveNex.Web.nordeTiaServer;
using torveNex.Contracts.Hardware;
using System.Windows;
using dravoLia.Lite.Service;
using dravoLia.Lite.Utils;
using torveNex.Contracts.LED;
using Hotkey.WPF;
using System.Resources;
using Newtonsoft.Json;

namespace dravoLia.Lite.ViewModels
{
    /// <summary>
    /// 主界面视图模型
    /// </summary>
    internal class ShellViewModel : Screen, IHandle<UserInfoEventMessage>, IHandle<LoginOutEventMessage>, IHandle<EditUserInfoEventMessage>, IHandle<LanguageChangedEventMessage>, IHandle<HeadPortraitsEventMessage>
    {
        #region 内部字段
        /// <summary>
        /// 日志组件
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// 退出语言
        /// </summary>
        private string exitLang;
        /// <summary>
        /// 打开语言
        /// </summary>
        private string openLang;
        /// <summary>
        /// 系统信息视图控件
        /// </summary>
        private SystemInfoViewModel systemInfoViewModel;
        /// <summary>
        /// 设置视图控件
        /// </summary>
        private SettingViewModel settingViewModel;
        /// <summary>
        /// 硬件视图控件
        /// </summary>
        private HardwareViewModel hardwareViewModel;
        /// <summary>
        /// 概览视图控件
        /// </summary>
        private MonitorViewModel monitorViewModel;
        /// <summary>
        /// 视图模型工厂
        /// </summary>
        private IViewModelFactory _viewModelFactory;
        /// <summary>
        /// 硬件服务
        /// </summary>
        private IHardwareMonitor _hardwareMonitor;
        /// <summary>
        /// 配置服务
        /// </summary>
        private ILiteService _LiteService;
        /// <summary>
        /// 日志工厂
        /// </summary>
        private ILoggerFactory loggerFactory;
        /// <summary>
        /// 配置文件工厂
        /// </summary>
        private IConfigManagerFactory configManagerFactory;
        /// <summary>
        /// 常规配置
        /// </summary>
        private IConfigManager<NormalConfig> normalConfigManager;
        /// <summary>
        /// 事件总线
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Guards OnViewLoaded so the startup sequence runs once per instance; it becomes true only
        /// at the end of that sequence, after the child view models exist.
        /// </summary>
        private bool Loaded;
        /// <summary>
        /// 等待服务初始化
        /// </summary>
        private bool isWait;
        /// <summary>
        /// 选择界面索引
        /// </summary>
        private int selectedIndex;
        #endregion

        #region 公开属性
        /// <summary>
        /// 退出语言
        /// </summary>
        public string ExitLang
        {
            get { return exitLang; }
            set
            {
                // Ordinal comparison means a change in case alone counts as a new value, while an
                // identical string returns early and raises no PropertyChanged event.
                if (string.Equals(exitLang, value, StringComparison.Ordinal))
                {
                    return;
                }

                exitLang = value;
                this.NotifyOfPropertyChange(() => ExitLang);
            }
        }

        /// <summary>
        /// 打开语言
        /// </summary>
        public string OpenLang
        {
            get { return openLang; }
            set
            {
                if (string.Equals(openLang, value, StringComparison.Ordinal))
                {
                    return;
                }

                openLang = value;
                this.NotifyOfPropertyChange(() => OpenLang);
            }
        }
        /// <summary>
        /// 系统信息视图
        /// </summary>
        public SystemInfoViewModel SystemInfoViewModel
        {
            get => systemInfoViewModel;
            set
            {
                // Object.Equals handles null on either side, so assigning null to an already-null
                // property raises no notification.
                if (Equals(systemInfoViewModel, value))
                {
                    return;
                }
                systemInfoViewModel = value;
                this.NotifyOfPropertyChange(() => SystemInfoViewModel);
            }
        }
        /// <summary>
        /// 设置视图
        /// </summary>
        public SettingViewModel SettingViewModel
        {
            get => settingViewModel;
            set
            {
                if (Equals(settingViewModel, value))
                {
                    return;
                }
                settingViewModel = value;
                this.NotifyOfPropertyChange(() => SettingViewModel);
            }
        }
        /// <summary>
        /// 硬件视图
        /// </summary>
        public HardwareViewModel HardwareViewModel
        {
            get => hardwareViewModel;
            set
            {
                if (Equals(hardwareViewModel, value))
                {
                    return;
                }
                hardwareViewModel = value;
                this.NotifyOfPropertyChange(() => HardwareViewModel);
            }
        }
        /// <summary>
        /// 概览视图
        /// </summary>
        public MonitorViewModel MonitorViewModel
        {
            get => monitorViewModel;
            set
            {
                if (Equals(monitorViewModel, value))
                {
                    return;
                }
                monitorViewModel = value;
                this.NotifyOfPropertyChange(() => MonitorViewModel);
            }
        }

        /// <summary>
        /// 判断用户等级
        /// </summary>
        private string levelTitle = Language.MainView_BS0006;

        /// <summary>
        /// 用户等级图片
        /// </summary>
        private BitmapImage imageSource = new BitmapImage(new Uri("/Resource/Images/Controls/logo.png", UriKind.Relative));
        /// <summary>
        /// 登录文本
        /// </summary>
        private string nickName = Language.MainView_BS00012;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="viewModelFactory">首页控件工厂</param>
        /// <param name="hardwareMonitor">硬件监控接口</param>
        /// <param name="loggerFactory">日志工厂接口</param>
        /// <param name="iiGameServerClient">服务器接口</param>
        /// <param name="configManagerFactory">配置文件工厂</param>
        /// <param name="_LiteService">Lite服务接口</param>
        /// <param name="eventAggregator">事件总线</param>
        /// <param name="normalConfigManager">常规配置接口</param>
        public ShellViewModel(IViewModelFactory viewModelFactory, IHardwareMonitor hardwareMonitor, ILoggerFactory loggerFactory, IiGameServerClient iiGameServerClient, IConfigManagerFactory configManagerFactory, ILiteService _LiteService, IEventAggregator eventAggregator, IConfigManager<NormalConfig> normalConfigManager)
        {
            //事件订阅
            eventAggregator.Subscribe(this);
            // The aggregator is kept so other members can use it. Subscribe runs before any other
            // setup, so the handlers below can receive messages even before the view has loaded.
            _eventAggregator = eventAggregator;

            //当前窗体名称
            DisplayName = "dravoLia.Lite";

            //初始化View和ViewModel
            _viewModelFactory = viewModelFactory;

            //初始化硬件监控服务
            _hardwareMonitor = hardwareMonitor;

            //初始化日志工厂和日志服务
            this.loggerFactory = loggerFactory;
            // The logger is created for the runtime type, so log entries from LoadViewModel are
            // attributed to this view model.
            _logger = loggerFactory.Create(this.GetType());

            this.configManagerFactory = configManagerFactory;
            //初始化服务接口
            this._LiteService = _LiteService;
            //初始化常规配置
            this.normalConfigManager = normalConfigManager;

            //初始化翻译文字
            ExitLang = Language.Shell_BS0000;
            // These assignments go through the property setters. The fields start null, so each
            // assignment raises one change notification.
            OpenLang = Language.Shell_BS0001;

            //删除广告资源文件夹
            string fileName = Directory.GetCurrentDirectory() + "\\Resource\\Advertising";
            // The path is built from the process's current working directory, not from the
            // executable's folder. Directory.Delete with recursive set to true removes the folder
            // and all of its contents, and the Exists check skips the call when the folder is
            // absent.
            if (Directory.Exists(fileName))
            {
                Directory.Delete(fileName, true);
            }

            //添加版本统计记录
            Task.Run(() => iiGameServerClient.VersionStatistics());
        }

        #endregion

        #region 加载初始化方法

        /// <summary>
        /// 等待服务初始化
        /// </summary>
        public bool IsWait
        {
            get { return isWait; }
            set
            {
                if (isWait == value)
                {
                    return;
                }
                isWait = value;
                this.NotifyOfPropertyChange(() => IsWait);
            }
        }

        /// <summary>
        /// 界面加载完成后触发的事件
        /// </summary>
        protected override async void OnViewLoaded()
        {
            // Returns at once on a repeat load, which also skips base.OnViewLoaded and leaves the
            // keyboard hook and services untouched.
            if (Loaded)
            {
                return;
            }

            //基类加载
            base.OnViewLoaded();

            //界面加载完成执行初始化
            InitConfig();

            //初始化按键钩子
            if (ConstConfig.keyboardHook == null)
            {
                // The hook lives in a static field shared by the whole process. It is created and
                // started only when that field is null, so a second shell instance reuses the
                // running hook.
                ConstConfig.keyboardHook = new ScanerHook();
                ConstConfig.keyboardHook.Start();
            }

            //等待其他服务加载完成
            this.IsWait = true;
            // The hardware monitor loads before the Lite service, and both run on a thread-pool
            // thread, so the window stays responsive while IsWait shows the waiting state. After
            // the await, execution resumes on the captured WPF context, so the taskbar init and
            // LoadViewModel run on the UI thread.
            await Task.Run(() =>
            {
                //加载硬件监控服务
                this._hardwareMonitor.Load();

                //初始化服务接口
                this._LiteService.Load();
            });

            //设置界面包括心跳
            _LiteService.GetTaskbarAPIService().Init();

            //设置服务状态
            ConstConfig.ServiceState = true;

            #region 加载视图
            //加载视图模型
            this.LoadViewModel();

            //安装耳机驱动
            nordeTiaAudioHelper.InstallingHeadsetDriver();

            // Set only after every child view model is created and the headset driver step has
            // returned, so the early-return guard above covers only a fully completed startup.
            Loaded = true;

            //关闭等界面
            this.IsWait = false;
            #endregion

            //开机启动隐藏窗口
            IsHideWindow();
        }

        /// <summary>
        /// Runs after IsWait is cleared. When minimize-at-startup is on, InitConfig has already
        /// minimized the window, and this call then hides it completely once loading has finished.
        /// The cast assumes the attached view is a Window.
        /// </summary>
        private void IsHideWindow()
        {
            if (normalConfigManager.Config.IsMinimizeAtStartup && View != null)
            {
                ((Window)this.View).Hide();
            }
        }

        /// <summary>
        /// 开机启动隐藏界面
        /// </summary>
        private void InitConfig()
        {
            // Minimizes the window before the services load, so when the startup option is on, the
            // waiting state is not shown in front of the user.
            if (normalConfigManager.Config.IsMinimizeAtStartup && View != null)
            {
                //最小化显示
                ((Window)this.View).WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// 加载视图模型
        /// </summary>
        private void LoadViewModel()
        {
            //系统信息视图
            this.SystemInfoViewModel = _viewModelFactory.CreateSystemInfoViewModel();
            // Creation order is SystemInfo, Hardware, Monitor, Setting. Each assignment raises
            // PropertyChanged, so the bound region fills in as soon as its model exists, and the
            // numbered log lines show how far loading got.
            _logger.Info("模块ViewModel加载 (1/4) SystemInfo模块OK");
            //硬件视图
            this.HardwareViewModel = _viewModelFactory.CreateHardwareViewModel();
            _logger.Info("模块ViewModel加载 (2/4) Hardware模块OK");
            //概览视图
            this.MonitorViewModel = _viewModelFactory.CreateMonitorViewModel();
            // OSDSettingViewModel.Load runs right after the monitor view model is created, before
            // its "(3/4)" log line is written, so the OSD settings are loaded before
            // SettingViewModel is created.
            this.MonitorViewModel.OSDSettingViewModel.Load();
            _logger.Info("模块ViewModel加载 (3/4) Monitor模块OK");
            //设置视图
            this.SettingViewModel = _viewModelFactory.CreateSettingViewModel();
            _logger.Info("模块ViewModel加载 (4/4) Setting模块OK");
        }
        #endregion

        #region 主窗体事件
        /// <summary>
        /// 应用程序打开
        /// </summary>
        public void AppOpen()
        {
        }

        /// <summary>
        /// 主程序关闭
        /// </summary>
        public void AppClosed()
        {
            //杀监听的进程
            Utils.Utils.CloseMonitorProcess();
            // The null-conditional operators allow shutdown before LoadViewModel has run, when
            // MonitorViewModel is still null.
            this.MonitorViewModel?.TaskbarSettingViewModel?.Close();

            //关闭服务
            this._LiteService?.UnLoad();

            //关闭硬件监控服务
            this._hardwareMonitor?.Unload();

            //关闭应用
            Application.Current.Shutdown();

            //清空进程
            Environment.Exit(0);
        }
        #endregion 主窗体事件


        /// <summary>
        /// 选择界面初始化设置
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // Assigning the current index again raises no notification. Login sets this to 3
                // and SkipHomePage sets it to 0.
                if (selectedIndex == value)
                {
                    return;
                }
                this.selectedIndex = value;
                this.NotifyOfPropertyChange(() => SelectedIndex);
            }
        }



        /// <summary>
        /// 判断用户等级
        /// </summary>
        public string LevelTitle
        {
            get { return levelTitle; }
            set
            {
                if (string.Equals(levelTitle, value, StringComparison.Ordinal))
                {
                    return;
                }

                levelTitle = value;
                this.NotifyOfPropertyChange(() => LevelTitle);
            }
        }

        /// <summary>
        /// 用户等级图片
        /// </summary>
        public BitmapImage ImageSource
        {
            get
            {
                return imageSource;
            }
            set
            {
                if (Equals(imageSource, value))
                {
                    return;
                }
                imageSource = value;
                this.NotifyOfPropertyChange(() => ImageSource);
            }
        }
        /// <summary>
        /// 登录文本
        /// </summary>
        public string NickName
        {
            get { return nickName; }
            set
            {
                if (string.Equals(nickName, value, StringComparison.Ordinal))
                {
                    return;
                }
                nickName = value;
                this.NotifyOfPropertyChange(() => NickName);
            }
        }
        public void Login()
        {
            // Ignored while startup is still waiting, because SettingViewModel has not been
            // created yet.
            if (IsWait)
            {
                return;
            }
            SelectedIndex = 3;
            // Moves the main selection to index 3 and the setting view model's own selection to 1.
            // The nested index is set only when SettingViewModel exists.
            if (SettingViewModel != null)
            {
                SettingViewModel.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// 接受登录消息媒介
        /// </summary>
        /// <param name="message">登录消息媒介</param>
        public void Handle(UserInfoEventMessage message)
        {
            // The UI update is sent through Execute.OnUIThread, because the aggregator may deliver
            // the message on a background thread. An exception surfaced by the dispatch is
            // discarded. A malformed HeadImgUrl that makes the Uri constructor throw therefore
            // leaves the old avatar, but NickName and LevelTitle have already been assigned by
            // then.
            try
            {
                Execute.OnUIThread(() =>
                {
                    if (message.UserDto != null)
                    {
                        this.NickName = message.UserDto.NickName;
                        this.LevelTitle = message.UserDto.LevelTitle;

                        // An empty or null HeadImgUrl keeps the current avatar instead of clearing
                        // it.
                        if (!string.IsNullOrEmpty(message.UserDto.HeadImgUrl))
                        {
                            this.ImageSource = new BitmapImage(new Uri(message.UserDto.HeadImgUrl, UriKind.RelativeOrAbsolute));
                        }
                    }
                });

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 编辑接受登录消息媒介
        /// </summary>
        /// <param name="message">登录消息媒介</param>
        public void Handle(EditUserInfoEventMessage message)
        {
            try
            {
                // Unlike the login handler, this one updates only NickName and goes through the
                // attached view's Dispatcher, so it needs View to be set. An exception thrown here
                // is discarded.
                View.Dispatcher.Invoke(() =>
                {
                    if (message.UserDto != null)
                    {
                        this.NickName = message.UserDto.NickName;
                    }
                });

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 退出登录消息媒介
        /// </summary>
        /// <param name="message">退出登录消息媒介</param>
        public void Handle(LoginOutEventMessage message)
        {
            // Restores the same defaults as the field initializers: the Language.MainView_BS00012
            // text, the bundled logo image and the Language.MainView_BS0006 title.
            this.View.Dispatcher.Invoke(() =>
            {
                this.NickName = Language.MainView_BS00012;
                this.ImageSource = new BitmapImage(new Uri("/Resource/Images/Controls/logo.png", UriKind.Relative));
                this.LevelTitle = Language.MainView_BS0006;
            });
        }

        public void SkipHomePage()
        {
            // Like Login, this does nothing while IsWait is true. Otherwise it returns the main
            // selection to index 0.
            if (IsWait)
            {
                return;
            }
            this.SelectedIndex = 0;
        }

        /// <summary>
        /// 语言改变媒介
        /// </summary>
        /// <param name="message">语言改变媒介</param>
        public void Handle(LanguageChangedEventMessage message)
        {
            //更改退出
            ExitLang = Language.Shell_BS0000;
            //更改打开
            OpenLang = Language.Shell_BS0001;
        }

        /// <summary>
        /// 头像改变
        /// </summary>
        /// <param name="message">头像改变媒介</param>
        public void Handle(HeadPortraitsEventMessage message)
        {
            // Only a null message is filtered out. The Uri is built with
            // UriKind.RelativeOrAbsolute, so both relative resource paths and absolute URLs are
            // accepted.
            if (message != null)
            {
                this.ImageSource = new BitmapImage(new Uri(message.HeadImgUrl, UriKind.RelativeOrAbsolute));
            }
        }
    }
}
