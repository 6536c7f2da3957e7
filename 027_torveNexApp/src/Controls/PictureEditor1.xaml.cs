/*
 * A WPF user control that shows a square frame (border) which the user can drag over a canvas.
 * When ImagePath becomes non-empty, the control waits briefly on a background thread. It then goes
 * back to the UI thread to size the canvas to itself, size the frame to its shorter side, move the
 * frame to the top-left corner and reset both Rect geometries to the full area. Mouse handlers
 * move the frame inside the canvas bounds, and CalculateRect copies the frame's position into
 * Rect. Each update restarts a one-shot 500 ms timer, which is created in the Loaded handler.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shell;
using System.Threading;
using System.Threading.Tasks;

namespace torveNex.App.Controls
{
    /// <summary>
    /// PictureEditor.xaml 的交互逻辑
    /// </summary>
    public partial class PictureEditor1 : UserControl
    {
        /// <summary>
        /// The timer is created only on the first Loaded event, because Loaded can fire again when
        /// the control is re-added to the visual tree.
        /// </summary>
        private bool Load = false;

        public PictureEditor1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 裁剪完成后的图片路径
        /// </summary>
        public event PictureEditordelegate PictureEditorComplete;

        public static readonly DependencyProperty ImagePathProperty = DependencyProperty.Register(
            nameof(ImagePath), typeof(string), typeof(PictureEditor1),
            new PropertyMetadata("", ImagePathPropertyChangedCallback));

        public static readonly DependencyProperty SaveImagePathProperty = DependencyProperty.Register(nameof(SaveImagePath), typeof(string), typeof(PictureEditor1), new PropertyMetadata(""));

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Load)
                {
                    Load = true;
                    // The single-argument constructor leaves the timer stopped. It fires only
                    // after Change(500, -1) schedules one callback 500 ms later.
                    this.Timer = new System.Threading.Timer(PageChangedTimerCallback);
                }
            }  catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// These drag state fields are set on mouse down, read on every move and cleared on mouse
        /// up or leave.
        /// </summary>
        private bool _isMouseDown;
        private Point _mouseDownPosition;
        private Point _mouseDownControlPosition;

        private void CanvasAdorner_PositionChangeEvent()
        {
            CalculateRect();
        }

        private void border_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var content = sender as Border;
            _isMouseDown = true;
            _mouseDownPosition = e.GetPosition(this);
            // Canvas.GetLeft and GetTop return NaN for an element whose position was never set, so
            // NaN is treated as 0.
            _mouseDownControlPosition = new Point(double.IsNaN(Canvas.GetLeft(content)) ? 0 : Canvas.GetLeft(content),
                double.IsNaN(Canvas.GetTop(content)) ? 0 : Canvas.GetTop(content));
            // Capturing the mouse sends the following mouse events to the border while the drag
            // lasts.
            content.CaptureMouse();
        }

        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImagePath
        {
            get => (string)GetValue(ImagePathProperty);
            set => SetValue(ImagePathProperty, value);
        }

        /// <summary>
        /// 设置图片
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ImagePathPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null or empty path leaves the layout unchanged.
            if (e.NewValue != null && !string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                // The 100 ms sleep runs on a thread-pool thread before ActualWidth and
                // ActualHeight are read. Element properties must be touched on the UI thread, so
                // the work is marshalled with Dispatcher.Invoke.
                Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(100);
                    var PictureEditor = (PictureEditor1)d;
                    PictureEditor.Dispatcher.Invoke(() =>
                    {
                        double Width1 = 0;
                        double Height1 = 0;
                        // The frame is a square with the shorter side of the control. For example,
                        // an 800x600 control gives a 600x600 frame.
                        if (PictureEditor.ActualWidth > PictureEditor.ActualHeight)
                        {
                            Width1 = PictureEditor.ActualHeight;
                            Height1 = PictureEditor.ActualHeight;
                        }
                        else
                        {
                            Width1 = PictureEditor.ActualWidth;
                            Height1 = PictureEditor.ActualWidth;
                        }
                        Canvas.SetLeft(PictureEditor.border, 0);
                        Canvas.SetTop(PictureEditor.border, 0);
                        PictureEditor.Canvas.Width = PictureEditor.ActualWidth;
                        PictureEditor.Canvas.Height = PictureEditor.ActualHeight;
                        PictureEditor.border.Width = Width1;
                        PictureEditor.border.Height = Height1;
                        // Both geometries start as the whole control area. CalculateRect later
                        // moves only Rect to follow the frame.
                        PictureEditor.Rect.Rect = new Rect(0, 0, PictureEditor.ActualWidth, PictureEditor.ActualHeight);
                        PictureEditor.Rect1.Rect = new Rect(0, 0, PictureEditor.ActualWidth, PictureEditor.ActualHeight);
                        // The null-conditional is needed because this can run before window_Loaded
                        // has created the timer.
                        PictureEditor.Timer?.Change(500, -1);
                    });
                });

            }
        }

        /// <summary>
        /// 保存图片路径
        /// </summary>
        public string SaveImagePath
        {
            get => (string)GetValue(SaveImagePathProperty);
            set => SetValue(SaveImagePathProperty, value);
        }


        private void border_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_isMouseDown && e.LeftButton == MouseButtonState.Pressed)
            {
                var content = sender as Border;
                // The offset is measured relative to the control and added to the frame's position
                // at the moment of the press.
                var delta = e.GetPosition(this) - _mouseDownPosition;
                // Each axis is checked on its own, so a move that goes past one edge still slides
                // along the other axis. For example, with an 800-wide canvas and a 600-wide frame
                // starting at 0, a delta.X of 250 gives 850 > 800, so the horizontal move is
                // rejected.
                if (_mouseDownControlPosition.X + delta.X + content.Width <= Canvas.ActualWidth && _mouseDownControlPosition.X + delta.X >= 0)
                {
                    Canvas.SetLeft(content, _mouseDownControlPosition.X + delta.X);
                    CalculateRect();
                }
                if (_mouseDownControlPosition.Y + delta.Y + content.Height <= Canvas.ActualHeight && _mouseDownControlPosition.Y + delta.Y >= 0)
                {
                    Canvas.SetTop(content, _mouseDownControlPosition.Y + delta.Y);
                    CalculateRect();
                }

            }
        }

        private void border_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var content = sender as Border;
            _isMouseDown = false;
            content.ReleaseMouseCapture();
        }

        private void border_MouseLeave(object sender, MouseEventArgs e)
        {
            var content = sender as Border;
            _isMouseDown = false;
            content.ReleaseMouseCapture();
        }


        /// <summary>
        /// 重新计算开始点和裁剪范围
        /// </summary>
        private void CalculateRect()
        {
            // Rect is rebuilt from the frame's current canvas position and size.
            var left = Canvas.GetLeft(border);
            var top = Canvas.GetTop(border);
            var w = border.Width;
            var h = border.Height;
            // 拖动内容后重新更新范围
            Rect.Rect = new Rect(Canvas.GetLeft(border), Canvas.GetTop(border), border.Width, border.Height);

            // Each call restarts the 500 ms one-shot countdown, so during a drag the callback
            // fires once, 500 ms after the last move. Timer must already exist, so this depends on
            // Loaded having run.
            Timer.Change(500, -1);
        }
        System.Threading.Timer Timer;
        /// <summary>
        /// This runs on a thread-pool thread when the timer elapses, so any UI work has to go
        /// through the Dispatcher.
        /// </summary>
        public void PageChangedTimerCallback(Object state)
        {
            try
            {

                this.Dispatcher.Invoke(() =>
                {
                });

            }
            catch (Exception ex)
            {
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
        }
    }
}
