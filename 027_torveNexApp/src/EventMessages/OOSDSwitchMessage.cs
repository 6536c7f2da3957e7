/*
 * Tells that the desktop pet asked to be closed, so its switch is turned off.
 */
namespace torveNex.App.EventMessages
{
    public class OOSDSwitchMessage
    {
    }
}
