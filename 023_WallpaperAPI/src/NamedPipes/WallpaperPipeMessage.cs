/*
 * Defines the JSON envelope sent over the pipe, the payload types for a worker hello and status,
 * the event-argument wrappers, and string constants for message types and the pipe name. Create
 * serializes the payload into PayloadJson with Newtonsoft.Json and stamps a new request id and the
 * local send time. GetPayload deserializes that text back into the type asked for, so the receiver
 * must know which payload type goes with each MessageType.
 */
using System;
using Newtonsoft.Json;

namespace WallpaperAPI.NamedPipes
{
    public sealed class WallpaperPipeMessage
    {
        public string MessageType { get; set; }
        public string RequestId { get; set; }
        public int ScreenNumber { get; set; }
        public string Action { get; set; }
        public string PayloadJson { get; set; }
        public DateTime SentAt { get; set; }

        public static WallpaperPipeMessage Create<T>(string messageType, int screenNumber, string action, T payload)
        {
            return new WallpaperPipeMessage
            {
                MessageType = messageType,
                RequestId = Guid.NewGuid().ToString("N"),
                ScreenNumber = screenNumber,
                Action = action,
                PayloadJson = payload == null ? null : JsonConvert.SerializeObject(payload),
                SentAt = DateTime.Now
            };
        }

        public T GetPayload<T>()
        {
            // Empty or whitespace JSON returns default(T), which is null for the class payloads
            // here.
            if (string.IsNullOrWhiteSpace(PayloadJson)) return default(T);
            return JsonConvert.DeserializeObject<T>(PayloadJson);
        }
    }

    public sealed class WallpaperWorkerHello
    {
        public int ScreenNumber { get; set; }
        public int ProcessId { get; set; }
        public string MachineName { get; set; }
        public DateTime StartedAt { get; set; }
    }

    public sealed class WallpaperWorkerStatus
    {
        public int ScreenNumber { get; set; }
        public string State { get; set; }
        public string Detail { get; set; }
        public DateTime ReportedAt { get; set; }
    }

    public sealed class WallpaperWorkerEventArgs : EventArgs
    {
        public WallpaperWorkerEventArgs(WallpaperPipeConnection connection)
        {
            Connection = connection;
        }

        public WallpaperPipeConnection Connection { get; }
    }

    public sealed class WallpaperStatusEventArgs : EventArgs
    {
        public WallpaperStatusEventArgs(WallpaperPipeConnection connection, WallpaperWorkerStatus status)
        {
            Connection = connection;
            Status = status;
        }

        public WallpaperPipeConnection Connection { get; }
        public WallpaperWorkerStatus Status { get; }
    }

    /// <summary>
    /// These are the wire values and are compared with ==, so they are case-sensitive. Close serves
    /// as both the message type and the action of close messages.
    /// </summary>
    public static class WallpaperPipeMessageTypes
    {
        public const string Register = "register";
        public const string Status = "status";
        public const string Command = "command";
        public const string Data = "data";
        public const string Close = "close";
    }

    public static class WallpaperPipeNames
    {
        /// <summary>
        /// The server listens on this name; a client must open the same name to reach it.
        /// </summary>
        public const string ManagerPipe = "torveNex.WallpaperManager";
    }
}
