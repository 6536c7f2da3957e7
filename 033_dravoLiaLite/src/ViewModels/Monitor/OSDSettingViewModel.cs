/*
 * Runs the overlay settings page. On the first view load, or the first OSDChangedMessage, the
 * saved OsdSetting config is copied into a bindable OsdSettingBindingModels. The overlay window is
 * shown if it is enabled, and the global keyboard hook is wired so the configured key toggles the
 * overlay. Every UI change handler funnels into SettingChanged, which writes the whole model back
 * to config and publishes it as an OsdSettingEventMessage. IsInited gates saving and publishing,
 * so values set while loading are not written back. Turning the overlay off closes its window, and
 * PresentMon capture stops unless game logging still needs it.
 */
using Castle.Core.Logging;
using torveNex.ConfigManager;
using torveNex.Contracts.PresentMon;
using dravoLia.Lite.BindingModels;
using dravoLia.Lite.Controls;
using dravoLia.Lite.EventMessages;
using Stylet;
using System;
using System.Threading;
using System.Windows.Media;

namespace dravoLia.Lite.ViewModels.Monitor
{
    public class OSDSettingViewModel : Screen, IHandle<OsdLocationChangedMessage>
        , IHandle<OSDChangedMessage>
    {
        /// <summary>
        /// False until Load finishes. SaveConfig, SettingChanged, OSDCkecked and LocationLostFocus
        /// do nothing before then.
        /// </summary>
        bool IsInited;
        Timer Timer;
        /// <summary>
        /// Filled in the constructor with 1 to 100: FontSizes[0] is 1 and FontSizes[99] is 100.
        /// </summary>
        public int[] FontSizes { get; } = new int[100];
        public OsdSettingBindingModels OsdSetting
        {
            get { return OsdSetting_; }
            set
            {
                if (object.Equals(OsdSetting_, value))
                {
                    return;
                }

                OsdSetting_ = value;
                OnPropertyChanged(nameof(OsdSetting));
            }
        }
        /// <summary>
        /// The same instance is placed in every OsdSettingEventMessage published here and passed to
        /// LoadConifg.
        /// </summary>
        OsdSettingBindingModels OsdSetting_ = new OsdSettingBindingModels();
        IConfigManager<OsdSetting> configManager;
        /// <summary>
        /// Overlay window. It is created lazily when the overlay is turned on and set to null when
        /// it is turned off, so a new one is created each time the overlay reopens.
        /// </summary>
        OSDViewModel OSDViewModel;
        IWindowManager windowManager;
        ILogger logger;
        ILoggerFactory logFactory;
        ILanguageManager languageManager;
        IViewModelFactory viewModelFactory;
        IEventAggregator eventAggregator;
        IPresentMonCaptureService presentMonCaptureService;

        private bool isFocusable;
        public bool IsFocusable
        {
            get => isFocusable;
            set
            {
                if (isFocusable == value)
                {
                    return;
                }

                isFocusable = value;
                OnPropertyChanged(nameof(IsFocusable));
            }
        }

        /// <summary>
        /// Toggle key compared in Info, default F10. Modifier names must use the "Ctrl" spelling,
        /// because Info rewrites "Control" to "Ctrl" before comparing.
        /// </summary>
        string keyValue = "F10";
        public string KeyValue
        {
            get => keyValue;
            set
            {
                if (string.Equals(keyValue, value, StringComparison.Ordinal))
                {
                    return;
                }

                keyValue = value;
                OnPropertyChanged(nameof(KeyValue));
            }
        }
        public OSDSettingViewModel(IWindowManager windowManager
            , IEventAggregator eventAggregator
            , ILoggerFactory logFactory
            , ILanguageManager languageManager
            , IViewModelFactory viewModelFactory
            , IPresentMonCaptureService presentMonCaptureService
            , IConfigManager<OsdSetting> configManager)
        {
            eventAggregator.Subscribe(this);
            this.viewModelFactory = viewModelFactory;
            this.logger = logFactory.Create(GetType());
            this.logFactory = logFactory;
            this.windowManager = windowManager;
            this.languageManager = languageManager;
            this.eventAggregator = eventAggregator;

            this.configManager = configManager;
            this.presentMonCaptureService = presentMonCaptureService;
            this.Timer = new Timer(this.PageChangedTimerCallback);
            for (var i = 0; i < 100; i++)
            {
                this.FontSizes[i] = i + 1;
            }
        }

        /// <summary>
        /// Applies IsShowOSD after it has changed. It records the flag in ConstConfig.IsOpenOSD,
        /// then either shows the overlay and sends it the current settings, or closes the overlay
        /// and drops it.
        /// </summary>
        public void OSDCkecked()
        {
            if (IsInited)
            {
                ConstConfig.IsOpenOSD = OsdSetting.IsShowOSD;
                if (this.OsdSetting.IsShowOSD)
                {
                    if (this.OSDViewModel == null)
                    {
                        this.OSDViewModel = viewModelFactory.CreateOSDViewModel();
                    }

                    this.windowManager.ShowWindow(this.OSDViewModel);
                    this.OSDViewModel.LoadConifg(new OsdSettingEventMessage()
                    {
                        OsdSetting = OsdSetting
                    });
                }
                else
                {
                    this.OSDViewModel?.RequestClose();
                    this.OSDViewModel = null;
                    // PresentMon capture is shared with game logging, so it is stopped only when
                    // both ConstConfig flags are false.
                    if (!ConstConfig.IsOpenGameLog && !ConstConfig.IsOpenOSD)
                    {
                        presentMonCaptureService.StopCaptureService();
                    }
                }
                SaveConfig();
            }
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            Load();
        }

        /// <summary>
        /// Runs once; later calls do nothing. Here the window is shown without LoadConifg, unlike
        /// in OSDCkecked.
        /// </summary>
        public void Load()
        {
            if (!this.IsInited)
            {

                InitConfig();

                if (this.OsdSetting.IsShowOSD)
                {
                    if (this.OSDViewModel == null)
                    {
                        this.OSDViewModel = viewModelFactory.CreateOSDViewModel();
                    }
                    this.windowManager.ShowWindow(this.OSDViewModel);


                }
                // The hook may be null; in that case the toggle key has no effect.
                if (ConstConfig.keyboardHook != null)
                    ConstConfig.keyboardHook.RteKey += Info;
                // Set last, so the assignments made in InitConfig do not trigger saving or
                // publishing.
                IsInited = true;
            }
        }

        /// <summary>
        /// Key handler from the hook. On a match it flips IsShowOSD and applies the change through
        /// OSDCkecked, which saves as well.
        /// </summary>
        private void Info(string Key)
        {
            Key = Key.Replace("Control", "Ctrl");
            if (Key == KeyValue)
            {
                OsdSetting.IsShowOSD = !OsdSetting.IsShowOSD;
                OSDCkecked();
                SaveConfig();
            }
        }
        protected override void OnClose()
        {
            ConstConfig.keyboardHook?.Stop();
        }

        /// <summary>
        /// Runs on a thread-pool thread and takes the same save-and-publish path as the UI
        /// handlers.
        /// </summary>
        public void PageChangedTimerCallback(object state)
        {
            SettingChanged();
        }

        public void FontColorChanged()
        {
            SettingChanged();
        }

        public void OsdBackgroundChanged()
        {
            SettingChanged();
        }

        public void FontChanged()
        {
            SettingChanged();
        }

        public void FontSizeChanged()
        {
            SettingChanged();
        }

        public void BackgroundOpacityChanged()
        {
            SettingChanged();
        }

        public void OsdSizeChanged()
        {
            SettingChanged();
        }

        /// <summary>
        /// 颜色控件内部改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public void ColorChanged(object sender, ColorEventArgs eventArgs)
        {
            SettingChanged();
        }

        /// <summary>
        /// Common path for every control change: it saves the whole model, then publishes it so
        /// listeners receive the new values.
        /// </summary>
        public void SettingChanged()
        {
            if (IsInited)
            {
                SaveConfig();
                var message = new OsdSettingEventMessage()
                {
                    OsdSetting = OsdSetting
                };

                eventAggregator.Publish(message);
            }
        }

        /// <summary>
        /// Copies each saved value into the binding model. Any new setting must be added both here
        /// and in SaveConfig, or it will not survive a restart.
        /// </summary>
        private void InitConfig()
        {
            this.OsdSetting.BackgroundOpacity = this.configManager.Config.BackgroundOpacity;
            this.OsdSetting.FontColor = this.configManager.Config.FontColor.ToColor();
            this.OsdSetting.FontFamily = this.configManager.Config.FontFamily;
            this.OsdSetting.FontSize = this.configManager.Config.FontSize;
            this.OsdSetting.IsShowCpuInfo = this.configManager.Config.IsShowCpuInfo;
            this.OsdSetting.IsShowGameInfo = this.configManager.Config.IsShowGameInfo;
            this.OsdSetting.IsShowGpuInfo = this.configManager.Config.IsShowGpuInfo;
            this.OsdSetting.IsShowOSD = this.configManager.Config.IsShowOSD;
            this.OsdSetting.OsdBackground = this.configManager.Config.OsdBackground.ToColor();
            this.OsdSetting.IsCaptureMouse = this.configManager.Config.IsCaptureMouse;
            this.OsdSetting.ScreenLeft = this.configManager.Config.ScreenLeft;
            this.OsdSetting.ScreenTop = this.configManager.Config.ScreenTop;
            this.OsdSetting.WindowScale = this.configManager.Config.WindowScale;
            // ScaleSelectedIndex lives on this view model rather than on OsdSetting, so it is
            // loaded and saved separately.
            ScaleSelectedIndex = this.configManager.Config.ScaleSelectedIndex;
            this.OsdSetting.OSDModelIndex = this.configManager.Config.OSDModelIndex;
            this.OsdSetting.IsOpenEffects = this.configManager.Config.IsOpenEffects;
            this.OsdSetting.OsdModelBackgroundOpacity = this.configManager.Config.OsdModelBackgroundOpacity;
            this.OsdSetting.SkinSelectedIndex = this.configManager.Config.SkinSelectedIndex;
            // A saved index of -1 is replaced by 0, so the first skin is selected.
            if (OsdSetting.SkinSelectedIndex == -1)
            {
                OsdSetting.SkinSelectedIndex = 0;
            }
            this.OsdSetting.PureModeSelectedIndex = this.configManager.Config.PureModeSelectedIndex;
            this.OsdSetting.IsOpenGameTitle = this.configManager.Config.IsOpenGameTitle;
            ConstConfig.IsOpenOSD = OsdSetting.IsShowOSD;
        }

        /// <summary>
        /// Writes every field back, converting colours with ToColorRGB, then saves. It does nothing
        /// until Load has finished.
        /// </summary>
        private void SaveConfig()
        {
            if (this.IsInited)
            {
                configManager.Config.BackgroundOpacity = this.OsdSetting.BackgroundOpacity;
                this.configManager.Config.FontColor = this.OsdSetting.FontColor.ToColorRGB();
                this.configManager.Config.FontFamily = this.OsdSetting.FontFamily;
                this.configManager.Config.FontSize = this.OsdSetting.FontSize;
                this.configManager.Config.IsShowCpuInfo = this.OsdSetting.IsShowCpuInfo;
                this.configManager.Config.IsShowGameInfo = this.OsdSetting.IsShowGameInfo;
                this.configManager.Config.IsShowGpuInfo = this.OsdSetting.IsShowGpuInfo;
                this.configManager.Config.IsShowOSD = this.OsdSetting.IsShowOSD;
                this.configManager.Config.OsdBackground = this.OsdSetting.OsdBackground.ToColorRGB();
                this.configManager.Config.IsCaptureMouse = this.OsdSetting.IsCaptureMouse;
                this.configManager.Config.ScreenLeft = this.OsdSetting.ScreenLeft;
                this.configManager.Config.ScreenTop = this.OsdSetting.ScreenTop;
                this.configManager.Config.WindowScale = this.OsdSetting.WindowScale;
                this.configManager.Config.ScaleSelectedIndex = ScaleSelectedIndex;
                this.configManager.Config.OSDModelIndex = this.OsdSetting.OSDModelIndex;
                this.configManager.Config.IsOpenEffects = this.OsdSetting.IsOpenEffects;
                this.configManager.Config.OsdModelBackgroundOpacity = this.OsdSetting.OsdModelBackgroundOpacity;
                this.configManager.Config.SkinSelectedIndex = this.OsdSetting.SkinSelectedIndex;
                this.configManager.Config.PureModeSelectedIndex = this.OsdSetting.PureModeSelectedIndex;
                this.configManager.Config.IsOpenGameTitle = this.OsdSetting.IsOpenGameTitle;
                this.configManager.SaveConfig();
            }
        }

        /// <summary>
        /// Position reported by the overlay. It is saved, but unlike SettingChanged no
        /// OsdSettingEventMessage is published.
        /// </summary>
        public void Handle(OsdLocationChangedMessage message)
        {
            OsdSetting.ScreenLeft = message.Left;
            OsdSetting.ScreenTop = message.Top;
            SaveConfig();
        }

        private int scaleSelectedIndex;
        public int ScaleSelectedIndex
        {
            get => scaleSelectedIndex;
            set
            {
                if (scaleSelectedIndex == value)
                {
                    return;
                }

                scaleSelectedIndex = value;
                OnPropertyChanged(nameof(ScaleSelectedIndex));
            }
        }

        /// <summary>
        /// Same save-and-publish as SettingChanged, used when the position fields lose focus after
        /// editing.
        /// </summary>
        public void LocationLostFocus()
        {
            if (this.IsInited)
            {
                SaveConfig();
                var message = new OsdSettingEventMessage()
                {
                    OsdSetting = this.OsdSetting
                };
                eventAggregator.Publish(message);
            }
        }

        /// <summary>
        /// Toggles the overlay from outside the page, loading first if the page was never shown.
        /// For example, with IsShowOSD false it becomes true and the window opens.
        /// </summary>
        public void Handle(OSDChangedMessage message)
        {
            if (!this.IsInited)
            {
                Load();
            }
            if (!OsdSetting.IsShowOSD)
            {
                OsdSetting.IsShowOSD = true;
                OSDCkecked();
            }
            else
            {
                OsdSetting.IsShowOSD = false;
                OSDCkecked();
            }
        }

        /// <summary>
        /// Starts at 100. BackgroundColorAction sets it to 0, and nothing in this class sets it
        /// back.
        /// </summary>
        private int skip = 100;
        public int Skip
        {
            get => skip;
            set
            {
                if (skip == value)
                {
                    return;
                }

                skip = value;
                OnPropertyChanged(nameof(Skip));
            }
        }
        public void BackgroundColorAction()
        {
            this.Skip = 0;
        }

    }
}
