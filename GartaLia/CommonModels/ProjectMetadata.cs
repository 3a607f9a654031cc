/*
 * Serializable project description: name, directory, comments, base file name, configuration and
 * collected data, with checks against files on disk. ProjectPath is static and shared by all
 * instances; SetAbsoluteProjectPath combines it with Directory, and the Validate methods read
 * AbsoluteProjectPath, so it must be set first and again after ProjectPath or Directory changes.
 * Three Validate methods store their result in a read-only flag; ValidateDeterministicResultsExist
 * only returns it. Equality uses the name and absolute path.
 */
using GartaLia.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GartaLia.CommonModels
{
    /// <summary>
    /// Project data kept in project.meta; the project lives in the directory Directory of the projects directory ProjectPath
    /// </summary>
    [Serializable]
    public class ProjectMetadata
    {
        #region PROPERTIES

        /// <summary>
        /// Changing it affects only later SetAbsoluteProjectPath calls; AbsoluteProjectPath values
        /// already set keep the old base.
        /// </summary>
        public static string ProjectPath { get; set; } = string.Empty;

        public string ProjectName { get; set; }
        public string Directory { get; set; }
        public string Comments { get; set; }
        public string BaseName { get; set; }
        public int IndexLength { get; set; }
        public int LanguageIndex { get; set; }
        public Configuration ProjectConfig { get; set; }
        public string AbsoluteProjectPath { get; private set; }
        public bool IsValidCreateProjectInput { get; set; }

        public List<DirectoryItem> ProjectVariables { get; set; }
        public List<MonitorData> Monitors { get; set; }
        public Dictionary<List<int>, List<double>> IpCoordinates { get; set; }
        public Dictionary<string, PlotPreferences> PlotPreferences { get; set; }

        public KeyValuePair<string, string> SelectedMonitor { get; set; }
        public HistogramTypeEnum SelectedChart { get; set; }
        public double SelectedStepTime { get; set; }

        public bool InpFileExists { get; private set; }
        public bool OutFileLoaded { get; private set; }
        public bool Randomized { get; private set; }

        #endregion


        #region CONSTRUCTORS

        public ProjectMetadata(string projectName, string directory, string comments, Configuration projectConfig, string baseName, int indexLength)
        {
            ProjectName = projectName;
            Directory = directory;
            Comments = comments;
            // A null configuration is replaced, so ProjectConfig is non-null after construction.
            ProjectConfig = projectConfig ?? new Configuration();
            BaseName = baseName;
            IndexLength = indexLength;
            // ProjectVariables, Monitors and IpCoordinates are not created here and stay null
            // until assigned.
            PlotPreferences = new Dictionary<string, PlotPreferences>();
        }

        #endregion


        public void SetAbsoluteProjectPath()
        {
            // Example: ProjectPath Projects and Directory Beam give Projects\Beam; a rooted
            // Directory replaces ProjectPath, and a null Directory makes Path.Combine throw.
            AbsoluteProjectPath = Path.Combine(ProjectPath, Directory);
        }

        public bool ValidateInpFileExists()
        {
            // With AbsoluteProjectPath unset the path is just BaseName.inp, resolved against the
            // process's current directory.
            return InpFileExists = File.Exists(Path.Combine(AbsoluteProjectPath ?? string.Empty, BaseName + ".inp"));
        }

        public bool ValidateIpCoordinatesLoaded()
        {
            // Null or empty coordinates give false; one entry is enough.
            return OutFileLoaded = IpCoordinates != null && 0 < IpCoordinates.Count;
        }

        /// <summary>Randomized when sample inp files were generated</summary>
        public bool ValidateRandomizedInputExists()
        {
            // Short-circuits: the variant search runs only when the project directory exists.
            return Randomized = AbsoluteProjectPath != null && System.IO.Directory.Exists(AbsoluteProjectPath) && Utils.FileUtils.FetchInpVariants(this).Any();
        }

        public bool ValidateDeterministicResultsExist()
        {
            // Checks for monitors.csv only and stores no flag.
            return AbsoluteProjectPath != null && File.Exists(Path.Combine(AbsoluteProjectPath, "monitors.csv"));
        }

        /// <summary>The fields a project list shows</summary>
        public ProjectMetadata CopyDisplayFields()
        {
            // The null configuration makes the copy get a new Configuration; lists, monitors,
            // preferences and flags are not copied. The initializer may set AbsoluteProjectPath
            // because its private setter is reachable inside the class.
            return new ProjectMetadata(ProjectName, Directory, Comments, null, BaseName, IndexLength) { AbsoluteProjectPath = AbsoluteProjectPath };
        }

        public override bool Equals(object obj)
        {
            // Before SetAbsoluteProjectPath both paths are null and compare equal, so the name
            // alone decides.
            return obj is ProjectMetadata other && ProjectName == other.ProjectName && AbsoluteProjectPath == other.AbsoluteProjectPath;
        }

        public override int GetHashCode()
        {
            // Null names or paths hash as empty strings, so objects equal under Equals get the
            // same hash.
            return (ProjectName ?? string.Empty).GetHashCode() ^ (AbsoluteProjectPath ?? string.Empty).GetHashCode();
        }
    }
}
