/*
 * Message carrying a single IsOpen flag that defaults to false.
 */
using evreNia.Contracts.LED;

namespace dravoLia.Lite.EventMessages
{
    public class OSDChangedMessage
    {
      
        public bool IsOpen { get; set; }
    }
}
