/*
 * Fetches and starts an update package as soon as the screen is built. The constructor starts
 * DownloadPackage on a worker, which asks the server client for the download URL. If a copy is
 * already saved in the working directory's Version folder, it starts that copy and closes;
 * otherwise it downloads the package there and reports progress to DownloadRate. Missing reply
 * data, an empty URL, a failed download or any exception sets Error. Code is a separate polling
 * routine that starts the saved file once it appears, then closes the screen.
 */
using torveNex.App.EventMessages;
using Stylet;
using Castle.Core.Logging;
using System;
using System.Threading.Tasks;
using torveNex.App.ViewModels.PlayerClub;
using System.IO;
using torveNex.Web.nordeTiaServer;
using System.Threading;
using System.Windows;
using System.Diagnostics;

namespace torveNex.App.ViewModels
{
    public partial class UpdateViewModel : Screen
    {
        private double _Rate = 0;

        private IiGameServerClient _nordeTiaServerClient;
        string FilePath;

        public double Rate
        {
            get { return _Rate; }
            set
            {
                if (_Rate == value)
                {
                    return;
                }

                _Rate = value;
                NotifyOfPropertyChange(() => Rate);
            }
        }

        private bool _Error = false;


        public bool Error
        {
            get { return _Error; }
            set
            {
                if (_Error == value)
                {
                    return;
                }

                _Error = value;
                NotifyOfPropertyChange(() => Error);
            }
        }


        public UpdateViewModel(IiGameServerClient nordeTiaServerClient)
        {
            _nordeTiaServerClient = nordeTiaServerClient;
            OnActivate();
            // The download runs off the constructor's thread, so building the screen does not wait
            // for the network.
            Task.Run(() =>
            {
                DownloadPackage();
            });
        }

        private async void DownloadPackage()
        {
            try
            {
            var res = await _nordeTiaServerClient.GetDownloadUrl(0);
            // Only a reply with Code 0 and Data present goes on. Below, an empty DownloadUrl is
            // the one further failure case.
            if (res == null || res.Code != 0 || res.Data == null)
            {
                Error = true;
                return;
            }
            if (res != null)//是否为空
            {
                if (res.Code == 0)//是否==0
                {
                    if (res.Data != null)//是否为空
                    {
                        if (string.IsNullOrEmpty(res.Data.DownloadUrl))
                        {
                            Error = true;
                            return;
                        }
                        string url = res.Data.DownloadUrl;
                        // The saved name is the last URL segment: a URL ending in /pkg/setup.exe
                        // is saved to the working directory as Version\setup.exe.
                        string filename = Path.GetFileName(res.Data.DownloadUrl);
                        string path = $"{Directory.GetCurrentDirectory()}\\Version";
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        FilePath = $"{path}\\{filename}";

                        // A file already at that path is started instead of being downloaded
                        // again, so an earlier download is reused whatever it contains.
                        if (File.Exists(FilePath))
                        {
                            Process.Start(FilePath);
                            Execute.OnUIThread(() =>
                            {
                                RequestClose();
                            });
                        }
                        else
                        {
                            var isSuccess = await HttpHelper.HttpDownload(url, FilePath, "", new GetDownloadProgressCallBack(DownloadRate));
                            // A failed download only sets Error. A successful one neither starts
                            // the file nor closes the screen in this method.
                            if (!isSuccess)
                            {
                                Error = true;
                            }
                        }
                    }
                }
            }
            }
            catch (Exception)
            {
                Error = true;
            }

        }

        /// <summary>
        /// Polls for up to five rounds. Each round waits 100 ms, then starts the file and stops if
        /// it exists, or otherwise waits 1000 ms more, so the longest wait is 5 × 1.1 s = 5.5 s.
        /// The screen closes afterwards whether or not the file was found.
        /// </summary>
        private void Code()
        {
            int i = 0;
            while (i < 5)
            {
                i++;
                Thread.Sleep(100);
                if (File.Exists(FilePath))
                {
                    Process.Start(FilePath);
                    break;
                }
                else
                {
                    Thread.Sleep(1000);
                }
            }
            Execute.OnUIThread(() =>
            {
                RequestClose();
            });
        }
    }
}
