using System;
using System.IO;
using System.IO.Pipes;

namespace torveNex.Utils
{
    public class Pipe
    {
        private string pipeName = "";
        public Pipe(string pipeName)
        {
            this.pipeName = pipeName;
        }

        public void WaitData(Action<string> action)
        {
            while (true)
            {
                // A fresh server instance is created on every pass, so each connection carries
                // exactly one message and the pipe name is free again before the next client
                // arrives.
                using (var server = new NamedPipeServerStream(pipeName, PipeDirection.InOut))
                {
                    try
                    {
                        // Blocks this thread without a time limit until a client connects, so this
                        // loop never returns on its own.
                        server.WaitForConnection();
                        if (server.CanRead)
                        {
                            server.ReadMode = PipeTransmissionMode.Byte;
                            using (var reader = new StreamReader(server))
                            {
                                // ReadToEnd returns only once the client closes its end, so a
                                // sender must dispose its stream before the callback can run.
                                var message = reader.ReadToEnd();
                                action?.Invoke(message);
                            }
                        }
                    }
                    catch (IOException ex)
                    {
                        throw ex;
                    }
                }
            }
        }

        // 发送数据（客户端）
        public void SendData(string data, int? timeout = null)
        {
            try
            {
                using (var client = new NamedPipeClientStream(
                    ".", // 本地计算机
                    pipeName,
                    PipeDirection.InOut,
                    PipeOptions.None,
                    System.Security.Principal.TokenImpersonationLevel.None))
                {
                    // 连接超时控制
                    if (timeout == null)
                        client.Connect();
                    else
                        client.Connect((int)timeout);

                    // Disposing the writer also closes the client, which is what ends the server's
                    // ReadToEnd.
                    using (var writer = new StreamWriter(client))
                    {
                        writer.Write(data);
                        writer.Flush();
                        // Blocks until the server has read every written byte, so the message is
                        // not lost when the pipe is closed.
                        client.WaitForPipeDrain();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
