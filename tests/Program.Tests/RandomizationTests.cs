/*
 * Runs the randomization cycle on the imported beam project. Selected variables are sorted and
 * loaded into the FREET file, sampled, and written out as numbered sample .inp, .src and .ccp
 * files plus a variation XML. Random fields are matched to integration-point coordinates, and
 * monitor absolute maxima are loaded back as results. Calls follow a fixed order: load the .fre
 * file, load the variables or results, then execute to get the simulation count. Helpers for
 * parsing .out coordinates and adding a random-field material block to an .inp are covered too.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using GartaLia.CommonModels;
using GartaLia.Enums;
using GartaLia.Impl;
using GartaLia.Utils;
using Xunit;

namespace Program.Tests
{
    /// <summary>Randomize and statistic evaluation, on the FREET stand-in.</summary>
    [Collection("JALRIBEX")]
    public class RandomizationTests
    {
        [Fact]
        public void RandomizeSamplesVariablesAndWritesSampleFiles()
        {
            var project = ProjectTestHelper.ImportedProject();
            var freetPath = Path.Combine(project.AbsoluteProjectPath, "task.fre");
            RandomizationBusinessLogic.LoadFileToFreet(freetPath);
            // Deselecting Steel's F leaves three sampled variables: Concrete E and MU, and Steel
            // E.
            project.ProjectVariables[1].DataItems[1].IsSelected = false;
            var selected = RandomizationBusinessLogic.SortVariablesAndLoadToFreet(VariablesBusinessLogic.LoadProjectVariables(project), project.IpCoordinates);
            int count = RandomizationBusinessLogic.ExecuteFreetAndReturnSimulationCount(freetPath);
            Assert.True(count > 1);
            // Executing keeps a _bkp.fre backup next to the FREET file.
            Assert.True(File.Exists(freetPath.Replace(".fre", "_bkp.fre")));

            var values = RandomizationBusinessLogic.GetRandomizedValues(selected, count);
            Assert.Equal(3, values.Count);
            var concreteE = values.First().Value;
            // No variable is of the Field type here, so no random fields are produced.
            Assert.Empty(RandomizationBusinessLogic.GetRandomizedFields(selected, count, project.IpCoordinates));

            // in a decimal-comma culture the .src values are still read, and the samples written, with a decimal point
            var culture = Thread.CurrentThread.CurrentCulture;
            // A decimal-comma culture checks that reading .src values and writing samples does not
            // depend on the current culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("cs-CZ");
            try { ProjectFilesBusinessLogic.GenerateRandomizedSampleFiles(project, values, new Dictionary<DirectoryItem, List<List<double>>>(), count); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
            XmlUtils.WriteVariationXML(project, values, count);
            var sample = File.ReadAllLines(Path.Combine(project.AbsoluteProjectPath, "task001", "task001.inp"));
            Assert.Contains("  E /*#E*/ " + concreteE[0].ToString("e"), sample);
            Assert.Contains("  MU /*#MU*/ " + values.ElementAt(1).Value[0].ToString("e"), sample);
            // Sample files are numbered with three digits, so the last one is task plus count
            // formatted as 000.
            Assert.True(File.Exists(Path.Combine(project.AbsoluteProjectPath, "task" + count.ToString("000") + ".src")));
            Assert.True(project.ValidateRandomizedInputExists());
            Assert.Contains("mat_Steel_E_v" + count, File.ReadAllText(Path.Combine(project.AbsoluteProjectPath, "task_variation_model.atnxml")));
            // Deselection only affects sampling; F stays in the project's variables.
            Assert.Equal(new[] { "E", "F" }, project.ProjectVariables[1].DataItems.Select(v => v.Name));
            Assert.Equal(new List<string> { "  FORCE /*#Fx*/ 0.7 /*#Fy*/ -11" },
                new List<string> { "  FORCE /*#Fx*/ 0.5 /*#Fy*/ -10.5" }.ModifyInpValues("/*", "#", "*/", new List<string> { "0.7", "-11" }, null));

            // the count comes from the FREET file saved before
            File.WriteAllText(freetPath, File.ReadAllText(freetPath).Replace("SIMULATIONS " + count, "SIMULATIONS 4"));
            RandomizationBusinessLogic.LoadFileToFreet(freetPath);
            // After the SIMULATIONS line is rewritten and the file reloaded, executing returns 4.
            Assert.Equal(4, RandomizationBusinessLogic.ExecuteFreetAndReturnSimulationCount(freetPath));
        }

        [Fact]
        public void RandomFieldsAreSampledOverIntegrationPointsIntoCcpFiles()
        {
            var project = ProjectTestHelper.ImportedProject();
            ProjectFilesBusinessLogic.OnImportOutFile(ProjectTestHelper.DataFile("beam.out"), project);
            // MU becomes a random field, so it is sampled once per integration point instead of
            // once per simulation.
            project.ProjectVariables[0].DataItems[1].RandomizationType = RandomizationTypeEnum.Field;
            var freetPath = Path.Combine(project.AbsoluteProjectPath, "task.fre");
            var selected = RandomizationBusinessLogic.SortVariablesAndLoadToFreet(VariablesBusinessLogic.LoadProjectVariables(project), project.IpCoordinates);
            int count = RandomizationBusinessLogic.ExecuteFreetAndReturnSimulationCount(freetPath);

            var values = RandomizationBusinessLogic.GetRandomizedValues(selected, count);
            var fields = RandomizationBusinessLogic.GetRandomizedFields(selected, count, project.IpCoordinates);
            Assert.Equal(3, values.Count);
            var mu = fields.Single();
            Assert.Equal("MU", mu.Key.Name);
            Assert.Equal(count, mu.Value.Count);
            // Each simulation holds one value per integration point, and the imported .out gives 3
            // of them.
            Assert.All(mu.Value, sim => Assert.Equal(3, sim.Count));

            ProjectFilesBusinessLogic.GenerateRandomizedSampleFiles(project, values, fields, count);
            var ccp = File.ReadAllLines(Path.Combine(project.AbsoluteProjectPath, "task002", "task002.ccp"));
            Assert.Equal("FILETYPE ATENA_COORDINATES", ccp[0]);
            Assert.EndsWith("Concrete.MU", ccp[4]);
            Assert.Equal(4 + 2 + 3, ccp.Length);
            // The value is right-aligned in 24 characters; this line holds the second simulation's
            // third integration point.
            Assert.EndsWith(mu.Value[1][2].ToString().PadLeft(24, ' '), ccp[8]);
        }

        [Fact]
        public void StatisticEvaluationLoadsEachMonitorsAbsoluteMaximum()
        {
            var project = ProjectTestHelper.ImportedProject();
            var freetPath = Path.Combine(project.AbsoluteProjectPath, "task.fre");
            RandomizationBusinessLogic.SortVariablesAndLoadToFreet(VariablesBusinessLogic.LoadProjectVariables(project), null);
            RandomizationBusinessLogic.ExecuteFreetAndReturnSimulationCount(freetPath);

            MonitorValue first = new MonitorValue { Id = 1, Step = 1, Time = 1 }, second = new MonitorValue { Id = 2, Step = 2, Time = 2 };
            var monitorMap = new Dictionary<KeyValuePair<string, string>, Dictionary<int, Dictionary<MonitorValue, double>>>
            {
                { new KeyValuePair<string, string>("LOAD_2_DISPLACEMENTS", "LOAD"), new Dictionary<int, Dictionary<MonitorValue, double>>
                    {
                        { 1, new Dictionary<MonitorValue, double> { { first, -0.5 }, { second, 0.3 } } },
                        { 2, new Dictionary<MonitorValue, double> { { first, 0.2 }, { second, double.NaN } } },
                    } },
            };
            RandomizationBusinessLogic.LoadFileToFreet(freetPath);
            // Each sample's result is its value of largest magnitude: −0.5 against 0.3 for sample
            // 1, and 0.2 for sample 2, whose NaN is ignored.
            RandomizationBusinessLogic.LoadResultsToFreet(monitorMap);
            RandomizationBusinessLogic.ExecuteFreetAndReturnSimulationCount(freetPath);
            var saved = File.ReadAllLines(freetPath);
            Assert.Contains("RESULT 1 LOAD", saved);
            Assert.Contains("VALUE 1 1 -0.5", saved);
            // The value is written at full double precision, so 0.2 appears as
            // 0.20000000000000001.
            Assert.Contains("VALUE 1 2 0.20000000000000001", saved);
            Assert.Contains("CATEGORY 2 2 0 Steel", saved);
        }

        [Fact]
        public void RandomFieldValuesAreMatchedToTheGroupsElements()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a decimal comma, which checks that the .ccp lines still carry decimal
            // points.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { RandomFieldValuesAreMatchedInCurrentCulture(); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        private static void RandomFieldValuesAreMatchedInCurrentCulture()
        {
            // After the request header and one more line, each row is two integers and two
            // coordinates; the blank line ends the table.
            var coordinates = new List<string> { "Output data for request: REFERENCE_IP_COORDINATES", "x", "   1   1   0.5   1.5", "   2   7   2.5   3.5", "" }.ParseOutFile();
            var field = new List<List<List<double>>> { new List<List<double>> { new List<double> { 11, 12 }, new List<double> { 21, 22 } } };
            // With the extra argument 2, each file gets 6 leading lines and just the row that
            // starts 2 7; without it (checked below) both rows are written.
            var ccps = coordinates.AddToMatched(new List<string> { "C.fc" }, field, 2);
            Assert.Equal(2, ccps.Count);
            Assert.Equal(7, ccps[1].Count);
            Assert.StartsWith("       2        7", ccps[1][6]);
            Assert.EndsWith("21", ccps[1][6]);
            Assert.Contains("         2.5         3.5", ccps[1][6]);
            Assert.Equal(2, coordinates.AddToMatched(new List<string> { "C.fc" }, field).Last().Count - 6);
            // A field whose size does not match the coordinates returns null.
            Assert.Null(coordinates.AddToMatched(new List<string> { "C.fc" }, new List<List<List<double>>> { new List<List<double>> { new List<double> { 1 } } }));
        }

        [Fact]
        public void InpGetsMaterialWithRandomFieldsBlockOnce()
        {
            var lines = File.ReadAllLines(ProjectTestHelper.DataFile("beam.inp")).ToList();
            // Element group 1 is given a new MATERIAL ID 3 block with BASE 1, placed before JOINT
            // COORDINATES; group 2 keeps material 2.
            InpModification.modifyInpFile(lines, new List<int> { 1 });
            int block = lines.IndexOf("MATERIAL ID 3");
            Assert.Equal("  BASE 1", lines[block + 3]);
            Assert.Equal("JOINT COORDINATES", lines[block + 6]);
            Assert.Contains("ELEMENT GROUP 1 MATERIAL 3 ;", lines);
            Assert.Contains("ELEMENT GROUP 2 MATERIAL 2 ;", lines);
            int count = lines.Count;
            InpModification.modifyInpFile(lines, new List<int> { 2 });
            // A second call adds no lines, so the material block is inserted only once.
            Assert.Equal(count, lines.Count);
        }
    }
}
