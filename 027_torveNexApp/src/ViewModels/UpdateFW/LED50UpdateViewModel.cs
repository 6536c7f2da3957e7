/*
 * Drives a timed progress value. Load starts a worker that raises Progress by 1 every 300 ms and
 * closes the screen on the UI thread once Progress reaches 100. From 0 that takes 100 steps, about
 * 30 seconds, and if Progress is already 100 or more it closes at once.
 */
using Stylet;
using System;
using System.Threading.Tasks;

namespace torveNex.App.ViewModels.UpdateFW
{
    public class LED50UpdateViewModel : Screen
    {
        private int _Progress;

        public int Progress
        {
            get { return _Progress; }
            set
            {
                if (_Progress == value)
                {
                    return;
                }

                _Progress = value;
                NotifyOfPropertyChange(() => Progress);
            }
        }

        public void Load()
        {
            Task.Run(() =>
            {
                while (true)
                {
                    if (Progress >= 100)
                    {
                        Execute.OnUIThreadSync(() =>
                        {
                            RequestClose();
                        });

                        return;
                    }

                    Progress++;
                    System.Threading.Thread.Sleep(300);
                }
            });
        }
    }
}
