/*
 * Asks the board's CPU fan page for a fan profile: 1 quiet, 2 standard, 3 full, 4 manual.
 */
namespace torveNex.App.EventMessages
{
    public class CPUOCEventMessage
    {
        public int Mode { get; set; }
    }
}
