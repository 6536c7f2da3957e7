/*
 * Sets the desktop pet's switch on the AI assistant page (Close is the state the switch is given
 * before the page toggles it).
 */
namespace torveNex.App.EventMessages
{
    public class CloseVPetEventMessage
    {
        public bool Close { get; set; }
    }
}
