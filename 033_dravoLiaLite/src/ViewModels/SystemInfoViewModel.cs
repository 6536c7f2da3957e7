/*
 * Home page system-information tab. Its page content is not in the tree; the shell builds it
 * through the factory and shows its view.
 */
using Stylet;

namespace dravoLia.Lite.ViewModels
{
    public class SystemInfoViewModel : Screen
    {
    }
}
