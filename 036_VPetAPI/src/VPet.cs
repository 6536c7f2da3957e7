/*
 * Keeps a TCP client link to a fixed port on the local loopback address and sends JSON-serialized
 * responses over it. Listen must run first: it keeps a live socket or replaces a dropped one, then
 * retries every second until a connection succeeds. Send writes one UTF-8 JSON message and returns
 * Error on any exception, clearing IsConnect so the caller knows to run Listen again.
 */
using iGCExtendsModels;
using Newtonsoft.Json;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace VPetAPI
{
    public class VPet
    {
        private IPEndPoint localEndPoint;
        private Socket sender;

        /// <summary>
        /// Set true by Listen once connected and cleared by a failed Send; callers check it before
        /// sending.
        /// </summary>
        public bool IsConnect { get; set; }

        public VPet()
        {
            var ipAddress = IPAddress.Parse("127.0.0.1");
            localEndPoint = new IPEndPoint(ipAddress, 50627);
            sender = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        }

        private byte[] bytes = new byte[1024];

        public void Listen()
        {
            if (sender.Connected)
            {
                IsConnect = true;
                return;
            }
            IsConnect = false;
            // A socket whose connection has dropped cannot connect again, so a fresh one is used.
            sender.Close();
            sender = new Socket(localEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            // Loops with no limit, so Listen blocks its calling thread until the endpoint accepts
            // a connection.
            while (true)
            {
                try
                {
                    sender.Connect(localEndPoint);
                    IsConnect = true;
                    break;
                }
                catch (SocketException e)
                {
                    Thread.Sleep(1000);
                }
            }
        }
        public enum ResponseType
        {
            Success=0,
            Fail=1,
            Error=2
        }
        public ResponseType Send(iGCExtendsModels.VPet.Response Response)
        {
            try
            {
                byte[] msg = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Response));
                sender.Send(msg);
               return ResponseType.Success;
            }
            catch
            {
                IsConnect = false;
                return ResponseType.Error;
            }
        }

        public void Close()
        {
            sender.Shutdown(SocketShutdown.Both);
            sender.Close();
        }
    }
}
