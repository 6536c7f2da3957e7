/*
 * Chip kinds; ERRO is 0, so an unset Chip_Type reads ERRO.
 */
namespace torveNex.Contracts.LED
{
    public enum ChipType
    {
        ERRO,
        CMedia,

    }
}
