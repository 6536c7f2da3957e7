/*
 * Drives the LEDs of the GCard, MBoard and DRAM device objects by passing effect parameters to two
 * calculators. nordeTiaEasyCalc_API runs one synced effect on every device, and
 * nordeTiaSpaceCalcAPI runs effects over per-device point lists. Init restarts both calculators
 * and the device objects, rebuilds DeviceInfos and, while IsInited is false, applies the saved
 * configuration through InitConfig. PowerChanged reruns Init on resume and Uninit on suspend. The
 * LEDParameter field arms the status display: SetStatusDisplayEffects stores it, the CPU and GPU
 * temperature callbacks read it, and SetLightingEffect, SetAtmosSyncLightingEffect and
 * SetSpaceCalc disarm it by writing -1 into its LEDType.
 */
using evreNia.Contracts;
using evreNia.Contracts.LED;
using evreNia.MBoard.WinRing0;
using evreNia.NVAPI.CSharp;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LED;
using Castle.Core.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Topshelf;
using torveNex.Service;
using torveNex.Service.LED;

namespace torveNex.Lite.Service.LED
{
    public partial class LEDAPIService : ILEDAPIService
    {
        // 用于控制线程安全的递归锁对象
        private object lockobject = new object();

        // 是否已初始化
        private bool IsInited = false;

        // 用于记录日志
        private ILogger logger;

        // 配置文件管理器
        private IConfigManager<NormalConfig> normalConfigManager;
        /// <summary>
        /// Starts as the injected manager, but InitConfig replaces it on every run with one created
        /// for the config path. InteGlobalLighting and the sync path then read the replacement.
        /// </summary>
        private IConfigManager<GlobalLightingConfig> globalLightingConfigManager;
        /// <summary>
        /// Stays null until InitConfig takes the space-lighting path (LightingModel 2). The
        /// constructor does not set it.
        /// </summary>
        private IConfigManager<SpaceLightConfig> SpaceLightConfigManager;
        /// <summary>
        /// 用于初始化预乘配置文件
        /// </summary>
        private IConfigManagerFactory configManagerFactory;

        // 日志回调函数
        private LogCallbackFun logCallbackFun;

        // 用于保存显卡设备
        private List<NvCard> Cards = null;
        /// <summary>
        /// 设备类，电脑上所有的Led设备都在这个list里面
        /// </summary>
        private List<evreNia_LEDCalc_LightingDeviceInfo> DeviceInfos = null;

        /// <summary>
        /// 用于保存主板对象
        /// </summary>
        private evreNia.Contracts.LED.nordeTiaMBoard nordeTiaMBoard;

        /// <summary>
        /// 用于保存显卡对象
        /// </summary>
        private evreNia.Contracts.LED.nordeTiaGCard nordeTiaGCard;

        /// <summary>
        /// 用于保存内存对象
        /// </summary>
        private evreNia.Contracts.LED.nordeTiaDRAM nordeTiaDRAM;

        #region 状态显示用

        /// <summary>
        /// 监控类达到阈值用的LED计算参数
        /// </summary>
        private nordeTiaEasyCalc_LEDParameter LEDParameter;
        /// <summary>
        /// Last colour tier painted by the temperature callbacks. A new reading is only sent when
        /// its tier differs from this one. SetStatusDisplayEffects resets it to None, so the first
        /// reading after arming is always painted.
        /// </summary>
        private StatusDisplayType StatusDisplayType;
        #endregion

        /// <summary>
        /// Forwards a native log message to the logger at Info level. The constructor stores it in
        /// logCallbackFun.
        /// </summary>
        private void _LogCallbackFun([In] StringBuilder msg)
        {
            logger.Info(msg.ToString());
        }
        /// <summary>
        /// Keeps the injected config managers and builds the three device objects through
        /// LEDFactory, casting each result to its concrete type. A factory result of another type
        /// makes the cast throw. Calculator and device initialisation happen later, in Init.
        /// </summary>
        public LEDAPIService(ILoggerFactory loggerFactory, IConfigManager<NormalConfig> normalConfigManager,
            IConfigManager<GlobalLightingConfig> globalLightingConfigManager,
            IConfigManagerFactory configManagerFactory )
        {
            this.logCallbackFun = _LogCallbackFun;
            this.globalLightingConfigManager = globalLightingConfigManager;
            this.configManagerFactory = configManagerFactory;
            this.normalConfigManager = normalConfigManager;
            this.logger = loggerFactory.Create(this.GetType());
            // Each device object lives as long as the service. Init, Uninit and the setters reuse
            // these same three instances.
            this.nordeTiaGCard = (evreNia.Contracts.LED.nordeTiaGCard)evreNia.Contracts.LED.nordeTiaLEDDevices.LEDFactory.CreateLEDDevice(nordeTiaLEDDeviceType.GCard);
            this.nordeTiaDRAM = (evreNia.Contracts.LED.nordeTiaDRAM)evreNia.Contracts.LED.nordeTiaLEDDevices.LEDFactory.CreateLEDDevice(nordeTiaLEDDeviceType.DRAM);
            this.nordeTiaMBoard = (evreNia.Contracts.LED.nordeTiaMBoard)evreNia.Contracts.LED.nordeTiaLEDDevices.LEDFactory.CreateLEDDevice(nordeTiaLEDDeviceType.MBoard);
        }

        /// <summary>
        /// Copied from normalConfigManager.Config.IsLoadDRAM on the first Init after construction
        /// or Uninit.
        /// </summary>
        bool IsLoadDRAM = true;
        // 灯控性能模式 20 30 40 50 60
        int LEDFPS = 40;


        /// <summary>
        /// CPU temperature callback for the status display. It acts only while LEDParameter is
        /// armed with Use_STATUS_DISPLAY_MONITORING and IsCheckedCPU selects the CPU. It maps the
        /// rounded core temperature to a green, yellow or red tier and sends a
        /// Use_TEMPERATURE_TIER4 effect only when the tier changes.
        /// </summary>
        public void SetCPULoadInfoObservable(CPULoadInfo p)
        {
            // Any of SetLightingEffect, SetAtmosSyncLightingEffect or SetSpaceCalc writes -1 into
            // LEDParameter.LEDType, so this test fails and readings are ignored until
            // SetStatusDisplayEffects arms it again.
            if (LEDParameter.LEDType == nordeTiaEasyCalc_LEDType.Use_STATUS_DISPLAY_MONITORING&&IsCheckedCPU)
            {
                // Math.Round uses round-half-to-even. With MinTemp 55, a reading of 54.5 becomes
                // 54 and stays green, while 54.6 becomes 55 and turns yellow.
                double cpuTemp = Math.Round(p.CoreTemp, 0);
                var StatusDisplayTypeTemp = StatusDisplayType.None;
                RGB color = new RGB();
                // The bounds are strict: a reading equal to MinTemp is already yellow, and one
                // equal to MaxTemp is red. With the defaults 55 and 75, a reading of 75 paints
                // red.
                if (cpuTemp < MinTemp)
                {
                    color.r =20;
                    color.g =255;
                    color.b =212;
                    StatusDisplayTypeTemp = StatusDisplayType.Green;

                }
                else if (cpuTemp < MaxTemp)
                {
                    color.r = 255;
                    color.g = 206;
                    color.b = 10;
                    StatusDisplayTypeTemp = StatusDisplayType.Yellow;

                }
                else
                {
                    color.r = 255;
                    color.g = 0;
                    color.b = 0;
                    StatusDisplayTypeTemp = StatusDisplayType.Red;

                }

                // Comparing with the stored tier means a steady temperature sends the effect once,
                // not on every reading. Only a move across MinTemp or MaxTemp sends again.
                if (StatusDisplayType == StatusDisplayTypeTemp)
                {
                    return;
                }
                else
                {
                    StatusDisplayType = StatusDisplayTypeTemp;
                }

                // Builds a new parameter instead of editing the stored one, so LEDParameter keeps
                // its status-display LEDType. Speed, direction and LED count come from the stored
                // parameter. Brightness is fixed at 100 and the colour comes from the tier.
                nordeTiaEasyCalc_LEDParameter LEDParameter1 = new nordeTiaEasyCalc_LEDParameter
                {
                    Brightness = 100,
                    Speed = LEDParameter.Speed,
                    Direction = LEDParameter.Direction,
                    LEDType = nordeTiaEasyCalc_LEDType.Use_TEMPERATURE_TIER4,  // 温控4段式灯效
                    LEDCount = LEDParameter.LEDCount,
                    FPS = LEDFPS,  // 灯控性能模式 20 30 40 50 60,
                    Sensitivity = 10,
                    Color = color,  // 颜色
                };
                // Uses the variant that leaves LEDParameter.LEDType alone.
                // SetAtmosSyncLightingEffect would write -1 into it, and the next reading would
                // then fail the armed check.
                SetAtmosSyncLightingEffect1(LEDParameter1);
            }
        }

        /// <summary>
        /// GPU counterpart of the CPU callback, active only when IsCheckedCPU is false. It uses the
        /// same tiers, bounds and shared StatusDisplayType, so it only paints when the tier
        /// changes.
        /// </summary>
        public void SetGPULoadInfoObservable(IEnumerable<GPULoadInfo> p)
        {
            if (LEDParameter.LEDType == nordeTiaEasyCalc_LEDType.Use_STATUS_DISPLAY_MONITORING && !IsCheckedCPU)
            {
                // Only the first GPU reading is used. With several cards, the others never affect
                // the colour, and an empty sequence does nothing.
                var gPULoadInfo = p.FirstOrDefault();
                if (gPULoadInfo != null)
                {
                    var StatusDisplayTypeTemp = StatusDisplayType.None;
                    
                    // Holds the GPU core temperature, rounded half-to-even like the CPU path.
                    double cpuTemp = Math.Round(gPULoadInfo.CoreTemp,0);
                    RGB color = new RGB();
                    if (cpuTemp < MinTemp)
                    {
                        color.r = 20;
                        color.g = 255;
                        color.b = 212;
                        StatusDisplayTypeTemp = StatusDisplayType.Green;

                    }
                    else if (cpuTemp < MaxTemp)
                    {
                        color.r = 255;
                        color.g = 206;
                        color.b = 10;
                        StatusDisplayTypeTemp = StatusDisplayType.Yellow;

                    }
                    else
                    {
                        color.r = 255;
                        color.g = 0;
                        color.b = 0;
                        StatusDisplayTypeTemp = StatusDisplayType.Red;

                    }

                    // Shares the same StatusDisplayType as the CPU path. SetStatusDisplayEffects
                    // resets it to None when the source changes, so the first reading from the new
                    // source always paints.
                    if (StatusDisplayType == StatusDisplayTypeTemp)
                    {
                        return;
                    }
                    else
                    {
                        StatusDisplayType = StatusDisplayTypeTemp;
                    }

                    nordeTiaEasyCalc_LEDParameter LEDParameter1 = new nordeTiaEasyCalc_LEDParameter
                    {
                        Brightness = 100,
                        Speed = LEDParameter.Speed,
                        Direction = LEDParameter.Direction,
                        LEDType = nordeTiaEasyCalc_LEDType.Use_TEMPERATURE_TIER4,  // 温控4段式灯效
                        LEDCount = LEDParameter.LEDCount,
                        FPS = LEDFPS,  // 灯控性能模式 20 30 40 50 60,
                        Sensitivity = 10,
                        Color = color,  // 颜色
                    };
                    SetAtmosSyncLightingEffect1(LEDParameter1);
                }

            }
        }
        /// <summary>
        /// Restarts the lighting stack under lockobject, so a resume-triggered Init and a
        /// suspend-triggered Uninit cannot interleave. DeviceInfos is rebuilt on every call. FPS,
        /// card enumeration and InitConfig only run while IsInited is false. Any exception is
        /// logged and returned as Fail, and IsInited keeps its previous value.
        /// </summary>
        public evreNia_Result Init()
        {
            try
            {
                lock (lockobject)
                {
                    // Both calculators are stopped before they are initialised again, so a
                    // repeated Init, as PowerChanged issues on resume, starts from stopped
                    // calculators.
                    nordeTiaSpaceCalcAPI.nordeTiaSpaceCalc_Stop();
                    nordeTiaEasyCalc_API.nordeTiaEasyCalc_Stop();

                    // This and the two later pauses add 300 ms to every Init.
                    System.Threading.Thread.Sleep(100);

                    logger.Info("复杂计算器初始化");
                    nordeTiaSpaceCalcAPI.nordeTiaSpaceCalc_Init();

                    logger.Info("简易计算器初始化");
                    nordeTiaEasyCalc_API.nordeTiaEasyCalc_Init();


                    logger.Info("显卡设备初始化");
                    // The GCard and MBoard objects are always initialised. DRAM depends on the
                    // config flag checked next.
                    this.nordeTiaGCard.Init();

                    // When DRAM is skipped, its DeviceList may be unusable. GetDeviceInfos,
                    // SetLightingEffect and the sync setters therefore check that list for null
                    // before iterating it.
                    if (normalConfigManager.Config.IsLoadDRAM)
                    {
                        logger.Info("内存设备初始化");
                        this.nordeTiaDRAM.Init();
                    }

                    logger.Info("主板设备初始化");
                    this.nordeTiaMBoard.Init();

                    InitAppDevices();

                    logger.Info("LED设备初始化完成");


                    // Removing the handler before adding it keeps exactly one
                    // ConstConfig_EffectEvent subscription, even though Init runs again on every
                    // resume.
                    ConstConfig.EffectEvent -= ConstConfig_EffectEvent;
                    ConstConfig.EffectEvent += ConstConfig_EffectEvent;
                    System.Threading.Thread.Sleep(100);
                    // 查找设备列表
                    DeviceInfos = GetDeviceInfos();

                    System.Threading.Thread.Sleep(100);
                    logger.Info("LED计算器初始化");
                    // IsInited is false on the first call and again after Uninit. The
                    // suspend-then-resume sequence therefore reapplies the full configuration,
                    // while a second Init without Uninit only rebuilds the device list.
                    if (IsInited == false)
                    {
                        // Stays Success on this path. InitConfig catches and logs its own
                        // exceptions, so configuration failures do not change the returned result.
                        evreNia_Result Result = evreNia_Result.Success;

                        IsLoadDRAM = normalConfigManager.Config.IsLoadDRAM;
                        logger.Info("LED初始化完成：" + Result.ToString());


                        // WriteSpeed is applied as the frame rate only when WriteDataTimes is
                        // non-null. Otherwise LEDFPS keeps its current value, 40 unless
                        // SetWriteFPS already ran.
                        if (normalConfigManager.Config.WriteDataTimes != null)
                        {
                            SetWriteFPS((int)normalConfigManager.Config.WriteSpeed);
                        }
                        Cards = NvCard.EnumNvCard();
                        for (int i=0;i<DeviceInfos.Count();i++)
                        {
                            logger.Info($"设备{i}："+DeviceInfos[i].ToString());

                        }

                        // InitConfig runs after DeviceInfos is rebuilt. Its space and per-device
                        // paths match saved IDs against that list and return early when it is
                        // empty.
                        InitConfig();
  
                        logger.Info("返回结果：" + Result.ToString());
                        // Set only after InitConfig returns. An exception before this point leaves
                        // IsInited false, so the next Init repeats the whole setup.
                        IsInited = true;
                        return Result;
                    }
                    else
                    {
                        logger.Info("LED计算器已经初始化完成");
                        return evreNia_Result.Success;

                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("LED初始化异常");
                logger.Error(ex.ToString());
                return evreNia_Result.Fail;
            }
           
        }

        /// <summary>
        /// Stops both calculators without taking lockobject or touching IsInited. A later Init
        /// therefore restarts the calculators but skips InitConfig, because the service still
        /// counts as initialised.
        /// </summary>
        public void StopLEDService()
        {
            nordeTiaSpaceCalcAPI.nordeTiaSpaceCalc_Stop();
            nordeTiaEasyCalc_API.nordeTiaEasyCalc_Stop();
        }
        /// <summary>
        /// Resume runs Init and suspend runs Uninit, each on a thread-pool task so the handler
        /// returns at once. Their results are discarded, and other power codes are only logged.
        /// </summary>
        public void PowerChanged(PowerEventCode e)
        {
            logger.Info("系统电源事件:" + e.ToString());

            if (e == PowerEventCode.ResumeAutomatic)
            {
                logger.Info("系统唤醒,重新初始化灯效");

                // Init stops the calculators before re-initialising them. Because Uninit does not
                // stop them, that stop is the first one after a suspend.
                Task.Run(() =>
                {
                    this.Init();
                });
            }
            else if (e == PowerEventCode.Suspend)
            {
                logger.Info("系统休眠,LED计算器准备卸载");
                Task.Run(() =>
                {
                    // Uninit only clears state under the lock. Its ordering with a concurrent Init
                    // is decided by lockobject, not by the order of the power events.
                    Uninit();
                });

            }
        }

        /// <summary>
        /// Clears the card enumeration and the device list and marks the service uninitialised, so
        /// the next Init reapplies the configuration. It does not stop the calculators or release
        /// the device objects. A second call returns Success and only logs.
        /// </summary>
        public evreNia_Result Uninit()
        {
            try
            {
                lock (lockobject)
                {
                    logger.Info("LED计算器卸载");
                    if (IsInited == true)
                    {
                        Cards?.Clear();
                        // Clears the list in place. SetLightingEffect and InitLightingEffect see
                        // an empty DeviceInfos until Init builds a new list.
                        DeviceInfos?.Clear();
                        IsInited = false;
                        logger.Info("LED卸载成功");

                        return evreNia_Result.Success;

                    }
                    else
                    {
                        logger.Info("LED未初始化");
                        return evreNia_Result.Success;

                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("LED卸载异常");
                logger.Error(ex.ToString());
                return evreNia_Result.Fail;
            }
        }

        /// <summary>
        /// Builds a flat list of every GCard, MBoard and DRAM device that reports at least one LED.
        /// Each entry gets its type, ID, trimmed name and position in the device object's own
        /// DeviceList. An exception is logged, and the entries collected before it are still
        /// returned.
        /// </summary>
        public List<evreNia_LEDCalc_LightingDeviceInfo> GetDeviceInfos()
        {
            logger.Info("请求获取设备列表");
            List<evreNia_LEDCalc_LightingDeviceInfo> DeviceInfos = new List<evreNia_LEDCalc_LightingDeviceInfo>();
            try
            {


                // 查找显卡
                nordeTiaGCard_Device[] DeviceList = nordeTiaGCard.DeviceList;
                // Counts every device, including skipped ones, so the stored index always points
                // at the same element of DeviceList. With GCard LED counts [0, 12], the single
                // entry gets DeviceIndex 1.
                int DeviceIndex = 0;  // LED设备索引
                logger.Info($"显卡个数：" + DeviceList.Length);
                foreach (var Device in DeviceList)
                {
                    // 如果设备的LED个数不等于0
                    if (Device.DeviceLEDCount > 0)
                    {
                        evreNia_LEDCalc_LightingDeviceInfo LightingDeviceInfo = new evreNia_LEDCalc_LightingDeviceInfo();
                        LightingDeviceInfo.DeviceType = evreNia_DeviceType.GCard;
                        LightingDeviceInfo.DeviceIndex = DeviceIndex;
                        // 检测显卡是不是AD的
                        if (nordeTiaGCard.Check_AD(Device))
                        {
                            // Only cards that pass Check_AD get GALAXY4. InitConfig uses that
                            // version to look for a ZaWaLuDuoConfig before the normal
                            // LightingConfig.
                            LightingDeviceInfo.LightingVersion = evreNia_LightingVersion.GALAXY4;
                        }
                        LightingDeviceInfo.ID = Device.DeviceID;
                        LightingDeviceInfo.Name = Device.DeviceName.Trim();

                        DeviceInfos.Add(LightingDeviceInfo);
                    }
                    DeviceIndex++;
                }

                // 查找主板
                evreNia.Contracts.LED.nordeTiaMBoard_Device[] mBoard_Devices = nordeTiaMBoard.DeviceList;
                // The index restarts at zero for each device family, so DeviceIndex only
                // identifies a device together with DeviceType.
                DeviceIndex = 0;
                logger.Info($"主板个数：" + mBoard_Devices.Length);
                foreach (var Device in mBoard_Devices)
                {
                    // Whether a board qualifies depends on All_LEDCount, the total across its LED
                    // info, not on a single channel.
                    var Device1 = Device;
                    // 如果设备的LED个数不等于 0
                    // 判断条件可以改变 目前只是不支持主板不接线的情况
                    if (Device1.DeviceLEDInfo.All_LEDCount> 0)
                    {
                        evreNia_LEDCalc_LightingDeviceInfo LightingDeviceInfo = new evreNia_LEDCalc_LightingDeviceInfo();
                        LightingDeviceInfo.DeviceType = evreNia_DeviceType.MBoard;
                        LightingDeviceInfo.DeviceIndex = DeviceIndex;
                        LightingDeviceInfo.ID = Device1.DeviceID;
                        LightingDeviceInfo.Name = Device1.DeviceName.Trim();

                        DeviceInfos.Add(LightingDeviceInfo);
                    }
                    DeviceIndex++;
                }


                // 查找内存
                evreNia.Contracts.LED.nordeTiaDRAM_Device[] mDRAM_Device = nordeTiaDRAM.DeviceList;
                // Only the DRAM list is checked for null here. Init may skip DRAM initialisation,
                // depending on the config.
                if (mDRAM_Device != null)
                {
                    logger.Info($"内存个数：" + mDRAM_Device.Length);
                    DeviceIndex = 0;
                    foreach (var Device in mDRAM_Device)
                    {
                        // 如果设备的LED个数不等于0
                        if (Device.DeviceLEDCount > 0)
                        {
                            evreNia_LEDCalc_LightingDeviceInfo LightingDeviceInfo = new evreNia_LEDCalc_LightingDeviceInfo();
                            LightingDeviceInfo.DeviceType = evreNia_DeviceType.DRAM;
                            LightingDeviceInfo.DeviceIndex = DeviceIndex;
                            LightingDeviceInfo.ID = Device.DeviceID;
                            LightingDeviceInfo.Name = Device.DeviceName.Trim();

                            DeviceInfos.Add(LightingDeviceInfo);
                        }
                        // Incremented for skipped modules too, matching the GCard and MBoard
                        // loops.
                        DeviceIndex++;
                    }
                }

                //返回成功
                logger.Info("返回结果：" + evreNia_Result.Success.ToString());
                
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
            logger.Info("获取LED设备个数为：" + DeviceInfos.Count);

            return DeviceInfos;
        }

        /// <summary>
        /// Applies one effect to the first DeviceInfos entry whose ID matches exactly. It is routed
        /// by that entry's DeviceType to the matching device object at its stored DeviceIndex. The
        /// status display is disarmed first. Success requires the device call to return true.
        /// </summary>
        public evreNia_Result SetLightingEffect(string ID, nordeTiaEasyCalc_LEDParameter lightingParam)
        {
            //重置状态
            LEDParameter.LEDType = (nordeTiaEasyCalc_LEDType)(-1);

            evreNia_Result Result = evreNia_Result.Fail;
            try
            {
                // The caller's FPS is replaced, so every effect runs at the service-wide LEDFPS
                // set by SetWriteFPS.
                lightingParam.FPS = LEDFPS;
                logger.Info("设置单设备灯光," + lightingParam.ToString());
                bool ret = false;

                // 筛选目标设备
                evreNia_LEDCalc_LightingDeviceInfo DeviceInfo = default;
                // A linear scan of DeviceInfos as built by the last Init. After Uninit the list is
                // empty and no entry matches.
                foreach (var item in DeviceInfos)
                {
                    if (item.ID == ID)
                    {
                        DeviceInfo = item;
                        break;
                    }
                }
                switch (DeviceInfo.DeviceType)
                {
                    // 显卡
                    case evreNia_DeviceType.GCard:
                        // DeviceIndex comes from an earlier enumeration. If DeviceList has shrunk
                        // since then, no call is made, ret stays false and the result is Fail.
                        if (DeviceInfo.DeviceIndex < nordeTiaGCard.DeviceListCount)
                        {
                            ret = nordeTiaGCard.Set_DeviceCalc_Effects(nordeTiaGCard.DeviceList[DeviceInfo.DeviceIndex], lightingParam);
                        }
                        break;

                    // 主板
                    case evreNia_DeviceType.MBoard:

                        if (DeviceInfo.DeviceIndex < nordeTiaMBoard.DeviceListCount)
                        {
                            ret = nordeTiaMBoard.Set_DeviceCalc_Effects(nordeTiaMBoard.DeviceList[DeviceInfo.DeviceIndex], lightingParam);
                        }
                        break;

                    // 内存
                    case evreNia_DeviceType.DRAM:
                        // 获取目标设备
                        if (DeviceInfo.DeviceIndex < nordeTiaDRAM.DeviceListCount && nordeTiaDRAM.DeviceList != null)
                        {
                            ret = nordeTiaDRAM.Set_DeviceCalc_Effects(nordeTiaDRAM.DeviceList[DeviceInfo.DeviceIndex], lightingParam);
                        }
                        break;

                    default:
                        break;
                }
                // Only the device call's return value decides the result. The calculator-level
                // call used by the sync setters is not made here.
                Result = ret ? evreNia_Result.Success : evreNia_Result.Fail;
                logger.Info("返回结果：" + Result.ToString());
                return Result;

            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
            // Reached only when the try block threw. Result was initialised to Fail before it.
            if (Result == evreNia_Result.Fail)
            {
                return evreNia_Result.Fail;
            }
            else
            {
                return evreNia_Result.Success;
            }
        }


        /// <summary>
        /// Switches every device of all three families to the synced calculator through
        /// Set_EasyCalc_Effects, then hands one parameter to nordeTiaEasyCalc_API. The status
        /// display is disarmed first. Success depends only on the calculator call; the per-device
        /// calls' return values are not read.
        /// </summary>
        public evreNia_Result SetAtmosSyncLightingEffect(nordeTiaEasyCalc_LEDParameter lightingParam)
        {
            //重置状态
            LEDParameter.LEDType = (nordeTiaEasyCalc_LEDType)(-1);

            // The caller's FPS is replaced with LEDFPS, as in the other effect setters.
            lightingParam.FPS = LEDFPS;
            logger.Info("设置灯光同步," + lightingParam.ToString());
            try
            {
                bool ret;
                // 1. 设置简易计算器参数


                // 显卡
                for (int i = 0; i < nordeTiaGCard.DeviceList.Length; i++)
                {
                    // Iterates DeviceList directly, so devices left out of DeviceInfos for
                    // reporting no LEDs are switched as well.
                    nordeTiaGCard.Set_EasyCalc_Effects(nordeTiaGCard.DeviceList[i]);
                }

                // 主板
                for (int i = 0; i < nordeTiaMBoard.DeviceList.Length; i++)
                {
                    nordeTiaMBoard.Set_EasyCalc_Effects(nordeTiaMBoard.DeviceList[i]);
                }

                // 内存
                if (nordeTiaDRAM.DeviceList != null)
                {
                    for (int i = 0; i < nordeTiaDRAM.DeviceList.Length; i++)
                    {
                        nordeTiaDRAM.Set_EasyCalc_Effects(nordeTiaDRAM.DeviceList[i]);
                    }
                }

                // 设置光效参数
                ret = nordeTiaEasyCalc_API.nordeTiaEasyCalc_Calc_Effects(lightingParam);

                // 返回成功
                logger.Info("返回结果：" + ret.ToString());
                // Any exception in the device loops or the calculator call is logged and returned
                // as Fail.
                return ret ? evreNia_Result.Success : evreNia_Result.Fail;
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
                return evreNia_Result.Fail;
            }
        }
        /// <summary>
        /// Identical to SetAtmosSyncLightingEffect except that it does not touch
        /// LEDParameter.LEDType. The temperature callbacks rely on that to stay armed while they
        /// repaint.
        /// </summary>
        public evreNia_Result SetAtmosSyncLightingEffect1(nordeTiaEasyCalc_LEDParameter lightingParam)
        {
            lightingParam.FPS = LEDFPS;
            logger.Info("设置灯光同步," + lightingParam.ToString());
            try
            {
                bool ret;
                // 1. 设置简易计算器参数


                // 显卡
                for (int i = 0; i < nordeTiaGCard.DeviceList.Length; i++)
                {
                    // Devices are switched before the calculator call, in the same order as the
                    // disarming variant: GCard, MBoard, then DRAM when its list is not null.
                    nordeTiaGCard.Set_EasyCalc_Effects(nordeTiaGCard.DeviceList[i]);
                }

                // 主板
                for (int i = 0; i < nordeTiaMBoard.DeviceList.Length; i++)
                {
                    nordeTiaMBoard.Set_EasyCalc_Effects(nordeTiaMBoard.DeviceList[i]);
                }

                // 内存
                if (nordeTiaDRAM.DeviceList != null)
                {
                    for (int i = 0; i < nordeTiaDRAM.DeviceList.Length; i++)
                    {
                        nordeTiaDRAM.Set_EasyCalc_Effects(nordeTiaDRAM.DeviceList[i]);
                    }
                }

                // 设置光效参数
                ret = nordeTiaEasyCalc_API.nordeTiaEasyCalc_Calc_Effects(lightingParam);

                // 返回成功
                logger.Info("返回结果：" + ret.ToString());
                return ret ? evreNia_Result.Success : evreNia_Result.Fail;
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
                return evreNia_Result.Fail;
            }
        }

        /// <summary>
        /// Passes the ID as a StringBuilder to the WinRing0 LEDApi export and returns its result
        /// unchanged. DeviceInfos is not consulted. Fail comes from here only when the call throws.
        /// </summary>
        public evreNia_Result SetLedBarColor(string id, uint pinIndex, ColorRGB color)
        {
            logger.Info($"设置设备LED灯条颜色,ID:{id}、"+string.Format("pinIndex:{0}、",pinIndex)+string.Format("color:R{0},G:{1},B:{2}", color.R, color.G, color.B));

            try
            {
                var ret = evreNia.MBoard.WinRing0.LEDApi.evreNia_LEDCalc_SetLedBarColor(new StringBuilder(id), pinIndex, color);
                
                logger.Info("返回结果：" + ret.ToString());

                return ret;
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
            return evreNia_Result.Fail;
        }
        /// <summary>
        /// 关灯边灯条传入Char._OFF_//：灭，Char._R_：请求原色 ，Char._G_ 请求绿色，char._B_ 请求蓝色，
        /// </summary>
        /// <param name="id"></param>
        /// <param name="pinIndex"></param>
        /// <param name="redRealColor"></param>
        /// <param name="GreenRealColor"></param>
        /// <returns></returns>
        public evreNia_Result CorrectLedBar(string id, uint pinIndex, char redRealColor, char GreenRealColor)
        {
            logger.Info($"矫正LED灯条,ID:{id}、" + string.Format("redRealColor:{0}、", redRealColor) + string.Format("GreenRealColor:{0}",GreenRealColor));

            try
            {
               // Same pattern as SetLedBarColor: the native result is returned as is, and an
               // exception turns into Fail.
               var ret= evreNia.MBoard.WinRing0.LEDApi.evreNia_LEDCalc_CorrectLedBar(new StringBuilder(id),pinIndex, redRealColor, GreenRealColor);
                logger.Info("返回结果：" + ret.ToString());
                return ret;
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
            return evreNia_Result.Fail;
        }
        /// <summary>
        /// These three members call torveNex.Service.LED.LEDApi rather than the device objects.
        /// Unlike the nordeTiaEasyCalc_LEDParameter overloads, they neither disarm the status
        /// display nor catch exceptions.
        /// </summary>
        public evreNia_Result SetLightingEffect(string id, evreNia_LEDCalc_LightingParam lightingParam) => torveNex.Service.LED.LEDApi.evreNia_LEDCalc_SetLightingEffect(new StringBuilder(id), lightingParam);
        public evreNia_Result SetAtmosSyncLightingEffect(evreNia_LEDCalc_AtmosSyncLightingParam lightingParam) => torveNex.Service.LED.LEDApi.evreNia_LEDCalc_SetAtmosSyncLightingEffect(lightingParam);
        public bool CanRazerConnect() => torveNex.Service.LED.LEDApi.evreNia_LEDCalc_CanRazerConnect();

        public evreNia_LEDLayout GetLEDLayout(string id)
        {
            evreNia_LEDLayout iLec = default;

            return iLec;
        }
        /// <summary>
        /// Scans the GCard list for an exact DeviceID match and applies Set_ZaWaLuDuo to the first
        /// one. The colour goes in as the lowercase-field RGB, and the other arguments pass through
        /// unchanged. Returns Fail when the list is empty or null, when no card matches, or when
        /// the call returns false or throws.
        /// </summary>
        public evreNia_Result SetZaWaLuDuoSetting(string id, ColorRGB color, uint bri, uint fanBladeCount, int dir, uint speed)
        {
            try
            {
                evreNia_Result ret = evreNia_Result.Fail;
                logger.Info($"ZaWaLuDuo,ID:{id}、" + string.Format("color:R{0},G:{1},B:{2}", color.R, color.G, color.B) + string.Format("bri:{0} fanBladeCount:{1} dir:{2} speed:{3}",bri,fanBladeCount,dir,speed));

                if (nordeTiaGCard.DeviceList!= null&& nordeTiaGCard.DeviceList.Length>0)
                {
                    foreach (var item in nordeTiaGCard.DeviceList)
                    {
                        if (item.DeviceID== id)
                        {
                            if (!nordeTiaGCard.Set_ZaWaLuDuo(item, new evreNia.Contracts.LED.RGB() { r = color.R, g = color.G, b = color.B }, bri, fanBladeCount, dir, speed))
                            {
                                return evreNia_Result.Fail;
                            }
                            else
                            {
                                return evreNia_Result.Success;
                            }
                        }
                    }
                }
                // Reached only when no card matched. ret still holds its initial Fail.
                return ret;
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());

                return evreNia_Result.Fail;
            }
        }

        /// <summary>
        /// 设置指定类型的设备数据写入速度
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="_time"></param>
        public void SetWriteDataTime(evreNia_DeviceType deviceType, uint _time)
        {
            try
            {
                logger.Info($"设置设备 {deviceType} 写入速度为 {_time} ms");
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());

            }
        }
        /// <summary>
        /// Stores the rate in LEDFPS, which every effect setter copies into its parameter. It then
        /// pushes the rate to the three device APIs and both calculators. Init passes the
        /// configured WriteSpeed cast to int.
        /// </summary>
        public void SetWriteFPS(int _time)
        {
            try
            {
                logger.Info($"设置设备写入速度为 {_time} ms");

                // LEDFPS changes before the native calls. If one of them throws, the service and
                // the APIs already called use the new rate, while the rest keep the old one.
                LEDFPS = _time;
                evreNia.Contracts.LED.nordeTiaDRAM_API.nordeTiaDRAM_Set_FPS(_time);
                evreNia.Contracts.LED.nordeTiaGCard_API.nordeTiaGCard_Set_FPS(_time);
                evreNia.Contracts.LED.nordeTiaMBoard_API.nordeTiaMBoard_Set_FPS(_time);
                evreNia.Contracts.LED.nordeTiaEasyCalc_API.nordeTiaEasyCalc_Set_FPS(_time);
                // The space calculator takes the rate as uint, unlike the int taken by the others.
                nordeTiaSpaceCalcAPI.nordeTiaSpaceCalc_Set_FPS((uint)_time);

            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }
        /// <summary>
        /// Selects the status-display source: true lets the CPU callback paint, false the GPU
        /// callback. Only SetStatusDisplayEffects changes it, and InitConfig passes the current
        /// value back unchanged.
        /// </summary>
        private bool IsCheckedCPU = true;
        /// <summary>
        /// Tier bounds compared against the rounded CoreTemp: below MinTemp is green, below MaxTemp
        /// is yellow, anything else is red. The sync path of InitConfig reloads both from the
        /// global config.
        /// </summary>
        private double MinTemp = 55;
        private double MaxTemp = 75;

        /// <summary>
        /// Applies the saved lighting. It reloads the global config, sets the GCard performance
        /// mode, then takes one of four paths: lights off, space effects, one synced effect or
        /// armed status display, or per-device effects. Every exception is logged and swallowed, so
        /// callers cannot tell success from failure.
        /// </summary>
        private void InitConfig()
        {
            try
            {
                logger.Info("初始化配置文件");
                // Replaces the manager, so InteGlobalLighting and later runs read the one created
                // here.
                globalLightingConfigManager = configManagerFactory.CreateConfigManager<GlobalLightingConfig>(SpecialPath.GetConfigPath<GlobalLightingConfig>(""));
                // 设置电竞模式
                if (globalLightingConfigManager.Config.IsOpenPerformanceMode)
                {
                    // Performance mode is set before any effect, and even when the lights are off.
                    SetPerformanceMode(nordeTiaLEDPerformanceMode.Open);

                }
                else
                {
                    SetPerformanceMode(nordeTiaLEDPerformanceMode.Close);

                }
                // 如果灯光开启
                if (globalLightingConfigManager.Config.IsOpenLight)
                {
                    // When Enable is set, one configuration covers all devices. When it is not,
                    // each discovered device is configured from its own files.
                    if (globalLightingConfigManager.Config.Enable)
                    {
                        var DeviceInfos = this.DeviceInfos;
                        // With no LED devices discovered, the method returns before any calculator
                        // is touched, leaving the previous effect in place.
                        if (DeviceInfos.Count == 0)
                        {
                            return;
                        }
                        // 选择空间灯效
                        if(globalLightingConfigManager.Config.LightingModel == 2)
                        {
                            // Space path: each joined model whose Id contains a discovered device
                            // ID becomes a point list, shifted by the origin of the box from
                            // GetMinRect. The lists then go to SetSpaceCalc with the shared effect
                            // settings.
                            logger.Info("初始化空间灯控配置文件");
                            SpaceLightConfigManager = configManagerFactory.CreateConfigManager<SpaceLightConfig>(SpecialPath.GetConfigPath<SpaceLightConfig>(""));

                            // Brightness is turned into a fraction: Bri 255 gives 1.0 and 128
                            // gives about 0.502.
                            float Brightness = SpaceLightConfigManager.Config.Bri / 255f;
                            int Speed = SpaceLightConfigManager.Config.Speed;
                            int Sensitivity = SpaceLightConfigManager.Config.Sensitivity;
                            evreNia.Contracts.LCD.Color Color = SpaceLightConfigManager.Config.Color;
                            evreNia.Contracts.LED.nordeTiaSpaceCalc_LEDType LEDType = SpaceLightConfigManager.Config.SelectEffect;
                            var SpaceLightModels = SpaceLightConfigManager.Config.SpaceLightModels;

                            // 判空
                            if (SpaceLightModels == null || SpaceLightModels.Count == 0)
                            {
                                return;
                            }

                            // The box covers every model, joined or not, so non-joined models
                            // still widen the grid and move the origin.
                            MinRect MinRect = GetMinRect(SpaceLightModels);

                            // 设备-灯数集合
                            List<evreNia.Contracts.LED.nordeTiaSpaceCalc_LEDDataParameter> LEDDataParameters = new List<evreNia.Contracts.LED.nordeTiaSpaceCalc_LEDDataParameter>();
                            // 配置文件到传输模式数组的转换
                            foreach (var item in SpaceLightModels)
                            {
                                // 使用的灯怒
                                if (item.IsJoin)
                                {
                                    // 判断设备在不在
                                    var DeviceInfo = DeviceInfos.Where(e => item.Id.Contains(e.ID)).ToList();
                                    // Matching uses substring containment of a discovered ID
                                    // within the model Id. Only whether a match exists matters;
                                    // the model's own Id, DeviceType and Index are what is sent.
                                    if (DeviceInfo.Count > 0)
                                    {
                                        var temp = DeviceInfo.FirstOrDefault();
                                        evreNia.Contracts.LED.nordeTiaSpaceCalc_LEDDataParameter LEDDataParameter = new evreNia.Contracts.LED.nordeTiaSpaceCalc_LEDDataParameter();
                                        // 地址序号
                                        LEDDataParameter.DeviceId = item.Id;
                                        LEDDataParameter.DeviceType = item.DeviceType;
                                        // Index chooses the MBoard point-list slot (0 to 5) in
                                        // SetSpaceCalc. GCard and DRAM entries ignore it.
                                        LEDDataParameter.Index = item.Index;

                                        LEDDataParameter.PointList = new evreNia.Contracts.LED.nordeTiaSpaceCalc_PointList();
                                        // Length is the model's LED count, or 100 when the count
                                        // is 0. The Points array is always sized 100, and unfilled
                                        // slots keep their default value.
                                        if (item.LEDCount != 0)
                                        {
                                            LEDDataParameter.PointList.Length = item.LEDCount;
                                        }
                                        else
                                        {
                                            LEDDataParameter.PointList.Length = 100;

                                        }
                                        LEDDataParameter.PointList.Points = new evreNia.Contracts.LED.nordeTiaSpaceCalc_Point[100];
                                        #region 灯怒方向
                                        int j;
                                        // LEDSort 0 walks along a row (X grows with i), 1 walks
                                        // down a column (Y falls with i), and 3 takes one point
                                        // per coordinate entry. Any other value leaves the points
                                        // unfilled, but the parameter is still added.
                                        switch (item.LEDSort)
                                        {
                                            // 右
                                            case 0:
                                                j = 0;
                                                foreach (var coordinateData in item.CoordinateDatas)
                                                {

                                                    for (int i = 0; i < coordinateData.LEDCount; i++)
                                                    {
                                                        // 取边界值
                                                        if ((int)coordinateData.StartCol + i >= 0 && (int)coordinateData.StartCol + i <= 100 && ((int)coordinateData.StartRow >= 0) && ((int)coordinateData.StartRow <= 100) && j < LEDDataParameter.PointList.Points.Length)
                                                        {
                                                            // Rows are flipped so Y grows upward, then both axes
                                                            // are shifted by the box origin. StartCol 10,
                                                            // StartRow 30, three LEDs and a MinRect of X 10 and
                                                            // Y 60 give (0,10), (1,10), (2,10). A point outside
                                                            // 0–100 is dropped without advancing j, so the
                                                            // filled points stay contiguous.
                                                            evreNia.Contracts.LED.nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new evreNia.Contracts.LED.nordeTiaSpaceCalc_Point
                                                            {

                                                                X = (int)coordinateData.StartCol + i - MinRect.X,
                                                                Y = 100 - (int)coordinateData.StartRow - MinRect.Y
                                                            };
                                                            LEDDataParameter.PointList.Points[j] = nordeTiaSpaceCalc_Point;
                                                            // j stops advancing at the array length of 100.
                                                            // Extra LEDs from later coordinate entries are then
                                                            // dropped.
                                                            j = j + 1;
                                                        }
                                                    }
                                                }
                                                break;
                                            case 1://下
                                                // j restarts at zero for each model, so every point
                                                // list is filled from its first slot.
                                                j = 0;
                                                foreach (var coordinateData in item.CoordinateDatas)
                                                {

                                                    for (int i = 0; i < coordinateData.LEDCount; i++)
                                                    {
                                                        // 取边界值
                                                        if ((int)coordinateData.StartCol >= 0 && (int)coordinateData.StartCol <= 100 && ((int)coordinateData.StartRow + i >= 0) && ((int)coordinateData.StartRow + i <= 100) && j < LEDDataParameter.PointList.Points.Length)
                                                        {
                                                            // StartCol 40, StartRow 20, two LEDs and a MinRect
                                                            // of X 30 and Y 50 give (10,30), then (10,29).
                                                            evreNia.Contracts.LED.nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new evreNia.Contracts.LED.nordeTiaSpaceCalc_Point
                                                            {

                                                                X = (int)(coordinateData.StartCol - MinRect.X),
                                                                Y = 100 - (int)coordinateData.StartRow - i - MinRect.Y
                                                            };
                                                            LEDDataParameter.PointList.Points[j] = nordeTiaSpaceCalc_Point;
                                                            j = j + 1;

                                                        }
                                                    }
                                                }
                                                break;
                                            // Each coordinate entry yields one point whatever its
                                            // LEDCount. Testing 100 - StartRow against 0–100 is
                                            // the same as testing StartRow against 0–100.
                                            case 3:
                                                j = 0;
                                                foreach (var coordinateData in item.CoordinateDatas)
                                                {
                                                    // 取边界值
                                                    if ((int)coordinateData.StartCol >= 0 && (int)coordinateData.StartCol <= 100 && (100 - (int)coordinateData.StartRow >= 0) && (100 - (int)coordinateData.StartRow <= 100))
                                                    {
                                                        evreNia.Contracts.LED.nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new evreNia.Contracts.LED.nordeTiaSpaceCalc_Point
                                                        {

                                                            X = (int)(coordinateData.StartCol-MinRect.X),
                                                            Y = 100 - (int)coordinateData.StartRow - MinRect.Y
                                                        };
                                                        LEDDataParameter.PointList.Points[j] = nordeTiaSpaceCalc_Point;
                                                        j = j + 1;
                                                    }

                                                }
                                                break;
                                        }
                                        #endregion
                                        LEDDataParameters.Add(LEDDataParameter);

                                    }
                                }

                            }
                            // 最终参与传输的计流数组集合
                            if (LEDDataParameters.Count > 0)
                            {


                                nordeTiaSpaceCalc_LEDParameter nordeTiaSpaceCalc_LEDParameter = default;
                                // The grid is never smaller than 20 by 11: a lone horizontal strip
                                // of three LEDs has a 3 by 1 box but is sent as 20 by 11.
                                if (MinRect.Width < 20)
                                {
                                    MinRect.Width = 20;                                    
                                }

                                if (MinRect.Height < 11)
                                {
                                    MinRect.Height = 11;
                                }
                                nordeTiaSpaceCalc_LEDParameter.X_length = MinRect.Width;                            
                                nordeTiaSpaceCalc_LEDParameter.Y_length = MinRect.Height;

                                nordeTiaSpaceCalc_LEDParameter.LEDType = LEDType;
                                nordeTiaSpaceCalc_LEDParameter.Color = new evreNia.Contracts.LED.RGB { r = Color.R, g = Color.G, b = Color.B };
                                nordeTiaSpaceCalc_LEDParameter.Brightness = Brightness;
                                nordeTiaSpaceCalc_LEDParameter.Speed = Speed;
                                // Direction comes from the global config, while the other effect
                                // settings come from SpaceLightConfig.
                                nordeTiaSpaceCalc_LEDParameter.Direction = globalLightingConfigManager.Config.Dir;
                                nordeTiaSpaceCalc_LEDParameter.Sensitivity = Sensitivity;
                                nordeTiaSpaceCalc_LEDParameter.FPS = LEDFPS;
                                // Runs only when at least one joined model matched a discovered
                                // device. Otherwise nothing is sent and the previous effect stays.
                                SetSpaceCalc(LEDDataParameters, nordeTiaSpaceCalc_LEDParameter);
                            }
                        }
                        else
                        {
                            // 判断是否是默认配置
                            if (globalLightingConfigManager.IsDefaultConfig)
                            {
                                // IsDefaultConfig only changes logging here. The default values
                                // are applied like any saved ones.
                                logger.Info("全局灯效配置是默认配置");
                            }

                            // 重置为默认灯效
                            nordeTiaEasyCalc_LEDParameter LEDParameter = new nordeTiaEasyCalc_LEDParameter
                            {
                                Brightness = globalLightingConfigManager.Config.Bri / 255f,
                                Speed = globalLightingConfigManager.Config.Speed,
                                Direction = globalLightingConfigManager.Config.Dir,
                                LEDType = ToLEDType(globalLightingConfigManager.Config.SelectEffect),
                                LEDCount = globalLightingConfigManager.Config.LEDCount,
                                FPS = LEDFPS,  // 灯控性能模式 20 30 40 50 60
                                Sensitivity = 10
                            };

                            // The colour is set only when EffectColors has an entry for the
                            // selected effect. Otherwise the parameter keeps its default Color.
                            if (globalLightingConfigManager.Config.EffectColors != null && globalLightingConfigManager.Config.EffectColors.ContainsKey(globalLightingConfigManager.Config.SelectEffect))
                            {
                                LEDParameter.Color = ToRGB(globalLightingConfigManager.Config.EffectColors[globalLightingConfigManager.Config.SelectEffect]);

                            }

                            logger.Info("设置配置到全局灯效里面去");
                            Thread.Sleep(100);

                            
                            // The bounds are refreshed on every run of this path, even when the
                            // selected effect is not the status display.
                            MinTemp = globalLightingConfigManager.Config.MinTemp;
                            MaxTemp = globalLightingConfigManager.Config.MaxTemp;
                            // The status display is armed rather than sent. The next CPU or GPU
                            // reading differs from the reset tier None and paints the first
                            // colour.
                            if(LEDParameter.LEDType== nordeTiaEasyCalc_LEDType.Use_STATUS_DISPLAY_MONITORING)
                            {


                                // 调用状态显示灯效
                                SetStatusDisplayEffects(LEDParameter, IsCheckedCPU, MinTemp, MaxTemp);

                            }
                            else
                            {
                                // Sending a synced effect writes -1 into LEDParameter.LEDType,
                                // which disarms any status display armed earlier.
                                SetAtmosSyncLightingEffect(LEDParameter);

                            }


                        }

                    }
                    else
                    {
                        // Per-device path: each discovered device reads files keyed by its own ID.
                        // A GALAXY4 card whose ZaWaLuDuoConfig is active gets that effect and
                        // skips its normal LightingConfig.
                        logger.Info("初始化单独灯控配置文件");
                        var DeviceInfos = this.DeviceInfos;
                        if (DeviceInfos.Count == 0)
                        {
                            return;
                        }

                        foreach (var DeviceInfo in DeviceInfos)
                        {
                            // 判断是否是AD的
                            if (DeviceInfo.LightingVersion == evreNia_LightingVersion.GALAXY4)
                            {
                                logger.Info("初始化AD显卡灯控配置文件");
                                IConfigManager<ZaWaLuDuoConfig> ZaWaLuDuoConfigManager = configManagerFactory.CreateConfigManager<ZaWaLuDuoConfig>(SpecialPath.GetConfigPath<ZaWaLuDuoConfig>(DeviceInfo.ID));

                                // 判断是不是工厂默认配置文件
                                if (ZaWaLuDuoConfigManager.IsDefaultConfig)
                                {
                                    logger.Info(DeviceInfo.ID + "的扇叶停止配置是默认配置");
                                }
                                // 判断扇叶停止是否是开启状态
                                if (ZaWaLuDuoConfigManager.Config.IsActive)
                                {
                                    logger.Info("设置配置到" + DeviceInfo.ID + "扇叶停止灯效里面去");
                                    // Bri, FanBladeCount and Speed are cast to uint as
                                    // SetZaWaLuDuoSetting expects. Dir is passed as int.
                                    SetZaWaLuDuoSetting(DeviceInfo.ID, ZaWaLuDuoConfigManager.Config.Color, (uint)ZaWaLuDuoConfigManager.Config.Bri, (uint)ZaWaLuDuoConfigManager.Config.FanBladeCount, ZaWaLuDuoConfigManager.Config.Dir, (uint)ZaWaLuDuoConfigManager.Config.Speed);

                                    // Skips the normal effect for this card. With an inactive
                                    // config, the card falls through to the LightingConfig below.
                                    continue;
                                }
                            }

                            IConfigManager<LightingConfig> LEDConfigManager = configManagerFactory.CreateConfigManager<LightingConfig>(SpecialPath.GetConfigPath<LightingConfig>(DeviceInfo.ID));

                            // 判断是不是工厂默认配置文件
                            if (LEDConfigManager.IsDefaultConfig)
                            {
                                logger.Info(DeviceInfo.ID + "的普通灯效配置是默认配置");
                            }

                            // 重置为默认灯效
                            nordeTiaEasyCalc_LEDParameter LEDParameter = new nordeTiaEasyCalc_LEDParameter
                            {
                                Brightness = LEDConfigManager.Config.Bri / 255f,
                                Direction = LEDConfigManager.Config.Dir,
                                LEDType = ToLEDType(LEDConfigManager.Config.SelectEffect),
                                Speed = LEDConfigManager.Config.Speed,
                                LEDCount = 100,
                                FPS = LEDFPS,  // 灯控性能模式 20 30 40 50 60
                                Sensitivity = 10
                            };

                            // Colour handling matches the global path: a colour is set only for an
                            // effect that has an EffectColors entry.
                            if (LEDConfigManager.Config.EffectColors != null && LEDConfigManager.Config.EffectColors.ContainsKey(LEDConfigManager.Config.SelectEffect))
                            {
                                LEDParameter.Color = ToRGB(LEDConfigManager.Config.EffectColors[LEDConfigManager.Config.SelectEffect]);

                            }
                            logger.Info("设置配置到" + DeviceInfo.ID + "普通灯效里面去");
                            // Each call disarms the status display and routes by the device's
                            // stored type and index. The per-device path never leaves the
                            // temperature callbacks active.
                            SetLightingEffect(DeviceInfo.ID, LEDParameter);
                        }


                    }
                }
                else
                {
                    // 仅关闭灯光灯效
                    nordeTiaEasyCalc_LEDParameter LEDParameter = new nordeTiaEasyCalc_LEDParameter
                    {
                        Brightness = globalLightingConfigManager.Config.Bri / 255f,
                        Speed = globalLightingConfigManager.Config.Speed,
                        Direction = globalLightingConfigManager.Config.Dir,
                        LEDType = nordeTiaEasyCalc_LEDType.Use_NONE,  // 关闭灯光
                        LEDCount = globalLightingConfigManager.Config.LEDCount,
                        FPS = LEDFPS,  // 灯控性能模式 20 30 40 50 60
                        Sensitivity = 10
                    };
                    logger.Info("关闭灯光");

                    Thread.Sleep(100);
                    // Runs even when no devices were discovered, because this branch has no
                    // empty-list return. Use_NONE goes to every device object through the sync
                    // path.
                    SetAtmosSyncLightingEffect(LEDParameter);
                }
            }
            catch (Exception ex)
            {
                logger.Error("初始化LED异常");
                logger.Error(ex.ToString());
            }
        }

        // 配置文件里的灯效与颜色换成计算器的：灯效按值对应（同值有别名，ToString 给哪个名字都可能），设备页的灯效对到计算器里
        // 同义的一项（Reactive 只在能连外部灯光同步时提供）；静态和计算器没有的（Meteor、TurnOn_TurnOff、Spectrum、电源）用静态
        private static nordeTiaEasyCalc_LEDType ToLEDType(evreNia_LEDCalc_LightingEffect effect) => effect switch
        {
            evreNia_LEDCalc_LightingEffect.None => nordeTiaEasyCalc_LEDType.None,
            evreNia_LEDCalc_LightingEffect.Sleep => nordeTiaEasyCalc_LEDType.Sleep,
            evreNia_LEDCalc_LightingEffect.Breath => nordeTiaEasyCalc_LEDType.Breath,
            evreNia_LEDCalc_LightingEffect.ColorCycle => nordeTiaEasyCalc_LEDType.ColorCycle,
            evreNia_LEDCalc_LightingEffect.Rainbow => nordeTiaEasyCalc_LEDType.Rainbow,
            evreNia_LEDCalc_LightingEffect.Tune => nordeTiaEasyCalc_LEDType.Tune,
            evreNia_LEDCalc_LightingEffect.Flicker => nordeTiaEasyCalc_LEDType.Flicker,
            evreNia_LEDCalc_LightingEffect.Lightning => nordeTiaEasyCalc_LEDType.Lightning,
            evreNia_LEDCalc_LightingEffect.Music => nordeTiaEasyCalc_LEDType.Music,
            evreNia_LEDCalc_LightingEffect.RazerConnect or evreNia_LEDCalc_LightingEffect.Reactive => nordeTiaEasyCalc_LEDType.RazerConnect,
            evreNia_LEDCalc_LightingEffect.StarryNight => nordeTiaEasyCalc_LEDType.StarryNight,
            evreNia_LEDCalc_LightingEffect.MusicA => nordeTiaEasyCalc_LEDType.MusicA,
            evreNia_LEDCalc_LightingEffect.StatusDisplay => nordeTiaEasyCalc_LEDType.StatusDisplay,
            evreNia_LEDCalc_LightingEffect.RainInWindow => nordeTiaEasyCalc_LEDType.Raining,
            evreNia_LEDCalc_LightingEffect.HorseRace => nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_MARQUEE,
            evreNia_LEDCalc_LightingEffect.Wave => nordeTiaEasyCalc_LEDType.nordeTiaEasyCalc_LED_WAVE,
            evreNia_LEDCalc_LightingEffect.Custom => nordeTiaEasyCalc_LEDType.RGB_Custom,
            _ => nordeTiaEasyCalc_LEDType.Static,
        };
        /// <summary>
        /// Copies the three channels of a config ColorRGB into the calculator RGB for the
        /// EffectColors lookups above.
        /// </summary>
        private static RGB ToRGB(ColorRGB color) => new RGB { R = color.R, G = color.G, B = color.B };

        /// <summary>
        /// 获取空间灯控坐标的最小矩形
        /// </summary>
        /// <param name="SpaceLightModels"></param>
        /// <returns></returns>
        private MinRect GetMinRect(List<SpaceLightModel> SpaceLightModels)
        {
            #region 所有参与灯光的单灯元灯设备的坐标集合
            // Collects the same points InitConfig generates before the origin shift, using the
            // same LEDSort rules. It covers every model regardless of IsJoin and without the
            // 100-point cap.
            List<evreNia.Contracts.LED.nordeTiaSpaceCalc_Point> LEDDataParameters = new List<evreNia.Contracts.LED.nordeTiaSpaceCalc_Point>();

            foreach (var item in SpaceLightModels)
            {
                switch (item.LEDSort)
                {
                    // 右
                    case 0:
                        foreach (var coordinateData in item.CoordinateDatas)
                        {

                            for (int i = 0; i < coordinateData.LEDCount; i++)
                            {
                                // 取边界值
                                if ((int)coordinateData.StartCol + i >= 0 && (int)coordinateData.StartCol + i <= 100 && (100 - (int)coordinateData.StartRow >= 0) && (100 - (int)coordinateData.StartRow <= 100))
                                {
                                    evreNia.Contracts.LED.nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new evreNia.Contracts.LED.nordeTiaSpaceCalc_Point
                                    {
                                        X = (int)coordinateData.StartCol + i,
                                        Y = 100 - (int)coordinateData.StartRow
                                    };
                                    LEDDataParameters.Add(nordeTiaSpaceCalc_Point);
                                }
                            }
                        }
                        break;
                    case 1://下
                        foreach (var coordinateData in item.CoordinateDatas)
                        {

                            // For LEDSort 1, the range check here is applied to 100 - StartRow -
                            // i, the final Y value of each point.
                            for (int i = 0; i < coordinateData.LEDCount; i++)
                            {
                                // 取边界值
                                if ((int)coordinateData.StartCol >= 0 && (int)coordinateData.StartCol <= 100 && (100 - (int)coordinateData.StartRow - i >= 0) && (100 - (int)coordinateData.StartRow - i <= 100))
                                {
                                    evreNia.Contracts.LED.nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new evreNia.Contracts.LED.nordeTiaSpaceCalc_Point
                                    {
                                        X = (int)coordinateData.StartCol,
                                        Y = 100 - (int)coordinateData.StartRow - i
                                    };
                                    LEDDataParameters.Add(nordeTiaSpaceCalc_Point);

                                }
                            }
                        }
                        break;
                    case 3:

                        foreach (var coordinateData in item.CoordinateDatas)
                        {
                            // 取边界值
                            if ((int)coordinateData.StartCol >= 0 && (int)coordinateData.StartCol <= 100 && (100 - (int)coordinateData.StartRow >= 0) && (100 - (int)coordinateData.StartRow <= 100))
                            {
                                evreNia.Contracts.LED.nordeTiaSpaceCalc_Point nordeTiaSpaceCalc_Point = new evreNia.Contracts.LED.nordeTiaSpaceCalc_Point
                                {
                                    X = (int)coordinateData.StartCol,
                                    Y = 100 - (int)coordinateData.StartRow
                                };
                                LEDDataParameters.Add(nordeTiaSpaceCalc_Point);
                            }

                        }
                        break;
                }


            }
            #endregion 获取所有的绘制点

            // 这里限定为100*100 的灯怒长宽高
            if (LEDDataParameters == null || LEDDataParameters.Count == 0)
            {
                // Null when no model yields a point inside 0–100.
                return null;
            }

            int MinX = 1;//最小X值
            int MinY = 1;//最小Y值
            int MaxX = 1;//最大X值
            int MaxY = 1;//最大Y值

            List<int> xList = new List<int>();
            List<int> yList = new List<int>();
            for (int i = 0; i < LEDDataParameters.Count; i++)
            {
                var temp = LEDDataParameters[i];
                xList.Add(temp.X);
                yList.Add(temp.Y);
            }

            MinX = xList.Min();
            MaxX = xList.Max();
            MinY = yList.Min();
            MaxY = yList.Max();
            // Width and height count cells inclusively: X from 10 to 12 gives width 3, and a
            // single point gives a 1 by 1 box at that point.
            return new MinRect
            {
                Width = MaxX - MinX + 1,
                Height = MaxY - MinY + 1,
                X = MinX,
                Y = MinY
            };
        }

        /// <summary>
        /// 获取显卡设备列表
        /// </summary>
        /// <returns></returns>
        public nordeTiaGCard_Device[] GetiGameGCardSpaceCalc()
        {
            // Returns the live array held by the device object. Changes to its elements are seen
            // by every later effect call.
            if (this.nordeTiaGCard != null)
            {
                return this.nordeTiaGCard.DeviceList;
            }
            return null;
        }

        /// <summary>
        /// 获取主板设备列表
        /// </summary>
        /// <returns></returns>
        public nordeTiaMBoard_Device[] GetiGameMBoardSpaceCalc()
        {
            if (this.nordeTiaMBoard != null)
            {
                return this.nordeTiaMBoard.DeviceList;
            }
            return null;
        }
        /// <summary>
        /// 获取内存设备
        /// </summary>
        /// <returns></returns>
        public nordeTiaDRAM_Device[] GetiGameDRAMSpaceCalc()
        {

            return this.nordeTiaDRAM.DeviceList;
        }



        /// <summary>
        /// 使用复杂计算库设置空间灯(把灯设备分区到空间坐标系)
        /// 需要注意在执行此方法前，需要去掉GAP和APP的主板灯光控制代码
        /// </summary>
        /// <param name="LEDDataParameters">设备-灯数集合</param>
        /// <param name="SpaceCalcParam">灯光效果</param>
        /// <returns></returns>
        public evreNia_Result SetSpaceCalc(List<evreNia.Contracts.LED.nordeTiaSpaceCalc_LEDDataParameter> LEDDataParameters, nordeTiaSpaceCalc_LEDParameter SpaceCalcParam)
        {
            //重置状态
            LEDParameter.LEDType = (nordeTiaEasyCalc_LEDType)(-1);

            // Disarms the status display, switches the synced calculator to Use_NONE through
            // InteGlobalLighting, and assigns each entry's point list to its matching device. The
            // space calculator gets the shared parameters last. Only that final call decides
            // Success; the per-device calls' return values are not read.
            bool ret = false;

            SpaceCalcParam.FPS = LEDFPS;
            logger.Info("设置空间灯控," + SpaceCalcParam.ToString());
            try
            {
                InteGlobalLighting();
                // 用过抢夺了灰度矩阵数据
                if (nordeTiaMBoard.DeviceList.Length != 0)
                {
                    for (int i = 0; i < nordeTiaMBoard.DeviceList.Length; i++)
                    {
                        // Every MBoard is put in space mode and all six of its point lists are
                        // cleared. Slots not named in LEDDataParameters therefore carry no points
                        // from an earlier layout.
                        nordeTiaMBoard.DeviceList[i].DeviceLEDMode = nordeTiaLEDCalcMode.Space;
                        nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_MBoard = default;
                        nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_12V_1 = default;
                        nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_12V_2 = default;
                        nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_5V_1 = default;
                        nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_5V_2 = default;
                        nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_5V_3 = default;
                    }
                }

                foreach (var item in LEDDataParameters)
                {
                    switch (item.DeviceType)
                    {
                        case evreNia_DeviceType.GCard:
                            if (nordeTiaGCard.DeviceList.Length != 0)
                            {
                                for (int i = 0; i < nordeTiaGCard.DeviceList.Length; i++)
                                {
                                    // 匹配类型设备
                                    if (nordeTiaGCard.DeviceList[i].DeviceID != item.DeviceId)
                                    {
                                        continue;
                                    }
                                    // GCard and DRAM entries match by exact DeviceID equality, and
                                    // the whole point list replaces the device's.
                                    nordeTiaGCard.DeviceList[i].DevicePointList = item.PointList;

                                    nordeTiaGCard.Set_SpaceCalc_Effects(nordeTiaGCard.DeviceList[i]);
                                }
                            }
                            break;
                        case evreNia_DeviceType.MBoard:
                            if (nordeTiaMBoard.DeviceList.Length != 0)
                            {
                                for (int i = 0; i < nordeTiaMBoard.DeviceList.Length; i++)
                                {
                                    // MBoard entries match when the entry's DeviceId contains the
                                    // board's DeviceID. Index picks which slot receives the
                                    // points. An Index outside 0–5 fills no slot but still
                                    // resubmits the board.
                                    if (item.DeviceId.Contains(nordeTiaMBoard.DeviceList[i].DeviceID))
                                    {

                                        switch (item.Index)
                                        {
                                            case 0:
                                                nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_MBoard = item.PointList;
                                                break;
                                            case 1:
                                                nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_12V_1 = item.PointList;
                                                break;
                                            case 2:
                                                nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_12V_2 = item.PointList;
                                                break;
                                            case 3:
                                                nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_5V_1 = item.PointList;
                                                break;
                                            case 4:
                                                nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_5V_2 = item.PointList;

                                                break;
                                            case 5:
                                                nordeTiaMBoard.DeviceList[i].DevicePointList.PointList_5V_3 = item.PointList;

                                                break;
                                        }

                                        // Submitted once per matching entry. A board with three
                                        // entries is submitted three times, each time with the
                                        // slots filled so far.
                                        nordeTiaMBoard.Set_SpaceCalc_Effects(nordeTiaMBoard.DeviceList[i]);
                                    }
                                }
                            }
                            break;
                        case evreNia_DeviceType.DRAM:
                            if (nordeTiaDRAM.DeviceList.Length != 0)
                            {
                                for (int i = 0; i < nordeTiaDRAM.DeviceList.Length; i++)
                                {
                                    // 匹配类型设备
                                    if (nordeTiaDRAM.DeviceList[i].DeviceID != item.DeviceId)
                                    {
                                        continue;
                                    }
                                    nordeTiaDRAM.DeviceList[i].DevicePointList = item.PointList;

                                    nordeTiaDRAM.Set_SpaceCalc_Effects(nordeTiaDRAM.DeviceList[i]);
                                }
                            }
                            break;
                    }
                }

                // 设置复杂计算器参数
                ret = nordeTiaSpaceCalcAPI.nordeTiaSpaceCalc_Set_Effects(SpaceCalcParam);

                return ret ? evreNia_Result.Success : evreNia_Result.Fail;
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }

            if (ret == false)
            {
                return evreNia_Result.Fail;
            }
            else
            {
                return evreNia_Result.Success;
            }
        }

        /// <summary>
        /// Uses a new GlobalLightingConfig when the manager has none. It then sends Use_NONE with
        /// the configured brightness, speed, direction and LED count through
        /// SetAtmosSyncLightingEffect, which also disarms the status display.
        /// </summary>
        private void InteGlobalLighting()
        {
            GlobalLightingConfig LEDConfig;
            if (globalLightingConfigManager.Config == null)
            {
                LEDConfig = new GlobalLightingConfig();
            }
            else
            {
                LEDConfig = globalLightingConfigManager.Config;
            }

            nordeTiaEasyCalc_LEDParameter LEDParameter = new nordeTiaEasyCalc_LEDParameter
            {
                Brightness = LEDConfig.Bri / 255f,
                Speed = LEDConfig.Speed,
                Direction = LEDConfig.Dir,
                LEDType = nordeTiaEasyCalc_LEDType.Use_NONE,
                LEDCount = LEDConfig.LEDCount,
                FPS = LEDFPS,  // 灯控性能模式 20 30 40 50 60
                Sensitivity = 10
            };
            SetAtmosSyncLightingEffect(LEDParameter);
        }

        /// <summary>
        /// Stops only the space calculator; the synced calculator and IsInited are untouched. Fail
        /// is returned only when the stop throws.
        /// </summary>
        public evreNia_Result StopSpaceCalc()
        {
            bool status = false;
            try
            {
                nordeTiaSpaceCalcAPI.nordeTiaSpaceCalc_Stop();
                return evreNia_Result.Success;
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
            if (status == false)
            {
                return evreNia_Result.Fail;
            }
            else
            {
                return evreNia_Result.Success;
            }
        }

        /// <summary>
        /// Subscribed by Init. IsStart calls nordeTiaGCard_Star and otherwise nordeTiaGCard_Stop,
        /// so only the GCard API is affected. A null argument is ignored.
        /// </summary>
        private void ConstConfig_EffectEvent(object sender, EffectEventArgs e)
        {
            if (e != null)
            {
                if (e.IsStart)
                {
                    evreNia.Contracts.LED.nordeTiaGCard_API.nordeTiaGCard_Star();
                }
                else
                {
                    evreNia.Contracts.LED.nordeTiaGCard_API.nordeTiaGCard_Stop();
                }
            }
        }

        /// <summary>
        /// Runs InitConfig directly, outside lockobject and regardless of IsInited, against the
        /// DeviceInfos from the last Init.
        /// </summary>
        public void InitLightingEffect()
        {
            this.InitConfig();
        }

        /// <summary>
        /// 开启电竞模式
        /// </summary>
        /// <returns></returns>
        public evreNia_Result StartPerformanceMode()
        {
            // Returns Success unless SetPerformanceMode throws. The mode is not written back to
            // GlobalLightingConfig, so the next InitConfig restores the saved
            // IsOpenPerformanceMode.
            bool status = false;

            try
            {
                SetPerformanceMode(nordeTiaLEDPerformanceMode.Open);
                return evreNia_Result.Success;
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
            if (status == false)
            {
                return evreNia_Result.Fail;
            }
            else
            {
                return evreNia_Result.Success;
            }
        }
        /// <summary>
        /// 关闭电竞模式
        /// </summary>
        /// <returns></returns>
        public evreNia_Result StopPerformanceMode()
        {
            // Same as StartPerformanceMode with the Close mode, and equally overridden by the
            // saved setting on the next InitConfig.
            bool status = false;

            try
            {
                SetPerformanceMode(nordeTiaLEDPerformanceMode.Close);
                return evreNia_Result.Success;
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
            if (status == false)
            {
                return evreNia_Result.Fail;
            }
            else
            {
                return evreNia_Result.Success;
            }
        }

        private void SetPerformanceMode(nordeTiaLEDPerformanceMode nordeTiaLEDPerformanceMode)
        {
            logger.Info("设置显卡性能模式开启：" + (nordeTiaLEDPerformanceMode == nordeTiaLEDPerformanceMode.Open).ToString());
            // 设置性能模式
            if (this.nordeTiaGCard != null)
            {
                // Applies the mode to every GCard in DeviceList, including cards that
                // GetDeviceInfos left out for having no LEDs. MBoard and DRAM are not affected.
                foreach (var item in this.nordeTiaGCard.DeviceList)
                {
                    this.nordeTiaGCard.Set_PerformanceMode(item, nordeTiaLEDPerformanceMode);
                }
            }
        }

        /// <summary>
        /// 实验性测试扩展方法
        /// </summary>
        /// <param name="DeviceType">设备类型</param>
        /// <param name="Id">设备ID</param>
        /// <param name="Index">设备下标</param>
        /// <param name="SelectedIndex">实验效果对应的下拉列表下标</param>
        /// <returns></returns>
        public evreNia_Result LEDBeta(evreNia_DeviceType DeviceType, string Id, int Index, int SelectedIndex)
        {
            // Records whether any device matched Id. Fail therefore means no match or an
            // exception; the results of the test calls themselves are not read.
            bool status = false;
            try
            {
                switch (DeviceType)
                {
                    case evreNia_DeviceType.GCard:

                        if (nordeTiaGCard.DeviceList.Length != 0)
                        {
                            for (int i = 0; i < nordeTiaGCard.DeviceList.Length; i++)
                            {
                                // 匹配类型设备
                                if (nordeTiaGCard.DeviceList[i].DeviceID != Id)
                                {
                                    continue;
                                }
                                // Every GCard with an exactly equal DeviceID is tested, not just
                                // the first.
                                nordeTiaGCard.Set_DeviceLEDTest(nordeTiaGCard.DeviceList[i], SelectedIndex);
                                status = true;
                            }
                        }
                        break;
                    case evreNia_DeviceType.MBoard:
                        if (nordeTiaMBoard.DeviceList.Length != 0)
                        {
                            for (int i = 0; i < nordeTiaMBoard.DeviceList.Length; i++)
                            {
                                // MBoard matching uses containment like SetSpaceCalc, so the Id
                                // may carry more than the board's DeviceID.
                                if (Id.Contains(nordeTiaMBoard.DeviceList[i].DeviceID))
                                {

                                    // Index 0 to 5 selects the channel value passed to
                                    // Set_DeviceLEDTest. Any other Index makes no call but still
                                    // counts the board as matched.
                                    switch (Index)
                                    {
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
                        break;
                    case evreNia_DeviceType.DRAM:

                        if (nordeTiaDRAM.DeviceList.Length != 0)
                        {
                            for (int i = 0; i < nordeTiaDRAM.DeviceList.Length; i++)
                            {
                                // 匹配类型设备
                                if (nordeTiaDRAM.DeviceList[i].DeviceID != Id)
                                {
                                    continue;
                                }
                                nordeTiaDRAM.Set_DeviceLEDTest(nordeTiaDRAM.DeviceList[i], SelectedIndex);
                                status = true;
                            }
                        }
                        break;
                }
                return status ? evreNia_Result.Success : evreNia_Result.Fail;
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
            if (status == false)
            {
                return evreNia_Result.Fail;
            }
            else
            {
                return evreNia_Result.Success;
            }
        }

        /// <summary>
        /// 设置状态显示灯效
        /// </summary>
        /// <param name="lightingParam"></param>
        /// <param name="IsCheckedCPU"></param>
        /// <param name="MinTemp"></param>
        /// <param name="MaxTemp"></param>
        /// <returns></returns>
        public evreNia_Result SetStatusDisplayEffects(nordeTiaEasyCalc_LEDParameter lightingParam, bool IsCheckedCPU, double MinTemp , double MaxTemp)
        {
            // Stores the parameter, source and bounds and returns Success without sending
            // anything. StatusDisplayType is reset to None so the next CPU or GPU reading always
            // paints. The callbacks only act when the stored parameter's LEDType is
            // Use_STATUS_DISPLAY_MONITORING.
            logger.Info("设置状态显示灯效");
            StatusDisplayType = StatusDisplayType.None;
            this.IsCheckedCPU = IsCheckedCPU;
            this.LEDParameter = lightingParam;
            this.MinTemp = MinTemp;
            this.MaxTemp = MaxTemp;
            return evreNia_Result.Success;
        }
    }
}
