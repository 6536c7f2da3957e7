/*
 * Runs a TCP server that gives each accepted client a new Guid and reads UTF-8 text from each
 * client on its own background task, raising the base class events as it goes. StartServer starts
 * an accept loop and does not await it. Send broadcasts a JSON-serialized object to every tracked
 * client. StopServer closes the listener and disposes every client.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace iGCExtendsAPI.Socket
{
    public class SocketServer : SocketBase
    {

        private System.Net.Sockets.Socket _serverSocket;
        /// <summary>
        /// The accept loop, the receive loops, Send and StopServer can all touch this map from
        /// different threads, which is why it is a concurrent dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, System.Net.Sockets.Socket> _clients = new ConcurrentDictionary<Guid, System.Net.Sockets.Socket>();
        IPAddress ip;

        int port;
        public SocketServer(string ip, int port)
        {
            this.port = port;
            this.ip = IPAddress.Parse(ip);
        }

        public void StartServer()
        {
            _serverSocket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _serverSocket.Bind(new IPEndPoint(ip, port));
            _serverSocket.Listen(10);
            Console.WriteLine($"Server started on {ip}:{port}");
            // The task is discarded, so StartServer returns at once while accepting carries on in
            // the background.
            _ = AcceptClientsAsync();
        }
        private async Task AcceptClientsAsync()
        {
            // This loop ends only when AcceptAsync throws, for example after StopServer closes the
            // listening socket.
            while (true)
            {
                var socket = await _serverSocket.AcceptAsync();
                var clientId = Guid.NewGuid();
                _clients.TryAdd(clientId, socket);
                OnConnectioned(clientId);
                _ = ReceiveDataAsync(clientId, socket);
            }
        }

        private async Task ReceiveDataAsync(Guid clientId, System.Net.Sockets.Socket socket)
        {
            try
            {
                var buffer = new byte[1024];
                // Each client keeps one decoder across reads, so a multi-byte character split
                // between two receives is completed on the next read.
                var decoder = Encoding.UTF8.GetDecoder();
                var chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
                while (socket.Connected)
                {
                    int bytesReceived = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), SocketFlags.None);
                    // A read of zero bytes means the peer closed the connection.
                    if (bytesReceived == 0) break;

                    string request = new string(chars, 0, decoder.GetChars(buffer, 0, bytesReceived, chars, 0));
                    Console.WriteLine("接收到客户端的消息： " + request);
                    // 检查是否是心跳包
                    if (!request.Contains("\u001c\0\0\0\u0002\0\0心跳包，可忽略"))
                    {
                        // Removes two fixed character sequences wherever they appear in the text.
                        request = request.Replace("a"+'\0'+'\0'+'\0'+'\u0001'+'\0'+'\0',"").Replace("Q" + '\0' + '\0' + '\0' + '\u0001' + '\0' + '\0', "");
                        // The sender passed here is the server itself, so handlers cannot tell
                        // which client sent the text.
                        OnMessageReceived(this, request);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Client {clientId} error: {ex.Message}");
            }
            finally
            {
                // This runs after both a normal close and an error, so the client always leaves
                // the broadcast list and ConnectionClose fires once for each receive loop.
                _clients.TryRemove(clientId, out _);
                OnConnectionClose(this);
                socket.Dispose();
            }
        }
        public void Send(object message)
        {

            // 将结果序列化为JSON字符串
            foreach (var client in _clients.Values)
            {
                string jsonResult = Newtonsoft.Json.JsonConvert.SerializeObject(message);
                var responseBuffer = Encoding.UTF8.GetBytes(jsonResult);
                try
                {
                    // If sending to one client fails, the error is logged and the loop moves on to
                    // the remaining clients.
                    client.Send(responseBuffer, SocketFlags.None);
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

        }
        public void StopServer()
        {
            _serverSocket?.Close();
            foreach (var client in _clients.Values)
            {
                // Disposing a client makes its pending receive fail, so that client's receive loop
                // finishes through its finally block.
                client.Dispose();
            }
            _clients.Clear();
        }
    }
}
