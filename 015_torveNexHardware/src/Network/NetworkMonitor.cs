using torveNex.Contracts.Hardware;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace torveNex.Hardware.Network
{
    /// <summary>
    /// Publishes, once a second, the upload and download speed of each active network adapter,
    /// worked out from the byte counters the system keeps for it.
    /// </summary>
    public class NetworkMonitor : INetworkMonitor, IDisposable
    {
        private readonly Subject<IEnumerable<INetworkAdapter>> _NetworkAdapterSubject = new Subject<IEnumerable<INetworkAdapter>>();
        private readonly Dictionary<string, NetworkAdapter> adapters = new Dictionary<string, NetworkAdapter>();
        private CancellationTokenSource _cts;

        public int Interval { get; set; } = 1000;

        public IObservable<IEnumerable<INetworkAdapter>> NetworkAdapterObservable => _NetworkAdapterSubject.AsObservable();

        /// <summary>Takes the adapters that are up, other than loopback and tunnels.</summary>
        public void Init()
        {
            lock (adapters)
            {
                adapters.Clear();
                foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus != OperationalStatus.Up
                        || nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Loopback
                        || nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Tunnel)
                        continue;
                    adapters[nic.Id] = new NetworkAdapter(nic);
                }
            }
        }

        public void StartMonitoring()
        {
            if (_cts != null)
                return;
            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            Task.Factory.StartNew(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        await Task.Delay(Interval, token);
                        Refresh();
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                    catch (Exception)
                    {
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }

        public void StopMonitoring()
        {
            _cts?.Cancel();
            _cts = null;
        }

        /// <summary>Reads every adapter's counters once and publishes the speeds since the last read.</summary>
        public void Refresh()
        {
            List<INetworkAdapter> list;
            lock (adapters)
            {
                foreach (var adapter in adapters.Values)
                    adapter.Update();
                list = adapters.Values.Cast<INetworkAdapter>().ToList();
            }
            _NetworkAdapterSubject.OnNext(list);
        }

        public void Dispose()
        {
            StopMonitoring();
            _NetworkAdapterSubject.Dispose();
        }

        private class NetworkAdapter : INetworkAdapter
        {
            private readonly NetworkInterface nic;
            private long sent, received;
            private DateTime time;

            public NetworkAdapter(NetworkInterface nic)
            {
                this.nic = nic;
                Name = nic.Description;
                NetType = (int)nic.NetworkInterfaceType;
                var statistics = nic.GetIPv4Statistics();
                sent = statistics.BytesSent;
                received = statistics.BytesReceived;
                time = DateTime.Now;
            }

            public string Name { get; }

            public long DownloadSpeed { get; private set; }

            public long UploadSpeed { get; private set; }

            public int NetType { get; }

            public void Update()
            {
                var statistics = nic.GetIPv4Statistics();
                var now = DateTime.Now;
                double seconds = (now - time).TotalSeconds;
                if (seconds > 0)
                {
                    UploadSpeed = (long)(Math.Max(0, statistics.BytesSent - sent) / seconds);
                    DownloadSpeed = (long)(Math.Max(0, statistics.BytesReceived - received) / seconds);
                }
                sent = statistics.BytesSent;
                received = statistics.BytesReceived;
                time = now;
            }
        }
    }
}
