/*
 * Drives the RGB lighting of graphics-card, motherboard and memory devices through three device
 * wrappers and two effect calculators: a simple one for whole-system effects and a space one for
 * grid layouts. Init stops both calculators, reinitializes them and the devices, and rebuilds the
 * list of lit devices. On its first pass it also reads the saved configuration in InitConfig,
 * which shows a global effect, maps space-light layouts onto a grid for SetSpaceCalc, or turns the
 * lights off. Init and Uninit share lockobject and the IsInited flag, and power events run them on
 * background tasks. CPU or GPU temperature updates feed the status-display effect, and LEDFPS is
 * written into each easy- or space-calculator effect parameter before it is sent.
 */
using Castle.Core.Logging;
using evreNia.Contracts;
using evreNia.Contracts.LCD;
using evreNia.Contracts.LED;
using evreNia.Contracts.LED.nordeTiaLEDDevices;
using evreNia.MBoard.WinRing0;
using evreNia.NVAPI.CSharp;
using torveNex;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LED;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Topshelf;

namespace dravoLia.Lite.Service.LED
{
    /// <summary>
    /// One instance owns the three device wrappers created in its constructor. Every public entry
    /// point reaches hardware through those wrappers, the static calculator APIs or LEDApi.
    /// </summary>
    public class LEDAPIService : ILEDAPIService
    {
        /// <summary>
        /// Set only at the end of the first full pass of Init and cleared by Uninit. While it is
        /// true, Init still restarts the calculators and devices but skips enumerating cards,
        /// reading the configuration and applying the saved effect.
        /// </summary>
        private bool IsInited;
        private ILogger logger;
        private IConfigManager<NormalConfig> normalConfigManager;
        private IConfigManagerFactory configManagerFactory;
        /// <summary>
        /// The injected manager is replaced by InitConfig with a new one from the factory on every
        /// call, so later reads here, including InteGlobalLighting, use the most recently created
        /// instance.
        /// </summary>
        private IConfigManager<LiteRGBEffectConfig> globalLightingConfigManager;
        /// <summary>
        /// Stays null until InitConfig reaches the space-light branch, and is recreated each time
        /// that branch runs.
        /// </summary>
        private IConfigManager<SpaceLightConfig> SpaceLightConfigManager;

        private LogCallbackFun logCallbackFun;
        /// <summary>
        /// Filled by NvCard.EnumNvCard only on the first pass of Init, and emptied by Uninit.
        /// </summary>
        private List<NvCard> Cards;
        /// <summary>
        /// Rebuilt by every Init from GetDeviceInfos. SetLightingEffect looks devices up here by
        /// ID, and InitConfig matches space-light models against it. Uninit empties it without
        /// setting it to null.
        /// </summary>
        private List<evreNia_LEDCalc_LightingDeviceInfo> DeviceInfos;
        /// <summary>
        /// The three wrappers are created once in the constructor and kept for the life of the
        /// service; Init reinitializes them but never replaces them.
        /// </summary>
        private evreNia.Contracts.LED.nordeTiaMBoard nordeTiaMBoard;
        private evreNia.Contracts.LED.nordeTiaGCard nordeTiaGCard;
        private evreNia.Contracts.LED.nordeTiaDRAM nordeTiaDRAM;


        /// <summary>
        /// Writes a message handed over as a StringBuilder to this service's logger at Info level.
        /// The constructor stores this method in logCallbackFun.
        /// </summary>
        private void _LogCallbackFun([In] StringBuilder msg)
        {
            logger.Info(msg.ToString());

        }
        /// <summary>
        /// Serializes Init and Uninit, which power events can start on separate thread-pool tasks
        /// at nearly the same time.
        /// </summary>
        object lockobject=new object();
        /// <summary>
        /// Overwritten from NormalConfig.IsLoadDRAM on the first Init. Whether DRAM is initialized
        /// is decided by reading the config directly on every Init.
        /// </summary>
        bool IsLoadDRAM = true;
        /// <summary>
        /// Effect frame rate written into effect parameters before they are sent; SetWriteFPS
        /// replaces the default of 40.
        /// </summary>
        int LEDFPS = 40;
        /// <summary>
        /// Only stores dependencies and creates the device wrappers; no hardware is touched until
        /// Init. Each cast expects LEDFactory to return the matching concrete type, and any other
        /// type throws InvalidCastException here.
        /// </summary>
        public LEDAPIService(ILoggerFactory loggerFactory, IConfigManager<NormalConfig> normalConfigManager, IConfigManager<LiteRGBEffectConfig> globalLightingConfigManager, IConfigManagerFactory configManagerFactory)
        {
            logCallbackFun = _LogCallbackFun;
            this.globalLightingConfigManager = globalLightingConfigManager;
            this.configManagerFactory = configManagerFactory;
            this.normalConfigManager = normalConfigManager;
            logger = loggerFactory.Create(GetType());

            nordeTiaGCard = (evreNia.Contracts.LED.nordeTiaGCard)LEDFactory.CreateLEDDevice(nordeTiaLEDDeviceType.GCard);
            nordeTiaDRAM = (evreNia.Contracts.LED.nordeTiaDRAM)LEDFactory.CreateLEDDevice(nordeTiaLEDDeviceType.DRAM);
            nordeTiaMBoard = (evreNia.Contracts.LED.nordeTiaMBoard)LEDFactory.CreateLEDDevice(nordeTiaLEDDeviceType.MBoard);



        }
        /// <summary>
        /// MinTemp and MaxTemp form the range sent with every status update. Temp keeps the last
        /// rounded reading so that SetStatusDisplayEffects can resend it when only the range
        /// changes.
        /// </summary>
        int MinTemp = 40;
        int MaxTemp = 75;
        int Temp = 40;
        /// <summary>
        /// Selects the temperature source for the status effect. When true, only CPU updates are
        /// forwarded; when false, only GPU updates are.
        /// </summary>
        bool IsCheckedCPU;
        /// <summary>
        /// Forwards the CPU core temperature to the simple calculator only when the CPU is the
        /// selected source. Otherwise the call does nothing.
        /// </summary>
        public void SetCPULoadInfoObservable(CPULoadInfo p)
        {
            //和状态灯效相关
            if (IsCheckedCPU)
            {
                // Math.Round with no mode rounds halves to even, so 62.5 becomes 62 and 63.5
                // becomes 64 before the cast to int.
                var temp = Math.Round(p.CoreTemp, 0);
                var m_nordeTiaEasyCalc_StateRealityData = new nordeTiaEasyCalc_StateRealityData(true);
                // Temp and the value sent are assigned in one expression, so the cached reading
                // always equals the last reading pushed.
                Temp = m_nordeTiaEasyCalc_StateRealityData.temperature_Reality = (int)temp;
                m_nordeTiaEasyCalc_StateRealityData.temperature_Max = MaxTemp;
                m_nordeTiaEasyCalc_StateRealityData.temperature_Min = MinTemp;
                nordeTiaEasyCalc_API.nordeTiaEasyCalc_Set_StateReality(m_nordeTiaEasyCalc_StateRealityData);
            }

        }

        /// <summary>
        /// Mirrors the CPU path for the GPU. Only the first entry of the sequence is used, an empty
        /// sequence sends nothing, and a null sequence makes FirstOrDefault throw.
        /// </summary>
        public void SetGPULoadInfoObservable(IEnumerable<GPULoadInfo> p)
        {
            if (!IsCheckedCPU)
            {
                var info = p.FirstOrDefault();
                if (info != null)
                {
                    var temp = Math.Round(info.CoreTemp, 0);
                    var m_nordeTiaEasyCalc_StateRealityData = new nordeTiaEasyCalc_StateRealityData(true);
                    Temp = m_nordeTiaEasyCalc_StateRealityData.temperature_Reality = (int)temp;
                    m_nordeTiaEasyCalc_StateRealityData.temperature_Max = MaxTemp;
                    m_nordeTiaEasyCalc_StateRealityData.temperature_Min = MinTemp;
                    nordeTiaEasyCalc_API.nordeTiaEasyCalc_Set_StateReality(m_nordeTiaEasyCalc_StateRealityData);
                }
            }

        }

        /// <summary>
        /// Can run repeatedly, for example after resume. It always restarts the calculators and
        /// devices, but only the first pass after construction or Uninit reads the configuration.
        /// It returns OK on both success paths and NG only when an exception is caught.
        /// </summary>
        public evreNia_Result Init()
        {
            try
            {
                lock(lockobject)
                {
                    // Both calculators are stopped before they are initialized, with a 100 ms
                    // pause in between, so a repeated call begins from a stopped state.
                    nordeTiaSpaceCalcAPI.nordeTiaSpaceCalc_Stop();
                    nordeTiaEasyCalc_API.nordeTiaEasyCalc_Stop();
                    Thread.Sleep(100);
                    logger.Info("复杂计算器初始化");
                    nordeTiaSpaceCalcAPI.nordeTiaSpaceCalc_Init();
                    logger.Info("简易计算器初始化");
                    nordeTiaEasyCalc_API.nordeTiaEasyCalc_Init();
                    logger.Info("显卡设备初始化");
                    // Devices start in a fixed order: graphics card, then memory if enabled, then
                    // motherboard.
                    nordeTiaGCard.Init();
                    // The flag is read from the config on each call, so switching it off skips
                    // DRAM initialization on the next Init.
                    if (normalConfigManager.Config.IsLoadDRAM)
                    {
                        logger.Info("内存设备初始化");
                        nordeTiaDRAM.Init();
                    }
                    logger.Info("主板设备初始化");
                    nordeTiaMBoard.Init();
                    logger.Info("LED设备初始化完成");

                    // Removing the handler before adding it keeps exactly one subscription however
                    // often Init runs. Removing a handler that is not attached does nothing.
                    ConstConfig.EffectEvent-=ConstConfig_EffectEvent;
                    ConstConfig.EffectEvent+=ConstConfig_EffectEvent;

                    Thread.Sleep(100);
                    // Rebuilt on every call, including already-initialized ones, so device indexes
                    // follow the wrappers' current lists.
                    DeviceInfos = GetDeviceInfos();
                    Thread.Sleep(100);
                    logger.Info("LED计算器初始化");
                    if (!IsInited)
                    {
                        var status = evreNia_Result.OK;
                        IsLoadDRAM = normalConfigManager.Config.IsLoadDRAM;
                        logger.Info("LED初始化完成：" + status);
                        // A non-null WriteDataTimes is the condition, but the value applied is
                        // WriteSpeed cast to int.
                        if (normalConfigManager.Config.WriteDataTimes != null)
                        {
                            SetWriteFPS((int)normalConfigManager.Config.WriteSpeed);
                        }
                        Cards = NvCard.EnumNvCard();

                        for (int i = 0; i < DeviceInfos.Count(); i++)
                        {
                            logger.Info($"设备{i}：" + DeviceInfos[i].ToString());
                        }
                        // InitConfig catches and logs its own exceptions, so a configuration
                        // failure still leaves IsInited true and Init returning OK.
                        InitConfig();
                        logger.Info("返回结果：" + status);
                        IsInited = true;
                        return status;
                    }
                    logger.Info("LED计算器已经初始化完成");
                    return evreNia_Result.OK;
                }

            }
            catch (Exception ex)
            {
                // The exception text goes to the log, and the caller only sees NG.
                logger.Error($"LED初始化异常");
                logger.Error(ex.ToString());
            }
            return evreNia_Result.NG;
        }

        /// <summary>
        /// Stops both calculators without taking lockobject or changing IsInited or the device
        /// lists. A later Init restarts the calculators anyway.
        /// </summary>
        public void StopLEDService()
        {
            nordeTiaSpaceCalcAPI.nordeTiaSpaceCalc_Stop();
            nordeTiaEasyCalc_API.nordeTiaEasyCalc_Stop();

        }

        /// <summary>
        /// Resume and suspend hand the work to thread-pool tasks so the event handler returns at
        /// once, and their results are discarded. lockobject orders the two if they overlap. Other
        /// power codes are only logged.
        /// </summary>
        public void PowerChanged(PowerEventCode e)
        {
            logger.Info("系统电源事件:" + e.ToString());
            if (e==PowerEventCode.ResumeAutomatic)
            {
                logger.Info("系统唤醒,重新初始化灯效");
                Task.Run(()=> 
                {
                    Init();
                });
            }                
            else if(e==PowerEventCode.Suspend)
            {

                logger.Info("系统休眠,LED计算器准备卸载");
                Task.Run(() => 
                {
                    Uninit();
                });
            }

        }

        /// <summary>
        /// Only forgets state: it empties the card and device lists and clears IsInited, so the
        /// next Init runs the full first-time path again. It does not stop the calculators or
        /// devices. Both branches return OK, and NG appears only on an exception.
        /// </summary>
        public evreNia_Result Uninit()
        {
            try
            {
                lock(lockobject)
                {

                    logger.Info("LED计算器卸载");
                    if (IsInited)
                    {
                        // The null-conditional calls cover an Init that threw before these lists
                        // were assigned.
                        Cards?.Clear();
                        DeviceInfos?.Clear();
                        IsInited = false;
                        logger.Info("LED卸载成功");
                        return evreNia_Result.OK;
                    }
                    else
                    {
                        logger.Info("LED未初始化");
                        return evreNia_Result.OK;
                    }
                }

            }
            catch (Exception ex)
            {

                logger.Error($"LED卸载异常");
                logger.Error(ex.ToString());
            }
            return evreNia_Result.NG;
        }
        /// <summary>
        /// Lists only devices that report at least one LED. DeviceIndex is the position in the
        /// wrapper's own DeviceList, counting skipped entries too, so it indexes straight back into
        /// that list. For example, cards with 0 and 8 LEDs yield one entry with DeviceIndex 1. On
        /// an exception the entries gathered so far are returned.
        /// </summary>
        public List<evreNia_LEDCalc_LightingDeviceInfo> GetDeviceInfos()
        {
            logger.Info("请求获取设备列表");
            List<evreNia_LEDCalc_LightingDeviceInfo> devices = new List<evreNia_LEDCalc_LightingDeviceInfo>();
            try
            {
                var gcards = nordeTiaGCard.DeviceList;
                int dindex = 0;
                logger.Info("显卡个数：" + gcards.Length);
                if (gcards != null && gcards.Length != 0)
                {
                    foreach (var gcard in gcards)
                    {
                        if (gcard.DeviceLEDCount > 0)
                        {
                            evreNia_LEDCalc_LightingDeviceInfo device = new evreNia_LEDCalc_LightingDeviceInfo();
                            device.DeviceType = evreNia_DeviceType.GCard;
                            device.DeviceIndex = dindex;
                            // Only graphics cards get a LightingVersion. It is set to
                            // Lighting_ADDRESS when Check_AD accepts the card and is otherwise
                            // left at its default.
                            if (nordeTiaGCard.Check_AD(gcard))
                            {
                                device.LightingVersion = evreNia_LightingVersion.Lighting_ADDRESS;
                            }
                            device.ID = gcard.DeviceID;
                            // Names are trimmed here, while IDs are copied unchanged because later
                            // lookups compare them directly.
                            device.Name = gcard.DeviceName.Trim();
                            devices.Add(device);
                        }
                        dindex++;
                    }
                }

                var mboards = nordeTiaMBoard.DeviceList;
                dindex = 0;
                logger.Info("主板个数：" + mboards.Length);
                if (mboards != null && mboards.Length != 0)
                {

                    foreach (var m in mboards)
                    {
                        var mboard = m;
                        // Motherboards are judged by the total LED count in DeviceLEDInfo rather
                        // than by a DeviceLEDCount field.
                        if (mboard.DeviceLEDInfo.All_LEDCount > 0)
                        {
                            evreNia_LEDCalc_LightingDeviceInfo device = new evreNia_LEDCalc_LightingDeviceInfo();
                            device.DeviceType = evreNia_DeviceType.MBoard;
                            device.DeviceIndex = dindex;
                            device.ID = mboard.DeviceID;
                            device.Name = mboard.DeviceName.Trim();
                            devices.Add(device);
                        }
                        dindex++;
                    }
                }

                var drams = nordeTiaDRAM.DeviceList;
                // The DRAM list is checked for null before its count is logged, so a missing list
                // adds no entries and no count line.
                if (drams != null)
                {
                    logger.Info("内存个数：" + drams.Length);
                    dindex = 0;
                    if (drams != null && drams.Length != 0)
                    {
                        foreach (var dram in drams)
                        {
                            if (dram.DeviceLEDCount > 0)
                            {
                                evreNia_LEDCalc_LightingDeviceInfo device = new evreNia_LEDCalc_LightingDeviceInfo();
                                device.DeviceType = evreNia_DeviceType.DRAM;
                                device.DeviceIndex = dindex;
                                device.ID = dram.DeviceID;
                                device.Name = dram.DeviceName.Trim();
                                devices.Add(device);
                            }
                            dindex++;
                        }
                    }
                }

                logger.Info("返回结果：" + evreNia_Result.OK);


            }

            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
            logger.Info("获取LED设备个数为：" + devices.Count);
            return devices;
        }


        /// <summary>
        /// Finds the device by exact ID in DeviceInfos and forwards the parameter to the matching
        /// wrapper. The caller's FPS is always replaced by LEDFPS. If no ID matches, the switch
        /// runs on the fresh info created below. If DeviceInfos is null the exception is caught and
        /// NG is returned.
        /// </summary>
        public evreNia_Result SetLightingEffect(string ID, nordeTiaEasyCalc_LEDParameter lightingParam)
        {
            evreNia_Result rst = evreNia_Result.NG;
            try
            {
                lightingParam.FPS = LEDFPS;
                logger.Info("设置单设备灯光," + lightingParam.ToString());

                var status = false;
                evreNia_LEDCalc_LightingDeviceInfo device = new evreNia_LEDCalc_LightingDeviceInfo();
                foreach (var d in DeviceInfos)
                {
                    if (d.ID == ID)
                    {
                        device = d;
                        break;
                    }
                }

                switch (device.DeviceType)
                {
                    case evreNia_DeviceType.GCard:
                        {
                            // DeviceListCount is checked again because the wrapper's list may have
                            // changed since DeviceInfos was built. An index past the end leaves
                            // status false and returns NG.
                            if (device.DeviceIndex < nordeTiaGCard.DeviceListCount)
                            {

                                status = nordeTiaGCard.Set_DeviceCalc_Effects(nordeTiaGCard.DeviceList[device.DeviceIndex], lightingParam);

                            }
                        }
                        break;
                    case evreNia_DeviceType.MBoard:
                        {
                            if (device.DeviceIndex < nordeTiaMBoard.DeviceListCount)
                            {
                                status = nordeTiaMBoard.Set_DeviceCalc_Effects(nordeTiaMBoard.DeviceList[device.DeviceIndex], lightingParam);

                            }
                        }
                        break;
                    case evreNia_DeviceType.DRAM:
                        {
                            if (device.DeviceIndex < nordeTiaDRAM.DeviceListCount && nordeTiaDRAM.DeviceList != null)
                            {
                                status = nordeTiaDRAM.Set_DeviceCalc_Effects(nordeTiaDRAM.DeviceList[device.DeviceIndex], lightingParam);
                            }
                        }
                        break;

                }
                // OK means only that the wrapper accepted the effect for the one matched device.
                rst = status ? evreNia_Result.OK : evreNia_Result.NG;
                logger.Info("返回结果：" + rst.ToString());
                return rst;

            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
            return rst;
        }

        /// <summary>
        /// Moves every device of all three wrappers into simple-calculator mode and then sends the
        /// parameter to the calculator once. The return value reflects only that final call. A null
        /// graphics-card or motherboard list throws, is logged and gives NG.
        /// </summary>
        public evreNia_Result SetAtmosSyncLightingEffect(nordeTiaEasyCalc_LEDParameter lightingParam)
        {
            lightingParam.FPS = LEDFPS;
            logger.Info("设置灯光同步," + lightingParam.ToString());

            try
            {

                for (int i = 0; i < nordeTiaGCard.DeviceList.Length; i++)
                {
                    nordeTiaGCard.Set_EasyCalc_Effects(nordeTiaGCard.DeviceList[i]);
                }
                for (int i = 0; i < nordeTiaMBoard.DeviceList.Length; i++)
                {
                    nordeTiaMBoard.Set_EasyCalc_Effects(nordeTiaMBoard.DeviceList[i]);
                }

                if (nordeTiaDRAM.DeviceList != null)
                {
                    // DRAM is the only list checked for null, so when it is missing the memory
                    // sticks are left out of the sync.
                    for (int i = 0; i < nordeTiaDRAM.DeviceList.Length; i++)
                    {
                        nordeTiaDRAM.Set_EasyCalc_Effects(nordeTiaDRAM.DeviceList[i]);
                    }
                }

                // Device registration has to come before this call so that the calculator's output
                // reaches every device registered above.
                var result = nordeTiaEasyCalc_API.nordeTiaEasyCalc_Calc_Effects(lightingParam);
                logger.Info("返回结果：" + result.ToString());

                return result ? evreNia_Result.OK : evreNia_Result.NG;

            }

            catch (Exception e)
            {
                logger.Error(e.ToString());
                return evreNia_Result.NG;
            }
        }

        /// <summary>
        /// These three members skip the wrappers and logging and forward straight to LEDApi,
        /// wrapping the ID in a new StringBuilder. Exceptions from them reach the caller.
        /// </summary>
        public evreNia_Result SetLightingEffect(string id, evreNia_LEDCalc_LightingParam lightingParam) => LEDApi.evreNia_LEDCalc_SetLightingEffect(new StringBuilder(id), lightingParam);
        public evreNia_Result SetAtmosSyncLightingEffect(evreNia_LEDCalc_AtmosSyncLightingParam lightingParam) => LEDApi.evreNia_LEDCalc_SetAtmosSyncLightingEffect(lightingParam);
        public bool CanRazerConnect() => LEDApi.evreNia_LEDCalc_CanRazerConnect();

        /// <summary>
        /// Forwards to LEDApi and passes its result through unchanged. Only an exception is turned
        /// into NG.
        /// </summary>
        public evreNia_Result SetLedBarColor(string id, uint pinIndex, ColorRGB color)
        {
            logger.Info($"设置设备LED灯条颜色,ID:{id}、" +
              $"pinIndex:{pinIndex}、" +
              $"color:R{color.R},G:{color.G},B:{color.B}"
          );

            try
            {
                var result = LEDApi.evreNia_LEDCalc_SetLedBarColor(new StringBuilder(id), pinIndex, color);
                logger.Info("返回结果：" + result.ToString());
                return result;
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
                return evreNia_Result.NG;
            }
        }



        /// <summary>
        /// Same pattern as SetLedBarColor. The two correction values travel as char, and pinIndex
        /// is passed on but not logged.
        /// </summary>
        public evreNia_Result CorrectLedBar(string id, uint pinIndex, char redRealColor, char GreenRealColor)
        {
            logger.Info($"矫正LED灯条,ID:{id}、" +
               $"redRealColor:{redRealColor}、" +
               $"GreenRealColor:{GreenRealColor}"
           );


            try
            {
                var result = LEDApi.evreNia_LEDCalc_CorrectLedBar(new StringBuilder(id), pinIndex, redRealColor, GreenRealColor);
                logger.Info("返回结果：" + result.ToString());
                return result;
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
                return evreNia_Result.NG;
            }
        }

        //此接口不用实现
        public evreNia_LEDLayout GetLEDLayout(string id)
        {
            // Ignores id and returns a default-constructed layout.
            return new evreNia_LEDLayout();
        }

        //扎瓦炉堆设置
        public evreNia_Result SetZaWaLuDuoSetting(string id, ColorRGB color, uint bri, uint fanBladeCount, int dir, uint speed)
        {
            // Searches only graphics cards. The first card whose DeviceID equals id exactly gets
            // the colour converted to RGB, and the wrapper's bool result becomes OK or NG. No
            // match or an empty list returns NG.
            try
            {
                var result = evreNia_Result.NG;
                logger.Info($"ZaWaLuDuo,ID:{id}、" +
           $"color:R{color.R},G:{color.G},B:{color.B}" + $"bri:{bri} fanBladeCount:{fanBladeCount} dir:{dir} speed:{speed}"
       );

                if (nordeTiaGCard.DeviceList != null && nordeTiaGCard.DeviceList.Length != 0)
                {
                    foreach (var device in nordeTiaGCard.DeviceList)
                    {
                        if (device.DeviceID == id)
                        {
                            var rgb = new RGB()
                            {
                                r = color.R,
                                g = color.G,
                                b = color.B
                            };
                            return nordeTiaGCard.Set_ZaWaLuDuo(device, rgb, bri, fanBladeCount, dir, speed) ? evreNia_Result.OK : evreNia_Result.NG;
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
                return evreNia_Result.NG;
            }

        }

        public void SetWriteDataTime(evreNia_DeviceType deviceType, uint _time)
        {

            try
            {
                logger.Info(string.Format("设置设备 {0} 写入速度为 {1} ms", deviceType, _time));
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }

        }

        /// <summary>
        /// The same number becomes LEDFPS for later effect parameters and is pushed to the memory,
        /// graphics-card and motherboard APIs and to both calculators. LEDFPS changes first, so if
        /// one API throws, the remaining ones keep their old rate. The space calculator takes a
        /// uint, so a negative value wraps to a large number.
        /// </summary>
        public void SetWriteFPS(int _time)
        {

            try
            {

                logger.Info(string.Format("设置设备写入速度为 {0} ms", _time));
                LEDFPS = _time;
                nordeTiaDRAM_API.nordeTiaDRAM_Set_FPS(_time);
                nordeTiaGCard_API.nordeTiaGCard_Set_FPS(_time);
                nordeTiaMBoard_API.nordeTiaMBoard_Set_FPS(_time);
                nordeTiaEasyCalc_API.nordeTiaEasyCalc_Set_FPS(_time);
                nordeTiaSpaceCalcAPI.nordeTiaSpaceCalc_Set_FPS((uint)_time);


            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }

        }

        /// <summary>
        /// Applies the saved lighting in one of three ways. If RGBSystemSwitch is off, every device
        /// gets the NONE effect. If it is on, SpaceLight mode builds per-device point lists for
        /// SetSpaceCalc, and any other mode sends the checked global effect. Any exception is
        /// logged and leaves whatever was applied before it.
        /// </summary>
        private void InitConfig()
        {
            try
            {
                logger.Info("初始化配置文件");
                // A new manager is created on each call and replaces the field, so settings
                // written since the last call are read here.
                globalLightingConfigManager = configManagerFactory.CreateConfigManager<LiteRGBEffectConfig>(SpecialPath.GetConfigPath<LiteRGBEffectConfig>(""));
                // The graphics-card performance mode is set before RGBSystemSwitch is checked, so
                // it applies even when lighting is switched off.
                if (globalLightingConfigManager.Config.GCardRGBControlSwitch)
                    SetPerformanceMode(nordeTiaLEDPerformanceMode.Auto);
                else
                    SetPerformanceMode(nordeTiaLEDPerformanceMode.Default);
                if (globalLightingConfigManager.Config.RGBSystemSwitch)//有配置
                {
                    var DeviceInfoList = DeviceInfos;
                    // With no lit devices the method returns before any effect is sent, keeping
                    // only the performance mode just set. A null DeviceInfos throws here and is
                    // logged.
                    if (DeviceInfoList.Count == 0) return;
                    if (globalLightingConfigManager.Config.RGBSystemMode == RGBSystemMode.SpaceLight)
                    {
                        logger.Info("初始化空间灯控配置文件");
                        SpaceLightConfigManager = configManagerFactory.CreateConfigManager<SpaceLightConfig>(SpecialPath.GetConfigPath<SpaceLightConfig>(""));
                        // Brightness stored as 0–255 becomes a 0–1 float: 255 gives 1.0 and 128
                        // gives about 0.502.
                        float Bri = (float)SpaceLightConfigManager.Config.Bri / 255;
                        int Speed = SpaceLightConfigManager.Config.Speed;
                        int Sensitivity = SpaceLightConfigManager.Config.Sensitivity;
                        evreNia.Contracts.LCD.Color p_Color = SpaceLightConfigManager.Config.Color;
                        nordeTiaSpaceCalc_LEDType LEDType = SpaceLightConfigManager.Config.SelectEffect;
                        var SpaceLightModels = SpaceLightConfigManager.Config.SpaceLightModels;
                        // Without any models no space effect is sent, and devices keep their
                        // previous effect.
                        if (SpaceLightModels == null || SpaceLightModels.Count == 0)
                            return;
                        // The bounding box is computed over all models, joined or not, so an
                        // unjoined model can still move the grid origin. If no coordinate is
                        // inside the grid it is null, and the first use of minRect.X throws.
                        MinRect minRect = GetMinRect(SpaceLightModels);
                        List<nordeTiaSpaceCalc_LEDDataParameter> list = new List<nordeTiaSpaceCalc_LEDDataParameter>();
                        foreach (var item in SpaceLightModels)
                        {
                            // A model contributes only if it is joined and at least one lit
                            // device's ID occurs inside its Id. The match uses Contains, so the
                            // model Id may carry extra text around the device ID.
                            if (item.IsJoin)
                            {
                                var deviceInfos = DeviceInfoList.Where(e =>
                                {
                                    return item.Id.Contains(e.ID);
                                }).ToList();
                                if (deviceInfos.Count > 0)
                                {
                                    var deviceInfo = deviceInfos.FirstOrDefault();
                                    nordeTiaSpaceCalc_LEDDataParameter nordeTiaSpaceCalc_LEDData = new nordeTiaSpaceCalc_LEDDataParameter();
                                    nordeTiaSpaceCalc_LEDData.DeviceId = item.Id;
                                    nordeTiaSpaceCalc_LEDData.DeviceType = item.DeviceType;
                                    nordeTiaSpaceCalc_LEDData.Index = item.Index;
                                    nordeTiaSpaceCalc_LEDData.PointList = new nordeTiaSpaceCalc_PointList();
                                    // Length takes the model's LED count, or 100 when that is 0.
                                    // The Points array always has 100 slots, so at most 100
                                    // coordinates are kept.
                                    if (item.LEDCount != 0)
                                        nordeTiaSpaceCalc_LEDData.PointList.Length = item.LEDCount;
                                    else
                                        nordeTiaSpaceCalc_LEDData.PointList.Length = 100;
                                    nordeTiaSpaceCalc_LEDData.PointList.Points = new nordeTiaSpaceCalc_Point[100];

                                    // LEDSort 0 lays a coordinate's LEDs along a row, 1 down a
                                    // column, and 3 takes one point per coordinate. Any other
                                    // value adds the entry with an empty point array.
                                    switch (item.LEDSort)
                                    {
                                        case 0:
                                            {
                                                int index = 0;
                                                foreach (var c in item.CoordinateDatas)
                                                {
                                                    for (int i = 0; i < c.LEDCount; i++)
                                                    {
                                                        // Points outside 0–100 are skipped, but index still
                                                        // advances, so each LED keeps its own slot. For
                                                        // example, StartCol 10, StartRow 20, three LEDs and
                                                        // a rect origin of (10, 70) give (0, 10), (1, 10)
                                                        // and (2, 10).
                                                        if (c.StartCol + i >= 0 && c.StartCol + i <= 100 && c.StartRow >= 0 && c.StartRow <= 100 && index < nordeTiaSpaceCalc_LEDData.PointList.Points.Length)
                                                        {
                                                            var pont = new nordeTiaSpaceCalc_Point()
                                                            {
                                                                X = (int)c.StartCol + i - minRect.X,
                                                                Y = 100 - (int)c.StartRow - minRect.Y
                                                            };
                                                            nordeTiaSpaceCalc_LEDData.PointList.Points[index] = pont;
                                                        }
                                                        index++;
                                                    }
                                                }
                                            }
                                            break;
                                        case 1:
                                            {
                                                int index = 0;
                                                foreach (var c in item.CoordinateDatas)
                                                {
                                                    for (int i = 0; i < c.LEDCount; i++)
                                                    {
                                                        // In a column, Y falls by one per LED because rows
                                                        // are flipped with 100 minus the row. StartRow 20
                                                        // gives Y 80, 79 and 78 before the rect origin is
                                                        // subtracted.
                                                        if (c.StartCol >= 0 && c.StartCol <= 100 && c.StartRow + i >= 0 && c.StartRow + i <= 100 && index < nordeTiaSpaceCalc_LEDData.PointList.Points.Length)
                                                        {
                                                            var pont = new nordeTiaSpaceCalc_Point()
                                                            {
                                                                X = (int)(c.StartCol - minRect.X),
                                                                Y = 100 - (int)c.StartRow - i - minRect.Y
                                                            };
                                                            nordeTiaSpaceCalc_LEDData.PointList.Points[index] = pont;
                                                        }
                                                        index++;
                                                    }
                                                }
                                            }
                                            break;
                                        case 3:
                                            {
                                                int index = 0;
                                                foreach (var c in item.CoordinateDatas)
                                                {
                                                    // Here index advances only for accepted coordinates,
                                                    // so rejected ones leave no gap in the point array.
                                                    if (c.StartCol >= 0 && c.StartCol <= 100 && 100 - c.StartRow >= 0 && 100 - c.StartRow <= 100)
                                                    {
                                                        var pont = new nordeTiaSpaceCalc_Point()
                                                        {
                                                            X = (int)(c.StartCol - minRect.X),
                                                            Y = 100 - (int)c.StartRow - minRect.Y
                                                        };
                                                        nordeTiaSpaceCalc_LEDData.PointList.Points[index] = pont;
                                                        index++;
                                                    }
                                                }
                                            }
                                            break;
                                    }
                                    list.Add(nordeTiaSpaceCalc_LEDData);
                                }
                            }
                        }
                        // An effect is sent only if at least one model was matched to a device.
                        if (list.Count > 0)
                        {
                            var spacelightparam = new nordeTiaSpaceCalc_LEDParameter();
                            // The grid sent is at least 20 wide and 11 high. A 5-by-30 bounding
                            // box is sent as 20 by 30, and larger sizes pass through unchanged.
                            if (minRect.Width < 20)
                                minRect.Width = 20;
                            if (minRect.Height < 11)
                                minRect.Height = 11;

                            spacelightparam.X_length = minRect.Width;
                            spacelightparam.Y_length = minRect.Height;
                            spacelightparam.LEDType = LEDType;//复杂计算是空间灯控防止和简单计算的冲突
                            spacelightparam.Color = new RGB() { r = p_Color.R, g = p_Color.G, b = p_Color.B };
                            spacelightparam.Brightness = Bri;
                            spacelightparam.Speed = Speed;
                            // Space effects built here always use direction 0, and speed,
                            // sensitivity, colour and effect type come from the space-light
                            // config.
                            spacelightparam.Direction = 0;
                            spacelightparam.Sensitivity = Sensitivity;
                            spacelightparam.FPS = LEDFPS;
                            SetSpaceCalc(list, spacelightparam);
                        }
                    }
                    else//全局
                    {
                        if (globalLightingConfigManager.IsDefaultConfig)
                        {
                            logger.Info("全局灯效配置是默认配置");
                        }
                        // The parameters are looked up by the checked effect. If no entry exists
                        // the lookup throws, and the catch below logs it, so no global effect is
                        // sent.
                        LiterGBEffectParam param = globalLightingConfigManager.Config.EffectParam[globalLightingConfigManager.Config.CheckedEffect];
                        // Only brightness, speed, direction, colour and effect type come from the
                        // config; LED count 100 and sensitivity 10 are fixed.
                        var lightingParam = new nordeTiaEasyCalc_LEDParameter()
                        {
                            Brightness = (float)param.Bri / 255,
                            Speed = param.Speed,
                            Direction = param.Dir,
                            LEDType = globalLightingConfigManager.Config.CheckedEffect,
                            LEDCount = 100,
                            FPS = LEDFPS,
                            Sensitivity = 10,
                            Color = new RGB() { r = param.Color.r, g = param.Color.g, b = param.Color.b }
                        };

                        logger.Info("设置配置到全局灯效里面去");
                        Thread.Sleep(100);
                        // The source and range are stored before the effect is sent, so
                        // temperature updates arriving meanwhile already use the new settings.
                        IsCheckedCPU = globalLightingConfigManager.Config.Effect_State_Base == BaseStateTemp.CPU;
                        MinTemp = globalLightingConfigManager.Config.Effect_State_Low;
                        MaxTemp = globalLightingConfigManager.Config.Effect_State_High;

                        SetAtmosSyncLightingEffect(lightingParam);
                        // For the status effect the range and the cached Temp are also sent, so
                        // the lights show a value before the next temperature update.
                        if (lightingParam.LEDType == nordeTiaEasyCalc_LEDType.STATUS_DISPLAY)
                        {
                            SetStatusDisplayEffects(IsCheckedCPU, MinTemp, MaxTemp);
                        }
                    }
                }
                else
                {
                    // Switching off sends the NONE effect through the same sync path, which puts
                    // every device into simple-calculator mode.
                    var lightingParam = new nordeTiaEasyCalc_LEDParameter()
                    {
                        Brightness = 1,
                        Speed = 5,
                        Direction = 0,
                        LEDType = nordeTiaEasyCalc_LEDType.NONE,
                        LEDCount = 100,
                        FPS = LEDFPS,
                        Sensitivity = 10
                    };
                    logger.Info("关闭灯光");
                    Thread.Sleep(100);
                    SetAtmosSyncLightingEffect(lightingParam);
                }
            }
            catch (Exception e)
            {
                logger.Error("初始化LED异常");
                logger.Error(e.ToString());
            }
        }
        //获取矩阵
        private MinRect GetMinRect(List<SpaceLightModel> SpaceLightModels)
        {
            List<nordeTiaSpaceCalc_Point> points = new List<nordeTiaSpaceCalc_Point>();
            foreach (var item in SpaceLightModels)
            {
                switch (item.LEDSort)
                {
                    case 0:
                        {
                            foreach (var c in item.CoordinateDatas)
                            {
                                for (int i = 0; i < c.LEDCount; i++)
                                {
                                    if (c.StartCol + i >= 0 && c.StartCol + i <= 100 && 100 - c.StartRow >= 0 && 100 - c.StartRow <= 100)
                                    {
                                        var pont = new nordeTiaSpaceCalc_Point()
                                        {
                                            X = (int)c.StartCol + i,
                                            Y = 100 - (int)c.StartRow
                                        };
                                        points.Add(pont);
                                    }
                                }
                            }
                        }
                        break;
                    case 1:
                        {
                            foreach (var c in item.CoordinateDatas)
                            {
                                for (int i = 0; i < c.LEDCount; i++)
                                {
                                    if (c.StartCol >= 0 && c.StartCol <= 100 && 100 - c.StartRow - i >= 0 && 100 - c.StartRow - i <= 100)
                                    {
                                        var pont = new nordeTiaSpaceCalc_Point()
                                        {
                                            X = (int)c.StartCol,
                                            Y = 100 - (int)c.StartRow - i
                                        };
                                        points.Add(pont);
                                    }
                                }
                            }
                        }
                        break;
                    case 3:
                        {

                            foreach (var c in item.CoordinateDatas)
                            {
                                if (c.StartCol >= 0 && c.StartCol <= 100 && 100 - c.StartRow >= 0 && 100 - c.StartRow <= 100)
                                {
                                    var pont = new nordeTiaSpaceCalc_Point()
                                    {
                                        X = (int)c.StartCol,
                                        Y = 100 - (int)c.StartRow
                                    };
                                    points.Add(pont);
                                }
                            }
                        }
                        break;
                }
            }
            if (points == null || points.Count == 0)
                return null;
            int xmin = 1;
            int ymin = 1;
            int xmax = 1;
            int ymax = 1;
            List<int> XList = new List<int>();
            List<int> YList = new List<int>();
            for (int i = 0; i < points.Count; i++)
            {
                var p = points[i];
                XList.Add(p.X);
                YList.Add(p.Y);
            }
            // Min and Max are only reached with at least one point, so they cannot throw on an
            // empty list here.
            xmin = XList.Min();
            xmax = XList.Max();
            ymin = YList.Min();
            ymax = YList.Max();
            MinRect rect = new MinRect();
            rect.Width = xmax - xmin + 1;
            rect.Height = ymax - ymin + 1;
            rect.X = xmin;
            rect.Y = ymin;
            return rect;
        }


        /// <summary>
        /// Each getter returns its wrapper's current DeviceList, or null when the wrapper itself is
        /// null.
        /// </summary>
        public nordeTiaGCard_Device[] GetiGameGCardSpaceCalc()
        {
            if (this.nordeTiaGCard != null)
                return nordeTiaGCard.DeviceList;
            return null;
        }

        public nordeTiaMBoard_Device[] GetiGameMBoardSpaceCalc()
        {
            if (this.nordeTiaMBoard != null)
                return nordeTiaMBoard.DeviceList;
            return null;
        }

        public nordeTiaDRAM_Device[] GetiGameDRAMSpaceCalc()
        {
            if (this.nordeTiaDRAM != null)
                return nordeTiaDRAM.DeviceList;
            return null;
        }


        /// <summary>
        /// Runs in a fixed order. First InteGlobalLighting sends the NONE effect to every device.
        /// Then each motherboard is switched to space mode with six empty point lists. Each
        /// parameter is then attached to its matching device and applied, and finally the space
        /// calculator receives the shared settings. The caller's FPS is always replaced by LEDFPS.
        /// </summary>
        public evreNia_Result SetSpaceCalc(List<nordeTiaSpaceCalc_LEDDataParameter> LEDDataParameters, nordeTiaSpaceCalc_LEDParameter SpaceCalcParam)
        {
            bool status = false;
            SpaceCalcParam.FPS = LEDFPS;//复杂计算器，灯效速度改为此值，软件设置不影响全局灯效或者单灯效交互
            logger.Info("设置空间灯控," + SpaceCalcParam.ToString());

            try
            {
                InteGlobalLighting();
                // Every motherboard connector is reset first, so connectors not named in this call
                // get no points from an earlier layout.
                if (nordeTiaMBoard.DeviceList.Length != 0)
                {
                    for (int i = 0; i < nordeTiaMBoard.DeviceList.Length; i++)
                    {
                        nordeTiaMBoard.DeviceList[i].DeviceLEDMode = nordeTiaLEDCalcMode.SpaceCalc;
                        nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_MBoard = new nordeTiaSpaceCalc_PointList();
                        nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_12V_1 = new nordeTiaSpaceCalc_PointList();
                        nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_12V_2 = new nordeTiaSpaceCalc_PointList();
                        nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_5V_1 = new nordeTiaSpaceCalc_PointList();
                        nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_5V_2 = new nordeTiaSpaceCalc_PointList();
                        nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_5V_3 = new nordeTiaSpaceCalc_PointList();
                    }
                }


                foreach (var d in LEDDataParameters)
                {

                    switch (d.DeviceType)
                    {
                        case evreNia_DeviceType.GCard:
                            {
                                // Graphics cards and memory match the ID exactly and take the
                                // whole point list. Motherboards, below, match by substring and
                                // take the list for one connector.
                                if (nordeTiaGCard.DeviceList.Length != 0)
                                {
                                    for (int i = 0; i < nordeTiaGCard.DeviceList.Length; i++)
                                    {
                                        if (nordeTiaGCard.DeviceList[i].DeviceID != d.DeviceId)
                                        {
                                            continue;
                                        }
                                        nordeTiaGCard.DeviceList[i].DevicePointList = d.PointList;

                                        nordeTiaGCard.Set_SpaceCalc_Effects(nordeTiaGCard.DeviceList[i]);
                                    }

                                }
                            }
                            break;
                        case evreNia_DeviceType.MBoard:
                            {
                                // 找出所有的主板
                                if (nordeTiaMBoard.DeviceList.Length != 0)
                                {
                                    for (int i = 0; i < nordeTiaMBoard.DeviceList.Length; i++)
                                    {
                                        // A motherboard can appear in several parameters, one per
                                        // connector. After each assignment the board is applied
                                        // again with all lists set so far. An Index outside 0–5
                                        // changes no list but still reapplies the board.
                                        if (d.DeviceId.Contains(nordeTiaMBoard.DeviceList[i].DeviceID))
                                        {

                                            switch (d.Index)
                                            {
                                                case 0:
                                                    nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_MBoard = d.PointList;
                                                    break;
                                                case 1:
                                                    nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_12V_1 = d.PointList;
                                                    break;
                                                case 2:
                                                    nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_12V_2 = d.PointList;
                                                    break;
                                                case 3:
                                                    nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_5V_1 = d.PointList;
                                                    break;
                                                case 4:
                                                    nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_5V_2 = d.PointList;
                                                    break;
                                                case 5:
                                                    nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_5V_3 = d.PointList;
                                                    break;
                                            }
                                            nordeTiaMBoard.Set_SpaceCalc_Effects(nordeTiaMBoard.DeviceList[i]);


                                        }
                                    }
                                }
                            }
                            break;
                        case evreNia_DeviceType.DRAM:
                            {
                                if (nordeTiaDRAM.DeviceList.Length != 0)
                                {
                                    for (int i = 0; i < nordeTiaDRAM.DeviceList.Length; i++)
                                    {
                                        if (nordeTiaDRAM.DeviceList[i].DeviceID != d.DeviceId)
                                        {
                                            continue;
                                        }

                                        nordeTiaDRAM.DeviceList[i].DevicePointList = d.PointList;
                                        nordeTiaDRAM.Set_SpaceCalc_Effects(nordeTiaDRAM.DeviceList[i]);

                                    }
                                    
                                }
                            }
                            break;
                    }
                }
                status = nordeTiaSpaceCalcAPI.nordeTiaSpaceCalc_Set_Effects(SpaceCalcParam);//用户自定义设置结构体传入展窗计算器
                // The result reflects only the calculator's final call; per-device applies are not
                // checked.
                return status ? evreNia_Result.OK : evreNia_Result.NG;

            }

            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
            if (status == false)
                return evreNia_Result.NG;
            else
                return evreNia_Result.OK;
        }


        /// <summary>
        /// Sends the NONE effect to every device through SetAtmosSyncLightingEffect, putting them
        /// all into simple-calculator mode with nothing shown.
        /// </summary>
        private void InteGlobalLighting()
        {

            if (globalLightingConfigManager.Config == null)
            {
                var globalLightingConfig = new LiteRGBEffectConfig();
            }
            else
            {
                var globalLightingConfig = globalLightingConfigManager.Config;
            }

            var lightingParam = new nordeTiaEasyCalc_LEDParameter()
            {
                Brightness = 1,
                Speed = 3,
                Direction = 0,
                LEDType = nordeTiaEasyCalc_LEDType.NONE,
                LEDCount = 100,
                FPS = LEDFPS,
                Sensitivity = 10
            };

            // An exception from this call is not caught here and reaches SetSpaceCalc's catch,
            // which then returns NG before any device has been set.
            SetAtmosSyncLightingEffect(lightingParam);


        }

        /// <summary>
        /// Stops only the space calculator and leaves device modes and point lists as they are. It
        /// returns OK unless the stop throws.
        /// </summary>
        public evreNia_Result StopSpaceCalc()
        {
            bool status = false;
            try
            {
                nordeTiaSpaceCalcAPI.nordeTiaSpaceCalc_Stop();
                return evreNia_Result.OK;

            }

            catch (Exception e)
            {
                logger.Error(e.ToString());
            }

            if (status == false)
                return evreNia_Result.NG;
            else
                return evreNia_Result.OK;
        }

        /// <summary>
        /// Attached by Init. It starts or stops the graphics-card API according to IsStart and
        /// ignores null arguments.
        /// </summary>
        private void ConstConfig_EffectEvent(object sender, EffectEventArgs e)
        {
            if (e!=null)
            {
                if (e.IsStart)
                {
                    nordeTiaGCard_API.nordeTiaGCard_Star();
                }
                else
                {

                    nordeTiaGCard_API.nordeTiaGCard_Stop();
                }
            }
       }

        /// <summary>
        /// Reapplies the saved lighting without reinitializing hardware or rebuilding DeviceInfos,
        /// so it relies on an earlier Init having filled that list.
        /// </summary>
        public void InitLightingEffect()
        {
            InitConfig();
        }

        /// <summary>
        /// Returns OK unless setting the mode throws, for example when the card list is null. That
        /// exception is logged and gives NG.
        /// </summary>
        public evreNia_Result StartPerformanceMode()
        {
            bool status = false;
            try
            {
                SetPerformanceMode(nordeTiaLEDPerformanceMode.Auto);
                return evreNia_Result.OK;
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }

            if (status == false)
                return evreNia_Result.NG;
            else
                return evreNia_Result.OK;
        }

        public evreNia_Result StopPerformanceMode()
        {
            bool status = false;
            try
            {
                SetPerformanceMode(nordeTiaLEDPerformanceMode.Default);
                return evreNia_Result.OK;
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
            }

            if (status == false)
                return evreNia_Result.NG;
            else
                return evreNia_Result.OK;
        }

        /// <summary>
        /// Applies the mode to every graphics card. A null card list makes the foreach throw, and
        /// the exception reaches the caller's catch.
        /// </summary>
        void SetPerformanceMode(nordeTiaLEDPerformanceMode nordeTiaLEDPerformanceMode)
        {
            logger.Info("设置显卡性能模式开启：" + (nordeTiaLEDPerformanceMode == nordeTiaLEDPerformanceMode.Auto).ToString());
            if (this.nordeTiaGCard != null)
            {
                var cards = nordeTiaGCard.DeviceList;
                foreach (var c in cards)
                {
                    nordeTiaGCard.Set_PerformanceMode(c, nordeTiaLEDPerformanceMode);
                }
            }
        }

        /// <summary>
        /// Starts the per-device LED test for SelectedIndex. Graphics cards and memory match the ID
        /// exactly, while motherboards match by substring and use Index to choose a fixed code for
        /// the second argument of Set_DeviceLEDTest. The result is OK if at least one device
        /// matched, even when a board's Index is outside 0–5.
        /// </summary>
        public evreNia_Result LEDBeta(evreNia_DeviceType DeviceType, string Id, int Index, int SelectedIndex)
        {
            bool status = false;
            try
            {
                switch (DeviceType)
                {
                    case evreNia_DeviceType.GCard:
                        {
                            if (nordeTiaGCard.DeviceList.Length != 0)
                            {
                                for (int i = 0; i < nordeTiaGCard.DeviceList.Length; i++)
                                {
                                    if (nordeTiaGCard.DeviceList[i].DeviceID != Id)
                                    {
                                        continue;
                                    }
                                    nordeTiaGCard.Set_DeviceLEDTest(nordeTiaGCard.DeviceList[i], SelectedIndex);
                                    status = true;
                                }
                            }
                        }
                        break;
                    case evreNia_DeviceType.MBoard:
                        {
                            // 找出所有的主板
                            if (nordeTiaMBoard.DeviceList.Length != 0)
                            {
                                for (int i = 0; i < nordeTiaMBoard.DeviceList.Length; i++)
                                {
                                    if (Id.Contains(nordeTiaMBoard.DeviceList[i].DeviceID))
                                    {

                                        switch (Index)
                                        {
                                            // Index maps to the codes 0, 121, 122, 51, 52 and 53
                                            // in order.
                                            case 0:
                                                nordeTiaMBoard.Set_DeviceLEDTest(nordeTiaMBoard.DeviceList[i], 0, SelectedIndex);
                                                break;
                                            case 1:
                                                nordeTiaMBoard.Set_DeviceLEDTest(nordeTiaMBoard.DeviceList[i], 121, SelectedIndex);
                                                break;
                                            case 2:
                                                nordeTiaMBoard.Set_DeviceLEDTest(nordeTiaMBoard.DeviceList[i], 122, SelectedIndex);
                                                break;
                                            case 3:
                                                nordeTiaMBoard.Set_DeviceLEDTest(nordeTiaMBoard.DeviceList[i], 51, SelectedIndex);
                                                break;
                                            case 4:
                                                nordeTiaMBoard.Set_DeviceLEDTest(nordeTiaMBoard.DeviceList[i], 52, SelectedIndex);
                                                break;
                                            case 5:
                                                nordeTiaMBoard.Set_DeviceLEDTest(nordeTiaMBoard.DeviceList[i], 53, SelectedIndex);
                                                break;
                                        }
                                        status = true;

                                    }
                                }
                            }
                        }
                        break;
                    case evreNia_DeviceType.DRAM:
                        {
                            if (nordeTiaDRAM.DeviceList.Length != 0)
                            {
                                for (int i = 0; i < nordeTiaDRAM.DeviceList.Length; i++)
                                {
                                    if (nordeTiaDRAM.DeviceList[i].DeviceID != Id)
                                    {
                                        continue;
                                    }
                                    nordeTiaDRAM.Set_DeviceLEDTest(nordeTiaDRAM.DeviceList[i], SelectedIndex);
                                    status = true;
                                }
                            }
                        }
                        break;
                }
                return status ? evreNia_Result.OK : evreNia_Result.NG;
            }

            catch (Exception e)
            {
                logger.Error(e.ToString());
            }
            if (status == false)
                return evreNia_Result.NG;
            else
                return evreNia_Result.OK;
        }

        /// <summary>
        /// The parameters share names with the fields, so this. is needed to store them. The double
        /// range is cast to int, which truncates toward zero: 74.9 becomes 74. The last cached Temp
        /// is resent with the new range, and the result is always OK.
        /// </summary>
        public evreNia_Result SetStatusDisplayEffects(bool IsCheckedCPU,double MinTemp,double MaxTemp)
        {
            logger.Info($"设置状态显示灯效");
            this.IsCheckedCPU = IsCheckedCPU;
            var m_nordeTiaEasyCalc_StateRealityData = new nordeTiaEasyCalc_StateRealityData(true);
            m_nordeTiaEasyCalc_StateRealityData.temperature_Reality =Temp;            
            this.MaxTemp = m_nordeTiaEasyCalc_StateRealityData.temperature_Max = (int)MaxTemp;
            this.MinTemp = m_nordeTiaEasyCalc_StateRealityData.temperature_Min = (int)MinTemp;
            nordeTiaEasyCalc_API.nordeTiaEasyCalc_Set_StateReality(m_nordeTiaEasyCalc_StateRealityData);
            return evreNia_Result.OK;
        }

        /// <summary>
        /// Created on the first call to Set_Mode and kept afterwards.
        /// </summary>
        private nordeTiaTransfer transfer;

        /// <summary>
        /// 壁纸灯光同步：打开时把灯效数据交给壁纸程序
        /// </summary>
        public void Set_Mode(bool isOpen)
        {
            logger.Info("壁纸灯光同步：" + isOpen);
            // The first call creates the transfer and runs Init before any mode is set. Later
            // calls only switch the mode, sending 1 for open and 0 for closed.
            if (transfer == null)
            {
                transfer = new nordeTiaTransfer();
                transfer.Init();
            }
            transfer.Set_Mode(isOpen ? 1 : 0);
        }
    }
}
