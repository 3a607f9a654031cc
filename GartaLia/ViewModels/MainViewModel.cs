/*
 * Holds application-wide bindable state: the project, settings, queued work, monitor data and
 * chart models, with each notifying setter raising PropertyChanged for its own property. Header is
 * derived from CurrentProject and IsDirty, so both setters also notify Header. AxisSelector is
 * derived from MonitorMap, so the MonitorMap setter notifies it too. Auto-properties such as
 * Settings, InpVariants, Queue and MonitorsData raise no event, so bindings do not see their
 * replacement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using GartaLia;
using GartaLia.CommonModels;
using GartaLia.Enums;
using GartaLia.Utils;

namespace GartaLia.ViewModels
{
    public class MainViewModel : INotifyPropertyChanged
    {
        #region variables

        private bool _isDirty;
        private int _selectedTabIndex;
        private KeyValuePair<bool, List<double>> _stepTimeSelection;
        /// <summary>
        /// The default instance keeps CurrentProject non-null before any project is assigned.
        /// </summary>
        private ProjectMetadata _currentProject = new ProjectMetadata(null, null, null, null, "task", 3);

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                // There is no equality check, so every assignment raises both notifications even
                // when the value is unchanged.
                _isDirty = value;
                OnPropertyChanged(nameof(IsDirty));
                OnPropertyChanged(nameof(Header));
            }
        }

        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                _selectedTabIndex = value;
                OnPropertyChanged(nameof(SelectedTabIndex));
            }
        }

        public GeneralSettings Settings { get; set; }
        public ProjectMetadata CurrentProject
        {
            get { return _currentProject; }
            set
            {
                _currentProject = value;
                OnPropertyChanged(nameof(CurrentProject));
                OnPropertyChanged(nameof(Header));
            }
        }

        public Dictionary<int, string> InpVariants { get; set; }

        /// <summary>
        /// Each entry pairs a CancellationTokenSource with a set of integers; changing or replacing
        /// this dictionary raises no change event.
        /// </summary>
        public Dictionary<string, Tuple<CancellationTokenSource, HashSet<int>>> Queue { get; set; } =
            new Dictionary<string, Tuple<CancellationTokenSource, HashSet<int>>>();

        public Dictionary<int, List<MonitorData>> MonitorsData { get; set; } =
            new Dictionary<int, List<MonitorData>>();

        /// <summary>
        /// Keys are string pairs of the same type as the AxisSelector entries, so each monitor key
        /// becomes an extra axis choice.
        /// </summary>
        private Dictionary<KeyValuePair<string, string>, Dictionary<int, Dictionary<MonitorValue, double>>> _monitorMap =
            new Dictionary<KeyValuePair<string, string>, Dictionary<int, Dictionary<MonitorValue, double>>>();
        public Dictionary<KeyValuePair<string, string>, Dictionary<int, Dictionary<MonitorValue, double>>> MonitorMap
        {
            get { return _monitorMap; }
            set
            {
                _monitorMap = value;
                OnPropertyChanged(nameof(MonitorMap));
                OnPropertyChanged(nameof(AxisSelector));
            }
        }

        private List<KeyValuePair<string, string>> _axisSelector = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("Step", "Step"),
            new KeyValuePair<string, string>("Time", "Time"),
        };
        public List<KeyValuePair<string, string>> AxisSelector
        {
            // Union keeps Step and Time first and then adds the monitor keys, dropping duplicates
            // because KeyValuePair compares by content. A new list is built on every read, but
            // changes made inside the map raise no notification.
            get { return _axisSelector.Union(_monitorMap.Keys).ToList(); }
        }

        public KeyValuePair<bool, List<double>> StepTimeSelection
        {
            get { return _stepTimeSelection; }
            set
            {
                _stepTimeSelection = value;
                OnPropertyChanged(nameof(StepTimeSelection));
            }
        }

        private HistogramDataModel _histogramData = new HistogramDataModel();
        public HistogramDataModel HistogramData
        {
            get { return _histogramData; }
            set
            {
                _histogramData = value;
                OnPropertyChanged(nameof(HistogramData));
            }
        }

        private DiagramDataModel _diagramData = new DiagramDataModel();
        public DiagramDataModel DiagramData
        {
            get { return _diagramData; }
            set
            {
                _diagramData = value;
                OnPropertyChanged(nameof(DiagramData));
            }
        }

        private DiagramDataModel _graphFitter = new DiagramDataModel();
        public DiagramDataModel GraphFitter
        {
            get { return _graphFitter; }
            set
            {
                _graphFitter = value;
                OnPropertyChanged(nameof(GraphFitter));
            }
        }

        public string Header
        {
            get
            {
                // For example, project "Beam" with IsDirty true gives "Beam * - " followed by the
                // product suffix; without a project name only the suffix is returned.
                if (_currentProject != null && !string.IsNullOrEmpty(_currentProject.ProjectName))
                {
                    return IsDirty ? (CurrentProject.ProjectName + " * - JALRIBEX Science") :
                        (CurrentProject.ProjectName + " - JALRIBEX Science");
                }
                return "JALRIBEX Science";
            }
        }

        #endregion

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
