/*
 * Defines the LCD4 device contract on top of ILCD. It covers configurable properties, setters that
 * push CPU, fan and name data, and movie and image management. Image upload is asynchronous, and
 * its state is also exposed through get-only result and percent values.
 */
using evreNia.Contracts.LCD;
using evreNia.LCD.CSharp.LCD4.Core;
using torveNex.Contracts.Hardware;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace evreNia.LCD.CSharp
{
    /// <summary>
    /// LCD4 Product Type
    /// </summary>
    public interface ILCD4 : ILCD
    {
        int Language { get; set; }
        bool Enabled { get; set; }
        int SwitchTime { get; set; }
        string MovName { get; set; }
        int BackgroundOpacity { get; set; }
        LCD4ACore.LCD4AOPType OpType { get; set; }

        string GetComName();
        /// <summary>
        /// Get-only, and kept apart from the bool that the task returned by UploadImage yields.
        /// </summary>
        int UploadResult { get; }
        int UploadPercent { get; }

        void SetCpuInfo(CPULoadInfo loadInfo);
        LCD4ASetting GetSetting();
        void SetSystemFanInfo(SystemFanInfo loadInfo);
        void SetMainBoardFanInfo(int loadInfo);
        int Brightness { get; set; }

        void SetMovNmae(string movName);
        void DeleteMov(string lcdFileName);
        void ReloadMov();
        void SetCPUName(string CPUName);
        /// <summary>
        /// Overloaded with an integer code and with a bool, the same type as IsVulcan.
        /// </summary>
        void SetBootAnimation(int opType);
        void SetBootAnimation(bool isVulcan);

        List<LCD4AFileInfo> GetImages();
        double GetLCDSize();
        void SetDisplayModes(IEnumerable<LCD4DisplayMode> DisplayModes);
        Task<bool> UploadImage(string lcdFileName, string uploadFileName);
        void SetStartIMG(string lcdFileName);
        bool IsCom();
        bool IsVulcan { get; set; }
    }
}
