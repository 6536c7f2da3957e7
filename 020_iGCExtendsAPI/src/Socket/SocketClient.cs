using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace iGCExtendsAPI.Socket
{
    /// <summary>
    /// Connects to the pet process and keeps reconnecting, once a second, until stopped.
    /// </summary>
    public class SocketClient : SocketBase
    {
        private System.Net.Sockets.Socket _socket;
        private readonly IPEndPoint endPoint;
        private bool running;

        public SocketClient(string ip, int port)
        {
            endPoint = new IPEndPoint(IPAddress.Parse(ip), port);
        }

        public bool IsConnected => _socket != null && _socket.Connected;

        public void Start()
        {
            running = true;
            _ = ConnectLoopAsync();
        }

        private async Task ConnectLoopAsync()
        {
            while (running)
            {
                var socket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    await socket.ConnectAsync(endPoint);
                }
                catch (SocketException)
                {
                    socket.Dispose();
                    await Task.Delay(1000);
                    continue;
                }
                _socket = socket;
                OnConnectioned(this);
                await ReceiveDataAsync(socket);
            }
        }

        private async Task ReceiveDataAsync(System.Net.Sockets.Socket socket)
        {
            try
            {
                var buffer = new byte[1024];
                var decoder = Encoding.UTF8.GetDecoder();
                var chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
                while (socket.Connected)
                {
                    int bytesReceived = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), SocketFlags.None);
                    if (bytesReceived == 0) break;

                    string request = new string(chars, 0, decoder.GetChars(buffer, 0, bytesReceived, chars, 0));
                    // Same pet framing as SocketServer: heartbeats dropped, length/type prefixes removed.
                    if (!request.Contains("\u001c\0\0\0\u0002\0\0心跳包，可忽略"))
                    {
                        request = request.Replace("a" + '\0' + '\0' + '\0' + '\u0001' + '\0' + '\0', "").Replace("Q" + '\0' + '\0' + '\0' + '\u0001' + '\0' + '\0', "");
                        OnMessageReceived(this, request);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Client error: {ex.Message}");
            }
            finally
            {
                _socket = null;
                OnConnectionClose(this);
                socket.Dispose();
            }
        }

        public void Send(object message)
        {
            string jsonResult = Newtonsoft.Json.JsonConvert.SerializeObject(message);
            try
            {
                _socket?.Send(Encoding.UTF8.GetBytes(jsonResult), SocketFlags.None);
            }
            catch (SocketException ex)
            {
                Console.WriteLine($"Send error: {ex.Message}");
            }
            catch (ObjectDisposedException ex)
            {
                Console.WriteLine($"Send error: {ex.Message}");
            }
        }

        public void Stop()
        {
            running = false;
            _socket?.Close();
        }
    }
}
