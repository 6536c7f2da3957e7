/*
 * Builds the list of drivers shown in the driver helper panel, compares each entry's installed
 * version with the newest one offered, and lets the user download or open its installer. On the
 * first view load, InitData collects mainboard entries from the game server client and one GPU
 * entry scraped from three chained HTML pages. It sorts updatable entries to the top and marks
 * those whose installer already sits on disk. DownloadDriverReviver then acts on the selected
 * entry by its ProgressType, moving it through Download, Downloading and Open. Loading blocks a
 * rescan while one runs, and Downloading is cleared while a download is under way.
 */
using torveNex.Contracts.Driver;
using torveNex.Web.nordeTiaServer;
using dravoLia.Lite.BindingModels;
using dravoLia.Lite.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using C = Castle.Core.Logging;

namespace dravoLia.Lite.ViewModels.HomePage
{
    public partial class DriverReviverViewModel : Stylet.Screen
    {
        /// <summary>
        /// 显隐控制
        /// </summary>
        private bool _isSDriverReviverShow;

        /// <summary>
        /// 获取显隐
        /// </summary>
        public bool IsSDriverReviverShow
        {
            get { return _isSDriverReviverShow; }
            set
            {
                if (_isSDriverReviverShow == value)
                {
                    return;
                }

                _isSDriverReviverShow = value;
                this.OnPropertyChanged(nameof(IsSDriverReviverShow));
            }
        }

        /// <summary>
        /// Bound list of entries; InitData replaces it with a new collection, and DriverReviver
        /// clears it before rescanning.
        /// </summary>
        private Stylet.BindableCollection<DriverInfoModel> _driverInfoModels = new Stylet.BindableCollection<DriverInfoModel>();

        public Stylet.BindableCollection<DriverInfoModel> DriverInfoModels
        {
            get
            {
                return _driverInfoModels;
            }
            set
            {
                if (Equals(_driverInfoModels, value))
                {
                    return;
                }
                _driverInfoModels = value;
                this.OnPropertyChanged(nameof(DriverInfoModels));
            }
        }

        /// <summary>
        /// Entry that the download and open commands act on; when it is null, DownloadDriverReviver
        /// does nothing.
        /// </summary>
        private DriverInfoModel _selectDriverInfoModel;

        public DriverInfoModel SelectDriverInfoModel
        {
            get
            {
                return _selectDriverInfoModel;
            }
            set
            {
                if (Equals(_selectDriverInfoModel, value))
                {
                    return;
                }
                _selectDriverInfoModel = value;
                this.OnPropertyChanged(nameof(SelectDriverInfoModel));
            }
        }
        /// <summary>
        /// 是否在加载驱动信息
        /// </summary>
        private bool _loading = false;

        /// <summary>
        /// True from the start of InitData until its finally block, and DriverReviver refuses to
        /// start another scan while it is set.
        /// </summary>
        public bool Loading
        {
            get { return _loading; }
            set
            {
                if (_loading == value)
                {
                    return;
                }

                _loading = value;
                this.OnPropertyChanged(nameof(Loading));
            }
        }

        /// <summary>
        /// 下载中
        /// </summary>
        private bool _downloading = true;

        /// <summary>
        /// Starts true; DownloadDriverReviver sets it false when a download begins, and only a
        /// successful download sets it back, and only when no entry is still in the Downloading
        /// state.
        /// </summary>
        public bool Downloading
        {
            get { return _downloading; }
            set
            {
                if (_downloading == value)
                {
                    return;
                }

                _downloading = value;
                this.OnPropertyChanged(nameof(Downloading));
            }
        }


        private IiGameServerClient iiGameServerClient;
        private IDriverLocal iDriverLocal;
        private C.ILogger logger;
        private Stylet.IEventAggregator eventAggregator;

        /// <summary>
        /// 界面加载初始化
        /// </summary>
        private bool Init = false;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="iiGameServerClient"></param>
        /// <param name="logFactory"></param>
        /// <param name="eventAggregator"></param>
        public DriverReviverViewModel(IiGameServerClient iiGameServerClient
            , IDriverLocal iDriverLocal
            , C.ILoggerFactory logFactory
            , Stylet.IEventAggregator eventAggregator)
        {
            this.iiGameServerClient = iiGameServerClient;
            this.eventAggregator = eventAggregator;
            this.iDriverLocal = iDriverLocal;
            this.logger = logFactory.Create(GetType());
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            //界面加载初始化，只初始化一次
            if (!Init)
            {
                // The flag is set before InitData runs, so loading the view again does not rescan;
                // refreshing goes through DriverReviver instead.
                Init = true;
                InitData();
            }
        }


        /// <summary>
        /// 初始化界面信息
        /// </summary>
        private async void InitData()
        {
            // A fresh collection raises a property change, so the bound view drops the old
            // entries.
            DriverInfoModels = new Stylet.BindableCollection<DriverInfoModel>();

            Loading = true;

            List<DriverInfoModel> driverInfoModels = new List<DriverInfoModel>();

            try
            {
                // Mainboard entries come first; ordering by NotUpdate puts false before true, so
                // updatable drivers lead, e.g. [true, false, true] becomes [false, true, true].
                await Task.Run(async () =>
                {
                    //先主板，后显卡
                    List<DriverInfoModel> temDriverInfoModels = await InitMBoardDriverData();
                    driverInfoModels.AddRange(temDriverInfoModels);
                    driverInfoModels = driverInfoModels.OrderBy(p => p.NotUpdate).ToList();
                    DriverInfoModels.AddRange(driverInfoModels);
                });

                // The inner try lets a GPU lookup failure be logged while the mainboard list and
                // the on-disk check still run; a mainboard failure jumps to the outer catch and
                // skips the GPU lookup.
                try
                {
                await Task.Run(async () =>
                {
                    DriverInfoModel temDriverModel = await InitNVIDIADriverData();

                    if (temDriverModel != null)
                    {
                        driverInfoModels.Add(temDriverModel);

                        // Keeps the updatable-first order: an updatable GPU entry goes to index 0,
                        // an up-to-date one goes to the end.
                        if (temDriverModel.NotUpdate)
                        {
                            DriverInfoModels.Add(temDriverModel);
                        }
                        else
                        {
                            DriverInfoModels.Insert(0, temDriverModel);
                        }
                    }
                });
                }
                catch (Exception ex)
                {
                    logger.Error("驱动获取异常" + ex.ToString());
                }

                // Only entries that need an update and whose installer is already on disk switch
                // to Open; LocalfileExist also stores the found path in LocalUri.
                for (int i = 0; i < DriverInfoModels.Count; i++)
                {
                    //已经下载并且是最新的文件
                    if (!DriverInfoModels[i].NotUpdate && LocalfileExist(DriverInfoModels[i]))
                    {
                        DriverInfoModels[i].ProgressType = ProgressType.Open;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("驱动获取异常" + ex.ToString());
            }
            finally
            {
                // Resetting in finally re-enables DriverReviver even when the scan throws.
                Loading = false;
            }
        }

        /// <summary>
        /// 从服务器获取主板驱动信息并解析
        /// </summary>
        private async Task<List<DriverInfoModel>> InitMBoardDriverData()
        {
            List<DriverInfoModel> driverInfoModels = new List<DriverInfoModel>();

            //主板型号-版本
            var vendor = string.Empty;

            // The query key is the product name, plus a space and the board version when one
            // exists, e.g. product "Z790" with version "1.0" gives "Z790 1.0"; an empty version
            // leaves the product alone.
            MBoardInfo mBoardInfo = Utils.Utils.GetMBoardInfo();
            vendor = mBoardInfo.Product;
            if (!string.IsNullOrEmpty(mBoardInfo.BaseBoardVersion))
            {
                vendor += " " + mBoardInfo.BaseBoardVersion;
            }

            var info = await this.iiGameServerClient.GetDriverList(vendor, 2);
            // InitDriver runs before CheckIntelGPU and the per-type GetDriverInfo calls below.
            iDriverLocal.InitDriver();
            //没有Intel显卡时，排除Intel显卡驱动
            bool checkIntelGPUR = iDriverLocal.CheckIntelGPU();
            foreach (var item in info.Data)
            {
                // Convert.ToInt32 throws on a non-numeric driveType, which ends the scan in
                // InitData's outer catch.
                int type = Convert.ToInt32(item.driveType);
                // Type 2 entries are kept only when CheckIntelGPU is true; every other type is
                // always kept.
                if (checkIntelGPUR == true || type != 2)
                {
                    //界面显示驱动名
                    DriverInfoModel addModel = new DriverInfoModel();
                    // A type outside 2 to 11 leaves DriverName unset.
                    if (type == 2)//Intel Graphics Driver
                    {
                        addModel.DriverName = "Intel Graphics Driver";
                    }
                    else if (type == 3)//Intel Management Engine Driver
                    {
                        addModel.DriverName = "Intel Management Engine Driver";
                    }
                    else if (type == 4)//Intel Wi Fi Driver
                    {
                        addModel.DriverName = "Intel WiFi Driver";
                    }
                    else if (type == 5)//Intel ChipSet Driver
                    {
                        addModel.DriverName = "Intel ChipSet Driver";
                    }
                    else if (type == 6)//Intel LAN Driver
                    {
                        addModel.DriverName = "Intel LAN Driver";
                    }
                    else if (type == 7)//Intel Serial IO Driver
                    {
                        addModel.DriverName = "Intel Serial IO Driver";
                    }
                    else if (type == 8)//Intel Audio Driver
                    {
                        addModel.DriverName = "Intel Audio Driver";
                    }
                    else if (type == 9)//Realtek Audio Driver
                    {
                        addModel.DriverName = "Realtek Audio Driver";
                    }
                    else if (type == 10)//Realtek Net Driver
                    {
                        addModel.DriverName = "Realtek Net Driver";
                    }
                    else if (type == 11)//Intel Bluetooth Driver
                    {
                        addModel.DriverName = "Intel Bluetooth Driver";
                    }

                    addModel.DriverVersions = item.VersionNumber;
                    addModel.LinkAddress = item.fileUrl;
                    //本地显示版本
                    string localDriverVersion = iDriverLocal.GetDriverInfo(type);
                    // A non-empty local version is compared component by component, e.g. local
                    // "1.2.3" against server "1.2.10" compares 3 with 10, so NotUpdate stays
                    // false; equal or higher marks it true. Version throws on a malformed string,
                    // which ends the scan in InitData's outer catch.
                    if (!string.IsNullOrEmpty(localDriverVersion))
                    {
                        addModel.NowDriverVersions = localDriverVersion;
                        var localVersion = new Version(localDriverVersion);
                        var serviceVersion = new Version(addModel.DriverVersions);

                        if (localVersion >= serviceVersion)
                        {
                            addModel.NotUpdate = true;
                        }
                    }
                    else
                    {
                        // With no installed version, a backslash is shown as the current version
                        // and the entry counts as updatable.
                        addModel.NowDriverVersions = @"\";
                        addModel.NotUpdate = false;
                    }

                    driverInfoModels.Add(addModel);
                }
            }

            return driverInfoModels;
        }

        /// <summary>
        /// 从官网上下载NVIDIA驱动，并解析出来
        /// </summary>
        private async Task<DriverInfoModel> InitNVIDIADriverData()
        {
            // When the check is false, the method returns null and InitData adds no GPU entry.
            bool checkNVIDIAGPU = iDriverLocal.CheckNVIDIAGPU();

            DriverInfoModel addModel = null;
            //检测是否为NVIDIA GPU，如果是就向驱动列表添加NVIDIA Display Driver
            if (checkNVIDIAGPU == true)
            {
                addModel = new DriverInfoModel();

                //本地显示版本
                string localDriverVersion = iDriverLocal.GetNVIDIAGCardInfo();
                addModel.NowDriverVersions = localDriverVersion;
                addModel.DriverName = "NVIDIA Display Driver";
                //取显卡型号，去服务器上查型号对应最新的驱动页面
                string driverInfoUrl = iDriverLocal.GetNVIDIADriverInfoUrl();
                // With an empty info address, the entry is returned holding only its name and
                // local version, with no link or server version and NotUpdate at its default.
                if (!string.IsNullOrEmpty(driverInfoUrl))
                {
                    string html = await this.iiGameServerClient.GetHTML(driverInfoUrl);
                    System.Threading.Thread.Sleep(100);
                    html = "https://" + html.TrimStart('/');

                    //获取版本和下载页面
                    string htmlPage = await this.iiGameServerClient.GetHTML(html);
                    // The second page yields the version and the download page address, and the
                    // third page request yields the actual installer link.
                    GetDriverInfo(htmlPage, out string version, out string url);
                    addModel.DriverVersions = version;

                    //请求驱动下载页面，获取到真实下载地址
                    System.Threading.Thread.Sleep(100);
                    string driverDown = await this.iiGameServerClient.GetHTML(url);
                    addModel.LinkAddress = GetDownURL(driverDown);

                    // Same rule as the mainboard entries: an equal or higher local version marks
                    // NotUpdate, and an empty one shows a backslash and counts as updatable.
                    if (!string.IsNullOrEmpty(addModel.NowDriverVersions))
                    {
                        var localVersion = new Version(addModel.NowDriverVersions);
                        var serviceVersion = new Version(addModel.DriverVersions);
                        if (localVersion >= serviceVersion)
                        {
                            addModel.NotUpdate = true;
                        }
                    }
                    else
                    {
                        addModel.NowDriverVersions = @"\";
                        addModel.NotUpdate = false;
                    }
                }
            }

            return addModel;
        }

        /// <summary>
        /// 从Html中获取驱动版本
        /// </summary>
        private void GetDriverInfo(string html, out string version, out string url)
        {
            //1、找到第一个版本td位置
            int firstTd = html.IndexOf("tdVersion");

            //2、找到tbody结束位置
            int tbodyEnd = html.IndexOf("</tbody>", firstTd);

            // The search window runs from the first "tdVersion" to the first "</tbody>" after it,
            // so the version and the link both come from the first table section.
            html = html.Substring(firstTd, tbodyEnd - firstTd);

            //3、截取版本号
            string beforeStr = "normal;\">";
            string afterStr = "&nbsp;";
            int versionStart = html.IndexOf(beforeStr);
            int versionEnd = html.IndexOf(afterStr, versionStart);
            // The version is the trimmed text between the style close and the first non-breaking
            // space, e.g. normal;"> 531.41 &nbsp; gives "531.41".
            string subStr = html.Substring(versionStart + beforeStr.Length, versionEnd - versionStart - beforeStr.Length);
            version = subStr.Trim();

            //4.1、截取第一个下载连接
            string download1BeforeStr = "<a href=\"";
            string download1AfterStr = "\" id=";
            int downloadList1Start = html.IndexOf(download1BeforeStr);
            int downloadList1End = html.IndexOf(download1AfterStr, downloadList1Start);
            string subdownloadList1 = html.Substring(downloadList1Start + download1BeforeStr.Length, downloadList1End - downloadList1Start - download1BeforeStr.Length);
            // The first anchor's href within the window is a path on the site, so the site host is
            // prefixed to make it absolute.
            url = "https://www.nvidia.cn" + subdownloadList1.Trim();
        }

        /// <summary>
        /// 从Html中获取真实的下载链接
        /// </summary>
        public string GetDownURL(string html)
        {
            //1、找到主内容位置
            int firstTd = html.IndexOf("<div id=\"mainContent\">");

            //2、找到图片开始位置
            int tbodyEnd = html.IndexOf("<img", firstTd);

            // The first cut runs from the mainContent div to the first image after it; the second
            // narrows that from the first centered cell to the first onclick.
            var subhtml = html.Substring(firstTd, tbodyEnd - firstTd);
            var firstIndex = subhtml.IndexOf("<td align=\"center\">");
            var laetIndex = subhtml.IndexOf("onclick");

            subhtml = subhtml.Substring(firstIndex, laetIndex - firstIndex).Trim();

            var beforeStr = "<a href=\"";

            firstIndex = subhtml.IndexOf(beforeStr);
            laetIndex = subhtml.LastIndexOf("\"");

            //参数下载地址
            subhtml = subhtml.Substring(firstIndex + beforeStr.Length + 2, laetIndex - firstIndex - beforeStr.Length - 2);

            return "https://" + subhtml;
        }

        /// <summary>
        /// 关闭驱动助手页面
        /// </summary>
        public void CloseDriverReviver()
        {
            // Clearing the flag notifies the bound view, which uses it for visibility.
            IsSDriverReviverShow = false;
        }

        /// <summary>
        /// 判断本地文件是否存在
        /// </summary>
        private bool LocalfileExist(DriverInfoModel model)
        {
            // Builds the same path DownloadFile writes to, the current directory, then Driver,
            // then the driver name, then the link's file name, so an installer downloaded earlier
            // is found, e.g. a link ending "x.exe" maps to Driver\<name>\x.exe.
            var fileName = string.Format("{0}\\Driver\\{2}\\{3}", Directory.GetCurrentDirectory(), "Driver", model.DriverName, Path.GetFileName(model.LinkAddress));
            if (File.Exists(fileName))
            {
                model.LocalUri = fileName;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Acts on the selected entry's state: Download starts a download, Open runs the saved
        /// file, and any other state, including Downloading, is ignored.
        /// </summary>
        public void DownloadDriverReviver()
        {
            if (SelectDriverInfoModel == null)
            {
                return;
            }

            if (SelectDriverInfoModel.ProgressType == ProgressType.Download)
            {
                Downloading = false;
                this.DownloadFile();
                return;
            }
            else if (SelectDriverInfoModel.ProgressType == ProgressType.Open)
            {
                this.OpenFile();
                return;
            }
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        private void DownloadFile()
        {
            // The entry is marked Downloading before any work starts, so a second click falls
            // through DownloadDriverReviver without starting another download.
            SelectDriverInfoModel.ProgressType = ProgressType.Downloading;
            GetDownloadProgressCallBack callBack = DownloadRate;

            // Each driver name gets its own folder under Driver, created when missing.
            var uri = string.Format("{0}\\Driver\\{2}", Directory.GetCurrentDirectory(), "Driver", SelectDriverInfoModel.DriverName);
            //创建文件夹
            if (!Directory.Exists(uri))
            {
                Directory.CreateDirectory(uri);
            }

            var name = Path.GetFileName(SelectDriverInfoModel.LinkAddress);

            uri = uri + "\\" + name;

            this.SelectDriverInfoModel.LocalUri = uri;

            // The link and name are copied before Task.Run, so completion uses this download's
            // values even if SelectDriverInfoModel changes in the meantime.
            string url = SelectDriverInfoModel.LinkAddress;
            var driverName = SelectDriverInfoModel.DriverName;
            Task.Run(() =>
            {
                var status = torveNex.Web.nordeTiaServer.HttpHelper.DownloadFile(url,
                                             uri,
                                             driverName,
                                             callBack);
                // The entry is looked up again by name; if the list was cleared or rebuilt without
                // it, the result is dropped.
                var model = DriverInfoModels.Where(p => p.DriverName == driverName).FirstOrDefault();
                if (model == null)
                {
                    return;
                }

                // Progress resets either way; a failed download returns the entry to Download so
                // it can be retried.
                model.Progress = 0;

                if (status)
                {
                    model.ProgressType = ProgressType.Open;
                    var downloadingModel = DriverInfoModels.Where(p => p.ProgressType == ProgressType.Downloading).FirstOrDefault();
                    Downloading = downloadingModel == null;
                }
                else
                {
                    model.ProgressType = ProgressType.Download;
                }
            });
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        private void OpenFile()
        {
            // LocalUri is filled by DownloadFile or LocalfileExist; when it is empty there is
            // nothing to open.
            if (string.IsNullOrEmpty(SelectDriverInfoModel.LocalUri))
            {
                return;
            }
            System.Diagnostics.Process.Start(SelectDriverInfoModel.LocalUri);
        }

        //解压缩方法
        private void UnRAR()
        {

        }

        /// <summary>
        /// 驱动助手界面展示
        /// </summary>
        public void DriverReviver()
        {
            // A refresh is ignored while a scan runs; otherwise the list is cleared and rebuilt by
            // InitData.
            if (Loading)
            {
                return;
            }

            DriverInfoModels.Clear();
            this.InitData();
        }

        public void MouseDown()
        {
        }
    }
}
