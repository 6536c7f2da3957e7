using iGCExtendsModels;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading.Tasks;
using torveNex.App.Utils;
using torveNex.Web;
using torveNex.Web.nordeTiaServer;
using WebServer;
using Xunit;

namespace Tests.Part027.Account
{
    public class DownloadCenterTests
    {
        // The download centre offers an extension the server lists for this client, downloads its
        // package, unpacks it beside the program and then finds it installed and current. The
        // program builds its paths with Windows separators, so under Mono they name flat entries
        // beginning with the program folder's path and "Plugin\".
        [Fact]
        public async Task Extension_OfferedDownloadedAndFoundCurrent()
        {
            string plugins = AppDomain.CurrentDomain.BaseDirectory + "Plugin\\";
            string program = typeof(DownloadCenterTests).Assembly.Location;
            string package = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
            using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(program, "iGCWebBrowser/iGCWebBrowser.exe");
            }
            string pluginDir = ExtendProcessInfo.PluginDirPath;
            ExtendProcessInfo.PluginDirPath = plugins;
            try
            {
                using (var server = new StandInServer())
                {
                    server.Store["download-extend@1"] = new JArray(new JObject
                    {
                        ["ExtendType"] = "3",
                        ["Title"] = "iGCWebBrowser",
                        ["Version"] = FileVersionInfo.GetVersionInfo(program).FileVersion,
                        ["ClientVersion"] = "2.0.0.82",
                        ["DownloadUrl"] = new Uri(package).AbsoluteUri,
                    });
                    DownloadCenter.LoadiGCWebBrowser(new nordeTiaServerClient(new WebConfig { BaseUrl = server.Url }));
                    var extension = DownloadCenter.iGCWebBrowser;

                    extension.LoadtDownloadState();
                    await Until(() => extension.DownloadInfo.ShowDownload);

                    var installed = new TaskCompletionSource<bool>();
                    extension.ExtendOK += () => installed.TrySetResult(true);
                    extension.Download();
                    Assert.Same(installed.Task, await Task.WhenAny(installed.Task, Task.Delay(20000)));

                    Assert.True(extension.DownloadInfo.ShowOpen);
                    Assert.Equal(100, extension.DownloadInfo.ProgressBar);
                }
            }
            finally
            {
                // the centre as it was: no browser entry, the extensions' folder beside the program
                ((IList)typeof(DownloadCenter).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Remove(DownloadCenter.iGCWebBrowser);
                DownloadCenter.iGCWebBrowser = null;
                ExtendProcessInfo.PluginDirPath = pluginDir;
                File.Delete(package);
                string folder = Path.GetDirectoryName(plugins);
                foreach (var entry in Directory.GetFileSystemEntries(folder, Path.GetFileName(plugins) + "*"))
                {
                    if (Directory.Exists(entry)) Directory.Delete(entry, true); else File.Delete(entry);
                }
            }
        }

        // When the server lists no package for this client, a download leaves the progress view
        // and the page shows the extension's state again.
        [Fact]
        public async Task Download_WithNoPackageForThisClient_LeavesProgress()
        {
            using (var server = new StandInServer())
            {
                server.Store["download-extend@1"] = new JArray(new JObject
                {
                    ["ExtendType"] = "3",
                    ["Title"] = "iGCWebBrowser",
                    ["Version"] = "1.0.0.1",
                    ["ClientVersion"] = "1.0.0.1",
                    ["DownloadUrl"] = "http://127.0.0.1/none.zip",
                });
                var extension = new DownloadExtendInfo(new nordeTiaServerClient(new WebConfig { BaseUrl = server.Url }));
                extension.Load("3", "iGCWebBrowser");

                extension.Download();
                Assert.True(extension.DownloadInfo.ShowRate);
                await Until(() => !extension.DownloadInfo.ShowRate);
            }
        }

        private static async Task Until(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(50);
            }
            Assert.True(condition());
        }
    }
}
