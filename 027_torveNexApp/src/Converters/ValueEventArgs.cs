/*
 * Declares a three-size room enum and an EQ preset icon enum, plus a value-changed delegate in the
 * Controls namespace.
 */
namespace torveNex.App.Converters
{
    #region 枚举
    public enum RoomSizeKind
    {
        /// <summary>
        /// 小房间
        /// </summary>
        Small,
        /// <summary>
        /// 中房间
        /// </summary>
        Medium,
        /// <summary>
        /// 大房间
        /// </summary>
        Large
    }

    /// <summary>
    /// Values are explicit from 0 to 9, so any new member needs its own number, and existing
    /// numbers must stay put.
    /// </summary>
    public enum EnumEQPresetIcon
    {
        Pop = 0,
        HipPop = 1,
        Classical = 2,
        Rock = 3,
        Default = 4,
        DeltaForce = 5,
        Valorant = 6,
        Pubg = 7,
        Cs2 = 8,
        Custom = 9
    }
    #endregion
}

namespace torveNex.App.Controls
{
    public delegate void ValueChangedDelegate(object sender, ValueEventArgs eventArgs);
}
