/*
 * Contract for reading and changing the current language, held as a string.
 */
using System.Windows;
using Castle.Core;
using torveNex.App.BindingModels;
using torveNex.App.ViewModels;
using Stylet;

namespace torveNex.App
{
    public interface ILanguageManager
    {
        string CurrentLanguage { get; set; }
    }
}
