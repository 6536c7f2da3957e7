/*
 * Controls the LCD3 display: brightness and opacity, orientation, font color and language, single
 * or double display with separate mode lists, custom text, and files on the display that are
 * uploaded, deleted or set as background by name; it also reports device info, firmware version
 * and a bool from IsCom.
 */
using evreNia.Contracts.LCD;
using System.Collections.Generic;

namespace torveNex.Contracts.LCD
{
    public interface ILCD3APIService
    {
        void Enable(bool enable);
        void SetSetting(int brightness, int backgroundOpacity);
        void SetSwicthSetting(bool isAuto, int switchTime);
        void SetDisplaySetting(int dir, Color fontColor, int language);
        void SetMovNmae(string movName);
        void SetDoubleDisplay(bool b);
        /// <summary>
        /// Takes one mode list for the single display and one for each side of the double display.
        /// </summary>
        void SetDisplayModes(List<LCD3DisplayMode> singleDisplayModes,List<LCD3DisplayMode> doubleLeftDisplayModes, List<LCD3DisplayMode> doubleRightDisplayModes);

        /// <summary>
        ///  展示自定义文本
        /// </summary>
        /// <param name="fontSize">字体大小 24 28 32 48 64</param>
        /// <param name="text">最大长度255</param>
        void SetDisplayCusText(bool isDisplay, int fontSize, Color fontColor, string text);

        /// <summary>
        /// Uses the same kind of lcdFileName that DeleteMov and SetBackground take.
        /// </summary>
        void UploadImage(string lcdFileName, string uploadFileName);
        UploadResultInfo GetUploadResultInfo();
        void DeleteMov(string lcdFileName);
        void SetBackground(string lcdFileName);
        void RefeshDisplayMode();
        LCD3Info LCD3Info();
        string GetFWVersion();
        bool IsCom();

    }
    
}
