/*
 * Asks the collection page to count its achievements again.
 */
namespace torveNex.App.EventMessages
{
    public class CollectionCountEventMessage
    {
    }
}
