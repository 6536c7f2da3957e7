// Stand-in for Stylet's WindowManager: shows a view model's view (found by name) in a window and drives the screen's activate and close steps.
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Stylet.Xaml;

namespace Stylet
{
    public interface IWindowManager
    {
        void ShowWindow(object viewModel);
        bool? ShowDialog(object viewModel);
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption = "", MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None);
    }

    public class WindowManager : IWindowManager
    {
        public void ShowWindow(object viewModel) => CreateWindow(viewModel, false).Show();

        public bool? ShowDialog(object viewModel) => CreateWindow(viewModel, true).ShowDialog();

        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption = "", MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None)
        {
            var owner = ActiveWindow();
            return owner != null ? MessageBox.Show(owner, messageBoxText, caption, buttons, icon) : MessageBox.Show(messageBoxText, caption, buttons, icon);
        }

        private static Window ActiveWindow() => Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? Application.Current?.MainWindow;

        protected virtual Window CreateWindow(object viewModel, bool isDialog)
        {
            var view = ViewManager.CreateAndBindViewForModelIfNecessary(viewModel);
            var window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight, DataContext = viewModel };
            if (viewModel is Screen && window.ReadLocalValue(Window.TitleProperty) == DependencyProperty.UnsetValue)
                window.SetBinding(Window.TitleProperty, new Binding(nameof(Screen.DisplayName)));

            var owner = isDialog ? ActiveWindow() : null;
            if (owner != null && owner != window)
                window.Owner = owner;
            else
                owner = null;
            if (window.WindowStartupLocation == WindowStartupLocation.Manual && double.IsNaN(window.Left) && double.IsNaN(window.Top)
                && BindingOperations.GetBinding(window, Window.LeftProperty) == null && BindingOperations.GetBinding(window, Window.TopProperty) == null)
                window.WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;

            if (viewModel is Screen screen)
            {
                bool closing = false;
                screen.Closer = async dialogResult =>
                {
                    if (!await screen.CanCloseAsync())
                        return;
                    closing = true;
                    if (isDialog && dialogResult != null)
                        window.DialogResult = dialogResult;
                    else
                        window.Close();
                };
                window.Closing += (s, e) =>
                {
                    if (closing)
                        return;
                    var canClose = screen.CanCloseAsync();
                    if (canClose.IsCompleted)
                    {
                        e.Cancel = !canClose.Result;
                        return;
                    }
                    // Not known yet: keep the window, close it again once the screen agrees.
                    e.Cancel = true;
                    canClose.ContinueWith(t =>
                    {
                        if (!t.Result)
                            return;
                        closing = true;
                        window.Close();
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                };
                window.StateChanged += (s, e) =>
                {
                    if (window.WindowState == WindowState.Minimized) screen.Deactivate();
                    else screen.Activate();
                };
                window.Closed += (s, e) =>
                {
                    screen.Closer = null;
                    screen.Close();
                };
                if (window.WindowState != WindowState.Minimized)
                    screen.Activate();
            }
            return window;
        }
    }
}
