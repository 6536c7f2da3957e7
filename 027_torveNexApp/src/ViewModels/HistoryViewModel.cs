/*
 * Loads a language-specific update log from a text file once, when the view model is constructed,
 * and exposes the text for binding through UpdateLog.
 */
using System;
using System.IO;
using System.Text;
using System.Timers;
using torveNex.Web;
using Newtonsoft.Json;
using Stylet;

namespace torveNex.App.ViewModels
{
    public class HistoryViewModel : Screen
    {
        private ILanguageManager languageManager;
        public HistoryViewModel(ILanguageManager languageManager)
        {
            this.languageManager = languageManager;
            ReadLogFromFile();
        }

        private string  updateLog  ;
        public string UpdateLog
        {
            get => updateLog;
            set
            {
                // An ordinal comparison skips the change notification when the same text is
                // assigned again.
                if (string.Equals(updateLog, value, StringComparison.Ordinal))
                    return;
                updateLog = value;
                OnPropertyChanged();
            }
        }

        //this is only Update Log
        private void ReadLogFromFile()
        {
            // Any failure, such as a missing file, is swallowed and leaves UpdateLog null.
            try
            {
                // zh-CN selects ch.txt and any other language selects en.txt; the path is
                // relative, so it resolves against the process's current directory.
                var logPath = "./History/ch.txt";
                if (languageManager.CurrentLanguage == "zh-CN")
                {
                    logPath = "./History/ch.txt";
                }
                else
                {
                    logPath = "./History/en.txt";
                }
                using (StreamReader sr = new StreamReader(logPath, Encoding.Default))
                {
                    UpdateLog = sr.ReadToEnd();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
