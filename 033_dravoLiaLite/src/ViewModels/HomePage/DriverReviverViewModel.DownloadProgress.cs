/*
 * Download progress (0 to 100) of a driver package, shown on the row of the driver with that name.
 */
using System.Linq;

namespace dravoLia.Lite.ViewModels.HomePage
{
    public partial class DriverReviverViewModel
    {
        private void DownloadRate(double progress, string name)
        {
            var model = DriverInfoModels.FirstOrDefault(p => p.DriverName == name);
            if (model != null)
            {
                model.Progress = progress;
            }
        }
    }
}
