/*
 * Drives the IronPython scripts through PythonUtils, as MainWindow calls them, to compute cross
 * sections at a time, check samples against a deterministic result, and build a variation
 * template. Both monitor sets come from the monitors.csv test data. The deterministic set is
 * written to a temp GPSML mxml file; the sample set has 1 added to the first component of every
 * value. Both go into one JSON of outputs, keyed 0 and 1. The constructor changes the process-wide
 * current directory, which is why the class shares the "JALRIBEX" collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GartaLia.CommonModels;
using GartaLia.Impl;
using GartaLia.Utils;
using IronPython.Runtime;
using Xunit;

namespace Program.Tests
{
    /// <summary>Cross sections and candidates on the project's IronPython scripts, as MainWindow calls them.</summary>
    [Collection("JALRIBEX")]
    public class CrossSectionTests
    {
        public CrossSectionTests()
        {
            // the scripts are found from the program's folder, where the program starts
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }

        [Fact]
        public void CrossSectionOfSamplesAndMeasurementAtATime()
        {
            // Each id is split on '_': the first part gives the Name and the third the Value, so
            // "LOAD_2_DISPLACEMENTS" becomes LOAD with DISPLACEMENTS.
            var monitors = new[] { "LOAD_2_DISPLACEMENTS", "REACTION_1_REACTIONS", "MID_3_DISPLACEMENTS" }
                .Select(id => new MonitorData { Id = id, Name = id.Split('_')[0], Value = id.Split('_')[2] }).ToList();
            var deterministic = MonitorsBusinessLogic.ExtractMonitorData(ProjectTestHelper.DataFile("monitors.csv"), monitors);
            var mxml = Path.GetTempFileName();
            XmlMonitorUtils.WriteXML(XmlMonitorUtils.MonitorDataToMonitoringPoints(deterministic), mxml, XmlMonitorUtils.GetGPSMLMap());
            var sample = MonitorsBusinessLogic.ExtractMonitorData(ProjectTestHelper.DataFile("monitors.csv"), monitors);
            // Shifts only index 0 of each value, by +1. This is what makes sample 1 differ by
            // exactly 1 below.
            sample.ForEach(m => m.Values.Values.ToList().ForEach(v => v[0] += 1));
            var outputs = MonitorsBusinessLogic.ToJson(new Dictionary<int, List<MonitorData>> { { 0, deterministic }, { 1, sample } });

            PythonTuple md = PythonUtils.GetMonitorDefinitions(mxml);
            var sections = (PythonDictionary)md[2];
            // Sections are keyed by monitor Value. LOAD and MID share DISPLACEMENTS, so there are
            // only two keys.
            Assert.Equal(new[] { "DISPLACEMENTS", "REACTIONS" }, sections.Keys.Cast<string>().OrderBy(k => k));
            // TIME comes back as a string and is parsed before the distinct times are compared.
            var times = ((PythonList)md[0]).Cast<dynamic>().Select(p => p.TIME).Distinct().Select(t => double.Parse((string)t)).OrderBy(x => x).ToList();
            Assert.Equal(new List<double> { 0.1, 0.2, 0.3 }, times);

            PythonList section = PythonUtils.GetCrossSectionAtTime(sections["DISPLACEMENTS"], 0.2, outputs, md[0]);
            var series = section.Cast<PythonDictionary>().ToDictionary(s => (string)s["name"], s => ((PythonList)s["data"]).Cast<PythonList>().Select(xy => Tuple.Create(Convert.ToDouble(xy[0]), (double)xy[1])).ToList());
            // One series per output key, plus one named monitors.csv that carries the same points
            // as unshifted sample 0.
            Assert.Equal(new[] { "0", "1", "monitors.csv" }, series.Keys);
            Assert.Equal(new[] { Tuple.Create(0.0, -0.3), Tuple.Create(1.0, -0.15) }, series["monitors.csv"]);
            Assert.Equal(series["monitors.csv"], series["0"]);
            // At x = 1 the deterministic value is -0.15, and the +1 shift gives 0.85 for sample 1.
            Assert.Equal(0.85, series["1"][1].Item2, 12);
            // A time not present in the monitor definitions yields null rather than an empty
            // section.
            Assert.Null(PythonUtils.GetCrossSectionAtTime(sections["DISPLACEMENTS"], 7.0, outputs, md[0]));

            var graph = new DiagramDataModel();
            var wpf = Record.Exception(() => GraphBusinessLogic.GenerateCrossSectionView(section, graph));
            // the series themselves need WPF (point geometry): under Mono the build checks them, here the axes are computed first
            Assert.True(wpf == null || wpf is FileNotFoundException || wpf is TypeLoadException, wpf?.ToString());
            // Whatever happens to the series, the computed axes must span every point: x from 0 to
            // 1 and y from -0.3 to 0.85.
            Assert.True(graph.MinX <= 0 && graph.MaxX >= 1 && graph.MinY <= -0.3 && graph.MaxY >= 0.85);

            PythonDictionary errors = PythonUtils.CheckSamples(mxml, outputs);
            Assert.Equal(0.0, (double)errors["0"]);
            // The unchanged sample scores 0, and the sample shifted by 1 scores 1.
            Assert.Equal(1.0, (double)errors["1"], 12);
        }

        [Fact]
        public void VariationTemplateMarksMaterialParametersAsProjectVariables()
        {
            var outDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string template = PythonUtils.InpToProjectVariables(ProjectTestHelper.DataFile("plain.inp"), outDir);
            var lines = FileUtils.FileToStringList(template);
            Assert.Contains("  E /*#E*/ 3.0e4", lines);
            var variables = lines.InpToSrc("/*", "#", "*/").SrcToVariableModel("#");
            Assert.Equal(new[] { "Concrete", "Material 2" }, variables.Select(v => v.Name));
            Assert.Equal(new[] { "E", "MU" }, variables[0].DataItems.Select(v => v.Name));
            // Variables are grouped by material, in file order. The second material's single
            // parameter keeps its value, 2e5.
            Assert.Equal(2e5, variables[1].DataItems.Single().Value);
        }
    }
}
