/*
 * The system's power changes (suspend, resume, battery), handed to the pages that restore their
 * devices after a resume. One instance is shared through the container.
 */
using Microsoft.Win32;
using System;

namespace torveNex.App.EventMessages
{
    public class PowerEventMessage
    {
        public event Action<PowerModes> PowerAction;

        public PowerEventMessage()
        {
            SystemEvents.PowerModeChanged += (s, e) => PowerAction?.Invoke(e.Mode);
        }
    }
}
