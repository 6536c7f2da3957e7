/*
 * A notebook device page was created for the detected notebook. (NoteBookEventMessage.cs holds
 * another message, the notebook type; ".2" keeps the file names apart on Windows.)
 */
using torveNex.App.ViewModels.HardwareControl1.Base;

namespace torveNex.App.EventMessages
{
    public class NotebookEventMessage
    {
        public BaseDevice ViewModel { get; set; }
    }
}
