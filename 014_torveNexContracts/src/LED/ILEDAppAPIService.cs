using evreNia.Contracts;
using evreNia.Contracts.LED;
using System.Collections.Generic;

namespace torveNex.Contracts.LED
{
    /// <summary>
    /// The LED calls only the main app (027) makes, served by its service (031) on the same pipe
    /// as ILEDAPIService: the control box, keyboard and USB LED families, the LED order test,
    /// per-channel colour calibration and the board's Windows 11 lighting mode.
    /// </summary>
    public interface ILEDAppAPIService : ILEDAPIService
    {
        nordeTiaLEDDevice[] GetiGameGCardSpaceCalc();
        nordeTiaLEDDevice[] GetiGameMBoardSpaceCalc();
        nordeTiaLEDDevice[] GetiGameDRAMSpaceCalc();
        nordeTiaLEDDevice[] GetiGameControlBoxSpaceCalc();
        nordeTiaLEDDevice[] GetiGameKeyBoardSpaceCalc();
        nordeTiaLEDDevice[] GetiGameUSBLEDSpaceCalc();
        List<DeviceChannelInfo> GetLEDDeviceChannel(evreNia_DeviceType deviceType);
        void SetLEDDeviceChannel(string id, int channelIndex, float r, float g, float b);
        void SetOrderTest(string deviceId, int channelIndex, nordeTiaEasyCalc_LEDParameter lightingParam);
        bool GetMBoardWin11Support();
        bool GetMBoardWin11Mode();
        void SetMBoardWin11Mode(bool win11Mode);
        bool Get_KeyBoardLEDState(string id);
        int Get_KeyBoardFlag(string id);
        int Get_KeyBoardComMode(string id);
        void Set_KeyBoardVIA(string id);
        bool nordeTiaControlBox_IsOpenExternal(string id);
        void nordeTiaControlBox_Set_CMD(string id);
    }
}
