/*
 * Dialog that collects the metadata for a new project and, on OK, creates its directory before
 * swapping it into the main view model. The form edits a fresh ProjectMetadata that starts with
 * "task" and 3 as its preset values.
 */
using System.Windows;
using System.Windows.Controls;
using GartaLia.CommonModels;
using GartaLia.Impl;
using GartaLia.ViewModels;

namespace GartaLia.Views
{
    /// <summary>
    /// Interaction logic for NewProjectDialog.xaml
    /// </summary>
    public partial class NewProjectDialog
    {
        private MainViewModel currentProject;
        
        public NewProjectDialog(ref MainViewModel projectView)
        {
            InitializeComponent();
            // The view model is kept so that OK can replace its current project later. The ref
            // parameter is only read.
            currentProject = projectView;
            DataContext = new ProjectMetadata(null, null, null, null, "task", 3);
        }

        private void ClickCancelButton(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ClickOkButton(object sender, RoutedEventArgs e)
        {
            var project = DataContext as ProjectMetadata;
            string exceptionMessage = null;
            // On failure the dialog stays open and shows the message. On success it closes and
            // runs the save-changes prompt while the old project is still current, and only then
            // assigns the new one.
            if (ProjectFilesBusinessLogic.InitializeProjectDirectory(project, ref exceptionMessage))
            {
                DialogResult = true;
                Close();
                MainWindow.ShowSaveChangesPopup(currentProject);
                currentProject.CurrentProject = project;
            }
            else
            {
                MessageBox.Show(exceptionMessage, "JALRIBEX Science", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
    }
}
