/*
 * Builds a histogram over the variants of a randomized project for one chosen monitor. Refresh
 * maps the variant input files, reads each variant's monitors.csv where it exists, and builds
 * MonitorMap. It then repairs the selector state and either draws the histogram or hides it.
 * DisplaySelectedHistogram replaces HistogramData on every call and depends on the MonitorMap and
 * selections that Refresh prepared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using LiveCharts.Wpf;
using GartaLia.CommonModels;
using GartaLia.Enums;
using GartaLia.Impl;
using GartaLia.ViewModels;
using GartaLia.Utils;

namespace GartaLia.Views
{
    /// <summary>
    /// Interaction logic for HistogramView.xaml
    /// </summary>
    public partial class HistogramView
    {
        public HistogramView()
        {
            InitializeComponent();
        }

        public void Refresh(int animationSpeed = 1)
        {
            var project = DataContext as MainViewModel;
            if (project.CurrentProject.Randomized)
            {
                project.InpVariants = FileUtils.MapInpVariants(project.CurrentProject);
                // A null monitor list becomes an empty one, so the extraction below and the
                // fallback map both get a list.
                project.CurrentProject.Monitors = project.CurrentProject.Monitors ?? new List<MonitorData>(); 
                // The output path comes from stripping ".inp" out of the variant path, so
                // "runs/v3.inp" becomes "runs/v3/monitors.csv". Variants without that file are
                // dropped. The result is keyed by variant number.
                project.MonitorsData = project.InpVariants.Select(e => new KeyValuePair<int, string>(e.Key, Path.Combine(e.Value.Replace(".inp", string.Empty), "monitors.csv"))).Where(f => File.Exists(f.Value)).ToDictionary(v => v.Key, v => MonitorsBusinessLogic.ExtractMonitorData(v.Value, project.CurrentProject.Monitors));
                // When no variant has output, each distinct declared monitor maps to an empty
                // per-variant dictionary, so the monitors can still be selected.
                project.MonitorMap = project.MonitorsData.Count == 0 ? project.CurrentProject.Monitors.Distinct().ToDictionary(m => new KeyValuePair<string, string>(m.Id, m.Name), m => new Dictionary<int, Dictionary<MonitorValue, double>>()) : GraphBusinessLogic.MapMonitorData(project.MonitorsData);
                if (InitSelectors(project))
                {
                    DisplaySelectedHistogram(animationSpeed);
                }
                else
                {
                    // With an empty MonitorMap there is nothing to select, so the histogram is
                    // hidden.
                    project.HistogramData.ShowHistogram = false;
                }
            }
        }

        public void DisplaySelectedHistogram(int animationSpeed = 1)
        {
            var project = DataContext as MainViewModel;
            // Count is 1 when there are no variants and otherwise one more than the variant count;
            // for example, 5 variants give 6. The speed is given in milliseconds.
            project.HistogramData = new HistogramDataModel
            {
                AnimationSpeed = TimeSpan.FromMilliseconds(animationSpeed),
                Count = project.InpVariants.Count == 0 ? 1 : project.InpVariants.Count + 1,
                HistogramTitle = HistogramDisplayName(project.CurrentProject)
            };
            
            var histogramValues =
                GraphBusinessLogic.GenerateHistogramValues(project.MonitorMap[project.CurrentProject.SelectedMonitor], project.CurrentProject.SelectedChart, project.CurrentProject.SelectedStepTime);
            // Null or empty values fall back to the not-run view over the variant keys.
            if (histogramValues != null && 0 < histogramValues.Count)
            {
                // Preferences are loaded before populating and written back afterwards only if
                // unset. The id from the load is passed to that final call, so keep the three
                // calls in this order.
                var histogramId = GraphBusinessLogic.LoadPlotPreferences(project.HistogramData, project.CurrentProject);
                GraphBusinessLogic.PopulateHistogram(histogramValues, project.HistogramData, project.InpVariants.Keys);
                GraphBusinessLogic.SetPlotPreferencesIfNotSet(project.HistogramData, project.CurrentProject, histogramId);
            }
            else
            {
                GraphBusinessLogic.PopulateNotRunView(project.HistogramData, project.InpVariants.Keys);
            }
        }

        private bool InitSelectors(MainViewModel project)
        {
            if(0 < project.MonitorMap.Count)
            {
                // An unset or stale selection is reset to the first map entry, so the MonitorMap
                // lookups here and in DisplaySelectedHistogram find their key.
                if (project.CurrentProject.SelectedMonitor.Key == null || !project.MonitorMap.ContainsKey(project.CurrentProject.SelectedMonitor))
                {
                    project.CurrentProject.SelectedMonitor = project.MonitorMap.First().Key;
                }
                project.StepTimeSelection = GraphBusinessLogic.StepTimeList(project.MonitorMap[project.CurrentProject.SelectedMonitor],
                    project.CurrentProject.SelectedChart);
                // When the step/time list reports false in its Key, the selected step or time is
                // reset to 0.0.
                if (!project.StepTimeSelection.Key)
                {
                    project.CurrentProject.SelectedStepTime = 0.0;
                }
                return true;
            }
            return false;
        }

        private string HistogramDisplayName(ProjectMetadata project)
        {
            // Time and Step titles include the chosen value, as in "Pressure (Time=1.5)". Any
            // other chart type gives "Pressure (Type)".
            switch (project.SelectedChart)
            {
                case HistogramTypeEnum.Time:
                case HistogramTypeEnum.Step:
                    return string.Format("{0} ({1}={2})", project.SelectedMonitor.Value, project.SelectedChart, project.SelectedStepTime);
                default:
                    return string.Format("{0} ({1})", project.SelectedMonitor.Value, project.SelectedChart);
            }
        }
    }
}
