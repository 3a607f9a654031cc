/*
 * Shows the project list sorted by name and, depending on ProjectsViewModel.Mode, either opens or
 * deletes the selected project. The title is built from the mode, so "Open" yields "Open project".
 * Selecting sets DialogResult to true and closes the dialog before acting on the choice; the code
 * after Close still runs.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GartaLia.Utils;
using GartaLia.ViewModels;

namespace GartaLia.Views
{
    public partial class SelectProjectDialog
    {
        private MainViewModel currentProjectView;        
        public ProjectsViewModel vm;

        public SelectProjectDialog(ProjectsViewModel projectsVm, MainViewModel project)
        {
            InitializeComponent();
            currentProjectView = project;
            vm = projectsVm;
            DataContext = projectsVm;
            Title = projectsVm.Mode + " project";
            list.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("ProjectName", System.ComponentModel.ListSortDirection.Ascending));
        }

        private void ClickCancelButton(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ClickSelectProjectButton(object sender, RoutedEventArgs e)
        {
            if (vm.SelectedProject != null)
            {
                this.DialogResult = true;
                Close();
                // Any mode other than "Open" is handled as a delete.
                if ("Open".Equals(vm.Mode))
                {
                    MainWindow.ShowSaveChangesPopup(currentProjectView);
                }
                else // Delete
                {
                    // The opened project cannot be deleted; otherwise the user must confirm, then
                    // its files and any queued job entry for its path are removed.
                    if (currentProjectView.CurrentProject.Equals(vm.SelectedProject))
                    {
                        MessageBox.Show("Cannot delete opened project", "JALRIBEX Science", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        if (MessageBoxResult.Yes == MessageBox.Show("Really delete the project \"" + (vm.SelectedProject).ProjectName + "\"?", "JALRIBEX Science", MessageBoxButton.YesNo, MessageBoxImage.Question))
                        {
                            FileUtils.DeleteProject((vm.SelectedProject).AbsoluteProjectPath);
                            currentProjectView.Queue.Remove(vm.SelectedProject.AbsoluteProjectPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enter behaves like the select button, and Escape closes without setting DialogResult.
        /// </summary>
        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (Key.Return == e.Key || Key.Return == e.Key)
            {
                ClickSelectProjectButton(sender, e);
            }

            if (Key.Escape == e.Key)
            {
                Close();
            }
        }
    }
}
