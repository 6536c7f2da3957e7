/*
 * Defines the LCD5A contract, a split LCD variant whose settings are read and written as one
 * LCD5ASetting object. It also covers movie playback and deletion, image listing and asynchronous
 * upload, and declares a separate progress delegate type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using evreNia.LCD.CSharp.LCD4.Core;
using evreNia.Contracts.LCD;
using torveNex.Contracts.Hardware;

namespace evreNia.LCD.CSharp
{
    public interface ILCD5A : ILCDSplit
    {
        bool Enabled { get; set; }
        int UploadResult { get; }
        int UploadPercent { get; }

        void PlayMov(string movName);
        void DeleteMov(string lcdFileName);
        void ReloadMov();
        void SetOpType(int opType);

        List<LCD5AFileInfo> GetImages();
        double GetLCDSize();

        void SetDisplayModes(List<LCD5DisplayMode> mode);
        Task<bool> UploadImage(string lcdFileName, string uploadFileName);
        LCD5ASetting GetSetting();
        void SetSetting(LCD5ASetting setting);
        void SetLang(int lang);
        void SetSwitchTime(int time);
        void SetStartIMG(string name);
    }

    /// <summary>
    /// Has the same double-argument shape as LCD4A_UploadImageProgressFunc, but is declared
    /// separately.
    /// </summary>
    public delegate void LCD5A_UploadImgProgressFunc(double value);
}
