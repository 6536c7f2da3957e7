/*
 * Asks for the devices to be detected again.
 */
namespace torveNex.App.EventMessages
{
    public class ReloadDeviceEventMessage
    {
    }
}
