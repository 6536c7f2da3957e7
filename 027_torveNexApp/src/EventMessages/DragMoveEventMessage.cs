/*
 * Asks the window to follow a mouse drag (a page without a title bar of its own).
 */
namespace torveNex.App.EventMessages
{
    public class DragMoveEventMessage
    {
    }
}
