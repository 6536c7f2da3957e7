/*
 * A screen with no state of its own; its view-loaded override only calls the base implementation.
 */
using Castle.Core.Logging;
using torveNex.App.Utils;
using torveNex.ConfigManager;
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl1.Device.GCard
{
    public class PowerSupplyViewModel : Screen
    {
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
        }
    }
}
