// Stand-in for Topshelf's PowerEventCode (Topshelf 4.x; the served 3.1.4 has none): the Windows power broadcast codes.
namespace Topshelf
{
    public enum PowerEventCode
    {
        QuerySuspend = 0,
        QuerySuspendFailed = 2,
        Suspend = 4,
        ResumeCritical = 6,
        ResumeSuspend = 7,
        BatteryLow = 9,
        PowerStatusChange = 10,
        OemEvent = 11,
        ResumeAutomatic = 18
    }
}
