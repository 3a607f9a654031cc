/*
 * A dialog that collects two integers bound to its own properties. Typed text is filtered as in
 * the other dialogs, and OK closes it with DialogResult true so the caller can read XDimension and
 * YDimension.
 */
using System.Windows;
using System.Windows.Input;

namespace NewMaterialDriver
{
    /// <summary>
    /// Interaction logic for CopyToClipboardDialog.xaml
    /// </summary>
    public partial class CopyToClipboardDialog : Window
    {
        /// <summary>
        /// Both start at 0, as the constructor sets no default.
        /// </summary>
        public int XDimension { get; set; }
        public int YDimension { get; set; }

        public CopyToClipboardDialog(MainWindow window)
        {
            InitializeComponent();
            this.DataContext = this;
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = MainWindow.IsTextNotIntsOnly(e.Text);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
