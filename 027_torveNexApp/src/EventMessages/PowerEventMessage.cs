/*
 * The machine's power changes (suspend, resume, power source), handed on to the notebook pages.
 * One instance is shared through the container; it listens to Windows' power notifications.
 */
using System;
using Microsoft.Win32;

namespace torveNex.App.EventMessages
{
    public class PowerEventMessage
    {
        public event Action<PowerModes> PowerAction;

        public PowerEventMessage()
        {
            SystemEvents.PowerModeChanged += (sender, e) => PowerAction?.Invoke(e.Mode);
        }
    }
}
