using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GartaLia.Enums;
using GartaLia.Impl;
using GartaLia.Utils;
using GartaLia.ViewModels;

namespace GartaLia.Views
{
    public partial class OptionsDialog
    {
        public OptionsDialog(ref MainViewModel mainView)
        {
            InitializeComponent();
            // The display members are set up before DataContext is assigned, so the bindings see
            // them from the start.
            GeneralSettingsBusinessLogic.InitDisplayMembers(mainView.Settings);
            DataContext = mainView;
        }

        /*
         * Clicking OK button of the window.
         * If valid, saves the changes
         * Based on the selected tab
         * sender - object [Button] element, sending the event.
         * e      - RoutedEventArgs object, containing Event data for the corresponding event.
         */

        private void ClickOkButton(object sender, RoutedEventArgs e)
        {
            var project = DataContext as MainViewModel;
            // Tabs 0, 1 and 2 are general, project and histogram. Any other index does nothing,
            // and the window stays open.
            switch (project.SelectedTabIndex)
            {
                case 0:
                    ClickOkGeneralSettings(project);
                    break;
                case 1:
                    ClickOkProjectOptions(project);
                    break;
                case 2:
                    ClickOkHistogramOptions(project);
                    break;
            }
        }

        /*
         * Clicking Cancel button of the window.
         * sender - object [Button] element, sending the event.
         * e      - RoutedEventArgs object, containing Event data for the corresponding event.
         */

        private void ClickCancelButton(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /*
         * Clicking Apply button of the window.
         * Saves the changes of currently active tab
         * sender - object [Button] element, sending the event.
         * e      - RoutedEventArgs object, containing Event data for the corresponding event.
         */

        private void ClickApplyButton(object sender, RoutedEventArgs e)
        {
            var project = DataContext as MainViewModel;
            switch (project.SelectedTabIndex)
            {
                case 0:
                    ApplyGeneralSettingsChanges(project);
                    break;
                case 1:
                    ApplyProjectChanges(project);
                    break;
                case 2:
                    ApplyHistogramChanges(project);
                    break;
            }
        }

        /*
         * Update bindings and save changes of "Project Options" tab
         */

        private void ApplyProjectChanges(MainViewModel project)
        {
            // UpdateSource copies each control's current value into the view model. IsDirty is
            // then set even when nothing changed.
            name.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            comments.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            baseName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            indexLength.GetBindingExpression(Xceed.Wpf.Toolkit.Primitives.UpDownBase<int?>.ValueProperty).UpdateSource();
            project.IsDirty = true;
        }

        /*
         * Update bindings and save changes of "Project Options" tab and close the window
         * project - viewmodel object
         */

        private void ClickOkProjectOptions(MainViewModel project)
        {
            ApplyProjectChanges(project);
            Close();
        }


        /*
         * Save changes of "General Settings" tab and close the window
         * project - viewmodel object
         */

        private void ClickOkGeneralSettings(MainViewModel project)
        {
            // The window closes and the settings are saved only when the process and thread fields
            // hold integers.
            if (UpdateGeneralSettingsChanges(project))
            {
                GeneralSettingsBusinessLogic.SaveGeneralSettingsToRegistry(project.Settings);
                Close();
            }
        }


        /*
         * Save changes of "General Settings" tab
         * project - viewmodel object
         */

        private void ApplyGeneralSettingsChanges(MainViewModel project)
        {
            if (UpdateGeneralSettingsChanges(project))
            {
                GeneralSettingsBusinessLogic.SaveGeneralSettingsToRegistry(project.Settings);
            }
        }


        private bool UpdateGeneralSettingsChanges(MainViewModel project)
        {
            if (project.Settings.IsRelativeProjectsDir)
            {
                // Both paths are kept in settings; only the chosen one becomes ProjectsDir.
                project.Settings.ProjectsDirType = ProjectsDirTypeEnum.PathRelative; 
                project.Settings.ProjectsDir = project.Settings.RelativePath;
            }
            else
            {
                project.Settings.ProjectsDirType = ProjectsDirTypeEnum.PathAbsolute;
                project.Settings.ProjectsDir = project.Settings.AbsolutePath;
            }
            // SelectedExecutable must contain a space. Its second word must match a platform
            // description, and the whole text must match an executable description, or Value
            // throws.
            project.Settings.Platform = EnumUtils.FindEnumByDescription<PlatformEnum>(project.Settings.SelectedExecutable.Split(' ')[1]).Value;
            project.Settings.AtenaExecutable = EnumUtils.FindEnumByDescription<AtenaTypeEnum>(project.Settings.SelectedExecutable).Value;
            int val;
            // The parsed numbers are discarded; this only checks the input. The directory and
            // executable changes above are already applied even when this check fails.
            if (int.TryParse(processes.Text, out val) && int.TryParse(threads.Text, out val))
            {
                processes.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                threads.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                turbo.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty).UpdateSource();
                // Exactly one task-type radio button is expected to be checked; First throws when
                // none is.
                TaskType.Children.OfType<RadioButton>().Where(x => x.IsChecked.Value).First().GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty).UpdateSource();
                return true;
            }
            DisplayEnterIntegerMessage();
            return false;
        }

        /*
         * Display error message to enter an integer
         */

        private void DisplayEnterIntegerMessage()
        {
            MessageBox.Show("Enter an integer.", "JALRIBEX Science", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /*
         * Display error message to enter a number
         */

        private void DisplayEnterNumberMessage()
        {
            MessageBox.Show("Enter a number.", "JALRIBEX Science", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /*
         * Display error message to display correct ranges - from gretater to lower
         */

        private void DisplayRangeErrorMessage()
        {
            MessageBox.Show("Max value must be greater than Min value!", "JALRIBEX Science", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /*
         * Changing radio buttons to choose absolute path
         * sender - object [RadioButton] element, sending the event.
         * e      - RoutedEventArgs object, containing Event data for the corresponding event.
         */

        private void SetAbsolutePath(object sender, RoutedEventArgs e)
        {
            (DataContext as MainViewModel).Settings.IsRelativeProjectsDir = false;
        }

        /*
         * Changing radio buttons to choose relative path to the application
         * Call Setter of project property - project - viewmodel object
         * sender - object [RadioButton] element, sending the event.
         * e      - RoutedEventArgs object, containing Event data for the corresponding event.
         */

        private void SetRelativePath(object sender, RoutedEventArgs e)
        {
            (DataContext as MainViewModel).Settings.IsRelativeProjectsDir = true;
        }

        /*
         * Browse button to show directory selection dialog
         * sender - object [Button] element, sending the event.
         * e      - RoutedEventArgs object, containing Event data for the corresponding event.
         */

        private void ClickBrowseButton(object sender, RoutedEventArgs e)
        {
            var project = DataContext as MainViewModel;
            var dialog = new System.Windows.Forms.FolderBrowserDialog
            {
                ShowNewFolderButton = false,
                Description = "Choose a directory for storing projects",
                RootFolder = System.Environment.SpecialFolder.MyComputer,
                SelectedPath = project.Settings.AbsolutePath
            };

            if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog())
            {
                project.Settings.AbsolutePath = dialog.SelectedPath;
            }
            dialog.Dispose();
        }

        /*
         * Update bindings and save changes of "Histogram Options" tab and close the window
         * project - viewmodel object
         */

        private void ClickOkHistogramOptions(MainViewModel project)
        {
            ApplyHistogramChanges(project);
            Close();
        }

        /*
         * Check whether the auto flag has changed
         * update current preferences
         * compute histogram data
         * if there are values and the histogram was replotted, or the auto flag changed
         *   make the project dirty
         *   store data to the preferences dictionary
         * project - viewmodel object
         */

        private void ApplyHistogramChanges(MainViewModel project)
        {
            // This must be read before UpdatePreferences overwrites Auto, or it would always be
            // false.
            bool autoChanged = AutoFlagChanged(project);
            UpdatePreferences(project);
            string id = GraphBusinessLogic.HistogramId(project.CurrentProject);
            // MonitorMap must contain the selected monitor.
            Dictionary<int, double> values = GraphBusinessLogic.GenerateHistogramValues(project.MonitorMap[project.CurrentProject.SelectedMonitor], project.CurrentProject.SelectedChart, project.CurrentProject.SelectedStepTime);
            // ReplotHistogram is called only when values exist. A change of the auto flag alone
            // still marks the project dirty and stores the preferences.
            if ((values != null && values.Count > 0 && GraphBusinessLogic.ReplotHistogram(values, 
                                                   project.HistogramData,  
                                                   CurrentPreferences(project, id))) || autoChanged)
            {
                project.IsDirty = true;
                // A new PlotPreferences built from the current ones is stored under this
                // histogram's id.
                project.CurrentProject.PlotPreferences[id] = new CommonModels.PlotPreferences(project.HistogramData.Preferences);
            }
        }

        /*
         * Obtain plot preferences for current histogram
         * project    - project viewmodel
         * id         - identifier of the histogram
         */

        private CommonModels.PlotPreferences CurrentPreferences(MainViewModel project, string id)
        {
            // Null means no preferences are stored yet for this histogram.
            if (!project.CurrentProject.PlotPreferences.ContainsKey(id))
            {
                return null;
            }
            return project.CurrentProject.PlotPreferences[id];
        }

        /*
         * Check if the "Auto" flag has changed
         * project - viewmodel object
         */

        private bool AutoFlagChanged(MainViewModel project)
        {
            // An unchecked or indeterminate box counts as false.
            return project.HistogramData.Preferences.Auto != auto.IsChecked.GetValueOrDefault();
        }

        /*
         * Calculate step value
         * Recalculate step if the min or the max value has changed
         * sender - object [TextBox] element, sending the event.
         * e      - RoutedEventArgs object, containing Event data for the corresponding event.
         */
        
        private void CalculateStep(object sender, RoutedEventArgs e)
        {
            var project = DataContext as MainViewModel;
            double mTemp, tTemp;
            if (double.TryParse(max.Text, out mTemp) && double.TryParse(min.Text, out tTemp) && resolution.Value.HasValue)
            {
                // Step is (max - min) / resolution; min 0, max 10 and resolution 4 give 2.5. A
                // zero or negative range is reported only when Auto is off. A missing resolution
                // shows the number message even when both texts parse.
                if (mTemp - tTemp > 0.0)
                {
                    step.Text = ((mTemp - tTemp) / resolution.Value.Value).ToString();
                    return;
                }
                else if (!project.HistogramData.Preferences.Auto)
                {
                    DisplayRangeErrorMessage();
                    return;
                }
            }
            else
            {
                DisplayEnterNumberMessage();
            }
        }

        /*
         * Calculate resolution value
         * Recalculate resolution if the min or the max value has changed
         * sender - object [TextBox] element, sending the event.
         * e      - RoutedEventArgs object, containing Event data for the corresponding event.
         */
        
        private void CalculateResolution(object sender, RoutedEventArgs e)
        {
            double sTemp, mTemp, tTemp;
            if (double.TryParse(step.Text, out sTemp) && double.TryParse(max.Text, out mTemp) && double.TryParse(min.Text, out tTemp))
            {
                if (sTemp > 0)
                {
                    // Resolution is the rounded range over step, never below 1. Range 10 and step
                    // 3 give 3; a result that rounds to 0 becomes "1". A step of zero or less
                    // leaves the resolution unchanged.
                    double res = Math.Round((mTemp - tTemp) / sTemp);
                    resolution.Text = res == 0 ? "1" : res.ToString();
                }
            }
            else
            {
                DisplayEnterNumberMessage();
            }
            // The step is recomputed from the new resolution, so it snaps to a whole division of
            // the range (10 / 3 gives 3.33…). After a parse failure the number message can appear
            // twice.
            CalculateStep(sender, e);
        }

        /*
         * Update settings of histogram's diagram using the data entered in OptionsDialog
         * project - viewmodel object
         */

        private void UpdatePreferences(MainViewModel project)
        {
            // Auto is written directly, while min, max and resolution go through their bindings.
            project.HistogramData.Preferences.Auto = auto.IsChecked.GetValueOrDefault();

            min.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            max.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            resolution.GetBindingExpression(Xceed.Wpf.Toolkit.Primitives.UpDownBase<int?>.ValueProperty).UpdateSource();
        }
    }
}
