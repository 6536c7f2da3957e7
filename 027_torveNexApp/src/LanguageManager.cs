/*
 * Switches the UI language: tells Windows the preferred UI language, swaps the language resource
 * dictionary (Resource/Language/<tag>.xaml), refreshes the Language texts and publishes
 * LanguageChangedEventMessage. Only zh-CN selects Chinese; any other value gives en.
 */
using System;
using System.Windows;
using Stylet;
using torveNex.App.EventMessages;
using torveNex.Utils;

namespace torveNex.App
{
    public class LanguageManager : ILanguageManager
    {
        private IEventAggregator eventAggregator;
        private string currentLanguage;

        public LanguageManager(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            this.currentLanguage = "zh-CN";
            ChangeLanguage();
        }

        public string CurrentLanguage
        {
            get => currentLanguage;
            set
            {
                currentLanguage = value;
                ChangeLanguage();
            }
        }

        private void ChangeLanguage()
        {
            string languageTag = currentLanguage == "zh-CN" ? currentLanguage : "en";
            MUI.SetProcessPreferredUILanguages(MUI.MUI_LANGUAGE_NAME, new string[] { languageTag }, out int _);

            var newLanguage = new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/torveNex;component/Resource/Language/" + languageTag + ".xaml", UriKind.Absolute)
            };
            bool isExist = false;
            var dictionaries = Application.Current.Resources.MergedDictionaries;
            for (int i = 0; i < dictionaries.Count; i++)
            {
                if (dictionaries[i].Source != null && dictionaries[i].Source.OriginalString.Contains("Language"))
                {
                    dictionaries[i] = newLanguage;
                    isExist = true;
                }
            }
            if (!isExist)
                dictionaries.Add(newLanguage);

            Language.ReadLanguage();
            eventAggregator?.Publish(new LanguageChangedEventMessage { CurrentLanguage = currentLanguage });
        }
    }
}
