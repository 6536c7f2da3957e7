/*
 * Declares control of an LCD panel: enabling it, uploading, listing and deleting files, picking
 * the active file and start image, and sending display settings.
 */
using evreNia.Contracts.LCD;
using System.Collections.Generic;

namespace torveNex.Contracts.LCD
{
    public interface ILCD4APIService
    {
        void Enable(bool enable);
        void SetMovNmae(string movName);
        void DeleteMov(string lcdFileName);
        void SetDisplayModes(List<LCD4DisplayMode> lCD4DisplayModes);
        /// <summary>
        /// Sets brightness and background opacity together as two ints, where the 5A service passes
        /// a whole setting object.
        /// </summary>
        void SetSetting(int brightness, int backgroundOpacity);
        void DeleteMovWhiteList(List<string> list);
        void UploadImage(string lcdFileName, string uploadFileName);
        void SetSwicthSetting(bool isAuto, int switchTime);
        void SetDisplaySetting(int language);
        void SetBootAnimation(int opType);
        void SetStartIMG(string lcdFileName);
        LCD4ASetting GetSetting();
        UploadResultInfo GetUploadResultInfo();
        List<LCD4AFileInfo> GetImages();
        double GetLCDSize();
        void SetCPUName(string CpuName);

        bool IsCom();

    }
}
