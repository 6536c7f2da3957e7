/*
 * Wraps an async delegate as a WPF ICommand that refuses to run while a previous run is still
 * awaiting. Execute checks CanExecute, sets the busy flag and asks WPF to requery, awaits the
 * delegate, logs any exception through Trace instead of rethrowing, then clears the flag and
 * requeries again.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace evreNia.Notebook.Common.Util
{
    /// <summary>
    /// 支持异步操作的 RelayCommand
    /// </summary>
    public sealed class AsyncRelayCommand : ICommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;
        private bool _isExecuting;

        public AsyncRelayCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers go to CommandManager.RequerySuggested, so they fire whenever WPF requeries
            // commands, not only after RaiseCanExecuteChanged.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public void RaiseCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        public bool CanExecute(object parameter)
        {
            // The busy flag wins over the optional predicate; with no predicate the command is
            // enabled whenever it is idle.
            if (_isExecuting) return false;
            return _canExecute?.Invoke() ?? true;
        }

        public async void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            try
            {
                _isExecuting = true;
                RaiseCanExecuteChanged();
                await _execute();
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
            finally
            {
                // Runs on success and failure alike, so a thrown delegate never leaves the command
                // disabled.
                _isExecuting = false;
                RaiseCanExecuteChanged();
            }
        }

        // 可选：统一异常处理
        private void OnException(Exception ex)
        {
            // 不要抛出（避免 UI 线程崩溃）
            System.Diagnostics.Trace.TraceError("AsyncRelayCommand execution failed: " + ex);
        }
    }
}
