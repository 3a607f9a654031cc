using System;
using System.IO;
using GartaLia.CommonModels;
using GartaLia.Impl;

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
            ProjectMetadata.ProjectPath = Path.Combine(Path.GetTempPath(), "projects-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ProjectMetadata.ProjectPath);
            var project = new ProjectMetadata(name, name.ToLower(), "comment", null, "task", 3);
            string error = null;
            if (!ProjectFilesBusinessLogic.InitializeProjectDirectory(project, ref error))
                throw new InvalidOperationException(error);
            return project;
        }

        public static ProjectMetadata ImportedProject()
        {
            var project = NewProject();
            ProjectFilesBusinessLogic.OnImportInpFile(DataFile("beam.inp"), project);
            return project;
        }
    }
}
