/*
 * Account pages named by the factory (account tab, avatar picker, e-mail and main sign-in). Their
 * page content is not in the tree; nothing in the program calls members on them.
 */
using Stylet;

namespace dravoLia.Lite.ViewModels.Setting.Login
{
    public class LoginPageViewModel : Screen
    {
    }

    public class HeadPortraitsViewModel : Screen
    {
    }

    public class LoginEmailViewModel : Screen
    {
    }

    public class LoginMainViewModel : Screen
    {
    }
}
