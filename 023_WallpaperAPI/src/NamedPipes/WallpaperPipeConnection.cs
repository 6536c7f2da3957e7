using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace WallpaperAPI.NamedPipes
{
    /// <summary>
    /// One renderer on the manager pipe; the screen fields are filled from its register message.
    /// </summary>
    public sealed class WallpaperPipeConnection
    {
        public WallpaperPipeConnection(NamedPipeServerStream pipe)
        {
            Channel = new WallpaperPipeChannel(pipe);
        }

        public WallpaperPipeChannel Channel { get; }
        public int ScreenNumber { get; set; }
        public int ProcessId { get; set; }
        public string MachineName { get; set; }
        public DateTime StartedAt { get; set; }
    }

    /// <summary>
    /// Wire framing for both ends: one UTF-8 JSON WallpaperPipeMessage per line.
    /// </summary>
    public sealed class WallpaperPipeChannel
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false);
        private readonly Stream stream;
        private readonly StreamReader reader;

        public WallpaperPipeChannel(Stream stream)
        {
            this.stream = stream;
            reader = new StreamReader(stream, Utf8);
        }

        public async Task SendAsync(WallpaperPipeMessage message, CancellationToken cancellationToken)
        {
            byte[] bytes = Utf8.GetBytes(JsonConvert.SerializeObject(message) + "\n");
            await stream.WriteAsync(bytes, 0, bytes.Length, cancellationToken).ConfigureAwait(false);
            await stream.FlushAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Null once the other end has closed the pipe.
        /// </summary>
        public async Task<WallpaperPipeMessage> ReceiveAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            string line = await reader.ReadLineAsync().ConfigureAwait(false);
            return line == null ? null : JsonConvert.DeserializeObject<WallpaperPipeMessage>(line);
        }
    }
}
