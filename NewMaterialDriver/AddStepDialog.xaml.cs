/*
 * A dialog that asks how many steps to add, which step to base them on and how to fill them. It
 * binds to its own properties, and the caller reads NumberOfSteps, BaseStepIndex and Options after
 * DialogResult is true.
 */
using System.Windows;
using System.Windows.Input;

namespace NewMaterialDriver
{
    /// <summary>
    /// Interaction logic for AddStepDialog.xaml
    /// </summary>
    public partial class AddStepDialog : Window
    {
        public int NumberOfSteps { get; set; }
        public ApplicationLogic.StepCreationOptions Options { get; private set; }
        /// <summary>Number of the step to copy, counted from 1</summary>
        public int BaseStepIndex { get; set; }

        public AddStepDialog(MainWindow window)
        {
            InitializeComponent();
            NumberOfSteps = 1;
            // The property counts from 1, so the selected index is shifted by one: index 2
            // proposes step 3.
            BaseStepIndex = window.Logic.CurrentStepSelectedIndex + 1;
            this.DataContext = this;
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled when IsTextNotIntsOnly is true stops that typed text from reaching
            // the box.
            e.Handled = MainWindow.IsTextNotIntsOnly(e.Text);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // The radio buttons are tested in order, and COPY_CURRENT is the fallback when none of
            // the other three is checked.
            Options = EmptyRB.IsChecked == true ? ApplicationLogic.StepCreationOptions.EMPTY
                : DefaultRB.IsChecked == true ? ApplicationLogic.StepCreationOptions.DEFAULT
                : CopySelectedRB.IsChecked == true ? ApplicationLogic.StepCreationOptions.COPY_SELECTED
                : ApplicationLogic.StepCreationOptions.COPY_CURRENT;
            DialogResult = true;
        }
    }
}
