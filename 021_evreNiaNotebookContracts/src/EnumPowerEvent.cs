/*
 * Power event kinds: None 0, Sleep 1, WakeUp 2, StatusChanged 3, AcAttach 4, AcRemove 5. The other
 * names are aliases of these.
 */
namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 电源事件类型
    /// </summary>
    public enum EnumPowerEvent
    {
        None,
        Sleep,
        WakeUp,
        StatusChanged,
        Suspend = Sleep,
        Resume = WakeUp,
        AcAttach = 4,
        AcRemove = 5,
        ResumeAutomatic = WakeUp,
        ResumeSuspend = WakeUp,
        SuspendResume = Sleep,
        PowerStatusChange = StatusChanged
    }
}
