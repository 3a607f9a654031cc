namespace NewMaterialDriver
{
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// This runs in the constructor because the preference cannot change once the first TextBox
        /// exists.
        /// </summary>
        public App()
        {
            // values bound as typed keep what is typed ("0.") while it converts to the same number
            System.Windows.FrameworkCompatibilityPreferences.KeepTextBoxDisplaySynchronizedWithTextProperty = false;
        }
    }
}
