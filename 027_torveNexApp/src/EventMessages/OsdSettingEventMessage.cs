/*
 * Carries an OSD settings binding model as an event payload.
 */
using torveNex.App.BindingModels;

namespace torveNex.App.EventMessages
{
    public class OsdSettingEventMessage
    {
        public OsdSettingBindingModels OsdSetting { get; set; }
    }
}
