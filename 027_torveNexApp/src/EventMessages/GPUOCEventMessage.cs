/*
 * Asks the graphics card overclocking page for a fan profile: 1 quiet, 2 standard, 3 full, 4 manual.
 */
namespace torveNex.App.EventMessages
{
    public class GPUOCEventMessage
    {
        public int Mode { get; set; }
    }
}
