/*
 * Turns the on-screen display on or off.
 */
namespace torveNex.App.EventMessages
{
    public class OSDChangedMessage
    {
        public bool IsOpen { get; set; }
    }
}
