/*
 * Frame-rate sample for one process: name, id, an integer frame rate and a double frame time.
 */
namespace torveNex.Contracts.PresentMon
{
    public class FramerateInfo
    {
        public string ProcessName
        {
            get;
            set;
        }
        public int ProcessId
        {
            get;
            set;
        }
        public int Framerate
        {
            get;
            set;
        }

        public double FramerateTime
        {
            get;
            set;
        }
    }
}
