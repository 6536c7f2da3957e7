/*
 * Configures and runs the app's Stylet bootstrapper with ShellViewModel as the root view model.
 * ConfigureIoC fills the container: first logging, config managers, service APIs and the hardware
 * monitor through the IocExtension helpers, then dialogs, view models, web clients and the
 * notebook and CCD services. Configure applies the saved language, OnStart sets the animation
 * frame rate and loads NVAPI, and OnExit unloads it. The config-manager factories registered here
 * resolve IConfigManagerFactory, so AddConfig must stay in the chain ahead of them.
 */
using evreNia;
using evreNia.NVAPI.CSharp;
using torveNex;
using torveNex.App.ViewModels;
using torveNex.App.ViewModels.UpdateFW;
using torveNex.ConfigManager;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LCD;
using torveNex.Contracts.LED;
using torveNex.Contracts.PresentMon;
using torveNex.Hardware;
using torveNex.Hardware.Network;
using torveNex.PresentMonInterface;
using torveNex.Utils;
using torveNex.Web;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.Update;
using MvvmDialogs;
using Stylet;
using StyletIoC;
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace torveNex.App
{
    public class Bootstrapper : Bootstrapper<ShellViewModel>
    {
        protected override void OnExit(ExitEventArgs e)
        {
            // the parts that hold devices (the notebook wrapper) let go of them
            Common.EventHandlerMessage.Events.IsAppClosed = true;
            // If unloading fails, the error is shown in a message box and logged, and base.OnExit
            // still runs.
            try
            {
                NvCard.UnloadNVAPI();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                Log.Logger.Info(ex);
            }
            base.OnExit(e);
        }

        /// <summary>
        /// The base bindings are made first, then the extension chain, then the bindings that rely
        /// on what the chain registered.
        /// </summary>
        protected override void ConfigureIoC(IStyletIoCBuilder builder)
        {
            base.ConfigureIoC(builder);

            //初始化容器并加载全局配置
            builder
                .AddLogger()
                .AddConfig()
                .AddServiceApi()
                .AddHardwareMonitor();


            // One dialog service is shared by every view model that asks for it.
            builder.Bind<IDialogService>().To<DialogService>().InSingletonScope();


            //初始化视图模型
            builder.Bind<SplashViewModel>().To<SplashViewModel>();
            builder.Bind<GlobalLightingViewModel>().To<GlobalLightingViewModel>();
            builder.Bind<DeviceViewModel>().To<DeviceViewModel>();

            builder.Bind<LEDUpdateViewModel>().To<LEDUpdateViewModel>();
            builder.Bind<LCD3UpdateViewModel>().To<LCD3UpdateViewModel>();

            // StyletIoC builds the IViewModelFactory implementation itself, and each of its
            // methods resolves the returned type from this container.
            builder.Bind<IViewModelFactory>().ToAbstractFactory();

            builder.Bind<ILanguageManager>().To<LanguageManager>().InSingletonScope();
            builder.Bind<IUpdate>().To<Update>().InSingletonScope();
            builder.Bind<INetworkMonitor>().To<NetworkMonitor>().InSingletonScope();

            // Both web clients are built at once with fixed base URLs and bound as instances, so
            // every consumer gets the same client object.
            nordeTiaServerClient nordeTiaServerClient = new nordeTiaServerClient(new WebConfig()
            {
                BaseUrl = "https://server.example/api/"
            });
            builder.Bind<IiGameServerClient>().ToInstance(nordeTiaServerClient);


            UpdateApi updateApi = new UpdateApi(new WebConfig()
            {
                BaseUrl = "http://update.example/api/Client/"
            });
            builder.Bind<IUpdateApi>().ToInstance(updateApi);

            builder.Bind<IPresentMonCaptureService>().To<PresentMonCaptureService>().InSingletonScope();

            // Game log: the game sessions' recorder and store (017)
            builder.Bind<torveNex.DB.NordeTiaLogDispose>().To<torveNex.DB.GameLogDispose>().InSingletonScope();
            // notebook pages (HardwareControl1): one power-event source, and the notebook manager
            // and its wrapper, the manager started once when first asked for
            builder.Bind<EventMessages.PowerEventMessage>().ToSelf().InSingletonScope();
            // Because of the singleton scope the factory runs only on the first request, so
            // Initialize is called once, on the shared Instance, before anyone receives it.
            builder.Bind<evreNia.Notebook.Common.NotebookManager>().ToFactory(c =>
            {
                evreNia.Notebook.Common.NotebookManager.Instance.Initialize();
                return evreNia.Notebook.Common.NotebookManager.Instance;
            }).InSingletonScope();
            builder.Bind<Common.NotebookManagerWrapper>().ToSelf().InSingletonScope();
            // tool pages (HardwareControl1): the X3D CCD coordinator and the configs they keep
            builder.Bind<Common.AMDX3DCCD.IAMDX3DCCDCoordinator>().To<Common.AMDX3DCCD.AMDX3DCCDCoordinator>().InSingletonScope();
            // These two config managers are created lazily, on first request, through the
            // container's IConfigManagerFactory, and are then kept as singletons.
            builder.Bind<IConfigManager<ConfigManager.Configs.AMDX3DCCDProcessConfig>>().ToFactory(c =>
                c.Get<IConfigManagerFactory>().CreateConfigManager<ConfigManager.Configs.AMDX3DCCDProcessConfig>(SpecialPath.GetConfigPath<ConfigManager.Configs.AMDX3DCCDProcessConfig>())).InSingletonScope();
            builder.Bind<IConfigManager<SystemConfig>>().ToFactory(c =>
                c.Get<IConfigManagerFactory>().CreateConfigManager<SystemConfig>(SpecialPath.GetConfigPath<SystemConfig>())).InSingletonScope();
        }


        protected override void OnStart()
        {
            // Every DoubleAnimation that does not set its own DesiredFrameRate now runs at 30
            // frames per second.
            Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(DoubleAnimation), new FrameworkPropertyMetadata { DefaultValue = 30 });
            // The result is only logged, so startup continues even when NVAPI fails to load.
            bool result = NvCard.LoadNVAPI();
            Log.Logger.Info("初始化NVAPI:" + result.ToString());
            base.OnStart();

        }

        protected override void Configure()
        {
            // RegConfig is the instance bound in AddConfig, and its saved Language becomes the
            // current UI language.
            RegConfig regConfig = base.Container.Get<IConfigManager<RegConfig>>().Config;
            base.Container.Get<ILanguageManager>().CurrentLanguage = regConfig.Language;
        }
    }


}
