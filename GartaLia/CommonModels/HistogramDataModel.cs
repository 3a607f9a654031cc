/*
 * Bindable histogram state: the series and labels a view binds to, and Step, the class width
 * computed from the preferences on each read, e.g. Min 0, Max 10 and Resolution 5 give 2.
 * ShowHistogram, XLabels, NotRunSeries and QueuedSeries notify through Set; the other properties,
 * including Preferences and HistogramSeries, are auto-properties and raise no PropertyChanged.
 * Preferences and all three series start as new empty objects rather than null.
 */
using LiveCharts;
using LiveCharts.Defaults;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GartaLia.CommonModels
{
    /// <summary>
    /// What the histogram view shows: a heat point a sample, placed in the class of its value
    /// </summary>
    public class HistogramDataModel : INotifyPropertyChanged
    {
        private bool _showHistogram;
        private string[] _xLabels;
        private ChartValues<HeatPoint> _notRunSeries = new ChartValues<HeatPoint>();
        private ChartValues<HeatPoint> _queuedSeries = new ChartValues<HeatPoint>();

        public PlotPreferences Preferences { get; set; } = new PlotPreferences();
        public ChartValues<HeatPoint> HistogramSeries { get; set; } = new ChartValues<HeatPoint>();
        public TimeSpan AnimationSpeed { get; set; }
        public int Count { get; set; }
        public string HistogramTitle { get; set; }

        /// <summary>Width of a histogram class</summary>
        public double Step => (Preferences.Max - Preferences.Min) / Preferences.Resolution;

        public bool ShowHistogram { get { return _showHistogram; } set { Set(ref _showHistogram, value); } }
        public string[] XLabels { get { return _xLabels; } set { Set(ref _xLabels, value); } }
        public ChartValues<HeatPoint> NotRunSeries { get { return _notRunSeries; } set { Set(ref _notRunSeries, value); } }
        public ChartValues<HeatPoint> QueuedSeries { get { return _queuedSeries; } set { Set(ref _queuedSeries, value); } }

        /// <summary>
        /// Notifies on every assignment, even of an unchanged value.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName]string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // Reads the handler once, so no subscribers means no call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
