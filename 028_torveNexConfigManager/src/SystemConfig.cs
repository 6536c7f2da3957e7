/*
 * Settings about the machine as a whole; GFlops keeps the last measured GPU computing power.
 */
namespace torveNex.ConfigManager
{
    public class SystemConfig : IConfig
    {
        public double GFlops { get; set; }
    }
}
