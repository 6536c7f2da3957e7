/*
 * Draws one metric of a game session, chosen by DataType, as a filled area chart on a Canvas,
 * revealing it sample by sample over roughly 750 ms. It also shows a vertical cursor line and a
 * floating detail panel for the sample under the mouse. Any change to the four bound properties,
 * or becoming visible, calls DistanceBetween, which sets the pixel scales and starts a fresh draw
 * on the dispatcher. DrawVersion is the shared cancel token: Dispose bumps it, and the background
 * animation loop stops once its captured copy no longer matches. Mouse moves arm a 50 ms one-shot
 * timer whose callback places the panel.
 */
namespace torveNex.App.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Threading;
    using System;
    using System.Threading.Tasks;
    using torveNex.DB.Model;
    using torveNex.App.Views.GameLog;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    public partial class DataDisplay : Canvas
    {
        /// <summary>
        /// Pixels per sample horizontally and per unit of the metric vertically; DistanceBetween
        /// sets them, and both the drawing loop and the hover callback read them.
        /// </summary>
        private double xInterval;
        private double yInterval;
        private Path AlinePath;
        private Task TaskDraw;
        /// <summary>
        /// Incremented by Dispose; each animation loop captures it at start and quits before its
        /// next sample once the two differ.
        /// </summary>
        private int DrawVersion;
        private Line MaxLine;
        private Line MinLine;
        private Line MeanLine;
        private TextBlock MaxTextBlock;
        private TextBlock MinTextBlock;
        private TextBlock MeanTextBlock;
        private Line Line;
        private GameFloatingBorder GameFloatingBorder;
        /// <summary>
        /// One-shot hover timer created without a due time; OnMouseMove re-arms it so the panel
        /// moves only after the mouse pauses for 50 ms.
        /// </summary>
        private Timer Timer;
        /// <summary>
        /// Last mouse position relative to the canvas, written by OnMouseMove and read later by
        /// ChangedTimerCallback.
        /// </summary>
        private Point Point;
        /// <summary>
        /// Set on mouse leave so a hover callback still pending afterwards can position the panel
        /// but not show it again.
        /// </summary>
        private bool IsLeave;
        public DataDisplay()
        {
            Margin = new Thickness(0);
            Timer = new Timer(ChangedTimerCallback);
            IsVisibleChanged += DataDisplay_IsVisibleChanged;
        }

        private void DataDisplay_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becoming visible redraws from scratch; hiding cancels any running animation and
            // hides the panel.
            if (IsVisible)
            {
                DistanceBetween();
            }
            else
            {
                Dispose();
                Dispatcher.Invoke(() =>
                {
                    if (GameFloatingBorder != null)
                    {
                        GameFloatingBorder.Visibility = Visibility.Hidden;
                    }
                });
            }
        }

        public List<GameDataInfo> ItemSource { get => (List<GameDataInfo>)GetValue(ItemSourceProperty); set => SetValue(ItemSourceProperty, value); }
        public GameReportInfo GameReportInfo { get => (GameReportInfo)GetValue(GameReportInfoProperty); set => SetValue(GameReportInfoProperty, value); }
        public DataType DataType { get => (DataType)GetValue(DataTypeProperty); set => SetValue(DataTypeProperty, value); }
        public HardwareConfigInfo HardwareConfigInfo { get => (HardwareConfigInfo)GetValue(HardwareConfigInfoProperty); set => SetValue(HardwareConfigInfoProperty, value); }

        public static readonly DependencyProperty ItemSourceProperty = DependencyProperty.Register("ItemSource", typeof(List<GameDataInfo>), typeof(DataDisplay), new PropertyMetadata(null, OnItemSourcePropertyChange));
        public static readonly DependencyProperty GameReportInfoProperty = DependencyProperty.Register("GameReportInfo", typeof(GameReportInfo), typeof(DataDisplay), new PropertyMetadata(null, OnItemSourcePropertyChange));
        public static readonly DependencyProperty DataTypeProperty = DependencyProperty.Register("DataType", typeof(DataType), typeof(DataDisplay), new PropertyMetadata(DataType.FPS, OnItemSourcePropertyChange));
        public static readonly DependencyProperty HardwareConfigInfoProperty = DependencyProperty.Register("HardwareConfigInfo", typeof(HardwareConfigInfo), typeof(DataDisplay), new PropertyMetadata(null, OnItemSourcePropertyChange));
        /// <summary>
        /// Shared by all four properties: each change triggers a complete redraw, and while any
        /// input is still null, DistanceBetween returns without drawing.
        /// </summary>
        private static void OnItemSourcePropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            DataDisplay _this = d as DataDisplay;
            if (_this == null) { return; }

            _this.DistanceBetween();
        }

        public override void OnApplyTemplate()
        {
            Background = new SolidColorBrush(Colors.Red);
        }

        public void DistanceBetween()
        {
            // Needs a non-empty list and both info objects; otherwise nothing is drawn and any
            // previous curve stays.
            if (ItemSource == null) { return; }
            if (ItemSource.Count == 0) { return; }
            if (GameReportInfo == null) { return; }
            if (HardwareConfigInfo == null) { return; }

            // Uses Width and Height rather than the rendered size, so both must be set explicitly.
            // Example: a Width of 600 over 300 samples gives 2 px per sample; for FPS with a
            // Height of 200 and FPSMax 144, each frame per second is about 1.39 px, so 72 FPS sits
            // halfway up.
            xInterval = Width / ItemSource.Count;
            switch (DataType)
            {
                case DataType.FPS: yInterval = Height / GameReportInfo.FPSMax; break;
                case DataType.CPU: yInterval = Height / 100d; break;
                case DataType.RAM: yInterval = Height / HardwareConfigInfo.TotalMemory; break;
                // Percentages scale to 100, and temperatures get 10 units of headroom above the
                // session maximum, so CPUTemMax 80 maps Height onto 90. Memory scales to the
                // installed total.
                case DataType.CPUTem: yInterval = Height / (GameReportInfo.CPUTemMax + 10d); break;
                case DataType.GPU: yInterval = Height / 100; break;
                case DataType.GPUTem: yInterval = Height / (GameReportInfo.GPUTemMax + 10d); break;
                case DataType.GPUMemory: yInterval = Height / HardwareConfigInfo.VideoMemory; break;
            }
            // Cancels the previous animation so its loop stops before drawing another sample.
            Dispose();
            TaskDraw = Task.Run(() =>
            {
                // The task only hops back onto the UI thread, where the drawing runs; an exception
                // from any step is discarded and the steps after it are skipped.
                Dispatcher.Invoke(() =>
                {
                    try
                    {
                        DrawCurve();
                        DrawMaxMum();
                        DrawMinMum();
                        DrawMeanMum();
                    }
                    catch (Exception) { }
                });
            });
        }

        public void Dispose()
        {
            // Bumping the version is what stops a running DrawCurve loop. The task reference is
            // released, but the task is disposed only when it has completed, because Task.Dispose
            // rejects an unfinished task.
            DrawVersion++;
            if (TaskDraw != null)
            {
                if (TaskDraw.IsCompleted)
                {
                    TaskDraw.Dispose();
                }
                TaskDraw = null;
            }
        }

        public void DrawCurve()
        {
            // The path is created once and reused; each draw replaces its Data, so the old curve
            // vanishes immediately.
            if (AlinePath == null)
            {
                AlinePath = new Path();
                AlinePath.Fill = new SolidColorBrush(Color.FromArgb(153, 218, 43, 46));
                Children.Add(AlinePath);
            }

            PathFigure PathFigure = new PathFigure();
            // The closed figure starts at the bottom-left corner, so closing it runs along the
            // baseline and the area under the curve is filled.
            PathFigure.IsClosed = true;
            PathFigure.StartPoint = new Point(0, Height);
            PathSegmentCollection PathSegmentCollection = new PathSegmentCollection();
            PathFigure.Segments = PathSegmentCollection;

            PathFigureCollection PathFigureCollection = new PathFigureCollection();
            PathFigureCollection.Add(PathFigure);

            PathGeometry PathGeometry = new PathGeometry();
            PathGeometry.Figures = PathFigureCollection;

            AlinePath.Data = PathGeometry;

            // Snapshots the list, the data type and the version on the UI thread, so the
            // background loop is not affected by later changes to these properties.
            GameDataInfo[] GameDataInfos = new GameDataInfo[ItemSource.Count];
            ItemSource.CopyTo(GameDataInfos, 0);
            DataType DataType = this.DataType;
            int version = DrawVersion;
            Task.Run(() =>
            {
                const int DrawTime = 750;
                // The per-sample delay in ms is 750 divided by the sample count, rounded up. For
                // example, 300 samples give 3 ms each (about 900 ms in all), 100 samples give 8
                // ms, and more than 750 samples still wait 1 ms each.
                int index = DrawTime % GameDataInfos.Length == 0 ? DrawTime / GameDataInfos.Length : DrawTime / GameDataInfos.Length + 1;
                for (int i = 0; i < GameDataInfos.Length; i++)
                {
                    if (version != DrawVersion) { break; }
                    Stopwatch StopWatch = new Stopwatch();
                    StopWatch.Start();
                    double value = 0d;
                    GameReportInfo GameReport = null;
                    // Dependency properties must be read on the UI thread, so the report is
                    // fetched through the dispatcher for each sample.
                    Dispatcher.Invoke(() => { GameReport = GameReportInfo; });
                    switch (DataType)
                    {
                        case DataType.FPS:
                            value = Convert.ToDouble(GameDataInfos[i].FPS);
                            // A sample above the report's maximum for that metric is skipped
                            // without drawing or waiting; continue here resumes the for loop, not
                            // the switch.
                            if (value > GameReport.FPSMax) { continue; }
                            break;
                        case DataType.CPU:
                            value = Convert.ToDouble(GameDataInfos[i].CPU);
                            if (value > GameReport.CPUMax) { continue; }
                            break;
                        case DataType.RAM:
                            value = Convert.ToDouble(GameDataInfos[i].RAM);
                            if (value > GameReport.RAMMax) { continue; }
                            break;
                        case DataType.CPUTem:
                            value = Convert.ToDouble(GameDataInfos[i].CPUTem);
                            if (value > GameReport.CPUTemMax) { continue; }
                            break;
                        case DataType.GPU:
                            value = Convert.ToDouble(GameDataInfos[i].GPU);
                            if (value > GameReport.GPUMax) { continue; }
                            break;
                        case DataType.GPUTem:
                            value = Convert.ToDouble(GameDataInfos[i].GPUTem);
                            if (value > GameReport.GPUTemMax) { continue; }
                            break;
                        case DataType.GPUMemory:
                            value = Convert.ToDouble(GameDataInfos[i].GPUMemory);
                            if (value > GameReport.GPUMemoryMax) { continue; }
                            break;
                    }
                    Dispatcher.Invoke(() =>
                    {
                        // Keeps the outline ending in a single drop to the baseline. Trace: sample
                        // 0 adds (0,y0) and (0,Height); sample 1 removes (0,Height), then adds
                        // (x1,y1) and (x1,Height). The open end always falls straight down before
                        // the figure closes back to (0,Height).
                        if (PathSegmentCollection.Count > 1)
                        {
                            PathSegmentCollection.Remove(PathSegmentCollection.Last());
                        }

                        LineSegment LineSegment0 = new LineSegment();
                        // Screen y grows downward, so the value is measured up from the bottom
                        // edge.
                        double y0 = Height - value * yInterval;
                        double x0 = Convert.ToDouble(i) * xInterval;
                        Point point0 = new Point(x0, y0);
                        LineSegment0.Point = point0;
                        PathSegmentCollection.Add(LineSegment0);

                        LineSegment LineSegment1 = new LineSegment();
                        double x1 = Convert.ToDouble(i) * xInterval;
                        Point point1 = new Point(x1, Height);
                        LineSegment1.Point = point1;
                        PathSegmentCollection.Add(LineSegment1);
                    });
                    // The wait counts from the start of this sample, so time spent in the
                    // dispatcher calls counts toward the delay.
                    SpinWait(StopWatch, index);
                    StopWatch.Stop();
                }
            });
        }

        private static void SpinWait(Stopwatch sw, int duration)
        {
            // Busy-waits on the worker thread until duration ms have passed since the stopwatch
            // reading taken on entry, spinning briefly instead of sleeping.
            long currentTicks = sw.ElapsedMilliseconds;
            while ((sw.ElapsedMilliseconds - currentTicks) < duration)
            {
                Thread.SpinWait(10);
            }
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            IsLeave = false;
            Point = e.GetPosition(this);
            // The cursor line is created once and kept; it spans the full height at the mouse's x.
            if (Line == null)
            {
                Line = new Line();
                Line.StrokeThickness = 1;
                Line.Stroke = new SolidColorBrush(Colors.White);
            }
            Line.X1 = Point.X;
            Line.Y1 = 0;
            Line.X2 = Point.X;
            Line.Y2 = Height;
            if (!Children.Contains(Line))
            {
                Children.Add(Line);
            }

            // Restarts a one-shot 50 ms countdown (a period of -1 is Timeout.Infinite) so the
            // panel updates once the mouse pauses.
            Timer.Change(50, -1);
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            if (Children.Contains(Line))
            {
                Children.Remove(Line);
            }
            // The panel is only hidden, not removed, so it can be shown again without being
            // re-added.
            if (Children.Contains(GameFloatingBorder))
            {
                GameFloatingBorder.Visibility = Visibility.Hidden;
            }
            IsLeave = true;
        }

        public void ChangedTimerCallback(object state)
        {
            Dispatcher.Invoke(() =>
            {
                // Returns until DistanceBetween has set a positive horizontal step.
                if (ItemSource == null || !(xInterval > 0)) { return; }
                // Picks the nearest sample to the cursor. Convert.ToInt32 rounds halves to even,
                // so at 2 px per sample, x = 301 gives 150.5 and picks 150.
                int Index = Convert.ToInt32(Point.X / xInterval);
                // Past the last sample, such as in empty space right of the curve, both the line
                // and the panel are removed.
                if (Index >= ItemSource.Count || Index < 0)
                {
                    if (Children.Contains(Line))
                    {
                        Children.Remove(Line);
                    }
                    if (Children.Contains(GameFloatingBorder))
                    {
                        Children.Remove(GameFloatingBorder);
                    }
                    return;
                }

                if (GameFloatingBorder == null)
                {
                    GameFloatingBorder = new GameFloatingBorder();
                }

                GameFloatingBorder.DataContext = ItemSource[Index];
                SetTop(GameFloatingBorder, (Height - GameFloatingBorder.Height) / 2);
                // Places the panel 20 px right of the cursor, or 20 px to its left when it would
                // overflow. For example, with a Width of 600, a panel width of 150 and x at 500,
                // 670 exceeds 600, so left becomes 330. The top setting centers the panel using
                // its own explicit Height.
                if (Point.X + 20 + GameFloatingBorder.Width > Width)
                {
                    SetLeft(GameFloatingBorder, Point.X - 20 - GameFloatingBorder.Width);
                }
                else
                {
                    SetLeft(GameFloatingBorder, Point.X + 20);
                }
                if (!Children.Contains(GameFloatingBorder))
                {
                    Children.Add(GameFloatingBorder);
                }
                if (!IsLeave)
                {
                    GameFloatingBorder.Visibility = Visibility.Visible;
                }
            });
        }
    }
}
