/*
 * Download progress (0 to 100) of the update package; once the whole package is in, Code starts
 * the installer (on its own task, after the download has closed the file) and closes the page.
 */
using System.Threading.Tasks;

namespace torveNex.App.ViewModels
{
    public partial class UpdateViewModel
    {
        private void DownloadRate(double progress, string name)
        {
            Rate = progress;
            if (progress >= 100)
            {
                Task.Run(() => Code());
            }
        }
    }
}
