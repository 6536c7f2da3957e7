/*
 * LED settings for a keyboard with A, B and C zone colors, a nullable aura, brightness and sync
 * flag. Unlike the other LED configs, it does not implement the auto-off interface.
 */
namespace evreNia.Notebook.Contracts
{
    public class Quanta_26LEDConfig : INotebookLEDConfig
    {
        public EnumAura? KeyboardAuraMode { get; set; }

        public ColorInfo KeyboardAZoneLEDColor { get; set; }

        public ColorInfo KeyboardBZoneLEDColor { get; set; }

        public ColorInfo KeyboardCZoneLEDColor { get; set; }

        public uint? KeyboardBrightness { get; set; }

        public bool? IsSync { get; set; }
    }
}
