/*
 * Lighting version codes with explicit values; GALAXY4 and Lighting_ADDRESS share 4129 with
 * GCard_2020_AD, so formatting 4129 yields one of the three names, not a specific one.
 */
namespace torveNex.Contracts.LED
{
    public enum evreNia_LightingVersion
    {
        Unknow = 0,
        GCard_Simple = 4096,
        GCard_Simple1_1 = 4097,
        GCard_N = 4112,
        GCard_V = 4113,
        GCard_RNG = 4114,
        GCard_Kudan = 4115,

        GCard_2020_Vulcan = 4128,
        GCard_2020_AD = 4129,
        GALAXY4 = GCard_2020_AD,
        Lighting_ADDRESS = GCard_2020_AD,


        MBoard_1 = 8192,
        MBoard_2 = 8208,
        MBoard_3 = 8209,
        MBoard_4 = 8210,
        MBoard_5 = 8211,
        MBoard_6 = 8212,

        DRAM_1 = 12288,
        DRAM_2 = 12289,
    }
}
