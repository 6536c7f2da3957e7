/*
 * Plain holder for one disk's name, size, temperature and life values.
 */
namespace torveNex.Contracts.Hardware
{
    public class DiskInfo
    {
        public string Name { get; set; }

        public double Size { get; set; }

        public double Temp { get; set; }

        public double Life { get; set; }
    }
}
