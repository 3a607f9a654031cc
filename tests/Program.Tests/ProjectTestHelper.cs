using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GartaLia.CommonModels;
using GartaLia.Impl;
using GartaLia.Utils;
using GartaLia.ViewModels;

namespace Program.Tests
{
    /// <summary>A projects directory of its own and a project created in it as the new project dialog does.</summary>
    internal static class ProjectTestHelper
    {
        public static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
        }

        public static ProjectMetadata NewProject(string name = "Beam")
        {
            // The path is process-wide. The tests that use it share one collection, which xUnit
            // runs one test at a time.
            ProjectMetadata.ProjectPath = Path.Combine(Path.GetTempPath(), "projects-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ProjectMetadata.ProjectPath);
            var project = new ProjectMetadata(name, name.ToLower(), "comment", null, "task", 3);
            string error = null;
            // On failure the reason comes back through error.
            if (!ProjectFilesBusinessLogic.InitializeProjectDirectory(project, ref error))
                throw new InvalidOperationException(error);
            Settle();
            return project;
        }

        /// <summary>The project list read as the program reads it, once the background reading that follows each save
        /// (FileUtils.AsyncCacheProjectList, which also sets ProjectsViewModel.CachedProjects) settled</summary>
        public static List<ProjectMetadata> LoadProjects(int expectedCount)
        {
            List<ProjectMetadata> projects = null;
            // At most 20 reads of 300 ms each, about 6 seconds. If the count never matches, the
            // last read is returned anyway, so callers still check the count.
            for (int i = 0; i < 20 && (projects == null || projects.Count != expectedCount); i++)
            {
                Settle();
                projects = FileUtils.LoadAndParseAllProjectFiles();
            }
            return projects;
        }

        public static ProjectMetadata ImportedProject()
        {
            var project = NewProject();
            ProjectFilesBusinessLogic.OnImportInpFile(DataFile("beam.inp"), project);
            Settle();
            return project;
        }

        /// <summary>Each save re-reads the project list in the background (FileUtils.AsyncCacheProjectList):
        /// it settles before the next step, as a user would wait.</summary>
        public static void Settle()
        {
            // A fixed wait, not a signal: the background reading is expected to finish within it.
            Thread.Sleep(300);
        }
    }
}
