using System.Windows;

namespace GartaLia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set in the constructor, before any window or binding uses the preference, because it
        /// cannot change once used.
        /// </summary>
        public App()
        {
            // values bound as typed keep what is typed ("0.") while it converts to the same number
            FrameworkCompatibilityPreferences.KeepTextBoxDisplaySynchronizedWithTextProperty = false;
        }
    }
}
