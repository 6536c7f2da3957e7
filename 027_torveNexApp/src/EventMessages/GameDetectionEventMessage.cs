/*
 * Game detection switched on or off.
 */
namespace torveNex.App.EventMessages
{
    public class GameDetectionEventMessage
    {
        public bool IsOpen { get; set; }
    }
}
