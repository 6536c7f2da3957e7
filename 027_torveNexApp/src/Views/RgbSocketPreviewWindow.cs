using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace torveNex.App.Views
{
    public sealed class RgbSocketPreviewWindow : Window
    {
        /// <summary>
        /// Each frame carries 3 bytes (R, G, B) per light, so a valid datagram is 10 × 3 = 30
        /// bytes.
        /// </summary>
        private const int LightCount = 10;
        private const int ListenPort = 17702;

        private static readonly IPAddress MulticastAddress = IPAddress.Parse("224.0.0.100");
        private readonly DispatcherTimer renderTimer;
        private readonly Border[] lights = new Border[LightCount];
        private readonly object localIpLock = new();

        private UdpClient? receiver;
        /// <summary>
        /// Written by the receive thread and read by the UI timer. Each frame is a new array, and
        /// volatile makes the reference swap visible across threads.
        /// </summary>
        private volatile byte[]? latestFrame;
        private volatile bool isClosed;
        /// <summary>
        /// Replaced wholesale under localIpLock rather than changed in place, so readers never see
        /// a half-built set.
        /// </summary>
        private HashSet<string> localIPs = new HashSet<string>(StringComparer.Ordinal);

        public RgbSocketPreviewWindow()
        {
            Title = "RGB Preview";
            Width = 800;
            Height = 120;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Background = Brushes.Black;

            UniformGrid lightGrid = new() { Rows = 1, Columns = LightCount };
            for (int i = 0; i < LightCount; i++)
            {
                lights[i] = new Border { Margin = new Thickness(2), Background = Brushes.Black };
                lightGrid.Children.Add(lights[i]);
            }

            Content = lightGrid;
            // About 60 redraws per second. Between packets the timer redraws the same latest
            // frame.
            renderTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(16) };
            renderTimer.Tick += RenderFrame;

            Loaded += (_, _) =>
            {
                RefreshLocalIPs();
                // Local addresses change when adapters come up or go down. The list is refreshed
                // so the sender filter stays current.
                NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
                renderTimer.Start();
                Thread receiveThread = new(ReceiveLoop) { IsBackground = true };
                receiveThread.Start();
            };

            Closed += (_, _) =>
            {
                isClosed = true;
                NetworkChange.NetworkAddressChanged -= OnNetworkAddressChanged;
                renderTimer.Stop();
                // Closing the socket makes the blocking Receive throw, which lets the thread exit.
                // isClosed is set first so the loop doesn't retry.
                receiver?.Close();
            };
        }

        private void OnNetworkAddressChanged(object? sender, EventArgs e)
        {
            RefreshLocalIPs();
        }

        private void RefreshLocalIPs()
        {
            try
            {
                // Only IPv4 addresses are kept, because the multicast group is IPv4.
                List<string> addresses = Dns.GetHostAddresses(Dns.GetHostName())
                    .Where(ip => ip.AddressFamily == AddressFamily.InterNetwork)
                    .Select(ip => ip.ToString())
                    .ToList();

                lock (localIpLock)
                {
                    localIPs = new HashSet<string>(addresses, StringComparer.Ordinal);
                }
            }
            catch
            {
            }
        }

        private bool IsLocalAddress(IPAddress? address)
        {
            if (address == null)
            {
                return false;
            }

            string addressText = address.ToString();
            lock (localIpLock)
            {
                return localIPs.Contains(addressText);
            }
        }

        private void ReceiveLoop()
        {
            while (!isClosed)
            {
                try
                {
                    using UdpClient client = new();
                    receiver = client;
                    // Shared binding lets other listeners on this machine use the same port and
                    // group.
                    client.Client.ExclusiveAddressUse = false;
                    client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    client.Client.Bind(new IPEndPoint(IPAddress.Any, ListenPort));
                    client.JoinMulticastGroup(MulticastAddress);
                    // Refreshed after each rebind, because a socket failure often comes with a
                    // network change.
                    RefreshLocalIPs();
                    IPEndPoint remote = new(IPAddress.Any, 0);
                    while (!isClosed)
                    {
                        byte[] data = client.Receive(ref remote);
                        // Only datagrams sent from this machine's own IPv4 addresses are shown;
                        // packets from other hosts are dropped.
                        if (!IsLocalAddress(remote.Address))
                        {
                            continue;
                        }

                        // Any datagram that isn't exactly 30 bytes is dropped, so RenderFrame can
                        // index the frame without bounds checks.
                        if (data.Length != LightCount * 3)
                        {
                            continue;
                        }

                        // The frame is copied into a new array before publishing, so later
                        // receives never change a frame the UI is reading.
                        byte[] frame = new byte[data.Length];
                        Buffer.BlockCopy(data, 0, frame, 0, frame.Length);
                        latestFrame = frame;
                    }
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                    // Disposal means Closed closed the socket, so the thread ends instead of
                    // retrying.
                    break;
                }
                finally
                {
                    receiver = null;
                }

                if (!isClosed)
                {
                    // After a socket error the loop waits one second, then rebinds and rejoins the
                    // group.
                    Thread.Sleep(1000);
                }
            }
        }

        private void RenderFrame(object? sender, EventArgs e)
        {
            byte[]? frame = latestFrame;
            // Lights stay black until the first valid frame arrives.
            if (frame == null)
            {
                return;
            }

            for (int i = 0; i < LightCount; i++)
            {
                int offset = i * 3;
                // Builds a new brush for each light on every tick.
                lights[i].Background = new SolidColorBrush(Color.FromRgb(frame[offset], frame[offset + 1], frame[offset + 2]));
            }
        }
    }
}
