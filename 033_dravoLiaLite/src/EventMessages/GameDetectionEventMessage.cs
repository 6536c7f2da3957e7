/*
 * Message carrying one boolean, IsOpen, which defaults to false.
 */
using evreNia.Contracts.LED;

namespace dravoLia.Lite.EventMessages
{
    public class GameDetectionEventMessage
    {
        public bool IsOpen { get; set; }
    }
}
