/*
 * App-wide events that parts without a view subscribe to: ApplicationExiting is raised once when
 * the process ends, so they can unhook and release their devices.
 */
using System;

namespace torveNex.App.EventMessages
{
    public static class EventHandlerMessage
    {
        public static event EventHandler ApplicationExiting;

        static EventHandlerMessage()
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => ApplicationExiting?.Invoke(sender, e);
        }
    }
}
