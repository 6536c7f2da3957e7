/*
 * Lets the user pick a crop area by keeping a Border on a Canvas as the selection frame, with a
 * Path that fills Rect1 minus Rect in translucent black so everything outside Rect is shaded. A
 * non-empty ImagePath resets the frame, the canvas and both rectangles to the control's full
 * actual size, and shows and sizes a CanvasAdorner attached to the border. Dragging the border and
 * the adorner's PositionChangeEvent both go through CalculateRect, which copies the border's
 * bounds into Rect and re-arms a one-shot timer. The timer fires once changes stop and runs
 * SaveCroppedImage on the UI thread. window_Loaded must run before any drag or adorner change,
 * because CalculateRect uses the timer it creates.
 */
using Panuon.UI.Silver.Core;
using torveNex.App.Controls;
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;

namespace torveNex.App.Controls
{
    /// <summary>
    /// Carries a read-only page number that the constructor always sets.
    /// </summary>
    public class PageChangedEventArgs : EventArgs
    {
        public int Page
        {
            get
            {
                return _Page;
            }
        }
        private int _Page = 1;
        public PageChangedEventArgs(int page)
        {
            _Page = page;
        }
    }

    /// <summary>
    /// Event data holding only a file path.
    /// </summary>
    public class PictureEditorEventArgs : EventArgs
    {
        public string FilePath { get; set; }
    }

    /// <summary>
    /// PictureEditor.xaml 的交互逻辑
    /// </summary>
    public partial class PictureEditor : UserControl
    {
        /// <summary>
        /// Empty-string default; each new value goes to ImagePathPropertyChangedCallback, which
        /// resets the frame.
        /// </summary>
        public static readonly DependencyProperty ImagePathProperty =
            DependencyProperty.Register("ImagePath", typeof(string), typeof(PictureEditor), new PropertyMetadata("", ImagePathPropertyChangedCallback));

        /// <summary>
        /// Plain string property with an empty-string default and no change callback.
        /// </summary>
        public static readonly DependencyProperty SaveImagePathProperty =
            DependencyProperty.Register("SaveImagePath", typeof(string), typeof(PictureEditor), new PropertyMetadata(""));

        #region usercontrol 

        /// <summary>
        /// Guards window_Loaded so its setup runs once, even though WPF raises Loaded again
        /// whenever the control re-enters the visual tree.
        /// </summary>
        private Boolean Load = false;

        /// <summary>
        /// use control
        /// </summary>
        private CanvasAdorner CanvasAdorner;
        private AdornerLayer layer;

        /// <summary>
        /// Drag state: the mouse position at press, in control coordinates, and the border's canvas
        /// offset at press. Each move sets start plus total mouse delta instead of adding per-move
        /// steps.
        /// </summary>
        private Boolean _isMouseDown;
        private Point _mouseDownPosition;
        private Point _mouseDownControlPosition;

        /// <summary>
        /// One-shot debounce timer, created in window_Loaded and armed only by CalculateRect.
        /// </summary>
        Timer Timer;
        public PictureEditor()
        {
            InitializeComponent();
        }

        public event PictureEditordelegate PictureEditorComplete;

        /// <summary>
        /// Creates the adorner hidden, and only if the ImagePath callback has not already made one.
        /// Any exception is swallowed, and then the timer is not created either.
        /// </summary>
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Load)
                {
                    Load = true;
                    if (this.CanvasAdorner == null)
                    {
                        layer = AdornerLayer.GetAdornerLayer(border);
                        this.CanvasAdorner = new CanvasAdorner(border);
                        this.CanvasAdorner.PositionChangeEvent += CanvasAdorner_PositionChangeEvent;
                        layer.Add(this.CanvasAdorner);
                        this.CanvasAdorner.Visibility = Visibility.Hidden;
                    }
                    // No due time is given, so the timer stays idle until Change arms it.
                    Timer = new Timer(PageChangedTimerCallback);
                }
            }
            catch (Exception)
            {

            }
        }

        private void CanvasAdorner_PositionChangeEvent()
        {
            CalculateRect();
        }

        /// <summary>
        /// An unset Canvas.Left or Canvas.Top reads as NaN and is taken as 0. Capturing the mouse
        /// keeps move events coming to the border while the button is held.
        /// </summary>
        private void border_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var border = sender as Border;

            _isMouseDown = true;
            _mouseDownPosition = e.GetPosition(this);
            _mouseDownControlPosition = new Point(double.IsNaN(Canvas.GetLeft(border)) ? 0 : Canvas.GetLeft(border), double.IsNaN(Canvas.GetTop(border)) ? 0 : Canvas.GetTop(border));
            border.CaptureMouse();
        }

        public string ImagePath
        {
            get { return (String)GetValue(ImagePathProperty); }
            set
            {
                SetValue(ImagePathProperty, value);
            }
        }
        /// <summary>
        /// Null or empty values are ignored. Otherwise it waits 100 ms on a pool thread, then does
        /// all the work through the dispatcher.
        /// </summary>
        static void ImagePathPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null && !string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                Task.Run(() =>
                {
                    Thread.Sleep(100);
                    PictureEditor PictureEditor = (PictureEditor)d;
                    PictureEditor.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            // Unlike window_Loaded, this path leaves the new adorner visible.
                            if (PictureEditor.CanvasAdorner == null)
                            {
                                PictureEditor.layer = AdornerLayer.GetAdornerLayer(PictureEditor.border);
                                var adorner = new CanvasAdorner(PictureEditor.border);
                                adorner.PositionChangeEvent += PictureEditor.CanvasAdorner_PositionChangeEvent;
                                PictureEditor.layer.Add(adorner);
                                PictureEditor.CanvasAdorner = adorner;
                            }
                        }
                        catch (Exception)
                        {

                        }

                        if (PictureEditor.CanvasAdorner != null)
                        {
                            PictureEditor.CanvasAdorner.Visibility = Visibility.Visible;
                            PictureEditor.CanvasAdorner.SetSize(PictureEditor.ActualWidth, PictureEditor.ActualHeight);
                        }
                        // Example: for a 400x300 control, the border sits at (0,0) at 400x300, and
                        // Rect and Rect1 are both (0,0,400,300), so Exclude dims nothing until the
                        // frame shrinks or moves.
                        Canvas.SetLeft(PictureEditor.border, 0);
                        Canvas.SetTop(PictureEditor.border, 0);
                        PictureEditor.border.Width = PictureEditor.Canvas.Width = PictureEditor.ActualWidth;
                        PictureEditor.border.Height = PictureEditor.Canvas.Height = PictureEditor.ActualHeight;
                        PictureEditor.Rect.Rect = new Rect(0, 0, PictureEditor.ActualWidth, PictureEditor.ActualHeight);
                        PictureEditor.Rect1.Rect = new Rect(0, 0, PictureEditor.ActualWidth, PictureEditor.ActualHeight);
                    });
                });
            }
        }

        public string SaveImagePath
        {
            get { return (String)GetValue(SaveImagePathProperty); }
            set { SetValue(SaveImagePathProperty, value); }
        }

        /// <summary>
        /// Each axis is checked on its own, so a drag blocked at a side can still slide along the
        /// other axis. Example: canvas 400 wide, border 100 wide, start X 250. A +60 move gives 410
        /// &gt; 400 and Left stays put; a +40 move gives 390 and Left becomes 290. A rejected move
        /// leaves the frame at its last accepted spot, not at the edge.
        /// </summary>
        private void border_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_isMouseDown && e.LeftButton == MouseButtonState.Pressed)
            {
                var border = sender as Border;

                var distance = e.GetPosition(this) - _mouseDownPosition;

                if ((_mouseDownControlPosition.X + distance.X + border.Width) <= Canvas.ActualWidth && (_mouseDownControlPosition.X + distance.X) >= 0)
                {
                    Canvas.SetLeft(border, _mouseDownControlPosition.X + distance.X);
                    CalculateRect();
                }
                if ((_mouseDownControlPosition.Y + distance.Y + border.Height) <= Canvas.ActualHeight && (_mouseDownControlPosition.Y + distance.Y) >= 0)
                {
                    Canvas.SetTop(border, _mouseDownControlPosition.Y + distance.Y);
                    CalculateRect();
                }
            }
        }

        private void border_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var border = sender as Border;
            _isMouseDown = false;
            border.ReleaseMouseCapture();
        }

        /// <summary>
        /// Leaving the border also ends the drag and releases capture, just as a button release
        /// does.
        /// </summary>
        private void border_MouseLeave(object sender, MouseEventArgs e)
        {
            var border = sender as Border;
            _isMouseDown = false;
            border.ReleaseMouseCapture();
        }

        // 计算
        private void CalculateRect()
        {
            // Rect follows the border's current bounds, while Rect1 keeps the full area set by the
            // ImagePath callback.
            var left = Canvas.GetLeft(border);
            var top = Canvas.GetTop(border);
            var width = border.Width;
            var height = border.Height;

            Rect.Rect = new Rect(Canvas.GetLeft(border), Canvas.GetTop(border), border.Width, border.Height);
            // Every call pushes the due time 500 ms ahead, and Timeout.Infinite stops it from
            // repeating. A stream of moves therefore ends in a single callback, half a second
            // after the last one.
            Timer.Change(500, Timeout.Infinite);
        }

        /// <summary>
        /// Runs on a pool thread. Invoke blocks until SaveCroppedImage has finished on the UI
        /// thread, and any exception from it is swallowed.
        /// </summary>
        public void PageChangedTimerCallback(Object state)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(SaveCroppedImage));
            }
            catch (Exception)
            {

            }
        }
        #endregion

        /// <summary>
        /// Only hides the adorner once setup has run. Nothing here shows it again; the ImagePath
        /// callback does that.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Load && (!IsVisible && CanvasAdorner != null))
            {
                CanvasAdorner.Visibility = Visibility.Hidden;
            }
        }
    }
}
