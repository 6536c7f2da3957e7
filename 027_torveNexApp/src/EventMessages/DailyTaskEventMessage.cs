/*
 * A daily task was done (Type: which task, e.g. 6 for changing the background).
 */
namespace torveNex.App.EventMessages
{
    public class DailyTaskEventMessage
    {
        public int Type { get; set; }
    }
}
