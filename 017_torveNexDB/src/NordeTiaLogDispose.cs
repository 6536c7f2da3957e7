/*
 * Declares the contract for recording game sessions: delegate types that carry results back to the
 * caller, and an interface to start and stop recording, list dates with recorded games, fetch one
 * day's detailed records through a callback, and switch uploading on or off.
 */
using torveNex.DB.Model;
using torveNex.Web.nordeTiaServer.GanePP;
using System;
using System.Collections.Generic;

namespace torveNex.DB
{
    public delegate void ColoseGameRecordCallBackFunc(GameDetailedInfo GameDetailedInfo);
    public delegate void GameStateInfoCallBackFunc(GameStateInfo GameStateInfo);
    public delegate void GetGameDetailedInfosCallBackFunc(List<GameDetailedInfo> gameDetailedInfos);
    public interface NordeTiaLogDispose
    {
        /// <summary>
        /// StartRecord returns nothing; finished game data and game start or close state reach the
        /// caller through the two callbacks passed here.
        /// </summary>
        void StartRecord(HardwareConfigInfo HardwareConfigInfo, ColoseGameRecordCallBackFunc ColoseGameRecord, GameStateInfoCallBackFunc GameStateInfoCallBackFunc, List<GameDto> GameGatherList);

        void StopRecord();

        List<DataTimeInfo> GetGameDate();

        List<DataTimeInfo> GetGameDate(DateTime dateTime);

        void GetGameDetailedInfoToDateTime(DateTime dateTime,GetGameDetailedInfosCallBackFunc CallBackFunc);
        void SetUpload(bool IsUpload);
    }

}
