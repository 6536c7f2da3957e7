/*
 * Controls the LCD2 display: enabling, settings, the mode list and current mode, switch timing,
 * and image upload whose status and percentage come back through GetUploadResultInfo.
 */
using evreNia.Contracts.LCD;
using System.Collections.Generic;

namespace torveNex.Contracts.LCD
{
    public interface ILCD2APIService
    {
        void Enable(bool enable);
        void SetSetting(bool isOneKeyOverClock,int language, int brightness, int gameFPS);
        void SetCurrentDisplayMode(LCD2DisplayMode displayMode);
        void SetDisplayModes(List<LCD2DisplayMode> displayModes);
        void SetSwitchSetting(bool isAuto, int switchTime);
        void UploadImage(string uploadFileName, bool isAnimation);
        UploadResultInfo GetUploadResultInfo();

    }
}
