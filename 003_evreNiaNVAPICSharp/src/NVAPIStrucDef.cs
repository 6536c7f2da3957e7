/*
 * Declares the enums and sequential structs that carry card identity, fan, clock, temperature and
 * history data across the native boundary for the methods in NVAPIInterface. Every struct is laid
 * out field by field in declaration order. Fixed arrays and strings are marshaled inline with
 * lengths from ConstDef or local constants, so field order, types and array sizes together set
 * each unmanaged size the native side must match. bool fields marshal as 4-byte BOOL values by
 * default. Many enums give several names to one value, so code that turns values back into names
 * may get any alias.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace evreNia.NVAPI.CSharp
{
    #region 自定义结构体定义
    //板卡类型
    public enum evreNia_CardBrandType
    {
        /// <summary>
        /// Values 0 to 6 travel as ints in evreNia_CardInfo.cardBrandType. BattleAX, CARD_BATTLEAX
        /// and BATTLE all equal 2, and CARD_COLORFIRE equals 4.
        /// </summary>
        CBT_Normal = 0,  //非iGame板卡
        CBT_nordeTia = 1,
        CBT_BattleAXE = 2,  //BattleAXE板卡
        CBT_Other = 3,
        BattleAX = CBT_BattleAXE,
        CARD_BATTLEAX = CBT_BattleAXE,
        Colorful_DLC = 4,
        CARD_COLORFIRE = Colorful_DLC,
        BATTLE = CBT_BattleAXE,
        // 027 HardwareControl1 版：其他品牌的板卡
        ROG = 5,
        WIND_FORCE = 6,
    };

    //板卡系列
    public enum evreNia_CardMainType
    {
        CMT_Normal = 0,
        CMT_Vulcan = 1,
        CMT_Neptune = 2,
        CMT_Kudan = 3,
        CMT_Customization = 4,
        CMT_Advanced = 5,
        CMT_Ultra = 6,
        evreNia_Det = CMT_Vulcan, CARD_VULCAN = CMT_Vulcan,
        evreNia_Det2 = CMT_Neptune, CARD_NEPTUNE = CMT_Neptune,
        evreNia_Det3 = CMT_Kudan, CARD_KUDAN = CMT_Kudan,
        evreNia_Det4 = CMT_Customization, CARD_CUSTOMIZATION = CMT_Customization,
        evreNia_Det5 = CMT_Advanced, CARD_ADVANCED = CMT_Advanced,
        evreNia_Det6 = CMT_Ultra, CARD_ULTRA = CMT_Ultra,
        /// <summary>
        /// evreNia_Det0 and CARD_MINI take 7, the first value past the CMT_ range.
        /// </summary>
        evreNia_Det0 = 7, CARD_MINI = evreNia_Det0,
        cardMainType_Vulcan = CMT_Vulcan,
        cardMainType_Neptunus = CMT_Neptune,
        cardMainType_Kudan = CMT_Kudan,
        cardMainType_Scorpio = CMT_Customization,
        cardMainType_Twilight = CMT_Advanced,
        cardMainType_Quebec2 = CMT_Ultra,
        RTX30_28 = CMT_Ultra,
        VULCAN = CMT_Vulcan, NEPTUNE = CMT_Neptune, KUDAN = CMT_Kudan,
        CUSTOMIZATION = CMT_Customization, ADVANCED = CMT_Advanced, ULTRA = CMT_Ultra,
        // 027 HardwareControl1 版：VCARD 按名称中的 Ultra 处理，SWORDMAN 带 AD 风扇灯效
        VCARD = CMT_Ultra,
        SWORDMAN = CMT_Advanced,
        /// <summary>
        /// Members after GENERAL_GAME take implicit values: MMO 9, SHOOTING_GAME 10, BATTLE_GAME 11
        /// and NVAPI_CardMainType_Notebook 12. Inserting a member above them shifts every later
        /// value.
        /// </summary>
        GENERAL_GAME = 8,
        MMO,
        SHOOTING_GAME,
        BATTLE_GAME,
        NVAPI_CardMainType_Notebook,
    };

    //板卡类型
    public enum evreNia_CardSubType
    {
        CST_Normal = 0,
        CST_nordeTia_X = 1,
        CST_nordeTia_U = 2,
        CST_nordeTia_S = 3,
        CST_nordeTia_XT = 4,
        CST_nordeTia_UT = 5,
        CST_nordeTia_ST = 6,
        CST_nordeTia_AD = 7,
        CST_BattleAXE_W = 8,
        CST_BattleAXE_Slim = 9,
        CST_BattleAXE_Mini_LP_ODB = 10,
        CST_BattleAXE_Liquid = 11,
        CST_nordeTia_RNG = 12,
        CST_nordeTia_JD = 13,
        CST_nordeTia_Abroad = 14,
        /// <summary>
        /// evreNia_DetV_X reuses 1. Each later pair introduces a new value from 15 to 29, and
        /// evreNia_DetM has three names for 28.
        /// </summary>
        evreNia_DetV_X = CST_nordeTia_X,
        evreNia_DetV_W = 15, CARDS_VULCANW_INDEX = evreNia_DetV_W,
        evreNia_DetL = 16, CARDS_LAB_INDEX = evreNia_DetL,
        evreNia_DetL_Neptune = 17, CARDS_AD_YUMMYJELLY_INDEX = evreNia_DetL_Neptune,
        evreNia_DetA_BlackMyth_Wukong = 18, CARDS_ADVANCED_BLACKMYTH_WUKONG_INDEX = evreNia_DetA_BlackMyth_Wukong,
        evreNia_DetA_DOOM = 19, CARDS_ADVANCED_DOOM_INDEX = evreNia_DetA_DOOM,
        evreNia_DetA_Senna = 20, CARDS_ADVANCED_SENNA_INDEX = evreNia_DetA_Senna,
        evreNia_DetA_FRXCXXZ = 21, CARDS_ADVANCED_MAJESTICELF_INDEX = evreNia_DetA_FRXCXXZ,
        evreNia_DetU_W = 22, CARDS_ULTRA_W_INDEX = evreNia_DetU_W,
        evreNia_DetU_DUO = 23, CARDS_ULTRA_DUO_INDEX = evreNia_DetU_DUO,
        evreNia_DetU_W_DUO = 24, CARDS_ULTRA_WDUO_INDEX = evreNia_DetU_W_DUO,
        evreNia_DetU_007 = 25, CARDS_ULTRA_007_INDEX = evreNia_DetU_007,
        evreNia_DetU_FRXCXXZ = 26, CARDS_ULTRA_MAJESTICELF_INDEX = evreNia_DetU_FRXCXXZ,
        evreNia_DetU_Wuthering_Waves = 27, CARDS_ULTRA_WUTHERINGWAVES_INDEX = evreNia_DetU_Wuthering_Waves,
        evreNia_DetM = 28, CARDS_MINI_INDEX = evreNia_DetM, MINI = evreNia_DetM,
        evreNia_DetM_W = 29, CARDS_MINI_W_INDEX = evreNia_DetM_W,
        /// <summary>
        /// NVIDIA_5090 is 30 and has no alias.
        /// </summary>
        NVIDIA_5090 = 30,
    };

    public enum evreNia_CardFreClockingType
    {
        /// <summary>
        /// CFCT_SOC (2) is the only value here without an alias.
        /// </summary>
        CFCT_Normal = 0,
        CFCT_OC = 1,
        CFCT_SOC = 2,
        CFCT_XOC = 3,
        Oc = CFCT_OC, CARD_OC = CFCT_OC,
        X_Oc = CFCT_XOC, CARD_XOC = CFCT_XOC,
    };

    //板卡信息
    [StructLayout(LayoutKind.Sequential)]
    public struct evreNia_CardInfo
    {
        /// <summary>
        /// Two 64-byte ANSI buffers, a UInt32, four 4-byte enums and an int make 152 bytes.
        /// </summary>
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = ConstDef.SHORT_STRING_MAX)]
        public string gpuName;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = ConstDef.SHORT_STRING_MAX)]
        public string displayName;

        public UInt32 subSystemId;

        public evreNia_CardBrandType cardBrandType;
        public evreNia_CardMainType cardMainType;
        public evreNia_CardSubType cardSubType;
        public evreNia_CardFreClockingType cardFreClockingType;
        public int cardIndex;
    };

    //板卡版本号信息
    [StructLayout(LayoutKind.Sequential)]
    public struct evreNia_BoardInfoOEM
    {
        /// <summary>
        /// Constants are not instance fields, so they size the arrays without adding to the layout:
        /// 16 + 20 + 3 + 1 + 504 = 544 bytes, all single bytes with no padding.
        /// </summary>
        const int NVAPI_GPU_MAX_PRODUCT_PART_NUMBER_LENGTH = 20;
        const int NVAPI_GPU_MAX_OEM_INFO_LENGTH = 504;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Byte[] boardNum;              // @nvi:readonly@

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NVAPI_GPU_MAX_PRODUCT_PART_NUMBER_LENGTH)]
        public Byte[] productPartNumber;             // @nvi:readonly@

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public Byte[] boardRevision;          // @nvi:readonly@

        public Byte boardType;                      // @nvi:readonly@

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NVAPI_GPU_MAX_OEM_INFO_LENGTH)]
        public Byte[] oemInfo;                 // @nvi:readonly@
    };

    //板卡温度信息
    [StructLayout(LayoutKind.Sequential)]
    public struct evreNia_BoardTempInfo
    {
        /// <summary>
        /// Values filled by GetBoardTempInfo, whose void return gives no failure indication; the
        /// sensor order matches the temperature I2C addresses in evreNia_I2CAdress.
        /// </summary>
        public int Mem1;
        /// <summary>
        /// Eight 4-byte fields make 32 bytes. Reordering them would attach every reading to the
        /// wrong name.
        /// </summary>
        public int Mem2;
        public int CoreMOS1;
        public int CoreMOS2;
        public int MemMOS;
        public int Fan;
        public int TBD1;
        public int TBD2;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct evreNia_Color
    {
        /// <summary>
        /// Three bytes with no padding.
        /// </summary>
        public byte r;
        public byte g;
        public byte b;
    }

    public enum evreNia_FanType
    {
        /// <summary>
        /// Only 0, 1 and 2 are distinct. Unique, Single and evreNia_FAN_TYPE_COOLER equal Old, and
        /// Multiple, Multi and evreNia_FAN_TYPE_MULTIFAN equal NewNv2018, so a switch can list only
        /// one name per value.
        /// </summary>
        Old = 0, 
        NewNv2018 = 1,  // nvapi 的方式
        NewColorful2018 = 2,  // 自有的方式
        Unique = Old,  // 单一风扇档位
        Multiple = NewNv2018,  // 按散热器分别设置
        evreNia_FAN_TYPE_COOLER = Unique,
        evreNia_FAN_TYPE_MULTIFAN = Multiple,
        Single = Unique,
        Multi = Multiple,
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct evreNia_FanArbiterInfo
    {
        /// <summary>
        /// Four bools, each a 4-byte BOOL by default, make 16 bytes per arbiter.
        /// </summary>
        public bool fanStopFeatureSupported;
        public bool fanStopFeatureEnableDefault;
        public bool fanStopActive;
        public bool fanStopFeatureEnable;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct evreNia_FanArbitersInfo
    {
        /// <summary>
        /// version, a 4-byte BOOL and count precede three 16-byte arbiters, for 4 + 4 + 4 + 48 = 60
        /// bytes.
        /// </summary>
        public UInt32 version;
        public bool supported;
        public UInt32 count;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ConstDef._MaxFanCount_)]
        public evreNia_FanArbiterInfo[] arbiterInfos;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct evreNia_FanCurvePts
    {
        /// <summary>
        /// A float and two UInt32 values, 12 bytes per point.
        /// </summary>
        public float fanTj;
        public UInt32 fanPwm;
        public UInt32 fanRpm;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct evreNia_FanCurveAdjControl
    {
        /// <summary>
        /// 4 + 3 × 12 = 40 bytes.
        /// </summary>
        public UInt32 policyIdx;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ConstDef.NV_GPU_CLIENT_FAN_POLICY_IIR_TJ_FIXED_DUAL_SLOPE_PWM_FAN_CURVE_PTS)]
        public evreNia_FanCurvePts[] fanCurvePts;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct evreNia_FanCurveAdjInfo
    {
        /// <summary>
        /// Three UInt32 fields before the points make 48 bytes. With bits counted from the lowest,
        /// a value of 5 (binary 101) marks the first and third fans.
        /// </summary>
        public UInt32 fanCurveAdjSupported; //一个bit 位代表一个风扇,从低到高
        public UInt32 arbiterMask;
        public UInt32 policyIdx;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ConstDef.NV_GPU_CLIENT_FAN_POLICY_IIR_TJ_FIXED_DUAL_SLOPE_PWM_FAN_CURVE_PTS)]
        public evreNia_FanCurvePts[] fanCurvePts;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct evreNia_FansCurveAdjInfo
    {
        /// <summary>
        /// 4 + 4 + 4 × 48 = 200 bytes. The array always marshals four entries whatever count says.
        /// </summary>
        public bool supported;
        public UInt32 count;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ConstDef.NV_GPU_CLIENT_FAN_POLICIES_NUM_POLICIES_MAX)]
        public evreNia_FanCurveAdjInfo[] curveAdjInfos;
    };

    //老的风扇信息结构体
    [StructLayout(LayoutKind.Sequential)]
    public struct evreNia_FanInfo
    {
        /// <summary>
        /// Nine UInt32 values, an int and a 4-byte bool give 44 bytes.
        /// </summary>
        public UInt32 DefaultMaxLevel;
        public UInt32 DefaultminLevel;
        public UInt32 currentMaxLevel;
        public UInt32 currentMinLevel;
        public UInt32 currentSpeed;            //当前转速
        public UInt32 maxSpeed;
        public UInt32 minSpeed;
        public UInt32 currentLevel;
        public UInt32 targetLevel;
        public int fanMode;               //0 自动 1自定义
        public bool isSupport;  //是否支持获取信息、写入控制
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct evreNia_FanInfoEx1
    {
        /// <summary>
        /// Unlike the other count-carrying structs, the array comes before count. The layout is 3 ×
        /// 44 = 132 bytes of fan entries, then count and fanType, 140 bytes in all.
        /// </summary>
        public const int _MaxFanCount_ = 3;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = _MaxFanCount_)]
        public evreNia_FanInfo[] fanInfo;
        
        public UInt32 count;
        public evreNia_FanType fanType;
    };

    //i2c 地址
    public enum evreNia_I2CAdress
    {
        /// <summary>
        /// The enum is int-based, so a value must be cast to byte for the nAddr parameter of
        /// WriteToi2c and ReadFromi2c. Every listed value fits in a byte.
        /// </summary>
        LCD1_ADRESS = 0x56,
        LED_ADRESS = 0x50,
        LCD2_ADRESS = 0x20,
        LCD3_ADRESS = 0x21,
        LED2_ADRESS = 0x58,
        FAN1_ADRESS = 0x60,
        LED3_ADRESS = 0x61,
        LED2_UPDATE_ADRESS = 0x10,
        MEM_ADRESS1 = 0x48,
        MEM_ADRESS2 = 0x4e,
        COSEMOS1_ADRESS = 0x4b,
        COSEMOS2_ADRESS = 0x4f,
        MEMMOS_ADRESS = 0x4c,
        FAN_ADRESS = 0x4d,
        TBD1_ADRESS = 0x49,
        TBD2_ADRESS = 0x4a
    }

    //频率
    [StructLayout(LayoutKind.Sequential)]
    public struct evreNia_FrequenceLimit 
    {
        /// <summary>
        /// Three ints and a 4-byte bool make 16 bytes.
        /// </summary>
        public int defaultFreq;
        public int minOverFreq;
        public int maxOverFreq;
        public bool isSupported;             //是否支持该功能
    };


    //Gpu、Memory、shader频率
    [StructLayout(LayoutKind.Sequential)]
    public struct evreNia_GpuAndMemoryClock
    {
        /// <summary>
        /// Three ints, 12 bytes, filled by GetNvClock, GetCurrentClock and GetNvCardClock.
        /// </summary>
        public int gpuClock;
        public int memoryClock;
        public int ShaderClock;
    };

    //频率锁定信息
    [StructLayout(LayoutKind.Sequential)]
    public struct evreNia_FrequencyLockInfo
    {
        //最大频率
        public bool limitMax;
        /// <summary>
        /// Each bool is a 4-byte BOOL, so the layout is 16 bytes with no padding. The MHz values
        /// are signed here although the lock calls take UInt32.
        /// </summary>
        public Int32 freqMHzMax;
        //最小频率
        public bool limitMin;
        public Int32 freqMHzMin;
    };

    //选择曲线类型
    public enum evreNia_HistoryInfoType
    {
        /// <summary>
        /// Passed by value to GetNvCardHistoryInfoMaxAndMin. Values run 0 to 13 without gaps, and
        /// the FanSpeed entries are consecutive, so fan n maps to 1 + n (fan 1 is 2).
        /// </summary>
        GPUFreClock = 0,
        MemFreClock = 1,
        FanSpeed1 = 2,
        FanSpeed2 = 3,
        FanSpeed3 = 4,
        Thermal = 5,
        Memory = 6,
        GPULoad = 7,
        Temp_Mem1 = 8,
        Temp_Mem2 = 9,
        Temp_CoseMOS1 = 10,
        Temp_CoseMOS2 = 11,
        Temp_MemMOS = 12,
        Temp_Fan = 13,
    };

    //根据曲线类型获得的最大最小值
    [StructLayout(LayoutKind.Sequential)]
    public struct evreNia_HistoryMaxAndMin
    {
        /// <summary>
        /// Two Int32 values, 8 bytes, filled by ref through GetNvCardHistoryInfoMaxAndMin. That
        /// call returns void, so the struct keeps its prior contents if nothing is written.
        /// </summary>
        public Int32 max;
        public Int32 min;
    };
    #endregion
}
