/*
 * Declares the Mboard1 LCD contract, which mirrors the 5A service's calls except that the display
 * is driven by a list of queue items instead of display modes, and it has no SetOP or version
 * query.
 */
using evreNia.Contracts.LCD;
using System.Collections.Generic;

namespace torveNex.Contracts.LCD
{
    public interface ILCDMboard1APIService
    {
        void Enable(bool enable);
        void SetMovNmae(string movName);
        void DeleteMov(string lcdFileName);
        void SetItemList(List<LCDMboard1QueueItem> itemList);
        void UploadImage(string lcdFileName, string uploadFileName);
        void SetSwicthTime(int switchTime);
        void SetSetting(LCDMboard1Setting setting);  
        void DeleteMovWhiteList(List<string> list);
        LCDMboard1Setting GetSetting();
        void SetLang(int language);
        UploadResultInfo GetUploadResultInfo();
        List<LCDMboard1FileInfo> GetImages();
        double GetLCDSize();
        void SetStartIMG(string name);
    }
}
