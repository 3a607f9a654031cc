/*
 * Bindable model of an xy chart: each property set through Set raises PropertyChanged with its own
 * name, filled in by CallerMemberName, so a bound view refreshes. FlipAxisX, FlipAxisY, XFactor
 * and YFactor are auto-properties and raise no notification, so changing them alone does not
 * refresh a view. XySeries starts as an empty SeriesCollection rather than null.
 */
using LiveCharts;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GartaLia.CommonModels
{
    /// <summary>
    /// What an xy diagram shows (load-displacement diagram, cross section): series, axes, flipped axes
    /// </summary>
    public class DiagramDataModel : INotifyPropertyChanged
    {
        private bool _showGraph, _disableAnimations;
        private double _minX, _maxX, _minY, _maxY, _stepX, _stepY;
        private string _xtitle, _ytitle;
        /// <summary>
        /// Turn an axis value into its label text; null until assigned.
        /// </summary>
        private Func<double, string> _xFormatter, _yFormatter;
        private SeriesCollection _xySeries = new SeriesCollection();

        public bool FlipAxisX { get; set; }
        public bool FlipAxisY { get; set; }
        /// <summary>
        /// Both factors start at 1.
        /// </summary>
        public int XFactor { get; set; } = 1;
        public int YFactor { get; set; } = 1;

        public bool ShowGraph { get { return _showGraph; } set { Set(ref _showGraph, value); } }
        public bool DisableAnimations { get { return _disableAnimations; } set { Set(ref _disableAnimations, value); } }
        public double MinX { get { return _minX; } set { Set(ref _minX, value); } }
        public double MaxX { get { return _maxX; } set { Set(ref _maxX, value); } }
        public double MinY { get { return _minY; } set { Set(ref _minY, value); } }
        public double MaxY { get { return _maxY; } set { Set(ref _maxY, value); } }
        public double StepX { get { return _stepX; } set { Set(ref _stepX, value); } }
        public double StepY { get { return _stepY; } set { Set(ref _stepY, value); } }
        public string Xtitle { get { return _xtitle; } set { Set(ref _xtitle, value); } }
        public string Ytitle { get { return _ytitle; } set { Set(ref _ytitle, value); } }
        public Func<double, string> XFormatter { get { return _xFormatter; } set { Set(ref _xFormatter, value); } }
        public Func<double, string> YFormatter { get { return _yFormatter; } set { Set(ref _yFormatter, value); } }
        public SeriesCollection XySeries { get { return _xySeries; } set { Set(ref _xySeries, value); } }

        /// <summary>
        /// Notifies on every assignment, even when the value is unchanged, so setting the same
        /// value still makes bound views update.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName]string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // With no subscribers nothing is called; the handler is read once, so an unsubscribe
            // at the same moment cannot cause a null call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
