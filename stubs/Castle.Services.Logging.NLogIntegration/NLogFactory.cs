// Stand-in for Castle's NLog integration (Castle.Services.Logging.NLogIntegration): a Castle ILoggerFactory whose loggers write through NLog.
using System;
using Castle.Core.Logging;
using NLog;
using NLog.Config;

namespace Castle.Services.Logging.NLogIntegration
{
    public class NLogFactory : AbstractLoggerFactory
    {
        public NLogFactory(LoggingConfiguration loggingConfiguration)
        {
            if (loggingConfiguration != LogManager.Configuration)
                LogManager.Configuration = loggingConfiguration;
        }

        public override Castle.Core.Logging.ILogger Create(string name) => new NLogLogger(name, LoggerLevel.Trace);

        public override Castle.Core.Logging.ILogger Create(string name, LoggerLevel level) => new NLogLogger(name, level);
    }

    /// <summary>Castle does the message formatting; NLog's configuration decides what is written where.</summary>
    public class NLogLogger : LevelFilteredLogger
    {
        private readonly Logger logger;

        public NLogLogger(string name, LoggerLevel level) : base(name, level)
        {
            logger = LogManager.GetLogger(name);
        }

        public override Castle.Core.Logging.ILogger CreateChildLogger(string loggerName) => new NLogLogger(logger.Name + "." + loggerName, Level);

        protected override void Log(LoggerLevel loggerLevel, string loggerName, string message, Exception exception) =>
            logger.Log(new LogEventInfo(NLog.LogLevel.FromOrdinal(6 - (int)loggerLevel), logger.Name, message) { Exception = exception });
    }
}
