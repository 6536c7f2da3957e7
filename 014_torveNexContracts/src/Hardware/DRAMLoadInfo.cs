namespace torveNex.Contracts.Hardware
{
    public class DRAMLoadInfo
    {
        public double TotalMemory
        {
            get;set;
        }

        public double UsedMemory
        {
            get;set;
        }

        public double AvailableMemory
        {
            get;set;
        }
    }
}
