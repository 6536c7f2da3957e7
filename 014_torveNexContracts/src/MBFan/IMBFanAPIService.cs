/*
 * Declares motherboard fan control: Load and Unload, readings of fans, temps, modes and RPM, and
 * per-fan-type fixed speed or SMART curve setting.
 */
using evreNia.Contracts.MBFan;
using System.Collections.Generic;

namespace torveNex.Contracts.MBFan
{
    public interface IMBFanAPIService
    {
        void Load();
        void Unload();
        bool GetLoadable();
        string GetChipName(string name = "");
        List<MBoardDataModel> GetFan();
        List<MBoardDataModel> GetTemp();
        void SetFanSpeed(string superIOFanType, uint num);
        void SetSMARTFan(string superIOFanType, List<Point> list = null);
        /// <summary>
        /// Sets curves for several fans in one call from PointModel entries, where SetSMARTFan
        /// targets a single fan type string.
        /// </summary>
        void SetSMARTFanAll(List<PointModel> pointModels);
    
        List<MBoardDataModel> GetFanMode();
        Point GetSMARTFanPointCurrent(string superIOFanType);
        List<Point> GetSMARTFanPointList(string superIOFanType);
        void ReloadConfig();
        List<MBoardDataModel> GetFanRPM();
        void CoreSetFan(int mode = 1);
    }
}
