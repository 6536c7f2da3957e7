/*
 * A notebook hotkey asks for the app's window; with IsNaviToNotebookView it asks for the notebook
 * lighting page.
 */
namespace torveNex.App.EventMessages
{
    public class NotebookLEDControlMessage
    {
        public bool IsNaviToNotebookView { get; set; }
    }
}
