/*
 * General app settings with defaults: hotkey OSD on, an empty PC name, fan hysteresis of 2, and
 * system-mode polling on with an interval of 500. IsSessionEndWithCustomFan and IsPollingSysMode
 * are plain fields.
 */
namespace evreNia.Notebook.Contracts
{
    public class NotebookCommonConfig
    {
        public bool IsDebug { get; set; }

        public bool IsShowHotkeyOSD { get; set; } = true;

        public string PCName { get; set; } = string.Empty;

        public int FanHysteresis { get; set; } = 2;

        public bool IsSessionEndWithCustomFan;

        public bool IsPollingSysMode = true;

        public int PollingSysModeInterval { get; set; } = 500;
    }
}
