/*
 * Provides a window base class whose template may contain elements named "Close" and "Minimize".
 * Once the template is applied, a left-button press on them closes the window or, depending on
 * MinimizeMode, minimizes it or hides it through IsShow. IsShow binds two-way by default, and its
 * callback shows and activates the window or hides it. When DoActive changes to true, IsShow is
 * forced true. A left press anywhere else on the window drags it.
 */
using torveNex.Utils;
using Stylet;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace torveNex.App
{

    /// <summary>
    /// The parts are optional: a template without them leaves the fields null and those buttons
    /// inert.
    /// </summary>
    [TemplatePart(Name = ClosePart, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = MinimizePart, Type = typeof(FrameworkElement))]
    public class CWindow : Window
    {
        private const string ClosePart = "Close";
        private const string MinimizePart = "Minimize";

        private FrameworkElement Close;
        private FrameworkElement Minimize;

        /// <summary>
        /// The `as` casts give null when a part is missing or is not a FrameworkElement.
        /// </summary>
        protected virtual void GetTemplateChildren()
        {
            Close = GetTemplateChild(ClosePart) as FrameworkElement;
            Minimize = GetTemplateChild(MinimizePart) as FrameworkElement;
        }

        /// <summary>
        /// The children must be fetched before the handlers are attached, because AddEventHandlers
        /// reads the fields set by GetTemplateChildren.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            GetTemplateChildren();
            AddEventHandlers();
        }

        protected virtual void AddEventHandlers()
        {
            if (Close != null)
            {
                // The tunnelling Preview event fires before controls inside the part can handle
                // the press.
                Close.PreviewMouseLeftButtonDown += OnCloseClick;
            }

            if (Minimize != null)
            {
                Minimize.PreviewMouseLeftButtonDown += OnMinimizeClick;
            }
        }

        /// <summary>
        /// The window is found through the clicked part's TemplatedParent, and any exception during
        /// close is swallowed.
        /// </summary>
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (((sender as FrameworkElement).TemplatedParent as Window) != null)
                    ((sender as FrameworkElement).TemplatedParent as Window).Close();
            }
            catch (Exception)
            {
            }
        }

        private void OnMinimizeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a CWindow can be minimized this way, since MinimizeMode is read from it.
                CWindow window = (sender as FrameworkElement).TemplatedParent as CWindow;
                if (window != null)
                {
                    if (window.MinimizeMode == MinimizeMode.Minimize)
                    {
                        window.WindowState = WindowState.Minimized;
                    }
                    else if (window.MinimizeMode == MinimizeMode.Hide)
                    {
                        // Hiding goes through IsShow rather than Hide() so that a two-way binding
                        // sees the change and the callback does the hiding.
                        window.IsShow = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #region Dependency Properties

        public static readonly DependencyProperty MinimizeButtonVisibilityProperty;
        public static readonly DependencyProperty MinimizeModeProperty;
        public static readonly DependencyProperty IsShowProperty;
        public static readonly DependencyProperty DoActiveProperty;
        public static readonly new DependencyProperty BackgroundProperty;

        public Visibility MinimizeButtonVisibility
        {
            get { return (Visibility)GetValue(MinimizeButtonVisibilityProperty); }
            set { SetValue(MinimizeButtonVisibilityProperty, value); }
        }

        public MinimizeMode MinimizeMode
        {
            get { return (MinimizeMode)GetValue(MinimizeModeProperty); }
            set { SetValue(MinimizeModeProperty, value); }
        }

        public bool IsShow
        {
            get { return (bool)GetValue(IsShowProperty); }
            set { SetValue(IsShowProperty, value); }
        }
        public bool DoActive
        {
            get { return (bool)GetValue(DoActiveProperty); }
            set { SetValue(DoActiveProperty, value); }
        }

        static CWindow()
        {
            // The defaults are: minimize button visible, mode Minimize, window shown and DoActive
            // true.
            MinimizeButtonVisibilityProperty = DependencyProperty.Register("MinimizeButtonVisibility", typeof(Visibility), typeof(CWindow), new PropertyMetadata(
                Visibility.Visible));
            MinimizeModeProperty = DependencyProperty.Register("MinimizeMode", typeof(MinimizeMode), typeof(CWindow), new PropertyMetadata(
                 MinimizeMode.Minimize));
            IsShowProperty = DependencyProperty.Register("IsShow", typeof(bool), typeof(CWindow), new FrameworkPropertyMetadata(
                true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsShowPropertyChangedCallback));
            DoActiveProperty = DependencyProperty.Register("DoActive", typeof(bool), typeof(CWindow), new PropertyMetadata(
                 true, DoActivePropertyChangedCallback));

        }

        /// <summary>
        /// Setting true makes the window visible and activates it, and setting false hides it. WPF
        /// calls this only when the value actually changes.
        /// </summary>
        private static void IsShowPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CWindow window = d as CWindow;
            if (window != null)
            {
                if ((bool)e.NewValue)
                {
                    window.Visibility = Visibility.Visible;
                    window.Activate();
                }
                else
                {
                    window.Visibility = Visibility.Hidden;
                    window.Hide();
                }
            }
        }

        /// <summary>
        /// Only a change to true acts. Because the default is already true, a bound value must go
        /// to false and back to true to bring the window forward again.
        /// </summary>
        private static void DoActivePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CWindow window = d as CWindow;
            if (window != null)
            {
                if ((bool)e.NewValue)
                {
                    window.IsShow = true;
                    window.Activate();
                }
            }
        }

        #endregion

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which is always the case inside this
            // handler.
            DragMove();
            base.OnMouseLeftButtonDown(e);
        }
    }
}
