using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using evreNia.Contracts.LED;
using Xunit;

namespace Tests.Part007
{
    public class SpaceCalcServerTests
    {
        [Fact]
        public void ListenerStartsAgainAfterItsPortWasBusy()
        {
            var server = nordeTiaLEDSpaceCalc_Server.GetiGameLEDSpaceCalc_Server();
            try
            {
                using (var busy = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { ExclusiveAddressUse = true })
                {
                    busy.Bind(new IPEndPoint(IPAddress.Any, 12120));
                    server.StartServer();
                    Thread.Sleep(4000);   // the worker tries three times, one second apart, then ends
                }
                server.StartServer();
                Thread.Sleep(500);

                var frame = new byte[100 * 300 + 8];
                frame[0] = 7;
                frame[4] = 9;
                using (var sender = new UdpClient())
                {
                    for (int i = 0; i < 20 && server.Buffer.X_length != 7; i++)
                    {
                        sender.Send(frame, frame.Length, new IPEndPoint(IPAddress.Loopback, 12120));
                        Thread.Sleep(200);
                    }
                }
                Assert.Equal(7, server.Buffer.X_length);
                Assert.Equal(9, server.Buffer.Y_length);
            }
            finally
            {
                server.CloseService();
            }
        }
    }
}
