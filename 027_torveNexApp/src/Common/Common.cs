/*
 * Names the main pages and two sets of child pages; each enum uses implicit values starting at 0.
 */
namespace torveNex.App.Common
{
    public enum PagEnum
    {
        SystemInfo,
        Hardware,
        Monitoring,
        PlayerClub,
        GameField,
        Gallery,
        LoginMain,
        AI,
        Setting
    }
    public enum SettingChildPagEnum
    {
        Setting,
        AI
    }
    public enum ChildPagEnum
    {
        SystemInfo,
        MBFanControl
    }
}
