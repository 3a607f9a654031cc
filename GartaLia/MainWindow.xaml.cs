/*
 * Runs the main window of a WPF desktop application. It routes menu, button and selector events to
 * one MainViewModel held in ProjectView, which is also the window's DataContext. The constructor
 * works in a fixed order: license login, XAML setup, creating the view model with the saved
 * general settings, then loading the cached project list and the chart types. Most selector
 * handlers write the combo box choice into the bound project, set IsDirty and redraw the
 * histogram, XY or cross-section view. File, randomization and analysis work goes to static
 * business-logic and utility classes. The shared IsDirty flag drives the save prompt, which runs
 * when a project or the window is closed.
 */
using Microsoft.Win32;
using GartaLia.CommonModels;
using GartaLia.Enums;
using GartaLia.Impl;
using GartaLia.Utils;
using GartaLia.ViewModels;
using GartaLia.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GartaLia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Kept as a public field so it can be passed with ref to OptionsDialog, NewProjectDialog
        /// and SelectJobDialog; DataContext is set to it once, in InitMainView.
        /// </summary>
        public MainViewModel ProjectView;
        /// <summary>
        /// Created once with the window; ClickAbout shows this same instance each time.
        /// </summary>
        private readonly About About = new About();

        public MainWindow()
        {
            Application.Current.MainWindow = this;
            // Login runs before InitializeComponent; if the user cancels the login prompt, it
            // calls Close on this window.
            Login();
            InitializeComponent();
            // Creates the view model and sets it as DataContext, so bindings declared in XAML
            // resolve against ProjectView.
            InitMainView();
            // Stored in a static property; the Open and Delete handlers check it for null or empty
            // before showing the project selection dialog.
            ProjectsViewModel.CachedProjects = FileUtils.LoadAndParseAllProjectFiles();
            chartSelector.ItemsSource = Enum.GetValues(typeof(HistogramTypeEnum));
        }

        private void SelectMonitor(object sender, RoutedEventArgs e)
        {
            // Acts only when the selection differs from the project's current monitor, so a combo
            // box reporting the value it already holds neither marks the project dirty nor
            // redraws.
            if (monitorSelector.SelectedItem != null && !ProjectView.CurrentProject.SelectedMonitor.Equals(monitorSelector.SelectedItem))
            {
                ProjectView.IsDirty = true;
                // Pushes the combo box value into the bound property before the redraw, so
                // DisplaySelectedHistogram reads the new monitor.
                monitorSelector.GetBindingExpression(Selector.SelectedItemProperty).UpdateSource();
                DataView.DisplaySelectedHistogram(1);
            }
        }

        private void SelectHistogram(object sender, RoutedEventArgs e)
        {
            if (chartSelector.SelectedItem != null && !chartSelector.SelectedItem.Equals(ProjectView.CurrentProject.SelectedChart))
            {
                chartSelector.GetBindingExpression(Selector.SelectedItemProperty).UpdateSource();
                // A new chart type changes the available step times, so the list is rebuilt from
                // the selected monitor's entry in MonitorMap and its first entry becomes the
                // selected step time (the default value if the list is empty).
                ProjectView.StepTimeSelection = GraphBusinessLogic.StepTimeList(ProjectView.MonitorMap[ProjectView.CurrentProject.SelectedMonitor], ProjectView.CurrentProject.SelectedChart);
                ProjectView.CurrentProject.SelectedStepTime = ProjectView.StepTimeSelection.Value.FirstOrDefault();
                ProjectView.IsDirty = true;
                DataView.DisplaySelectedHistogram(1);
            }
        }

        private void SelectStepTime(object sender, RoutedEventArgs e)
        {
            // Uses the sender instead of a named control, so this handler can be attached to any
            // Selector bound to SelectedStepTime.
            var comboBox = sender as Selector;
            if (comboBox.SelectedItem != null && !comboBox.SelectedItem.Equals(ProjectView.CurrentProject.SelectedStepTime))
            {
                comboBox.GetBindingExpression(Selector.SelectedItemProperty).UpdateSource();
                ProjectView.IsDirty = true;
                DataView.DisplaySelectedHistogram(1);
            }
        }

        private void OpenOptionsDialog(int index)
        {
            // Sets the tab before the modal dialog opens: 0 is general, 1 project, 2 histogram and
            // 3 MLD options, matching the four click handlers below.
            ProjectView.SelectedTabIndex = index;
            var optionsDialog = new OptionsDialog(ref ProjectView) { WindowStartupLocation = WindowStartupLocation.CenterScreen };
            optionsDialog.ShowDialog();
        }

        private void ClickGeneralOptions(object sender, RoutedEventArgs e)
        {
            OpenOptionsDialog(0);
        }

        private void ClickProjectOptions(object sender, RoutedEventArgs e)
        {
            OpenOptionsDialog(1);
        }

        private void ClickHistogramOptions(object sender, RoutedEventArgs e)
        {
            OpenOptionsDialog(2);
        }

        private void ClickMldOptions(object sender, RoutedEventArgs e)
        {
            OpenOptionsDialog(3);
        }

        private void ClickSaveProject(object sender, RoutedEventArgs e)
        {
            FileUtils.DumpProjectDataToFile(ProjectView.CurrentProject, false);
            // Clears the flag only after the write call returns, so a write that throws leaves the
            // project marked as changed.
            ProjectView.IsDirty = false;
        }

        private void ClickDelete(object sender, RoutedEventArgs e)
        {
            if(ProjectsViewModel.CachedProjects == null || ProjectsViewModel.CachedProjects.Count == 0)
            {
                MessageBox.Show("Cannot find any project", "JALRIBEX Science", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The dialog gets a ProjectsViewModel in "Delete" mode plus the main view model; its
            // result is not checked here.
            var dialog = new SelectProjectDialog(new ProjectsViewModel("Delete"), ProjectView)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            dialog.ShowDialog();
        }

        private void ClickNewProjectButton(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns a nullable bool, so comparing with true treats null as cancel; on
            // success both view toggles are unchecked and the views start hidden for the new
            // project.
            if (new NewProjectDialog(ref ProjectView) { WindowStartupLocation = WindowStartupLocation.CenterScreen }.ShowDialog() == true) {
                xy.IsChecked = false;
                histogram.IsChecked = false;
            }
        }

        private void ClickCloseProject(object sender, RoutedEventArgs e)
        {
            // The prompt runs before CurrentProject is replaced by an empty ProjectMetadata, so
            // unsaved changes can still be written to the old project.
            ShowSaveChangesPopup();
            ProjectView.CurrentProject = new ProjectMetadata(null, null, null, null, "task", 3);
            ResetViews();
        }

        private void ClickCsvToXml(object sender, RoutedEventArgs e)
        {
            // For each monitor data set, writes monitors.xml into the variant folder if its key
            // has an .inp variant, else into the project root; for a variant "dir/s1.inp", Replace
            // gives "dir/s1/monitors.xml".
            ProjectView.MonitorsData.ToList().ForEach(md =>
                XmlMonitorUtils.WriteXML(XmlMonitorUtils.MonitorDataToMonitoringPoints(md.Value), Path.Combine(ProjectView.InpVariants.TryGetValue(md.Key, out string inp) ? inp.Replace(".inp", string.Empty) : ProjectView.CurrentProject.AbsoluteProjectPath, "monitors.xml"), null));
        }

        private void ClickCrossSection(object sender, RoutedEventArgs e)
        {
            // Reads monitors.csv from the project root with the project's monitor list and stores
            // the result under key 0, then serializes all monitor data to JSON for the
            // cross-section view.
            ProjectView.MonitorsData[0] = MonitorsBusinessLogic.ExtractMonitorData(Path.Combine(ProjectView.CurrentProject.AbsoluteProjectPath, "monitors.csv"), ProjectView.CurrentProject.Monitors);
            CrossSectionView.outputs = MonitorsBusinessLogic.ToJson(ProjectView.MonitorsData);
            var monitorpath = Path.Combine(ProjectView.CurrentProject.AbsoluteProjectPath, "monitors.mxml");

            // The sample check runs only when monitors.mxml exists in the project root.
            if (File.Exists(monitorpath))
            {
                var res = PythonUtils.CheckSamples(monitorpath, CrossSectionView.outputs);
            }

        }

        private void WriteCsv(object sender, RoutedEventArgs e)
        {
            // The times come from the time selector's items, which ClickOpenProjectButton fills
            // with a List of double; with no items the array is empty.
            double[] times = new double[tSelector.Items.Count];
            tSelector.Items.CopyTo(times ,0);

            ProjectView.MonitorsData.ToList().ForEach(v => {
                string csvpath;
                var success = ProjectView.InpVariants.TryGetValue(v.Key, out csvpath);
                // For a variant "dir/s1.inp" the CSV goes to "dir/s1/s1.csv"; without a variant it
                // goes to BaseName.csv in the project root.
                csvpath = success ? Path.Combine(csvpath.Replace(".inp", string.Empty), Path.GetFileNameWithoutExtension(csvpath) + ".csv")
                                  : Path.Combine(ProjectView.CurrentProject.AbsoluteProjectPath, ProjectView.CurrentProject.BaseName + ".csv");
                MonitorsBusinessLogic.MonitorsListToCsv(v.Value, times, csvpath);
            });
        }


        private void ClickOpenProjectButton(object sender, RoutedEventArgs e)
        {
            if (ProjectsViewModel.CachedProjects == null || ProjectsViewModel.CachedProjects.Count == 0)
            {
                MessageBox.Show("Cannot find any project", "JALRIBEX Science", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                var dialog = new SelectProjectDialog(new ProjectsViewModel("Open"), ProjectView) { WindowStartupLocation = WindowStartupLocation.CenterScreen };
                var res = dialog.ShowDialog();
                if ((bool)res)
                {
                    var projectSelected = dialog.vm.SelectedProject;
                    // Reloads only if another project was chosen or the current one has unsaved
                    // changes; ResetViews then clears IsDirty before the selection is copied in.
                    if (!projectSelected.Equals(ProjectView.CurrentProject) || ProjectView.IsDirty)
                    {
                        ResetViews();
                        ProjectView.CurrentProject = FileUtils.DeepClone<ProjectMetadata>(dialog.vm.FindSelectedProject());
                        // The histogram toggle follows whether randomized input exists, and the
                        // data view is refreshed only in that case.
                        histogram.IsChecked = ProjectView.CurrentProject.ValidateRandomizedInputExists();
                        if ((bool)histogram.IsChecked)
                        {
                            this.DataView.Refresh(1);
                        }
                    }
                }
            }
            // Runs after the if/else for whatever CurrentProject now is, including when the dialog
            // was cancelled or no project was cached.
            if(ProjectView.CurrentProject.ValidateDeterministicResultsExist() && File.Exists(Path.Combine(ProjectView.CurrentProject.AbsoluteProjectPath, "monitors.mxml"))) 
            {
                this.CrossSectionView.monitorDefinitions = Utils.PythonUtils.GetMonitorDefinitions(Path.Combine(ProjectView.CurrentProject.AbsoluteProjectPath, "monitors.mxml"));
                // Item 2 of the monitor definitions is a Python dictionary whose keys become the
                // cross-section choices.
                csSelector.ItemsSource = ((IronPython.Runtime.PythonDictionary)CrossSectionView.monitorDefinitions[2]).Keys;
                // Item 0 is a Python list of records; their TIME strings are made distinct, parsed
                // with double.Parse and sorted ascending to fill the time selector.
                tSelector.ItemsSource = ((IronPython.Runtime.PythonList)CrossSectionView.monitorDefinitions[0]).Cast<dynamic>().Select(p => p.TIME).Distinct().Select(t => Double.Parse((string)t)).OrderBy(x => x).ToList();
            }
        }

        private void SwitchToMld(object sender, RoutedEventArgs e)
        {
            // Only checks the XY toggle.
            this.xy.IsChecked = true;
        }

        private void SwitchToHistogram(object sender, RoutedEventArgs e)
        {
            // Only checks the histogram toggle.
            this.histogram.IsChecked = true;
        }

        private void PlotGraph(object sender, RoutedEventArgs e)
        {
            // Both axes must be chosen; each selected item is cast to KeyValuePair of string and
            // string before the XY view is refreshed, otherwise the graph is hidden.
            if (xSelector.SelectedItem != null && ySelector.SelectedItem != null)
            {
                XyView.xSelection = (KeyValuePair<string, string>)xSelector.SelectedItem;
                XyView.ySelection = (KeyValuePair<string, string>)ySelector.SelectedItem;
                XyView.Refresh(true);
            }
            else
            {
                ProjectView.DiagramData.ShowGraph = false;
            }
        }

        private void FlipAxisX(object sender, RoutedEventArgs e)
        {
            // XFactor is 1 or -1 and flips only when it disagrees with the checkbox: checked with
            // 1 becomes -1, unchecked with -1 becomes 1, so a repeated event in the same state
            // does nothing.
            if (1 == ProjectView.DiagramData.XFactor && true == flipX.IsChecked || -1 == ProjectView.DiagramData.XFactor && false == flipX.IsChecked) {
                ProjectView.DiagramData.XFactor *= -1;
                XyView.FlipAxis(ProjectView.DiagramData, true, false);
            }
            
        }

        private void FlipAxisY(object sender, RoutedEventArgs e)
        {
            // Same rule as FlipAxisX, applied to YFactor and the vertical axis only.
            if (1 == ProjectView.DiagramData.YFactor && true == flipY.IsChecked || -1 == ProjectView.DiagramData.YFactor && false == flipY.IsChecked) {
                ProjectView.DiagramData.YFactor *= -1;
                XyView.FlipAxis(ProjectView.DiagramData, false, true);
            }
        }

        private void PlotCrossSection(object sender, RoutedEventArgs e)
        {
            // TryParse writes the parsed time directly into CrossSectionView.time; a missing
            // selection or an unparsable time hides the GraphFitter graph instead.
            if (csSelector.SelectedItem != null && tSelector.SelectedItem != null && double.TryParse(tSelector.SelectedItem.ToString(), out CrossSectionView.time))
            {
                CrossSectionView.Refresh(csSelector.SelectedItem.ToString());
            }
            else
            {
                ProjectView.GraphFitter.ShowGraph = false;
            }
        }


        private void ClickSelectorButton(object sender, RoutedEventArgs e)
        {
            var selectorDialog = new SelectorDialog(ProjectView.CurrentProject) { WindowStartupLocation = WindowStartupLocation.CenterScreen };
            // The project is marked dirty only when the selector dialog returns true.
            if ((bool)selectorDialog.ShowDialog())
            {
                ProjectView.IsDirty = true;
            }

        }

        private void ClickImportInpButton(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                InitialDirectory = "c:\\",
                Title = "Open",
                DefaultExt = "inp",
                Filter = "Files (*.inp)|*.inp",
            };
            var result = openFileDialog.ShowDialog();
            if ((bool)result)
            {
                // After import, the .inp file check runs first, then the XY view is hidden, the
                // histogram toggle follows the randomized input check and the IP coordinates are
                // checked.
                ProjectFilesBusinessLogic.OnImportInpFile(openFileDialog.FileName, ProjectView.CurrentProject);
                ProjectView.CurrentProject.ValidateInpFileExists();
                xy.IsChecked = false;
                histogram.IsChecked = ProjectView.CurrentProject.ValidateRandomizedInputExists();
                ProjectView.CurrentProject.ValidateIpCoordinatesLoaded();
            }
        }

        private void ClickImportOutButton(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                InitialDirectory = "c:\\",
                Title = "Open",
                DefaultExt = "out",
                Filter = "Files (*.out)|*.out|All files (*.*)|*.*",
            };
            var result = openFileDialog.ShowDialog();
            if ((bool)result)
            {
                ProjectFilesBusinessLogic.OnImportOutFile(openFileDialog.FileName, ProjectView.CurrentProject);
                // Importing an .out file only re-checks whether IP coordinates are loaded.
                ProjectView.CurrentProject.ValidateIpCoordinatesLoaded();
            }
        }

        private void ClickExitButton(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Handles the window's Closing event; Cancel is never set, so the window closes whatever
        /// the user answers.
        /// </summary>
        private void ClickClose(object sender, CancelEventArgs e)
        {
            ShowSaveChangesPopup();
        }

        private void InitMainView()
        {
            // General settings are loaded once here, and ClickRunAtena reads the executable choice
            // from them.
            ProjectView = new MainViewModel()
            {
                Settings = GeneralSettingsBusinessLogic.LoadGeneralSettings()
            };
            DataContext = this.ProjectView;
        }

        private void ResetViews()
        {
            // Hides both views and clears IsDirty; CurrentProject is left as it is.
            histogram.IsChecked = false;
            xy.IsChecked = false;
            ProjectView.IsDirty = false;
            ProjectView.HistogramData.ShowHistogram = false;
            ProjectView.DiagramData.ShowGraph = false;
        }

        private void ShowSaveChangesPopup()
        {
            ShowSaveChangesPopup(ProjectView);
        }

        private void ClickRandomizeButton(object sender, RoutedEventArgs e)
        {
            // Steps run in order: load BaseName.fre from the project folder into Freet, load the
            // sorted variables with IP coordinates, execute Freet for the simulation count, then
            // generate samples only if the count is above zero.
            var freetPath = Path.Combine(this.ProjectView.CurrentProject.AbsoluteProjectPath, ProjectView.CurrentProject.BaseName + ".fre");
            RandomizationBusinessLogic.LoadFileToFreet(freetPath);
            var selectedVariables = RandomizationBusinessLogic.SortVariablesAndLoadToFreet(VariablesBusinessLogic.LoadProjectVariables(ProjectView.CurrentProject), ProjectView.CurrentProject.IpCoordinates);
            var simulationCount = RandomizationBusinessLogic.ExecuteFreetAndReturnSimulationCount(freetPath);
            if(0 < simulationCount && GenerateSampleFiles(selectedVariables, simulationCount))
            {
                // A new HistogramDataModel replaces the old one before the refresh, so earlier
                // histogram state is not reused.
                this.ProjectView.HistogramData = new HistogramDataModel();
                histogram.IsChecked = ProjectView.CurrentProject.ValidateRandomizedInputExists();
                if ((bool)histogram.IsChecked)
                {
                    this.DataView.Refresh(1);
                }
            }
        }

        private bool GenerateSampleFiles(List<Dictionary<RandomizationTypeEnum, List<DirectoryItem>>> selectedVariables, int simulationCount)
        {
            // Computes randomized values and fields, writes the sample files, then the variation
            // XML; any exception shows its message and returns false, so the caller skips the
            // histogram refresh.
            try
            {
                var values = RandomizationBusinessLogic.GetRandomizedValues(selectedVariables, simulationCount);
                var fields = RandomizationBusinessLogic.GetRandomizedFields(selectedVariables, simulationCount, ProjectView.CurrentProject.IpCoordinates);
                ProjectFilesBusinessLogic.GenerateRandomizedSampleFiles(ProjectView.CurrentProject, values, fields, simulationCount);
                XmlUtils.WriteVariationXML(ProjectView.CurrentProject, values, simulationCount);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Generating the sample files failed: " + ex.Message, "JALRIBEX Science", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private void ClickStatisticEvaluation(object sender, RoutedEventArgs e)
        {
            var freetPath = Path.Combine(this.ProjectView.CurrentProject.AbsoluteProjectPath, ProjectView.CurrentProject.BaseName + ".fre");
            RandomizationBusinessLogic.LoadFileToFreet(freetPath);
            // Results are loaded into Freet only when MonitorMap has entries and its first entry
            // is not empty; the returned simulation count is not used here.
            if (ProjectView.MonitorMap.Count != 0 && ProjectView.MonitorMap.First().Value.Count != 0)
            {
                RandomizationBusinessLogic.LoadResultsToFreet(ProjectView.MonitorMap);
            }
            RandomizationBusinessLogic.ExecuteFreetAndReturnSimulationCount(freetPath);
        }

        private void ClickRunAnalyses(object sender, RoutedEventArgs e)
        {
            // The .inp variant map is rebuilt before the job dialog opens, and WriteCsv and
            // ClickCsvToXml later read this map.
            ProjectView.InpVariants = FileUtils.MapInpVariants(ProjectView.CurrentProject);
            var dialog = new SelectJobDialog(ref ProjectView, ref DataView, ref XyView)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            dialog.ShowDialog();
        }

        private void ClickDeleteVariants(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.Yes == MessageBox.Show("This will delete all variants. Really delete?", "JALRIBEX Science", MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                // Deletes every .inp variant file and the result folders, resets the views,
                // re-checks randomized input and removes the project's Queue entry, which is keyed
                // by its absolute path.
                FileUtils.FetchInpVariants(ProjectView.CurrentProject).ToList().ForEach(f => File.Delete(f));
                FileUtils.DeleteResultFolders(ProjectView.CurrentProject);
                this.ResetViews();
                histogram.IsChecked = ProjectView.CurrentProject.ValidateRandomizedInputExists();
                ProjectView.Queue.Remove(ProjectView.CurrentProject.AbsoluteProjectPath);
            }
        }

        private void ClickFinish(object sender, RoutedEventArgs e)
        {
            // For the current project's Queue entry, calls Cancel on Item1 and clears Item2; the
            // entry itself stays in Queue.
            if (ProjectView.Queue.Keys.Contains(ProjectView.CurrentProject.AbsoluteProjectPath))
            {
                ProjectView.Queue[ProjectView.CurrentProject.AbsoluteProjectPath].Item1.Cancel();
                ProjectView.Queue[ProjectView.CurrentProject.AbsoluteProjectPath].Item2.Clear();
            }
        }

        private void ClickClearResults(object sender, RoutedEventArgs e)
        {
            // With the short-circuit, files are cleared only after Yes, and views are refreshed
            // only if ClearResultFiles returns true; the XY view is refreshed only while its
            // toggle is checked.
            if (MessageBoxResult.Yes == MessageBox.Show("This will delete all computed files. Really delete?", "JALRIBEX Science", MessageBoxButton.YesNo, MessageBoxImage.Question) && FileUtils.ClearResultFiles(ProjectView.CurrentProject.AbsoluteProjectPath))
            {
                DataView.Refresh(1);
                if (xy.IsChecked.Value)
                {
                    XyView.Refresh(true);
                }
            }
        }

        private void ClickAtenaInterface(object sender, RoutedEventArgs e)
        {
            AtenaUtils.StartAtenaInterface();
        }

        private void ClickRunAtena(object sender, RoutedEventArgs e)
        { 
            // The executable path is looked up in AvailableExecutables with the SelectedExecutable
            // key from the general settings.
            AtenaAnalysesBusinessLogic.RunAtenaDeterministicInp(ProjectView.Settings.AvailableExecutables[ProjectView.Settings.SelectedExecutable], ProjectView.CurrentProject.AbsoluteProjectPath, ProjectView.CurrentProject.BaseName, ProjectView.CurrentProject.Monitors);
        }

        private void ClickAbout(object sender, RoutedEventArgs e)
        {
            this.About.ShowDialog();
        }

        /// <summary>
        /// Static so other windows can pass their own view model; it prompts only when IsDirty is
        /// set, and answering No leaves the flag set.
        /// </summary>
        public static void ShowSaveChangesPopup(MainViewModel projectView)
        {
            if (projectView.IsDirty && MessageBoxResult.Yes == MessageBox.Show("Project \"" + projectView.CurrentProject.ProjectName + "\" has been changed. Save?", "JALRIBEX Science", MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                FileUtils.DumpProjectDataToFile(projectView.CurrentProject, false);
                projectView.IsDirty = false;
            }
        }

        private void Login()
        {
            string message = null;
            bool success;
            // Retries until HaspLogin.Login succeeds; each failure fills message through ref and
            // shows it with OK to retry or Cancel to stop, which then closes the window.
            do
            {
                success = HaspLogin.Login(ref message);

            } while (!success && MessageBoxResult.OK == MessageBox.Show(message, "JALRIBEX Science", MessageBoxButton.OKCancel, MessageBoxImage.Question));
            if (!success)
            {
                this.Close();
            }
        }
    }
}
