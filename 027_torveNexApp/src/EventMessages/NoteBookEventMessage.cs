/*
 * Event payload that carries a notebook type as a plain integer.
 */
namespace torveNex.App.EventMessages
{
    public class NoteBookEventMessage
    {
        public int NotebookType { get; set; }
    }
}
