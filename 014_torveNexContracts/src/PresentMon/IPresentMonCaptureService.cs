/*
 * Starts and stops a capture, each returning a bool, and exposes a string output stream and
 * FramerateInfo samples as observables.
 */
using System;

namespace torveNex.Contracts.PresentMon
{
    public interface IPresentMonCaptureService  
    {
        IObservable<string> PresentMonOutputDataStream { get; }
        IObservable<FramerateInfo> FramerateInfoObservable { get; }
        bool StartCaptureService();
        bool StopCaptureService();
    }
}
