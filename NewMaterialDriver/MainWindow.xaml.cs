/*
 * Main window of a step-based material program. It builds a data-state object and binds it as the
 * DataContext, then creates the application logic, binds the result tree and lets the logic finish
 * its setup. Button and menu handlers pass work to the logic. Some handlers first open a dialog to
 * collect file names, export columns, graph or material choices, or step-creation settings. The
 * logic and the dialogs receive this window, and its public methods let the tree be refreshed, the
 * chart redrawn and messages shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Windows.Input;
using Swordfish.WPF.Charts;
using System.Windows.Interop;
using System.Windows.Media.Converters;

namespace NewMaterialDriver
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        private ApplicationLogic logic;
        private MainWindowDataState dataState;

        // gets
        public MainWindowDataState DataState { get => dataState; set => dataState = value; }
        public ApplicationLogic Logic { get => logic; set => logic = value; }

        //static
        static readonly Regex regexDouble = new Regex("[^0-9.-]+"); // regex that matches disallowed text
        /// <summary>
        /// Matches any non-digit, so '-' is rejected too and step numbers cannot be typed as
        /// negative.
        /// </summary>
        static readonly Regex regexInt = new Regex("[^0-9]"); // regex that matches disallowed text

        public MainWindow()
        {
            // Named elements such as MaterialDataTreeView and xyLineChart only exist after
            // InitializeComponent, so it must run first.
            InitializeComponent();

            // create new data
            this.dataState = new MainWindowDataState(this);
            // The data state is created before the logic, which receives this window once the data
            // state exists.
            this.DataContext = dataState;

            // hack for intial command invalidation
            CommandManager.InvalidateRequerySuggested();



            // create the main app logic
            logic = new ApplicationLogic(this);

            // The tree is bound after the logic exists and before FinalizeInit, so results
            // produced during FinalizeInit land in the already bound collection.
            this.MaterialDataTreeView.ItemsSource = dataState.ResultData;

            // run logic
            logic.FinalizeInit();
        }

        public void RefreshDataView()
        {
            // ItemsSource is set again because ResultData may now be a different collection
            // object; Items.Refresh re-reads it and UpdateLayout forces layout right away.
            this.MaterialDataTreeView.ItemsSource = dataState.ResultData;
            this.MaterialDataTreeView.Items.Refresh();
            this.MaterialDataTreeView.UpdateLayout();
        }

        public void RedrawGraph()
        {
            // The chart is rebuilt from scratch: all primitives go, and each visible line is added
            // back.
            this.xyLineChart.Primitives.Clear();

            // add visible primitives and x lines
            foreach (var ln in this.logic.Lines)
            {
                // The step limit is the smaller of the selected step and the last solved step,
                // with 0 used when that is negative. Selected 5 and last solved 3 give 3; selected
                // 2 and last solved -1 give 0.
                if (ln.Visible)
                {
                    // to use x = steps for each line...
                    int maxStep = Math.Min(this.logic.CurrentStepSelectedIndex, Logic.LastStepSolvedIndex) >= 0 ? Math.Min(this.logic.CurrentStepSelectedIndex, Logic.LastStepSolvedIndex) : 0;                    
                    this.xyLineChart.Primitives.Add(ln.GetDrawingLine(maxStep));
                }
            }

            this.xyLineChart.RedrawPlotLines();
        }

        /// <summary>
        /// Replaces everything on the chart with the single given primitive.
        /// </summary>
        private void PlotGraphLine(ChartPrimitive line)
        {
            this.xyLineChart.Primitives.Clear();
            this.xyLineChart.Primitives.Add(line);
            this.xyLineChart.RedrawPlotLines();
        }

        /// <summary>
        /// Returns true when the text should be rejected, which fits straight into e.Handled in the
        /// input handlers.
        /// </summary>
        public static bool IsTextNotNumbersOnly(String text)
        {
            return regexDouble.IsMatch(text);
        }

        public static bool IsTextNotIntsOnly(String text)
        {
            return regexInt.IsMatch(text);
        }

        public void ShowWarning(String msg)
        {
            MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public void ShowError(String msg)
        {
            MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void ShowInfo(String msg)
        {
            MessageBox.Show(msg, "Info", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void UpdateBatchAndMaterialDetails(String batchFileName, String materialName, String materialDetails)
        {
            // The file label is set directly, while the material name and details go through the
            // data state, which is the DataContext.
            CurrentBatchFileLabel.Content = batchFileName;
            this.dataState.CurrentMaterialDetails = materialDetails;
            this.dataState.CurrentMaterialName = materialName;
        }

        public void ForceUpdateOfStep()
        {
            logic.UpdateCurrentStep();
        }

        public void ForceUpdateToStep()
        {
            logic.UpdateWindowToCurrentStep();
        }

        #region GUI Events
        // The big GUI commands
        private void RunStep_Click(object sender, RoutedEventArgs e)
        {
            logic.RunOneStep();
        }

        private void RunAllSteps_Click(object sender, RoutedEventArgs e)
        {
            logic.RunAllSteps();
        }

        private void SaveBatch_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveBatchFileDialog = new SaveFileDialog
            {
                Filter = "Input file (*.inp)|*.inp;"
            };

            // ShowDialog returns a nullable bool, so only an explicit true (OK) goes on; cancel or
            // null does nothing.
            if (saveBatchFileDialog.ShowDialog() == true)
                logic.SaveBatch(saveBatchFileDialog.FileName);

        }

        private void RunBatch_Click(object sender, RoutedEventArgs e)
        {
            // select a batch file to open
            OpenFileDialog openBatchFileDialog = new OpenFileDialog();
            // No filter is set, so any file can be picked.
            if (openBatchFileDialog.ShowDialog() == true)
                logic.RunBatchFile(openBatchFileDialog.FileName);
        }

        private void ExportTxt_Click(object sender, RoutedEventArgs e)
        {
            ExportDialog exportDiag = new ExportDialog(this);
            // The selected column strings are copied into a new list before they go to ExportTxt.
            if (exportDiag.ShowDialog() == true)
                logic.ExportTxt(exportDiag.FileAddress, new List<string>(exportDiag.SelectedColumnStrings), exportDiag.ShowStepNumbers, exportDiag.IncludeMaterialInfo);
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled swallows a rejected character before it reaches the text box.
            e.Handled = IsTextNotNumbersOnly(e.Text);
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            logic.Reset();
        }

        private void PreviousStep_Click(object sender, RoutedEventArgs e)
        {
            logic.MoveToPreviousStep();
        }

        private void NextStep_Click(object sender, RoutedEventArgs e)
        {
            logic.MoveToNextStep();
        }

        private void LastStep_Click(object sender, RoutedEventArgs e)
        {
            logic.MoveToLastStep();
        }

        private void FirstStep_Click(object sender, RoutedEventArgs e)
        {
            // The first step is index 0.
            logic.MoveToStep(0);
        }

        private void LastSolvedStep_Click(object sender, RoutedEventArgs e)
        {
            logic.MoveToLastSolvedStep();
        }

        private void Steps_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Only Return jumps to a step. The target comes from CurrentStepInTextBox in the data
            // state, not from the box's raw text.
            if (e.Key == Key.Return)
            {
                int stepIndex = this.dataState.CurrentStepInTextBox;
                logic.MoveToStep(stepIndex);
            }
        }

        private void Steps_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = IsTextNotIntsOnly(e.Text);
        }

        private void GraphOptionsButton_Click(object sender, RoutedEventArgs e)
        {

            // show the window
            GraphDialog plotSelectDialog = new GraphDialog(this);
            plotSelectDialog.ShowDialog();
        }

        private void CleanStepsButton_Click(object sender, RoutedEventArgs e)
        {
            logic.CleanSteps();
        }

        private void CopyToClipboard_Executed(object sender, RoutedEventArgs e)
        {
            CopyToClipboardDialog copyDiag = new CopyToClipboardDialog(this);
            // pass the current window width/height

            if (copyDiag.ShowDialog() == true)
            {
                // remove the subnotes for now
                var hold = this.xyLineChart.SubNotes;
                // A size of zero or less falls back to the on-screen size of plotToCopy. For
                // example, XDimension 0 with ActualWidth 640 copies at 640.
                double fXDimension = copyDiag.XDimension <= 0 ? this.plotToCopy.ActualWidth : copyDiag.XDimension;
                double fYDimension = copyDiag.YDimension <= 0 ? this.plotToCopy.ActualHeight : copyDiag.YDimension;
                // Sub-notes are held aside and kept out of the copied image, then put back
                // afterwards.
                this.xyLineChart.SubNotes = null;

                // just do it manually
                ChartUtilities.CopyChartToClipboard(this.plotToCopy, this.xyLineChart, fXDimension, fYDimension);

                this.xyLineChart.SubNotes = hold;
            }
        }

        private void CopyToClipboard_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copying is always enabled.
            e.CanExecute = true;
        }

        private void ChangeMaterialButton_Click(object sender, RoutedEventArgs e)
        {
            MaterialDialog matDiag = new MaterialDialog(this);
            matDiag.ShowDialog();
        }

        private void AddStepsButton_Click(object sender, RoutedEventArgs e)
        {
            AddStepDialog addStepDiag = new AddStepDialog(this);
            if (addStepDiag.ShowDialog() == true)
            {
                try
                {
                    // One is subtracted from BaseStepIndex before it goes to AddSteps, so a base
                    // step of 1 becomes index 0.
                    logic.AddSteps(addStepDiag.NumberOfSteps, addStepDiag.Options, addStepDiag.BaseStepIndex - 1);
                }
                catch (IndexOutOfRangeException ex)
                {
                    // An out-of-range base step leads to a prompt that defaults to No. Yes retries
                    // with the same number of steps using COPY_CURRENT. An exception from that
                    // retry is not caught here.
                    if (MessageBox.Show(ex.Message + "\n\nWould you like to copy the currently selected step instead?",
                        "Out of bounds!",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Error,
                        MessageBoxResult.No)
                        == MessageBoxResult.Yes) // if they don't pick No continue
                    {
                        // copy and start at current index
                        logic.AddSteps(addStepDiag.NumberOfSteps, ApplicationLogic.StepCreationOptions.COPY_CURRENT);
                    }

                }

            }
        }
        #endregion
    }
}
