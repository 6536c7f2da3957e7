/*
 * Lists LCD devices whose firmware version is below Version4 and flashes them one after another.
 * The constructor loads the flashing library and creates a window whose handle the library sends
 * its messages to; MessageCallbackProc turns them into per-device flags, Tick resets and
 * UploadPercentage. While the view is shown, a 2 s timer calls InitUpdate to refresh the list from
 * the LCD service. Update stops the timer and the LCD service, pairs enumerated COM ports with
 * listed devices and runs LCD3Update.Update for each in turn, while the callback routes messages
 * by CurUpdateIndex. InitUpdate and the update body share lock(this).
 */
using dravoLia.Lite.Service;
using torveNex.Contracts.LCD;
using torveNex.Utils;
using Newtonsoft.Json;
using Stylet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Action = System.Action;


namespace dravoLia.Lite.ViewModels.Setting.UpdateFW
{
    public class LCD3UpdateViewModel : Screen
    {
        public const int Version1 = 118;
        public const int Version2 = 122;
        public const int Version3 = 124;
        /// <summary>
        /// Threshold used by InitUpdate: a device qualifies when its FWVersion parses to less than
        /// this, so "124" (124 &lt; 126) is listed and "126" is not.
        /// </summary>
        public const int Version4 = 126;
        private IntPtr MSGHandle = IntPtr.Zero;
        /// <summary>
        /// Window class name; Load registers it and passes the same name to CreateWindowEx, so the
        /// two must match for the window to be created.
        /// </summary>
        private const string lcd3UpdateClass = "torveNex.LCDUpdateMessageClass";
        private CClassRegister CClassRegister;
        private string updateInfo;
        /// <summary>
        /// Spans three phases on one 0–300 scale: erase reports 0–100, program adds 100 and verify
        /// adds 200, so a program message at 40 % shows as 140.
        /// </summary>
        private double uploadPercentage;
        private string updateMessage;
        /// <summary>
        /// Index into LCD3Updates of the device being flashed; MessageCallbackProc applies every
        /// library message to this entry, so it advances only after the current device's Update has
        /// returned.
        /// </summary>
        private int CurUpdateIndex;
        private int pageIndex;
        private bool canUpdate;
        /// <summary>
        /// Port numbers found by DoInitComPort in Update; used to pair ports with devices and later
        /// handed to DoRemovedDevice.
        /// </summary>
        private List<int> LCD3Coms = new List<int>();
        /// <summary>
        /// One entry per device that got a matching port, in NeedUpdateInfos order, which is also
        /// the order they are flashed in.
        /// </summary>
        private List<LCD3Update> LCD3Updates = new List<LCD3Update>();
        /// <summary>
        /// Returned by CanCloseAsync, so the screen refuses to close while this is false.
        /// </summary>
        private bool enableClose = true;
        /// <summary>
        /// Set once any device was paired with a port; after that Update returns at once and
        /// InitUpdate only reports that nothing is to update, whatever the flash result was.
        /// </summary>
        private bool isUpdated;
        private bool updateSuccess;
        private bool isUpdating;
        private Castle.Core.Logging.ILogger logger;
        private dravoLia.Lite.Service.ILCDAPIService lcdServiceApi;
        /// <summary>
        /// Its Elapsed event runs on a thread-pool thread, so InitUpdate runs off the UI thread;
        /// the IsUpdating check and lock(this) keep it away from a running update.
        /// </summary>
        private System.Timers.Timer Timer = new System.Timers.Timer();

        public string UpdateInfo
        {
            get => this.updateInfo;
            set
            {
                if (string.Equals(this.updateInfo, value, StringComparison.Ordinal))
                    return;
                this.updateInfo = value;
                this.OnPropertyChanged(nameof(UpdateInfo));
            }
        }

        public double UploadPercentage
        {
            get => this.uploadPercentage;
            set
            {
                if (this.uploadPercentage == value)
                    return;
                this.uploadPercentage = value;
                this.OnPropertyChanged(nameof(UploadPercentage));
            }
        }

        public string UpdateMessage
        {
            get => this.updateMessage;
            set
            {
                if (string.Equals(this.updateMessage, value, StringComparison.Ordinal))
                    return;
                this.updateMessage = value;
                this.OnPropertyChanged(nameof(UpdateMessage));
            }
        }

        public int PageIndex
        {
            get => this.pageIndex;
            set
            {
                if (this.pageIndex == value)
                    return;
                this.pageIndex = value;
                this.OnPropertyChanged(nameof(PageIndex));
            }
        }

        public bool EnableClose
        {
            get => this.enableClose;
            set
            {
                if (this.enableClose == value)
                    return;
                this.enableClose = value;
                this.OnPropertyChanged(nameof(EnableClose));
            }
        }

        public bool CanUpdate
        {
            get => this.canUpdate;
            set
            {
                if (this.canUpdate == value)
                    return;
                this.canUpdate = value;
                this.OnPropertyChanged(nameof(CanUpdate));
            }
        }

        public bool IsUpdated
        {
            get => this.isUpdated;
            private set
            {
                if (this.isUpdated == value)
                    return;
                this.isUpdated = value;
                this.OnPropertyChanged(nameof(IsUpdated));
            }
        }

        public bool UpdateSuccess
        {
            get => this.updateSuccess;
            private set
            {
                if (this.updateSuccess == value)
                    return;
                this.updateSuccess = value;
                this.OnPropertyChanged(nameof(UpdateSuccess));
            }
        }

        public bool IsUpdating
        {
            get => this.isUpdating;
            private set
            {
                if (this.isUpdating == value)
                    return;
                this.isUpdating = value;
                this.OnPropertyChanged(nameof(IsUpdating));
            }
        }

        /// <summary>
        /// Rebuilt by each InitUpdate call and read by Update to decide which devices to pair with
        /// ports.
        /// </summary>
        private List<LCD3Info> NeedUpdateInfos;

        /// <summary>
        /// Load runs here so the window exists before the first timer tick; if it fails MSGHandle
        /// stays zero and InitUpdate tries Load again and returns false while it fails.
        /// </summary>
        public LCD3UpdateViewModel(Castle.Core.Logging.ILoggerFactory logFactory,ILiteService LiteService)
        {
            this.lcdServiceApi = LiteService.GetLCDAPIService();
            this.logger = logFactory.Create(GetType());
            this.Timer.Elapsed += Timer_Elapsed;
            this.Timer.Interval = 2000;
            Load();
        }
        /// <summary>
        /// Only reads EnableClose, so closing is vetoed while it is false.
        /// </summary>
        public override Task<bool> CanCloseAsync()
        {
            return Task.Run(() => { return EnableClose; });
        }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            InitUpdate();
        }
        /// <summary>
        /// Stops polling, then releases the library, the window and the class registration acquired
        /// by Load.
        /// </summary>
        ~LCD3UpdateViewModel()
        {
            Timer.Stop();
            Unload();
        }
        /// <summary>
        /// Each step needs the previous one: the library loads before the class is registered, and
        /// the window is created from the registered class. Returns true only when a window handle
        /// was obtained; each failure is logged, with the Win32 error where there is one.
        /// </summary>
        private bool Load()
        {
            //加载DLL成功之后创建固件升级消息窗口
            if (FWUpdateLCD3API.LoadDLL(".\\evreNia\\CentekISPDLL.dll") == true)
            {
                this.CClassRegister = new CClassRegister(lcd3UpdateClass, new MessageCallbackProc(this.MessageCallbackProc));
                if (this.CClassRegister.Register() == true)
                {
                    // Zero style and size; the window is not shown and serves as the handle given
                    // to ProgramFlashData.
                    MSGHandle = Win32Api.CreateWindowEx(0, lcd3UpdateClass, "torveNex.LCDUpdateMessage", 0,
                        0, 0, 0, 0, new IntPtr(-3), IntPtr.Zero, Process.GetCurrentProcess().Handle, IntPtr.Zero);
                    if (MSGHandle == IntPtr.Zero)
                    {
                        this.logger.Error("创建升级程序的消息窗口失败 Ret:" + Win32Api.GetLastError());
                    }
                }
                else
                {
                    this.logger.Error("注册消息窗口失败 Ret:" + Win32Api.GetLastError());
                }
            }
            else
            {
                this.logger.Error("加载CentekISPDLL.dll失败");
            }
            return MSGHandle != IntPtr.Zero;
        }
        /// <summary>
        /// The window is destroyed only if the handle still names a live window, and the class is
        /// unregistered last, after its window is gone.
        /// </summary>
        private void Unload()
        {
            FWUpdateLCD3API.UnloadDLL();
            if (MSGHandle != IntPtr.Zero)
            {
                if (Win32Api.IsWindow(MSGHandle))
                {
                    Win32Api.DestroyWindow(this.MSGHandle);
                    MSGHandle = IntPtr.Zero;
                }
            }
            this.CClassRegister?.Unregister();
        }
        /// <summary>
        /// Handles the library's messages for the device at CurUpdateIndex; each case checks
        /// CurUpdateIndex against LCD3Updates.Count, so messages arriving when no device is in
        /// flight are ignored. Every message is still passed to DefWindowProcW afterwards.
        /// </summary>
        private long MessageCallbackProc(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam)
        {
            //升级消息的处理监听
            switch (uMsg)
            {
                // Marks the current device finished, which ends the polling loop in its Update and
                // reports success or failure from its UpdateSuccess flag.
                case (int)MSG.MSG_ISPALLDONE:
                    var Count = this.LCD3Updates.Count();
                    if (Count > this.CurUpdateIndex)
                    {
                        this.LCD3Updates[this.CurUpdateIndex].UpdateFinished(UpdateMessageDelegate);
                    }
                    break;
                case (int)MSG.MSG_INFORMATION:
                    {
                        // wParam carries a UTF-16 string from the library.
                        String msg = Marshal.PtrToStringUni(wParam);
                        this.logger.Info(msg);
                        if (this.LCD3Updates.Count() > this.CurUpdateIndex)
                        {
                            // Any message resets Tick, which keeps the device's Update from timing
                            // out while the library is still reporting.
                            this.LCD3Updates[this.CurUpdateIndex].Tick = 0;
                            // The matches are ordinal and case-sensitive, so "PROGRAM Function OK"
                            // and "Program Success" set different flags.
                            if (msg.Contains("ERASE Function OK"))
                            {
                                this.LCD3Updates[this.CurUpdateIndex].EraseSuccess = true;
                            }
                            if (msg.Contains("PROGRAM Function OK"))
                            {
                                this.LCD3Updates[this.CurUpdateIndex].ProgramSuccess = true;
                            }
                            if (msg.Contains("VERIFY Function OK"))
                            {
                                this.LCD3Updates[this.CurUpdateIndex].VerifySuccess = true;
                            }
                            if (msg.Contains("Program Success"))
                            {
                                this.LCD3Updates[this.CurUpdateIndex].UpdateSuccess = true;
                            }
                        }
                    }
                    break;
                case (int)MSG.MSG_PROGRESSSTATUS:
                    {
                        String msg = Marshal.PtrToStringUni(wParam);
                        this.logger.Info(msg);
                        if (this.LCD3Updates.Count() > this.CurUpdateIndex)
                        {
                            this.LCD3Updates[this.CurUpdateIndex].Tick = 0;
                            // Erase messages count only before erase has succeeded. The last token
                            // must be "%" and the one before it is the value, so a message ending
                            // "... 45 %" gives 45; at least four space-separated tokens are
                            // required.
                            if (!this.LCD3Updates[this.CurUpdateIndex].EraseSuccess && msg.Contains("ERASE"))
                            {
                                string[] Splits = msg.Split(' ');
                                if (Splits.Length > 3 && Splits[Splits.Length - 1] == "%")
                                {
                                    this.UploadPercentage = Convert.ToInt32(Splits[Splits.Length - 2]);
                                }
                            }
                            // Program phase, counted after erase succeeded and before program
                            // succeeded; the value is offset by 100, so 30 % gives 130. This
                            // matches "Program", not "PROGRAM".
                            if (this.LCD3Updates[this.CurUpdateIndex].EraseSuccess && !this.LCD3Updates[this.CurUpdateIndex].ProgramSuccess && msg.Contains("Program"))
                            {
                                string[] Splits = msg.Split(' ');
                                if (Splits.Length > 3 && Splits[Splits.Length - 1] == "%")
                                {
                                    this.UploadPercentage = 100 + Convert.ToInt32(Splits[Splits.Length - 2]);
                                }
                            }
                            // Verify phase after both earlier stages succeeded, offset by 200, so
                            // 100 % gives 300, the top of the scale.
                            if (this.LCD3Updates[this.CurUpdateIndex].EraseSuccess && this.LCD3Updates[this.CurUpdateIndex].ProgramSuccess && !this.LCD3Updates[this.CurUpdateIndex].VerifySuccess && msg.Contains("Verify"))
                            {
                                string[] Splits = msg.Split(' ');
                                if (Splits.Length > 3 && Splits[Splits.Length - 1] == "%")
                                {
                                    this.UploadPercentage = 200 + Convert.ToInt32(Splits[Splits.Length - 2]);
                                }
                            }
                        }
                    }
                    break;
                case (int)MSG.MSG_VERIFYERROR:
                    break;
            }
            return Win32Api.DefWindowProcW(hWnd, uMsg, wParam, lParam);
        }
        /// <summary>
        /// Refreshes the list of LCD devices that need a flash and the text shown for it. Returns
        /// true when at least one device is below Version4, and false while updating, after an
        /// update, without a message window, when the LCD service throws, or when nothing
        /// qualifies.
        /// </summary>
        public bool InitUpdate()
        {
            if (IsUpdating)
            {
                return false;
            }
            // OnClose releases the window; it is made again on the UI thread for the next run.
            if (MSGHandle == IntPtr.Zero)
            {
                Execute.OnUIThreadSync(() => Load());
            }
            // Shared with the update body in Update, so a timer tick cannot rebuild
            // NeedUpdateInfos while that body is pairing ports.
            lock (this)
            {
                this.PageIndex = 0;
                if (IsUpdated)
                {
                    this.UpdateInfo = Language.UpdateFW_MS0002;
                    this.CanUpdate = false;
                    return false;
                }
                if (MSGHandle == IntPtr.Zero)
                {
                    return false;
                }
                this.logger.Info("检查是否存在LCD3.0设备存在更新");
                //检测LCD3.0设备的硬件版本并且生成升级信息
                NeedUpdateInfos = new List<LCD3Info>();
                Dictionary<string, LCD3Info> LCD3Updateinfo = null;
                try
                {
                    if (this.lcdServiceApi != null)
                    {
                        LCD3Updateinfo = this.lcdServiceApi.GetLCD3Infos();
                    }
                }
                catch (Exception e)
                {
                    this.logger.Error(e.ToString());
                    return false;
                }
                if (LCD3Updateinfo != null && LCD3Updateinfo.Count > 0)
                {
                    foreach (var kv in LCD3Updateinfo)
                    {
                        this.logger.Info(kv.Value.Name + "的固件版本为：" + kv.Value.FWVersion + "端口号为：" + kv.Value.COMName);
                        if (!string.IsNullOrEmpty(kv.Value.FWVersion) && int.Parse(kv.Value.FWVersion) < Version4)
                        {
                            this.NeedUpdateInfos.Add(kv.Value);
                        }
                    }
                }
                // CanUpdate ends true if any listed device has a COM name; with two devices where
                // only one has a name, the update is enabled and the other device goes into the
                // missing-port note.
                this.CanUpdate = false;
                if (this.NeedUpdateInfos.Count > 0)
                {
                    String missingComInfo = "";
                    String foundDevice = "";
                    foreach (var UpdateInfo in NeedUpdateInfos)
                    {
                        if (!string.IsNullOrEmpty(foundDevice))
                        {
                            foundDevice += ",";
                        }
                        foundDevice += UpdateInfo.Name;

                        if (string.IsNullOrEmpty(UpdateInfo.COMName))
                        {
                            missingComInfo = missingComInfo + UpdateInfo.Name + ",";
                        }
                        else
                        {
                            this.CanUpdate = true;
                        }
                    }
                    missingComInfo = missingComInfo.TrimEnd(',');
                    if (!string.IsNullOrEmpty(missingComInfo))
                    {
                        missingComInfo = missingComInfo + Language.UpdateFW_MS0003;
                    }
                    this.UpdateInfo = Language.UpdateFW_MS0004 + "\n" + foundDevice + "\nLCD " + Language.UpdateFW_MS0005 + ":\n   1." + Language.UpdateFW_MS0018 + "\n   2." + Language.UpdateFW_MS0019 + "\n   3." + Language.UpdateFW_MS0020;
                    if (!String.IsNullOrEmpty(missingComInfo))
                    {
                        this.UpdateInfo = this.UpdateInfo + "\n\n" + missingComInfo;
                    }
                    else
                    {
                        this.UpdateInfo = this.UpdateInfo + "\n\n" + Language.UpdateFW_MS0006;
                    }
                    this.logger.Info("存在" + foundDevice + "可以进行更新");
                    return true;
                }
                this.logger.Info("未发现可以进行更新的设备");
                this.UpdateInfo = Language.UpdateFW_MS0002;
                return false;
            }
        }
        protected override  void OnViewLoaded()
        {
            Timer.Start();
            base.OnViewLoaded();
        }
        protected override void OnClose()
        {
            Timer.Stop();
            Unload();
            base.OnClose();
        }
        /// <summary>
        /// async void, so callers cannot await it; IsUpdated makes it act once per view model. The
        /// timer is stopped so InitUpdate does not run during the flash.
        /// </summary>
        public async void Update()
        {
            //确保只进行一次
            if (IsUpdated)
            {
                return;
            }
            this.logger.Info("开始升级LCD");
            Timer.Stop();
            try
            {
                IsUpdating = true;
                EnableClose = false;
                PageIndex = 1;         
                this.UpdateMessage = Language.UpdateFW_MS0007;
                // The whole sequence runs on a pool thread under lock(this): stop the LCD service,
                // enumerate ports, pair ports with devices, flash each device, remove the ports,
                // then reload the service.
                await Task.Run(() =>
                {
                    //使用锁保证线程安全
                    lock (this)
                    {
                        Thread.Sleep(1000);
                        //关闭iGCService
                        try
                        {
                            this.logger.Info("正在停止后台服务");
                            this.UpdateMessage = Language.UpdateFW_MS0008;
                            if (this.lcdServiceApi != null)
                            {
                                // A failure while stopping the service is logged and the flash
                                // still goes ahead.
                                this.lcdServiceApi.Unload();
                            }
                            this.logger.Info("后台服务停止完成");
                        }
                        catch (Exception e)
                        {
                            this.logger.Error(e.ToString());
                        }

                        //刷新COM口
                        int[] DEV = new int[100];
                        this.logger.Info("更新程序枚举USB设备");
                        this.UpdateMessage = Language.UpdateFW_MS0022; ;
                        var count = 0;
                        // Fills DEV, a 100-entry buffer, with port numbers and sets count to how
                        // many it wrote.
                        FWUpdateLCD3API.DoInitComPort(DEV, ref count);
                        this.logger.Info("更新程序枚举USB设备完成");
                        String v = "";
                        this.LCD3Coms.Clear();
                        for (int i = 0; i < count; i++)
                        {
                            v = v + DEV[i] + " ";
                            this.LCD3Coms.Add(DEV[i]);
                        }
                        if (count <= 0)
                        {
                            this.logger.Info("未发现可更新的COM口");
                        }
                        else
                        {
                            this.logger.Info("发现可用来更新COM " + v);
                        }

                        this.LCD3Updates.Clear();
                        if (this.LCD3Coms.Count > 0)
                        {
                            //根据找到的需要升级的LCD3设备和这些端口信息来创建设备的升级信息，这样避免把多个LCD3刷成一样的固件
                            foreach (var NeedUpdateInfo in this.NeedUpdateInfos)
                            {
                                if (!string.IsNullOrEmpty(NeedUpdateInfo.COMName))
                                {
                                    // A port pairs with a device when the port number's text
                                    // occurs in its COMName with no digit adjoining it, so
                                    // "COM3" with enumerated ports 3 and
                                    // 5 gives port 3; the first match in enumeration order is
                                    // used.
                                    var Coms = this.LCD3Coms.Where(x => Regex.IsMatch(NeedUpdateInfo.COMName, @"(?<!\d)" + x.ToString() + @"(?!\d)"));
                                    if (Coms.Count() > 0)
                                    {
                                        this.LCD3Updates.Add(new LCD3Update()
                                        {
                                            COMPort = Coms.First(),
                                            Name = NeedUpdateInfo.Name,
                                        });
                                    }
                                }
                            }
                        }

                        // With no pairing there is nothing to flash: the message is shown, closing
                        // is allowed again, and the loop below does nothing.
                        if (this.LCD3Updates.Count <= 0)
                        {
                            this.UpdateMessage = Language.UpdateFW_MS0009;
                            EnableClose = true;
                        }

                        if (LCD3Updates.Count > 0)
                        {
                            IsUpdated = true;
                        }

                        CurUpdateIndex = 0;
                        //开始更新
                        while (this.CurUpdateIndex < this.LCD3Updates.Count)
                        {
                            // For every device after the first, the previous device's port is
                            // removed from the library and a 3 s pause is allowed before the next
                            // flash.
                            if (this.CurUpdateIndex > 0)
                            {
                                FWUpdateLCD3API.DoDeleteComPort(this.LCD3Updates[this.CurUpdateIndex - 1].COMPort);
                                Thread.Sleep(3000);
                            }
                            LCD3Updates[this.CurUpdateIndex].Update(this.MSGHandle,this.UpdateMessageDelegate);
                            // A timeout or a failed flash ends the loop here, so later devices are
                            // not flashed; the port cleanup and the service reload below still run.
                            if (LCD3Updates[this.CurUpdateIndex].Timeout)
                            {
                                //LCD3也许没有正常升级
                                break;
                            }
                            if (!LCD3Updates[this.CurUpdateIndex].UpdateSuccess)
                            {
                                break;
                            }
                            Thread.Sleep(1000);
                            CurUpdateIndex++;
                        }
                        if (this.LCD3Updates.Count > 0 && this.CurUpdateIndex >= this.LCD3Updates.Count)
                        {
                            this.logger.Info("更新成功");
                            UpdateSuccess = true;
                        }
                        //升级完成之后几秒炸刷新COM口，然后把找到的LCD3都删除掉
                        if (this.LCD3Updates.Count > 0)
                        {
                            // The loop removes only the port of the device before the current one,
                            // so the port of the last device flashed or tried is removed here.
                            FWUpdateLCD3API.DoDeleteComPort(this.LCD3Updates[Math.Min(this.CurUpdateIndex, this.LCD3Updates.Count - 1)].COMPort);
                            Thread.Sleep(2000);
                        }
                        this.logger.Info("清理更新插件");
                        var count2 = this.LCD3Coms.Count;
                        // Every enumerated port, paired or not, is handed to DoRemovedDevice.
                        FWUpdateLCD3API.DoRemovedDevice(this.LCD3Coms.ToArray(), ref count2);
                        Thread.Sleep(2000);

                        //启动iGCService
                        try
                        {
                            this.logger.Info("重启后台LCD服务");
                            if (this.lcdServiceApi != null)
                            {
                                this.lcdServiceApi.Load();
                            }
                        }
                        catch (Exception e)
                        {
                            this.logger.Error(e.ToString());
                        }
                    }
                });
            }
            finally
            {
                // Runs after the worker ends by any path, including an exception, so the busy
                // state is cleared and closing is allowed again.
                IsUpdating = false;
                EnableClose = true;
            }
        }
        public void Close()
        {
            RequestClose();
        }
        /// <summary>
        /// Handed to LCD3Update so its status text is both logged and shown.
        /// </summary>
        private void UpdateMessageDelegate(String msg)
        {
            this.logger.Info(msg);
            this.UpdateMessage = msg;
        }
        /// <summary>
        /// RequestClose goes through CanCloseAsync, so Escape does nothing while EnableClose is
        /// false.
        /// </summary>
        public void ESCKeyDown(object sender,System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                RequestClose();
            }
        }
    }
}
