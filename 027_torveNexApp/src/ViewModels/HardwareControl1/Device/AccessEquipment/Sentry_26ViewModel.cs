/*
 * Sets up one headset product, Sentry_26. The constructor gets an audio device manager for it,
 * installs the driver synchronously, initialises the device and, if the driver is not ready,
 * offers to restart the machine. It then builds the tips, settings, custom-equalizer and
 * virtual-surround child view models, which all share the one manager, config manager and tips
 * instance. It reacts to requests to make the headset the default device and to messages that
 * supply a background image. On application exit it disposes the settings child and then the
 * manager.
 */
using evreNia.Audio.CSharp.Common;
using evreNia.Contracts.Audio.Enum;
using evreNia.Contracts.Audio.Interface;
using torveNex.App.BindingModels;
using torveNex.App.Common;
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.App.ViewModels.HardwareControl1.Base;
using torveNex.App.Views.HardwareControl1.Device.AccessEquipment;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using Castle.Core.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Stylet;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace torveNex.App.ViewModels.HardwareControl1.Device.AccessEquipment
{
    public class Sentry_26ViewModel :
        BaseDevice,
        IHandle<SwitchAudioDeviceToDefault>,
        IHandle<EarphoneBackgroundOutEventMessage>,
        IDisposable
    {
        private readonly IAudioDeviceManager deviceManager;
        private readonly IConfigManager<Sentry_26Config> configManager;
        private readonly IViewModelFactory viewModelFactory;
        private readonly IEventAggregator eventAggregator;
        private readonly IWindowManager windowManager;
        private readonly ILogger logger;

        public Sentry_26ViewModel(
            evreNia.Contracts.Audio.Interface.IiGameAudioFactory apiFacotry,
            IConfigManager<Sentry_26Config> configManager,
            ILoggerFactory logFactory,
            IViewModelFactory viewModelFactory,
            IEventAggregator eventAggregator,
            IWindowManager windowManager)
        {
            IsSupportLED = false;
            IsGlobalLighting = false;
            DeviceType = DeviceType.Earphone;
            DisplayName = "Corvane SIGAPES 系列耳机";
            Series = "Corvane SIGAPES";
            Epithet = "SENTRY 哨兵";
            // This manager is bound to the Sentry_26 product, and the same instance is handed to
            // every child view model created below.
            deviceManager = apiFacotry.CreateAudioDeviceManager(EnumAudioProduct.Sentry_26);
            this.configManager = configManager;
            this.viewModelFactory = viewModelFactory;
            this.eventAggregator = eventAggregator;
            this.windowManager = windowManager;
            this.eventAggregator.Subscribe(this);

            logger = logFactory.Create(GetType());
            // Hooking this static event keeps the instance reachable until the application exits,
            // and on exit it triggers Dispose.
            EventHandlerMessage.ApplicationExiting += ShellViewModel_ApplicationExiting;

            try
            {
                // GetAwaiter().GetResult() blocks the constructing thread until the driver install
                // finishes. A false result shows a message, but device initialisation is still
                // attempted afterwards.
                if (!deviceManager.InstallDriverAsync().GetAwaiter().GetResult())
                {
                    logger.Error("InitAudioDevice 安装驱动 失败");
                    //安装驱动失败
                    windowManager.ShowMessageBoxEx(Language.Earphone_BS0064);
                }
                var inited = deviceManager.InitAudioDevice(EnumAudioProduct.Sentry_26);
                if (!inited)
                {
                    logger.Error("InitAudioDevice失败");
                    //初始化哨兵耳机失败
                    windowManager.ShowMessageBoxEx(Language.Earphone_BS0065);
                }

                //Win7，当用户首次选择设置该设备为默认设备时，如果用户没有重启，则会出现一下系统提示环绕音效的情况
                if (inited)
                {
                    // The as cast lets only a concrete Sentry_26Manager run the driver-ready
                    // check. Any other manager type skips the restart prompt.
                    var manager = deviceManager as Sentry_26Manager;
                    if (manager != null && !manager.IsDriverReady())
                    {
                        //您刚才可能变更了一次音频播放设备，为了使您可以正常使用，请重启计算机。
                        if (windowManager.ShowMessageBoxEx(Language.Earphone_BS0066, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            // The machine restarts only after the user answers Yes. shutdown.exe
                            // is started with a forced, immediate restart.
                            Process.Start("shutdown.exe", "-f -r -t 0");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the driver install, initialisation or prompt is logged and
                // swallowed. Construction therefore continues, and the child view models are built
                // even when the device is unusable.
                logger.Error($"Sentry_26ViewModel初始化失败，ex:{ex}");
            }

            // When Devices is null, the null-conditional comparison is false, so nothing is
            // logged.
            if (deviceManager.Devices?.Length > 0)
            {
                logger.Info(deviceManager.Devices[0].ToString() ?? "");
            }
            // The tips view model has to be created first, because each of the other three
            // children receives it.
            TipsViewModel = new Sentry_26TipsViewModel(deviceManager, logFactory, eventAggregator);
            SettingsViewModel = new Sentry_26SettingsViewModel(eventAggregator, deviceManager, configManager, logFactory, this.TipsViewModel);
            CustomEqualizerViewModel = new CustomEqualizerViewModel(eventAggregator, deviceManager, configManager, logFactory, this.TipsViewModel);
            VirtualSurroundViewModel = new VirtualSurroundViewModel(eventAggregator, deviceManager, configManager, logFactory, this.TipsViewModel);

            // Asks for the headset image resource, keyed by the product enum name.
            // Handle(EarphoneBackgroundOutEventMessage) below accepts only file paths that contain
            // this product's name.
            eventAggregator.Publish(new ClientResInEventMessage
            {
                Name = EnumAudioProduct.Sentry_26.ToString(),
                clientResourceEnum = ClientResourceEnum.EarphoneImage
            });
        }

        private void ShellViewModel_ApplicationExiting(object sender, EventArgs e)
        {
            Dispose();
        }

        public Sentry_26SettingsViewModel SettingsViewModel { get; set; }

        public CustomEqualizerViewModel CustomEqualizerViewModel { get; set; }

        public VirtualSurroundViewModel VirtualSurroundViewModel { get; set; }

        public Sentry_26TipsViewModel TipsViewModel { get; set; }

        // 释放耳机相关资源
        public void Dispose()
        {
            // Settings is disposed before the device manager, so its work ends before the manager
            // it uses is released. Exceptions are swallowed so that application exit is not
            // interrupted.
            try
            {
                if (SettingsViewModel != null)
                {
                    //停止Timer定时器任务
                    SettingsViewModel.Dispose();
                }
                logger.Info("哨兵耳机Dispose开始释放");
                //调用API释放资源
                deviceManager.Dispose();
                logger.Info("哨兵耳机Dispose释放完成");
            }
            catch (Exception)
            {
            }
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
        }

        public void Handle(SwitchAudioDeviceToDefault message)
        {
            // A wireless connection cannot become the default device, so the user is told and
            // nothing is switched.
            if (deviceManager != null && deviceManager.GetConnectway() == EnumConnectway.Wireless)
            {
                //无线连接方式不支持切换为默认设备
                windowManager.ShowMessageBoxEx(Language.Earphone_BS0061);
                return;
            }

            // The switch runs outside the try block, so an exception from it is not caught here.
            deviceManager.SwitchDefualtDevice();
            try
            {
                // Re-initialises the device with the product type carried by the message. On
                // success the mask is cleared and each child reloads its values from the device. A
                // false result or an exception falls through to the failure message.
                if (deviceManager.InitAudioDevice(message.ProductType))
                {
                    TipsViewModel.IsShowMask = false;
                    SettingsViewModel.InitUI();
                    CustomEqualizerViewModel.InitUI();
                    VirtualSurroundViewModel.InitUI();
                    return;
                }
            }
            catch (Exception)
            {
            }
            //初始化哨兵耳机失败
            windowManager.ShowMessageBoxEx(Language.Earphone_BS0062);
        }

        public void Handle(EarphoneBackgroundOutEventMessage message)
        {
            // Accepts only a path that exists on disk and contains the product type name, for
            // example a file path that includes "Sentry_26".
            if (!string.IsNullOrEmpty(message.FileUri) && File.Exists(message.FileUri))
            {
                if (message.FileUri.Contains(deviceManager?.ProductType.ToString()))
                {
                    Thumbnail = message.FileUri;
                }
            }
        }
    }
}
