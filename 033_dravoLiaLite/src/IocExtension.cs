/*
 * Registers logging and configuration services on the StyletIoC builder. AddLogger exposes the
 * NLog setup through Castle's logger factory. AddConfig builds a throwaway container to get the
 * config factory, then creates one config manager per settings type and binds each as a fixed
 * instance.
 */
using torveNex.ConfigManager;
using NLog;
using StyletIoC;
using System.Configuration;

namespace dravoLia.Lite
{
    public static class IocExtension
    {
        public static IStyletIoCBuilder AddLogger(this IStyletIoCBuilder builder)
        {
            Castle.Core.Logging.ILoggerFactory loggerFactory = new Castle.Services.Logging.NLogIntegration.NLogFactory(LogManager.Configuration);
            builder.Bind<Castle.Core.Logging.ILoggerFactory>().ToInstance(loggerFactory);
            return builder;
        }

        public static IStyletIoCBuilder AddConfig(this IStyletIoCBuilder builder)
        {
            //添加config服务
            builder.Bind<IConfigManagerFactory>().To<ConfigManagerFactory>().InSingletonScope();

            //创建configmanager
            var provider = builder.BuildContainer();
            var configManagerFactory = provider.Get<IConfigManagerFactory>();
            // Each manager is created once here, so every consumer of a settings type shares the
            // same instance and its in-memory state.
            builder.Bind<IConfigManager<NormalConfig>>().ToInstance(configManagerFactory.CreateConfigManager<NormalConfig>(torveNex.SpecialPath.GetConfigPath<NormalConfig>("")));
            // RegConfig is the only type that goes through the reg-specific factory method and
            // path helper. Bootstrapper reads the saved language from it.
            builder.Bind<IConfigManager<RegConfig>>().ToInstance(configManagerFactory.CreateRegConfigManager<RegConfig>(torveNex.SpecialPath.GetRegConfigPath<RegConfig>("")));
            builder.Bind<IConfigManager<ProtocoConfig>>().ToInstance(configManagerFactory.CreateConfigManager<ProtocoConfig>(torveNex.SpecialPath.GetConfigPath<ProtocoConfig>("")));
            builder.Bind<IConfigManager<LoginConfig>>().ToInstance(configManagerFactory.CreateConfigManager<LoginConfig>(torveNex.SpecialPath.GetConfigPath<LoginConfig>("")));
            builder.Bind<IConfigManager<EarphoneConfig>>().ToInstance(configManagerFactory.CreateConfigManager<EarphoneConfig>(torveNex.SpecialPath.GetConfigPath<EarphoneConfig>("")));
            builder.Bind<IConfigManager<TaskbarMonitorConfig>>().ToInstance(configManagerFactory.CreateConfigManager<TaskbarMonitorConfig>(torveNex.SpecialPath.GetConfigPath<TaskbarMonitorConfig>("")));
            builder.Bind<IConfigManager<OsdSetting>>().ToInstance(configManagerFactory.CreateConfigManager<OsdSetting>(torveNex.SpecialPath.GetConfigPath<OsdSetting>("")));
            builder.Bind<IConfigManager<LiteRGBEffectConfig>>().ToInstance(configManagerFactory.CreateConfigManager<LiteRGBEffectConfig>(torveNex.SpecialPath.GetConfigPath<LiteRGBEffectConfig>("")));


            return builder;
        }
    }
}
