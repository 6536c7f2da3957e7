/*
 * Defines the LCD service contract. It extends the shared LCD contract with lookup by ID, sensor
 * data forwarding, and access to the found panels and their LCD4 keys.
 */
using evreNia.LCD.CSharp;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LCD;
using System.Collections.Generic;


namespace dravoLia.Lite.Service
{
    public interface ILCDAPIService : torveNex.Contracts.LCD.ILCDAPIService
    {
        ILCD GetLCDToId(string id);
        void SetSystemFanInfo(SystemFanInfo x);
        void SetCpuInfo(CPULoadInfo x);
        void SetDramInfo(DRAMLoadInfo x);
        Dictionary<string, ILCD> GetLCDMessageInfos();
        List<string> GetLCD4Ids();
    }
}
