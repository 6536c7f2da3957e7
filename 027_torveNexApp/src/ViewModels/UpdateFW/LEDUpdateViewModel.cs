/*
 * Updates LED device firmware through the native UpdateDeviceAPI. Load stops the LED service,
 * initializes the update library, then restarts the LED service whatever happened. InitUpdate
 * enumerates device handles, keeps those that report a Diff or BIN update mode, and builds the
 * info text. Update stops the LED and LCD services, updates each kept device in turn on a
 * background thread, then restarts both services in a finally block. EnableClose, read by
 * CanCloseAsync, blocks closing during the device loop.
 */
using Castle.Core.Logging;
using evreNia.Contracts.UpdateDevice;
using evreNia.UpdateDevice.CSharp;
using torveNex.App.BindingModels;
using torveNex.Utils;
using MvvmDialogs;
using Panuon.UI.Silver;
using Stylet;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace torveNex.App.ViewModels.UpdateFW
{
    public class LEDUpdateViewModel:Screen
    {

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

        private bool _enableClose = true;

        private ILogger logger;
        private IServiceApi<torveNex.Contracts.LED.ILEDAPIService> ledApiService;
        private IServiceApi<torveNex.Contracts.LCD.ILCDAPIService> lcdApiService;

        /// <summary>
        /// Keyed by native device handle. Cleared at the start of each InitUpdate, and read by
        /// Update for the devices to update.
        /// </summary>
        private Dictionary<IntPtr, evreNia_UpdateInfo> NeedUpdateInfos = new Dictionary<IntPtr, evreNia_UpdateInfo>();
  
        public LEDUpdateViewModel(ILoggerFactory logFactory,
            IServiceApi<torveNex.Contracts.LED.ILEDAPIService> ledApiService,
            IServiceApi<torveNex.Contracts.LCD.ILCDAPIService> lcdApiService
            )
        {
            this.logger = logFactory.Create(GetType());
            this.ledApiService = ledApiService;
            this.lcdApiService = lcdApiService;
        }

        public void Load()
        {
            try
            {
                if (ledApiService != null)
                {
                    // The LED service is stopped before the library initializes. The finally block
                    // starts it again even when Uninit or Initialize throws.
                    ledApiService.Service.Uninit();
                }
                UpdateDeviceAPI.evreNia_UpdateDevice_Initialize();
            }
            catch (Exception err)
            {
                logger.Error(err.ToString());
            }
            finally
            {
                try
                {
                    if (ledApiService != null)
                    {
                        ledApiService.Service.Init();
                    }
                }
                catch (Exception err)
                {
                    logger.Error(err.ToString());
                }
            }
        }

        public void Unload()
        {
            // Releases what Load initialized. Nothing in this class calls it.
            UpdateDeviceAPI.evreNia_UpdateDevice_Uninitialize();
        }

        //查找可用的设备
        public bool InitUpdate()
        {
            lock (this)
            {
                PageIndex = 0;
                logger.Info("初始化LED升级组件");
                NeedUpdateInfos.Clear();
                //枚举可用的设备
                var devices = new IntPtr[64];
                uint validNumber = 0;
                UpdateDeviceAPI.evreNia_UpdateDevice_Enumerate(devices, ref validNumber);

                if (validNumber > 0)
                {
                    //获取是否存在可用的固件更新
                    for (int i = 0; i < validNumber; i++)
                    {
                        IntPtr handle = devices[i];
                        evreNia_UpdateInfo inInfo = new evreNia_UpdateInfo();
                        // A return of 0 counts as success. Devices whose query fails are skipped
                        // without logging.
                        if (UpdateDeviceAPI.evreNia_UpdateDevice_GetUpdateInfo(handle, ref inInfo) == 0)
                        {
                            // Only Diff and BIN modes count as an available update. Other modes
                            // leave the device out.
                            if (inInfo.FWUpdateMode == evreNia_FWUpdateMode.evreNia_FWUpdateMode_Diff ||
                                inInfo.FWUpdateMode == evreNia_FWUpdateMode.evreNia_FWUpdateMode_BIN)
                            {
                                logger.Info(inInfo.Name+"存在更新，新版本："+inInfo.NewVersion+" 当前版本：" + inInfo.CurVersion);
                                NeedUpdateInfos.Add(handle, inInfo);
                            }
                        }
                    }

                    if (NeedUpdateInfos.Count > 0)
                    {
                        String Names = "";
                        foreach (KeyValuePair<IntPtr, evreNia_UpdateInfo> kv in NeedUpdateInfos)
                        {
                            Names += (kv.Value.Name+"\n");
                        }

                        // With devices "L1" and "L2", the text lists "L1\nL2\n", then the LED line
                        // and the MS0006 text. CanUpdate is set true.
                        UpdateInfo = Language.UpdateFW_MS0004 + "\n" + Names + "\n"+"LED " + Language.UpdateFW_MS0005;

                        UpdateInfo +=("\n\n" + Language.UpdateFW_MS0006);
                        CanUpdate = true;
                        return true;
                    }
                }
                logger.Info("未发现可用来更新的LED设备");
                // Reached when no device is enumerated or none reports an update, and CanUpdate is
                // set false.
                UpdateInfo = Language.UpdateFW_MS0002;
                CanUpdate = false;
                return false;
            }
        }

       
        public async void Update()
        {
            PageIndex = 1;
                        logger.Info("升级LED固件");
                        try
                        {
                            await Task.Run(() =>
                            {
                                // The same lock as InitUpdate, so NeedUpdateInfos cannot be
                                // cleared during the device loop.
                                lock (this)
                                {
                                    try
                                    {
                                        UpdateMessage = Language.UpdateFW_MS0008;
                                        logger.Info("卸载LED");
                                        if (ledApiService != null)
                                        {
                                            ledApiService.Service.Uninit();
                                        }
                                        logger.Info("卸载LCD");
                                        if (lcdApiService != null)
                                        {
                                            lcdApiService.Service.Unload();
                                        }
                                    }
                                    catch (Exception err)
                                    {
                                        logger.Error(err.ToString());
                                    }

                                    // Closing is blocked only after the services are stopped, and
                                    // the outer finally re-enables it.
                                    EnableClose = false;

                                    UpdateMessage = Language.UpdateFW_MS0016;
                                    foreach (var kv in NeedUpdateInfos)
                                    {
                                        if (kv.Value.FWUpdateMode == evreNia_FWUpdateMode.evreNia_FWUpdateMode_Diff ||
                                            kv.Value.FWUpdateMode == evreNia_FWUpdateMode.evreNia_FWUpdateMode_BIN)
                                        {
                                            Thread.Sleep(1000);

                                            UpdateMessage = Language.UpdateFW_MS0010 + " " + kv.Value.Name + " " + Language.UpdateFW_MS0017;
                                            logger.Info(UpdateMessage);

                                            // Each device updates in turn. A failure only changes
                                            // the message; unlike the LCD3 path, the loop goes on
                                            // to the next device.
                                            if (UpdateDeviceAPI.evreNia_Update(kv.Key) == evreNia.Contracts.evreNia_Result.evreNia_Result_OK)
                                            {
                                                logger.Info(kv.Value.Name+" 升级成功");
                                                UpdateMessage = kv.Value.Name+" "+Language.UpdateFW_MS0015;
                                            }
                                            else
                                            {
                                                logger.Info(kv.Value.Name + " 升级失败");
                                                UpdateMessage =kv.Value.Name+" "+ Language.UpdateFW_MS0021;
                                            }
                                        }
                                    }
                                    // The 2-second pause runs before the finally block restarts
                                    // the services.
                                    Thread.Sleep(2000);
                                }
                            });
                        }
                        finally
                        {
                            // Runs even if the background work throws. LED is initialized before
                            // LCD is loaded, and a failure in either is only logged.
                            try
                            {
                                logger.Info("加载LED");
                                if (ledApiService != null) ledApiService.Service.Init();
                                logger.Info("加载LCD");
                                if (lcdApiService!=null) lcdApiService.Service.Load();
                            }
                            catch (Exception err)
                            {
                                logger.Error(err.ToString());
                            }
                            EnableClose = true;
                        }
        }

        public override Task<bool> CanCloseAsync()
        {
            // Wraps the current EnableClose in a task, read when the task runs.
            return Task.Run(() => { return EnableClose;});
        }

        public void Close()
        {
            // Goes through CanCloseAsync, so it does nothing while EnableClose is false.
            this.RequestClose();
        }

        private string _updateInfo;
        private string _updateMessage;
        private bool _canUpdate;
        private int _pageIndex;
    }
}
