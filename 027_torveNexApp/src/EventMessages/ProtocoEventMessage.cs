/*
 * Tells the login pages whether the user agreed to the user agreement.
 */
namespace torveNex.App.EventMessages
{
    public class ProtocoEventMessage
    {
        public bool IsSign { get; set; }
    }
}
