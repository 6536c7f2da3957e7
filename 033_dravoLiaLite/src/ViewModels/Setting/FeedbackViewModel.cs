/*
 * Settings feedback tab. Its page content is not in the tree; SettingViewModel builds it through the factory.
 */
using Stylet;

namespace dravoLia.Lite.ViewModels.Setting
{
    public class FeedbackViewModel : Screen
    {
    }
}
