/*
 * Two minimize choices, stored as 0 for Minimize and 1 for Hide.
 */
namespace torveNex.App
{
    public enum MinimizeMode
    {
        Minimize = 0,
        Hide = 1,
    }
}
