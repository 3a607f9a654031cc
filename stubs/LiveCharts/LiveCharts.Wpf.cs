// Stand-in for LiveCharts.Wpf, a chart renderer that can't be had here: a plain chart that draws its line
// series as polylines and its heat series as squares, scaled to its size.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LiveCharts.Configurations;
using LiveCharts.Defaults;

namespace LiveCharts.Wpf
{
    /// <summary>Series drawn as a polyline; no WPF type in its members, so that code building it loads without WPF</summary>
    public class LineSeries : ISeriesView
    {
        public IEnumerable Values { get; set; }
        public string Title { get; set; }
        public object Fill { get; set; }
        public object PointGeometry { get; set; }
        /// <summary>
        /// LineSmoothness, Fill, PointGeometry and Title are only stored; the stub draws straight
        /// 1.5-wide segments in a fixed blue, where LiveCharts smooths curves, fills the area and
        /// draws point markers.
        /// </summary>
        public double LineSmoothness { get; set; }
    }

    /// <summary>Series drawn as squares, placed in a chart as its child</summary>
    public class HeatSeries : FrameworkElement, ISeriesView
    {
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register(nameof(Values), typeof(IEnumerable), typeof(HeatSeries),
            new PropertyMetadata(null, (d, e) => ((HeatSeries)d).ValuesReplaced(e)));

        public IEnumerable Values
        {
            get { return (IEnumerable)GetValue(ValuesProperty); }
            set { SetValue(ValuesProperty, value); }
        }

        public string Title { get; set; }
        public Brush Fill { get; set; } = Brushes.SteelBlue;

        private void ValuesReplaced(DependencyPropertyChangedEventArgs e)
        {
            CartesianChart.Watch(e, RedrawChart);
            RedrawChart(this, null);
        }

        private void RedrawChart(object sender, PropertyChangedEventArgs e)
        {
            (Parent as UIElement)?.InvalidateVisual();
        }
    }

    public static class DefaultGeometries
    {
        public static Geometry Circle { get; } = new EllipseGeometry(new Point(0, 0), 3, 3);
    }

    public class CartesianChart : Canvas
    {
        public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register(nameof(Series), typeof(SeriesCollection), typeof(CartesianChart),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, (d, e) => Watch(e, ((CartesianChart)d).Redraw)));

        public SeriesCollection Series
        {
            get { return (SeriesCollection)GetValue(SeriesProperty); }
            set { SetValue(SeriesProperty, value); }
        }

        public CartesianChart()
        {
            ClipToBounds = true;
        }

        /// <summary>Redraws when the values or series collection of a property changes (items, mapper)</summary>
        internal static void Watch(DependencyPropertyChangedEventArgs e, PropertyChangedEventHandler redraw)
        {
            if (e.OldValue is INotifyPropertyChanged old) old.PropertyChanged -= redraw;
            if (e.NewValue is INotifyPropertyChanged now) now.PropertyChanged += redraw;
        }

        private void Redraw(object sender, PropertyChangedEventArgs e)
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            var mapper = Series?.Configuration as CartesianMapper<ObservablePoint>;
            var all = (Series ?? new SeriesCollection()).Concat(Children.OfType<HeatSeries>())
                .Select(s => new { Series = s, Points = Points((s as LineSeries)?.Values ?? (s as HeatSeries)?.Values, mapper).ToList() }).ToList();
            var points = all.SelectMany(s => s.Points).ToList();
            if (points.Count == 0 || ActualWidth <= 0 || ActualHeight <= 0)
                return;
            double minX = points.Min(p => p.X), maxX = points.Max(p => p.X), minY = points.Min(p => p.Y), maxY = points.Max(p => p.Y);
            // There are no axes or margins as in LiveCharts: the combined range of all points is
            // stretched over the whole canvas.
            double sx = ActualWidth / (maxX > minX ? maxX - minX : 1), sy = ActualHeight / (maxY > minY ? maxY - minY : 1);
            var pen = new Pen(Brushes.SteelBlue, 1.5);
            foreach (var s in all)
            {
                var screen = s.Points.Select(p => new Point((p.X - minX) * sx, ActualHeight - (p.Y - minY) * sy)).ToList();
                // Each heat point becomes a fixed 8-by-8 square in the one Fill brush, ignoring
                // its weight, where LiveCharts colours cells by weight along a gradient.
                if (s.Series is HeatSeries heat)
                    screen.ForEach(p => dc.DrawRectangle(heat.Fill, null, new Rect(p.X - 4, p.Y - 4, 8, 8)));
                else
                    for (int i = 1; i < screen.Count; i++)
                        dc.DrawLine(pen, screen[i - 1], screen[i]);
            }
        }

        private static IEnumerable<Point> Points(IEnumerable values, CartesianMapper<ObservablePoint> mapper)
        {
            foreach (object value in values ?? new object[0])
            {
                if (value is ObservablePoint o)
                    yield return mapper == null ? new Point(o.X, o.Y) : new Point(mapper.XMapper(o), mapper.YMapper(o));
                else if (value is HeatPoint h)
                    yield return new Point(h.X, h.Y);
            }
        }
    }
}
