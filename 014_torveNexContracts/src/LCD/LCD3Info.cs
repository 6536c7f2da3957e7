/*
 * LCD3 device details that extend LCDInfo, so each also carries its LCD_IC_VERSION; ILCDAPIService
 * returns them in a dictionary of their own.
 */
using evreNia.Contracts.LCD;

namespace torveNex.Contracts.LCD
{
    public class LCD3Info : LCDInfo
    {
        public string Name
        {
            get;
            set;
        }
        public string FWVersion
        {
            get;
            set;
        }
        public int FWType
        {
            get;
            set;
        }
        public string COMName
        {
            get;
            set;
        }

    }
}
