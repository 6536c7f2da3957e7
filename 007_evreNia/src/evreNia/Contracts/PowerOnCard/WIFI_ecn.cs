/*
 * Wi-Fi security modes numbered implicitly from OPEN at 0 to WPA2_WPA3_ENTERPRISE at 15, so member
 * order fixes each value.
 */
namespace evreNia.Contracts.PowerOnCard
{
    public enum WIFI_ecn
    {
        OPEN,
        WEP,
        WPA_PSK,
        WPA2_PSK,
        WPA_WPA2_PSK,
        WPA2_ENTERPRISE,
        WPA3_PSK,
        WPA2_WPA3_PSK,
        WAPI_PSK,
        OWE,
        WPA3_ENT_192,
        WPA3_EXT_PSK,
        WPA3_EXT_PSK_MIXED_MODE,
        DPP,
        WPA3_ENTERPRISE,
        WPA2_WPA3_ENTERPRISE,

    }
}
