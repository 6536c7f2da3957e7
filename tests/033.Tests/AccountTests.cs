using System.Linq;
using System.Threading.Tasks;
using dravoLia.Lite;
using dravoLia.Lite.EventMessages;
using dravoLia.Lite.ViewModels.Setting;
using dravoLia.Lite.ViewModels.Setting.Login;
using Newtonsoft.Json.Linq;
using Stylet;
using torveNex.ConfigManager;
using torveNex.Web;
using torveNex.Web.nordeTiaServer;
using WebServer;
using Xunit;

namespace Tests.Part033
{
    public class AccountTests
    {
        [Fact]
        public void Feedback_is_sent_and_the_form_cleared()
        {
            using (var server = new StandInServer())
            {
                var feedback = new FeedbackViewModel(new nordeTiaServerClient(new WebConfig { BaseUrl = server.Url }), null);
                feedback.ProblemContent = "fan is loud";
                feedback.Contact = "a@b.example";
                feedback.Class = 1;
                feedback.Submit();

                Assert.True(Lite.Until(() => feedback.ProblemContent == ""));
                var sent = (JObject)((JArray)server.Store["feedback@1"]).Single();
                Assert.Equal(("fan is loud", "a@b.example", 2), ((string)sent["Content"], (string)sent["Contact"], (int)sent["Class"]));
            }
        }

        [Fact]
        public async Task Saved_token_signs_in_and_log_out_forgets_it()
        {
            using (var server = new StandInServer())
            {
                var client = new nordeTiaServerClient(new WebConfig { BaseUrl = server.Url }, "00-11", "2.0.0.1", "1");
                await client.SendSmsAsync("13800000000");
                var token = (await client.UserLoginPhoneAsync("13800000000", server.Codes["13800000000"])).Data.Token;
                client.SetToken("");
                var login = Lite.Config<LoginConfig>();
                login.Config.Token = token;
                login.SaveConfig();

                var events = new EventAggregator();
                IViewModelFactory factory = null;
                factory = Lite.Proxy<IViewModelFactory>(type => type == typeof(LoginViewModel) ? new LoginViewModel(client, events, Lite.Log, null, login, factory) : null);
                var page = new LoginPageViewModel(null, factory, client, events, Lite.Log);

                Assert.True(Lite.Until(() => page.PageIndex == 1));
                Assert.Equal("13800000000", page.NickName);
                var heard = new LogOutHeard();
                events.Subscribe(heard);
                page.LogOut();

                // the log-out is announced last, after the login dialog has saved the empty token
                Assert.True(heard.Heard.Wait(5000));
                Assert.Equal(0, page.PageIndex);
                Assert.Null(ConstConfig.UserDto);
                login.LoadConfig();
                Assert.Equal("", login.Config.Token);
                Assert.Equal(10006, (await client.GetUserInfo()).Code);
            }
        }

        class LogOutHeard : IHandle<LoginOutEventMessage>
        {
            public readonly System.Threading.ManualResetEventSlim Heard = new System.Threading.ManualResetEventSlim();
            public void Handle(LoginOutEventMessage message) => Heard.Set();
        }
    }
}
