/*
 * Asks for the VIP explanation page to be shown (IsShow) or hidden.
 */
namespace torveNex.App.EventMessages
{
    public class ShowVIPExplainEventMessage
    {
        public bool IsShow { get; set; }
    }
}
