using System;
using System.IO;
using Castle.Core.Logging;
using torveNex;
using torveNex.ConfigManager;
using Xunit;

namespace Tests.Part028
{
    public class ConfigManagerTests
    {
        private readonly ConfigManagerFactory factory = new ConfigManagerFactory(new NullLogFactory());

        [Fact]
        public void ConfigIsSavedAndLoadedAgain()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "sub", "LCD1Config.json");
            var first = factory.CreateConfigManager<LCD1Config>(path);
            Assert.True(first.IsDefaultConfig);
            first.Config.SwitchTime = 42;
            first.SaveConfig();

            var second = factory.CreateConfigManager<LCD1Config>(path);
            Assert.False(second.IsDefaultConfig);
            Assert.Equal(42, second.Config.SwitchTime);
        }

        [Fact]
        public void MissingOrBrokenFileGivesDefaults()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
            Assert.Equal(10, factory.CreateConfigManager<LCD1Config>(path).Config.SwitchTime);
            File.WriteAllText(path, "{ not json");
            var broken = factory.CreateConfigManager<LCD1Config>(path);
            Assert.True(broken.IsDefaultConfig);
            Assert.NotNull(broken.Config);
        }

        [Fact]
        public void RegistryConfigRoundTripsStringsOnMonosRegistry()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            var key = SpecialPath.GetRegConfigPath<RegConfig>();
            var first = factory.CreateRegConfigManager<RegConfig>(key);
            first.Config.Language = "en-US";
            first.SaveConfig();
            Assert.Equal("en-US", factory.CreateRegConfigManager<RegConfig>(key).Config.Language);
        }
    }
}
