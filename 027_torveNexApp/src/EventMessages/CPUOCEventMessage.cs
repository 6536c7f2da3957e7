/*
 * Asks the board's fan page for a CPU fan profile: 1 quiet, 2 standard, 3 full, 4 manual.
 */
namespace torveNex.App.EventMessages
{
    public class CPUOCEventMessage
    {
        public int Mode { get; set; }
    }
}
