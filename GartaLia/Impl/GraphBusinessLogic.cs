/*
 * Turns per-simulation monitor output into LiveCharts data: x-y line plots, cross-section plots
 * read from IronPython lists, and a histogram where each simulation becomes one cell stacked in a
 * value bin. MapMonitorData first regroups the raw MonitorData by (monitor id, display label), and
 * GenerateXyGraphView and GenerateHistogramValues read from that map; the histogram path reduces
 * each simulation to one number before plotting. SetAxisAndValues either derives the range into
 * graphData.Preferences or filters samples to the manual range, and PlotHistogram then bins
 * whatever remains. Plot preferences are kept in ProjectMetadata under a HistogramId key, and
 * LoadPlotPreferences must run before SetPlotPreferencesIfNotSet because only it creates that
 * dictionary. All state lives in the models passed in; the class holds nothing but a logger.
 */
using IronPython.Runtime;
using LiveCharts;
using LiveCharts.Defaults;
using LiveCharts.Wpf;
using NLog;
using GartaLia.CommonModels;
using GartaLia.Enums;
using GartaLia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace GartaLia.Impl
{
    public class GraphBusinessLogic
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Maps monitor data into dictionary of reader-friendly names and dictionaries for all the monitor values
        /// </summary>
        /// <param name="monitorsData">All data generated from monitor files</param>
        /// <returns>Dictionary that maps reader-friendly names to monitor values</returns>
        public static Dictionary<KeyValuePair<string, string>, Dictionary<T, Dictionary<MonitorValue, double>>> MapMonitorData<T>(Dictionary<T, List<MonitorData>> monitorsData)
        {
            logger.Debug("Mapping monitor data of {0} simulations", monitorsData.Count);
            // Each simulation contributes label → (simulation key, values) pairs, which are then
            // grouped by label into label → simulation key → values. If one simulation yields the
            // same label twice, ToDictionary throws.
            return monitorsData.SelectMany(m => MapAllMonitorValuesByLabel(m)).GroupBy(l => l.Key).ToDictionary(g => g.Key, g => g.Select(i => i.Value).ToDictionary(v => v.Key, v => v.Value));
        }

        /// <summary>
        /// Computes list of steps/time from first monitor data instance
        /// </summary>
        /// <param name="monitorData">First monitor data instance</param>
        /// <param name="selectedChart">Time/step selection</param>
        /// <returns>List of time/step values</returns>
        public static KeyValuePair<bool, List<double>> StepTimeList(Dictionary<int, Dictionary<MonitorValue, double>> monitorData, HistogramTypeEnum selectedChart)
        {
            logger.Debug("StepTimeList called for histogram type {0}", selectedChart);
            if (0 != monitorData.Count)
            {
                if (HistogramTypeEnum.Step.Equals(selectedChart))
                {
                    // The list comes from the keys of the first simulation only, in dictionary
                    // enumeration order, so the other simulations are assumed to share the same
                    // steps or times.
                    return new KeyValuePair<bool, List<double>>(true, monitorData.First().Value.Select(m => m.Key.Step).ToList());
                }
                if (HistogramTypeEnum.Time.Equals(selectedChart))
                {
                    return new KeyValuePair<bool, List<double>>(true, monitorData.First().Value.Select(m => m.Key.Time).ToList());
                }
            }
            // Empty data, or a chart type other than Step or Time, returns false with an empty
            // list.
            return new KeyValuePair<bool, List<double>>(false, new List<double>());
        }

        public static void GenerateXyGraphView(
            Dictionary<KeyValuePair<string, string>, Dictionary<int, Dictionary<MonitorValue, double>>> monitorMap,
            KeyValuePair<string, string> xKey,
            KeyValuePair<string, string> yKey,
            DiagramDataModel graphData)
        {
            logger.Debug("Start generating graph view with x={0}, y={1}", xKey.Value, yKey.Value);
            // If a key is missing from the map, SelectedAxisData builds a step or time axis
            // instead, so either axis can be step/time rather than a monitor.
            var xData = SelectedAxisData(monitorMap, xKey);
            var yData = SelectedAxisData(monitorMap, yKey);

            // Only simulations present on both axes get a series. Points are paired by identical
            // MonitorValue key, and any pair with NaN on either side is dropped by ToXy returning
            // null.
            var allSeries = xData.Where(x => yData.ContainsKey(x.Key)).ToDictionary(i => i.Key, i => i.Value.Select(m => ToXy(m, yData[i.Key])).Where(v => null != v).ToList());
            allSeries = allSeries.Where(s => 0 < s.Value.Count).ToDictionary(s => s.Key, s => s.Value);
            if (0 == allSeries.Count)
            {
                logger.Debug("No xy series to display");
                // Returning early leaves graphData untouched, so a previous plot stays as it was.
                return;
            }
            SetXyValuesAndAxis(graphData, allSeries);

            var lineSeries = allSeries.Select(
                s =>
                    new LineSeries
                    {
                        Values = new ChartValues<ObservablePoint>(s.Value),
                        PointGeometry = null,
                        Fill = Brushes.Transparent,
                        Title = s.Key.ToString(),
                        LineSmoothness = 0
                    }
            );

            if (0 < lineSeries.Count())
            {
                graphData.Xtitle = xKey.Value;
                graphData.Ytitle = yKey.Value;
                graphData.XySeries = new SeriesCollection();
                graphData.XySeries.AddRange(lineSeries);
                graphData.ShowGraph = true;
            }
        }

        public static void GenerateCrossSectionView(PythonList csSeries, DiagramDataModel graphData)
        {
            // Each list entry must be a PythonDictionary with "name" and "data"; entries whose
            // data is null are skipped. A repeated name makes ToDictionary throw.
            var allSeries = csSeries
                .Where(i => ((PythonDictionary)i)["data"] != null)
                .ToDictionary(i => ((PythonDictionary)i)["name"].ToString(),
                i => ((PythonList)((PythonDictionary)i)["data"]).Select(xy => ToXy((PythonList)xy)).ToList());
            SetXyValuesAndAxis(graphData, allSeries);

            var lineSeries = allSeries.Select(
                s =>
                    new LineSeries
                    {
                        Values = new ChartValues<ObservablePoint>(s.Value),
                        PointGeometry = "monitors.csv".Equals(s.Key) ? DefaultGeometries.Circle : null,
                        Fill = Brushes.Transparent,
                        Title = s.Key,
                        LineSmoothness = 0
                    }
            );

            if (0 < lineSeries.Count())
            {
                graphData.XySeries = new SeriesCollection();
                graphData.XySeries.AddRange(lineSeries);
                graphData.ShowGraph = true;
            }
        }

        /// <summary>
        /// Generates histogram series data from monitor data
        /// </summary>
        /// <param name="monitorData">First monitor data instance</param>
        /// <param name="selectedChart">Time/step selection</param>
        /// <param name="stepOrTime">value for which histogram should be calculated</param>
        /// <returns>List of histogram series</returns>
        public static Dictionary<int, double> GenerateHistogramValues(Dictionary<int, Dictionary<MonitorValue, double>> monitorData, HistogramTypeEnum selectedChart, double stepOrTime)
        {
            logger.Debug("Generating histogram values for histogram type {0}", selectedChart);
            // This yields one value per simulation. Max, Min and the default absolute-max branch
            // need at least one non-NaN value per simulation, or Max/Min throw on the empty
            // sequence. Data built through MapMonitorData meets this, because HasValidValues drops
            // all-NaN labels.
            if (null != monitorData && (0 < monitorData.Count))
            {
                switch (selectedChart)
                {
                    case HistogramTypeEnum.Max:
                        return monitorData.ToDictionary(v => v.Key, v => v.Value.Select(d => d.Value).Where(i => (!double.IsNaN(i))).Max());
                    case HistogramTypeEnum.Min:
                        return monitorData.ToDictionary(v => v.Key, v => v.Value.Select(d => d.Value).Where(i => (!double.IsNaN(i))).Min());
                    case HistogramTypeEnum.Step:
                    case HistogramTypeEnum.Time:
                        // The step/time key is looked up by exact equality in the first simulation
                        // only. Simulations that lack that key, or have NaN there, are left out of
                        // the result.
                        var timeStepKey = ExtractTimeOrStep(monitorData, selectedChart, stepOrTime);
                        if (null == timeStepKey)
                        {
                            return null;
                        }

                        return monitorData.Where(k => k.Value.ContainsKey(timeStepKey) && !double.IsNaN(k.Value[timeStepKey])).ToDictionary(k => k.Key, k => k.Value[timeStepKey]);
                    default:
                        return monitorData.ToDictionary(v => v.Key, v => AbsMax(v.Value.Select(d => d.Value).Where(i => (!double.IsNaN(i)))));
                }
            }

            logger.Debug("Didn't generate histogram values because monitor data were null or empty");
            return null;

        }

        public static bool ReplotHistogram(Dictionary<int, double> selection, HistogramDataModel graphData, PlotPreferences preferences)
        {
            logger.Debug("Entering ReplotHistogram function");
            var replotted = false;

            // In auto mode this overwrites graphData.Preferences.Min/Max before the comparison
            // below, so a newly derived range counts as a change.
            selection = SetAxisAndValues(selection, graphData);
            if ((replotted = PreferencesChanged(graphData.Preferences, preferences)))
            {
                PlotHistogram(selection, graphData);
            }

            logger.Debug("Reploting happened: {0}", replotted);
            return replotted;
        }

        public static void PopulateHistogram(Dictionary<int, double> selection, HistogramDataModel graphData, IEnumerable<int> samplesIdx)
        {
            logger.Debug("Populating histogram of {0} values started", selection.Count);

            graphData.ShowHistogram = true;

            PlotHistogram(SetAxisAndValues(selection, graphData), graphData);
            // Not-run samples are those missing from the selection passed in, not from the
            // range-filtered one. Samples hidden by a manual range are therefore not marked as not
            // run.
            PopulateNotRunView(graphData, samplesIdx.Where(p => (!selection.ContainsKey(p))));

            logger.Debug("Populating histogram of {0} values in graph range ended", selection.Count);
        }

        public static string LoadPlotPreferences(HistogramDataModel graphData, ProjectMetadata project)
        {
            string key = HistogramId(project);
            // When the project has no preference dictionary yet, an empty one is created and
            // graphData keeps its current preferences.
            if (null == project.PlotPreferences)
            {
                project.PlotPreferences = new Dictionary<string, PlotPreferences>();
                return key;
            }

            if (project.PlotPreferences.ContainsKey(key))
            {
                // A copy is stored so that later edits to graphData do not change the saved entry.
                graphData.Preferences = new PlotPreferences(project.PlotPreferences[key]);
            }
            return key;
        }

        public static void SetPlotPreferencesIfNotSet(HistogramDataModel graphData, ProjectMetadata project, string id)
        {
            // Requires project.PlotPreferences to be non-null, which LoadPlotPreferences
            // guarantees.
            if (!project.PlotPreferences.ContainsKey(id))
            {
                project.PlotPreferences[id] = new PlotPreferences(graphData.Preferences);
            }
        }

        public static string HistogramId(ProjectMetadata project)
        {
            // The three parts are joined with no separator.
            return $"{project.SelectedMonitor}{project.SelectedChart}{project.SelectedStepTime}";
        }

        public static void PopulateNotRunView(HistogramDataModel graphData, IEnumerable<int> notRunSamples)
        {
            var idx = 0;
            // Not-run samples are stacked in a single column at x = 0.5, at y = 0.5, 1.5, 2.5…,
            // with the sample index as weight. They are appended to the existing series, which is
            // not cleared first.
            graphData.NotRunSeries.AddRange(notRunSamples.Select(s => new HeatPoint(0.5, ++idx - 0.5, s)));

            graphData.ShowHistogram = true;
        }

        public static List<ObservablePoint> ToObservablePoints(Dictionary<double, double> ldValues)
        {
            return ldValues.Select(l => new ObservablePoint(l.Key, l.Value)).ToList();
        }

        public static void RefreshNotRunSeries(HistogramDataModel data, HashSet<int> selected)
        {
            // Weights hold sample indices, so casting back to int recovers them. Selected points
            // move from NotRunSeries into a freshly built QueuedSeries.
            var notRunSeries = data.NotRunSeries.Where(p => !selected.Contains((int)p.Weight));
            var queuedSeries = data.NotRunSeries.Where(p => selected.Contains((int)p.Weight));
            data.NotRunSeries = new ChartValues<HeatPoint>(notRunSeries);
            data.QueuedSeries = new ChartValues<HeatPoint>(queuedSeries);
        }

        private static double AbsMax(IEnumerable<double> values)
        {
            var maxV = values.Max();
            var minV = values.Min();
            // Returns the value with the largest magnitude and keeps its sign; ties go to minV.
            // Example: {-5, 3} → maxV 3, |minV| 5 → -5.
            return (maxV > Math.Abs(minV)) ? maxV : minV;
        }

        private static void SetHistogramAxisValues(HistogramDataModel graphData, double min, double max)
        {
            // The precision is two digits finer than AlignmentIdx. Example: min 1.2, max 3.7 →
            // fractional parts differ already at 0 digits → AlignmentIdx 1 → i = 3; padding 0.074
            // → Min 1.126, Max 3.774.
            int i = AlignmentIdx(min, max) + 2;

            // Padding is 2% of |max|, or 0.01 when max is zero so the range still widens.
            double padding = 0 == max ? 0.01 : 2e-2 * Math.Abs(max);
            graphData.Preferences.Min = Math.Round(min - padding, i);
            graphData.Preferences.Max = Math.Round(max + padding, i);
        }

        /// <summary>
        /// Returns the 1-based bin: the smallest i ≥ 1 with value − min ≤ i·delta, so values at or
        /// below min land in bin 1. Example: min 0, delta 0.5, value 1.2 → 3. delta must be
        /// positive or the loop does not end for value &gt; min.
        /// </summary>
        private static int LocateRangeIndex(double value, double min, double delta)
        {
            int i = 0;
            double diff;
            do
            {
                diff = value - min;
            } while (diff > ++i * delta);

            return i;
        }

        private static bool InRange(double value, double min, double max)
        {
            // Both bounds are inclusive.
            return (value >= min) && (value <= max);
        }

        private static bool PreferencesChanged(PlotPreferences current, PlotPreferences prev)
        {
            // A null previous set always counts as changed. Auto is not compared.
            return (null == prev) || (current.Min != prev.Min) || (current.Max != prev.Max) || (current.Resolution != prev.Resolution);
        }

        private static Dictionary<int, double> SetAxisAndValues(Dictionary<int, double> selection, HistogramDataModel graphData)
        {
            if (graphData.Preferences.Auto)
            {
                SetHistogramAxisValues(graphData, selection.Values.Min(), selection.Values.Max());
            }
            else
            {
                selection = selection.Where(s => InRange(s.Value, graphData.Preferences.Min, graphData.Preferences.Max)).ToDictionary(s => s.Key, s => s.Value);
            }

            return selection;
        }

        private static void PlotHistogram(Dictionary<int, double> selection, HistogramDataModel graphData)
        {
            // There are Resolution + 1 edge labels at Min + k·Step, printed with three significant
            // digits.
            graphData.XLabels = Enumerable.Range(0, 1 + graphData.Preferences.Resolution).Select(x => (graphData.Step * x + graphData.Preferences.Min).ToString("G3")).ToArray();
            var mapping = selection.GroupBy(m => LocateRangeIndex(m.Value, graphData.Preferences.Min, graphData.Step)).ToDictionary(g => g.Key, g => g.ToList());

            graphData.HistogramSeries.Clear();

            foreach (var map in mapping)
            {
                foreach (var sample in map.Value)
                {
                    // Bin b is centred at x = b − 0.5. Samples in the same bin stack upward by
                    // their position in the group, and the weight carries the sample key.
                    graphData.HistogramSeries.Add(new HeatPoint(map.Key - 0.5, map.Value.IndexOf(sample) + 0.5, sample.Key));
                }
            }
        }

        private static Dictionary<KeyValuePair<string, string>, Dictionary<MonitorValue, double>> MapValuesByLabel(MonitorData monitorData)
        {
            // With several labels, each one becomes its own series named "Name (label)" and takes
            // the column at that label's index. With exactly one label, the plain name and column
            // 0 are used. No labels gives an empty result.
            if (1 != monitorData.ValueLabels.Count)
            {
                return monitorData.ValueLabels.ToDictionary(n => new KeyValuePair<string, string>(monitorData.Id, string.Format("{0} ({1})", monitorData.Name, n)),
                    n => monitorData.Values.ToDictionary(v => v.Key, v => v.Value[monitorData.ValueLabels.IndexOf(n)]));
            }
            return monitorData.ValueLabels.ToDictionary(l => new KeyValuePair<string, string>(monitorData.Id, monitorData.Name), l => monitorData.Values.ToDictionary(v => v.Key, v => v.Value[0]));
        }

        private static Dictionary<KeyValuePair<string, string>, KeyValuePair<T, Dictionary<MonitorValue, double>>> MapAllMonitorValuesByLabel<T>(KeyValuePair<T, List<MonitorData>> monitors)
        {
            return monitors.Value.SelectMany(
                m => MapValuesByLabel(m).Where(p => (HasValidValues(p.Value)))).ToDictionary(
                        d => d.Key,
                        d => new KeyValuePair<T, Dictionary<MonitorValue, double>>(monitors.Key, d.Value));
        }

        private static ObservablePoint ToXy(KeyValuePair<MonitorValue, double> x, Dictionary<MonitorValue, double> yData)
        {
            return (!double.IsNaN(x.Value) && yData.ContainsKey(x.Key) && !double.IsNaN(yData[x.Key])) ? new ObservablePoint(x.Value, yData[x.Key]) : null;
        }

        private static ObservablePoint ToXy(PythonList xy)
        {
            // Each element's string form is parsed with double.Parse, so it follows the current
            // culture. Every pair needs at least two elements.
            return new ObservablePoint(double.Parse(xy[0].ToString()), double.Parse(xy[1].ToString()));
        }

        private static Dictionary<T, Dictionary<MonitorValue, double>> SelectedAxisData<T>(Dictionary<KeyValuePair<string, string>, Dictionary<T, Dictionary<MonitorValue, double>>> monitorMap,
            KeyValuePair<string, string> key)
        {
            if (!monitorMap.ContainsKey(key))
            {
                // The fallback axis is built from the first map entry: time if the key's Key
                // matches the Time enum description, otherwise step for any unknown key. Each
                // value is its own MonitorValue's Time or Step.
                return (HistogramTypeEnum.Time.Equals(EnumUtils.FindEnumByDescription<HistogramTypeEnum>(key.Key))) ?
                    monitorMap.First().Value.ToDictionary(m => m.Key, m => m.Value.ToDictionary(v => v.Key, v => v.Key.Time)) :
                    monitorMap.First().Value.ToDictionary(m => m.Key, m => m.Value.ToDictionary(v => v.Key, v => v.Key.Step));
            }
            return monitorMap[key];
        }

        private static void SetXyValuesAndAxis<T>(DiagramDataModel graphData, Dictionary<T, List<ObservablePoint>> allSeries)
        {
            // An axis is flipped (factor −1) only when every point on it is ≤ 0. Every series must
            // be non-empty, or Min/Max throw.
            graphData.XFactor = (graphData.FlipAxisX = allSeries.All(v => v.Value.All(p => p.X <= 0))) ? -1 : 1;
            graphData.YFactor = (graphData.FlipAxisY = allSeries.All(v => v.Value.All(p => p.Y <= 0))) ? -1 : 1;

            graphData.MinX = allSeries.Select(v => v.Value.Select(p => p.X).Min()).Min();
            graphData.MinY = allSeries.Select(v => v.Value.Select(p => p.Y).Min()).Min();
            graphData.MaxX = AxisMax(graphData.MinX, allSeries.Select(v => v.Value.Select(p => p.X).Max()).Max());
            // AxisMax widens a zero-width range. Example: min = max = 4 → 4.2; min = max = 0 →
            // 0.01.
            graphData.MaxY = AxisMax(graphData.MinY, allSeries.Select(v => v.Value.Select(p => p.Y).Max()).Max());

            // ceiling/flooring & rounding to provide slightly wider view area
            graphData.StepX = (graphData.MaxX - graphData.MinX) * 0.0025;
            graphData.StepY = (graphData.MaxY - graphData.MinY) * 0.005;

            // Bounds are rounded outward to the precision where the fractional parts of min and
            // max first differ, so the view never clips a point.
            int iAlignment = AlignmentIdx(graphData.MinX, graphData.MaxX);
            graphData.MinX = RoundDown(graphData.MinX, iAlignment);
            graphData.MaxX = RoundUp(graphData.MaxX, iAlignment);

            iAlignment = AlignmentIdx(graphData.MinY, graphData.MaxY);
            graphData.MinY = RoundDown(graphData.MinY, iAlignment);
            graphData.MaxY = RoundUp(graphData.MaxY, iAlignment);
        }

        private static bool HasValidValues(Dictionary<MonitorValue, double> monitorValues)
        {
            return monitorValues.Values.Any(v => !double.IsNaN(v));
        }

        private static double AxisMax(double min, double max)
        {
            // With min ≠ max this returns max unchanged. Otherwise it adds 5% of |min|, or uses
            // 0.01 when min is 0.
            return (min != max) ? max : ((0 != min) ? min + (0.05 * Math.Abs(min)) : 0.01);
        }

        private static int AlignmentIdx(double min, double max)
        {
            var alignment = 0;
            // Only the fractional parts are compared, so the integer parts do not affect the
            // result.
            var minDiff = Math.Abs(min - Math.Truncate(min));
            var maxDiff = Math.Abs(max - Math.Truncate(max));
            // The loop stops at the first digit count where the rounded fractions differ, or once
            // alignment reaches 10. Example: 0.123 vs 0.128 → equal at 0 and 1 digits, differ at 2
            // → returns 3. The result is always between 1 and 11.
            while (Math.Round(minDiff, alignment) == Math.Round(maxDiff, alignment) && 10 > ++alignment)
            {
            }

            return ++alignment;
        }

        private static double RoundDown(double min, int i)
        {
            var minRounded = Math.Round(min, i);
            var factor = Math.Pow(10, i);
            // Math.Round is used when it already lies at or below min; otherwise the value is
            // floored at i digits. Example: 1.2375, i = 2 → Round 1.24 > min → 1.23.
            return (min >= minRounded) ? minRounded : Math.Floor(min * factor) / factor;
        }

        private static double RoundUp(double max, int i)
        {
            var maxRounded = Math.Round(max, i);
            var factor = Math.Pow(10, i);
            // This mirrors RoundDown: ceiling at i digits when rounding would fall below max.
            // Example: 1.2325, i = 2 → Round 1.23 < max → 1.24.
            return (max <= maxRounded) ? maxRounded : Math.Ceiling(max * factor) / factor;
        }

        private static MonitorValue ExtractTimeOrStep(Dictionary<int, Dictionary<MonitorValue, double>> monitorData, HistogramTypeEnum selectedChart, double stepOrTime)
        {
            if (selectedChart == HistogramTypeEnum.Step)
            {
                // When nothing matches, FirstOrDefault yields a default pair whose Key is null,
                // and the caller treats that as "no histogram".
                return monitorData.First().Value.Where(k => k.Key.Step.Equals(stepOrTime)).FirstOrDefault().Key;
            }
            if (selectedChart == HistogramTypeEnum.Time)
            {
                return monitorData.First().Value.Where(k => k.Key.Time.Equals(stepOrTime)).FirstOrDefault().Key;
            }

            return null;
        }
    }
}
