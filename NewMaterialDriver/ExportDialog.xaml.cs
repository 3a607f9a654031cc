/*
 * A dialog that sets up an export: a file address, whether to show step numbers and material info,
 * and which columns to write. Each column is offered as a "--Data/item" string built from the
 * numeric items of the last solved step, or from the uncomputed result data when no step is
 * solved. GenerateExportString splits that string back into the data name and the item name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace NewMaterialDriver
{
    /// <summary>
    /// Interaction logic for ExportDialog.xaml
    /// </summary>
    public partial class ExportDialog : Window
    {
        public string FileAddress { get; set; }
        public List<string> SelectedColumnStrings { get; private set; }
        public bool ShowStepNumbers { get; set; }
        public bool IncludeMaterialInfo { get; set; }

        public ExportDialog(MainWindow window)
        {
            InitializeComponent();
            FileAddress = window.Logic.GetExportFileDefaultAddress();
            ShowStepNumbers = true;
            IncludeMaterialInfo = true;
            this.DataContext = this;
            SelectedColumnStrings = new List<string>();

            // Taking the columns from the last solved step means only items that step actually
            // produced are offered.
            List<MaterialData> dataItems = window.Logic.AreAnyStepsSolved() ?
                window.Logic.GetLastSolvedStep().ResultData : window.Logic.UncomputedResultData;
            foreach (MaterialData md in dataItems)
                foreach (MaterialDataItem mdi in md.Values)
                    if (mdi.IsNumeric)
                        ColumnsListBox.Items.Add("--" + md.Name + "/" + mdi.Name);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Until OK is pressed, the property holds the empty list set in the constructor.
            SelectedColumnStrings = ColumnsListBox.SelectedItems.Cast<string>().ToList();
            DialogResult = true;
        }
    }
}
