/*
 * Asks for the sign-in. ShowLogin is the check a page makes before a job that needs an account:
 * with nobody signed in it publishes this message (the shell opens the login on it) and answers
 * true, and the caller stops; with a user signed in it answers false and the job goes on.
 */
using Stylet;

namespace torveNex.App.EventMessages
{
    public class ShowLogintEventMessage
    {
        public static bool ShowLogin(IWindowManager windowManager, IEventAggregator eventAggregator)
        {
            if (ConstConfig.UserDto != null)
            {
                return false;
            }
            eventAggregator.Publish(new ShowLogintEventMessage());
            return true;
        }
    }
}
