/*
 * Backs a download panel for six add-on applications whose state lives in the static
 * Utils.DownloadCenter. Construction loads each entry with the server client. Whenever
 * IsDownloadShow turns true, the panel refreshes each entry's download state, counts GIF files
 * under LCDResource, and counts PNG and JPG files under the Wallpapers resource folder. Download
 * and update commands first go through Login(), which can hide the panel and cancel the action.
 * IsAllNew mirrors DownloadCenter.IsAllNew through a static event that is subscribed on the first
 * view load. DownloadEventMessage from the aggregator opens or closes the panel.
 */
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.Web.nordeTiaServer;
using Stylet;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using torveNex.App.Common.UIStrategy;
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.ViewModels.Shell
{
    public class DownloadCenterViewModel : Screen, IHandle<DownloadEventMessage>
    {
        private IWindowManager windowManager;
        private IEventAggregator eventAggregator;
        private IiGameServerClient IiGameServerClient;

        private UIStrategyBase _uIStrategyBase;

        public UIStrategyBase UIStrategyBase
        {
            get { return _uIStrategyBase; }
            set
            {
                if (Equals(_uIStrategyBase, value))
                {
                    return;
                }

                _uIStrategyBase = value;
                NotifyOfPropertyChange(() => UIStrategyBase);
            }
        }

        /// <summary>
        /// Set by the owner. AMDX3DOpenWindowClick invokes it when present and does nothing while
        /// it is null.
        /// </summary>
        public Action AMDX3DShowAction = null;

        public DownloadCenterViewModel(
             IEventAggregator eventAggregator,
             IWindowManager windowManager,
             IiGameServerClient IiGameServerClient,
             UIStrategyBase uIStrategyBase)
        {
            eventAggregator.Subscribe(this);
            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;
            UIStrategyBase = uIStrategyBase;
            this.IiGameServerClient = IiGameServerClient;
            // Loads the six static DownloadCenter entries that Update, iGCDownload and iGCUpdate
            // later reach by property, passing each the same server client.
            torveNex.App.Utils.DownloadCenter.LoadiGCVPet(IiGameServerClient);
            torveNex.App.Utils.DownloadCenter.LoadiGCExWallpaper(IiGameServerClient);
            torveNex.App.Utils.DownloadCenter.LoadiGCWebBrowser(IiGameServerClient);
            torveNex.App.Utils.DownloadCenter.LoadiGameEsports(IiGameServerClient);
            torveNex.App.Utils.DownloadCenter.LoadColorHub(IiGameServerClient);
            torveNex.App.Utils.DownloadCenter.LoadColorful3DIY(IiGameServerClient);
        }

        /// <summary>
        /// Guards the subscription to the static event. OnViewLoaded can run again when the view is
        /// reloaded, and without this flag each load would add one more handler.
        /// </summary>
        bool Inited = false;
        protected override void OnViewLoaded()
        {
            if (Inited == false)
            {
                // Copies the current value first, so the panel is right before any change event
                // fires.
                this.IsAllNew = torveNex.App.Utils.DownloadCenter.IsAllNew;
                torveNex.App.Utils.DownloadCenter.IsAllNewEventChanged += DownloadCenter_IsAllNewEventChanged;
                Inited = true;
            }
        }

        private void DownloadCenter_IsAllNewEventChanged(object sender, object e)
        {
            // Whatever thread raises the static event, the value is re-read and assigned on the UI
            // thread. The event arguments are ignored, so the latest DownloadCenter.IsAllNew
            // always wins.
            Execute.OnUIThreadAsync(() =>
            {
                this.IsAllNew = torveNex.App.Utils.DownloadCenter.IsAllNew;
            });
        }

        private bool isDownloadShow;

        public bool IsDownloadShow
        {
            get { return isDownloadShow; }
            set
            {
                if (isDownloadShow == value)
                {
                    return;
                }

                isDownloadShow = value;
                NotifyOfPropertyChange(() => IsDownloadShow);
                // Only the false-to-true transition refreshes. Hiding the panel does no refresh
                // work, and setting true while already shown returns early above.
                if (isDownloadShow)
                {
                    this.Update();
                }
            }
        }

        private string folder = "LCDResource";
        /// <summary>
        /// Captured once, when the object is built. A later change of working directory does not
        /// move the LCD folder that OpenFolder and UpdateLCDImageCount use.
        /// </summary>
        string baseUri = Directory.GetCurrentDirectory();

        private bool _IsAllNew;

        public bool IsAllNew
        {
            get { return _IsAllNew; }
            set
            {
                if (_IsAllNew == value)
                {
                    return;
                }

                _IsAllNew = value;
                NotifyOfPropertyChange(() => IsAllNew);
            }
        }


        private int _LCDImageCount;
        public int LCDImageCount
        {
            get
            {
                return _LCDImageCount;
            }
            set
            {
                if (_LCDImageCount == value)
                {
                    return;
                }
                _LCDImageCount = value;
                NotifyOfPropertyChange(() => LCDImageCount);
            }
        }
        private bool _Loading;

        public bool Loading
        {
            get { return _Loading; }
            set
            {
                if (_Loading == value)
                {
                    return;
                }

                _Loading = value;
                NotifyOfPropertyChange(() => Loading);
            }
        }


        /// <summary>
        /// Runs synchronously on the caller's thread: the six LoadtDownloadState calls come first,
        /// then the two folder counts, which create missing folders.
        /// </summary>
        public void Update()
        {
            torveNex.App.Utils.DownloadCenter.iGCVPet.LoadtDownloadState();
            torveNex.App.Utils.DownloadCenter.iGCExWallpaper.LoadtDownloadState();
            torveNex.App.Utils.DownloadCenter.iGCWebBrowser.LoadtDownloadState();
            torveNex.App.Utils.DownloadCenter.Colorful3DIY.LoadtDownloadState();
            torveNex.App.Utils.DownloadCenter.ColorHub.LoadtDownloadState();
            torveNex.App.Utils.DownloadCenter.nordeTiaEsports.LoadtDownloadState();

            UpdateLCDImageCount();
            UpdateWallpaperImageCount();
        }

        /// <summary>
        /// Background form of Update. Loading is set on the UI thread, synchronously, before and
        /// after the work, and the 200 ms sleep keeps Loading true for at least that long even when
        /// Update returns at once.
        /// </summary>
        public void Update1()
        {
            Task.Run(()=> 
            {
                Execute.OnUIThreadSync(() =>
                {
                    Loading = true;
                });
                System.Threading.Thread.Sleep(200);
                Update();
                Execute.OnUIThreadSync(() =>
                {
                    Loading = false;
                });
            });
            
           
        }

        public void Exit()
        {
            IsDownloadShow = false;
        }

        public void OpenFolder()
        {
            // The folder is created when absent, so Explorer is given an existing path.
            string path = baseUri + "\\" + folder;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            Process.Start("explorer.exe", path);
        }

        private int _WallpaperImageCount;

        public int WallpaperImageCount
        {
            get { return _WallpaperImageCount; }
            set
            {
                if (_WallpaperImageCount == value)
                {
                    return;
                }

                _WallpaperImageCount = value;
                NotifyOfPropertyChange(() => WallpaperImageCount);
            }
        }

        public void WallpaperOpenFolder()
        {
            var path = FilePath.ResourcePath+ "\\Wallpapers";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            Process.Start("explorer.exe", path);
        }


        public void UpdateLCDImageCount()
        {
            //加载图片个数
            try
            {
                string path = baseUri + "\\" + folder;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                string type = "*.gif";
                // Counts .gif files in the folder and in every subfolder; two in the root plus one
                // in a subfolder give 3. Any failure, including failing to create the folder,
                // reports 0.
                string[] files = Directory.GetFiles(path, type, SearchOption.AllDirectories);
                LCDImageCount = files.Length;
            }
            catch (Exception)
            {
                LCDImageCount = 0;
            }
        }

        public void UpdateWallpaperImageCount()
        {
            try
            {
                WallpaperImageCount = 0;
                string path = FilePath.ResourcePath + "\\Wallpapers";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                string type = "*.png";
                string[] files = Directory.GetFiles(path, type, SearchOption.AllDirectories);
                // PNG and JPG matches are added together: 4 .png files plus 2 .jpg files anywhere
                // under Wallpapers give 6. The property is set several times here, so listeners
                // see the reset and the partial count before the total.
                WallpaperImageCount = files.Length;

                string type2 = "*.jpg";
                string[] files2 = Directory.GetFiles(path, type2, SearchOption.AllDirectories);
                WallpaperImageCount += files2.Length;


            }
            catch (Exception)
            {
                WallpaperImageCount = 0;
            }
        }

        public void iGCDownload(DownloadType DownloadType)
        {
            // Login runs first. When it returns true, the panel has been hidden and nothing
            // downloads. Values outside the six cases fall to default and do nothing.
            if (Login())
            {
                return;
            }

            switch (DownloadType)
            {
                case DownloadType.iGCVPet:
                    torveNex.App.Utils.DownloadCenter.iGCVPet.Download();
                    break;
                case DownloadType.iGCExWallpaper:
                    torveNex.App.Utils.DownloadCenter.iGCExWallpaper.Download();
                    break;
                case DownloadType.iGCWebBrowser:
                    torveNex.App.Utils.DownloadCenter.iGCWebBrowser.Download();
                    break;
                case DownloadType.nordeTiaEsports:
                    torveNex.App.Utils.DownloadCenter.nordeTiaEsports.Download();
                    break;
                case DownloadType.ColorHub:
                    torveNex.App.Utils.DownloadCenter.ColorHub.Download();
                    break;
                case DownloadType.Colorful3DIY:
                    torveNex.App.Utils.DownloadCenter.Colorful3DIY.Download();
                    break;
                default:
                    break;
            }
        }

        public void iGCUpdate(DownloadType DownloadType)
        {
            // Uses the same gate and the same enum-to-entry mapping as iGCDownload, but calls
            // Update on the chosen entry.
            if (Login())
            {
                return;
            }

            switch (DownloadType)
            {
                case DownloadType.iGCVPet:
                    torveNex.App.Utils.DownloadCenter.iGCVPet.Update();
                    break;
                case DownloadType.iGCExWallpaper:
                    torveNex.App.Utils.DownloadCenter.iGCExWallpaper.Update();
                    break;
                case DownloadType.iGCWebBrowser:
                    torveNex.App.Utils.DownloadCenter.iGCWebBrowser.Update();
                    break;
                case DownloadType.nordeTiaEsports:
                    torveNex.App.Utils.DownloadCenter.nordeTiaEsports.Update();
                    break;
                case DownloadType.ColorHub:
                    torveNex.App.Utils.DownloadCenter.ColorHub.Update();
                    break;
                case DownloadType.Colorful3DIY:
                    torveNex.App.Utils.DownloadCenter.Colorful3DIY.Update();
                    break;

                default:
                    break;
            }
        }
        public void AMDX3DOpenWindowClick()
        {
            AMDX3DShowAction?.Invoke();
        }

        /// <summary>
        /// Returns whatever ShowLogintEventMessage.ShowLogin returns. A true result also hides this
        /// panel, and both download commands treat it as the signal to stop.
        /// </summary>
        bool Login()
        {
            var IsLogin = ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator);
            if (IsLogin) { this.IsDownloadShow = false; }
            return IsLogin;
        }

        public void OpeniGCExtends(DownloadType DownloadType)
        {
            try
            {

                // The enum's numeric value, written as a decimal string, is the key passed to
                // GetFilePath; a member with value 3 is looked up as "3". Only the returned full
                // path is used, and the out parts are ignored.
                int typeId = (int)DownloadType;
                string FilePath = iGCExtendsModels.ExtendProcessInfo.GetFilePath(typeId.ToString(), out string fileDirectory, out string fileName, out string fileExtension);
                if (File.Exists(FilePath))
                {
                    try
                    {
                        // The runas verb asks Windows to start the program elevated, and the verb
                        // takes effect only with UseShellExecute set to true.
                        var pi = new System.Diagnostics.ProcessStartInfo
                        {
                            FileName = FilePath,
                            Verb = "runas",
                            UseShellExecute = true,
                        };
                        // Exceptions from a declined elevation prompt or a bad path are caught
                        // here, and lookup errors are caught by the outer catch, so the command
                        // ends without any message.
                        System.Diagnostics.Process.Start(pi);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        public void Handle(DownloadEventMessage message)
        {
            // A null message is ignored. Otherwise the panel follows IsShowDownload, and turning
            // it on triggers a refresh through the IsDownloadShow setter.
            if (!(message is null))
            {
                this.IsDownloadShow = message.IsShowDownload;
            }

        }
    }
}
