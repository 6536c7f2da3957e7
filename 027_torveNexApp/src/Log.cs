/*
 * The app's logger: the process logger that torveNex.Log.Init sets up.
 */
namespace torveNex.App
{
    public static class Log
    {
        public static NLog.Logger Logger => torveNex.Log.Logger;
    }
}
