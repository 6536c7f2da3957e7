/*
 * Two reward enums for the jigsaw cards, each with None first at 0 as the default.
 */
namespace torveNex.App.Views.PlayerClub.Jigsaw
{
    public enum CardAwardType
    {
        None,
        Fragment,
        AvatarFrame,
        Integral,
        Experience
    }

    public enum CardType
    {
        None,
        LevelBonus,
        SecondaryReward,
        ThreeLevelReward,
        FourLevelReward
    }
}
