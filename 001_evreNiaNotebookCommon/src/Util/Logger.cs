using System;
using System.IO;

namespace evreNia.Notebook.Common.Util
{
    /// <summary>
    /// Appends timestamped lines to AppData\torveNex\Notebook\Logs\&lt;dir&gt;\&lt;name&gt;.log.
    /// </summary>
    public class Logger
    {
        private readonly object _lock = new object();
        private readonly string _path;

        public Logger(string dir, string name)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "torveNex", "Notebook", "Logs", dir ?? string.Empty);
            Directory.CreateDirectory(folder);
            _path = Path.Combine(folder, name + ".log");
        }

        public void LogInfo(string message) => Write(LogLevel.Info, message);

        public void LogError(string message, Exception ex = null) => Write(LogLevel.Error, ex == null ? message : message + Environment.NewLine + ex);

        private void Write(LogLevel level, string message)
        {
            lock (_lock)
            {
                try { File.AppendAllText(_path, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}"); } catch (Exception) { }
            }
        }
    }
}
