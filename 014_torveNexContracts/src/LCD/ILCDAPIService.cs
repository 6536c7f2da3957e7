/*
 * Loads and unloads the display service and returns its display infos keyed by string.
 */
using System.Collections.Generic;

namespace torveNex.Contracts.LCD
{
    public interface ILCDAPIService
    {

        void Load();
        void Unload();


        Dictionary<string, LCDInfo> GetLCDInfos();
        Dictionary<string, LCD3Info> GetLCD3Infos();
    }
}
