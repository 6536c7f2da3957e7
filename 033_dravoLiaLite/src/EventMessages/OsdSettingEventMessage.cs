/*
 * Message wrapping one OsdSettingBindingModels instance, null until assigned.
 */
using dravoLia.Lite.BindingModels;
using evreNia.Contracts.LED;

namespace dravoLia.Lite.EventMessages
{
    public class OsdSettingEventMessage
    {
        public OsdSettingBindingModels OsdSetting { get; set; }
    }
}
