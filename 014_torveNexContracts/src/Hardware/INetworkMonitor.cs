/*
 * Publishes network adapter sets as observable emissions, driven by Init and start/stop calls.
 */
using System;
using System.Collections.Generic;

namespace torveNex.Contracts.Hardware
{
    public interface INetworkMonitor
    {
        IObservable<IEnumerable<INetworkAdapter>> NetworkAdapterObservable { get; }

        void Init();

        void StartMonitoring();

        void StopMonitoring();
    }
}
