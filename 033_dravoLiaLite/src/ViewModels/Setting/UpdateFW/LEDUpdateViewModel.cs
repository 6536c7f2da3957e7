/*
 * Finds LED devices that report a pending firmware update and flashes them through the
 * update-device API. Load reinitializes the LED service around initializing that API. InitUpdate
 * then enumerates devices, keeps those whose update mode is Normal or Forced in NeedUpdateInfos
 * and builds the text shown. Update stops the LED and LCD services and flashes on a pool thread
 * under lock(this), the same lock InitUpdate takes. It reloads both services in its finally block.
 * EnableClose, returned by CanCloseAsync, blocks closing during the flash.
 */
using dravoLia.Lite.Service;
using evreNia.Contracts;
using evreNia.Contracts.UpdateDevice;
using evreNia.UpdateDevice.CSharp;
using torveNex.Contracts.LCD;
using Stylet;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace dravoLia.Lite.ViewModels.Setting.UpdateFW
{
    public class LEDUpdateViewModel : Screen
    {
        private String updateInfo;
        private String updateMessage;
        private bool canUpdate;
        /// <summary>
        /// Read by CanCloseAsync; Update clears it once the services are stopped and sets it again
        /// after they are reloaded.
        /// </summary>
        private bool enableClose = true;
        private int pageIndex;
        private Castle.Core.Logging.ILogger logger;
        /// <summary>
        /// Keyed by the device id handle from enumeration, which is what GetUpdateInfo and
        /// evreNia_Update take; cleared and refilled by each InitUpdate.
        /// </summary>
        private Dictionary<IntPtr, evreNia_UpdateInfo> NeedUpdateInfos = new Dictionary<IntPtr, evreNia_UpdateInfo>();
        private dravoLia.Lite.Service.ILEDAPIService ledApiService;
        private dravoLia.Lite.Service.ILCDAPIService lcdApiService;

        public String UpdateInfo
        {
            get => this.updateInfo;
            set
            {
                if (String.Equals(this.updateInfo, value, StringComparison.Ordinal))
                    return;
                this.updateInfo = value;
                this.OnPropertyChanged(nameof(UpdateInfo));
            }
        }

        public String UpdateMessage
        {
            get => this.updateMessage;
            set
            {
                if (String.Equals(this.updateMessage, value, StringComparison.Ordinal))
                    return;
                this.updateMessage = value;
                this.OnPropertyChanged(nameof(UpdateMessage));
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

        public LEDUpdateViewModel(Castle.Core.Logging.ILoggerFactory logFactory, dravoLia.Lite.Service.ILiteService LiteService)
        {
            this.logger = logFactory.Create(GetType());
            this.ledApiService = LiteService.GetLEDAPIService();
            this.lcdApiService = LiteService.GetLCDAPIService();
        }

        /// <summary>
        /// The LED service is uninitialized before the update API is initialized. It is always
        /// initialized again in finally, whether or not the first part threw, and errors of both
        /// parts are logged.
        /// </summary>
        public void Load()
        {
            try
            {
                if (this.ledApiService != null)
                {
                    this.ledApiService.Uninit();
                }
                UpdateDeviceAPI.evreNia_UpdateDevice_Initialize();
            }
            catch (Exception e)
            {
                this.logger.Error(e.ToString());
            }
            finally
            {
                try
                {
                    if (this.ledApiService != null)
                    {
                        this.ledApiService.Init();
                    }
                }
                catch (Exception e)
                {
                    this.logger.Error(e.ToString());
                }
            }
        }

        /// <summary>
        /// Releases the update API initialized in Load.
        /// </summary>
        public void Unload()
        {
            UpdateDeviceAPI.evreNia_UpdateDevice_Uninitialize();
        }

        public bool InitUpdate()
        {
            lock (this)
            {
                this.PageIndex = 0;
                this.logger.Info("初始化LED升级组件");
                this.NeedUpdateInfos.Clear();
                //枚举设备，准备更新
                var deviceIDs = new IntPtr[64];
                var length = (uint)0;
                UpdateDeviceAPI.evreNia_UpdateDevice_Enumerate(deviceIDs, ref length);
                if (length > 0)
                {
                    for (int i = 0; i < length; i++)
                    {
                        var deviceid = deviceIDs[i];
                        var info = new evreNia_UpdateInfo();
                        var result = UpdateDeviceAPI.evreNia_UpdateDevice_GetUpdateInfo(deviceid, ref info);
                        // Only devices whose info query returned OK and whose mode is Normal or
                        // Forced are kept; other modes count as needing no flash.
                        if (result == evreNia_Result.OK)
                        {
                            if (info.FWUpdateMode == evreNia_FWUpdateMode.Normal || info.FWUpdateMode == evreNia_FWUpdateMode.Forced)
                            {
                                this.logger.Info(info.Name + "存在更新，新版本：" + info.NewVersion + " 当前版本：" + info.CurVersion);
                                this.NeedUpdateInfos.Add(deviceid, info);
                            }
                        }
                    }
                    if (this.NeedUpdateInfos.Count > 0)
                    {
                        var foundDevice = "";
                        foreach (var kv in this.NeedUpdateInfos)
                        {
                            foundDevice = foundDevice + kv.Value.Name + "\n";
                        }
                        // Names are joined one per line; CanUpdate turns true only on this path.
                        this.UpdateInfo = Language.UpdateFW_MS0004 + "\n" + foundDevice + "\nLED " + Language.UpdateFW_MS0005;
                        this.UpdateInfo = this.UpdateInfo + "\n" + Language.UpdateFW_MS0006;
                        this.CanUpdate = true;
                        return true;
                    }
                }

                // Reached when enumeration reports no devices or none of them qualifies; CanUpdate
                // is then false.
                this.logger.Info("未发现可用来更新的LED设备");
                this.UpdateInfo = Language.UpdateFW_MS0002;
                this.CanUpdate = false;
                return false;
            }
        }

        /// <summary>
        /// async void: PageIndex 1 switches the view at once. The flash then runs on a pool thread
        /// under lock(this), so InitUpdate cannot clear NeedUpdateInfos meanwhile.
        /// </summary>
        public async void Update()
        {
            this.PageIndex = 1;
            logger.Info("升级LED固件");
            try
            {
                await Task.Run(() =>
                {
                    lock (this)
                    {
                        try
                        {
                            // Both services are stopped before flashing; a failure here is logged
                            // and the flash still proceeds.
                            this.UpdateMessage = Language.UpdateFW_MS0008;
                            this.logger.Info("卸载LED");
                            if (this.ledApiService != null)
                            {
                                this.ledApiService.Uninit();
                            }
                            this.logger.Info("卸载LCD");
                            if (this.lcdApiService != null)
                            {
                                this.lcdApiService.Unload();
                            }
                        }
                        catch (Exception e)
                        {
                            this.logger.Error(e.ToString());
                        }

                        this.EnableClose = false;
                        this.UpdateMessage = Language.UpdateFW_MS0016;
                        foreach (var kv in this.NeedUpdateInfos)
                        {
                            if (kv.Value.FWUpdateMode == evreNia_FWUpdateMode.Normal ||
                                kv.Value.FWUpdateMode == evreNia_FWUpdateMode.Forced)
                            {
                                System.Threading.Thread.Sleep(1000);
                                this.UpdateMessage = Language.UpdateFW_MS0010 + " " + kv.Value.Name + " " + Language.UpdateFW_MS0017;
                                logger.Info(this.UpdateMessage);
                                // A non-OK result does not throw; it only selects the failure text
                                // instead of the success text.
                                var ret = UpdateDeviceAPI.evreNia_Update(kv.Key);
                                if (ret == evreNia_Result.OK)
                                {
                                    logger.Info(kv.Value.Name + " 升级成功");
                                    this.UpdateMessage = kv.Value.Name + " " + Language.UpdateFW_MS0015;
                                }
                                else
                                {
                                    logger.Info(kv.Value.Name + " 升级失败");
                                    this.UpdateMessage = kv.Value.Name + " " + Language.UpdateFW_MS0021;
                                }
                            }
                        }
                        // A 2 s pause before the services are reloaded.
                        System.Threading.Thread.Sleep(2000);
                    }
                });
            }
            finally
            {
                // Runs whether the worker finished or threw. The LED service is reloaded before
                // the LCD service, errors are logged, and closing is re-enabled last.
                try
                {
                    logger.Info("加载LED");
                    if (this.ledApiService != null)
                    {
                        this.ledApiService.Init();
                    }


                    logger.Info("加载LCD");
                    if (this.lcdApiService != null)
                    {
                        this.lcdApiService.Load();
                    }

                }
                catch (Exception e)
                {
                    this.logger.Error(e.ToString());
                }
                this.EnableClose = true;
            }
        }
        /// <summary>
        /// Only reads EnableClose, so closing is refused while the flash is running.
        /// </summary>
        public override Task<bool> CanCloseAsync()
        {
            return Task.Run(() =>
            {
                return EnableClose;
            });
        }
        public void Close()
        {
            RequestClose();
        }
        /// <summary>
        /// RequestClose goes through CanCloseAsync, so Escape is ignored while EnableClose is
        /// false.
        /// </summary>
        public void ESCKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                this.RequestClose();
            }
        }
    }
}
