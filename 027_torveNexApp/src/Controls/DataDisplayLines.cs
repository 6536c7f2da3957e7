/*
 * DataDisplay's reference lines: the report's maximum, minimum and mean for the shown reading, each
 * a dashed horizontal line with its value at the right end. The lines and labels are created once
 * and moved on each redraw.
 */
namespace torveNex.App.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    public partial class DataDisplay
    {
        public void DrawMaxMum()
        {
            DrawLevel(ref MaxLine, ref MaxTextBlock, ReportValue(GameReportInfo.FPSMax, GameReportInfo.CPUMax, GameReportInfo.RAMMax,
                GameReportInfo.CPUTemMax, GameReportInfo.GPUMax, GameReportInfo.GPUTemMax, GameReportInfo.GPUMemoryMax), Color.FromRgb(218, 43, 46));
        }

        public void DrawMinMum()
        {
            DrawLevel(ref MinLine, ref MinTextBlock, ReportValue(GameReportInfo.FPSMin, GameReportInfo.CPUMin, GameReportInfo.RAMMin,
                GameReportInfo.CPUTemMin, GameReportInfo.GPUMin, GameReportInfo.GPUTemMin, GameReportInfo.GPUMemoryMin), Color.FromRgb(46, 160, 218));
        }

        public void DrawMeanMum()
        {
            DrawLevel(ref MeanLine, ref MeanTextBlock, ReportValue(GameReportInfo.FPSMean, GameReportInfo.CPUMean, GameReportInfo.RAMMean,
                GameReportInfo.CPUTemMean, GameReportInfo.GPUMean, GameReportInfo.GPUTemMean, GameReportInfo.GPUMemoryMean), Colors.White);
        }

        /// <summary>The report's figure for the reading this chart shows.</summary>
        private double ReportValue(double fps, double cpu, double ram, double cpuTem, double gpu, double gpuTem, double gpuMemory)
        {
            switch (DataType)
            {
                case DataType.FPS: return fps;
                case DataType.CPU: return cpu;
                case DataType.RAM: return ram;
                case DataType.CPUTem: return cpuTem;
                case DataType.GPU: return gpu;
                case DataType.GPUTem: return gpuTem;
                default: return gpuMemory;
            }
        }

        private void DrawLevel(ref Line line, ref TextBlock label, double value, Color color)
        {
            if (line == null)
            {
                line = new Line { StrokeThickness = 1, Stroke = new SolidColorBrush(color), StrokeDashArray = new DoubleCollection { 4, 3 } };
                label = new TextBlock { Foreground = new SolidColorBrush(color), FontSize = 11 };
                Children.Add(line);
                Children.Add(label);
            }
            double y = Height - value * yInterval;
            line.X1 = 0;
            line.X2 = Width;
            line.Y1 = y;
            line.Y2 = y;
            label.Text = value.ToString("0.#");
            label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            SetLeft(label, Width - label.DesiredSize.Width);
            SetTop(label, y - label.DesiredSize.Height);
        }
    }
}
