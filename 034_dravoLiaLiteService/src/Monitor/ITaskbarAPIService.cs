/*
 * Defines a taskbar service. It can be opened, closed and initialized, switch language, set text
 * for each language, and show or hide items given in a name-to-flag map.
 */
using System.Collections.Generic;

namespace dravoLia.Lite.Service.Monitor
{
    public interface ITaskbarAPIService
    {
        void Open();

        void Close();

        void Init();

        void SetLang(string lang);

        void ItemChanged(Dictionary<string, bool> items, bool open);

        void SetLangText(Dictionary<string, string> langText);
    }
}
