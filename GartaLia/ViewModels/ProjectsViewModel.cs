/*
 * Backs a project list by showing display-only copies of a static project cache and mapping the
 * user's selection back to the full cached entry. CachedProjects must be assigned before
 * construction, or Select is called on null and throws. Mode is stored as given and is not read in
 * this class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using GartaLia;
using GartaLia.CommonModels;
using GartaLia.Enums;

namespace GartaLia.ViewModels
{
    public class ProjectsViewModel : INotifyPropertyChanged
    {
        #region variables

        /// <summary>
        /// Shared by all instances and holds the full project objects, while Projects holds only
        /// the display copies.
        /// </summary>
        public static List<ProjectMetadata> CachedProjects { get; set; }

        public ProjectMetadata SelectedProject { get; set; }

        public string Mode { get; set; }

        private ObservableCollection<ProjectMetadata> _projects;
        public ObservableCollection<ProjectMetadata> Projects
        {
            get { return _projects; }
            set
            {
                _projects = value;
                OnPropertyChanged(nameof(Projects));
            }
        }

        #endregion

        public ProjectsViewModel(string mode)
        {
            // Filter only bare minimum to display - if user loads the project project fields will be filled
            Projects = new ObservableCollection<ProjectMetadata>(CachedProjects.Select(p => p.CopyDisplayFields()));
            Mode = mode;
        }

        // Maps bare minimum selected project to full project
        public ProjectMetadata FindSelectedProject()
        {
            // Relies on ProjectMetadata.Equals to match a display copy to its source; Find returns
            // null when no cached project matches.
            return CachedProjects.Find(p => p.Equals(SelectedProject));
        }

        #region Events

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
