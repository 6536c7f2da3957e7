/*
 * Plain data holder for capability switches. A Support_BIT instance exposes public fields with
 * default values and no methods, so nothing enforces consistency between fields or any order of
 * assignment. Every flag starts off except FanOffset, and UI_StyleID starts at 1. Related values
 * are grouped into nested classes whose instances are created with the parent. Customer gives
 * names to the numeric edition codes.
 */
namespace GalvaLia
{
    public class Support_BIT
    {
        public bool OC_CPU = false;
        public bool OC_MEM = false;
        public bool OC_GPU = false;
        public bool _3DHP = false;
        public bool ESS = false;
        public bool Switch_MSHybrid_DGPU = false;
        public bool LightBar = false;
        public bool LOGO = false;
        public bool FanLess = false;
        public bool UWP_PowerMode = false;
        public bool UWP_Flexikey = false;
        public bool UWP_FlexiAccess = false;
        public bool UWP_PerkeyKB = false;
        public bool UWP_RGBKB = false;
        public bool UWP_GPUOC = false;
        public bool UWP_CPUOC = false;
        public bool UWP_FanSetting = false;
        public bool MaxQ = false;
        /// <summary>
        /// Byte edition code whose default 0 matches Customer.Standard; casting it to Customer
        /// names codes 0 through 9, while any other byte gives an unnamed enum value.
        /// </summary>
        public byte CustomerID = 0;
        public bool AntiDust_Fan = false;
        /// <summary>
        /// The only flag that starts true, so reading it before any assignment reports fan offset
        /// as enabled.
        /// </summary>
        public bool FanOffset = true;
        public bool ACPIBridge_Load_Default = false;
        public bool ECUpdate = false;
        public int UI_StyleID = 1;

        /// <summary>
        /// These three nested objects are created with the parent, so they are non-null until
        /// something reassigns them.
        /// </summary>
        public WMI_4_Sub8 wmi_4_sub8 = new WMI_4_Sub8();
        public WMI_13 wmi_13 = new WMI_13();
        public WMI_17 wmi_17 = new WMI_17();

        public class WMI_13 {
            public int KBType = 0 ;
        }

        public class WMI_17 {
            public int CustomID = 0;
        }

        public class WMI_4_Sub8 { 
            public int SupportBIOSFeatureList_Version = 0;
            public bool SupportCheckNotAirplaneOsd = false;
            public bool CPUOC = false;
            public bool DTT = false;
            public bool AMD_ManualMode = false;
            public bool UWP_PgUpDnKey = false;
            public bool UWP_CCFunction = false;
            public bool TurboFan = false;
            public bool PowerModeBit = false;
            public bool PowerModeBit_Quite = false;
            public bool PowerModeBit_PowerSaving = false;
            public bool PowerModeBit_Performance = false;
            public bool PowerModeBit_Entertainment = false;
            public int PowerModeUI_ID = 0;
            public bool SupportMSHybrid_dGPU_iGPUSwicth = false;
            public bool SupportNVIDIAPowerOff = false;
            public bool Support_Slow_fan = false;
        }

        /// <summary>
        /// Values run consecutively from 0, so a code converts to its name by a plain cast.
        /// </summary>
        public enum Customer
        {
            Standard = 0,
            Braritix = 1,
            SOLRELOR = 2,
            Dorletia = 3,
            Gigabyte = 4,
            MIVOLIX = 5,
            Britedor = 6,
            SOLLELOR = 7,
            BRABETEC = 8,
            FENVEBEX = 9,
        }

        public bool MonitorLowRefreshRate = false;
        public bool APP_FanSpeedSetting = false;
        public bool APP_LEDKeyboardSetting = false;
        public bool APP_Flexikey = false;
    }
}
