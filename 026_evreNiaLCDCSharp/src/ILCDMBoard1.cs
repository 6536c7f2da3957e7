/*
 * Defines the ILCDMBoard1 split LCD contract: whole-settings get and set, movie and image
 * management, asynchronous upload, and a display queue passed as one list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using evreNia.Contracts.LCD;

namespace evreNia.LCD.CSharp
{
    public interface ILCDMBoard1:ILCDSplit
    {
        bool Enabled { get; set; }
        int UploadResult { get; }
        int UploadPercent { get; }
        void PlayMov(string movName);
        void DeleteMov(string lcdFileName);
        void ReloadMov();
        List<LCDMboard1FileInfo> GetImages();
        double GetLCDSize();
        void SetItemList(List<LCDMboard1QueueItem> itemList);
        Task<bool> UploadImage(string lcdFileName, string uploadFilePath);
        LCDMboard1Setting GetSetting();
        void SetSetting(LCDMboard1Setting setting);
        void SetLang(int lang);
        void SetSwitchTime(int time);
        void SetStartIMG(string name);
        /// <summary>
        /// Takes no argument, unlike ILCD5A, which sets its operation through SetOpType(int).
        /// </summary>
        void PlayOp();
    }
}
