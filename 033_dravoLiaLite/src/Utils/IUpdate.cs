/*
 * Starts an update check that is flagged as manual only when the caller passes true.
 */
namespace dravoLia.Lite.Utils
{
    public interface IUpdate
    {
        void CheckUpdate(bool isManual = false);

    }
}
