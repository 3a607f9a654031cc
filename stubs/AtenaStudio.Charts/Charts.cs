// Stand-in for Swordfish.WPF.Charts (assembly AtenaStudio.Charts), a chart renderer that can't be had here:
// the members New Material Driver calls. The chart draws its primitives as polylines scaled to its size.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Swordfish.WPF.Charts
{
    public class ChartPrimitive
    {
        public Color Color { get; set; }
        public string Label { get; set; }
        public bool Dashed { get; set; }
        public double LineThickness { get; set; }
        public List<Point> Points { get; } = new List<Point>();

        public void AddPoint(double x, double y)
        {
            Points.Add(new Point(x, y));
        }
    }

    public class XYLineChart : Canvas
    {
        public List<ChartPrimitive> Primitives { get; } = new List<ChartPrimitive>();
        public List<string> SubNotes { get; set; } = new List<string>();

        public XYLineChart()
        {
            SizeChanged += (s, e) => RedrawPlotLines();
        }

        public void RedrawPlotLines()
        {
            Children.Clear();
            List<Point> all = Primitives.SelectMany(p => p.Points).ToList();
            if (all.Count == 0 || ActualWidth <= 0 || ActualHeight <= 0)
                return;
            double minX = all.Min(p => p.X), maxX = all.Max(p => p.X), minY = all.Min(p => p.Y), maxY = all.Max(p => p.Y);
            double scaleX = ActualWidth / (maxX > minX ? maxX - minX : 1), scaleY = ActualHeight / (maxY > minY ? maxY - minY : 1);
            foreach (ChartPrimitive primitive in Primitives)
            {
                var line = new Polyline
                {
                    Stroke = new SolidColorBrush(primitive.Color),
                    StrokeThickness = primitive.LineThickness,
                    StrokeDashArray = primitive.Dashed ? new DoubleCollection { 4, 2 } : null,
                    ToolTip = primitive.Label,
                };
                foreach (Point p in primitive.Points)
                    line.Points.Add(new Point((p.X - minX) * scaleX, ActualHeight - (p.Y - minY) * scaleY));
                Children.Add(line);
            }
        }
    }

    public static class ChartUtilities
    {
        public static void CopyChartToClipboard(FrameworkElement plotToCopy, XYLineChart chart, double width, double height)
        {
            Size original = new Size(plotToCopy.ActualWidth, plotToCopy.ActualHeight);
            plotToCopy.Measure(new Size(width, height));
            plotToCopy.Arrange(new Rect(0, 0, width, height));
            chart.RedrawPlotLines();
            var bitmap = new RenderTargetBitmap((int)width, (int)height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(plotToCopy);
            Clipboard.SetImage(bitmap);
            plotToCopy.Measure(original);
            plotToCopy.Arrange(new Rect(original));
            chart.RedrawPlotLines();
        }
    }
}
