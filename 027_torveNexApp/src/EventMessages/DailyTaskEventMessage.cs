/*
 * Tells the player club's daily tasks that the user changed a lighting effect.
 */
namespace torveNex.App.EventMessages
{
    public class DailyTaskEventMessage
    {
    }
}
