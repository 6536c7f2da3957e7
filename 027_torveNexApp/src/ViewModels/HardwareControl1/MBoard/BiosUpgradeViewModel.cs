/*
 * Backs the motherboard BIOS page. On construction it reads board, CPU and OS details from the
 * hardware monitor, shows the installed BIOS name, date and numeric version, and, for supported
 * boards, asks the server for the board's BIOS list. GetWebData picks the entry with the largest
 * number after "BIOS " in its name, fills the Last* properties and sets either IsUpgard or IsNew
 * by comparing that number with the installed version. UpagrdClick then opens the install dialog
 * with that entry's URL and name plus the CPU vendor flags found in Init. ConvertHtmlToWpfText
 * turns the entry's HTML notes into plain text for display.
 */
using Castle.Core.Logging;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.Hardware.StaticData;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;
using Stylet;
using System;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Security.Policy;
using System.Text;
using System.Threading.Tasks;

namespace torveNex.App.ViewModels.HardwareControl1.MBoard
{
    public class BiosUpgradeViewModel : Screen
    {
        #region 依赖注入
        IHardwareMonitor _monitor;
        IEventAggregator _event;
        ILogger _log;
        IiGameServerClient _web;
        IWindowManager _windowManager;

        #endregion

        #region 绑定

        bool isShowView = false;
        /// <summary>
        /// Bound properties here use the caller-name overload of NotifyOfPropertyChange and skip
        /// notification when the value is unchanged; string values are compared ordinally.
        /// </summary>
        public bool IsShowView
        {
            get
            {
                return isShowView;
            }
            set
            {
                if (isShowView ==  value)
                    return;
                isShowView = value;
                NotifyOfPropertyChange();
            }
        }
        string currentMbBiosName = string.Empty;
        public string CurrentMbBiosName
        {
            get
            {
                return currentMbBiosName;
            }
            set
            {
                if (string.Equals(currentMbBiosName,value))
                    return;
                currentMbBiosName = value;
                NotifyOfPropertyChange();
            }
        }

        string currentBiosTime = string.Empty;

        public string CurrentBiosTime
        {
            get
            {
                return currentBiosTime;
            }
            set
            {
                if (string.Equals(currentBiosTime, value))
                    return;
                currentBiosTime = value;
                NotifyOfPropertyChange();
            }
        }

        string currentOS = string.Empty;
        public string CurrentOS
        {
            get
            {
                return currentOS;
            }
            set
            {
                if (string.Equals(currentOS, value))
                    return;
                currentOS = value;
                NotifyOfPropertyChange();
            }
        }

        string lastMbBiosName = string.Empty;
        public string LastMbBiosName
        {
            get
            {
                return lastMbBiosName;
            }
            set
            {
                if (string.Equals(lastMbBiosName, value))
                    return;
                lastMbBiosName = value;
                NotifyOfPropertyChange();
            }
        }
        string lastBiosTime = string.Empty;
        public string LastBiosTime
        {
            get
            {
                return lastBiosTime;
            }
            set
            {
                if (string.Equals(lastBiosTime, value))
                    return;
                lastBiosTime = value;
                NotifyOfPropertyChange();
            }
        }
        string lastOS = string.Empty;
        public string LastOS
        {
            get
            {
                return lastOS;
            }
            set
            {
                if (string.Equals(lastOS, value))
                    return;
                lastOS = value;
                NotifyOfPropertyChange();
            }
        }
        string lastInfo = string.Empty;
        public string LastInfo
        {
            get
            {
                return lastInfo;
            }
            set
            {
                if (string.Equals(lastInfo, value))
                    return;
                lastInfo = value;
                NotifyOfPropertyChange();
            }
        }
        string _lastUrl = string.Empty;
        /// <summary>
        /// Private, but it still notifies; it holds the download URL of the newest server entry and
        /// is handed to the install dialog.
        /// </summary>
        private string lastUrl
        {
            get
            {
                return _lastUrl;
            }
            set
            {
                if (string.Equals(_lastUrl, value))
                    return;
                _lastUrl = value;
                NotifyOfPropertyChange();
            }
        }
        string mboardName = string.Empty;
        public string MboardName
        {
            get
            {
                return mboardName;
            }
            set
            {
                if (string.Equals(mboardName, value))
                    return;
                mboardName = value;
                NotifyOfPropertyChange();
            }
        }

        bool isSupport = false;
        /// <summary>
        /// IsSupport and IsError come from the manufacturer check and the server call, IsUpgard and
        /// IsNew are the two exclusive results of the version comparison, and IsShowNewBios shows
        /// the newest-entry panel.
        /// </summary>
        public bool IsSupport
        {
            get
            {
                return isSupport;
            }
            set
            {
                if (isSupport == value)
                    return;
                isSupport = value;
                NotifyOfPropertyChange();
            }
        }
        bool isUpgard = false;
        public bool IsUpgard
        {
            get
            {
                return isUpgard;
            }
            set
            {
                if (isUpgard == value)
                    return;
                isUpgard = value;
                NotifyOfPropertyChange();
            }
        }

        bool isError = false;
        public bool IsError
        {
            get
            {
                return isError;
            }
            set
            {
                if (isError == value)
                    return;
                isError = value;
                NotifyOfPropertyChange();
            }
        }

        bool isNew = false;
        public bool IsNew
        {
            get
            {
                return isNew;
            }
            set
            {
                if (isNew == value)
                    return;
                isNew = value;
                NotifyOfPropertyChange();
            }
        }

        bool isShowNewBios = false;
        public bool IsShowNewBios
        {
            get
            {
                return isShowNewBios;
            }
            set
            {
                if (isShowNewBios == value)
                    return;
                isShowNewBios = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public BiosUpgradeViewModel(ILoggerFactory logFactory, IWindowManager windowManager, IEventAggregator eventAggregator, IHardwareMonitor hardwareMonitor, IiGameServerClient iiGameServerClient)
        {
            _web = iiGameServerClient;
            _event = eventAggregator;
            _monitor = hardwareMonitor;
            _windowManager = windowManager;
            _log = logFactory.Create(this.GetType());
            // Init runs here during construction, so the hardware reads and the server request
            // start as soon as the view model is built.
            Init();
        }



        /// <summary>
        /// initFlag blocks a nested Init while one is running; it is cleared at the end, so later
        /// calls run again.
        /// </summary>
        bool initFlag = false;
        bool isAmd = false;
        bool isIntel = false;

        // BIOS升级提示窗口
        BiosUpgradeInstallViewModel BiosUpgradeInstallViewModel;

        /// <summary>
        /// Resets the result flags, reads the hardware, derives the vendor, OS label and current
        /// BIOS data, then starts the server lookup for supported boards. Upper-casing before the
        /// substring tests makes vendor and manufacturer matching case-insensitive.
        /// </summary>
        public void Init()
        {
            if (initFlag)
            {
                return;
            }
            initFlag = true;
            IsNew = false;
            IsShowNewBios = false;
            IsUpgard = false;
            IsError = false;
            MainboardInfo mainboardInfo = _monitor.LoadBaseboard();
            CPUInfo cPUInfo = _monitor.LoadProcessor();
            var SystemInfo = _monitor.LoadSystemInfo();
            MboardName = mainboardInfo.MainboardNameAndVersion;

            // AMD is tested first; a name containing neither word leaves both flags false, which
            // GenerateFlashArguments handles with the AMD argument set.
            if (cPUInfo.CPUName.ToUpper().Contains("AMD"))
            {
                isAmd = true;
            }
            else if (cPUInfo.CPUName.ToUpper().Contains("INTEL"))
            {
                isIntel = true;
            }

            // These OS substring tests are case-sensitive, and "Windows 11" is checked before
            // "Windows 10".
            if (SystemInfo.SystemName.Contains("Windows 11"))
            {
                CurrentOS = "WIN11";
            }
            else if (SystemInfo.SystemName.Contains("Windows 10"))
            {
                CurrentOS = "WIN10";
            }
            else
            {
                CurrentOS = "UNKNOWN";
            }

            {
                // For example, board "B760M" with SMBIOS version "1.05" gives "B760M BIOS 1.05".
                CurrentMbBiosName = MboardName + " " + "BIOS" + " " + mainboardInfo.SMBIOSBIOSVersion;

                string[] dateFormats = {
                                       "MM/dd/yyyy",
                                       "dd/MM/yyyy",
                                       "yyyy/MM/dd",
                                       "M/d/yyyy",
                                       "d/M/yyyy"
                                    };
                DateTime date;

                // Formats are tried in order, so an ambiguous date such as 03/04/2023 is read
                // month-first as 2023-03-04; an unreadable date leaves CurrentBiosTime unchanged.
                if (DateTime.TryParseExact(
                    mainboardInfo.SMBIOSDate,
                    dateFormats,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out date))
                {
                    CurrentBiosTime = date.ToString("yyyy-MM-dd");
                }

                // Only a plain integer string yields a number; otherwise currentBiosVersion stays
                // 0, so any positive server version later counts as an upgrade.
                if (int.TryParse(mainboardInfo.SMBIOSBIOSVersion, out int value))
                {
                    currentBiosVersion = value;
                }
            }

            // Only boards whose manufacturer string contains the tested text are looked up on the
            // server; all others show the error state without a request.
            if (mainboardInfo.Manufacturer.ToUpper().Contains("COLORFUL"))
            {
                IsSupport = true;
                GetWebData();
            }
            else
            {
                IsError = true;
            }
            initFlag = false;
        }

        /// <summary>
        /// Numeric versions: the current one comes from SMBIOS and the last from the best server
        /// entry; 0 means none was parsed.
        /// </summary>
        int currentBiosVersion = 0;
        int lastBiosVersion = 0;
        /// <summary>
        /// async void, so no caller can await it; the request runs on the thread pool, and its
        /// exceptions are caught here.
        /// </summary>
        async void GetWebData()
        {
            try
            {
                await Task.Run(async () =>
                {
                    // IsError starts as true so that every early return below (no response, no
                    // data, empty list) leaves the error state shown; it clears only when entries
                    // exist.
                    IsError = true;
                    var biosList = await _web.GetBiosList(MboardName);
                    if (biosList == null)
                        return;

                    if (biosList.Data == null)
                        return;
                    if (biosList.Data.Count == 0)
                        return; 
                    IsError = false;
                    int maxBios = 0;
                    int maxIndex = -1;
                    for (int i = 0; i < biosList.Data.Count; i++)
                    {
                        // The version is the text after "BIOS " to the end of the name: "Board
                        // BIOS 106" gives 106, while "Board BIOS 1.06" fails to parse and is
                        // skipped. The strict less-than keeps the first entry when two share the
                        // highest number.
                        int startIndex = biosList.Data[i].Name.IndexOf("BIOS ");
                        if (startIndex >= 0)
                        {
                            string bios = biosList.Data[i].Name.Substring(startIndex + 5, biosList.Data[i].Name.Length - startIndex - 5);
                            if (int.TryParse(bios, out int biosInt))
                            {
                                if (maxBios < biosInt)
                                {
                                    maxBios = biosInt;
                                    maxIndex = i;
                                }
                            }
                        }
                    }
                    
                    // maxBios stays 0 when no name parsed to a positive number, and in that case
                    // no newest entry is shown.
                    if (maxBios > 0)
                    {
                        IsShowNewBios = true;
                        lastUrl = biosList.Data[maxIndex].FileUrl;
                        LastMbBiosName = biosList.Data[maxIndex].Name;
                        LastBiosTime = biosList.Data[maxIndex].EditTime.ToString("yyyy-MM-dd");
                        if (!string.IsNullOrWhiteSpace(biosList.Data[maxIndex].System))                        {
                            LastOS = biosList.Data[maxIndex].System.ToUpper();
                        }
                        // The entry's HTML notes become plain text with line breaks.
                        LastInfo = ConvertHtmlToWpfText(biosList.Data[maxIndex].Content);

                        // For example, installed 105 against server 106 sets IsUpgard, while 106
                        // against 106 or 105 sets IsNew; the two tests are complementary, so
                        // exactly one flag is set.
                        int lastCompareBios = currentBiosVersion;
                        lastBiosVersion = Convert.ToInt32(maxBios);
                        int currentTestBios = lastBiosVersion;
                        if (currentTestBios > lastCompareBios)
                        {
                            IsUpgard = true;
                        }
                        if (currentTestBios <= lastCompareBios)
                        {
                            IsNew = true;
                        }
                    }
                    return;
                });

            }
            catch (Exception ex)
            {
                // Any exception from the request or parsing inside Task.Run surfaces through the
                // await and ends here as the error state plus a log entry.
                IsError = true;
                _log.Error("主板驱动异常" + ex.ToString());
            }
        }

        public void CloseBiosUpgrade()
        {
            IsShowView = false;
        }
        /// <summary>
        /// The install view model is created once and reused, so later clicks open it with the URL,
        /// name and vendor flags captured on the first click.
        /// </summary>
        public void UpagrdClick()
        {
            if (BiosUpgradeInstallViewModel == null)
            {
                BiosUpgradeInstallViewModel = new BiosUpgradeInstallViewModel(_windowManager, lastUrl, LastMbBiosName, isAmd, isIntel);
            }
            _windowManager.ShowDialog(BiosUpgradeInstallViewModel);
        }
        /// <summary>
        /// Strips tags in one left-to-right pass, keeping the text, turning &lt;br&gt;, &lt;br/&gt;
        /// and &lt;/p&gt; into CRLF and &amp;nbsp; into a space; other entities are left as they
        /// are.
        /// </summary>
        public static string ConvertHtmlToWpfText(string htmlText)
        {
            if (string.IsNullOrEmpty(htmlText))
                return string.Empty;

            // Example: "<p>Fix A<br/>Fix B</p>" builds "Fix A\r\nFix B\r\n", which the final trim
            // and replace return as "Fix A\r\nFix B". The replace is a single pass over
            // non-overlapping pairs, so three CRLFs in a row end up as two.
            StringBuilder sb = new StringBuilder(htmlText.Length);
            int index = 0;
            int length = htmlText.Length;

            while (index < length)
            {
                if (htmlText[index] == '<')
                {
                    // 查找标签结束位置
                    int endIndex = htmlText.IndexOf('>', index);
                    // A '<' with no later '>' is kept as ordinary text.
                    if (endIndex == -1)
                    {
                        sb.Append(htmlText[index]);
                        index++;
                        continue;
                    }

                    // 提取标签内容
                    string tag = htmlText.Substring(index + 1, endIndex - index - 1).Trim().ToLower();
                    // 处理换行标签
                    int spaceIndex = tag.IndexOf(' ');
                    // Only the word before the first space counts, so "<br />" gives tag "br /"
                    // and name "br"; lowercasing makes <BR> match as well.
                    string tagName = spaceIndex > 0 ? tag.Substring(0, spaceIndex) : tag;
                    if (tagName == "br" || tagName == "br/")
                    {
                        sb.Append("\r\n");
                    }
                    else if (tagName == "/p")  // 处理段落结束
                    {
                        sb.Append("\r\n");
                    }
                    // 跳过所有HTML标签
                    index = endIndex + 1;
                }
                // 处理HTML实体字符
                else if (htmlText[index] == '&' && index + 5 < length &&
                         htmlText.Substring(index, 6) == "&nbsp;")
                {
                    // The index + 5 < length test ensures six characters remain for the Substring
                    // comparison.
                    sb.Append(' ');
                    index += 6;  // 跳过"&nbsp;"
                }
                //处理正常字符
                else
                {
                    sb.Append(htmlText[index]);
                    index++;
                }
            }

            // 清理多余换行并返回
            return sb.ToString().Trim().Replace("\r\n\r\n", "\r\n");
        }
    }
}
