/*
 * Holds shared constants: a service name and two names with the "Global\" prefix, which Windows
 * resolves across all sessions.
 */
namespace torveNex.Share
{
    public class Other
    {
        public const string ServiceName = "torveNexService";
        public const string ServiceMutexName = @"Global\{E9F75671-12C0-40FB-A7B3-EA13DEF73B02}";
        public const string ServiceInitedMutexName = @"Global\{CC52778B-0FD5-4FDF-AB1A-080D058A0B98}";
    }
}
