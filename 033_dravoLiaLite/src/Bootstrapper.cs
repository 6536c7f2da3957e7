/*
 * Wires the application's services into the container before the shell view model starts, applies
 * the saved language once the container is built, and shuts down GPU and hardware monitoring on
 * exit. ConfigureIoC registers everything first, Configure runs next with the finished container,
 * and OnExit runs at shutdown.
 */
using torveNex.Hardware;
using torveNex.Hardware.Driver;
using torveNex.PresentMonInterface;
using torveNex.Web;
using torveNex.Web.nordeTiaServer;
using dravoLia.Lite.Service;
using dravoLia.Lite.Utils;
using dravoLia.Lite.ViewModels;
using NLog;
using StyletIoC;
using System;
using System.Configuration;
using System.Linq;
using System.Windows;
using evreNia.NVAPI.CSharp;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.PresentMon;
using torveNex.Contracts.Driver;

namespace dravoLia.Lite
{
    class Bootstrapper : Stylet.Bootstrapper<ShellViewModel>
    {
        private IHardwareMonitor hardwareMonitor;

        public Bootstrapper()
        {

        }

        protected override void ConfigureIoC(IStyletIoCBuilder builder)
        {
            base.ConfigureIoC(builder);


            builder.AddLogger();
            // AddConfig builds an interim container, so only the bindings registered before this
            // call are visible to it.
            builder.AddConfig();

            builder.Bind<IViewModelFactory>().ToAbstractFactory();
            builder.Bind<ILanguageManager>().To<LanguageManager>().InSingletonScope();


            // Created here and kept in a field so OnExit can unload it directly. The container
            // also disposes it.
            this.hardwareMonitor = new HardwareMonitor(new HardwareMonitorConfig() { });
            builder.Bind<IHardwareMonitor>().ToInstance(hardwareMonitor).DisposeWithContainer(true);
            builder.Bind<IPresentMonCaptureService>().To<PresentMonCaptureService>().InSingletonScope();
            builder.Bind<ILiteService>().To<LiteService>().InSingletonScope();

            //实例化Web客户端
            var networkCardDtos = ComputerHelper.GetNetworkCardDtos();
            // The first network card's MAC goes to the server client. With a null list or no cards
            // it stays empty.
            var mac = "";
            if (networkCardDtos != null && networkCardDtos.Count > 0)
                mac = networkCardDtos.First().MacAdress;

            // A built-in address is the default. A non-empty BaseUrl app setting replaces it, and
            // ConstConfig keeps the result for other code.
            ConstConfig.baseUrl = "https://api.example/api/";
            var url = ConfigurationManager.AppSettings["BaseUrl"];
            if (!string.IsNullOrEmpty(url))
            {
                ConstConfig.baseUrl = url;
            }

            var server = new nordeTiaServerClient(new WebConfig { BaseUrl = ConstConfig.baseUrl }, mac, ConstConfig.AppVersion, ConstConfig.nordeTiaVersionClass);
            builder.Bind<IiGameServerClient>().ToInstance(server);


            builder.Bind<IDriverLocal>().To<DriverLocal>().InSingletonScope();
            builder.Bind<IUpdate>().To<Update>().InSingletonScope();

        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Both unload steps share one try, so an exception from the first skips the second.
            // base.OnExit still runs after the error is shown and logged.
            try
            {
                //卸载nvidia
                NvCard.UnloadNVAPI();
                //卸载硬件监控
                hardwareMonitor?.Unload();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                torveNex.Log.Logger.Info(ex);
            }
            base.OnExit(e);
        }

        protected override void Configure()
        {
            // Perform any other configuration before the application starts
            var regConfigManger = this.Container.Get<torveNex.ConfigManager.IConfigManager<torveNex.ConfigManager.RegConfig>>();
            string language = regConfigManger.Config.Language;
            var mlanguage = this.Container.Get<ILanguageManager>();
            // This assignment reloads the texts a second time, after the constructor's zh-CN load.
            // A missing or unknown value falls back to English.
            mlanguage.CurrentLanguage = language;
        }
    }


}
