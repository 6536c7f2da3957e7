using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using iGCExtendsAPI;
using iGCExtendsAPI.Dto;
using iGCExtendsAPI.Socket;
using iGCExtendsAPI.VPet;
using iGCExtendsModels;
using iGCExtendsModels.VPet;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using torveNex.DB.Model;
using torveNex.DB.SQLite;
using WebServer;
using Xunit;

namespace Tests.Part020
{
    public class PetTests
    {
        static readonly SocketServer pet;
        static readonly nordeTiaControlCenter center;
        static readonly BlockingCollection<Response> replies = new BlockingCollection<Response>();
        static readonly StandInServer web = new StandInServer();
        static readonly Queue<object> aiAnswers = new Queue<object>();

        static PetTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "020reg-" + Guid.NewGuid()));
            iGCHttpClient.baseUrl = web.Url;
            // The AI chat engine behind the web API answers from aiAnswers, on the stand-in's port.
            var ai = new HttpListener();
            ai.Prefixes.Add(web.Url + "Ai/");
            ai.Start();
            new Thread(() => { while (true) { var c = ai.GetContext(); var b = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { Code = 0, Success = true, Data = aiAnswers.Dequeue() })); c.Response.OutputStream.Write(b, 0, b.Length); c.Response.Close(); } }) { IsBackground = true }.Start();
            // Plays the pet process, which listens on 127.0.0.1:50627; replies arrive as unframed JSON.
            pet = new SocketServer("127.0.0.1", 50627);
            pet.MessageReceived += (s, m) =>
            {
                var reader = new JsonTextReader(new StringReader(m)) { SupportMultipleContent = true };
                while (reader.Read()) replies.Add(JsonConvert.DeserializeObject<Response>(JObject.Load(reader).ToObject<Reply>().Parameter.ToString()));
            };
            pet.StartServer();
            center = new nordeTiaControlCenter();
            center.Init();
            SpinWait.SpinUntil(center.IsConnect, 10000);
        }

        static Response Ask(ReplyAction action, object content)
        {
            pet.Send(new Reply { ExtendType = "0", Version = "1.0", Parameter = new Response { Action = action, Content = JsonConvert.SerializeObject(content) } });
            Assert.True(replies.TryTake(out var reply, 10000));
            return reply;
        }

        static string Text(Response r) => JsonConvert.DeserializeObject<Message>(r.Content).Content;

        static JObject Adventure(AdventureType type, object content = null)
        {
            var r = Ask(ReplyAction.AdventureInfo, new AdventureInfo { AdventureType = type, Content = content });
            Assert.Equal(ReplyAction.AdventureInfo, r.Action);
            return JObject.Parse(r.Content);
        }

        [Fact]
        public void PetChatGetsTheAnswer()
        {
            Assert.Equal("我是柒小希，来自赛博城的领航者，叫我小希就好啦", Text(Ask(ReplyAction.Chat, "你是谁?")));
        }

        [Fact]
        public void AdventureDrawsUnpassedHurdleAndSavesTheWin()
        {
            ConstConfig.UserDto = null;
            Assert.Equal("需要在torveNex上登录才能开启冒险模式", Text(Ask(ReplyAction.AdventureInfo, new AdventureInfo { AdventureType = AdventureType.ConfirmationByPassOption })));

            ConstConfig.UserDto = new UserDto { UserId = "u1", HeadImgFile = "head.png" }; // signed in on the app
            web.Store["vpet@1/hurdles"] = JArray.FromObject(new[] {
                new HurdleDto { Id = "h1", HurdleNo = 1, HurdleName = "火星", UserHurdleStatus = true },
                new HurdleDto { Id = "h2", HurdleNo = 2, HurdleName = "木星", IsHint = true } });
            web.Store["vpet@1/hurdle-values"] = JArray.FromObject(new[] { new HurdleValueDto { HurdleNo = 2, ElectricalValue = 30, GoodwillValue = 5 } });
            var drawn = Adventure(AdventureType.ConfirmationByPassOption);
            Assert.Equal((int)AdventureType.GetHurdles, (int)drawn["AdventureType"]);
            Assert.Equal("木星", (string)drawn["Content"]["HurdleName"]);

            aiAnswers.Enqueue(new[] { new CozeChatMessageDto { Type = "answer", Content = "木星风暴。选择一：绕行。" }, new CozeChatMessageDto { Type = "follow_up", Content = "绕行" } });
            var turn = Adventure(AdventureType.ConfirmationAdventureOption, "开始冒险");
            Assert.Equal((int)AdventureType.ChallengeSelectionOption, (int)turn["AdventureType"]);
            Assert.Equal("绕行", (string)turn["Content"]["Options"][0]);

            // A minute of adventure has passed (the 60 s timer's tick).
            var manage = typeof(nordeTiaControlCenter).GetField("manage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(center);
            manage.GetType().GetField("time", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manage, 1);
            aiAnswers.Enqueue(new[] { new CozeChatMessageDto { Type = "answer", Content = "【挑战成功】得分：90/100" } });
            Assert.Equal((int)AdventureType.ChallengeSuccessfulPageContent, (int)Adventure(AdventureType.ChallengeSelectionOption, "绕行")["AdventureType"]);
            var saved = (JObject)web.Store["vpet@1/save-desk-pet"].Last;
            Assert.Equal(new object[] { "u1", "h2", 30, 5, 1 }, new object[] { (string)saved["UserId"], (string)saved["HurdleId"], (int)saved["UserElectricalValue"], (int)saved["GoodFeelingValue"], (int)saved["UserTime"] });
        }

        [Fact]
        public void PcStatsAnalysisNeeds1800RowsThenNamesTheLoad()
        {
            // Install path from the uninstall entry; the part joins it with '\', which Mono keeps as
            // part of the names, so those entries are made as such. The data sits in <base>/DB.
            string install = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\torveNex"))
            {
                key.SetValue("DisplayName", "torveNex");
                key.SetValue("InstallLocation", install);
            }
            Directory.CreateDirectory(install + "\\DB");
            if (!File.Exists(install + "\\DB\\DB_torveNex.db")) File.WriteAllText(install + "\\DB\\DB_torveNex.db", "");
            FreeSqlContext.Load();
            FreeSqlContext.Delete<ComputerDataInfo>(c => true);

            FreeSqlContext.Inserts(Enumerable.Range(0, 1799).Select(i => new ComputerDataInfo { CPU = 95, CPUTem = 60, GPU = 20, GPUTem = 50, RAM = 40 }).ToList());
            Assert.Equal("数据权限不足 X﹏X ，请开启iGame Center并正常运行30分钟以上！", Text(Ask(ReplyAction.Chat, "电脑状态分析")));
            FreeSqlContext.Insert(new ComputerDataInfo { CPU = 95 });
            Assert.Equal("监测到CPU在运转过程中出现满负载，系统进入全速运转模式！", Text(Ask(ReplyAction.Chat, "电脑状态分析")).Trim());
        }
    }
}
