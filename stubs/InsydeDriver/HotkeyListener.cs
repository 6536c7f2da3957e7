// Stand-in for the BIOS hotkey event source GARNELIA listens to. No firmware sends hotkeys here, so
// the handler is never called.
using System;

namespace GalvaLia
{
    public class HotkeyListener
    {
        public void StartMonitor(Action<int> onHotkey)
        {
        }
    }
}
