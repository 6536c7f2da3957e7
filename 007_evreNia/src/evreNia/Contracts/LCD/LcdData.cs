/*
 * Two status bytes plus the chip version; a zeroed struct reads as version None.
 */
namespace evreNia.Contracts.LCD
{
    public struct LcdData
    {
        public byte currentDisplayMode;

        public byte flashStatus;

        public LCD_IC_VERSION version;
    }
}
