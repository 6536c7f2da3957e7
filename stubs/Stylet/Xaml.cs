// Stand-in for Stylet's XAML side (Stylet.Xaml): the view locator, s:View.Model (hosts a child view model's view),
// s:View.ActionTarget, {s:Action Method} (calls a view-model method from a command or an event, DependencyPropertyChanged ones included)
// and IconToBitmapSourceConverter (a System.Drawing.Icon as an image source).
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://github.com/canton7/Stylet", "Stylet.Xaml")]

namespace Stylet.Xaml
{
    /// <summary>Finds the view of a view model by name (…ViewModels.XViewModel → …Views.XView), creates it and binds it to the model.</summary>
    public static class ViewManager
    {
        public static UIElement CreateAndBindViewForModelIfNecessary(object model)
        {
            if (model is Screen screen && screen.View != null)
                return screen.View;
            var modelType = model.GetType();
            var name = Regex.Replace(modelType.FullName.Replace(".ViewModels.", ".Views."), "ViewModel$", "View");
            var viewType = new[] { modelType.Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
                ?? throw new InvalidOperationException($"Unable to find a view named {name} for {modelType.FullName}");
            var view = (UIElement)Activator.CreateInstance(viewType);
            // A view with no code-behind constructor has not loaded its XAML yet; the generated method runs it once.
            viewType.GetMethod("InitializeComponent", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null)?.Invoke(view, null);
            if (view is FrameworkElement element)
                element.DataContext = model;
            View.SetActionTarget(view, model);
            (model as Screen)?.AttachView(view);
            return view;
        }
    }

    public class View : DependencyObject
    {
        public static readonly DependencyProperty ActionTargetProperty = DependencyProperty.RegisterAttached("ActionTarget", typeof(object), typeof(View),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static object GetActionTarget(DependencyObject obj) => obj.GetValue(ActionTargetProperty);

        public static void SetActionTarget(DependencyObject obj, object value) => obj.SetValue(ActionTargetProperty, value);

        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View),
            new PropertyMetadata(null, (d, e) =>
            {
                var view = e.NewValue == null ? null : ViewManager.CreateAndBindViewForModelIfNecessary(e.NewValue);
                // A reused view still sitting in an earlier host is taken out of it first.
                if (view is FrameworkElement element && element.Parent is ContentControl oldHost && oldHost != d)
                    oldHost.Content = null;
                var content = (ContentPropertyAttribute)d.GetType().GetCustomAttributes(typeof(ContentPropertyAttribute), true).FirstOrDefault();
                d.GetType().GetProperty(content?.Name ?? "Content").SetValue(d, view);
            }));

        public static object GetModel(DependencyObject obj) => obj.GetValue(ModelProperty);

        public static void SetModel(DependencyObject obj, object value) => obj.SetValue(ModelProperty, value);
    }

    /// <summary>{s:Action Method}: on a command property gives an ICommand (guarded by a CanMethod property), on an event a handler.
    /// The method may take no argument, the command parameter / event args, or (sender, event args).</summary>
    public class ActionExtension : MarkupExtension
    {
        public ActionExtension() { }

        public ActionExtension(string method)
        {
            Method = method;
        }

        public string Method { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            if (!(target?.TargetObject is DependencyObject subject))
                return this; // inside a template: provided again for each element built from it
            var action = new ActionCall(subject, Method);
            switch (target.TargetProperty)
            {
                case EventInfo e: return action.HandlerFor(e.EventHandlerType);
                case MethodInfo addHandler: return action.HandlerFor(addHandler.GetParameters()[1].ParameterType);
                default: return action;
            }
        }
    }

    internal class ActionCall : ICommand
    {
        private readonly DependencyObject subject;
        private readonly string method;
        private INotifyPropertyChanged watched;
        private EventHandler changed;

        public ActionCall(DependencyObject subject, string method)
        {
            this.subject = subject;
            this.method = method;
        }

        private object Target => View.GetActionTarget(subject) ?? (subject as FrameworkElement)?.DataContext ?? (subject as FrameworkContentElement)?.DataContext;

        public event EventHandler CanExecuteChanged
        {
            add { changed += value; CommandManager.RequerySuggested += value; }
            remove { changed -= value; CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            var target = Target;
            if (target == null)
                return false;
            if (target is INotifyPropertyChanged notifier && notifier != watched)
            {
                if (watched != null)
                    watched.PropertyChanged -= GuardChanged;
                watched = notifier;
                notifier.PropertyChanged += GuardChanged;
            }
            var guard = target.GetType().GetProperty("Can" + method);
            return guard == null || (bool)guard.GetValue(target);
        }

        private void GuardChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Can" + method)
                changed?.Invoke(this, EventArgs.Empty);
        }

        public void Execute(object parameter) => Invoke(n => n == 0 ? new object[0] : new[] { parameter });

        // A DependencyPropertyChangedEventHandler (IsVisibleChanged and the like) takes a struct, not EventArgs.
        public Delegate HandlerFor(Type handlerType) =>
            Delegate.CreateDelegate(handlerType, this, typeof(ActionCall).GetMethod(handlerType == typeof(DependencyPropertyChangedEventHandler)
                ? nameof(OnDependencyPropertyChanged) : nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));

        private void OnEvent(object sender, EventArgs e) => Invoke(n => n == 0 ? new object[0] : n == 1 ? new object[] { e } : new[] { sender, e });

        private void OnDependencyPropertyChanged(object sender, DependencyPropertyChangedEventArgs e) =>
            Invoke(n => n == 0 ? new object[0] : n == 1 ? new object[] { e } : new[] { sender, e });

        private void Invoke(Func<int, object[]> arguments)
        {
            var target = Target;
            var info = target?.GetType().GetMethods().FirstOrDefault(m => m.Name == method)
                ?? throw new InvalidOperationException($"Unable to find method {method} on {target?.GetType().FullName ?? "null"}");
            try { info.Invoke(target, arguments(info.GetParameters().Length)); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    public class IconToBitmapSourceConverter : System.Windows.Data.IValueConverter
    {
        public static readonly IconToBitmapSourceConverter Instance = new IconToBitmapSourceConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
            value is System.Drawing.Icon icon ? Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()) : null;

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
    }
}
