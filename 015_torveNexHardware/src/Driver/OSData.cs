/*
 * Holds three settable text properties, an ID, a code and a name, with no logic.
 */
namespace torveNex.Hardware.Driver
{
    public class OSData
    {
        public string ID
        {
            get;set;
        }

        public string Code
        {
            get;set;
        }

        public string Name
        {
            get;set;
        }
    }
}
