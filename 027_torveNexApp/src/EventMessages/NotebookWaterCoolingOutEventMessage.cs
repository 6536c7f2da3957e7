/*
 * The notebook water cooler's picture, answering a client resource request.
 */
namespace torveNex.App.EventMessages
{
    public class NotebookWaterCoolingOutEventMessage
    {
        public string FileUri { get; set; }
    }
}
