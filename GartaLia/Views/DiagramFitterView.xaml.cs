/*
 * Shows a cross-section of monitor data in the main view model's graph fitter at a chosen time.
 * Callers fill the public fields (monitorDefinitions, time, outputs) and then call Refresh with a
 * cross-section key. Refresh looks the key up in the definitions, resolves the cross-section at
 * that time through PythonUtils, and passes the result to GraphBusinessLogic to build the view.
 */
using System.Collections.Generic;
using IronPython.Runtime;
using LiveCharts;
using GartaLia.CommonModels;
using GartaLia.Enums;
using GartaLia.Impl;
using GartaLia.Utils;
using GartaLia.ViewModels;

namespace GartaLia.Views
{
    /// <summary>
    /// Interaction logic for DiagramFitterView.xaml
    /// </summary>
    public partial class DiagramFitterView
    {
        public KeyValuePair<string, string> xSelection;
        public KeyValuePair<string, string> ySelection;
        public KeyValuePair<string, string> cSelection;
        public KeyValuePair<int, string> fSelection;

        public double charSize;
        public Dictionary<KeyValuePair<string, string>, Dictionary<string, Dictionary<MonitorValue, double>>> monitorData;
        public string outputs;
        public double time;
        public PythonTuple monitorDefinitions;
        
        public DiagramFitterView()
        {
            InitializeComponent();
        }

        public void Refresh(string csKey)
        {
            var project = DataContext as MainViewModel;
            // monitorDefinitions must be set first: its item 2 is cast to a PythonDictionary that
            // holds csKey, and its item 0 is passed along with time and outputs.
            var crossSection = PythonUtils.GetCrossSectionAtTime(((PythonDictionary)monitorDefinitions[2])[csKey], time, outputs, monitorDefinitions[0]);
            // A null cross-section returns early and leaves the graph fitter as it was.
            if (crossSection == null) return; 
            GraphBusinessLogic.GenerateCrossSectionView(crossSection, project.GraphFitter);
        }

        private void HandleDataClickEvent(object sender, ChartPoint p)
        {
            
        }

    }
}
