/*
 * Asks the shell to open the sign-in page. ShowLogin is the check the account-only actions make
 * first: with nobody signed in it tells the user, publishes this message and returns true.
 */
using System.Windows;
using Stylet;
using torveNex.App.ViewModels;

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
            if (windowManager.ShowMessageBoxEx(Language.Login_BS0049, "", MessageBoxButton.OK) == MessageBoxResult.OK)
            {
                eventAggregator.Publish(new ShowLogintEventMessage());
            }
            return true;
        }
    }
}
