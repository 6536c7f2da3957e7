/*
 * Contract that loads and unloads services and then hands out LCD, LED, motherboard-fan and
 * taskbar API services, plus a list of IOC services. Loading LED and LCD is a separate call from
 * Load.
 */
using torveNex.Contracts.MBFan;
using dravoLia.Lite.Service.Monitor;
using evreNia.Contracts;
using evreNia.LCD.CSharp;
using NLog.LayoutRenderers;
using System.Collections.Generic;

namespace dravoLia.Lite.Service
{
    public interface ILiteService
    {
        
        void Load();

        void UnLoad();

        void LoadLEDLCD();

        ILCDAPIService GetLCDAPIService();

        ILEDAPIService GetLEDAPIService();

        IMBFanAPIService GetMBFanAPIService();

        ITaskbarAPIService GetTaskbarAPIService();

        List<IOCAPIService> GetIOCAPIService();
    }
}
