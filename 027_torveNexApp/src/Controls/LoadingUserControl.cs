using System.Windows.Controls;

namespace torveNex.App.Controls
{
    /// <summary>
    /// Base of the pages that the hardware page loads (HardwareControlView); a plain user control.
    /// </summary>
    public class LoadingUserControl : UserControl
    {
    }
}
