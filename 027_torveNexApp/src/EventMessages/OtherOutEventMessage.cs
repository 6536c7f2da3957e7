/*
 * A picture of another kind (the plain keyboard one among them), answering a client resource request.
 */
namespace torveNex.App.EventMessages
{
    public class OtherOutEventMessage
    {
        public string FileUri { get; set; }
    }
}
