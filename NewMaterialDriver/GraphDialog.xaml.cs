/*
 * Edits the graph lines held by the main window's logic. The list view is bound to that same list,
 * and selecting a row loads its colour, name, width, dash flag and axes into the controls. Each
 * control change writes straight back to the selected GraphLine and asks the main window to
 * redraw. The axis combo boxes are filled once, at construction, with every numeric result item as
 * "--dataset/item", the form GraphLine accepts for an axis. selectedIndex mirrors the list
 * selection and is -1 when nothing is selected, and most handlers return early then.
 */
using Swordfish.WPF.Charts;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Globalization;

namespace NewMaterialDriver
{
    /// <summary>
    /// Interaction logic for GraphDialog.xaml
    /// </summary>
    public partial class GraphDialog : Window
    {
        private MainWindow window;
        /// <summary>
        /// Same list object as window.Logic.Lines, so adds, removals and edits here change what the
        /// main window draws.
        /// </summary>
        private List<GraphLine> lines;

        /// <summary>
        /// Holds the int default 0 until the list view first reports a selection.
        /// </summary>
        private int selectedIndex;

        public GraphDialog(MainWindow window)
        {
            InitializeComponent();
            this.window = window;
            lines = window.Logic.Lines;
            UpdateDataOptions();
            GraphListViewDataBinding.ItemsSource = lines;
        }

        /// <summary>
        /// Uses the last solved step's result data when one exists, otherwise the data stored at
        /// material creation. Only numeric items are offered, and both combo boxes get identical
        /// entries.
        /// </summary>
        private void UpdateDataOptions()
        {
            List<MaterialData> dataItems;
            if (window.Logic.AreAnyStepsSolved())
                dataItems = window.Logic.GetLastSolvedStep().ResultData;
            else
                dataItems = window.Logic.UncomputedResultData;

            foreach (MaterialData md in dataItems)
            {
                string datasetName = md.Name;

                foreach (MaterialDataItem mdi in md.Values)
                {
                    if (mdi.IsNumeric)
                    {
                        string dataName = mdi.Name;
                        GraphLineXCB.Items.Add("--" + datasetName + "/" + dataName);
                        GraphLineYCB.Items.Add("--" + datasetName + "/" + dataName);
                    }
                }
            }
        }

        private void ColorButton_Click(object sender, RoutedEventArgs e)
        {
            if (selectedIndex < 0) return;
            // The Windows Forms colour is converted channel by channel into a WPF colour, stored
            // on the line and shown on the button.
            System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                lines.ElementAt(selectedIndex).Color =
                    System.Windows.Media.Color.FromArgb(dialog.Color.A, dialog.Color.R,
                                                        dialog.Color.G, dialog.Color.B);
                ColorButton.Background = new System.Windows.Media.SolidColorBrush(lines.ElementAt(selectedIndex).Color);
                
                window.RedrawGraph();
            }
        }


        private void GraphCloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void GraphRemoveSelectedButton_Click(object sender, RoutedEventArgs e)
        {
            if (selectedIndex < 0) return;
            lines.RemoveAt(selectedIndex);
            // Refreshing the view can change the list view's selection, and through the selection
            // handler selectedIndex, so the index is saved and restored. It is then clamped: with
            // three lines, removing index 2 leaves two and selects index 1, while removing the
            // only line gives -1.
            int previouslySelectedIndex = selectedIndex;
            CollectionViewSource.GetDefaultView(lines).Refresh();
            selectedIndex = previouslySelectedIndex;
            if (lines.Count - 1 < selectedIndex) { selectedIndex = lines.Count - 1; }
            GraphListViewDataBinding.SelectedIndex = selectedIndex;
            window.RedrawGraph();
        }

        private void GraphAddNewButton_Click(object sender, RoutedEventArgs e)
        {
            if (selectedIndex < 0) return;
            // Copies the selected line through GraphLine's copy constructor, then selects the
            // copy, which is last in the list.
            GraphLine newLine = new GraphLine(window.Logic.Lines.ElementAt(selectedIndex));
            lines.Add(newLine);
            CollectionViewSource.GetDefaultView(lines).Refresh();
            GraphListViewDataBinding.SelectedIndex = lines.Count() - 1;
        }

        private void GraphListViewDataBinding_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Loading the controls below raises their change handlers, which write the same values
            // back into this line. Setting the axis combos re-assigns XAxis and YAxis, whose
            // setters only rebuild data when the text differs.
            selectedIndex = GraphListViewDataBinding.SelectedIndex;
            if (selectedIndex == -1) return;
            ColorButton.Background = new System.Windows.Media.SolidColorBrush(lines.ElementAt(selectedIndex).Color);
            GraphNameTextBox.Text = lines.ElementAt(selectedIndex).Name;
            GraphLineWidthTextBox.Text = 
                lines.ElementAt(selectedIndex).LineThickness.ToString(new CultureInfo("en-us"));
            GraphDashedCheckBox.IsChecked = lines.ElementAt(selectedIndex).Dashed;

            string xAxis = lines.ElementAt(selectedIndex).XAxis;
            string yAxis = lines.ElementAt(selectedIndex).YAxis;
            GraphLineXCB.SelectedItem = xAxis;
            GraphLineYCB.SelectedItem = yAxis;
        }


        /*========================================================*/
        /*                   Text Input Checks                    */
        /*========================================================*/
        private void GraphLineWidthTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true discards the typed text, so input for which
            // MainWindow.IsTextNotNumbersOnly returns true never reaches the box.
            e.Handled = MainWindow.IsTextNotNumbersOnly(e.Text);
        }

        /*========================================================*/
        /*                   Text and CheckBox Input              */
        /*========================================================*/
        private void GraphLineWidthTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (selectedIndex < 0) return;
            // An empty box is skipped so clearing it keeps the old thickness. The en-us culture
            // matches the one used to display the value, so the dot is the decimal separator both
            // ways.
            if (GraphLineWidthTextBox.Text.CompareTo("") != 0)
            {
                lines.ElementAt(selectedIndex).LineThickness = Convert.ToDouble(GraphLineWidthTextBox.Text, new CultureInfo("en-us"));
                window.RedrawGraph();
            }
        }

        private void GraphNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (selectedIndex < 0) return;
            lines.ElementAt(selectedIndex).Name = GraphNameTextBox.Text;
            window.RedrawGraph();
        }

        private void GraphDashedCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (selectedIndex < 0) return;
            // The box's current state is copied whichever event ran the handler, so one method can
            // serve both checking and unchecking.
            lines.ElementAt(selectedIndex).Dashed = GraphDashedCheckBox.IsChecked.Value;
            window.RedrawGraph();
        }

        private void GraphLineXCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null SelectedItem is ignored, so an empty combo selection never reaches the axis
            // setters.
            if (selectedIndex < 0 || GraphLineXCB.SelectedItem == null) return;
            lines.ElementAt(selectedIndex).XAxis = (string)GraphLineXCB.SelectedItem;
            window.RedrawGraph();
        }

        private void GraphLineYCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (selectedIndex < 0 || GraphLineYCB.SelectedItem == null) return;
            lines.ElementAt(selectedIndex).YAxis = (string)GraphLineYCB.SelectedItem;
            window.RedrawGraph();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Only asks for a redraw and changes no GraphLine here.
            window.RedrawGraph();
        }
    }
}
