using System.ComponentModel;
using System.Windows;

namespace GartaLia
{
    /// <summary>
    /// Interaction logic for About.xaml; MainWindow keeps one instance, so closing only hides it
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
        }

        private void ClickOk(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Cancelling the close keeps the single instance alive so it can be shown again; only Hide
        /// runs.
        /// </summary>
        private void HideOnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
