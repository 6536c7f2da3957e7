/*
 * Update check contract; isManual defaults to false when omitted.
 */
namespace torveNex.App
{
    public interface IUpdate
    {
        void CheckUpdate(bool isManual = false);
    }
}
