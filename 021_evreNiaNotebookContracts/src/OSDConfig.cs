/*
 * A single setting for whether hotkey on-screen displays are shown, on by default.
 */
namespace evreNia.Notebook.Contracts
{
    public class OSDConfig
    {
        public bool IsShowHotKeyOSD { get; set; } = true;
    }
}
