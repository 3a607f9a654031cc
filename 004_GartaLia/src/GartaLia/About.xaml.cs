using System.ComponentModel;
using System.Windows;

namespace GartaLia
{
    /// <summary>
    /// Interaction logic for About.xaml; MainWindow keeps one instance, so closing only hides it
    /// </summary>
    public partial class About : Window
    {
        public string Version => "Version " + typeof(About).Assembly.GetName().Version;

        public About()
        {
            InitializeComponent();
            DataContext = this;
        }

        private void ClickOk(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void HideOnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
