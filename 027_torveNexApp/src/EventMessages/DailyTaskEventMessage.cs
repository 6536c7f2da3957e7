/*
 * Reports a finished daily task to the daily task page. Type is the task's number on the server;
 * the lighting pages publish it without one and count as task 4, the page's default.
 */
namespace torveNex.App.EventMessages
{
    public class DailyTaskEventMessage
    {
        public int Type { get; set; } = 4;
    }
}
