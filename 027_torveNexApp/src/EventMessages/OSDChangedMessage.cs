/*
 * Turns the in-game overlay on or off.
 */
namespace torveNex.App.EventMessages
{
    public class OSDChangedMessage
    {
        public bool IsOpen { get; set; }
    }
}
