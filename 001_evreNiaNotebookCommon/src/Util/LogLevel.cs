/*
 * Severity levels for log entries, ordered from Debug to Fatal.
 */
namespace evreNia.Notebook.Common.Util
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error,
        Fatal
    }
}
