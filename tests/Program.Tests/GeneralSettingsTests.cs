/*
 * Checks that GeneralSettings load defaults when the user's registry key is missing, are saved to
 * that key and read back. It also checks that executables are discovered from the DLLPathV5 value
 * of the ATENA v5 key under HKLM. RegisterAtena writes that key and is also used by AtenaRunTests.
 * Because of the shared "JALRIBEX" collection, tests touching these keys never run in parallel.
 */
using System;
using System.IO;
using GartaLia.CommonModels;
using GartaLia.Enums;
using GartaLia.Impl;
using GartaLia.Utils;
using Microsoft.Win32;
using Xunit;

namespace Program.Tests
{
    [Collection("JALRIBEX")]
    public class GeneralSettingsTests
    {
        private const string JalribexKey = "SOFTWARE\\ObvatroConsulting\\JALRIBEX Studio";

        /// <summary>Registers a folder holding an ATENA console as the ATENA install does (DLLPathV5).</summary>
        internal static string RegisterAtena(string exeSource = null)
        {
            // Each call makes a new folder and overwrites DLLPathV5, so the latest call decides
            // which install every later test sees.
            string dir = Path.Combine(Path.GetTempPath(), "atena-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string exe = Path.Combine(dir, "AtenaConsole64.exe");
            // Without a source an empty file is written; as the test below shows, that is enough
            // for the console to be listed.
            if (exeSource != null) File.Copy(exeSource, exe); else File.WriteAllText(exe, "");
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ObvatroConsulting\ATENA v5"))
                key.SetValue("DLLPathV5", dir);
            return exe;
        }

        [Fact]
        public void SettingsGetDefaultsFirstAndAreSavedToTheRegistry()
        {
            RegisterAtena();
            // The false argument keeps the delete from throwing when the key is absent, so loading
            // starts from defaults either way.
            Registry.CurrentUser.DeleteSubKeyTree(JalribexKey, false);

            GeneralSettings settings = GeneralSettingsBusinessLogic.LoadGeneralSettings();
            Assert.Equal(ProjectsDirTypeEnum.PathRelative, settings.ProjectsDirType);
            Assert.Equal(4, settings.ProcessesCount);
            Assert.Equal(AtenaTypeEnum.AtenaStudio, settings.AtenaExecutable);
            Assert.True(settings.IsRelativeProjectsDir);
            // The default projects path is relative, and it resolves to the current directory.
            Assert.Equal(Directory.GetCurrentDirectory(), settings.AbsolutePath);
            // Loading defaults also writes Platform = x64 under the user key.
            Assert.Equal("x64", Registry.CurrentUser.OpenSubKey(JalribexKey).GetValue("Platform"));
            Assert.True(settings.AvailableExecutables.ContainsKey("AtenaConsole x64"));

            string projects = Path.Combine(Path.GetTempPath(), "projects-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(projects);
            settings.ProjectsDirType = ProjectsDirTypeEnum.PathAbsolute;
            settings.ProjectsDir = settings.AbsolutePath = projects;
            settings.ThreadsCount = 8;
            settings.AtenaProjectType = ProjectTypeEnum.Creep;
            GeneralSettingsBusinessLogic.SaveGeneralSettingsToRegistry(settings);
            // Saving also updates the static ProjectMetadata.ProjectPath that projects are opened
            // from.
            Assert.Equal(projects, ProjectMetadata.ProjectPath);

            settings = GeneralSettingsBusinessLogic.LoadGeneralSettings();
            Assert.False(settings.IsRelativeProjectsDir);
            Assert.Equal(projects, settings.AbsolutePath);
            // With an absolute projects directory, the relative path reads back empty.
            Assert.Equal(string.Empty, settings.RelativePath);
            Assert.Equal(8, settings.ThreadsCount);
            Assert.Equal(ProjectTypeEnum.Creep, settings.AtenaProjectType);
            Assert.Equal("AtenaStudio x64", settings.SelectedExecutable);

            // an install without its path, or none at all, offers no executable
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ObvatroConsulting\ATENA v5");
            // Recreates the key with no DLLPathV5, the case of an install without its path.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ObvatroConsulting\ATENA v5").Close();
            Assert.Empty(AtenaUtils.GetAvailableExecutables());
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ObvatroConsulting\ATENA v5");
            Assert.Empty(AtenaUtils.GetAvailableExecutables());
        }
    }
}
