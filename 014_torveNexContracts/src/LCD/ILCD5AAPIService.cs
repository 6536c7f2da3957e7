/*
 * Declares the 5A LCD panel contract: like the 4 service for files and enabling, but settings
 * travel as one LCD5ASetting, plus SetOP and a version query.
 */
using evreNia.Contracts.LCD;
using System.Collections.Generic;

namespace torveNex.Contracts.LCD
{
    public interface ILCD5AAPIService
    {
        void Enable(bool enable);
        void SetMovNmae(string movName);
        void DeleteMov(string lcdFileName);
        void SetDisplayModes(List<LCD5DisplayMode> lcd5DisplayMode);
        void UploadImage(string lcdFileName, string uploadFileName);
        /// <summary>
        /// Sets only the switch time; there is no auto flag here, unlike the 4 service.
        /// </summary>
        void SetSwicthTime(int switchTime);
        void SetSetting(LCD5ASetting setting);
        void DeleteMovWhiteList(List<string> list);
        LCD5ASetting GetSetting();
        void SetLang(int language);
        UploadResultInfo GetUploadResultInfo();
        List<LCD5AFileInfo> GetImages();
        double GetLCDSize();
        void SetStartIMG(string name);
        void SetOP(int isVulcan);
        LCD_IC_VERSION GetVersion();
    }
}
