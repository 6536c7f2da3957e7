/*
 * Holds the OSD settings page. On the first view load it copies the stored OsdSetting config into
 * a bindable model and, if the OSD is enabled, opens the OSD window. After that, the change
 * handlers write the model back to the config and publish an OsdSettingEventMessage on a
 * background task. Font, font size and OSD size changes apply at once. Color, background and
 * opacity changes go through a one-shot timer that runs the same save-and-publish on the UI
 * thread. OSD location messages update the stored position.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using Castle.Core.Logging;
using torveNex.ConfigManager;
using Stylet;

namespace torveNex.App.ViewModels
{
    public class OSDSettingViewModel : Screen, IHandle<OsdLocationChangedMessage>
    {
        /// <summary>
        /// Bound by the view; copied from the stored config once in InitConfig and copied back on
        /// every save.
        /// </summary>
        public OsdSettingBindingModels OsdSetting { get; } = new OsdSettingBindingModels();
        
        public int[] FontSizes { get; } = new int[] { 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 30};
        
        /// <summary>
        /// Stays false until the first view load has copied the stored config in. OSDCkecked and
        /// SettingChanged do nothing before then, so early change events cannot write the model's
        /// initial values over the saved settings.
        /// </summary>
        private bool IsInited;
        private System.Threading.Timer Timer;
        
        private IConfigManager<OsdSetting> configManager;
        private OSDViewModel OSDViewModel;
        private IWindowManager windowManager;
        private ILogger logger;
        private ILoggerFactory logFactory;
        private ILanguageManager languageManager;
        private IViewModelFactory viewModelFactory;
        private IEventAggregator eventAggregator;
        public OSDSettingViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, ILoggerFactory logFactory, ILanguageManager languageManager, IViewModelFactory viewModelFactory, IConfigManager<OsdSetting> configManager)
        {
            eventAggregator.Subscribe(this);
            
            this.viewModelFactory = viewModelFactory;
            this.logger = logFactory.Create(GetType());
            this.logFactory = logFactory;
            this.windowManager = windowManager;
            this.languageManager = languageManager;
            this.eventAggregator = eventAggregator;
            this.configManager = configManager;

            // Created without a due time, so it stays idle until one of the change handlers calls
            // Change.
            Timer = new System.Threading.Timer(PageChangedTimerCallback);
        }

        /// <summary>
        /// When enabled, shows the OSD window and creates its view model only if none exists. When
        /// disabled, closes the window and drops the view model, so the next enable builds a new
        /// one. The new state is saved in both cases.
        /// </summary>
        public void OSDCkecked()
        {
            if (IsInited)
            {
                if (OsdSetting.IsShowOSD)
                {
                    if (OSDViewModel == null)
                    {
                        OSDViewModel = viewModelFactory.CreateOSDViewModel();
                    }

                    windowManager.ShowWindow(OSDViewModel);
                }
                else
                {
                    OSDViewModel?.RequestClose();
                    OSDViewModel = null;
                }

                SaveConfig();
            }
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // This guard makes the config load and the first window open happen only once, even if
            // the view loads again.
            if (!IsInited)
            {
                InitConfig();
                IsInited = true;

                if (OsdSetting.IsShowOSD)
                {
                    OSDViewModel = viewModelFactory.CreateOSDViewModel();
                    windowManager.ShowWindow(OSDViewModel);
                }
            }
        }

        public void PageChangedTimerCallback(Object state)
        {
            // Timer callbacks run on a thread-pool thread, so the save and publish are moved to
            // the UI thread.
            Execute.OnUIThread(SettingChanged);
        }
        
        public void FontColorChanged()
        {
            // Each call restarts a single 500 ms countdown with no repeat. Rapid picker changes
            // therefore lead to one save and publish, 500 ms after the last change.
            Timer.Change(500, Timeout.Infinite);
        }
        
        public void OsdBackgroundChanged()
        {
            Timer.Change(500, Timeout.Infinite);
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
            Timer.Change(500, Timeout.Infinite);
        }
        
        public void OsdSizeChanged()
        {
            SettingChanged();
        }

        public void SettingChanged()
        {
            if (IsInited)
            {
                SaveConfig();
                var osdSettingEventMessage = new OsdSettingEventMessage()
                {
                    OsdSetting = OsdSetting,
                };
                
                // Publishing from a pool task lets this method return without waiting for the
                // publish to finish.
                System.Threading.Tasks.Task.Run(() =>
                {
                    eventAggregator.Publish(osdSettingEventMessage);
                });
            }
        }

        private void InitConfig()
        {
            OsdSetting.BackgroundOpacity = configManager.Config.BackgroundOpacity;
            OsdSetting.FontColor = configManager.Config.FontColor.ToColor();
            OsdSetting.FontFamily = configManager.Config.FontFamily;
            OsdSetting.FontSize = configManager.Config.FontSize;
            OsdSetting.IsShowCpuInfo = configManager.Config.IsShowCpuInfo;
            OsdSetting.IsShowGameInfo = configManager.Config.IsShowGameInfo;
            OsdSetting.IsShowGpuInfo = configManager.Config.IsShowGpuInfo;
            OsdSetting.IsShowOSD = configManager.Config.IsShowOSD;
            OsdSetting.OsdBackground = configManager.Config.OsdBackground.ToColor();
            OsdSetting.IsCaptureMouse = configManager.Config.IsCaptureMouse;
            OsdSetting.ScreenLeft = configManager.Config.ScreenLeft;
            OsdSetting.ScreenTop = configManager.Config.ScreenTop;
        }

        /// <summary>
        /// Writes every OSD field back, converting colors with ToColorRGB, then persists the config
        /// through configManager.SaveConfig.
        /// </summary>
        private void SaveConfig()
        {
            configManager.Config.BackgroundOpacity = OsdSetting.BackgroundOpacity;
            configManager.Config.FontColor = OsdSetting.FontColor.ToColorRGB();
            configManager.Config.FontFamily = OsdSetting.FontFamily;
            configManager.Config.FontSize = OsdSetting.FontSize;
            configManager.Config.IsShowCpuInfo = OsdSetting.IsShowCpuInfo;
            configManager.Config.IsShowGameInfo = OsdSetting.IsShowGameInfo;
            configManager.Config.IsShowGpuInfo = OsdSetting.IsShowGpuInfo;
            configManager.Config.IsShowOSD = OsdSetting.IsShowOSD;
            configManager.Config.OsdBackground = OsdSetting.OsdBackground.ToColorRGB();
            configManager.Config.IsCaptureMouse = OsdSetting.IsCaptureMouse;
            configManager.Config.ScreenLeft = OsdSetting.ScreenLeft;
            configManager.Config.ScreenTop = OsdSetting.ScreenTop;
            configManager.SaveConfig();
        }

        /// <summary>
        /// Stores the position reported with the message and saves it immediately.
        /// </summary>
        public void Handle(OsdLocationChangedMessage message)
        {
            OsdSetting.ScreenLeft = message.Left;
            OsdSetting.ScreenTop = message.Top;
            SaveConfig();
        }
    }
}
