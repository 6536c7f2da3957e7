/*
 * Published when the client exits, so pages can settle what is still pending.
 */
namespace torveNex.App.EventMessages
{
    public class ClientExitEventMessage
    {
        public int Mode { get; set; }
    }
}
