/*
 * Nine boolean flags, one per onboard driver category, with no logic; each one is false until set.
 */
namespace torveNex.Contracts.Driver
{
    public class MotherBoardDriver
    {
        public bool IntelGCard;
        public bool IntelMe;
        public bool IntelWIFIAndBlue;
        public bool IntelChipSet;
        public bool IntelNet;
        public bool IntelAudio;
        public bool RealtekAudio;
        public bool RealtekNet;
        public bool IntelSerialIO;
    }
}
