/*
 * Listens to a WMI event for keyboard backlight changes and turns each event's
 * KeyboardBacklightState into a KeyBriArgs level for the generic base watcher.
 */
using evreNia.Notebook.Common;
using System;
using System.Management;

namespace evreNia.S1Pro
{
    public class S1ProKeyboardBriWatcher : OEMWmiWatcherBase<KeyBriArgs>
    {
        public override string WqlQuery => "SELECT * FROM EmdAcpi_MonitorKeyboardBacklight";

        protected override object ExtractValue(EventArrivedEventArgs e)
        {
            PropertyData propertyData = e.NewEvent.Properties["KeyboardBacklightState"];
            if (propertyData?.Value != null)
            {
                return propertyData.Value;
            }
            return null;
        }

        protected override KeyBriArgs CreateEvent(object obj)
        {
            // A value that cannot convert to uint leaves the level at 0 rather than throwing, and
            // a null also converts to 0.
            uint level = 0u;
            try
            {
                level = Convert.ToUInt32(obj);
            }
            catch (Exception)
            {
            }
            return new KeyBriArgs(level);
        }
    }
}
