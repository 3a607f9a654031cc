/*
 * Reads monitor definitions and monitor output from text lines, and writes the results out as JSON
 * or CSV. InpLinesToMonitorModels builds MonitorData descriptors (id, name, value, node) from
 * monitor text blocks. ExtractMonitorData then walks an output file with a small state machine:
 * find the monitor's header, then its title row, then its units row, then numeric value rows until
 * a line starting with "output". ToJson and MonitorsListToCsv serialise the filled Values
 * dictionaries. ImportLoadDisplacementValues separately pairs the first two numbers on each line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Jil;
using GartaLia.CommonModels;
using GartaLia.Utils;
using NLog;

namespace GartaLia.Impl
{
    public static class MonitorsBusinessLogic
    {
        static readonly Logger logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Column positions inside a split data row. UNIT_IDX and VALUE_IDX both name column 3, the
        /// first value column after id, time and step.
        /// </summary>
        private const int ID_IDX = 0;
        private const int TIME_IDX = 1;
        private const int STEP_IDX = 2;
        private const int UNIT_IDX = 3;
        private const int VALUE_IDX = 3;

        /// <summary>
        /// Parser states for ExtractMonitorData. ReadDataValues and ParseMonitorData pass the state
        /// along by ref.
        /// </summary>
        private const int READ_NEXT_MONITOR = 0;
        private const int READ_TITLES = 1;
        private const int READ_UNITS = 2;
        private const int READ_VALUES = 3;

        private static readonly string outputNamePattern = string.Format("{0}\\s*{1}[^{1}]+{1}", "output name", "\"");
        private static readonly string dataListPattern = string.Format("{0}\\s*{1}[^{1}]+{1}", "data list", "\"");
        private static readonly string nodeAtPattern = string.Format("{0}{1}", "node at ", @"\s*\S+");
        /// <summary>
        /// Matches a quoted string directly followed by "data list". ExtractNodeDescription uses it
        /// when no "node at" text exists.
        /// </summary>
        private static readonly string multinodeSelectionPattern = string.Format("{1}[^{1}]+{1}{2}{0}", "data list", "\"", @"\s*");

        public static List<MonitorData> InpLinesToMonitorModels(this List<string> inpLines)
        {
            logger.Debug("Parsing inp lines to Monitor models started");

            var monitorLines = StringUtils.ExtractMonitorsInfoFromInpLines(inpLines);
            if (monitorLines.Count == 0)
            {
                logger.Debug("No monitor lines found");
            }

            logger.Debug("{0} monitor data blocks found", monitorLines.Count);
            return monitorLines.Select(l => ToMonitorData(l)).Distinct().ToList();
        }

        public static List<MonitorData> ExtractMonitorData(string filePath, List<MonitorData> monitors)
        {
            logger.Debug("Extraction of monitor data from {0} started ", filePath);

            // Works on new MonitorData objects, so the Values and ValueLabels set here do not
            // touch the caller's list.
            var monitorDataList = monitors.Select(m => new MonitorData { Id = m.Id, Name = m.Name, Node = m.Node, Value = m.Value }).ToList();
            var currentMonitorIndex = 0;
            var readMode = READ_NEXT_MONITOR; 
            var monitorStartLinePrefix = "data for the monitored output:";
            MonitorData currentMonitor = null;

            var lines = FileUtils.FileToStringList(filePath);
            foreach (var line in lines)
            {
                if (readMode == READ_NEXT_MONITOR)
                {
                    if (monitorDataList.Count == currentMonitorIndex)
                    {
                        logger.Debug("All monitors extracted");
                        break;
                    }

                    // Monitors are matched in list order. A header for any monitor other than the
                    // current one is skipped, so the file must list them in that same order.
                    if (line.TrimStart().StartsWith(monitorStartLinePrefix, StringComparison.CurrentCultureIgnoreCase) && line.Contains(monitorDataList[currentMonitorIndex].Id))
                    {
                        logger.Debug("Line with monitor data no. {0} found", currentMonitorIndex);
                        currentMonitor = monitorDataList[currentMonitorIndex];
                        currentMonitor.Values = new Dictionary<MonitorValue, List<double>>();
                        currentMonitorIndex++;
                        readMode = READ_TITLES;
                    }
                }
                else
                {
                    logger.Debug("Reading monitor no. {0} values", currentMonitorIndex);
                    // The split happens after ReadDataValues may have reset the mode. A line
                    // starting with "output" therefore ends the current monitor, and
                    // ParseMonitorData does nothing with it.
                    var split = ReadDataValues(ref readMode, line);
                    if (3 <= split.Length)
                    {
                        ParseMonitorData(ref readMode, split, currentMonitor);
                    }
                }
            }

            logger.Debug("Extractiion of monitor data from {0} finished", filePath);
            // Keeps only monitors whose header was found (Values set) and whose title row was read
            // (ValueLabels set).
            return monitorDataList.Where(m => m.ValueLabels != null && m.Values != null).ToList();
        }

        public static Dictionary<double, double> ImportLoadDisplacementValues(List<string> inpLines)
        {
            logger.Debug("Importing load displacement values started");

            // The unescaped '.' matches any character between the two digit runs.
            var separationRegex = new Regex(@"\s*" + @"-*\d+.\d+" + @"\s*");

            // Lines with no match are dropped. For every other line, the first number is the key
            // and the second is the value; for example, "0.5   12.3" gives 0.5 → 12.3.
            return inpLines.Select(l => separationRegex.Matches(l))
                         .Where(l => l.Count != 0)
                         .ToDictionary(l => double.Parse(l[0].Value), l => double.Parse(l[1].Value));
        }


        public static string ToJson(Dictionary<int, List<MonitorData>> samples)
        {
            // The outer key is the sample number. The inner key is each monitor's 1-based position
            // in its list, found with IndexOf.
            var wrap = samples.ToDictionary(
                md => md.Key.ToString(),
                md => md.Value.ToDictionary(
                    m => (md.Value.IndexOf(m) + 1).ToString(),
                    m => PopulateValues(m.Values)
                )
            );

            return JSON.Serialize(wrap);
        }

        public static void MonitorsListToCsv(List<MonitorData> monitors, double[] times, string path)
        {
            var header = "time";
            var monitorNames = monitors.Select(m => m.Name).ToList();
            foreach (var name in monitorNames)
            {
                // Gives three columns per monitor, e.g. "time;A;min;max;B;min;max".
                header = string.Join(";", header, name, "min", "max");
            }

            var content = times.Select(t => AppendMonitors(CollectValues(t, monitors), t.ToString())).ToList();
            var all = new List<string> { header };
            all.AddRange(content);
            System.IO.File.WriteAllLines(path, all);
        }

        private static List<double> CollectValues(double time, List<MonitorData> monitors)
        {
            var extracted = new List<double>();

            foreach (var monitor in monitors)
            {
                // Times are compared with exact double equality. No entry gives NaN, one entry
                // gives its first value, and more than one throws.
                var values = monitor.Values.Where(v => v.Key.Time == time);
                if (values.Count() == 0)
                {
                    extracted.Add(double.NaN);
                }
                else if (values.Count() == 1)
                {
                    extracted.Add(values.First().Value.First());
                }
                else
                {
                    throw new Exception("Time not unique");
                }
            }

            return extracted;
        }


        private static MonitorJson PopulateValues(Dictionary<MonitorValue,List<double>> values)
        {
            // Series "1" holds the time of each entry and series "3" holds its first value column,
            // with NaN written as 0.
            MonitorJson json = new MonitorJson { data = new Dictionary<string, DataJson>{ { "1", new DataJson() }, { "3", new DataJson() } } };
            values.ToList().ForEach(e =>
            {
                json.data["1"].values.Add(e.Key.Time);
                json.data["3"].values.Add(double.IsNaN(e.Value[ID_IDX]) ? 0d : e.Value[ID_IDX]);
            });

            return json;
        }

        private static string AppendMonitors(List<double> monitor, string time)
        {
            var line = time;
            foreach (var m in monitor)
            {
                // The min and max columns are always filled with NaN.
                line = string.Join(";", line, m, double.NaN, double.NaN);
            }
            return line;
        }

        private static void ParseMonitorData(ref int readMode, string[] split, MonitorData currentMonitor)
        {
            switch (readMode)
            {
                case READ_TITLES:

                    // Stays in READ_TITLES until a row whose first field is "id" (any case)
                    // arrives. Rows that don't match are ignored rather than ending the monitor.
                    if ("id".Equals(split[ID_IDX].ToLower()))
                    {
                        currentMonitor.ValueLabels = split.Skip(VALUE_IDX).ToList(); // save as monitor value
                        readMode = READ_UNITS;
                    }
                    break;
                case READ_UNITS:

                    if ("units".Equals(split[ID_IDX].ToLower()))
                    {
                        currentMonitor.TimeUnit = split[TIME_IDX];
                        // TimeUnit comes from column 1, and Unit from the first value column, or
                        // null if there is none.
                        currentMonitor.Unit = split.Skip(VALUE_IDX).FirstOrDefault();
                        readMode = READ_VALUES;
                    }
                    break;
                case READ_VALUES:

                    int id;
                    // Only rows with an integer first field are values, which skips any further
                    // text rows inside the block.
                    if (int.TryParse(split[ID_IDX], out id))
                    {

                        var values = ToMonitorValue(id, split);
                        currentMonitor.Values.Add(values.Key, values.Value);
                    }
                    break;
                default:
                    break;
            }
        }

        private static string[] ReadDataValues(ref int readMode, string line)
        {
            if (line.TrimStart().StartsWith("output", StringComparison.CurrentCultureIgnoreCase))
            {
                readMode = READ_NEXT_MONITOR;
            }

            // Splits on ';' or ',', drops blank pieces and trims the rest. For example, " 1; 0.5;
            // 2; 3.1 " becomes ["1","0.5","2","3.1"].
            return line.Split(new char[] { ';', ',' }).Where(i => !string.IsNullOrWhiteSpace(i)).Select(i => i.Trim()).ToArray();
        }

        private static KeyValuePair<MonitorValue, List<double>> ToMonitorValue(int id, string[] values)
        {
            // If time or step do not parse, they keep the defaults of MonitorValue. Value fields
            // that fail to parse become NaN, so ["7","0.5","2","3.1","x"] gives Id 7, Time 0.5,
            // Step 2, values [3.1, NaN].
            var monitor = new KeyValuePair<MonitorValue, List<double>>(new MonitorValue { Id = id }, new List<double>());

            double timestamp;
            if (double.TryParse(values[TIME_IDX], out timestamp))
            {
                monitor.Key.Time = timestamp;
            }

            if (double.TryParse(values[STEP_IDX], out timestamp))
            {
                monitor.Key.Step = timestamp;
            }

            monitor.Value.AddRange(values.Skip(VALUE_IDX).Select(v => ParseOrNaN(v)).ToList());

            return monitor;
        }

        private static double ParseOrNaN(string value)
        {
            double parsed;
            return double.TryParse(value, out parsed) ? parsed : double.NaN;
        }

        private static MonitorData ToMonitorData(string text)
        {
            var idString = Regex.Match(text, outputNamePattern, RegexOptions.IgnoreCase).Value;
            var id = StringUtils.SubStringBetween(idString, "\"", "\"");

            var dataListString = Regex.Match(text, dataListPattern, RegexOptions.IgnoreCase).Value;
            var valueString = StringUtils.SubStringBetween(dataListString, "\"", "\"");

            var node = ExtractNodeDescription(text);

            var nameStartIdx = id.LastIndexOf(valueString);
            // The name is the id up to the last occurrence of the value string, with trailing
            // underscores and a "_<node>" suffix removed. For example, id "M1_N5_DISP", value
            // "DISP" and node "N5" give "M1". If the value string is missing or sits at index 0,
            // the whole id is used.
            var name = 0 < nameStartIdx ? Regex.Replace(id.Substring(0, nameStartIdx).TrimEnd('_'), "_" + Regex.Escape(node) + "$", string.Empty) : id;

            return new MonitorData { Id = id, Name = name, Value = valueString, Node = node };
        }

        private static string ExtractNodeDescription(string text)
        {
            var match = Regex.Match(text, nodeAtPattern, RegexOptions.IgnoreCase);
            if (match.Success)
            {
                // Strips the fixed "node at " prefix from the match, leaving the node token.
                var nodeStartIndex = "node at ".Length;
                return match.Value.Substring(nodeStartIndex).Trim();
            }

            var multinodeDescriptor = Regex.Match(text, multinodeSelectionPattern, RegexOptions.IgnoreCase);
            return StringUtils.SubStringBetween(multinodeDescriptor.Value, "\"", "\"");
        }
    }
}
