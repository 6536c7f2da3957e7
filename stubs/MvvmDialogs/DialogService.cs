// Stand-in for MvvmDialogs' dialog service: ShowOpenFileDialog over WPF's own open-file dialog.
using System.ComponentModel;
using System.Linq;
using System.Windows;
using MvvmDialogs.FrameworkDialogs.OpenFile;

namespace MvvmDialogs
{
    public interface IDialogService
    {
        bool? ShowOpenFileDialog(INotifyPropertyChanged ownerViewModel, OpenFileDialogSettings settings);
    }

    public class DialogService : IDialogService
    {
        /// <summary>Shows the dialog over the active window; on OK the chosen file is put in settings.FileName.</summary>
        public bool? ShowOpenFileDialog(INotifyPropertyChanged ownerViewModel, OpenFileDialogSettings settings)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = settings.Filter,
                Multiselect = settings.Multiselect,
                InitialDirectory = settings.InitialDirectory,
            };
            var owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? Application.Current?.MainWindow;
            var result = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            if (result == true)
                settings.FileName = dialog.FileName;
            return result;
        }
    }
}

namespace MvvmDialogs.FrameworkDialogs.OpenFile
{
    public class OpenFileDialogSettings
    {
        public string Filter { get; set; } = string.Empty;
        public bool Multiselect { get; set; }
        public string InitialDirectory { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
    }
}
