/*
 * Finds power-on card devices among the machine's serial ports, keeps one of them open as the
 * selected card, and passes Wi-Fi, binding and power-on settings to that card. Init scans Plug and
 * Play entities through WMI, keeps those whose VID and PID match the target constants, and opens
 * the first one that opens. The other public methods all work on SelectedPowerOnCard, so Init has
 * to run first. They catch exceptions and report failure as false or 0 instead of throwing.
 * Dispose closes every listed device and clears the selection.
 */
using evreNia.Contracts.PowerOnCard;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Other;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace torveNex.App.ViewModels.Setting.Intelligent
{
    public class PowerOnCardManage : IDisposable
    {
        #region Constructors

        /// <summary>
        /// A null server client is rejected at construction, so PostPowerCardBind can call it
        /// without a null check.
        /// </summary>
        public PowerOnCardManage(IiGameServerClient iiGameServerClient)
        {
            this.iiGameServerClient = iiGameServerClient ?? throw new ArgumentNullException(nameof(iiGameServerClient));
        }

        #endregion

        #region Fields

        /// <summary>
        /// Both constants are compared with == against the four hex digits pulled from PNPDeviceID,
        /// so the match is exact and case-sensitive.
        /// </summary>
        private const string TARGET_VID = "303A";
        private const string TARGET_PID = "1001";
        private bool _disposed;
        /// <summary>
        /// Holds every matching device from the last Init. DeviceList returns this same list
        /// instance, so callers see later Init and Dispose changes.
        /// </summary>
        private readonly List<nordeTiaDevice_PowerOnCard> _deviceList = new List<nordeTiaDevice_PowerOnCard>();
        private IiGameServerClient iiGameServerClient;

        #endregion

        #region Properties



        /// <summary>
        /// 所有找到的设备
        /// </summary>
        public IReadOnlyList<nordeTiaDevice_PowerOnCard> DeviceList => _deviceList;
        /// <summary>
        /// Set by Init to the first device whose Open returned true. It stays null when no device
        /// opened, and the other public methods then return false or 0.
        /// </summary>
        public nordeTiaDevice_PowerOnCard SelectedPowerOnCard { get; set; }
        #endregion

        #region Methods


        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Devices are closed only when disposing is true, which means an explicit Dispose call. A
        /// finalizer run only sets the flag, so a later call skips the cleanup.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    CloseAllDevices();
                    _deviceList.Clear();
                    SelectedPowerOnCard = null;
                    Inited = false;
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// Reaches Dispose(false), so garbage collection alone never closes the serial devices.
        /// </summary>
        ~PowerOnCardManage()
        {
            Dispose(false);
        }

        // 检查是否已释放
        private void ThrowIfDisposed()
        {
            // Only writes a trace line. The calling method then carries on with its normal work.
            if (_disposed)
            {
                System.Diagnostics.Trace.WriteLine("PowerOnCardManage对象已释放");
            }
        }

        /// <summary>
        /// 获取当前连接设备的Wifi连接状态
        /// </summary>
        /// <returns></returns> 
        public bool GetWifiState()
        {
            ThrowIfDisposed();
            if (SelectedPowerOnCard == null)
            {
                return false;
            }

            try
            {

                // Both values are cleared before the query, so a failed query cannot leave a link
                // state from an earlier call.
                this.IsWIFILinked = false;
                SelectedPowerOnCard.WIFILinked = "";
                var isSuccess = SelectedPowerOnCard.GetWifiState();
                if (isSuccess)
                {
                    // The card counts as linked only when its query fills WIFILinked with
                    // non-blank text. A successful query that leaves it empty gives true as the
                    // result but IsWIFILinked false.
                    this.IsWIFILinked = !string.IsNullOrWhiteSpace(SelectedPowerOnCard.WIFILinked);
                }
                return isSuccess;
            }
            catch (Exception ex)
            {
                return false;
            }


        }

        public bool IsWIFILinked { get; set; }

        /// <summary>
        /// 标记是否已经初始化
        /// </summary>
        public bool Inited { get; set; }
        /// <summary>
        /// 初始化,获取当前未连接的设备
        /// </summary>
        public void Init()
        {
            ThrowIfDisposed();
            Inited = false;
            // Devices already opened are closed before the list is cleared. Clearing first would
            // drop them with their ports still open.
            CloseAllDevices();
            _deviceList.Clear();
            SelectedPowerOnCard = null;
            try
            {
                var devices = GetComDevices();

                // 检查每个设备的VID/PID
                foreach (var device in devices)
                {
                    // Entities with no VID or PID get "N/A" in GetComDevices, so they never match
                    // here.
                    if (device.VID == TARGET_VID && device.PID == TARGET_PID)
                    {
                        _deviceList.Add(device);
                    }
                }


                // Stops at the first device that opens. Devices after it in the list are not
                // opened, and a device whose Open throws is skipped.
                foreach (var device in _deviceList)
                {
                    try
                    {
                        if (device.Open())
                        {
                            //说明打开成功，赋值当前智取卡
                            this.SelectedPowerOnCard = device;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
                // Inited becomes true even when no device matched or opened. It stays false only
                // when the WMI scan itself throws.
                Inited = true;
            }
            catch (Exception ex)
            {
                Inited = false;
            }

        }

        // 关闭所有已打开的设备
        private void CloseAllDevices()
        {
            // A Close that throws is ignored so the remaining devices still get closed.
            foreach (var device in _deviceList)
            {
                try
                {
                    device.Close();
                }
                catch (Exception ex)
                {
                    // 继续关闭其他设备
                }
            }
        }

        private void GetDeviceWIFI()
        {

            GetWifiState();
            // Repeats the linked rule from GetWifiState, with a null check on SelectedPowerOnCard.
            IsWIFILinked = (this.SelectedPowerOnCard != null && !string.IsNullOrWhiteSpace(this.SelectedPowerOnCard.WIFILinked)) ? true : false;

        }


        /// <summary>
        /// 检查指定串口的设备是否仍然存在
        /// </summary>
        /// <param name="comName">串口名称，如COM4</param>
        /// <returns>如果设备存在返回true，否则返回false</returns>
        public bool CheckDeviceByComName(string comName)
        {
            ThrowIfDisposed();
            try
            {
                // Runs a new WMI scan on every call instead of reading _deviceList, so it reports
                // whether the port is present right now. The name must match exactly, for example
                // "COM4".
                var devices = GetComDevices();
                foreach (var device in devices)
                {
                    if (device.PortName == comName && device.VID == TARGET_VID && device.PID == TARGET_PID)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// 获取设备列表
        /// </summary>
        /// <returns></returns>
        private List<nordeTiaDevice_PowerOnCard> GetComDevices()
        {
            List<nordeTiaDevice_PowerOnCard> devices = new List<nordeTiaDevice_PowerOnCard>();

            try
            {
                // Matches entities whose Caption contains "(COM", which is how serial ports appear
                // in Device Manager captions.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                    "SELECT DeviceID, Caption, PNPDeviceID FROM Win32_PnPEntity " +
                    "WHERE Caption LIKE '%(COM%)'"))
                {
                    foreach (ManagementObject device in searcher.Get())
                    {
                        try
                        {
                            string caption = device["Caption"]?.ToString() ?? "";
                            string pnpDeviceId = device["PNPDeviceID"]?.ToString() ?? "";

                            // 提取COM口
                            string portName = "";
                            // A caption ending in "(COM4)" gives the port name "COM4". Without a
                            // match the port name stays empty.
                            var comMatch = Regex.Match(caption, @"\((COM\d+)\)");
                            if (comMatch.Success)
                            {
                                portName = comMatch.Groups[1].Value;
                            }

                            // 提取VID和PID
                            var vidMatch = Regex.Match(pnpDeviceId, @"VID_([0-9a-fA-F]{4})");
                            // Takes the four hex digits after "VID_" and "PID_" in the PNP device
                            // ID, and uses "N/A" when either is missing.
                            var pidMatch = Regex.Match(pnpDeviceId, @"PID_([0-9a-fA-F]{4})");


                            devices.Add(new nordeTiaDevice_PowerOnCard
                            {
                                PortName = portName,
                                VID = vidMatch.Success ? vidMatch.Groups[1].Value : "N/A",
                                PID = pidMatch.Success ? pidMatch.Groups[1].Value : "N/A",
                                DeviceId = pnpDeviceId
                            });
                        }
                        catch (Exception ex)
                        {
                            // 忽略单个设备解析错误
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // 整体扫描错误交由调用方处理
                throw;
            }

            return devices;
        }

        /// <summary>
        /// 发送设备绑定
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task<bool> PostPowerCardBind(string userId)
        {
            ThrowIfDisposed();
            // A bind needs at least one matching device and a selected card. Without them the
            // server is not called.
            if (_deviceList.Count <= 0 || SelectedPowerOnCard == null)
            {
                return false;
            }
            try
            {
                var item = this.SelectedPowerOnCard;
                //发送设备绑定请求
                PowerCardBindInput powerCardBindInput = new PowerCardBindInput
                {
                    UserId = userId,
                    PowerCardName = "设备 " + item.DeviceMAC,
                    DeviceMac = item.DeviceMAC,
                    Remarks = "",
                };
                var PowerCardBindRes = await iiGameServerClient.PowerCardBind(powerCardBindInput);
                // A bind succeeds only when the response exists, Success is true and Code is 0.
                // Exceptions also give false.
                return (PowerCardBindRes != null && PowerCardBindRes.Success && PowerCardBindRes.Code == 0);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 扫描热点设备
        /// </summary>
        public int ScanWiFiList(out List<string> wifiList)
        {//智取卡扫描完毕才返回
            ThrowIfDisposed();
            wifiList = null;
            if (_deviceList.Count <= 0 || SelectedPowerOnCard == null)
            {
                return 0;
            }
            try
            {
                var item = this.SelectedPowerOnCard;
                item.ScanWiFi();

                // -1 means the scan completed but found no networks, and wifiList stays null.
                if (item.WIFIList.Count == 0)
                {
                    return -1;
                }
                wifiList = item.WIFIList.Select(x => x.ssid).ToList();

                // 1 means networks were listed and the card's Wi-Fi state query succeeded. 0 is
                // returned for no card, an exception or a failed state query, and in that last
                // case wifiList is still filled. This path calls the device directly, so
                // IsWIFILinked is not updated.
                return item.GetWifiState() != false ? 1 : 0;
            }
            catch (Exception ex)
            {
                return 0;
            }           
        }

        public bool SetPowerOnCard(string url, string userId)
        {
            ThrowIfDisposed();
            if (SelectedPowerOnCard == null)
                return false;
            try
            {
                // Builds three JSON strings: a heartbeat request, the response the card should
                // treat as success (IsPowerOn true, Code 0, Success true), and a power-on request.
                // Each request carries the user ID and the card's MAC.
                var apiSedStr = JsonConvert.SerializeObject(new BindingModels.PowerCardHeartbeatInput
                {
                    UserId = userId,
                    DeviceMac = SelectedPowerOnCard.DeviceMAC,
                    ActionType = BindingModels.PowerCardClientActionEnum.Heartbeat
                });
                var apiOKResultStr = JsonConvert.SerializeObject(new PowerOnCard_ApiResponse<BindingModels.PowerCardHeartbeatOut>
                {
                    Data = new BindingModels.PowerCardHeartbeatOut
                    {
                        IsPowerOn = true
                    },
                    Code = 0,
                    Message = "",
                    Success = true
                });
                var apiPowerOnStr = JsonConvert.SerializeObject(new BindingModels.PowerCardHeartbeatInput
                {
                    UserId = userId,
                    DeviceMac = SelectedPowerOnCard.DeviceMAC,
                    ActionType = BindingModels.PowerCardClientActionEnum.PowerOn,
                });

                // True only means the card accepted the call without throwing. The server is not
                // contacted here.
                SelectedPowerOnCard.PowerOnCard_Set(url, apiSedStr, apiOKResultStr, apiPowerOnStr, 100);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }

        public bool ClearPowerOnCard()
        {
            ThrowIfDisposed();
            if (SelectedPowerOnCard == null)
                return false;
            try
            {
                // Delegates to the card's stop call. Like the other methods, any exception becomes
                // false.
                SelectedPowerOnCard.PowerOnCard_Stop();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Response envelope that SetPowerOnCard serializes as the success template it gives the
        /// card.
        /// </summary>
        public class PowerOnCard_ApiResponse<T>
        {
            public T Data { get; set; }
            public int Code { get; set; }

            public string Message { get; set; }

            public bool Success { get; set; }
        }

        #endregion
    }
}
