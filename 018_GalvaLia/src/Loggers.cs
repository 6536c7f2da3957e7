/// <summary>
/// Trace logger of the keyboard controllers.
/// </summary>
static class DebugLog
{
    public static void Debug(string text)
    {
        System.Diagnostics.Trace.WriteLine(text);
    }
}

/// <summary>
/// Trace logger of the keyboard module.
/// </summary>
static class AppLogger
{
    public static void Log(string text)
    {
        System.Diagnostics.Trace.WriteLine(text);
    }
}
