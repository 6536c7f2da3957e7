using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using torveNex.Web;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.GanePP;
using torveNex.Web.Update;
using WebServer;
using Xunit;

namespace Tests.Part032
{
    public class WebClientTests
    {
        [Fact]
        public async Task UpdateCheck_NewVersion_None_Failure()
        {
            using (var server = new StandInServer())
            {
                server.Versions["torveNex"] = "2.1.0";
                var api = new UpdateApi(new WebConfig { BaseUrl = server.Url });

                var newer = await api.GetUpdateInfo("torveNex", "2.0.5");
                Assert.True(newer.HaseNewVersion);
                Assert.Equal("2.1.0", newer.NewVersion);
                Assert.False((await api.GetUpdateInfo("torveNex", "2.1.0")).HaseNewVersion);
                var unknown = await api.GetUpdateInfo("unknown", "1.0");
                Assert.Equal((UpdateCode.Failed, "unknown app"), (unknown.Code, unknown.Message));
            }
        }

        [Fact]
        public async Task Insert_RegistersPcThroughEncryptedEnvelope()
        {
            using (var server = new StandInServer())
            {
                var client = new nordeTiaServerClient(new WebConfig { BaseUrl = server.Url });

                var result = await client.Insert(new ComputerDto { SystemName = "PC-1", MacAddress = "00-11" });

                Assert.True(result.Succeeded);
                Assert.Equal(1, result.Data.Id);
                Assert.Equal("00-11", result.Data.MacAddress);
                Assert.Equal("PC-1", (string)server.Computers.Single()["SystemName"]);
            }
        }

        [Fact]
        public async Task PhoneLogin_ThenUserInfoCarriesToken()
        {
            using (var server = new StandInServer())
            {
                var client = new nordeTiaServerClient(new WebConfig { BaseUrl = server.Url }, "00-11", "2.0.0.1", "1");
                await client.SendSmsAsync("13800000000");

                var login = await client.UserLoginPhoneAsync("13800000000", server.Codes["13800000000"]);
                Assert.Equal(10006, (await client.GetUserInfo()).Code);
                client.SetToken(login.Data.Token);
                var info = await client.GetUserInfo();

                Assert.True(info.Success);
                Assert.Equal("13800000000", info.Data.Phone);
            }
        }

        [Fact]
        public async Task UnreachableServer_GivesFailedNonZeroCode()
        {
            var client = new nordeTiaServerClient(new WebConfig { BaseUrl = "http://127.0.0.1:1/" });

            var info = await client.GetUserInfo();

            Assert.False(info.Success);
            Assert.NotEqual(0, info.Code);
        }

        [Fact]
        public void FpsQuery_SignIsSha256OfJoinedFieldsWithoutSpaces()
        {
            var info = new FPSInfo { appKey = "a", cpuName = "i5 12400", gpuName = "RTX 3060", resolution = 1080, timestamp = 5 };

            info.CreateSign();

            Assert.Equal("d0bf105c490e6fd7472320855c3f766bde4f9a06fae0de45350d8ed1fde1f1ba", info.sign);
        }

        [Fact]
        public void FpsQuery_SignCarriesTheMillisecondTimestamp()
        {
            var info = new FPSInfo { appKey = "a", cpuName = "i5 12400", gpuName = "RTX 3060", resolution = 1080, timestamp = 1700000000123 };

            info.CreateSign();

            Assert.Equal("5a1f13383b8a8b96e0b470701ee49c75806b055b1b5311c1791e1c426225f5cf", info.sign);
        }

        [Fact]
        public async Task HttpService_AnswersWithHandlerReply()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var service = new HttpServiceHelper { Prefix = "http://127.0.0.1:" + port + "/" })
            {
                service.RequestHandler += json => Task.FromResult("got " + json);
                service.Init();

                var reply = await new WebClient().UploadStringTaskAsync(service.Prefix, "{}");

                Assert.Equal("got {}", reply);
            }
        }
    }
}
