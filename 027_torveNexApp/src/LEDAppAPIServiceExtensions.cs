/*
 * The LED calls that only this app makes of its service (ILEDAppAPIService), reached through the
 * ILEDAPIService handles the pages hold: the container hands out a proxy of the wider interface
 * on the same pipe (IocExtension), so each call here casts and forwards.
 */
using evreNia.Contracts;
using evreNia.Contracts.LED;
using System.Collections.Generic;
using torveNex.Contracts.LED;

namespace torveNex.App
{
    public static class LEDAppAPIServiceExtensions
    {
        private static ILEDAppAPIService App(ILEDAPIService service) => (ILEDAppAPIService)service;

        public static nordeTiaLEDDevice[] GetiGameGCardSpaceCalc(this ILEDAPIService service) => App(service).GetiGameGCardSpaceCalc();
        public static nordeTiaLEDDevice[] GetiGameMBoardSpaceCalc(this ILEDAPIService service) => App(service).GetiGameMBoardSpaceCalc();
        public static nordeTiaLEDDevice[] GetiGameDRAMSpaceCalc(this ILEDAPIService service) => App(service).GetiGameDRAMSpaceCalc();
        public static nordeTiaLEDDevice[] GetiGameControlBoxSpaceCalc(this ILEDAPIService service) => App(service).GetiGameControlBoxSpaceCalc();
        public static nordeTiaLEDDevice[] GetiGameKeyBoardSpaceCalc(this ILEDAPIService service) => App(service).GetiGameKeyBoardSpaceCalc();
        public static nordeTiaLEDDevice[] GetiGameUSBLEDSpaceCalc(this ILEDAPIService service) => App(service).GetiGameUSBLEDSpaceCalc();
        public static List<DeviceChannelInfo> GetLEDDeviceChannel(this ILEDAPIService service, evreNia_DeviceType deviceType) => App(service).GetLEDDeviceChannel(deviceType);
        public static void SetLEDDeviceChannel(this ILEDAPIService service, string id, int channelIndex, float r, float g, float b) => App(service).SetLEDDeviceChannel(id, channelIndex, r, g, b);
        public static void SetOrderTest(this ILEDAPIService service, string deviceId, int channelIndex, nordeTiaEasyCalc_LEDParameter lightingParam) => App(service).SetOrderTest(deviceId, channelIndex, lightingParam);
        public static bool GetMBoardWin11Support(this ILEDAPIService service) => App(service).GetMBoardWin11Support();
        public static bool GetMBoardWin11Mode(this ILEDAPIService service) => App(service).GetMBoardWin11Mode();
        public static void SetMBoardWin11Mode(this ILEDAPIService service, bool win11Mode) => App(service).SetMBoardWin11Mode(win11Mode);
        public static bool Get_KeyBoardLEDState(this ILEDAPIService service, string id) => App(service).Get_KeyBoardLEDState(id);
        public static int Get_KeyBoardFlag(this ILEDAPIService service, string id) => App(service).Get_KeyBoardFlag(id);
        public static int Get_KeyBoardComMode(this ILEDAPIService service, string id) => App(service).Get_KeyBoardComMode(id);
        public static void Set_KeyBoardVIA(this ILEDAPIService service, string id) => App(service).Set_KeyBoardVIA(id);
        public static bool nordeTiaControlBox_IsOpenExternal(this ILEDAPIService service, string id) => App(service).nordeTiaControlBox_IsOpenExternal(id);
        public static void nordeTiaControlBox_Set_CMD(this ILEDAPIService service, string id) => App(service).nordeTiaControlBox_Set_CMD(id);
    }
}
