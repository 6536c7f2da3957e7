/*
 * Has no members, so an instance carries nothing beyond its type.
 */
using evreNia.Contracts.LED;

namespace dravoLia.Lite.EventMessages
{
    public class DragMoveEventMessage
    {
    }
}
