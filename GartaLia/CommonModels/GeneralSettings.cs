/*
 * Settings holder for the projects directory, platform, process and thread counts and the
 * executable choice. Only AbsolutePath raises PropertyChanged, so only a change to it from code
 * refreshes bound views; the other members are auto-properties without notification.
 */
using GartaLia.Enums;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GartaLia.CommonModels
{
    /// <summary>
    /// Settings kept in the registry, with the members the options dialog shows
    /// </summary>
    public class GeneralSettings : INotifyPropertyChanged
    {
        public ProjectsDirTypeEnum ProjectsDirType { get; set; }
        public string ProjectsDir { get; set; }
        public PlatformEnum Platform { get; set; }
        public int ProcessesCount { get; set; }
        public int ThreadsCount { get; set; }
        public int Turbo { get; set; }
        public AtenaTypeEnum AtenaExecutable { get; set; }
        public ProjectTypeEnum AtenaProjectType { get; set; }
        /// <summary>
        /// Null until assigned; no collection is created here.
        /// </summary>
        public Dictionary<string, string> AvailableExecutables { get; set; }
        public string SelectedExecutable { get; set; }
        public bool IsRelativeProjectsDir { get; set; }
        public string RelativePath { get; set; }

        private string _absolutePath;
        public string AbsolutePath
        {
            get { return _absolutePath; }
            set
            {
                _absolutePath = value;
                // Raised on every assignment, even of the same value, with the name AbsolutePath
                // from CallerMemberName.
                OnPropertyChanged();
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
