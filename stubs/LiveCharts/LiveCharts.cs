// Stand-in for LiveCharts (the chart library JALRIBEX Science draws with), which can't be had here:
// the chart values, points, series collection and mappers GraphBusinessLogic and the models use. No WPF type here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace LiveCharts
{
    public class ChartValues<T> : ObservableCollection<T>
    {
        public ChartValues() { }

        public ChartValues(IEnumerable<T> values) : base(values) { }

        public void AddRange(IEnumerable<T> values)
        {
            foreach (T value in values)
                Add(value);
        }
    }

    public interface ISeriesView
    {
        string Title { get; }
    }

    public class SeriesCollection : ObservableCollection<ISeriesView>
    {
        private object configuration;

        /// <summary>Mapper from a point to its drawn x, y; setting it notifies, so that the chart redraws</summary>
        public object Configuration
        {
            get { return configuration; }
            set
            {
                configuration = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Configuration)));
            }
        }

        public void AddRange(IEnumerable<ISeriesView> series)
        {
            foreach (ISeriesView s in series)
                Add(s);
        }
    }

    /// <summary>A clicked point of a chart</summary>
    public class ChartPoint
    {
    }
}

namespace LiveCharts.Defaults
{
    public class ObservablePoint
    {
        public ObservablePoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public class HeatPoint
    {
        public HeatPoint(double x, double y, double weight)
        {
            X = x;
            Y = y;
            Weight = weight;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Weight { get; set; }
    }
}

namespace LiveCharts.Configurations
{
    public class CartesianMapper<T>
    {
        public Func<T, double> XMapper { get; private set; }
        public Func<T, double> YMapper { get; private set; }

        public CartesianMapper<T> X(Func<T, double> mapper)
        {
            XMapper = mapper;
            return this;
        }

        public CartesianMapper<T> Y(Func<T, double> mapper)
        {
            YMapper = mapper;
            return this;
        }
    }

    public static class Mappers
    {
        public static CartesianMapper<T> Xy<T>()
        {
            return new CartesianMapper<T>();
        }
    }
}
