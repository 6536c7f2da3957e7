using evreNia.Notebook.Contracts;
using System;

namespace evreNia.Notebook.Common
{
    /// <summary>
    /// Turns hotkey notices into OnHotKeyPressed events; whether the OSD shows is kept in the common config.
    /// </summary>
    public class NotebookOSDControl : IOSDControl
    {
        public int ControlCenterType { get; set; }

        public event EventHandler<OSDEventArgs> OnHotKeyPressed;

        public bool IsShowOSD
        {
            get => Const.CommonConfig.Value.Get(c => c.IsShowHotkeyOSD, (c, v) => c.IsShowHotkeyOSD = v, true);
            set => Const.CommonConfig.Value.Set((c, v) => c.IsShowHotkeyOSD = v, value);
        }

        public EnumOSDLocation Location { get; set; }

        public void NotifyHotKeyPressed(EnumOSDType type, string osdStr = null)
        {
            OnHotKeyPressed?.Invoke(this, new OSDEventArgs { IsShow = IsShowOSD, OSDType = type, Location = Location, OSDStr = osdStr });
        }

        /// <summary>
        /// EnumOSDType mirrors the EnumSysMode names (not their numbers), so the mode is matched by name.
        /// </summary>
        public void NotifySysModeHotKeyPressed(EnumSysMode sysMode)
        {
            foreach (string name in Enum.GetNames(typeof(EnumSysMode)))
            {
                if (sysMode.Equals(Enum.Parse(typeof(EnumSysMode), name)) && Enum.TryParse(name, out EnumOSDType type))
                {
                    NotifyHotKeyPressed(type);
                    return;
                }
            }
        }
    }
}
