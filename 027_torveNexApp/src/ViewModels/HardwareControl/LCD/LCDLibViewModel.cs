/*
 * Lists downloadable LCD materials from a server, 12 per page, for one of two categories (LCD40 or
 * LCD30) chosen by Index. Each item is marked as downloading or as already on disk, and the user
 * can open or download files into a category folder under the working directory. InitData fetches
 * on a background task and rebuilds the list on the UI thread. Paging (PageChanged, Skip,
 * SkipKeyDown) and category changes (SearchChange) run it again once the first successful load has
 * set isLoaded. Opening and downloading need a logged-in user. Items are matched by their names
 * with spaces removed.
 */
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.Utils;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Entity;
using Stylet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace torveNex.App.ViewModels.HardwareControl.LCD
{
    public partial class LCDLibViewModel : Screen
    {
        private string uriName;
        private int index;
        /// <summary>
        /// Placeholder until the first load computes the real count from the server's Total.
        /// </summary>
        private int pageCount = 10;
        private int page = 1;
        /// <summary>
        /// Page number typed for a jump; Skip clamps it into range.
        /// </summary>
        private int skipIndex = 1;
        private bool isSimple;
        /// <summary>
        /// InitData clears and refills this same collection instead of replacing it.
        /// </summary>
        private ObservableCollection<LCDLibData> lcdLibData = new ObservableCollection<LCDLibData>();
        private IiGameServerClient _nordeTiaServerClient;
        /// <summary>
        /// Set only after a successful fetch. Until then PageChanged and SearchChange do nothing,
        /// and each OnViewLoaded tries again.
        /// </summary>
        private bool isLoaded;
        private string folder = "LCDResource";
        /// <summary>
        /// SetUri appends the category to this prefix, giving for example
        /// "torveNex/LCDResource/LCD40".
        /// </summary>
        private string baseUriName = "torveNex/LCDResource/";
        /// <summary>
        /// Read once, when the instance is created; local files live under this directory in
        /// LCDResource\LCD40 or LCDResource\LCD30.
        /// </summary>
        private string baseUri = Directory.GetCurrentDirectory();
        private IWindowManager windowManager;
        private IEventAggregator eventAggregator;
        /// <summary>
        /// Space-free names of downloads started in this view. InitData uses them to show
        /// Downloading again after a page reload.
        /// </summary>
        private List<DownloadInfo> downloadInfos = new List<DownloadInfo>();
        private TaskQueue downloadQueue = new TaskQueue();

        public string UriName
        {
            get
            {
                return uriName;
            }
            set
            {
                if (string.Equals(uriName, value, StringComparison.Ordinal))

                    return;

                uriName = value;

                OnPropertyChanged("UriName");
            }
        }

        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                if (index == value)

                    return;

                index = value;



                OnPropertyChanged("Index");
            }
        }

        public int PageCount
        {
            get
            {
                return pageCount;
            }
            set
            {
                if (pageCount == value)

                    return;

                pageCount = value;



                OnPropertyChanged("PageCount");
            }
        }

        public int Page
        {
            get
            {
                return page;
            }
            set
            {
                if (page == value)

                    return;

                page = value;



                OnPropertyChanged("Page");
            }
        }

        public int SkipIndex
        {
            get
            {
                return skipIndex;
            }
            set
            {
                if (skipIndex == value)

                    return;

                skipIndex = value;



                OnPropertyChanged("SkipIndex");
            }
        }

        public bool IsSimple
        {
            get
            {
                return isSimple;
            }
            set
            {
                if (isSimple == value)

                    return;

                isSimple = value;



                OnPropertyChanged("IsSimple");
            }
        }

        public ObservableCollection<LCDLibData> LCDLibData
        {
            get
            {
                return lcdLibData;
            }
            set
            {
                if (Equals(lcdLibData, value))

                    return;

                lcdLibData = value;



                OnPropertyChanged("LCDLibData");
            }
        }
        public LCDLibViewModel(IiGameServerClient nordeTiaServerClient, IWindowManager windowManager, IEventAggregator eventAggregator)
        {
            this._nordeTiaServerClient = nordeTiaServerClient;
            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// After the first successful fetch, later view loads keep the existing list.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (isLoaded)
                return;
            SetUri();
            InitData();
        }
        /// <summary>
        /// Returns bare file names so they can be compared with LocalName; returns null when the
        /// folder does not exist, and InitData treats that as no local files.
        /// </summary>
        private string[] GetLocalImageArray(string dirUri)
        {
            if (Directory.Exists(dirUri))
            {
                var arr = Directory.GetFiles(dirUri);
                for (int i = 0; i < arr.Count(); i++)
                {
                    arr[i] = Path.GetFileName(arr[i]);
                }
                return arr;
            }
            return null;
        }

        /// <summary>
        /// The page size of 12 is fixed both in the request and in the PageCount calculation below.
        /// </summary>
        private void InitData(int pageNum = 1)
        {
            Task.Run(async () =>
            {
                var resData = await GetLcdMaterial(GetIndexName(), pageNum, 12);

                // A null response, a non-zero Code or null Data leaves the list and isLoaded
                // unchanged.
                if (resData == null)
                    return;
                if (resData.Code != 0 || resData.Data == null)
                    return;
                bool isGif = false;
                // The local folder is listed once per fetch, on the background thread, before the
                // UI update.
                var localArray = GetLocalImageArray(GetFolderUri());

                Execute.OnUIThread(() =>
                {
                    this.LCDLibData.Clear();
                    // Example: Total 25 gives 25 / 12.0 = 2.08, rounded up to 3 pages; Total 0
                    // gives 0 pages.
                    this.PageCount = Convert.ToInt32(Math.Ceiling(resData.Data.Total / 12.0));
                    // For example, 5 pages sets IsSimple to true and 6 pages sets it to false.
                    this.IsSimple = this.PageCount < 6;
                    this.Page = pageNum;
                    foreach (LcdMaterialEntity dataInfo in resData.Data.DataList)
                    {
                        // Checks the lowercased URL for substrings, so ".GIF" or ".mp4" anywhere
                        // in it marks the item as animated.
                        string gifImageUrl = dataInfo.Url.ToLower();
                        isGif = false;
                        if (gifImageUrl.Contains(".gif") || gifImageUrl.Contains(".avi") || gifImageUrl.Contains(".mp4"))
                            isGif = true;
                        LCDLibData data = new LCDLibData()
                        {
                            Name = dataInfo.FileName,
                            MiniImage = dataInfo.Cover,
                            IsGIF = isGif,
                            DownloadUrl = dataInfo.Url
                        };
                        // The download check runs first and the disk check second, so a file found
                        // on disk shows Open even if its name is also in downloadInfos.
                        for (int i = 0; i < downloadInfos.Count(); i++)
                        {
                            if (downloadInfos[i].Name == data.Name.Replace(" ", "").Trim())
                            {
                                data.State = ProgressType.Downloading;
                                break;
                            }
                        }

                        if (localArray != null)
                        {
                            for (int i = 0; i < localArray.Count(); i++)
                            {
                                // Exact, case-sensitive match between a file name on disk and the
                                // item's LocalName.
                                if (localArray[i] == data.LocalName)
                                {
                                    data.State = ProgressType.Open;
                                    break;
                                }
                            }
                        }

                        this.LCDLibData.Add(data);
                    }
                });
                isLoaded = true;
            });
        }

        /// <summary>
        /// A page or size of zero or less is raised to 1 before the server call.
        /// </summary>
        private async Task<ResponseInfo<PagedData<LcdMaterialEntity>>> GetLcdMaterial(string classify, int page = 1, int size = 12)
        {
            if (page <= 0)
                page = 1;
            if (size <= 0)
                size = 1;
            return await _nordeTiaServerClient.GetLcdMaterial(classify, page, size);
        }

        /// <summary>
        /// The folder is chosen by Index; it is created if missing and then opened in Explorer.
        /// </summary>
        public void OpenFolder(string imageType)
        {
            string uri = GetFolderUri();
            if (!Directory.Exists(uri))
            {
                Directory.CreateDirectory(uri);
            }
            Process.Start("explorer.exe", uri);
        }

        /// <summary>
        /// With no logged-in user, shows a prompt, publishes the login message only if the user
        /// answers OK, and returns.
        /// </summary>
        public void OpenImage(string name)
        {
            if (ConstConfig.UserDto == null)
            {
                if (windowManager.ShowMessageBoxEx(Language.Login_BS0049, "", MessageBoxButton.OK) == MessageBoxResult.OK)
                {
                    eventAggregator.Publish(new ShowLogintEventMessage());
                }
                return;
            }

            if (!string.IsNullOrEmpty(name))
            {
                var current = GetCurrent(name.Replace(" ", "").Trim());
                if (current == null)
                    return;
                var fileUri = GetFileUri(current.LocalName);
                if (string.IsNullOrEmpty(fileUri))
                    return;
                // An existing file is opened through Explorer. Otherwise the item's state goes
                // back to Download so the UI offers the download again.
                if (current != null && File.Exists(fileUri))
                {
                    Process.Start("explorer.exe", fileUri);
                    return;
                }

                current.State = ProgressType.Download;
            }
        }

        /// <summary>
        /// Like OpenImage, the id is matched against item names with spaces removed.
        /// </summary>
        public void DownImage(string id)
        {
            if (ConstConfig.UserDto == null)
            {
                if (windowManager.ShowMessageBoxEx(Language.Login_BS0049, "", MessageBoxButton.OK) == MessageBoxResult.OK)
                {
                    eventAggregator.Publish(new ShowLogintEventMessage());
                }
                return;
            }
            if (!string.IsNullOrEmpty(id))
            {
                var item = GetCurrent(id);
                if (item == null)
                    return;
                // A second request for an item already downloading is ignored, so each item has at
                // most one queued download from this view.
                if (item.State == ProgressType.Downloading)
                    return;
                // State and progress are reset on the calling thread before the background work
                // starts.
                item.State = ProgressType.Downloading;
                item.Value = 0;
                Task.Run(() =>
                {
                    string fileUrl = item.DownloadUrl;
                    string fileUri = GetFileUri(item.LocalName);
                    string fileID = item.Name.Replace(" ", "").Trim();
                    // The list is changed only on the UI thread, which is also where InitData
                    // reads it.
                    Execute.OnUIThread(() => downloadInfos.Add(new DownloadInfo()
                    {
                        Name = fileID
                    }));
                    // The download is queued under fileID and receives the URL, the target path,
                    // the id and DownloadCallBack.
                    downloadQueue.AddTaskAndRuning(new TaskData()
                    {
                        Name = fileID,
                        Tasks = new Task(() =>
                        {
                            HttpHelper.HttpDownload(fileUrl, fileUri, fileID, DownloadCallBack);
                        })
                    });
                    item.State = ProgressType.Downloading;
                });
            }
        }
        /// <summary>
        /// Rebuilds UriName and reloads page 1 for the newly selected category.
        /// </summary>
        public void SearchChange()
        {
            if (!isLoaded)
                return;
            SetUri();
            InitData(1);
        }
        /// <summary>
        /// Any other Index value leaves UriName unchanged.
        /// </summary>
        private void SetUri()
        {
            if (Index == Convert.ToInt32(ImagePage.LCD40))
            {
                UriName = baseUriName + "LCD40";
            }
            else if (Index == Convert.ToInt32(ImagePage.LCD30))
            {
                UriName = baseUriName + "LCD30";
            }
        }
        /// <summary>
        /// For any other Index value, an empty category is sent to the server.
        /// </summary>
        private string GetIndexName()
        {
            if (Index == Convert.ToInt32(ImagePage.LCD40))
            {
                return "LCD40";
            }
            else if (Index == Convert.ToInt32(ImagePage.LCD30))
            {
                return "LCD30";
            }
            return "";
        }
        /// <summary>
        /// For any other Index value, this falls back to the LCDResource root.
        /// </summary>
        private string GetFolderUri()
        {
            if (Index == Convert.ToInt32(ImagePage.LCD40))
            {
                return baseUri + "\\" + folder + "\\LCD40";
            }
            else if (Index == Convert.ToInt32(ImagePage.LCD30))
            {
                return baseUri + "\\" + folder + "\\LCD30";
            }
            return baseUri + "\\" + folder;
        }
        /// <summary>
        /// For any other Index value, this returns the LCDResource root without appending the name.
        /// </summary>
        private string GetFileUri(string name)
        {
            if (Index == Convert.ToInt32(ImagePage.LCD40))
            {
                return baseUri + "\\" + folder + "\\LCD40\\" + name;
            }
            else if (Index == Convert.ToInt32(ImagePage.LCD30))
            {
                return baseUri + "\\" + folder + "\\LCD30\\" + name;
            }
            return baseUri + "\\" + folder;
        }

        /// <summary>
        /// Reloads the page now held in Page.
        /// </summary>
        public void PageChanged()
        {
            if (!isLoaded)
                return;
            InitData(Page);
        }
        /// <summary>
        /// Clamps SkipIndex to the range 1 to PageCount. For example, with 3 pages, 7 becomes 3.
        /// With 0 pages, the upper clamp sets it to 0 and the lower clamp then raises it to 1.
        /// </summary>
        public void Skip()
        {
            if (SkipIndex == Page)
                return;

            if (string.IsNullOrEmpty(SkipIndex.ToString()))
                SkipIndex = 0;

            if (SkipIndex > PageCount)
                SkipIndex = PageCount;
            if (SkipIndex < 1)
                SkipIndex = 1;
            InitData(SkipIndex);
        }

        /// <summary>
        /// Only the Enter key triggers Skip, and any exception it throws is discarded.
        /// </summary>
        public void SkipKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                try
                {
                    Skip();
                }
                catch (Exception)
                {

                }
            }
        }
        /// <summary>
        /// Compares each item's name, with spaces removed and trimmed, against the argument with
        /// spaces removed. Returns the first match, or null.
        /// </summary>
        private LCDLibData GetCurrent(string name)
        {
            if (this.LCDLibData != null)
            {
                LCDLibData data = this.LCDLibData.Where((LCDLibData p) =>
                {
                    return p.Name.Replace(" ", "").Trim() == name.Replace(" ", "");
                }).FirstOrDefault();
                if (data != null)
                    return data;
            }
            return null;
        }
    }
}
