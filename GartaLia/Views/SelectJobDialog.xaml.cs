/*
 * Lets the user pick analysis jobs of the current project and start them, tracking them in the
 * shared project.Queue under the project's absolute path. The job list is bound to a dictionary
 * from job index to a flag that is true when the job's folder has no monitors.csv. Ok merges the
 * chosen indices into the queue entry, starts RunPeriodicUpdate, then passes the jobs and two
 * cancellation sources to AtenaAnalysesBusinessLogic. RunPeriodicUpdate refreshes the views every
 * five seconds until its finish source is cancelled, then drops the finished indices from the
 * queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using GartaLia.Enums;
using GartaLia.Impl;
using GartaLia.ViewModels;
using System.IO;
using System.Windows.Controls;
using GartaLia.CommonModels;

namespace GartaLia.Views
{
    public partial class SelectJobDialog
    {
        private MainViewModel project;
        private HistogramView histogram;
        private DiagramView diagram;
        private Dictionary<int, bool> items;

        public SelectJobDialog(ref MainViewModel mainView, ref HistogramView histogramView, ref DiagramView diagramView)
        {
            InitializeComponent();
            DataContext = project = mainView;
            histogram = histogramView;
            diagram = diagramView;
            SetItemsFlags();
        }

        private void SetItemsFlags()
        {
            // Keys come from InpVariants; a job is flagged true when HasMonitors finds no
            // monitors.csv for it.
            items = project.InpVariants.ToDictionary(i => i.Key, i => !HasMonitors(i.Value)); 
            jobList.ItemsSource = items;
        }

        private bool HasMonitors(string path)
        {
            // Every ".inp" is removed from the path to get the job's folder, e.g. jobs/a.inp is
            // checked as jobs/a/monitors.csv.
            return File.Exists(Path.Combine(path.Replace(".inp", String.Empty), "monitors.csv"));
        }

        private void SelectAll(object sender, RoutedEventArgs e)
        {
            jobList.SelectAll();
        }

        private void Ok(object sender, RoutedEventArgs e)
        {
            List<int> selection = jobList.SelectedItems.OfType<KeyValuePair<int, bool>>().Select(p => p.Key).ToList();
            string location = project.CurrentProject.AbsoluteProjectPath;
            if (selection.Count == 0)
            {
                return;
            }
            else
            {
                Close();
                // An existing non-empty entry keeps its cancellation source and gains the new
                // indices; an absent or empty entry is replaced by a fresh source and set.
                if (project.Queue.Keys.Contains(location) && project.Queue[location].Item2.Count != 0)
                {
                    project.Queue[location].Item2.UnionWith(selection);
                }
                else
                {
                    project.Queue[location] = new Tuple<CancellationTokenSource, HashSet<int>>(new CancellationTokenSource(), new HashSet<int>(selection));
                }
                // finishToken ends the refresh loop; BuildAndRunAtenaJobs receives it together
                // with the queue entry's source.
                var finishToken = new CancellationTokenSource();
                project.CurrentProject.SelectedChart = HistogramTypeEnum.AbsMax;
                var vals = project.InpVariants.ToDictionary(v => v.Key, v => v.Value.Replace(".inp", String.Empty));
                // RunPeriodicUpdate is async void, so it returns at its first await and the jobs
                // are started right after.
                RunPeriodicUpdate(finishToken, project.Queue[location].Item1, selection);
                AtenaAnalysesBusinessLogic.BuildAndRunAtenaJobs(vals, 
                                                                selection,
                                                                project.Settings,
                                                                finishToken,
                                                                project.Queue[location].Item1);
            }
        }

        private void ClearSelection(object sender, RoutedEventArgs e)
        {
            jobList.UnselectAll();
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void RunPeriodicUpdate(CancellationTokenSource finishToken, CancellationTokenSource procToken, List<int> selection)
        {
            string location = project.CurrentProject.AbsoluteProjectPath;
            while (!finishToken.Token.IsCancellationRequested)
            {
                // The views are refreshed only while the project that started the jobs is still
                // the current one.
                if (!SwitchedProject(location))
                {
                    histogram.Refresh(1200);
                    GraphBusinessLogic.RefreshNotRunSeries(project.HistogramData, project.Queue.ContainsKey(location) ? project.Queue[location].Item2 : new HashSet<int>());
                    diagram.Refresh(false);
                }
                await Task.Delay(5000);
            }
            finishToken.Dispose();
            if (!SwitchedProject(location))
            {
                histogram.Refresh(1);
                diagram.Refresh(true);
            }
            // Example: a queued set {1,2,3} and selection [1,2] leave {3}, so the entry stays;
            // once a later run removes 3 the set is empty, its source is disposed and the entry
            // dropped. With no entry, queued is null and nothing is removed.
            if (project.Queue.TryGetValue(location, out var queued))
                queued.Item2.ExceptWith(selection);
            if (queued?.Item2.Count == 0)
            {
                project.Queue[location].Item1.Dispose();
                project.Queue.Remove(location);
            }
            MessageBox.Show("Analysis completed", "JALRIBEX Science", MessageBoxButton.OK);
        }

        bool SwitchedProject(string location)
        {
            return (!location.Equals(project.CurrentProject.AbsoluteProjectPath));
        }
    }
}
