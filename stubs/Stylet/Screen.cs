// Stand-in for Stylet's Screen: a view model with a display name, a view, activation and close steps.
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Stylet
{
    public class ActivationEventArgs : EventArgs
    {
        public bool IsInitialActivate { get; set; }
    }

    public class DeactivationEventArgs : EventArgs { }

    public class CloseEventArgs : EventArgs { }

    public class Screen : PropertyChangedBase
    {
        private string displayName;
        private bool isActive;
        private bool wasActivated;

        /// <summary>Set by the WindowManager while the screen is shown in a window.</summary>
        internal Action<bool?> Closer;

        public Screen()
        {
            displayName = GetType().FullName;
        }

        public string DisplayName { get => displayName; set => SetAndNotify(ref displayName, value); }

        /// <summary>Kept as object so that a screen loads without WPF's assemblies (as under Mono).</summary>
        private object view;

        public UIElement View { get => (UIElement)view; private set => view = value; }

        public bool IsActive { get => isActive; private set => SetAndNotify(ref isActive, value); }

        public event EventHandler<ActivationEventArgs> Activated;

        public event EventHandler<DeactivationEventArgs> Deactivated;

        public event EventHandler<CloseEventArgs> Closed;

        protected virtual void OnViewLoaded() { }

        protected virtual void OnActivate() { }

        protected virtual void OnDeactivate() { }

        protected virtual void OnClose() { }

        public virtual Task<bool> CanCloseAsync() => Task.FromResult(true);

        /// <summary>Asks the window showing this screen to close (after CanCloseAsync), passing the dialog result.</summary>
        public virtual void RequestClose(bool? dialogResult = null) => Closer?.Invoke(dialogResult);

        internal void AttachView(UIElement view)
        {
            View = view;
            if (view is FrameworkElement element)
            {
                RoutedEventHandler loaded = null;
                loaded = (s, e) =>
                {
                    element.Loaded -= loaded;
                    OnViewLoaded();
                };
                element.Loaded += loaded;
            }
        }

        internal void Activate()
        {
            if (IsActive)
                return;
            IsActive = true;
            bool first = !wasActivated;
            wasActivated = true;
            OnActivate();
            Activated?.Invoke(this, new ActivationEventArgs { IsInitialActivate = first });
        }

        internal void Deactivate()
        {
            if (!IsActive)
                return;
            IsActive = false;
            OnDeactivate();
            Deactivated?.Invoke(this, new DeactivationEventArgs());
        }

        internal void Close()
        {
            Deactivate();
            View = null;
            OnClose();
            Closed?.Invoke(this, new CloseEventArgs());
        }
    }
}
