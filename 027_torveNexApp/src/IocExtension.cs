/*
 * Adds IStyletIoCBuilder extensions that Bootstrapper.ConfigureIoC chains together. They register
 * the logger factory, the persisted configuration managers, the LED, LCD and motherboard-fan
 * service APIs, and the hardware monitor. Each one returns the same builder so the calls can be
 * chained. Most objects are created right away and bound as instances, so the container hands out
 * those exact objects instead of building new ones.
 */
using Castle.Core.Logging;
using Castle.Services.Logging.NLogIntegration;
using torveNex.Contracts;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LCD;
using torveNex.Contracts.LED;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.MBFan;
using torveNex.Hardware;
using torveNex.Hardware.ExtendHwMonitor;
using NLog;
using StyletIoC;

namespace torveNex.App
{
    public static class IocExtension
    {

        public static IStyletIoCBuilder AddLogger(this IStyletIoCBuilder builder)
        {
            // The factory uses whatever NLog configuration is loaded when this runs.
            ILoggerFactory loggerFactory = new NLogFactory(LogManager.Configuration);
            builder.Bind<ILoggerFactory>().ToInstance(loggerFactory);
            return builder;
        }


        public static IStyletIoCBuilder AddConfig(this IStyletIoCBuilder builder)
        {
            builder.Bind<IConfigManagerFactory>().To<ConfigManagerFactory>().InSingletonScope();

            // A container is built from the bindings made so far, only to obtain a factory, so
            // each config manager below is created at once and bound as a fixed instance.
            IConfigManagerFactory configManagerFactory = builder.BuildContainer().Get<IConfigManagerFactory>();


            builder.Bind<IConfigManager<GlobalLightingConfig>>().ToInstance(
                configManagerFactory.CreateConfigManager<GlobalLightingConfig>(SpecialPath.GetConfigPath<GlobalLightingConfig>()));
            builder.Bind<IConfigManager<NormalConfig>>().ToInstance(
                configManagerFactory.CreateConfigManager<NormalConfig>(SpecialPath.GetConfigPath<NormalConfig>()));
            // RegConfig alone goes through the registry-specific factory method and path.
            // Bootstrapper.Configure later reads its Language.
            builder.Bind<IConfigManager<RegConfig>>().ToInstance(
                configManagerFactory.CreateRegConfigManager<RegConfig>(SpecialPath.GetRegConfigPath<RegConfig>()));
            builder.Bind<IConfigManager<OsdSetting>>().ToInstance(
                configManagerFactory.CreateConfigManager<OsdSetting>(SpecialPath.GetConfigPath<OsdSetting>()));
            builder.Bind<IConfigManager<ProtocoConfig>>().ToInstance(
                configManagerFactory.CreateConfigManager<ProtocoConfig>(SpecialPath.GetConfigPath<ProtocoConfig>()));
            builder.Bind<IConfigManager<LoginConfig>>().ToInstance(
                configManagerFactory.CreateConfigManager<LoginConfig>(SpecialPath.GetConfigPath<LoginConfig>()));
            builder.Bind<IConfigManager<GameLogConfig>>().ToInstance(
                configManagerFactory.CreateConfigManager<GameLogConfig>(SpecialPath.GetConfigPath<GameLogConfig>()));
            builder.Bind<IConfigManager<TaskbarMonitorConfig>>().ToInstance(
                configManagerFactory.CreateConfigManager<TaskbarMonitorConfig>(SpecialPath.GetConfigPath<TaskbarMonitorConfig>()));
            builder.Bind<IConfigManager<OtherConfig>>().ToInstance(
                configManagerFactory.CreateConfigManager<OtherConfig>(SpecialPath.GetConfigPath<OtherConfig>()));
            return builder;
        }

        public static IStyletIoCBuilder AddServiceApi(this IStyletIoCBuilder builder)
        {
            // Each ServiceApi receives the name of the service it talks to.
            builder.Bind<IServiceApi<ILEDAPIService>>().ToInstance(new ServiceApi<ILEDAppAPIService>("torveNex.LEDService"));
            builder.Bind<IServiceApi<ILCDAPIService>>().ToInstance(new ServiceApi<ILCDAPIService>("torveNex.LCDService"));
            builder.Bind<IServiceApi<IMBFanAPIService>>().ToInstance(new ServiceApi<IMBFanAPIService>("torveNex.MBFanService"));
            return builder;
        }

        public static IStyletIoCBuilder AddHardwareMonitor(this IStyletIoCBuilder builder)
        {
            // All sensor groups are read except the fan controller.
            IHardwareMonitor hardwareMonitor = new HardwareMonitor(new HardwareMonitorConfig
            {
                CPUEnabled = true,
                GPUEnabled = true,
                MainboardEnabled = true,
                HDDEnabled = true,
                RAMEnabled = true,
                FanControllerEnabled = false,
            });
            // The monitor is disposed when the container is disposed.
            builder.Bind<IHardwareMonitor>().ToInstance(hardwareMonitor).DisposeWithContainer(true);
            // Smart-monitor control is bound to a null implementation.
            builder.Bind<ISmartMonitorController>().ToInstance(new NullImplSmartMonitorController());
            return builder;
        }
    }
}
