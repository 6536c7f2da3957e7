using evreNia.Notebook.Contracts;
using System;
using System.Management;

namespace evreNia.Notebook.Common
{
    /// <summary>
    /// Raises the new panel brightness when it changes (e.g. by the Fn keys).
    /// </summary>
    public class ScreenBriWatcher : OEMWmiWatcherBase<ScreenBriChangedEventArgs>
    {
        public override string WqlQuery => "SELECT * FROM WmiMonitorBrightnessEvent";

        protected override object ExtractValue(EventArrivedEventArgs e) => e.NewEvent.Properties["Brightness"]?.Value;

        protected override ScreenBriChangedEventArgs CreateEvent(object value) => new ScreenBriChangedEventArgs { Brightness = Convert.ToInt32(value) };
    }
}
