/*
 * Holds one settable Handover flag and has no other state or behavior.
 */
namespace torveNex.App.ViewModels
{
    public class LanguageHandover
    {
        public bool Handover { get; set; }
    }
}
