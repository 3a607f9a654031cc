/*
 * Reads monitor results from Data/monitors.csv for two samples, the second with doubled values. It
 * turns them into histogram values, plot preferences and load–displacement diagram axes, and
 * writes them as XML, CSV and JSON. It also imports measured load–displacement data from text and
 * xlsx, and validates and applies time conversion tables. MapMonitorData's nested map from monitor
 * key to sample to value is the common input of the graph methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GartaLia.CommonModels;
using GartaLia.Enums;
using GartaLia.Impl;
using GartaLia.OptimizationTools;
using GartaLia.Utils;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using Xunit;

namespace Program.Tests
{
    /// <summary>Monitor results: histogram data, MLD, CSV and XML outputs, conversions.</summary>
    [Collection("JALRIBEX")]
    public class MonitorResultsTests
    {
        /// <summary>
        /// Map keys pair the monitor's output id with its display label; for REACTION the label
        /// picks the R_y value component.
        /// </summary>
        private static readonly KeyValuePair<string, string> Load = new KeyValuePair<string, string>("LOAD_2_DISPLACEMENTS", "LOAD");
        private static readonly KeyValuePair<string, string> ReactionY = new KeyValuePair<string, string>("REACTION_1_REACTIONS", "REACTION (R_y)");

        private static List<MonitorData> Monitors()
        {
            // Definitions of the two monitors whose columns ExtractMonitorData picks out of the
            // CSV.
            return new List<MonitorData> { new MonitorData { Id = Load.Key, Name = "LOAD" }, new MonitorData { Id = ReactionY.Key, Name = "REACTION" } };
        }

        /// <summary>Sample 1 as in Data/monitors.csv, sample 2 with doubled values</summary>
        private static Dictionary<int, List<MonitorData>> Samples()
        {
            var doubled = Path.GetTempFileName();
            // Rows starting with 1;, 2; or 3; keep their first three fields and get every later
            // numeric field doubled; text fields and other lines are copied unchanged.
            File.WriteAllLines(doubled, File.ReadAllLines(ProjectTestHelper.DataFile("monitors.csv"))
                .Select(l => l.StartsWith("1;") || l.StartsWith("2;") || l.StartsWith("3;") ? string.Join(";", l.Split(';').Select((v, i) => i < 3 ? v : (double.TryParse(v, out var d) ? (2 * d).ToString() : v))) : l));
            return new Dictionary<int, List<MonitorData>>
            {
                { 1, MonitorsBusinessLogic.ExtractMonitorData(ProjectTestHelper.DataFile("monitors.csv"), Monitors()) },
                { 2, MonitorsBusinessLogic.ExtractMonitorData(doubled, Monitors()) },
            };
        }

        [Fact]
        public void HistogramValuesComeFromEachSamplesMonitor()
        {
            var sample = Samples()[1];
            Assert.Equal(new[] { "R_x", "R_y" }, sample[1].ValueLabels);
            Assert.Equal("m", sample[0].Unit);
            // The last LOAD value in the data file is NaN, which several histogram cases below
            // depend on.
            Assert.True(double.IsNaN(sample[0].Values.Last().Value[0]));

            var map = GraphBusinessLogic.MapMonitorData(Samples());
            // Two monitors give three map entries, because REACTION carries two value labels (R_x
            // and R_y).
            Assert.Equal(3, map.Count);
            Assert.Equal(new List<double> { 1, 2, 3 }, GraphBusinessLogic.StepTimeList(map[Load], HistogramTypeEnum.Step).Value);
            Assert.Equal(new List<double> { 0.1, 0.2, 0.3 }, GraphBusinessLogic.StepTimeList(map[Load], HistogramTypeEnum.Time).Value);
            // StepTimeList returns a flag with the step or time list; for AbsMax the flag is
            // false.
            Assert.False(GraphBusinessLogic.StepTimeList(map[Load], HistogramTypeEnum.AbsMax).Key);

            // AbsMax keeps the sign of the value with the largest magnitude: −0.5 beats −0.3, and
            // doubled it gives −1.0.
            Assert.Equal(new Dictionary<int, double> { { 1, -0.5 }, { 2, -1.0 } }, GraphBusinessLogic.GenerateHistogramValues(map[Load], HistogramTypeEnum.AbsMax, 0));
            Assert.Equal(new Dictionary<int, double> { { 1, 30 }, { 2, 60 } }, GraphBusinessLogic.GenerateHistogramValues(map[ReactionY], HistogramTypeEnum.AbsMax, 0));
            Assert.Equal(new Dictionary<int, double> { { 1, -0.3 }, { 2, -0.6 } }, GraphBusinessLogic.GenerateHistogramValues(map[Load], HistogramTypeEnum.Max, 0));
            Assert.Equal(new Dictionary<int, double> { { 1, 10 }, { 2, 20 } }, GraphBusinessLogic.GenerateHistogramValues(map[ReactionY], HistogramTypeEnum.Min, 0));
            Assert.Equal(new Dictionary<int, double> { { 1, 20 }, { 2, 40 } }, GraphBusinessLogic.GenerateHistogramValues(map[ReactionY], HistogramTypeEnum.Step, 2));
            // At time 0.1 the LOAD value is −0.5. At 0.3 only NaN values exist, so the result is
            // empty, whereas step 9 does not exist at all and gives null.
            Assert.Equal(new Dictionary<int, double> { { 1, -0.5 }, { 2, -1.0 } }, GraphBusinessLogic.GenerateHistogramValues(map[Load], HistogramTypeEnum.Time, 0.1));
            Assert.Empty(GraphBusinessLogic.GenerateHistogramValues(map[Load], HistogramTypeEnum.Time, 0.3));
            Assert.Null(GraphBusinessLogic.GenerateHistogramValues(map[Load], HistogramTypeEnum.Step, 9));
        }

        [Fact]
        public void HistogramIsPlottedWithinItsPreferences()
        {
            var values = new Dictionary<int, double> { { 1, 1.0 }, { 2, 2.0 }, { 3, 3.0 }, { 4, 10.0 } };
            var graph = new HistogramDataModel();
            var project = new ProjectMetadata("p", "p", null, null, "task", 3) { SelectedMonitor = Load, SelectedChart = HistogramTypeEnum.Max };
            string id = GraphBusinessLogic.LoadPlotPreferences(graph, project);
            // Samples 1–4 have values; sample 5 is in the range without one and goes into
            // NotRunSeries.
            GraphBusinessLogic.PopulateHistogram(values, graph, Enumerable.Range(1, 5));
            // Auto-computed preferences are stored in project.PlotPreferences under the id from
            // LoadPlotPreferences, as the last check of this block shows.
            GraphBusinessLogic.SetPlotPreferencesIfNotSet(graph, project, id);
            Assert.True(graph.ShowHistogram);
            Assert.True(graph.Preferences.Min < 1.0 && graph.Preferences.Max > 10.0);
            Assert.Equal(4, graph.HistogramSeries.Count);
            Assert.Equal(5.0, graph.NotRunSeries.Single().Weight);
            Assert.Equal(11, graph.XLabels.Length);
            Assert.Equal(graph.Preferences.Max, project.PlotPreferences[id].Max);

            var previous = new PlotPreferences(graph.Preferences);
            graph.Preferences.Auto = false;
            graph.Preferences.Min = 0;
            graph.Preferences.Max = 5;
            graph.Preferences.Resolution = 5;
            Assert.True(GraphBusinessLogic.ReplotHistogram(values, graph, previous));
            // With a manual range of 0..5 and resolution 5, the bins have width 1; the values 1, 2
            // and 3 land in the bins centred at 0.5, 1.5 and 2.5, so a bin takes its upper edge,
            // and 10 is outside the range.
            Assert.Equal(new[] { 0.5, 1.5, 2.5 }, graph.HistogramSeries.Select(p => p.X));
            // Replotting with preferences equal to the current ones returns false.
            Assert.False(GraphBusinessLogic.ReplotHistogram(values, graph, new PlotPreferences(graph.Preferences)));

            // A sample listed as queued moves from the not-run series to the queued series.
            GraphBusinessLogic.RefreshNotRunSeries(graph, new HashSet<int> { 5 });
            Assert.Empty(graph.NotRunSeries);
            Assert.Equal(5.0, graph.QueuedSeries.Single().Weight);

            GraphBusinessLogic.LoadPlotPreferences(graph = new HistogramDataModel(), project);
            // The stored preferences still hold the auto-computed maximum, so the manual 0..5
            // changes on the graph were not written back to the project.
            Assert.Equal(previous.Max, graph.Preferences.Max);
        }

        [Fact]
        public void LoadDisplacementDiagramFlipsAxesWithOnlyNegativeValues()
        {
            var map = GraphBusinessLogic.MapMonitorData(Samples());
            var graph = new DiagramDataModel();
            var wpf = Record.Exception(() => GraphBusinessLogic.GenerateXyGraphView(map, new KeyValuePair<string, string>("Time", "Time"), Load, graph));
            // the series themselves need WPF (brushes): under Mono the build checks them, here the axes are computed first
            Assert.True(wpf == null || wpf is FileNotFoundException || wpf is TypeLoadException, wpf?.ToString());
            // The X axis is time and stays unflipped; every LOAD value on Y is negative, so the Y
            // axis is flipped with a factor of −1.
            Assert.False(graph.FlipAxisX);
            Assert.Equal(1, graph.XFactor);
            Assert.True(graph.FlipAxisY);
            Assert.Equal(-1, graph.YFactor);
            Assert.True(graph.MinX <= 0.1 && graph.MaxX >= 0.2);
            Assert.True(graph.MinY <= -1.0 && graph.MaxY >= -0.3);

            // a sample whose load and reaction are never valid at the same step draws no line
            map[Load][3] = new Dictionary<MonitorValue, double> { { new MonitorValue { Id = 1, Time = 0.1, Step = 1 }, -0.5 } };
            map[ReactionY][3] = new Dictionary<MonitorValue, double> { { new MonitorValue { Id = 2, Time = 0.2, Step = 2 }, 20 } };
            wpf = Record.Exception(() => GraphBusinessLogic.GenerateXyGraphView(map, Load, ReactionY, graph = new DiagramDataModel()));
            Assert.True(wpf == null || wpf is FileNotFoundException || wpf is TypeLoadException, wpf?.ToString());
            // With LOAD on X, sample 3 adds no line, and the remaining load values are all
            // negative, so the X axis is flipped.
            Assert.True(graph.FlipAxisX);
        }

        [Fact]
        public void MonitorsAreWrittenAsCsvXmlAndJson()
        {
            var sample = Samples()[1];
            var xml = Path.GetTempFileName();
            XmlMonitorUtils.WriteXML(XmlMonitorUtils.MonitorDataToMonitoringPoints(sample), xml, null);
            MonitoringPoints points;
            // A read handle stays open while ParseMappedXml reads the file.
            using (File.OpenRead(xml))
                points = XmlMonitorUtils.ParseMappedXml(xml);
            Assert.Equal("R_y", points.MonitoringPoint[1].ValueLabel2);
            // V2 of the last monitored value is the second (R_y) component, 30.
            Assert.Equal(30.0, points.MonitoredValue.Last().V2.V);

            var csv = Path.GetTempFileName();
            MonitorsBusinessLogic.MonitorsListToCsv(sample, new[] { 0.1, 0.3 }, csv);
            // Each monitor gets value, min and max columns, and a missing value is written as NaN.
            // Only the requested times 0.1 and 0.3 become rows.
            Assert.Equal(new[] { "time;LOAD;min;max;REACTION;min;max", "0.1;-0.5;NaN;NaN;1;NaN;NaN", "0.3;NaN;NaN;NaN;3;NaN;NaN" }, File.ReadAllLines(csv));
            sample[0].Values.Add(new MonitorValue { Id = 4, Time = 0.1, Step = 4 }, new List<double> { 1 });
            // A second value at time 0.1 makes the row for that time ambiguous, and the CSV writer
            // throws.
            Assert.Equal("Time not unique", Assert.Throws<Exception>(() => MonitorsBusinessLogic.MonitorsListToCsv(sample, new[] { 0.1 }, csv)).Message);

            var json = JObject.Parse(MonitorsBusinessLogic.ToJson(Samples()));
            Assert.Equal(new[] { 0.1, 0.2, 0.3 }, json["2"]["1"]["data"]["1"]["values"].Select(v => (double)v));
            // Sample 2's doubled load values appear in the JSON with the NaN value written as 0.
            Assert.Equal(new[] { -1.0, -0.6, 0 }, json["2"]["1"]["data"]["3"]["values"].Select(v => (double)v));
        }

        [Fact]
        public void MeasuredLoadDisplacementIsImportedAndDumpedAsXmlSeries()
        {
            // Each line is parsed as two whitespace-separated numbers; a line that does not parse
            // ("no values") is skipped.
            Assert.Equal(new Dictionary<double, double> { { 0.1, 1.5 }, { 0.2, 3.0 } },
                MonitorsBusinessLogic.ImportLoadDisplacementValues(new List<string> { "0.10  1.50", "no values", "0.20 3.00" }));

            var xlsx = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            using (var package = new ExcelPackage(new FileInfo(xlsx)))
            {
                var sheet = package.Workbook.Worksheets.Add("mld");
                sheet.Cells[1, 1].Value = "displacement";
                sheet.Cells[1, 2].Value = "load";
                sheet.Cells[2, 1].Value = 0.5;
                sheet.Cells[2, 2].Value = 12.0;
                package.Save();
            }
            var output = Path.GetTempFileName();
            // The sheet name becomes the series NAME, and each row below the header becomes an X/Y
            // pair.
            XmlMonitorUtils.DumpXlsxAsXmlDataSeries(xlsx, output);
            var text = File.ReadAllText(output);
            Assert.Contains("NAME=\"mld\"", text);
            Assert.Contains("X=\"0.5\" Y=\"12\"", text);
        }

        [Fact]
        public void TimesAreConvertedThroughAValidatedTable()
        {
            var times = new List<double> { 0, 1, 2, 3, 4 };
            var table = new List<KeyValuePair<double, double>> { new KeyValuePair<double, double>(1, 1.5), new KeyValuePair<double, double>(3, 2.5) };
            Assert.True(ConverterInputValidation.ValidateInput(times, table));
            // Times found as table keys are replaced by their values (1→1.5, 3→2.5); the others
            // pass through unchanged.
            Assert.Equal(new List<double> { 0, 1.5, 2, 2.5, 4 }, Converter.Convert(times, table));

            var invalid = new[]
            {
                (new[] { 1.0, 3.0 }, new[] { 2.5, 1.5 }, "Conversion table values not ordered"),
                (new[] { 1.0, 1.0 }, new[] { 1.5, 2.5 }, "Duplicates in conversion table keys"),
                (new[] { 1.0, 3.0 }, new[] { 1.5, 1.5 }, "Duplicates in conversion table values"),
                (new[] { 1.0, 7.0 }, new[] { 1.5, 2.5 }, "Key missing in time series"),
            };
            foreach (var (keys, values, message) in invalid)
            {
                // Each case breaks one rule: values not ascending, a repeated key, a repeated
                // value, or a key (7) missing from the time series.
                var wrong = keys.Zip(values, (k, v) => new KeyValuePair<double, double>(k, v)).ToList();
                Assert.Equal(message, Assert.Throws<ArgumentException>(() => ConverterInputValidation.ValidateInput(times, wrong)).Message);
            }
        }
    }
}
