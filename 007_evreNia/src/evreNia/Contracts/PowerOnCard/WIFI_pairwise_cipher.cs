/*
 * Pairwise cipher kinds 0 to 7; the last, Chinese-named member is 7.
 */
namespace evreNia.Contracts.PowerOnCard
{
    public enum WIFI_pairwise_cipher
    {
        None,
        WEP40,

        WEP104,

        TKIP,

        CCMP,

        TKIP_and_CCMP,

        AES_CMAC_128,

        未知,
    }
}
