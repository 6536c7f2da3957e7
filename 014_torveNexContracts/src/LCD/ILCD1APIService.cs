/*
 * Enables the LCD1 display and sets its switch timing and current mode.
 */
using evreNia.Contracts.LCD;

namespace torveNex.Contracts.LCD
{
    public interface ILCD1APIService
    {
        void Enable(bool enable);
        void SetSwitchSetting(bool isAuto, int switchTime);
        void SetCurrentDisplayMode(LCD1DisplayMode displayMode);
    }
}
