/*
 * Extends the shared LED contract. It adds CPU and GPU load feeds, a stop call, a write rate, and
 * a CPU temperature status effect bounded by minimum and maximum temperatures.
 */
using dravoLia.Lite.Service.LED;
using evreNia.Contracts;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.LED;
using System.Collections.Generic;

namespace dravoLia.Lite.Service
{
    public interface ILEDAPIService : torveNex.Contracts.LED.ILEDAPIService
    {
        void SetCPULoadInfoObservable(CPULoadInfo p);
        void SetGPULoadInfoObservable(IEnumerable<GPULoadInfo> p);
        void StopLEDService();
        void SetWriteFPS(int _time);
        evreNia_Result SetStatusDisplayEffects(bool IsCheckedCPU, double MinTemp, double MaxTemp);
    }
}
