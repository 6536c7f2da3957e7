// Stand-in for Hardcodet's TaskbarIcon (xmlns http://www.hardcodet.net/taskbar): a tray icon shown through WinForms' NotifyIcon,
// raising TrayMouseDoubleClick and TrayContextMenuOpen, and opening its WPF ContextMenu on a right click.
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        private readonly System.Windows.Forms.NotifyIcon notifyIcon = new System.Windows.Forms.NotifyIcon();

        public static readonly RoutedEvent TrayMouseDoubleClickEvent = EventManager.RegisterRoutedEvent(nameof(TrayMouseDoubleClick), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        public event RoutedEventHandler TrayMouseDoubleClick { add => AddHandler(TrayMouseDoubleClickEvent, value); remove => RemoveHandler(TrayMouseDoubleClickEvent, value); }

        public static readonly RoutedEvent TrayContextMenuOpenEvent = EventManager.RegisterRoutedEvent(nameof(TrayContextMenuOpen), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        public event RoutedEventHandler TrayContextMenuOpen { add => AddHandler(TrayContextMenuOpenEvent, value); remove => RemoveHandler(TrayContextMenuOpenEvent, value); }

        public static readonly DependencyProperty IconSourceProperty = DependencyProperty.Register(nameof(IconSource), typeof(ImageSource), typeof(TaskbarIcon),
            new PropertyMetadata(null, (d, e) => ((TaskbarIcon)d).SetIcon(e.NewValue as BitmapSource)));

        public ImageSource IconSource { get => (ImageSource)GetValue(IconSourceProperty); set => SetValue(IconSourceProperty, value); }

        public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register(nameof(ToolTipText), typeof(string), typeof(TaskbarIcon),
            new PropertyMetadata(null, (d, e) => ((TaskbarIcon)d).notifyIcon.Text = (string)e.NewValue));

        public string ToolTipText { get => (string)GetValue(ToolTipTextProperty); set => SetValue(ToolTipTextProperty, value); }

        /// <summary>Shows the program's own icon until IconSource is set; removed from the tray when the dispatcher shuts down.</summary>
        public TaskbarIcon()
        {
            notifyIcon.Icon = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
            notifyIcon.MouseDoubleClick += (s, e) => RaiseEvent(new RoutedEventArgs(TrayMouseDoubleClickEvent));
            notifyIcon.MouseUp += (s, e) =>
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Right)
                    ShowContextMenu();
            };
            notifyIcon.Visible = true;
            Dispatcher.ShutdownStarted += (s, e) => Dispose();
        }

        private void ShowContextMenu()
        {
            if (ContextMenu == null)
                return;
            RaiseEvent(new RoutedEventArgs(TrayContextMenuOpenEvent));
            ContextMenu.DataContext = DataContext;
            ContextMenu.Placement = PlacementMode.MousePoint;
            ContextMenu.IsOpen = true;
            // The menu's window must be in front, or a click elsewhere would not close it.
            if (PresentationSource.FromVisual(ContextMenu) is HwndSource source)
                SetForegroundWindow(source.Handle);
        }

        private void SetIcon(BitmapSource source)
        {
            if (source == null)
                return;
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                using (var bitmap = new Bitmap(stream))
                    notifyIcon.Icon = Icon.FromHandle(bitmap.GetHicon());
            }
        }

        public void Dispose() => notifyIcon.Dispose();

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
