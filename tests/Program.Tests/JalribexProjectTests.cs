/*
 * Runs the project workflow against real files in a fresh temporary projects directory. It covers
 * validating and initializing a project directory; listing, cloning, saving and deleting projects;
 * importing .inp and .out files into variables, monitors and integration-point coordinates; and
 * removing sampled variants and their result folders. Each test builds its own project through
 * ProjectTestHelper, which points the static ProjectMetadata.ProjectPath at a new directory and
 * sleeps after saves so the background re-read of the project list can finish. Static state is
 * shared, so the class sits in the "JALRIBEX" collection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GartaLia.CommonModels;
using GartaLia.Enums;
using GartaLia.Impl;
using GartaLia.Utils;
using GartaLia.ViewModels;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// xUnit runs tests of one collection one after another; MonitorResultsTests and
    /// RandomizationTests join it because they too reset the static ProjectMetadata.ProjectPath
    /// through ProjectTestHelper.
    /// </summary>
    [Collection("JALRIBEX")]
    public class JalribexProjectTests
    {
        [Fact]
        public void LicenceLoginIsRefusedWithRetryMessage()
        {
            string message = null;
            // Login reports the outcome through its return value and puts the text for the user
            // into the ref argument; here it is expected to fail and to offer a retry.
            Assert.False(HaspLogin.Login(ref message));
            Assert.Equal("JALRIBEX - HASP - required key not found. Retry?", message);
        }

        [Fact]
        public void NewProjectIsValidatedAndItsDirectoryInitialized()
        {
            var project = ProjectTestHelper.NewProject();
            string error = null;
            // Each tuple breaks one field and pairs it with the message expected in error; a name
            // of only a space counts as no name, and the last case reuses "beam", the directory
            // NewProject("Beam") created from the lowercased name.
            var invalid = new[]
            {
                (new ProjectMetadata(" ", "d", null, null, "task", 3), "No name entered"),
                (new ProjectMetadata("n", null, null, null, "task", 3), "No directory entered"),
                (new ProjectMetadata("n", "d", null, null, "", 3), "No base name entered"),
                (new ProjectMetadata("n", "d", null, null, "task", -1), "Invalid index length"),
                (new ProjectMetadata("Other", "beam", null, null, "task", 3), "Selected directory already exists"),
            };
            foreach (var (metadata, expected) in invalid)
            {
                // error is reused across cases, so the Equal check after each call also shows that
                // every failing call overwrites it.
                Assert.False(ProjectFilesBusinessLogic.InitializeProjectDirectory(metadata, ref error));
                Assert.Equal(expected, error);
            }
            Assert.True(project.IsValidCreateProjectInput);
            // Initialization is expected to write all four files into the project directory; the
            // file name is passed as the assertion message to show which one is absent.
            foreach (var file in new[] { "init.txt", "project.log", "project.prj", "project.meta" })
                Assert.True(File.Exists(Path.Combine(project.AbsoluteProjectPath, file)), file);
            Assert.Contains("znacka1A = #", File.ReadAllLines(Path.Combine(project.AbsoluteProjectPath, "init.txt")));
        }

        [Fact]
        public void ProjectsAreListedOpenedSavedAndDeleted()
        {
            var project = ProjectTestHelper.NewProject();
            // LoadProjects(1) re-reads the project files from disk, retrying until exactly one
            // project is found.
            var cached = ProjectTestHelper.LoadProjects(1);
            ProjectsViewModel.CachedProjects = cached;
            var projects = new ProjectsViewModel("Open");
            // The cache is assigned on both sides of construction so that reads after the
            // constructor see this same list.
            ProjectsViewModel.CachedProjects = cached;
            Assert.Single(projects.Projects);
            projects.SelectedProject = projects.Projects[0];
            // DeepClone gives an equal project that is not the cached instance, so editing it
            // leaves the cache as it was until the project is saved and re-read.
            var opened = FileUtils.DeepClone(projects.FindSelectedProject());
            Assert.Equal(project, opened);
            Assert.NotSame(cached[0], opened);

            opened.Comments = "saved";
            FileUtils.DumpProjectDataToFile(opened, false);
            // The comment read back from disk proves the save reached the project file, not just
            // the object in memory.
            Assert.Equal("saved", ProjectTestHelper.LoadProjects(1).Single().Comments);

            FileUtils.DeleteProject(opened.AbsoluteProjectPath);
            // Waiting for a count of 0 lets the background re-read after the deletion finish
            // before the list is checked.
            Assert.Empty(ProjectTestHelper.LoadProjects(0));
        }

        [Fact]
        public void ImportInpWritesSourceVariablesMonitorsAndProjectXml()
        {
            var project = ProjectTestHelper.NewProject();
            // Stale sample files, a sample folder and a .fre file are planted so the import can be
            // shown to remove them (checked at the end).
            File.WriteAllText(Path.Combine(project.AbsoluteProjectPath, "task1.inp"), "old");
            Directory.CreateDirectory(Path.Combine(project.AbsoluteProjectPath, "task1"));
            File.WriteAllText(Path.Combine(project.AbsoluteProjectPath, "task.fre"), "old");

            ProjectFilesBusinessLogic.OnImportInpFile(ProjectTestHelper.DataFile("beam.inp"), project);

            var src = File.ReadAllLines(Path.Combine(project.AbsoluteProjectPath, "task.src"));
            // Category lines are a quoted "#Name" and value lines a quoted name followed by a
            // value; the import writes them in file order.
            Assert.Equal(new[] { "\"#Concrete\"", "\"E\"   3.0e4", "\"MU\"   0.2", "\"#Steel\"", "\"E\"   2.0e5", "\"F\"   -10.0" }, src);
            Assert.Equal(new[] { "Concrete", "Steel" }, project.ProjectVariables.Select(v => v.Name));
            Assert.Equal(new[] { "E", "MU" }, project.ProjectVariables[0].DataItems.Select(v => v.Name));
            Assert.Equal(-10.0, project.ProjectVariables[1].DataItems[1].Value);
            // SrcLineNo is the zero-based index of the "F" line in the .src array above (index 5),
            // so a value can be written back to its line.
            Assert.Equal(5, project.ProjectVariables[1].DataItems[1].SrcLineNo);
            Assert.Equal(new[] { "LOAD", "REACTION" }, project.Monitors.Select(m => m.Name));
            Assert.Equal("2", project.Monitors[0].Node);
            // Each monitor's name is taken from its quoted output name; in this example
            // LVDT3_3_DISPLACEMENTS yields LVDT3.
            Assert.Equal("LVDT3", new List<string> { "output name \"LVDT3_3_DISPLACEMENTS\" data list \"DISPLACEMENTS\" node at 3 ;" }.InpLinesToMonitorModels().Single().Name);
            // Here "output name" and the quoted name are on separate lines, and the parser still
            // finds both monitors.
            Assert.Equal(new[] { "LOAD", "REACTION" }, new List<string> { "output name", " \"LOAD_2_DISPLACEMENTS\" data list \"DISPLACEMENTS\" node at 2 ;",
                "output name", " \"REACTION_1_REACTIONS\" data list \"REACTIONS\" node at 1 ;" }.InpLinesToMonitorModels().Select(m => m.Name));
            // Besides .src, the import writes a .cco file with a COUNT line and the project XML
            // (.atnxml) that lists the categories by ID.
            Assert.Contains("COUNT 2", File.ReadAllLines(Path.Combine(project.AbsoluteProjectPath, "task.cco")));
            Assert.Contains("ID=\"Steel\"", File.ReadAllText(Path.Combine(project.AbsoluteProjectPath, "task.atnxml")));
            Assert.False(File.Exists(Path.Combine(project.AbsoluteProjectPath, "task1.inp")));
            Assert.False(Directory.Exists(Path.Combine(project.AbsoluteProjectPath, "task1")));
            Assert.False(File.Exists(Path.Combine(project.AbsoluteProjectPath, "task.fre")));
            Assert.True(project.ValidateInpFileExists());
        }

        [Fact]
        public void NestedCategoriesFollowTheirMarks()
        {
            // One "#" starts a top-level category and "##" a child of the previous top-level one;
            // each value line belongs to the latest category, and "1e3" is read as 1000.
            var tree = new List<string> { "\"#Materials\"", "\"##Concrete\"", "\"fc\"   30", "\"#Loads\"", "\"F\"   1e3" }.SrcToVariableModel("#");
            Assert.Equal(new[] { "Materials", "Loads" }, tree.Select(i => i.Name));
            Assert.Equal("Concrete", tree[0].DirectoryItems.Single().Name);
            Assert.Equal("fc", tree[0].DirectoryItems[0].DataItems.Single().Name);
            Assert.Equal(1000.0, tree[1].DataItems.Single().Value);
        }

        [Fact]
        public void ImportOutLoadsIntegrationPointCoordinates()
        {
            var project = ProjectTestHelper.ImportedProject();
            ProjectFilesBusinessLogic.OnImportOutFile(ProjectTestHelper.DataFile("beam.out"), project);
            // Importing the .out file fills IpCoordinates; the last entry maps the key pair {2, 3}
            // to the coordinates {0.625, 0.75}.
            Assert.True(project.ValidateIpCoordinatesLoaded());
            Assert.Equal(3, project.IpCoordinates.Count);
            var last = project.IpCoordinates.Last();
            Assert.Equal(new[] { 2, 3 }, last.Key);
            Assert.Equal(new[] { 0.625, 0.75 }, last.Value);
        }

        [Fact]
        public void SelectorWorksOnACopyOfTheVariables()
        {
            var project = ProjectTestHelper.ImportedProject();
            var selector = new SelectorViewModel(VariablesBusinessLogic.LoadProjectVariables(project));
            // Deselecting a category in the selector must not touch the project's own list, which
            // shows that the selector holds copies.
            selector.DirItems[1].IsSelected = false;
            Assert.True(project.ProjectVariables[1].IsSelected);
            project.ProjectVariables = selector.DirItems.ToList();
            // Once the selector's list is written back, FlattenTree leaves out the deselected
            // Steel category and only Concrete remains.
            Assert.Equal(new[] { "Concrete" }, RandomizationBusinessLogic.FlattenTree(VariablesBusinessLogic.LoadProjectVariables(project)).Select(i => i.Name));

            project.ProjectVariables = null;
            // With ProjectVariables null, LoadProjectVariables builds the variables again from the
            // project files and returns both categories.
            Assert.Equal(2, VariablesBusinessLogic.LoadProjectVariables(project).Count);
        }

        [Fact]
        public void VariantsAndResultsAreDeleted()
        {
            var project = ProjectTestHelper.ImportedProject();
            Assert.False(project.ValidateRandomizedInputExists());
            // Two numbered sample inputs, each with a result folder, are created the way
            // randomization names them (task001, task002).
            foreach (var sample in new[] { "task001", "task002" })
            {
                File.WriteAllText(Path.Combine(project.AbsoluteProjectPath, sample + ".inp"), "");
                Directory.CreateDirectory(Path.Combine(project.AbsoluteProjectPath, sample));
            }
            File.WriteAllText(Path.Combine(project.AbsoluteProjectPath, "task001", "monitors.csv"), "");
            Assert.True(project.ValidateRandomizedInputExists());
            // MapInpVariants keys the variants by the number in their file names, here 1 and 2.
            Assert.Equal(new[] { 1, 2 }, FileUtils.MapInpVariants(project).Keys.OrderBy(k => k));

            Assert.True(FileUtils.ClearResultFiles(project.AbsoluteProjectPath));
            // The first call removes monitors.csv and returns true; the second finds nothing to
            // remove and returns false.
            Assert.False(FileUtils.ClearResultFiles(project.AbsoluteProjectPath));

            // Sample .inp files go first, then DeleteResultFolders removes the folders; the base
            // task.inp must survive both steps.
            FileUtils.FetchInpVariants(project).ToList().ForEach(File.Delete);
            Assert.True(FileUtils.DeleteResultFolders(project));
            Assert.False(project.ValidateRandomizedInputExists());
            Assert.True(File.Exists(Path.Combine(project.AbsoluteProjectPath, "task.inp")));
        }
    }
}
