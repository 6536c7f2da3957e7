/*
 * Download progress (0 to 100) of the BIOS package, shown on the install window.
 */
namespace torveNex.App.ViewModels.HardwareControl1.MBoard
{
    public partial class BiosUpgradeInstallViewModel
    {
        private void CallBack(double progress, string name)
        {
            Progress = progress;
        }
    }
}
