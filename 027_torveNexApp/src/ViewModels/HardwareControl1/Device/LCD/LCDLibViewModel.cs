using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.Utils;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Entity;
using Stylet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace torveNex.App.ViewModels.HardwareControl1.Device.LCD
{
    /// <summary>
    /// One library entry bound to the grid. State tells the view whether the item is downloading or
    /// already saved, and Value holds the download progress.
    /// </summary>
    public class LCDLibData : INotifyPropertyChanged
    {
        private string _ID;
        public string ID {
            get { return _ID; }
            set {
                if (string.Equals(_ID, value, StringComparison.Ordinal))
                {
                    return;
                }

                _ID = value;
                OnPropertyChanged(nameof(ID));
            }
        }
        private string _Name;

        public string Name {
            get { return _Name; }
            set {
                if (string.Equals(_Name, value, StringComparison.Ordinal))
                {
                    return;
                }

                _Name = value;
                // LocalName is computed from Name, so both notifications are raised together to
                // keep bindings on the saved file name current.
                OnPropertyChanged(nameof(LocalName));
                OnPropertyChanged(nameof(Name));
            }
        }
        /// <summary>
        /// Removes every space, so "Blue Sky.gif" becomes "BlueSky.gif"; this is the name used on
        /// disk and matched against local files. Name must be set before this is read.
        /// </summary>
        public string LocalName { get { return Name.Replace(" ", "").Trim(); } }
        private ProgressType _State;

        public ProgressType State {
            get { return _State; }
            set {
                if (_State == value)
                {
                    return;
                }

                _State = value;
                OnPropertyChanged(nameof(State));
            }
        }
        private string _MiniImage;

        public string MiniImage {
            get { return _MiniImage; }
            set {
                if (string.Equals(_MiniImage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _MiniImage = value;
                OnPropertyChanged(nameof(MiniImage));
            }
        }

        private string _DownloadUrl;

        public string DownloadUrl {
            get { return _DownloadUrl; }
            set {
                if (string.Equals(_DownloadUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _DownloadUrl = value;
                OnPropertyChanged(nameof(DownloadUrl));
            }
        }
        private bool _IsGIF;

        public bool IsGIF {
            get { return _IsGIF; }
            set {
                if (_IsGIF == value)
                {
                    return;
                }

                _IsGIF = value;
                OnPropertyChanged(nameof(IsGIF));
            }
        }
        /// <summary>
        /// Reset to 0 when a download starts.
        /// </summary>
        private double _Value;

        public double Value {
            get { return _Value; }
            set {
                if (_Value == value) {
                    return;
                }
                _Value = value;
                OnPropertyChanged(nameof(Value));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    /// <summary>
    /// Category names sent to the server as the classify filter. They also serve as subfolder names
    /// under LCDResource and as suffixes of UriName.
    /// </summary>
    public class ImageType
    {
        public const string LCD40_50 = "LCD40&50";
        public const string LCD30 = "LCD30";
    }
    /// <summary>
    /// Marks a file queued for download, keyed by its space-free name, so a page reload can still
    /// show it as Downloading.
    /// </summary>
    public class DownloadInfo
    {
        public string Name { get; set; }
        public double Value { get; set; }
    }
    public partial class LCDLibViewModel : Screen
    {
        private string _UriName;

        public string UriName {
            get { return _UriName; }
            set {
                if (string.Equals(_UriName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _UriName = value;
                OnPropertyChanged(nameof(UriName));
            }
        }
        /// <summary>
        /// Selects the category. It is compared with the ImagePage values, and any other value
        /// means no category: an empty classify, the bare LCDResource folder and the bare UriName
        /// prefix.
        /// </summary>
        private int _Index = 0;

        public int Index {
            get { return _Index; }
            set {
                if (_Index == value)
                {
                    return;
                }

                _Index = value;
                OnPropertyChanged(nameof(Index));
            }
        }
        /// <summary>
        /// Starts at 10 and is replaced after each load by the number of 12-item pages the server
        /// reports.
        /// </summary>
        private int _PageCount = 10;

        public int PageCount {
            get { return _PageCount; }
            set {
                if (_PageCount == value)
                {
                    return;
                }

                _PageCount = value;
                OnPropertyChanged(nameof(PageCount));
            }
        }
        private int _Page = 1;
        public int Page
        {
            get { return _Page; }
            set
            {
                if (_Page == value)
                {
                    return;
                }

                _Page = value;
                OnPropertyChanged(nameof(Page));
            }
        }
        /// <summary>
        /// Target page typed by the user; Skip clamps it into 1..PageCount before loading.
        /// </summary>
        private int _SkipIndex = 1;
        public int SkipIndex
        {
            get { return _SkipIndex; }
            set
            {
                if (_SkipIndex == value)
                {
                    return;
                }

                _SkipIndex = value;
                OnPropertyChanged(nameof(SkipIndex));
            }
        }
        /// <summary>
        /// True when there are fewer than 6 pages.
        /// </summary>
        private bool _IsSimple;

        public bool IsSimple {
            get { return _IsSimple; }
            set {
                if (_IsSimple == value)
                {
                    return;
                }

                _IsSimple = value;
                OnPropertyChanged(nameof(IsSimple));
            }
        }
        private ObservableCollection<LCDLibData> _LCDLibData = new ObservableCollection<LCDLibData>();

        public ObservableCollection<LCDLibData> LCDLibData {
            get { return _LCDLibData; }
            set {
                if (Equals(_LCDLibData, value))
                {
                    return;
                }

                _LCDLibData = value;
                OnPropertyChanged(nameof(LCDLibData));
            }
        }

        /// <summary>
        /// Local files are stored under &lt;current directory&gt;\LCDResource\&lt;category&gt;.
        /// baseUriName is a forward-slash prefix used only to build UriName.
        /// </summary>
        private string folder = "LCDResource";
        private string baseUriName = $"torveNex/LCDResource/";
        /// <summary>
        /// Captured once at construction, so a later change of working directory does not move the
        /// folder.
        /// </summary>
        private string baseUri = Directory.GetCurrentDirectory();
        /// <summary>
        /// Filled by DownImage on a worker thread and read by InitData when it marks entries as
        /// Downloading.
        /// </summary>
        List<DownloadInfo> downloadInfos = new List<DownloadInfo>();
        /// <summary>
        /// Runs the queued HTTP downloads; each task is named by the file's space-free name.
        /// </summary>
        TaskQueue downloadQueue = new TaskQueue();
        private IiGameServerClient _nordeTiaServerClient;
        public LCDLibViewModel(IiGameServerClient nordeTiaServerClient, IWindowManager windowManager, IEventAggregator eventAggregator)
        {
            _nordeTiaServerClient = nordeTiaServerClient;
            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;
        }
        private bool isLoaded = false;
        private IWindowManager windowManager;
        private IEventAggregator eventAggregator;
        /// <summary>
        /// Loads page 1 only until a load succeeds. isLoaded is set only after a valid response, so
        /// a failed or empty fetch is retried the next time the view loads.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (isLoaded)
            {
                return;
            }
            SetUri();
            InitData();
        }
        /// <summary>
        /// Returns bare file names, not full paths, so they can be compared with LocalName. Returns
        /// null when the folder does not exist, which InitData treats as nothing saved.
        /// </summary>
        private string[] GetLocalImageArray(string dirUri)
        {
            if (Directory.Exists(dirUri))
            {
                var files = Directory.GetFiles(dirUri);
                for (int i = 0; i < files.Count(); i++)
                {
                    files[i] = Path.GetFileName(files[i]);
                }
                return files;
            }
            return null;
        }
        /// <summary>
        /// Fetches one page on the thread pool, then rebuilds the bound collection on the UI
        /// thread. Each entry's initial State comes from two sources: the pending-download list and
        /// the files already in the category folder. Returns without touching the list when the
        /// response is null, has a nonzero Code or has no Data.
        /// </summary>
        private void InitData(int pageNum = 1)
        {
            Task.Run(async () =>
            {
                var resData = await GetLcdMaterial(GetIndexName(), pageNum);
                if (resData == null)
                {
                    return;
                }
                if (resData.Code != 0 || resData.Data == null)
                {
                    return;
                }
                bool isGif = false;
                // Read once per page, before the UI update, so every entry is checked against the
                // same snapshot of the folder.
                var localArray = GetLocalImageArray(GetFolderUri());

                Execute.OnUIThread(
                    () =>
                                {
                                    LCDLibData.Clear();
                                    // The divisor 12 matches the page size used by GetLcdMaterial.
                                    // For example, a total of 30 gives ceiling(2.5) = 3 pages, so
                                    // IsSimple is true. A total of 0 gives 0 pages.
                                    PageCount = Convert.ToInt32(Math.Ceiling(resData.Data.Total / Convert.ToDouble(12)));
                                    IsSimple = PageCount < 6;
                                    Page = pageNum;
                                    foreach (var item in resData.Data.DataList)
                                    {
                                        // Lower-cased so ".GIF" or ".MP4" also match. The test is
                                        // a substring match anywhere in the URL, not only in the
                                        // extension.
                                        var url = item.Url.ToLower();
                                        isGif = false;
                                        if (url.Contains(".gif") || url.Contains(".avi") || url.Contains(".mp4")) {
                                            isGif = true;
                                        }
                                        var lcdLibData = new LCDLibData
                                        {
                                            Name = item.FileName,
                                            MiniImage = item.Cover,
                                            IsGIF = isGif,
                                            DownloadUrl = item.Url,
                                        };
                                        // Matching uses the same space-free name that DownImage
                                        // stores, so a queued item shows Downloading after paging
                                        // away and back.
                                        lock (downloadInfos)
                                        {
                                            for (int i = 0; i < downloadInfos.Count; i++)
                                            {
                                                if (downloadInfos[i].Name == lcdLibData.Name.Replace(" ", "").Trim())
                                                {
                                                    lcdLibData.State = ProgressType.Downloading;
                                                    break;
                                                }
                                            }
                                        }
                                        // Runs after the download check, so a file already on disk
                                        // shows Open even if its name is still in downloadInfos.
                                        if (localArray != null)
                                        {
                                            for (int i = 0; i < localArray.Count(); i++)
                                            {
                                                if (localArray[i] == lcdLibData.LocalName)
                                                {
                                                    lcdLibData.State = ProgressType.Open;
                                                    break;
                                                }
                                            }
                                        }
                                        LCDLibData.Add(lcdLibData);
                                    }
                                });
                isLoaded = true;

            });
        }
        /// <summary>
        /// Clamps page and size to at least 1 before calling the server. For example, a page of 0
        /// or -3 becomes 1.
        /// </summary>
        private async Task<ResponseInfo<PagedData<LcdMaterialEntity>>> GetLcdMaterial(string classify, int page = 1, int size = 12)
        {
            if (page <= 0)
            {
                page = 1;
            }
            if (size <= 0)
            {
                size = 1;
            }
            return await _nordeTiaServerClient.GetLcdMaterial(classify, page, size);
        }
        /// <summary>
        /// The folder comes from the current Index. It is created first so that explorer is never
        /// given a missing path.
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
        /// Stops when ShowLogin returns true. Otherwise it finds the entry by its space-free name
        /// and opens the saved file in explorer. If the file is missing, the entry's State goes
        /// back to Download so the user can fetch it again.
        /// </summary>
        public void OpenImage(string name)
        {
            if (ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator))
            {
                return;
            }
            if (!string.IsNullOrEmpty(name))
            {
                var current = GetCurrent(name.Replace(" ", "").Trim());
                if (current == null)
                {
                    return;
                }
                // Returns null when the name would resolve outside the category folder, and then
                // nothing is opened.
                string uri = GetFileUri(current.LocalName);
                if (string.IsNullOrEmpty(uri))
                {
                    return;
                }
                if (current != null && File.Exists(uri))
                {
                    Process.Start("explorer.exe", uri);
                }
                else
                {
                    current.State = ProgressType.Download;
                }
            }
        }
        /// <summary>
        /// The argument is matched against entry names, not IDs. State is set to Downloading on the
        /// calling thread before the worker starts, so a second click returns at the Downloading
        /// check instead of queuing the file twice.
        /// </summary>
        public void DownImage(string id)
        {
            if (ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator))
            {
                return;
            }
            if (!string.IsNullOrEmpty(id))
            {
                var item = GetCurrent(id);
                if (item == null)
                {
                    return;
                }
                if (item.State == ProgressType.Downloading)
                {
                    return;
                }
                item.State = ProgressType.Downloading;
                item.Value = 0;
                Task.Run(() =>
                {
                    var fileUrl = item.DownloadUrl;
                    string fileUri = GetFileUri(item.LocalName);
                    if (string.IsNullOrEmpty(fileUri))
                    {
                        // The state is restored when the target path escapes the category folder,
                        // so the entry does not stay stuck as Downloading.
                        item.State = ProgressType.Download;
                        return;
                    }
                    // The same space-free key as LocalName and as the DownloadInfo name, which is
                    // what lets InitData and the queue refer to the same file.
                    string fileID = item.Name.Replace(" ", "").Trim();
                    lock (downloadInfos)
                    {
                        downloadInfos.Add(new DownloadInfo { Name = fileID });
                    }
                    downloadQueue.AddTaskAndRuning(new TaskData
                    {
                        Name = fileID,
                        Tasks = new Task(() =>
                        {
                            // Progress for fileID is reported through the callback while the
                            // queued task runs.
                            HttpHelper.HttpDownload(fileUrl, fileUri, fileID, new GetDownloadProgressCallBack(DownloadCallBack));
                        })
                    });
                    item.State = ProgressType.Downloading;
                });
            }
        }
        /// <summary>
        /// Called when the category changes. It rebuilds UriName and reloads page 1, and does
        /// nothing until the first load has succeeded.
        /// </summary>
        public void SearchChange()
        {
            if (!isLoaded)
            {
                return;
            }
            SetUri();
            InitData();
        }
        /// <summary>
        /// For example, the LCD30 index gives "torveNex/LCDResource/LCD30". Any other index
        /// leaves the bare prefix.
        /// </summary>
        private void SetUri()
        {
            UriName = baseUriName;
            if (Index == Convert.ToInt32(ImagePage.LCD40_50))
            {
                UriName = baseUriName + ImageType.LCD40_50;
            }
            else if (Index == Convert.ToInt32(ImagePage.LCD30))
            {
                UriName = baseUriName + ImageType.LCD30;
            }
        }
        /// <summary>
        /// The empty string for an unknown index is passed to the server unchanged as the classify
        /// filter.
        /// </summary>
        private string GetIndexName()
        {
            if (Index == Convert.ToInt32(ImagePage.LCD40_50))
            {
                return ImageType.LCD40_50;
            }
            else if (Index == Convert.ToInt32(ImagePage.LCD30))
            {
                return ImageType.LCD30;
            }
            return "";
        }
        private string GetFolderUri()
        {
            string uri = baseUri + "\\" + folder;
            if (Index == Convert.ToInt32(ImagePage.LCD40_50))
            {
                uri = baseUri + "\\" + folder + "\\" + ImageType.LCD40_50;
            }
            else if (Index == Convert.ToInt32(ImagePage.LCD30))
            {
                uri = baseUri + "\\" + folder + "\\" + ImageType.LCD30;
            }
            return uri;
        }
        /// <summary>
        /// Joins the name under the current category folder and rejects paths that leave it. For
        /// example, a name of "..\x.gif" in the LCD30 category resolves to LCDResource\x.gif, which
        /// is outside LCDResource\LCD30, so the result is null.
        /// </summary>
        private string GetFileUri(string name)
        {
            string uri = baseUri + "\\" + folder + "\\" + name;
            if (Index == Convert.ToInt32(ImagePage.LCD40_50))
            {
                uri = baseUri + "\\" + folder + "\\" + ImageType.LCD40_50 + "\\" + name;
            }
            else if (Index == Convert.ToInt32(ImagePage.LCD30))
            {
                uri = baseUri + "\\" + folder + "\\" + ImageType.LCD30 + "\\" + name;
            }
            if (!IsInsideFolder(GetFolderUri(), uri))
            {
                return null;
            }
            return uri;
        }
        /// <summary>
        /// Both paths are normalised with GetFullPath, so ".." segments are resolved before
        /// comparing. The appended backslash stops a sibling such as "LCD30x" from passing as
        /// inside "LCD30". The comparison ignores case, and any exception from an invalid path
        /// counts as outside.
        /// </summary>
        private static bool IsInsideFolder(string folderUri, string fileUri)
        {
            try
            {
                string root = Path.GetFullPath(folderUri).TrimEnd('\\', '/') + "\\";
                return Path.GetFullPath(fileUri).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Reloads the page the pager control wrote into Page; ignored until the first load has
        /// succeeded.
        /// </summary>
        public void PageChanged()
        {
            if (!isLoaded)
            {
                return;
            }
            InitData(Page);
        }
        /// <summary>
        /// Skips the reload when the target is already the current page. Otherwise the target is
        /// clamped to the page range, for example 15 with PageCount 3 becomes 3 and -2 becomes 1.
        /// </summary>
        public void Skip()
        {
            if (SkipIndex == Page)
            {
                return;
            }
            if (string.IsNullOrEmpty(SkipIndex + ""))
            {
                SkipIndex = 0;
            }
            if (SkipIndex > PageCount)
            {
                SkipIndex = PageCount;
            }
            if (SkipIndex < 1)
            {
                SkipIndex = 1;
            }
            InitData(SkipIndex);
        }
        /// <summary>
        /// Enter in the page box triggers Skip; any exception from it is dropped.
        /// </summary>
        public void SkipKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                try
                {
                    Skip();
                }
                catch (Exception ex)
                {

                }
            }
        }
        /// <summary>
        /// Spaces are removed from both sides before comparing. When several entries match, the
        /// first in list order wins, and null is returned when none match.
        /// </summary>
        private LCDLibData GetCurrent(string name)
        {
            if (LCDLibData != null)
            {
                var findModel = LCDLibData.Where(p => p.Name.Replace(" ", "").Trim() == name.Replace(" ", "")).FirstOrDefault();
                if (findModel != null)
                {
                    return findModel;
                }
            }
            return null;
        }
        /// <summary>
        /// The queued download's progress (0 to 100) for the file with this space-free name; at 100
        /// the entry shows Open and leaves the download list.
        /// </summary>
        private void DownloadCallBack(double progress, string name)
        {
            var item = GetCurrent(name);
            if (item != null)
            {
                item.Value = progress;
            }
            if (progress < 100)
            {
                return;
            }
            lock (downloadInfos)
            {
                downloadInfos.RemoveAll(d => d.Name == name);
            }
            if (item != null)
            {
                item.State = ProgressType.Open;
            }
        }
    }
}
