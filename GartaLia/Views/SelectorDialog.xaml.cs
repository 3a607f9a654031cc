/*
 * Edits the variable selection of a project: the constructor loads the project's variables into a
 * SelectorViewModel, and OK writes the view model's DirItems back to the metadata.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GartaLia.CommonModels;
using GartaLia.Impl;
using GartaLia.ViewModels;

namespace GartaLia.Views
{
    /// <summary>
    /// Interaction logic for SelectorDialog.xaml
    /// </summary>
    public partial class SelectorDialog : Window
    {
        private ProjectMetadata project;

        public SelectorDialog(ProjectMetadata metadata)
        {
            InitializeComponent();
            project = metadata;
            var vm = new SelectorViewModel(VariablesBusinessLogic.LoadProjectVariables(metadata));
            DataContext = vm;
        }

        private void ClickCancelButton(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ClickOkButton(object sender, RoutedEventArgs e)
        {
            SelectorViewModel vm = DataContext as SelectorViewModel;
            var dirItems = new List<DirectoryItem>();
            // The items are copied into a new list so ProjectVariables does not share the view
            // model's list object; Cancel leaves the metadata unchanged.
            dirItems.AddRange(vm.DirItems);
            project.ProjectVariables = dirItems;
            DialogResult = true;
            Close();
        }
    }
}
