/*
 * A line chart that draws a sliding time window of telemetry samples straight onto a
 * DrawingContext, with no child elements. Temperature is a straight-segment line and duty is a
 * stepped line, both on a 0–100 scale, with coloured dots marking control actions. Assigning the
 * Samples collection subscribes to its change events, so every add or remove in that collection
 * triggers a full redraw. Each render filters out null samples, sorts by timestamp, and maps time
 * to X relative to the current local clock. The plot area is the control minus a 36-pixel margin
 * on the left and right, 20 at the top and 24 at the bottom.
 */
using evreNia.Notebook.Common.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Controls.Notebook.WaterCooling;

/// <summary>
/// 调控监控折线图，使用 DrawingContext 直接绘制（参考 MonitorChart）
/// 左 Y 轴 0-100（实际有效温度 ℃）；右 Y 轴 0-100%（实际转速百分比）
/// </summary>
public class AutoControlMonitorChart : Control
{
    /// <summary>
    /// AffectsRender only redraws when the collection reference is replaced; OnSamplesChanged also
    /// hooks the collection so that edits to its contents redraw too.
    /// </summary>
    public static readonly DependencyProperty SamplesProperty =
        DependencyProperty.Register(
            nameof(Samples),
            typeof(ObservableCollection<AutoControlTelemetrySample>),
            typeof(AutoControlMonitorChart),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnSamplesChanged));

    /// <summary>
    /// Window length in seconds, default 120. The start of the window is clamped to at least 10
    /// seconds, and the divisor for X is clamped to at least 1.
    /// </summary>
    public static readonly DependencyProperty WindowSecondsProperty =
        DependencyProperty.Register(
            nameof(WindowSeconds),
            typeof(int),
            typeof(AutoControlMonitorChart),
            new FrameworkPropertyMetadata(120, FrameworkPropertyMetadataOptions.AffectsRender));

    public ObservableCollection<AutoControlTelemetrySample> Samples
    {
        get => (ObservableCollection<AutoControlTelemetrySample>)GetValue(SamplesProperty);
        set => SetValue(SamplesProperty, value);
    }

    public int WindowSeconds
    {
        get => (int)GetValue(WindowSecondsProperty);
        set => SetValue(WindowSecondsProperty, value);
    }

    /// <summary>
    /// Shared static drawing resources. They are frozen by CreateBrush and CreatePen, so all chart
    /// instances can reuse them.
    /// </summary>
    private static readonly Typeface Typeface = new(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

    private static readonly SolidColorBrush FontBrush = CreateBrush(Colors.White);
    private static readonly Pen GridPen = CreatePen(Color.FromRgb(100, 100, 100), 1);
    private static readonly Pen TempPen = CreatePen(Color.FromRgb(255, 140, 0), 2);
    private static readonly Pen DutyPen = CreatePen(Color.FromRgb(218, 43, 46), 2);
    private static readonly SolidColorBrush IncreaseBrush = CreateBrush(Color.FromRgb(76, 175, 80));
    private static readonly SolidColorBrush DecreaseBrush = CreateBrush(Color.FromRgb(66, 133, 244));

    static AutoControlMonitorChart()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoControlMonitorChart), new FrameworkPropertyMetadata(typeof(AutoControlMonitorChart)));
    }

    /// <summary>
    /// Moves the CollectionChanged subscription from the old collection to the new one, so a
    /// replaced collection no longer redraws this chart. A null value on either side is skipped.
    /// </summary>
    private static void OnSamplesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is ObservableCollection<AutoControlTelemetrySample> oldCol)
        {
            oldCol.CollectionChanged -= ((AutoControlMonitorChart)d).OnSamplesCollectionChanged;
        }
        if (e.NewValue is ObservableCollection<AutoControlTelemetrySample> newCol)
        {
            newCol.CollectionChanged += ((AutoControlMonitorChart)d).OnSamplesCollectionChanged;
        }
        ((AutoControlMonitorChart)d).InvalidateVisual();
    }

    private void OnSamplesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => InvalidateVisual();

    /// <summary>
    /// Redraws everything on every call: background, grid and Y labels, then either a placeholder
    /// text or the two series, then the axis captions.
    /// </summary>
    protected override void OnRender(DrawingContext dc)
    {
        base.OnRender(dc);

        // Faint translucent white backdrop across the whole control, including the margins.
        dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(16, 255, 255, 255)), null, new Rect(0, 0, ActualWidth, ActualHeight));

        // The plot size excludes the margins. For example, a 300×200 control gives a 228×156 plot
        // area. Anything 1 pixel or smaller skips all drawing after the backdrop.
        var width = Math.Max(1.0, ActualWidth - 36 - 36);
        var height = Math.Max(1.0, ActualHeight - 20 - 24);
        if (width <= 1 || height <= 1) return;

        // Works on a sorted copy, so lines connect in time order even if the collection is not
        // ordered. A null Samples value is treated as empty.
        var samples = Samples?.Where(s => s != null).OrderBy(s => s.Timestamp).ToList() ?? new List<AutoControlTelemetrySample>();
        // Timestamps are compared against local DateTime.Now, so samples must use the same clock
        // basis to land inside the window.
        var now = DateTime.Now;
        var start = now.AddSeconds(-Math.Max(10, WindowSeconds));

        // 网格线（Y 0-100，每 25 一格）
        for (var i = 0; i <= 4; i++)
        {
            // Five horizontal lines at 0, 25, 50, 75 and 100 percent of the height. The label runs
            // from 100 at the top (i = 0) down to 0 at the bottom (i = 4).
            var y = 20 + (height * i) / 4.0;
            dc.DrawLine(GridPen, new Point(36, y), new Point(36 + width, y));
            var label = new FormattedText((100 - i * 25).ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface, 10, FontBrush);
            dc.DrawText(label, new Point(2, y - label.Height / 2));
        }

        // With no samples, centres a waiting message in the plot and skips the series and the axis
        // captions.
        if (samples.Count == 0)
        {
            var empty = new FormattedText("等待调控数据...", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface, 12, FontBrush);
            dc.DrawText(empty, new Point(36 + width / 2 - empty.Width / 2, 20 + height / 2 - empty.Height / 2));
            return;
        }

        // Temperatures are scaled to the 0-100 that the grid labels read.
        var maxTemp = 100.0;
        // Both previous points are set together at the end of each iteration, so the first sample
        // only sets them and draws no segment.
        Point? prevTempPoint = null;
        Point? prevDutyPoint = null;

        foreach (var s in samples)
        {
            // Fraction of the window elapsed. With WindowSeconds 120, a sample 30 s old gives (120
            // − 30) / 120 = 0.75, so it lands at 36 + 0.75 × width.
            var x = (s.Timestamp - start).TotalSeconds / Math.Max(1, WindowSeconds);
            // Samples older than the window pile up on the left edge instead of disappearing.
            // Future timestamps pile up on the right edge.
            x = Math.Max(0, Math.Min(1, x));
            var xPos = 36 + x * width;

            // 温度折线
            var yTemp = 20 + height - (s.EffectiveTemp / maxTemp) * height;
            // Temperature is read as degrees on the 0–100 scale. With a height of 200, 65 ℃ gives
            // y = 20 + 200 − 130 = 90.
            var tempPoint = new Point(xPos, yTemp);

            // PWM折线
            var yDuty = 20 + height - (s.ActualDuty / 100.0 * height);
            // Duty is a percentage. 50 with a height of 200 gives y = 120; values outside 0–100
            // are not clamped and are drawn beyond the plot.
            var dutyPoint = new Point(xPos, yDuty);

            if (prevTempPoint.HasValue)
            {
                dc.DrawLine(TempPen, prevTempPoint.Value, tempPoint);
                // Duty is drawn as a step: first horizontal at the previous level up to the new X,
                // then vertical to the new level. The null-forgiving operator holds because both
                // previous points are set together.
                dc.DrawLine(DutyPen, prevDutyPoint!.Value, new Point(xPos, prevDutyPoint.Value.Y));
                dc.DrawLine(DutyPen, new Point(xPos, prevDutyPoint.Value.Y), dutyPoint);
            }

            // 动作标记圆点
            if (s.Action == "Increase" || s.Action == "Force")
            {
                // "Increase" and "Force" share the green dot and "Decrease" gets the blue one. Any
                // other action string draws no marker. The dot sits on the duty point.
                dc.DrawEllipse(IncreaseBrush, null, dutyPoint, 4, 4);
            }
            else if (s.Action == "Decrease")
            {
                dc.DrawEllipse(DecreaseBrush, null, dutyPoint, 4, 4);
            }

            prevTempPoint = tempPoint;
            prevDutyPoint = dutyPoint;
        }

        // X 轴标签
        var timeLabel = new FormattedText("时间 →", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface, 10, FontBrush);
        // The X caption sits 6 pixels below the plot bottom, centred horizontally.
        dc.DrawText(timeLabel, new Point(36 + width / 2 - timeLabel.Width / 2, 20 + height + 6));

        // Y 轴标签
        var tempLabel = new FormattedText("温度℃", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface, 10, FontBrush);
        // The temperature caption is placed near the top left, above the left-hand value labels.
        dc.DrawText(tempLabel, new Point(32, 4));

        var dutyLabel = new FormattedText("PWM%", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface, 10, FontBrush);
        // The duty caption sits just right of the plot, in the right-hand margin.
        dc.DrawText(dutyLabel, new Point(36 + width + 4, 4));
    }

    /// <summary>
    /// Freezing makes the brush read-only and shareable, which lets the static fields be used by
    /// every instance.
    /// </summary>
    private static SolidColorBrush CreateBrush(Color c) { var b = new SolidColorBrush(c); b.Freeze(); return b; }
    /// <summary>
    /// The pen's brush is frozen first, then the pen itself, so the whole object graph is
    /// immutable.
    /// </summary>
    private static Pen CreatePen(Color c, double t) { var p = new Pen(CreateBrush(c), t); p.Freeze(); return p; }
}
