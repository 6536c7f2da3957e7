/*
 * Download progress (0 to 100) of the update package; DownloadPackage starts the installer once the
 * download has returned.
 */
namespace dravoLia.Lite.ViewModels.Setting;

public partial class UpdateViewModel
{
    private void DownloadRate(double progress, string name)
    {
        Rate = progress;
    }
}
