/*
 * Drives firmware updates of LCD3 devices through a native ISP library. The constructor loads the
 * library, registers a window class and creates a hidden message window whose procedure,
 * MessageCallbackProc, turns the library's progress, text and end messages into state on the
 * current LCD3Update entry and into UploadPercentage. A 2-second timer, started once the view
 * loads, keeps calling InitUpdate to ask the LCD service which devices need new firmware and to
 * build the info text. Update stops the timer and the LCD service, enumerates COM ports, pairs
 * them with those devices and updates them one by one on a background thread. It then removes the
 * ports and restarts the service. EnableClose blocks closing during an update.
 */
using Castle.Core.Logging;
using evreNia.UpdateDevice.CSharp;
using torveNex.App.BindingModels;
using torveNex.App.FWUpdate;
using torveNex.Contracts.LCD;
using torveNex.Utils;
using Stylet;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace torveNex.App.ViewModels.UpdateFW
{
    public class LCD3UpdateViewModel : Screen
    {
        public const int Version1 = 118;
        /// <summary>
        /// Upgrade threshold used by InitUpdate: a device whose FWVersion parses to a number below
        /// 122 is listed. For example, "121" is added and "122" is not.
        /// </summary>
        public const int Version2 = 122;

        /// <summary>
        /// The same name is given to CClassRegister and to CreateWindowEx, so the window created in
        /// Load is of the class whose procedure is MessageCallbackProc.
        /// </summary>
        private const string lcd3UpdateClass = "torveNex.LCDUpdateMessageClass";

        /// <summary>
        /// These IDs are WM_USER (1024) plus 1 to 4. MessageCallbackProc matches incoming messages
        /// against them.
        /// </summary>
        private const uint WM_LCD3_PROGRESS = 1025;
        private const uint WM_LCD3_END = 1026;
        private const uint WM_LCD3_MESSAGE = 1027;
        private const uint WM_LCD3_PERCENT = 1028;

        /// <summary>
        /// Stays zero when Load fails at any step. InitUpdate then returns false, so no update can
        /// be offered.
        /// </summary>
        private IntPtr MSGHandle = IntPtr.Zero;

        /// <summary>
        /// Port numbers reported by DoInitComPort in the latest Update. All of them are passed to
        /// DoRemovedDevice at the end, not only the matched ones.
        /// </summary>
        private List<int> LCD3Coms = new List<int>();

        /// <summary>
        /// One entry per device matched to a port, in update order. The window procedure addresses
        /// the running entry through CurUpdateIndex.
        /// </summary>
        private List<LCD3Update> LCD3Updates = new List<LCD3Update>();

        private torveNex.Utils.CClassRegister CClassRegister;

        public string UpdateInfo
        {
            get { return _updateInfo; }
            set
            {
                if (String.Equals(_updateInfo, value, StringComparison.Ordinal)) return;
                _updateInfo = value;
                NotifyOfPropertyChange(() => UpdateInfo);
            }
        }
        /// <summary>
        /// Covers 0 to 300 across three phases: erase adds 0, program adds 100, verify adds 200. So
        /// 40% into programming shows as 140.
        /// </summary>
        public double UploadPercentage
        {
            get { return _uploadPercentage; }
            set
            {
                if (Equals(_uploadPercentage, value)) return;
                _uploadPercentage = value;
                NotifyOfPropertyChange(() => UploadPercentage);
            }
        }
        public string UpdateMessage
        {
            get { return _updateMessage; }
            set
            {
                if (String.Equals(_updateMessage, value, StringComparison.Ordinal)) return;
                _updateMessage = value;
                NotifyOfPropertyChange(() => UpdateMessage);
            }
        }

        /// <summary>
        /// Set to 0 by InitUpdate and to 1 when Update starts.
        /// </summary>
        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                if (Equals(_pageIndex, value)) return;
                _pageIndex = value;
                NotifyOfPropertyChange(() => PageIndex);
            }
        }

        /// <summary>
        /// CanCloseAsync returns this value, so the screen cannot close while Update has it false.
        /// </summary>
        public bool EnableClose
        {
            get { return _enableClose; }
            set
            {
                if (Equals(_enableClose, value)) return;
                _enableClose = value;
                NotifyOfPropertyChange(() => EnableClose);
            }
        }

        public bool CanUpdate
        {
            get { return _canUpdate; }
            set
            {
                if (Equals(_canUpdate, value)) return;
                _canUpdate = value;
                NotifyOfPropertyChange(() => CanUpdate);
            }
        }

        /// <summary>
        /// Becomes true once at least one device is matched in Update, even if that update later
        /// fails. From then on, Update returns at once, InitUpdate only shows the no-update text,
        /// and OnClose releases the library.
        /// </summary>
        public bool IsUpdated
        {
            get { return _isUpdated; }
            private set
            {
                if (Equals(_isUpdated, value)) return;
                _isUpdated = value;
                NotifyOfPropertyChange(() => IsUpdated);
            }
        }

        public bool UpdateSuccess
        {
            get { return _updateSuccess; }
            private set
            {
                if (Equals(_updateSuccess, value)) return;
                _updateSuccess = value;
                NotifyOfPropertyChange(() => UpdateSuccess);
            }
        }

        public bool IsUpdating
        {
            get { return _isUpdating; }
            private set
            {
                if (Equals(_isUpdating, value)) return;
                _isUpdating = value;
                NotifyOfPropertyChange(() => IsUpdating);
            }
        }

        private bool _enableClose = true;

        /// <summary>
        /// Elapsed runs on thread-pool threads, which is why InitUpdate takes a lock.
        /// </summary>
        private System.Timers.Timer Timer = new System.Timers.Timer();

        private ILogger logger;

        private IServiceApi<torveNex.Contracts.LCD.ILCDAPIService> lcdServiceApi;

        public LCD3UpdateViewModel(ILoggerFactory logFactory, IServiceApi<torveNex.Contracts.LCD.ILCDAPIService> lcdServiceApi)
        {
            this.lcdServiceApi = lcdServiceApi;
            // Load runs in the constructor, so the library and message window already exist when
            // the view loads and the timer starts.
            logger = logFactory.Create(GetType());

            Timer.Elapsed += Timer_Elapsed;
            Timer.Interval = 2000;
            Load();
        }

        public override Task<bool> CanCloseAsync()
        {
            // Wraps the current EnableClose in a task. The value is read when the task runs, not
            // when the close is requested.
            return Task.Run(() => { return EnableClose; });
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Re-checks devices on each 2-second tick, so devices plugged in or out while the page
            // is open are picked up.
            InitUpdate();
        }

        /// <summary>
        /// Releases the library and window only if OnClose did not already do so and suppress
        /// finalization.
        /// </summary>
        ~LCD3UpdateViewModel()
        {
            Timer.Stop();
            Unload();
        }

        /// <summary>
        /// Rebuilt on each InitUpdate that reaches the service query. Update works from whatever
        /// list the last check left.
        /// </summary>
        private System.Collections.Generic.List<LCD3Info> NeedUpdateInfos;

        //加载更新插件类库
        private bool Load()
        {
            // Each step runs only if the one before it succeeded, and each failure is logged, with
            // GetLastError for the Win32 steps. The return value is true only when the message
            // window exists.
            if (FWUpdateLCD3API.LoadDLL(@".\evreNia\CentekISPDLL.dll"))
            {
                CClassRegister = new CClassRegister(lcd3UpdateClass, MessageCallbackProc);
                if (CClassRegister.Register())
                {
                    // A parent of -3 is HWND_MESSAGE, which makes this a message-only window. It
                    // is never shown and exists only to receive the library's messages.
                    MSGHandle = Win32Api.CreateWindowEx(0, lcd3UpdateClass, "torveNex.LCDUpdateMessage", 0, 0, 0, 0, 0,
                        new IntPtr(-3), IntPtr.Zero,
                        System.Diagnostics.Process.GetCurrentProcess().Handle, IntPtr.Zero);

                    if (MSGHandle == IntPtr.Zero)
                    {
                        logger.Error("创建升级程序的消息窗口失败 Ret:" + Win32Api.GetLastError().ToString());
                    }
                }
                else
                {
                    logger.Error("注册消息窗口失败 Ret:" + Win32Api.GetLastError().ToString());
                }
            }
            else
            {
                logger.Error("加载CentekISPDLL.dll失败");
            }
            return MSGHandle != IntPtr.Zero;
        }

        //卸载
        private void Unload()
        {
            // The IsWindow check skips a handle already destroyed. Clearing it afterward makes a
            // second Unload call skip DestroyWindow.
            FWUpdateLCD3API.UnloadDLL();
            if (MSGHandle != IntPtr.Zero && Win32Api.IsWindow(MSGHandle))
            {
                Win32Api.DestroyWindow(MSGHandle);
                MSGHandle = IntPtr.Zero;
            }

            if (CClassRegister != null)
            {
                CClassRegister.Unregister();
            }
        }

        //从C++固件更新dll中得到更新时消息
        private long MessageCallbackProc(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam)
        {
            // Messages are applied to LCD3Updates[CurUpdateIndex]. The Count check ignores them
            // when no entry is running, for example before Update fills the list or after the
            // index has moved past the last entry.
            String msg = "";
            switch (uMsg)
            {
                case WM_LCD3_END:
                    //更新线程结束
                    if (LCD3Updates.Count() > CurUpdateIndex)
                    {
                        // Hands the end of the native update thread to the current entry, along
                        // with the delegate it uses to report text.
                        LCD3Updates[CurUpdateIndex].UpdateFinished(UpdateMessageDelegate);
                    }
                    break;

                case WM_LCD3_MESSAGE:
                    // wParam points to a UTF-16 string from the library. The same text is also
                    // scanned for phase results below.
                    msg = Marshal.PtrToStringUni(wParam);
                    logger.Info(msg);
                    //更新线程消息
                    if (LCD3Updates.Count() > CurUpdateIndex)
                    {
                        // Every text and percent message resets the current entry's Tick to zero.
                        LCD3Updates[CurUpdateIndex].Tick = 0;
                        // These substrings set the phase flags. The flags decide how later percent
                        // messages are read, and UpdateSuccess is what the Update loop checks
                        // after each device.
                        if (msg.Contains("ERASE Function OK"))
                        {
                            LCD3Updates[CurUpdateIndex].EraseSuccess = true;
                        }
                        if (msg.Contains("PROGRAM Function OK"))
                        {
                            LCD3Updates[CurUpdateIndex].ProgramSuccess = true;
                        }
                        if (msg.Contains("VERIFY Function OK"))
                        {
                            LCD3Updates[CurUpdateIndex].VerifySuccess = true;
                        }
                        if (msg.Contains("Program Success"))
                        {
                            LCD3Updates[CurUpdateIndex].UpdateSuccess = true;
                        }
                    }
                    break;
                case WM_LCD3_PERCENT:
                    msg = Marshal.PtrToStringUni(wParam);
                    logger.Info(msg);
                    //更新数据进度
                    if (LCD3Updates.Count() > CurUpdateIndex)
                    {
                        LCD3Updates[CurUpdateIndex].Tick = 0;
                        //擦除进度
                        if (!LCD3Updates[CurUpdateIndex].EraseSuccess && msg.Contains("ERASE"))
                        {
                            // A percent line is split on spaces, and the token before a final "%"
                            // is the value. For example, "ERASE progress 45 %" gives 45 during
                            // erase, and "Program progress 45 %" gives 145 once erase has
                            // succeeded.
                            String[] strArray = msg.Split(' ');
                            if (strArray.Length > 3 && strArray[strArray.Length - 1] == "%")
                            {
                                UploadPercentage = Convert.ToInt32(strArray[strArray.Length - 2]);
                            }
                        }
                        //烧录进度
                        if (LCD3Updates[CurUpdateIndex].EraseSuccess && !LCD3Updates[CurUpdateIndex].ProgramSuccess && msg.Contains("Program"))
                        {
                            String[] strArray = msg.Split(' ');
                            if (strArray.Length > 3 && strArray[strArray.Length - 1] == "%")
                            {
                                UploadPercentage = 100 + Convert.ToInt32(strArray[strArray.Length - 2]);
                            }
                        }
                        //验证进度
                        if (LCD3Updates[CurUpdateIndex].EraseSuccess && LCD3Updates[CurUpdateIndex].ProgramSuccess && !LCD3Updates[CurUpdateIndex].VerifySuccess && msg.Contains("Verify"))
                        {
                            String[] strArray = msg.Split(' ');
                            if (strArray.Length > 3 && strArray[strArray.Length - 1] == "%")
                            {
                                UploadPercentage = 200 + Convert.ToInt32(strArray[strArray.Length - 2]);
                            }
                        }
                    }
                    break;

                case WM_LCD3_PROGRESS:
                    break;

                default:
                    break;
            }
            // Every message, handled or not, is also passed to DefWindowProcW, and its result is
            // returned.
            return Win32Api.DefWindowProcW(hWnd, uMsg, wParam, lParam);
        }

        /// <summary>
        /// Returns true only when at least one device needs an update. On every false path,
        /// CanUpdate is false or left unchanged.
        /// </summary>
        public bool InitUpdate()
        {
            // Checked before taking the lock because Update holds the same lock for its whole run.
            // Timer ticks therefore return at once instead of queuing behind it.
            if (IsUpdating) return false;

            lock (this)
            {
                PageIndex = 0;
                if (IsUpdated)
                {
                    UpdateInfo = Language.UpdateFW_MS0002;
                    CanUpdate = false;
                    return false;
                }

                if (MSGHandle == IntPtr.Zero)
                {
                    return false;
                }

                logger.Info("检查是否存在LCD3.0设备存在更新");
                NeedUpdateInfos = new List<LCD3Info>();
                Dictionary<string, LCD3Info> lcdInfo = null;
                try
                {
                    if (lcdServiceApi != null)
                    {
                        lcdInfo = lcdServiceApi.Service.GetLCD3Infos();
                    }
                }
                catch (Exception err)
                {
                     logger.Error(err.ToString());
                    // A service failure returns false but keeps the previous UpdateInfo and
                    // CanUpdate.
                    return false;
                }
                
                if (lcdInfo != null && lcdInfo.Count > 0)
                {
                    foreach (var info in lcdInfo)
                    {
                        logger.Info(info.Value.Name + "的固件版本为：" + info.Value.FWVersion + "端口号为：" + info.Value.COMName);
                        // Devices with no version string are skipped, and Int32.Parse is used on
                        // the rest.
                        if (!string.IsNullOrEmpty(info.Value.FWVersion))
                        {
                            if(Int32.Parse(info.Value.FWVersion) < Version2) NeedUpdateInfos.Add(info.Value);
                        }
                    }
                }

                // CanUpdate turns true only if a listed device has a COM name. Devices without one
                // are collected in checkCOM instead.
                CanUpdate = false;
                if (NeedUpdateInfos.Count > 0)
                {
                    String checkCOM = "";
                    String OkCOM = "";
                    foreach (var info in NeedUpdateInfos)
                    {
                        if (!String.IsNullOrEmpty(OkCOM))
                        {
                            OkCOM += ",";
                        }
                        // For example, device A on COM3 and device B with no port give OkCOM "A,B"
                        // and checkCOM "B", followed by the MS0003 text, and CanUpdate is true
                        // because of A.
                        OkCOM += info.Name;

                        if (String.IsNullOrEmpty(info.COMName))
                        {
                            checkCOM += (info.Name + ",");
                        }
                        else
                        {
                            CanUpdate = true;
                        }
                    }
                    checkCOM = checkCOM.TrimEnd(',');
                    if (!string.IsNullOrEmpty(checkCOM))
                    {
                        checkCOM += Language.UpdateFW_MS0003;
                    }

                    // The text lists the devices, then three numbered steps. It ends with either
                    // the devices lacking a port or the MS0006 text.
                    UpdateInfo = Language.UpdateFW_MS0004 + "\n" + OkCOM + "\n" + "LCD " + Language.UpdateFW_MS0005 + ":\n" + "   1." + Language.UpdateFW_MS0018 + "\n   2." +
                                 Language.UpdateFW_MS0019 + "\n   3." + Language.UpdateFW_MS0020;
                    if (!String.IsNullOrEmpty(checkCOM))
                    {
                        UpdateInfo += ("\n\n" + checkCOM);
                    }
                    else
                    {
                        UpdateInfo += ("\n\n" + Language.UpdateFW_MS0006);
                    }

                    logger.Info("存在" + OkCOM + "可以进行更新");
                    return true;
                }
                logger.Info("未发现可以进行更新的设备");
                UpdateInfo = Language.UpdateFW_MS0002;
                return false;
            }
        }

        protected override void OnViewLoaded()
        {
            // The first device check therefore happens 2 seconds after the view loads, not
            // immediately.
            Timer.Start();
            base.OnViewLoaded();
        }

        protected override void OnClose()
        {
            Timer.Stop();
            // The settings page shows this one view model again; only after an update does it no
            // longer need the updater, so only then is it released here, once.
            if (IsUpdated && MSGHandle != IntPtr.Zero)
            {
                Unload();
                // Stops the finalizer from running Unload a second time.
                GC.SuppressFinalize(this);
            }
            base.OnClose();
        }

        // 升级LCD
        public async void Update()
        {
            // Returns at once after a completed or attempted update. The work itself runs on a
            // background thread, with UI state set before and after.
            if(IsUpdated == true) return;

            logger.Info("开始升级LCD");
            // Stopping the timer keeps InitUpdate from rebuilding NeedUpdateInfos or resetting
            // PageIndex while the update uses them.
            Timer.Stop();
            try
            {
                // Set before Task.Run so that any InitUpdate tick arriving now returns early
                // instead of waiting on the lock.
                IsUpdating = true;
                EnableClose = false;
                PageIndex = 1;
                UpdateMessage = Language.UpdateFW_MS0007;
                await Task.Run(() =>
                {
                    // The same lock as InitUpdate, so the device list cannot be rebuilt during the
                    // update.
                    lock (this)
                    {
                        Thread.Sleep(1000);

                        try
                        {
                            logger.Info("正在停止后台服务");
                            UpdateMessage = Language.UpdateFW_MS0008;
                            if (lcdServiceApi != null)
                            {
                                // The LCD service is unloaded before ports are enumerated. A
                                // failure here is only logged, and the update continues.
                                lcdServiceApi.Service.Unload();
                            }
                            logger.Info("后台服务停止完成");
                        }
                        catch (Exception err)
                        {
                            logger.Error(err.ToString());
                        }

                        //枚举出可用的COM口
                        var communicationHandles = new int[100];
                        logger.Info("更新程序枚举USB设备");
                        UpdateMessage = Language.UpdateFW_MS0022;
                        int validNumber = 0;
                        // The library fills up to the 100 slots of communicationHandles and sets
                        // validNumber. Only the first validNumber entries are read.
                        FWUpdateLCD3API.DoInitComPort(communicationHandles, ref validNumber);
                        logger.Info("更新程序枚举USB设备完成");

                        String COMPortString = "";
                        LCD3Coms.Clear();
                        for (int i = 0; i < validNumber; i++)
                        {
                            COMPortString += (communicationHandles[i].ToString() + " ");
                            LCD3Coms.Add(communicationHandles[i]);
                        }
                        if (validNumber <= 0)
                        {
                            logger.Info("未发现可更新的COM口");
                        }
                        else
                        {
                            logger.Info("发现可用来更新COM " + COMPortString);
                        }


                        LCD3Updates.Clear();
                        //符合要求的COM开始更新
                        if (LCD3Coms.Count > 0)
                        {
                            foreach (var info in NeedUpdateInfos)
                            {
                                if (!String.IsNullOrEmpty(info.COMName))
                                {
                                    // Matches the port number as a whole number inside COMName.
                                    // Port 3 matches "COM3" but not "COM13" or "COM30", because
                                    // the lookarounds reject adjacent digits.
                                    var hasCOMPort = LCD3Coms.Where(x => { return Regex.IsMatch(info.COMName, @"(?<!\d)" + x.ToString() + @"(?!\d)"); });
                                    if (hasCOMPort.Count() > 0)
                                    {
                                        // If several ports match, the first in LCD3Coms order is
                                        // used.
                                        LCD3Updates.Add(new LCD3Update() { COMPort = hasCOMPort.First(), Name = info.Name });
                                    }
                                }
                            }
                        }

                        // With no match, closing is allowed again, and IsUpdated stays false so a
                        // later attempt can run.
                        if (LCD3Updates.Count <= 0)
                        {
                            UpdateMessage = Language.UpdateFW_MS0009;
                            EnableClose = true;
                        }

                        if (LCD3Updates.Count > 0)
                        {
                            IsUpdated = true;
                        }

                        CurUpdateIndex = 0;
                        // Each entry's Update is given the message window so progress arrives at
                        // MessageCallbackProc. The loop reads Timeout and UpdateSuccess right
                        // after it returns, and stops at the first timeout or failure, leaving
                        // CurUpdateIndex on that entry.
                        while (CurUpdateIndex < LCD3Updates.Count)
                        {
                            if (CurUpdateIndex > 0)
                            {
                                // Before each device after the first, the previous device's port
                                // is deleted and the loop waits 3 seconds.
                                FWUpdateLCD3API.DoDeleteComPort(LCD3Updates[CurUpdateIndex - 1].COMPort);
                                Thread.Sleep(3000);
                            }
                            LCD3Updates[CurUpdateIndex].Update(MSGHandle, UpdateMessageDelegate);
                            if (LCD3Updates[CurUpdateIndex].Timeout == true)
                            {
                                break;
                            }
                            if (LCD3Updates[CurUpdateIndex].UpdateSuccess == false)
                            {
                                break;
                            }
                            Thread.Sleep(1000);
                            CurUpdateIndex += 1;
                        }

                        // Success needs every entry to finish. With 3 entries, success requires
                        // CurUpdateIndex to reach 3.
                        if (LCD3Updates.Count > 0 && CurUpdateIndex >= LCD3Updates.Count)
                        {
                            logger.Info("更新成功");
                            UpdateSuccess = true;
                        }

                        //移除掉移除设备掉线之后，还可以看到新的
                        if (LCD3Updates.Count > 0)
                        {
                            // After full success, CurUpdateIndex equals Count, so Math.Min clamps
                            // it to the last entry. For example, 2 entries give index 2, clamped
                            // to 1. After a failure it is the failed entry's port.
                            FWUpdateLCD3API.DoDeleteComPort(LCD3Updates[Math.Min(CurUpdateIndex, LCD3Updates.Count - 1)].COMPort);
                            Thread.Sleep(2000);
                        }
                        logger.Info("清理更新插件");
                        int tempCount = LCD3Coms.Count;
                        FWUpdateLCD3API.DoRemovedDevice(LCD3Coms.ToArray(), ref tempCount);
                        Thread.Sleep(2000);

                        try
                        {
                            logger.Info("重启后台LCD服务");
                            if (lcdServiceApi != null)
                            {
                                // The service is reloaded whether the update succeeded or not.
                                // Errors are only logged.
                                lcdServiceApi.Service.Load();
                            }
                        }
                        catch (Exception err)
                        {
                            logger.Error(err.ToString());
                        }

                    }
                });
            }
            finally
            {
                // Runs even if the background work throws, so the screen never stays unclosable.
                IsUpdating = false;
                EnableClose = true;
            }

        }

        public void Close()
        {
            // Goes through CanCloseAsync, so this has no effect while EnableClose is false.
            this.RequestClose();
        }

        /// <summary>
        /// Written by the update loop on a background thread and read by MessageCallbackProc, which
        /// runs on the message window's thread.
        /// </summary>
        private int CurUpdateIndex = 0;
        private string _updateInfo;
        private double _uploadPercentage;
        private string _updateMessage;
        private bool _canUpdate;

        private bool _isUpdated;

        private bool _updateSuccess;

        private bool _isUpdating;
        private int _pageIndex;

        /// <summary>
        /// Given to each LCD3Update so its status text is logged and shown as UpdateMessage.
        /// </summary>
        private void UpdateMessageDelegate(string msg)
        {
            logger.Info(msg);
            UpdateMessage = msg;
        }
    }
}
