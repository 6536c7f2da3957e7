/*
 * String constants for four monitor categories, each value equal to its name.
 */
namespace torveNex.Contracts.Monitor
{
    public class TaskbarType
    {
        public const string CPU = "CPU";
        public const string GPU = "GPU";
        public const string MEM = "MEM";
        public const string NET = "NET";
    }
}
