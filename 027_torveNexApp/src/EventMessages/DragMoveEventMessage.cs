/*
 * A page asks the main window to follow the mouse (a drag started on the page's own title bar).
 */
namespace torveNex.App.EventMessages
{
    public class DragMoveEventMessage
    {
    }
}
