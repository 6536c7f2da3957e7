using System.Reflection;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace torveNex
{
    public static class Log
    {
        /// <summary>
        /// The logger is named after the entry assembly, so the app and the service can be told
        /// apart by name in a shared layout.
        /// </summary>
        public static readonly Logger Logger = LogManager.GetLogger(Assembly.GetEntryAssembly().GetName().Name);

        public static void Init(string path)
        {
            var config = new LoggingConfiguration();

            var fileTarget = new FileTarget("logfile") { FileName = path, CreateDirs = true };
            fileTarget.Layout = "${longdate}|${level:uppercase=true}|${logger}|${message}";
            var consoleTarget = new ConsoleTarget("logconsole");

            // Only Info and above go to the file, while the console also gets Trace and Debug.
            config.AddRule(LogLevel.Info, LogLevel.Fatal, fileTarget);
            config.AddRule(LogLevel.Trace, LogLevel.Fatal, consoleTarget);

            // Assigning the configuration replaces any earlier one, so a later call to Init
            // changes the log path.
            LogManager.Configuration = config;
        }
    }
}
