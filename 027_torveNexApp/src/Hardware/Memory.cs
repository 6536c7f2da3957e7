/*
 * Two numbered memory type lists: VideoMemoryType counts up from Other = 1 and MemoryType from
 * Unknown = 0. The numbers follow declaration order, so reordering members changes them.
 */
namespace torveNex.App.Hardware
{
    internal enum VideoMemoryType
    {
        Other = 1,
        Unknown,
        VRAM,
        DRAM,
        SRAM,
        WRAM,
        EDORAM,
        BurstSynchronousDRAM,
        PipelinedBurstSRAM,
        CDRAM,
        _3DRAM,
        SDRAM,
        SGRAM
    }

    internal enum MemoryType
    {
        Unknown,
        Other,
        DRAM,
        SynchronousDRAM,
        CacheDRAM,
        EDO,
        EDRAM,
        VRAM,
        SRAM,
        RAM,
        ROM,
        Flash,
        EEPROM,
        FEPROM,
        EPROM,
        CDRAM,
        _3DRAM,
        SDRAM,
        SGRAM,
        RDRAM,
        DDR,
        DDR2,
        DDR2FB,
        /// <summary>
        /// DDR3 jumps to 24, skipping 23 after DDR2FB = 22; FBD2 is then 25 and DDR4 26.
        /// </summary>
        DDR3 = 24,
        FBD2,
        DDR4
    }
}
