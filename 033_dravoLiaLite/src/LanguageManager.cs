/*
 * Switches the UI language in four steps: it tells Windows the preferred UI language, swaps the
 * language resource dictionary, refreshes the Language texts and then publishes
 * LanguageChangedEventMessage. Setting CurrentLanguage runs the whole sequence every time, even
 * when the value is unchanged.
 */
using System;
using System.Windows;
using Stylet;
using dravoLia.Lite.Utils;
using torveNex.Utils;

namespace dravoLia.Lite
{
    public class LanguageChangedEventMessage
    {
        public string CurrentLanguage { get; set; }
    }

    public class LanguageManager : ILanguageManager
    {
        /// <summary>
        /// Tells the Windows call that the list holds language names such as en rather than numeric
        /// IDs.
        /// </summary>
        private const uint MUI_LANGUAGE_NAME = 0x8;

        private IEventAggregator eventAggregator;
        private string currentLanguage;
        private ResourceDictionary resourceDictionaryLanguage;

        private void PublishEvent()
        {
            if (this.eventAggregator != null)
                this.eventAggregator.Publish(new LanguageChangedEventMessage { CurrentLanguage = this.currentLanguage });
        }

        public LanguageManager(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            // The constructor loads the Chinese dictionary at once, so the texts are valid before
            // any stored preference is applied.
            this.currentLanguage = "zh-CN";
            ChangeLanguage();
        }

        public string CurrentLanguage
        {
            get
            {
                return this.currentLanguage;
            }

            set
            {
                this.currentLanguage = value;
                ChangeLanguage();

            }
        }

        private void ChangeLanguage()
        {
            // Only the exact string zh-CN selects Chinese. Null, en-US or any other value falls
            // back to en.
            string languageTag = "en";

            if (currentLanguage == "zh-CN")
            {
                languageTag = currentLanguage;
            }

            MUI.SetProcessPreferredUILanguages(MUI_LANGUAGE_NAME, new string[] { languageTag }, out int numLanguages);

            bool isExist = false;
            ResourceDictionary newLanguage = new ResourceDictionary()
            {
                Source = new Uri("./Resource/Language/" + languageTag + ".xaml", UriKind.RelativeOrAbsolute)
            };
            // Every merged dictionary whose source path contains Language is replaced in place, so
            // old and new dictionaries do not stack. If none matches, the new one is appended.
            for (int i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
            {
                if (Application.Current.Resources.MergedDictionaries[i].Source.OriginalString.Contains("Language"))
                {
                    Application.Current.Resources.MergedDictionaries[i] = newLanguage;
                    isExist = true;
                }
            }
            if (!isExist)
                Application.Current.Resources.MergedDictionaries.Add(newLanguage);

            // The texts are refreshed before the event is published, so subscribers read the new
            // language.
            Language.ReadLanguage();
            PublishEvent();
        }
    }
}
