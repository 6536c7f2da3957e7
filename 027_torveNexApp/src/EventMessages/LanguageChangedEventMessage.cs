/*
 * Carries the currently selected language as a string payload.
 */
namespace torveNex.App.EventMessages
{
    public class LanguageChangedEventMessage
    {
        public string CurrentLanguage { get; set; }
    }
}
