using torveNex.App.BindingModels;
using Xunit;

namespace Tests.Part027
{
    /// <summary>The player club's GPU badge, read from a card's product name.</summary>
    public class AchievementTests
    {
        [Fact]
        public void Rtx_model_number_gives_a_badge()
        {
            var badges = AchievementInfo.LoadAllGPU("GeForce RTX4070");
            Assert.Equal("4070", Assert.Single(badges).Detail);
        }
    }
}
