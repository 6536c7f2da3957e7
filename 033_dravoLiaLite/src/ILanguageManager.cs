/*
 * Exposes the current language as a string that can be read and replaced.
 */
namespace dravoLia.Lite
{
    public interface ILanguageManager
    {
        string CurrentLanguage { get; set; }
    }
}
