using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json.Linq;
using Stylet;
using torveNex.App;
using torveNex.App.BindingModels;
using torveNex.App.ViewModels.PlayerClub;
using torveNex.Web;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.User;
using WebServer;
using Xunit;

namespace Tests.Part027
{
    /// <summary>The player club's GPU badge, read from a card's product name.</summary>
    public class AchievementTests : System.IDisposable
    {
        // xunit disposes the class only after the claim's async void has ended, so the server
        // outlives the reply the claim still awaits.
        private StandInServer server;

        public void Dispose()
        {
            ConstConfig.UserDto = null;
            server?.Dispose();
        }

        [Fact]
        public void Rtx_model_number_gives_a_badge()
        {
            var badges = AchievementInfo.LoadAllGPU("GeForce RTX4070");
            Assert.Equal("4070", Assert.Single(badges).Detail);
        }

        // A favourite task the server sends without a trade name does not stop the card's own
        // task from being claimed.
        [Fact]
        public void Task_without_trade_name_leaves_the_card_claimed()
        {
            server = new StandInServer();
            ConstConfig.UserDto = new UserDto { UserId = "u1" };
            var collection = new MyCollectionViewModel(new nordeTiaServerClient(new WebConfig { BaseUrl = server.Url }), null, new EventAggregator(), null);
            collection.UserFavoriteAchievementDtos = new List<UserFavoriteAchievementDto>
            {
                new UserFavoriteAchievementDto
                {
                    ClassNo = 1,
                    UserFavoriteTask = new List<UserFavoriteTaskDto>
                    {
                        new UserFavoriteTaskDto { FavoriteTaskId = "t1", Type = "GPU", Detail = "4070" },
                        new UserFavoriteTaskDto { FavoriteTaskId = "t2", Type = "GPU", TradeName = "GeForce", Detail = "4070" },
                    }
                }
            };

            collection.LoadEquipment(new AchievementInfo { ClassNo = 1, Type = "GPU", TradeName = "GeForce", Detail = "4070", SNCode = "SN1" });

            Assert.True(SpinWait.SpinUntil(() => ((JArray)server.Store["achievement@1/exchange"]).Count > 0, 5000));
            Assert.Equal("t2", (string)Assert.Single((JArray)server.Store["achievement@1/exchange"])["favoriteTaskId"]);
        }
    }
}
