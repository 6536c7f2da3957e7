/*
 * Drives a driver-update screen. On the first view load it asks the server for the motherboard's
 * or notebook's drivers and, when an NVIDIA GPU is present, for a display driver. Each server
 * version is compared with the installed version reported by IDriverLocal, and the results fill
 * DriverInfoModels, with rows that need an update listed first. The Loading flag spans that work,
 * and DriverReviver reruns it unless a load is already running. The selected row drives
 * DownloadDriverReviver, which either downloads the file into a Driver folder under the current
 * directory or starts the downloaded file, moving the row's ProgressType from Download through
 * Downloading to Open.
 */
using torveNex.App.BindingModels;
using torveNex.App.Utils;
using torveNex.Contracts.Driver;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.Hardware.StaticData;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;
using torveNex.Web.Utils;
using Stylet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Castle.Core.Logging;
using torveNex.App.EventMessages;
using System.IO;
using System.Diagnostics;

namespace torveNex.App.ViewModels.HardwareControl1.MBoard
{
    public partial class DriverReviverViewModel : Screen
    {
        #region Fields
        private bool isSDriverReviverShow;
        private BindableCollection<DriverInfoModel> driverInfoModels = new BindableCollection<DriverInfoModel>();
        private DriverInfoModel selectDriverInfoModel;
        private bool loading;
        private IiGameServerClient iiGameServerClient;
        private IDriverLocal iDriverLocal;
        private ILogger logger;
        private IEventAggregator eventAggregator;
        private IHardwareMonitor _hardwareMonitor;
        private ILanguageManager languageManager;
        #endregion

        /// <summary>
        /// Set on the first view load so that later loads of the same view model don't query the
        /// server again; only DriverReviver reloads after that.
        /// </summary>
        private bool Init;

        public DriverReviverViewModel(IiGameServerClient iiGameServerClient, IDriverLocal iDriverLocal
            , ILoggerFactory logFactory, IEventAggregator eventAggregator, IHardwareMonitor hardwareMonitor
             , ILanguageManager languageManager)
        {
            this.iiGameServerClient = iiGameServerClient;
            this.eventAggregator = eventAggregator;
            this.iDriverLocal = iDriverLocal;
            _hardwareMonitor = hardwareMonitor;
            this.languageManager = languageManager;
            logger = logFactory.Create(GetType());
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!Init)
            {
                Init = true;
                InitData();
            }

        }

        #region Properties
        /// <summary>
        /// CloseDriverReviver clears this flag; nothing in this class sets it to true.
        /// </summary>
        public bool IsSDriverReviverShow
        {
            get { return isSDriverReviverShow; }
            set
            {
                if (isSDriverReviverShow == value)
                {
                    return;
                }

                isSDriverReviverShow = value;
                OnPropertyChanged(nameof(IsSDriverReviverShow));
            }
        }


        /// <summary>
        /// InitData replaces the whole collection on each run, so bindings must follow this
        /// property's change notification rather than keep the old instance.
        /// </summary>
        public BindableCollection<DriverInfoModel> DriverInfoModels
        {
            get { return driverInfoModels; }
            set
            {
                if (Equals(driverInfoModels, value))
                {
                    return;
                }
                driverInfoModels = value;
                OnPropertyChanged(nameof(DriverInfoModels));
            }
        }

        public DriverInfoModel SelectDriverInfoModel
        {
            get { return selectDriverInfoModel; }
            set
            {
                if (Equals(selectDriverInfoModel, value))
                {
                    return;
                }
                selectDriverInfoModel = value;
                OnPropertyChanged(nameof(SelectDriverInfoModel));
            }
        }

        /// <summary>
        /// True from the start of InitData until its final step finishes, and DriverReviver reads
        /// it as a busy guard against overlapping reloads.
        /// </summary>
        public bool Loading
        {
            get { return loading; }
            set
            {
                if (loading == value)
                {
                    return;
                }

                loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }
        #endregion


        private async void InitData()
        {
            // A fresh collection is created for each run, so rows from an earlier load never mix
            // with the new ones.
            DriverInfoModels = new BindableCollection<DriverInfoModel>();
            Loading = true;
            List<DriverInfoModel> addDriverInfoModels = new List<DriverInfoModel>();
            try
            {

                // The server calls and the local driver probing run on a pool thread, and InitData
                // resumes after they complete.
                await Task.Run(async () =>
                {
                    //计算机主板驱动
                    List<DriverInfoModel> data = await InitMBoardDriverData();
                    addDriverInfoModels.AddRange(data);
                    // OrderBy on a bool puts false before true, so rows that need an update come
                    // first; the sort is stable, so server order holds within each group. Example:
                    // [A NotUpdate=true, B NotUpdate=false] becomes [B, A].
                    addDriverInfoModels = addDriverInfoModels.OrderBy(p => p.NotUpdate).ToList();
                    DriverInfoModels.AddRange(addDriverInfoModels);
                });
            }
            catch (Exception ex)
            {
                // A failure in the board step is logged and loading goes on to the GPU step, so
                // the list can end up holding only the NVIDIA row.
                logger.Error("主板驱动异常" + ex.ToString());
            }

            try
            {

                await Task.Run(async () =>
                {
                    DriverInfoModel data = await InitNVIDIADriverData();
                    if (data != null)
                    {
                        addDriverInfoModels.Add(data);

                        // An NVIDIA driver that needs an update goes to the top; one that is
                        // current is appended after the board drivers.
                        if (data.NotUpdate)
                        {
                            DriverInfoModels.Add(data);
                        }
                        else
                        {
                            DriverInfoModels.Insert(0, data);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                logger.Error("显卡驱动异常" + ex.ToString());
            }
            finally
            {
                // This runs after the GPU step whatever its outcome, and the board step's
                // exceptions are caught above, so Loading is always reset once both steps have
                // been attempted.
                Loading = false;
            }
        }

        /// <summary>
        /// 计算机主板驱动
        /// </summary>
        /// <returns></returns>
        private async Task<List<DriverInfoModel>> InitMBoardDriverData()
        {
            List<DriverInfoModel> addDriverInfoModels = new List<DriverInfoModel>();
            string productName = "";
            // The query string is the board product, plus the board version after a space when
            // there is one. Example: product "B" with version "1.0" gives "B 1.0".
            Utils.MBoardInfo mBoardInfo = Utils.Utils.GetMBoardInfo();
            productName = mBoardInfo.Product;
            if (!string.IsNullOrEmpty(mBoardInfo.BaseBoardVersion))
            {
                productName += " " + mBoardInfo.BaseBoardVersion;
            }

            int categoryId = 0;
            ResponseInfo<List<DriverInfoDto>> driverInfo;
            var notebookInfo = _hardwareMonitor.LoadBaseboard();
            // The case type picks the query: a notebook is looked up by PC name with category 3,
            // anything else by the board product string with category 2.
            if (notebookInfo.PCCaseType == "Notebook")
            {
                categoryId = 3;  //笔记本
                driverInfo = await iiGameServerClient.GetDriverList(notebookInfo.PCName, categoryId);
            }
            else
            {
                categoryId = 2; //主板
                driverInfo = await iiGameServerClient.GetDriverList(productName, categoryId);
            }
            // InitDriver is called before CheckIntelGPU and GetDriverInfo query iDriverLocal, so
            // those checks run after the local driver data is set up.
            iDriverLocal.InitDriver();

            bool isCPUIntel = iDriverLocal.CheckIntelGPU();
            if (driverInfo != null)
            {
                foreach (var info in driverInfo.Data)
                {
                    int DriverType = System.Convert.ToInt32(info.driveType);
                    // Type-2 entries, which are named Intel Graphics Driver below, are kept only
                    // when CheckIntelGPU returns true; entries of every other type are always
                    // kept.
                    if (isCPUIntel || DriverType != 2)
                    {

                        DriverInfoModel addModel = new DriverInfoModel();
                        // Type codes 2 through 16 map to fixed display names; any other code
                        // leaves DriverName unset, and the row is still added.
                        if (DriverType == 2)
                        {
                            addModel.DriverName = "Intel Graphics Driver";
                        }
                        else if (DriverType == 3)
                        {
                            addModel.DriverName = "Intel Management Engine Driver";
                        }
                        else if (DriverType == 4)
                        {
                            addModel.DriverName = "Intel WiFi Driver";
                        }
                        else if (DriverType == 5)
                        {
                            addModel.DriverName = "Intel ChipSet Driver";
                        }
                        else if (DriverType == 6)
                        {
                            addModel.DriverName = "Intel LAN Driver";
                        }
                        else if (DriverType == 7)
                        {
                            addModel.DriverName = "Intel Serial IO Driver";
                        }
                        else if (DriverType == 8)
                        {
                            addModel.DriverName = "Intel Audio Driver";
                        }
                        else if (DriverType == 9)
                        {
                            addModel.DriverName = "Realtek Audio Driver";
                        }
                        else if (DriverType == 10)
                        {
                            addModel.DriverName = "Realtek Net Driver";
                        }
                        else if (DriverType == 11)
                        {
                            addModel.DriverName = "Intel Bluetooth Driver";
                        }
                        else if (DriverType == 12)
                        {
                            addModel.DriverName = "Intel IPF Driver";
                        }
                        else if (DriverType == 13)
                        {
                            addModel.DriverName = "Intel GNA Driver";
                        }
                        else if (DriverType == 14)
                        {
                            addModel.DriverName = "Intel DTT Driver";
                        }
                        else if (DriverType == 15)
                        {
                            addModel.DriverName = "Intel HID Driver";
                        }
                        else if (DriverType == 16)
                        {
                            addModel.DriverName = "Senary Audio Driver";
                        }

                        addModel.DriverVersions = info.VersionNumber;
                        addModel.LinkAddress = info.fileUrl;

                        // Asks for the installed version of the same type code; an empty result
                        // means no local driver was found.
                        string nowVersion = iDriverLocal.GetDriverInfo(DriverType);
                        if (!string.IsNullOrEmpty(nowVersion))
                        {
                            addModel.NowDriverVersions = nowVersion;
                            // The Version constructor throws on a malformed local version string,
                            // which ends the whole board step and is caught in InitData.
                            Version nowVers = new Version(nowVersion);
                            Version _driverVersionsVer = new Version("0.0.0.0");
                            // If the server version can't be parsed, NotUpdate keeps its default.
                            // Example: installed "31.0.101.4255" against server "31.0.101.5000"
                            // gives NotUpdate false, so the row is offered for update.
                            if (Version.TryParse(addModel.DriverVersions, out _driverVersionsVer))
                            {
                                Version needVers = new Version(addModel.DriverVersions);
                                addModel.NotUpdate = nowVers >= needVers ? true : false;
                            }
                        }
                        else
                        {
                            // The "\\" text is shown in place of a version when nothing is
                            // installed, and such a row is always marked as needing an update.
                            addModel.NowDriverVersions = "\\";
                            addModel.NotUpdate = false;
                        }
                        addDriverInfoModels.Add(addModel);
                    }
                }
            }

            return addDriverInfoModels;
        }

        /// <summary>
        /// 显卡驱动
        /// </summary>
        private async Task<DriverInfoModel> InitNVIDIADriverData()
        {
            // Without an NVIDIA GPU the method returns null, and InitData adds no display-driver
            // row.
            if (iDriverLocal.CheckNVIDIAGPU())
            {
                DriverInfoModel addModel = new DriverInfoModel();
                var ver = iDriverLocal.GetNVIDIAGCardInfo();
                addModel.DriverName = "NVIDIA Display Driver";

                // Only the first GPU reported by the hardware monitor is used to pick the driver
                // series.
                List<GPUInfo> gpus = _hardwareMonitor.LoadGraphicsCardInfo();
                string gName = "";
                string gCardIndex = "";
                if (gpus != null && gpus.Count > 0)
                {
                    gName = gpus.First().GraphicsName;
                }

                // The two characters after "RTX " become the series index. Example: "NVIDIA
                // GeForce RTX 3060" gives "30". The Contains test ignores case but IndexOf does
                // not, so a lower-case "rtx" leaves the index empty.
                if (gName.ToLower().Contains("RTX".ToLower()))
                {
                    var tmp = "RTX ";
                    var _location = gName.IndexOf(tmp);
                    if (_location != -1)
                    {
                        gCardIndex = gName.Substring(_location + tmp.Length, 2);
                    }
                }
                else
                if (gName.ToLower().Contains("GTX".ToLower()))
                {
                    // Only names containing "GTX 10" get an index; other GTX names leave it empty
                    // and are rejected by the guard below.
                    if (gName.Contains("GTX 10"))
                    {
                        gCardIndex = "10";
                    }
                }
                else
                {
                    // A GPU name without RTX or GTX, including an empty name when no GPU was
                    // listed, gets no display-driver row.
                    return null;
                }


                //1	桌面显卡
                //2	笔记本显卡
                string driveCategory = languageManager.CurrentLanguage == "zh-CN" ? "zh-cn" : "en-us";
                // The query language is "zh-cn" only when the app language is exactly "zh-CN", and
                // "en-us" otherwise.
                int notebookType = ConstConfig.IsNoteBook ? 2 : 1;
                // With the values chosen above, this guard returns null when no series index could
                // be derived.
                if (string.IsNullOrEmpty(driveCategory) || notebookType == 0 || string.IsNullOrEmpty(gCardIndex))
                {
                    return null;
                }

                var driverList = await iiGameServerClient.GetDriveList(gCardIndex, notebookType, driveCategory);
                // A reply is used only when it succeeded, has code 0 and holds exactly one entry;
                // zero or several entries give no row.
                if (driverList != null && driverList.Success
                                        && driverList.Code == 0 && driverList.Data != null && driverList.Data.Count == 1)
                {
                    DriveDtoV2 driveDtoV2 = driverList.Data.FirstOrDefault();
                    if (driveDtoV2 != null)
                    {
                        // The server entry's Remarks field is shown as the latest version in both
                        // branches; the branches differ only in whether an installed version is
                        // known.
                        if (!string.IsNullOrEmpty(ver))
                        {
                            addModel.NowDriverVersions = ver;
                            addModel.DriverVersions = driveDtoV2.Remarks;
                            // Line breaks are removed from the download URL before it is stored
                            // and later used for the download and the local file name.
                            addModel.LinkAddress = driveDtoV2.DownloadUrl.Replace("\n", "");

                            #region 判断
                            if (!string.IsNullOrEmpty(addModel.NowDriverVersions))
                            {
                                // Both strings go through the Version constructor, so a Remarks
                                // value that isn't a version throws; InitData's GPU catch logs it
                                // and no row is added.
                                Version nowVers = new Version(addModel.NowDriverVersions);
                                Version needVers = new Version(addModel.DriverVersions);
                                addModel.NotUpdate = nowVers >= needVers ? true : false;
                            }
                            else
                            {
                                addModel.NowDriverVersions = "\\";
                                addModel.NotUpdate = false;
                            }
                            #endregion
                        }
                        else
                        {
                            addModel.NowDriverVersions = "\\";
                            addModel.DriverVersions = driveDtoV2.Remarks;
                            addModel.LinkAddress = driveDtoV2.DownloadUrl.Replace("\n", "");
                            addModel.NotUpdate = false;
                        }

                        return addModel;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 获取网页里的驱动版本
        /// </summary>
        /// <param name="html"></param>
        private void GetDriverInfo(string html, out string version, out string url)
        {

            #region 版本信息获取

            // The text is narrowed to the span from the first "tdVersion" to the next "</tbody>".
            // The version is read between the normal;"> marker and the first "&nbsp;" after it,
            // and the link between the first `<a href="` and the following `" id=`. If any marker
            // is missing, an index becomes -1 and the next IndexOf or Substring throws, so neither
            // out value is returned.
            var pos1 = html.IndexOf("tdVersion");

            var pos2 = html.IndexOf("</tbody>", pos1);

            html = html.Substring(pos1, pos2 - pos1);


            var tmp1 = "normal;\">";
            var tmp2 = "&nbsp;";
            var location1 = html.IndexOf(tmp1);
            var location2 = html.IndexOf(tmp2, location1);

            var htmlTmp1 = html.Substring(location1 + tmp1.Length, location2 - location1 - tmp1.Length);
            version = htmlTmp1.Trim();

            #endregion

            #region 地址获取

            var urlTmp1 = "<a href=\"";
            var urlTmp2 = "\" id=";
            var ulocation1 = html.IndexOf(urlTmp1);
            var ulocation2 = html.IndexOf(urlTmp2, ulocation1);

            var url1Tmp1 = html.Substring(ulocation1 + urlTmp1.Length, ulocation2 - ulocation1 - urlTmp1.Length);
            // The extracted relative link is made absolute by prefixing a fixed site address.
            url = "https://www.nvidia.cn" + url1Tmp1.Trim();

            #endregion
        }

        public string GetDownURL(string html)
        {
            var pos = html.IndexOf("<div id=\"mainContent\">");

            var item_pos = html.IndexOf("<img", pos);

            html = html.Substring(pos, item_pos - pos);

            pos = html.IndexOf("<td align=\"center\">");
            item_pos = html.IndexOf("onclick");
            html = html.Substring(pos, item_pos - pos).Trim();
            var tmp1 = "<a href=\"";
            var location1 = html.IndexOf(tmp1);
            var location2 = html.LastIndexOf("\"");

            html = html.Substring(location1 + tmp1.Length + 2, location2 - location1 - tmp1.Length - 2);

            return "https://" + html;
        }

        public void CloseDriverReviver()
        {
            IsSDriverReviverShow = false;
        }

        /// <summary>
        /// 是否存在本地驱动文件
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private bool LocalfileExist(DriverInfoModel model)
        {
            // Uses the same Driver\name\file layout that DownloadFile writes to, and sets LocalUri
            // as a side effect only when the file is found.
            string path = string.Format(@"{0}\{1}\{2}\{3}", Directory.GetCurrentDirectory(), "Driver", model.DriverName, Path.GetFileName(model.LinkAddress));
            if (File.Exists(path))
            {
                model.LocalUri = path;
                return true;
            }

            return false;
        }

        public void DownloadDriverReviver()
        {
            if (SelectDriverInfoModel is null)
            {
                return;
            }

            // Only the Download and Open states act; a row in Downloading is ignored, so a second
            // click during a download does nothing.
            if (SelectDriverInfoModel.ProgressType == torveNex.App.BindingModels.ProgressType.Download)
            {
                DownloadFile();
            }
            else
            if (SelectDriverInfoModel.ProgressType == torveNex.App.BindingModels.ProgressType.Open)
            {
                OpenFile();
            }
        }


        private void DownloadFile()
        {
            // The row is marked Downloading right away, before the background task starts, so
            // DownloadDriverReviver ignores repeated requests for it.
            SelectDriverInfoModel.ProgressType = ProgressType.Downloading;
            GetDownloadProgressCallBack callBack = new GetDownloadProgressCallBack(DownloadRate);
            // Each driver is stored in its own folder named after DriverName, with the file name
            // taken from the last segment of the download link.
            string uri = string.Format(@"{0}\{1}\{2}", Directory.GetCurrentDirectory(), "Driver", SelectDriverInfoModel.DriverName);
            if (!Directory.Exists(uri))
            {
                Directory.CreateDirectory(uri);
            }
            string fileName = Path.GetFileName(SelectDriverInfoModel.LinkAddress);
            uri = uri + "\\" + fileName;
            SelectDriverInfoModel.LocalUri = uri;
            // These values are copied into locals before the task starts, so the download uses
            // this row's data even if the selection changes meanwhile.
            string url = SelectDriverInfoModel.LinkAddress;
            var name = SelectDriverInfoModel.DriverName;
            Task.Run(async () =>
            {
                bool result;
                // The NVIDIA row uses the synchronous helper and all other rows use the async one;
                // both report progress through the same callback.
                if (name == "NVIDIA Display Driver")
                {
                    result = HttpHelper.DownloadFile(url, uri, name, callBack);
                }
                else
                {
                    result = await HttpHelper.HttpDownload(url, uri, name, callBack);
                }

                // The row is found again by name; if the list was reloaded and holds no row with
                // that name, the result is dropped.
                var addDriverInfoModelsOper = DriverInfoModels.Where(p => p.DriverName == name).FirstOrDefault();
                if (addDriverInfoModelsOper == null)
                {
                    return;
                }
                addDriverInfoModelsOper.Progress = 0;
                if (result)
                {
                    addDriverInfoModelsOper.ProgressType = ProgressType.Open;
                }
                else
                {
                    // A failed download returns the row to Download so that the user can retry.
                    addDriverInfoModelsOper.ProgressType = ProgressType.Download;
                }
            });
        }

        private void OpenFile()
        {
            // Nothing is started when no local path is recorded, which happens before any download
            // has set LocalUri.
            if (string.IsNullOrEmpty(SelectDriverInfoModel.LocalUri))
            {
                return;
            }
            Process.Start(SelectDriverInfoModel.LocalUri);
        }

        private void UnRAR()
        {
        }

        public void DriverReviver()
        {
            // A reload is refused while one is still running, so two InitData runs never fill the
            // list at the same time.
            if (Loading)
            {
                return;
            }

            // The current rows are cleared first so the view empties at once; InitData then
            // replaces the collection with a new one.
            DriverInfoModels.Clear();
            InitData();
        }

        public void MouseDown()
        {
            // Publishes a drag-move message on the event aggregator for whichever subscriber
            // handles moving the window.
            eventAggregator.Publish(new DragMoveEventMessage());
        }
    }
}
