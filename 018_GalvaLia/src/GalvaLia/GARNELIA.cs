using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Diagnostics;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;


namespace GalvaLia
{
    public sealed class GARNELIA
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
         Action<int> hotkeyHandler;

        public event Action<int> HotkeyEvent
        {
            add
            {
                System.Action<int> action;
                // Lock-free add: take a snapshot, build the combined delegate and swap it in only
                // if the field still holds that snapshot. Otherwise retry with the value
                // CompareExchange returned, so concurrent subscribers never overwrite each other.
                System.Action<int> action2 = hotkeyHandler;
                do
                {
                    action = action2;
                    action2 = System.Threading.Interlocked.CompareExchange<System.Action<int>>(
                        ref hotkeyHandler, (System.Action<int>)System.Delegate.Combine(action, value),
                        action);
                }
                while (action2 != action);
            }
            remove
            {
                System.Action<int> action;
                // Same compare-and-swap retry as add. Removing a handler that was never added
                // leaves the list unchanged, and the loop exits after one pass.
                System.Action<int> action2 = hotkeyHandler;
                do
                {
                    action = action2;
                    action2 = System.Threading.Interlocked.CompareExchange<System.Action<int>>(
                        ref hotkeyHandler, (System.Action<int>)System.Delegate.Remove(action, value),
                        action);
                }
                while (action2 != action);
            }
        }




        private static AirplaneMode airplaneMode;

        private                                           
        GARNELIA()
        {
            // The airplane mode object is static, so it is created by the first instance only.
            // Lazy makes that one instance thread-safe.
            if (airplaneMode == null)
            {
                airplaneMode = new AirplaneMode();
            }
        }

        public static GARNELIA Instance => LazySingleton.Value;
        private static readonly Lazy<GARNELIA> LazySingleton = new Lazy<GARNELIA>(() => new GARNELIA());
        private static readonly object LockObjectForMethods = new object();

        public static int BatteryHealth = 0;

        private byte[] flexiChargerSettings = new byte[256];

        private string driverResourceName = "WinRing0_1_2_0";


        HotkeyListener kbld = null;

        public bool CheckUseGalvaLia()
        {
            return Features.IsSupportGalvaLia();

        }




        /// <summary>
        /// Initial GARNELIA module. 
        /// 初始化CLEVO模組。
        /// </summary>
        /// <param name="enableSleepTimer">true to enable sleep timer, false to disable</param>
        /// <param name="value">the value of the sleep timer, unit: millisecond</param>
        public void Initial(bool enableSleepTimer = false, int value = 0)
        {
            // The feature list is loaded first, since the feature checks below depend on it.
            // SetCCD(1) turns the camera on at every start.
            Features.InitFeatureList();
            Features.SetCCD(1);
            airplaneMode.InitAirPlaneLed();

            Global.IsSupportPowerSavingMode = Features.IsSupportPowerSavingMode();

            kbld = new HotkeyListener();
            kbld.StartMonitor(RaiseHotkeyEvent);

            // Battery health and the FlexiCharger table are read only here and in
            // UpdateFlexiChargerSettings. The getters below return these cached values.
            BatteryHealth = Features.GetBatteryHealth();
            flexiChargerSettings = Features.GetFlexiChargerSettings();

            if (Features.IsSupportNVPowerOff())
            {
                Features.SetDeviceRemovable();
            }

            // Extraction and service creation only happen when no service with this name is
            // registered. An existing but stopped service is not started here.
            if (!CheckServiceExists("WinRing0_1_2_0"))
            {
                ExtractDriver(driverResourceName);

                CreateDriverService();
            }

            string applicationFolderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            string exeFilePath = applicationFolderPath + "\\GarneliaWMIDriverNew.exe";
            // The helper executable is started only if it sits next to this assembly. The process
            // is not waited on or tracked.
            if (File.Exists(applicationFolderPath + "\\GarneliaWMIDriverNew.exe"))
            {
                Process.Start(exeFilePath);
            }


            // KB is created only once per process. The sleep timer arguments therefore only take
            // effect on the first Initial call, while Init below runs on every call.
            if(Global.KB == null)
            {
                Global.KB = new KBModule();
                if (!enableSleepTimer)
                {
                    Global.KB.SetSleepTimerTriggerOff();
                }
                else
                {
                    Global.KB.SetSleepTimerTrigger(value);
                }
            }
            
            // Waits one second between the steps above and KB.Init.
            Thread.Sleep(1000);
            Global.KB.Init();
        }

        private void CreateDriverService()
        {
            const string serviceName = "WinRing0_1_2_0"; 
            string exePath = @"C:\Windows\SysWOW64\WinRing0x64.sys"; // 您的可執行文件路徑
            Process process = null;


            try
            {

                // 檢查文件是否存在
                if (!File.Exists(exePath))
                {
                    Console.WriteLine("執行檔不存在: " + exePath);
                    return;
                }

                var psi = new ProcessStartInfo()
                {
                    FileName = "sc.exe",
                    Arguments = $"create \"{serviceName}\" type= kernel binPath= \"{exePath}\" start= auto",
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                process = new Process();
                process.StartInfo = psi;
                process.Start();

                // Both pipes are drained before WaitForExit. If sc.exe filled a redirected pipe
                // buffer while nobody read it, it would block and never exit.
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();

                // The wait is capped at 5 seconds, but ExitCode below can only be read once the
                // process has exited.
                process.WaitForExit(5000); // 設定 5 秒超時

                Console.WriteLine("sc.exe 退出代碼: " + process.ExitCode);

                if (!string.IsNullOrEmpty(output))
                    Console.WriteLine("sc.exe 輸出: " + output.Trim());

                if (!string.IsNullOrEmpty(error))
                    Console.WriteLine("sc.exe 錯誤: " + error.Trim());

                // A non-zero exit from sc.exe stops here, before any start is attempted. The
                // service may already exist, and "create" fails in that case.
                if (process.ExitCode != 0)
                {
                    Console.WriteLine("建立服務失敗，退出代碼: " + process.ExitCode);
                    return;
                }

                // 檢查服務是否真的創建成功
                int retryCount = 0;
                // The service may not show in the list straight after sc.exe returns. This polls
                // up to 10 times, 500 ms apart, so at most about 5 seconds.
                while (!CheckServiceExists(serviceName) && retryCount < 10)
                {
                    System.Threading.Thread.Sleep(500); // 等待 500ms
                    retryCount++;
                }

                // Checked once more after the loop, because the loop also ends when the retry
                // count runs out.
                if (!CheckServiceExists(serviceName))
                {
                    Console.WriteLine("服務創建失敗或檢查超時");
                    return;
                }

                // 啟動服務
                var service = new ServiceController(serviceName);
                // Start is only called when the service is not already running. WaitForStatus
                // throws System.ServiceProcess.TimeoutException after 10 seconds, and the first
                // catch handles it.
                if (service.Status != ServiceControllerStatus.Running)
                {
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
                    Console.WriteLine($"服務 {serviceName} 啟動成功");
                }
                else
                {
                    Console.WriteLine($"服務 {serviceName} 已在運行中");
                }
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                Console.WriteLine("等待服務狀態變更超時");
            }
            catch (Exception ex)
            {
                Console.WriteLine("錯誤: " + ex.Message);
            }
            finally
            {
                process?.Dispose();
            }
        }


        private void ExtractDriver(string file)
        {
            string exePath = @"C:\Windows\SysWOW64\WinRing0x64.sys"; // 您的可執行文件路徑


            try
            {
                // Keeps the text after the first dot. With no dot, IndexOf returns -1 and
                // Substring(0) keeps the whole name, e.g. "WinRing0_1_2_0" stays "WinRing0_1_2_0".
                string resourceName = file.Substring(file.IndexOf('.') + 1);
                exePath = @"C:\Windows\SysWOW64\WinRing0x64.sys";


                Console.WriteLine("嘗試提取資源: " + file + " 到: " + exePath);

                // 獲取當前程式集
                Assembly assembly = Assembly.GetExecutingAssembly();

                // 獲取資源流
                Stream rs = assembly.GetManifestResourceStream(file);

                // A missing resource returns before any file is touched. The available names are
                // listed to help match the requested name.
                if (rs == null)
                {
                    Console.WriteLine("找不到嵌入式資源: " + file);
                    // 列出所有可用的嵌入式資源
                    foreach (string res in assembly.GetManifestResourceNames())
                    {
                        Console.WriteLine("可用資源: " + res);
                    }
                    return;
                }

                // 如果檔案已存在，先嘗試刪除
                if (File.Exists(exePath))
                {
                    File.Delete(exePath);

                    // 再次檢查檔案是否已被刪除
                    if (File.Exists(exePath))
                    {
                        Console.WriteLine("無法刪除現有執行檔，可能被系統鎖定: " + exePath);
                        return;
                    }
                }

                // 提取執行檔
                using (rs)
                using (var ws = new FileStream(exePath, FileMode.Create, FileAccess.Write))
                {
                    rs.CopyTo(ws);
                }

                // 檢查提取是否成功
                if (File.Exists(exePath) && new FileInfo(exePath).Length > 0)
                {
                    Console.WriteLine("已成功提取執行檔到: " + exePath);
                }
                else
                {
                    Console.WriteLine("檔案提取失敗");
                }
            }
            catch (UnauthorizedAccessException)
            {
                Console.WriteLine("無權限刪除執行檔: " + exePath + "，請以管理員權限執行程式");
            }
            catch (Exception ex)
            {
                Console.WriteLine("刪除執行檔時發生錯誤: " + ex.Message);
            }
        }

        /// <summary>
        /// 檢查指定名稱的服務是否已存在
        /// </summary>
        /// <param name="serviceName">服務名稱</param>
        /// <returns>如果服務存在返回true，否則返回false</returns>
        private bool CheckServiceExists(string serviceName)
        {
            try
            {
                ServiceController[] services = ServiceController.GetServices();
                // Service names are compared case-insensitively. If the enumeration fails, this
                // returns false, so the caller goes on to extract and create the driver.
                return services.Any(s => s.ServiceName.Equals(serviceName, StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception ex)
            {
                Console.WriteLine("檢查服務存在性時發生錯誤: " + ex.Message);
                return false;
            }
        }





        private void RaiseHotkeyEvent(int hotkey)
        {
            // Read the field once through ?. so that a handler removed on another thread between
            // the null check and the call cannot cause a null reference.
            hotkeyHandler?.Invoke(hotkey);
        }



        /// <summary>
        /// Get current time.
        /// 取得當前時間。
        /// </summary>

        public String CurrentTime()
        {
            DateTimeOffset time = DateTimeOffset.Now;
            return time.ToString();
        }

        /// <summary>
        /// Enable or disable camera. 
        /// 開啟或關閉攝影機。
        /// </summary>
       
        public void SetCameraStatus(bool isEnable)
        {
            if (isEnable)
            {
                Features.SetCCD(1);
            }
            else
            {
                Features.SetCCD(0);
                
            }
        }

        /// <summary>
        /// Retrieve the current camera status.
        /// 取得攝影機目前狀態。
        /// </summary>
        public Boolean GetCameraStatus()
        {
            int CameraStatus = Features.GetCCD();

            return CameraStatus == 1;
        }

        /// <summary>
        /// Enable or disable touchpad. TSATE3 only.
        /// 開啟或關閉觸控板。TSATE3 only。
        /// </summary>
        public void SetTouchPadStatus(bool isEnable)
        {
                Features.SetTouchPadStatus(isEnable);
        }

        /// <summary>
        /// Retrieve the current touchpad status.
        /// 取得觸控板目前狀態。
        /// </summary>
        public Boolean GetTouchPadStatus()
        {
            return Features.GetTouchPadStatus();
        }

        /// <summary>
        /// Check if the model supports FN key lock.
        /// 檢查是否支援鎖定FN 按鍵。
        /// </summary>
        public Boolean IsSupportFnKeyLock()
        {
            int WMIDelayVer = InsydeDriver.GetWMI(16);
            // Bit 11 of WMI value 16 marks support. For example, 0x0800 and 0x0FFF give true, and
            // 0x07FF gives false. The Fn lock, Win key and Win-Fn checks all use this same bit.
            if (((WMIDelayVer >> 11) & 1) == 1)
                return true;
            return false;
        }

        /// <summary>
        /// Enable or disable FN key lock.
        /// 開啟或關閉鎖定FN 按鍵。
        /// </summary>
        public void SetFnKeyLock(bool isLock)
        {
            Features.SetKeyboardSettings(Features.KeyboardSettingType.FnLock, isLock);
        }

        /// <summary>
        /// Check if the model supports Win key disable.
        /// 檢查是否支援停用Win 鍵。
        /// </summary>
        public Boolean IsSupportWinKeyDisable()
        {
            int WMIDelayVer = InsydeDriver.GetWMI(16);
            if (((WMIDelayVer >> 11) & 1) == 1)
                return true;
            return false;
        }

        /// <summary>
        /// Enable or disable Win key.
        /// 開啟或關閉Win 鍵。
        /// </summary>
        public void SetWinKeyEnable(bool isEnable)
        {
            Features.SetKeyboardSettings(Features.KeyboardSettingType.WinKey, isEnable);
        }

        /// <summary>
        /// Check if the model supports Win-Fn key switch.
        /// 檢查是否支援Win-Fn 按鍵交換。
        /// </summary>
        public Boolean IsSupportWinFnSwitch()
        {
            int WMIDelayVer = InsydeDriver.GetWMI(16);
            if (((WMIDelayVer >> 11) & 1) == 1)
                return true;
            return false;
        }

        /// <summary>
        /// Enable or disable Win-Fn key switch. 
        /// 開啟或關閉Win-Fn 按鍵交換。
        /// </summary>
        public void SetWinFnSwitch(bool isSwitch)
        {
            Features.SetKeyboardSettings(Features.KeyboardSettingType.Win_Fn_Switch, isSwitch);

        }

        /// <summary>
        /// Check if the model supports GPU IGPU/DGPU/MSHybrid/DDS switch.
        /// 檢查是否支援IGPU/DGPU/MSHybrid/DDS 切換。
        /// </summary>
        public Boolean IsSupportGPUSwitch()
        {
            return Features.IsSupportGPUSwitch();
        }

        /// <summary>
        /// Check if the model supports GPU IGPU/DGPU/MSHybrid/DDS switch.
        /// 檢查是否支援IGPU/DGPU/MSHybrid/DDS 切換。
        /// </summary>
        public Boolean IsSupportGPUStatus(Features.GPUStatusType type)
        {
            return Features.IsSupportGPUStatus(type);
        }

        /// <summary>
        /// Get current status of GPU IGPU/DGPU/MSHybrid/DDS switch.
        /// 取得目前IGPU/DGPU/MSHybrid/DDS 切換狀態。
        /// </summary>
        public Features.GPUStatusType GetCurrentGPUStatus()
        {
            int GPUStatus = Features.GetCurrentGPUStatus();

            // Raw codes 1 to 4 map to the four modes. Any other code, including 0, gives Unknown.
            switch (GPUStatus)
            {
                case 1:
                    return Features.GPUStatusType.iGPU_Only;
                case 2:
                    return Features.GPUStatusType.dGPU_Only;
                case 3:
                    return Features.GPUStatusType.MSHybrid;
                case 4:
                    return Features.GPUStatusType.DDS;
            }
            return Features.GPUStatusType.Unknown;
        }

        /// <summary>
        /// Set current status of GPU IGPU/DGPU/MSHybrid/DDS status.
        /// 設定目前IGPU/DGPU/MSHybrid/DDS 切換狀態。
        /// </summary>
        public void SetGPUSwitchStatus(Features.GPUStatusType type)
        {
            // The enum value is sent as a byte, so the enum numbering must match what the setter
            // expects.
            Features.SetGPUSwitchStatus((byte)type);
        }

        /// <summary>
        /// Get current CPU temperature (TDS).
        /// 取得目前CPU相對溫度(TDS)。
        /// </summary>
        public int GetCPUTemperature()
        {
            return Features.GetCPUTemperature();
        }

        /// <summary>
        /// Get current GPU temperature (TDS).
        /// 取得目前GPU相對溫度(TDS)。
        /// </summary>
        public int GetGPUTemperature()
        {
            int gpu1Temp = Features.GetGPU1Temperature();
            // Readings of 20 or below are reported as 0, e.g. 20 gives 0 and 21 gives 21.
            if (gpu1Temp <= 20)
                return 0;
            else
                return gpu1Temp;
        }

        /// <summary>
        /// Get current CPU fan speed. 
        /// 取得目前CPU 風扇轉速。
        /// </summary>
        public int GetCPUFanSpeed()
        {
            return Features.GetCPUFanSpeed();
        }

        /// <summary>
        /// Get current GPU fan speed.
        /// 取得目前GPU 風扇轉速。
        /// </summary>
        public int GetGPUFanSpeed()
        {
            return Features.GetGPU1FanSpeed();
        }

        /// <summary>
        /// Get current CPU fan duty cycle. 
        /// 取得目前CPU 風扇轉速百分比。
        /// </summary>
        public int GetCPUFanDuty()
        {
            return Features.GetCPUFanDuty();
        }

        /// <summary>
        /// Get current GPU fan duty cycle. 
        /// 取得目前GPU 風扇轉速百分比。
        /// </summary>
        public int GetGPUFanDuty()
        {
            return Features.GetGPU1FanDuty();
        }

        /// <summary>
        /// Update fan information.
        /// 更新風扇資訊。
        /// </summary>
        public void UpdateFanInfo()
        {
            Features.UpdateFanInfo();
        }

        /// <summary>
        /// Check if the model supports turbo fan mode.
        /// 檢查是否支援GPU 強制全速模式。
        /// </summary>
        public Boolean IsSupportTurboFan()
        {
            return Features.IsSupportTurboFan();

        }

        /// <summary>
        /// Enable or disable turbo fan mode (GPU will run at full speed, and CPU has self-defined speed curve).
        /// 開啟或關閉GPU 強制全速模式(風扇會全速運轉，CPU 會有獨特風扇曲線)。
        /// </summary>
        public void SetTurboFan(bool isOn)
        {
            Features.SetTurboFan(isOn);
        }

        /// <summary>
        /// Set GPU/CPU fan modes.
        /// 設定GPU/CPU 風扇模式。
        /// </summary>
        public void SetFanMode(Features.FanMode mode)
        {
            Features.SetFanMode(mode);
        }

        /// <summary>
        /// Set custom fan mode. 
        /// 設定自訂風扇模式。
        /// </summary>
        public int SetCustomFanMode(int ID, byte[] temp, byte[] speed)
        {
            return Features.SetCustomFanMode(ID, temp, speed);
        }

        /// <summary>
        /// Set situational mode. 
        /// 設定動態模式。
        /// </summary>
        public void SetSituationalMode(Features.SituationalMode mode)
        {
            Features.SetSituationalMode(mode);
        }

        /// <summary>
        /// Set colorful situational mode. 
        /// 設定動態模式(繽紛版本)。
        /// </summary>
        public int SetColorfulSituationalMode(Features.SituationalModeEx mode, Features.FanModeEx fanMode, Features.CustomFanTables customFanTables)
        {
            return Features.SetColorfulSituationalMode(mode, fanMode, customFanTables);
        }

        /// <summary>
        /// Check if the model supports FlexiCharger.
        /// 檢查是否支援FlexiCharger。
        /// </summary>
        public Boolean IsSupportFlexiCharger()
        {
            return Features.IsSupportFlexiCharger();
        }


        /// <summary>
        /// Check if current status of FlexiCharger is ON or OFF.
        /// 檢查目前FlexiCharger 的狀態。
        /// </summary>
        public Boolean GetFlexiChargerStatus()
        {
            // Byte 0 of the settings table is the on/off flag. Any non-zero value counts as on.
            if (flexiChargerSettings[0] == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Get current start charge value. 
        /// 取得目前起始充電量。
        /// </summary>
        public int GetFlexiChargerCurrentStartChargeValue()
        {
            // Byte 1 holds the start charge and byte 2 the stop charge, the same slots that
            // SetFlexiChargerSettings writes.
            return flexiChargerSettings[1];
        }
        /// <summary>
        /// Get current stop charge value.
        /// 取得目前停止充電量。
        /// </summary>
        public int GetFlexiChargerCurrentStopChargeValue()
        {
            return flexiChargerSettings[2];
        }
        /// <summary>
        /// Get all possible start charge options.
        /// 取得所有可設定的起始充電量。
        /// </summary>
        public List<int> GetFlexiChargerStartChargeEnumValues()
        {
            List<int> StartChargeValueslist = new List<int>();
            // Bytes 16 to 31 list the start options, and a zero byte ends the list early. So there
            // are at most 16 entries, and none if byte 16 is zero.
            for (int i = 16; i <= 31; i++)
            {
                if (flexiChargerSettings[i] == 0)
                    break;
                else StartChargeValueslist.Add(flexiChargerSettings[i]);
            }
            return StartChargeValueslist;
        }

        /// <summary>
        /// Get all possible stop charge options.
        /// 取得所有可設定的停止充電量。
        /// </summary>
        public List<int> GetFlexiChargerStopChargeEnumValues()
        {
            List<int> StopChargeValueslist = new List<int>();
            // Bytes 32 to 47 list the stop options, with the same zero terminator and the same
            // 16-entry limit as the start list.
            for (int i = 32; i <= 47; i++)
            {
                if (flexiChargerSettings[i] == 0)
                    break;
                else StopChargeValueslist.Add(flexiChargerSettings[i]);
            }
            return StopChargeValueslist;
        }

        /// <summary>
        /// Update FlexiCharger settings.
        /// 更新電源滿充管理器設定資訊。
        /// </summary>
        public void UpdateFlexiChargerSettings()
        {
            flexiChargerSettings = Features.GetFlexiChargerSettings();
        }

        /// <summary>
        /// Set FlexiCharger settings.
        /// 設定電源滿充管理器設定資訊。
        /// </summary>
        public int SetFlexiChargerSettings(bool isEnable, int startCharge, int stopCharge)
        {
            // Both values must appear in the option lists read from the table. An unlisted value
            // returns -1 before anything is changed.
            if (!IsValidValue(1, startCharge)) return -1;
            if (!IsValidValue(2, stopCharge)) return -1;
            // Stop must be strictly above start, e.g. 60/80 is accepted while 80/80 and 80/60
            // return -2. On success the whole cached table is written back, not only bytes 0 to 2.
            if (stopCharge <= startCharge) return -2;

            if (isEnable)
            {
                flexiChargerSettings[0] = 1;
            }
            else
            {
                flexiChargerSettings[0] = 0;
            }
            // Values that passed validation match a table byte, so the byte casts keep them
            // unchanged.
            flexiChargerSettings[1] = (byte)startCharge;
            flexiChargerSettings[2] = (byte)stopCharge;
            Features.SetFlexiChargerSettings(flexiChargerSettings);
            return 0;
        }

        /// <summary>
        /// Checks if a value is present within the range of allowed values for a byte array.
        /// </summary>
        /// <param name="type">Type of range. 1: StartCharge, 2: StopCharge</param>
        /// <param name="value">integer value</param>
        /// <returns>true == found, false = not found</returns>
        bool IsValidValue(int type,int value)
        {

            // Compares against the value itself. Zero ends a list, so it never matches. Any other
            // type number returns false.
            if (type == 1)
            {
                for (int i = 16; i <= 31; i++)
                {
                    if (value != 0 && flexiChargerSettings[i] == value)
                    {
                        return true;
                    }
                }

                return false;
            }
            else if(type == 2)
            {
                for (int i = 32; i <= 47; i++)
                {
                    if (value != 0 && flexiChargerSettings[i] == value)
                    {
                        return true;
                    }
                }

                return false;
            }


            return false;
        }




        /// <summary>
        /// Get current LED keyboard type on the system.
        /// 取得目前LED 鍵盤類型。
        /// </summary>
        public Features.LEDKeyboardType GetLEDKeyboardType()
        {
            // Several rule codes share one keyboard type, e.g. 2, 6, 22 and 38 all mean the
            // 15-colour keyboard.
            switch (Global.KB.typeRule)
            {
                case 1:
                    return Features.LEDKeyboardType.White_KB;
                case 2:
                case 6:
                case 22:
                case 38:
                    return Features.LEDKeyboardType.Color15_KB;
                case 3:
                    // For per-key keyboards, this also loads the layout info as a side effect of
                    // asking for the type.
                    Features.GetPerkeyLayoutInfo();
                    return Features.LEDKeyboardType.Perkey_KB;
                case 7:
                    return Features.LEDKeyboardType.MultiZone;
                case 23:
                    return Features.LEDKeyboardType.MultiZone_LightBar;
                default:
                    return Features.LEDKeyboardType.Unknown;
            }
        }

        /// <summary>
        /// Get brightness scale of white LED keyboard on the system.
        /// 取得白光鍵盤背光調整階段數。
        /// </summary>
        public int GetWhiteLEDKeyboardBrightnessScale()
        {
            if (Features.IsSupport6LevelWhiteKb())
                return 6;
            else
                return 3;
        }

        /// <summary>
        /// Set brightness of white LED keyboard on the system.
        /// 設定白光鍵盤背光階段。
        /// </summary>
        public void SetWhiteLEDKeyboardBrightness(int level)
        {
            Global.KB.SetBrightnessLevel(level);
        }

        /// <summary>
        /// Get brightness scale of 15 color LED keyboard on the system.
        /// 取得七彩鍵盤背光調整階段數。
        /// </summary>
        public int Get15ColorLEDKeyboardBrightnessScale()
        {
            return 5;
        }

        /// <summary>
        /// Set brightness of 15 color LED keyboard on the system.
        /// 設定七彩鍵盤背光階段。
        /// </summary>
        public void Set15ColorLEDKeyboardBrightness(int level)
        {
            Global.KB.SetBrightnessLevel(level);
        }

        /// <summary>
        /// Set color of 15 color LED keyboard on the system.
        /// 設定七彩鍵盤色彩。
        /// </summary>
        public Byte[] Set15ColorLEDKeyboardColor(int colorCode)
        {
            // BitConverter follows machine byte order. On little-endian Windows, data[0] is the
            // lowest byte, so 0xFF112233 gives A=0xFF, R=0x11, G=0x22, B=0x33.
            byte[] data = BitConverter.GetBytes(colorCode);

            System.Windows.Media.Color color = System.Windows.Media.Color.FromArgb(data[3], data[2], data[1], data[0]);
            // Mode 8 is set even when the colour is unchanged and nothing else is sent.
            Global.KB.Mode = 8;

            // When the colour is already set, the hardware is not written again. The same bytes
            // are returned either way.
            if (Global.KB.GetRGBAllColor() == color)
            { 
                return data;
            }
            else
            {
                // Order: colour first, then the three-parameter status, then Status = 1, and
                // SetMode last, so that SetMode sends the new values.
                Global.KB.SetRGBAllColor(color);
                Global.KB.SetRGB3ParStatusOn();
                Global.KB.Status = 1;
                Global.KB.SetMode();
                return data;
            }
            
        }
        /// <summary>
        /// Set color of 15 color LED keyboard on the system (RGB values).
        /// 設定七彩鍵盤色彩。
        /// </summary>
        public void Set15ColorLEDKeyboardColor(byte R, byte G, byte B)
        {
            Global.KB.Mode = 8;

            // Same early exit as the int overload when the colour already matches. There is no
            // alpha here, since FromRgb makes it opaque.
            if (Global.KB.GetRGBAllColor() == System.Windows.Media.Color.FromRgb(R, G, B))
            { 
                return;
            }
            else
            {
                Global.KB.SetRGBAllColor(System.Windows.Media.Color.FromRgb(R, G, B));
                Global.KB.SetRGB3ParStatusOn();
                Global.KB.Status = 1;
                Global.KB.SetMode();
            }

        }

        /// <summary>
        /// Get brightness scale of Perkey LED keyboard on the system.
        /// 取得Perkey鍵盤背光調整階段數。
        /// </summary>
        public int GetPerkeyKeyboardBrightnessScale()
        {
            return 5;
        }

        /// <summary>
        /// Set brightness of Perkey LED keyboard on the system.
        /// 設定Perkey鍵盤背光階段。
        /// </summary>
        public void SetPerkeyKeyboardBrightness(int level)
        {
            Global.KB.SetBrightnessLevel(level);
        }

        /// <summary>
        /// Get LED speed scale of Perkey LED keyboard on the system.
        /// 取得Perkey鍵盤發光速度調整階段數。
        /// </summary>
        public int GetPerkeyKeyboardLEDSpeedScale()
        {
            return 3;
        }
        /// <summary>
        /// Set LED speed of Perkey LED keyboard on the system.
        /// 設定Perkey鍵盤發光速度。
        /// </summary>
        public void SetPerkeyKeyboardLEDSpeed(int level)
        {
            // Speed is stored first, then SetStatus sends it. The documented scale is 3 levels.
            Global.KB.Speed = level;
            Global.KB.SetStatus();
        }

        /// <summary>
        /// Set LED effect mode of Perkey LED keyboard on the system.
        /// 設定Perkey鍵盤發光模式。
        /// </summary>
        public void SetPerkeyKeyboardEffect(Features.EffectMode mode)
        {
            // StaticStatus is cleared before any effect is chosen, even for a mode that matches no
            // case and leaves Mode unchanged.
            Global.KB.StaticStatus = 0;
            // Effect names map to non-sequential mode codes, e.g. Blink is 2 and Scan is 4. An
            // unlisted mode changes nothing except StaticStatus.
            switch (mode)
            {
                case Features.EffectMode.Wave:
                    Global.KB.Mode = 0;
                    Global.KB.SetMode();
                    break;
                case Features.EffectMode.Breathe:
                    Global.KB.Mode = 1;
                    Global.KB.SetMode();
                    break;
                case Features.EffectMode.Scan:
                    Global.KB.Mode = 4;
                    Global.KB.SetMode();
                    break;
                case Features.EffectMode.Blink:
                    Global.KB.Mode = 2;
                    Global.KB.SetMode();
                    break;
                case Features.EffectMode.Random:
                    Global.KB.Mode = 3;
                    Global.KB.SetMode();
                    break;
                case Features.EffectMode.Ripple:
                    Global.KB.Mode = 5;
                    Global.KB.SetMode();
                    break;
                case Features.EffectMode.Snake:
                    Global.KB.Mode = 6;
                    Global.KB.SetMode();
                    break;
                case Features.EffectMode.Fn:
                    Global.KB.Mode = 11;
                    Global.KB.SetMode();
                    break;
                case Features.EffectMode.Fade_in_and_out:
                    Global.KB.Mode = 13;
                    Global.KB.SetMode();
                    break;
            }
        }

        /// <summary>
        /// Get current Breathe mode color on Perkey LED keyboard.
        /// 取得目前Perkey鍵盤發光模式(Breathe) – 顏色。
        /// </summary>
        public Features.BreatheMode GetBreatheMode()
        {
            // A status of 0 means random colours. Any other value is reported as a custom colour.
            if (Global.KB.GetPerkeyBreathStatus() == 0)
                return Features.BreatheMode.Random;
            else
                return Features.BreatheMode.Custom;
        }

        /// <summary>
        /// Set Breathe mode color on Perkey LED keyboard.
        /// 設定Perkey鍵盤發光模式 (Breathe) – 顏色。
        /// </summary>
        public void SetBreatheMode(Features.BreatheMode mode, byte? R = null, byte? G = null, byte? B = null)
        {
            if (mode == Features.BreatheMode.Random)
            {
                Global.KB.SetPerkeyBreathRandomMode();
            }
            else if (mode == Features.BreatheMode.Custom)
            {
                // Custom mode needs R, G and B. Casting a null byte? throws
                // InvalidOperationException.
                Global.KB.SetPerkeyBreathColorMode(System.Windows.Media.Color.FromRgb((byte)R, (byte)G, (byte)B));
            }
        }

        /// <summary>
        /// Get custom Breathe color on Perkey LED keyboard.
        /// 取得Perkey鍵盤發光模式(Breathe) – 自訂色顏色。
        /// </summary>
        public byte[] GetBreatheCustomColor()
        {
            // Packed in the same byte order that Set15ColorLEDKeyboardColor reads, so
            // BitConverter.ToInt32 on this array gives back 0xAARRGGBB on little-endian Windows.
            byte[] data = new byte[4];
            System.Windows.Media.Color color = Global.KB.GetPerkeyBreathColor();
            data[3] = color.A;
            data[2] = color.R;
            data[1] = color.G;
            data[0] = color.B;
            return data;
        }

        /// <summary>
        /// Get current Blink mode color on Perkey LED keyboard.
        /// 取得目前Perkey鍵盤發光模式(Blink) – 顏色。
        /// </summary>
        public Features.BlinkMode GetBlinkMode()
        {
            if (Global.KB.GetPerkeyBlinkStatus() == 0)
                return Features.BlinkMode.Random;
            else
                return Features.BlinkMode.Custom;
        }

        /// <summary>
        /// Set Blink mode color on Perkey LED keyboard.
        /// 設定Perkey鍵盤發光模式 (Blink) – 顏色。
        /// </summary>
        public void SetBlinkMode(Features.BlinkMode mode, byte? R = null, byte? G = null, byte? B = null)
        {
            if (mode == Features.BlinkMode.Random)
            {
                Global.KB.SetPerkeyBlinkRandomMode();
            }
            else if (mode == Features.BlinkMode.Custom)
            {
                // As with Breathe, Custom needs all three of R, G and B to be non-null.
                Global.KB.SetPerkeyBlinkColorMode(System.Windows.Media.Color.FromRgb((byte)R, (byte)G, (byte)B));
            }
        }

        /// <summary>
        /// Get custom Blink color on Perkey LED keyboard.
        /// 取得Perkey鍵盤發光模式(Blink) – 自訂色顏色。
        /// </summary>
        public byte[] GetBlinkCustomColor()
        {
            byte[] data = new byte[4];
            System.Windows.Media.Color color = Global.KB.GetPerkeyBlinkColor();
            data[3] = color.A;
            data[2] = color.R;
            data[1] = color.G;
            data[0] = color.B;
            return data;
        }

        /// <summary>
        /// Get current Ripple mode color on Perkey LED keyboard.
        /// 取得目前Perkey鍵盤發光模式(Ripple) – 顏色。
        /// </summary>
        public Features.RippleMode GetRippleMode()
        {
            if (Global.KB.GetPerkeyRippleStatus() == 0)
                return Features.RippleMode.Random;
            else
                return Features.RippleMode.Custom;
        }

        /// <summary>
        /// Set Ripple mode color on Perkey LED keyboard.
        /// 設定Perkey鍵盤發光模式 (Ripple) – 顏色。
        /// </summary>
        public void SetRippleMode(Features.RippleMode mode, byte? R = null, byte? G = null, byte? B = null)
        {
            if (mode == Features.RippleMode.Random)
            {
                Global.KB.SetPerkeyRippleRandomMode();
            }
            else if (mode == Features.RippleMode.Custom)
            {
                // As with Breathe, Custom needs all three of R, G and B to be non-null.
                Global.KB.SetPerkeyRippleColorMode(System.Windows.Media.Color.FromRgb((byte)R, (byte)G, (byte)B));
            }
        }

        /// <summary>
        /// Get custom Ripple color on Perkey LED keyboard.
        /// 取得Perkey鍵盤發光模式(Ripple) – 自訂色顏色。
        /// </summary>
        public byte[] GetRippleCustomColor()
        {
            byte[] data = new byte[4];
            System.Windows.Media.Color color = Global.KB.GetPerkeyRippleColor();
            data[3] = color.A;
            data[2] = color.R;
            data[1] = color.G;
            data[0] = color.B;
            return data;
        }
        /// <summary>
        /// Set color on Perkey LED keyboard.
        /// 設定Perkey鍵盤發光模式(單一色顏色模式)。
        /// </summary>
        public void SetPerkeySingleColor(List<byte> matrix, byte? R = null, byte? G = null, byte? B = null)
        {
            // Each key code in the matrix gets the same colour. An empty list changes nothing, and
            // null R, G or B throws on the first key.
            foreach (byte key in matrix)
            {
                Global.KB.SetPerkeyStaticColor(key, System.Windows.Media.Color.FromRgb((byte)R, (byte)G, (byte)B));
            }
        }

        /// <summary>
        /// Set color (Fn) on Perkey LED keyboard.
        /// 設定Perkey鍵盤發光模式FN鍵顏色(static模式展現方式)。
        /// </summary>
        public void SetFnCustomColor(byte R,byte G,byte B)
        {
            Global.KB.SetPerkeyFnColorMode(System.Windows.Media.Color.FromRgb(R, G, B));
        }

        /// <summary>
        /// Get color (Fn) on Perkey LED keyboard.
        /// 取得Perkey鍵盤發光模式FN鍵顏色。
        /// </summary>
        public byte[] GetFnCustomColor()
        {
            byte[] data = new byte[4];
            System.Windows.Media.Color color = Global.KB.GetPerkeyFnColor();
            data[3] = color.A;
            data[2] = color.R;
            data[1] = color.G;
            data[0] = color.B;
            return data;
        }

        /// <summary>
        /// Get current Fade In And Out mode color on Perkey LED keyboard.
        /// 取得目前Perkey鍵盤發光模式(Fade In And Out) – 顏色。
        /// </summary>
        public Features.FadeInAndOutMode GetFadeInAndOutMode()
        {
            if (Global.KB.GetPerkeyFadeStatus() == 0)
                return Features.FadeInAndOutMode.Random;
            else
                return Features.FadeInAndOutMode.Custom;
        }

        /// <summary>
        /// Set Fade In And Out mode color on Perkey LED keyboard.
        /// 設定Perkey鍵盤發光模式 (Fade In And Out) – 顏色。
        /// </summary>
        public void SetFadeInAndOutMode(Features.FadeInAndOutMode mode, byte? R = null, byte? G = null, byte? B = null)
        {
            if (mode == Features.FadeInAndOutMode.Random)
            {
                Global.KB.SetPerkeyFIAORandomMode();
        }
            else if (mode == Features.FadeInAndOutMode.Custom)
            {
                // As with Breathe, Custom needs all three of R, G and B to be non-null.
                Global.KB.SetPerkeyFIAOColorMode(System.Windows.Media.Color.FromRgb((byte)R, (byte)G, (byte)B));
            }
        }

        /// <summary>
        /// Get custom Fade In And Out color on Perkey LED keyboard.
        /// 取得Perkey鍵盤發光模式(Fade In And Out) – 自訂色顏色。
        /// </summary>
        public byte[]GetFadeInAndOutCustomColor()
        {
            byte[] data = new byte[4];
            System.Windows.Media.Color color = Global.KB.GetPerkeyFadeColor();
            data[3] = color.A;
            data[2] = color.R;
            data[1] = color.G;
            data[0] = color.B;
            return data;
        }

        /// <summary>
        /// Enable Keyboard sleep light function with customize value (unit: millisecond).
        /// 啟用鍵盤睡眠省電功能有自訂數值(單位:毫秒)。
        /// </summary>
        public void SetSleepTimerTrigger(int value)
        {
            // The hardware call comes first, then the cached values are updated. Value is in
            // milliseconds.
            Global.KB.SetSleepTimerTrigger(value);
            Global.KB.SleepTimer = value;
            Global.KB.SleepTimerTrigger = 1;
        }

        /// <summary>
        /// Disable Keyboard sleep light function.
        /// 關閉鍵盤睡眠省電功能。
        /// </summary>
        public void SetSleepTimerTriggerOff()
        {
            Global.KB.SetSleepTimerTriggerOff();
            Global.KB.SleepTimerTrigger = 0;
        }

        /// <summary>
        /// Check if the model supports Airplane mode.
        /// 檢查是否支援航空模式。
        /// </summary>
        public Boolean IsSupportAirplaneMode()
        {
            return Features.IsSupportAirplaneMode();
        }

        /// <summary>
        /// Get current Airplane mode status.
        /// 取得目前航空模式狀態。
        /// </summary>
        public Boolean GetAirplaneModeStatus()
        {
            return Features.GetAirplaneModeStatus();
        }

        /// <summary>
        /// Set Airplaneplane mode status.
        /// 切換航空模式狀態。
        /// </summary>
        public void SetAirplaneModeStatus()
        {
            // There is no on/off argument. Each call toggles the current state, and the lock
            // setters below work the same way.
            Features.SetAirPlaneModeStatus();
        }

        /// <summary>
        /// Get current Number lock status.
        /// 取得目前數字鎖狀態。
        /// </summary>
        public Boolean GetNumberLockStatus()
        {
            return Features.GetNumLockStatus();
        }

        /// <summary>
        /// Set Number lock.
        /// 切換數字鎖狀態。
        /// </summary>
        public void SetNumberLockStatus()
        {
            Features.SetNumLockStatus();
        }

        /// <summary>
        /// Get current caps lock.
        /// 取得目前大寫狀態。
        /// </summary>
        public Boolean GetCapsLockStatus()
        {
            return Features.GetCapsLockStatus();
        }

        /// <summary>
        /// Set caps lock.
        /// 切換大寫狀態。
        /// </summary>
        public void SetCapsLockStatus()
        {
            Features.SetCapsLockStatus();
        }

        /// <summary>
        /// Get current scroll lock status.
        /// 取得目前滾動鎖狀態。
        /// </summary>
        public Boolean GetScrollLockStatus()
        {
            return Features.GetScrollLockStatus();
        }

        /// <summary>
        /// Set scroll lock.
        /// 切換滾動鎖狀態。
        /// </summary>
        public void SetScrollLockStatus()
        {
            Features.SetScrollLockStatus();
        }

        /// <summary>
        /// Get brightness scale of multi zone LED keyboard on the system.
        /// 取得多區域LED鍵盤背光調整階段數。
        /// </summary>
        public int GetMultiZoneKeyboardBrightnessScale()
        {
            return 5;
        }

        /// <summary>
        /// Set brightness of multi zone LED keyboard on the system.
        /// 設定多區域LED鍵盤背光階段。
        /// </summary>
        public void SetMultiZoneKeyboardBrightness(int level)
        {
            Global.KB.SetBrightnessLevel(level);
        }

        /// <summary>
        /// Get LED speed scale of multi zone LED keyboard on the system.
        /// 取得多區域LED鍵盤發光速度調整階段數。
        /// </summary>
        public int GetMultiZoneKeyboardLEDSpeedScale()
        {
            return 3;
        }
        /// <summary>
        /// Set LED speed of multi zone LED keyboard on the system.
        /// 設定多區域LED鍵盤發光速度。
        /// </summary>
        public void SetMultiZoneKeyboardLEDSpeed(int level)
        {
            Global.KB.Speed = level;
            Global.KB.SetStatus();
        }

        /// <summary>
        /// Set LED effect mode of multi zone LED keyboard on the system.
        /// 設定多區域LED鍵盤發光模式。
        /// </summary>
        public void SetMultiZoneKeyboardEffect(Features.ZoneKBEffect mode, int[] colors = null)
        {
            switch (mode)
            {
                case Features.ZoneKBEffect.random:
                    Global.KB.Mode = 0;
                    Global.KB.SetMode();
                    break;
                case Features.ZoneKBEffect.staticMode:
                    Global.KB.Mode = 1;

                    // Static mode reads five colours in 0xAARRGGBB form from colors[0] to
                    // colors[4]. Null or fewer than five entries throws before SetMode is reached.
                    byte[] data = BitConverter.GetBytes(colors[0]);
                    System.Windows.Media.Color LeftColor = System.Windows.Media.Color.FromArgb(data[3], data[2], data[1], data[0]);
                    Global.KB.SetZoneLeftColor(LeftColor);

                    data = BitConverter.GetBytes(colors[1]);
                    System.Windows.Media.Color CenterLeftColor = System.Windows.Media.Color.FromArgb(data[3], data[2], data[1], data[0]);
                    Global.KB.SetZoneMidColor(CenterLeftColor);

                    data = BitConverter.GetBytes(colors[2]);
                    System.Windows.Media.Color CenterRightColor = System.Windows.Media.Color.FromArgb(data[3], data[2], data[1], data[0]);
                    Global.KB.SetZoneRightColor(CenterRightColor);

                    data = BitConverter.GetBytes(colors[3]);
                    System.Windows.Media.Color RightColor = System.Windows.Media.Color.FromArgb(data[3], data[2], data[1], data[0]);
                    Global.KB.SetZone4Color(RightColor);

                    data = BitConverter.GetBytes(colors[4]);
                    System.Windows.Media.Color somethingColor = System.Windows.Media.Color.FromArgb(data[3], data[2], data[1], data[0]);
                    Global.KB.SetZone5Color(somethingColor);

                    // SetMode is called only after all five zone colours have been set.
                    Global.KB.SetMode();
                    break;
                case Features.ZoneKBEffect.breathe:
                    Global.KB.Mode = 2;
                    Global.KB.SetMode();
                    break;
                case Features.ZoneKBEffect.Cycle:
                    Global.KB.Mode = 3;
                    Global.KB.SetMode();
                    break;
                case Features.ZoneKBEffect.wave:
                    Global.KB.Mode = 4;
                    Global.KB.SetMode();
                    break;
                case Features.ZoneKBEffect.Dance:
                    Global.KB.Mode = 5;
                    Global.KB.SetMode();
                    break;
                case Features.ZoneKBEffect.Tempo:
                    Global.KB.Mode = 6;
                    Global.KB.SetMode();
                    break;
                case Features.ZoneKBEffect.blink:
                    Global.KB.Mode = 7;
                    Global.KB.SetMode();
                    break;
            }
        }

        /// <summary>
        /// Check if the model supports quick access to calculator.
        /// 確認FN+Minus(-) 可快速開啟小算盤。
        /// </summary>
        public Boolean IsSupportFnLockHotkey()
        {
            // Returns the shared Global flag. This class never sets it.
            return Global.IsSupportFnLockHotkey;
        }

        /// <summary>
        /// Check if the model supports power saving mode backlight control on the system.
        /// 檢查系統是否支援性能模式鍵盤背光控制。
        /// </summary>
        public Boolean IsSupportPowerSavingMode()
        {
            return Global.IsSupportPowerSavingMode;
        }

        /// <summary>
        /// Retrieve percentage of battery health.
        /// 取得電池健康度。
        /// </summary>
        public int GetBatteryHealthPercentage()
        {
            // Returns the value cached by Initial, which stays 0 until Initial has run.
            return BatteryHealth;
        }

        /// <summary>
        /// Check if the model supports Lightbar. 
        /// 檢查是否支援X58光條。
        /// </summary>
        public Boolean IsSupportLightBar()
        {
            return Features.IsSupportLightBar() ;
        }

        /// <summary>
        /// Check if Lightbar is enabled.
        /// 檢查X58光條是否有開啟。
        /// </summary>
        public Boolean IsLightBarEnabled()
        {
            return Features.GetX58LightBarStatus();
        }

        /// <summary>
        /// Set Lightbar effect.
        /// 設定X58光條模式。
        /// </summary>
        public void SetLightBarEffect(Features.LightBarEffectMode mode)
        {
            // Enum values and levels are sent as single bytes. An int above 255 keeps only its low
            // 8 bits, e.g. 256 becomes 0.
            Global.KB.X58LB.Set_Effect((byte)mode);
        }

        /// <summary>
        /// Set Lightbar brightness.
        /// 設定X58光條亮度。
        /// </summary>
        public void SetLightBarBrightness(int level)
        {
            Global.KB.X58LB.Set_Brightness((byte)level);
        }

        /// <summary>
        /// Set Lightbar color.
        /// 設定X58光條顏色。
        /// </summary>
        public void SetLightBarColor(Features.LightBarColor color)
        {
            Global.KB.X58LB.Set_Color((byte)color);
        }

        /// <summary>
        /// Set Lightbar speed.
        /// 設定X58光條速度。
        /// </summary>
        public void SetLightBarSpeed(int speed)
        {
            Global.KB.X58LB.Set_speed((byte)speed);
        }

        public string GetBIOSVersion()
        {
            return Features.GetBIOSVersion();
        }

        public string GetECVersion()
        {
            return Features.GetECVersion();
        }

        public string GetCurrentSituationalAndFanMode()
        {
          return Features.GetFanModeEx();
        }

        /// <summary>
        /// Check if the model supports NVIDIA Power (Max-Q/RTX-A-Optimus)
        /// 檢查是否支援輝達省電功能 (Max-Q/RTX-A-Optimus)
        /// </summary>
        public Boolean IsSupportNVPowerOff()
        {
            return Features.IsSupportNVPowerOff();

        }

        /// <summary>
        /// Enable or disable NVIDIA Power (Max-Q/RTX-A-Optimus) and turn off NVIDIA latent device.
        /// 開啟或關閉輝達省電功能 (Max-Q/RTX-A-Optimus) 及關閉輝達潛在裝置。
        /// </summary>
        public void SetNVIDIAPower(bool isOn)
        {
            Features.NVPCF_DisableEnable(isOn);
        }
    }
}
