/*
 * Turns an output listing of integration-point coordinates into coordinate files that carry random
 * field values. ParseOutFile finds the coordinates block and maps each row's integer indices to
 * its doubles. AddToMatched then picks rows by group id, regroups the per-variable sample lists by
 * sample, appends each sample's values to the coordinates and renders a header plus fixed-width
 * rows for each sample. The dictionary keys are List<int> instances, so they compare by reference,
 * not by content.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System;
using System.Globalization;
using GartaLia.CommonModels;

namespace GartaLia.Utils
{
    public static class RandomFieldsParsingUtils
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Only digit runs followed by whitespace, or at the start of the line, count as integers,
        /// so the 1 in " 1.5" is not taken; leading whitespace in a match is accepted by
        /// Convert.ToInt32.
        /// </summary>
        private static readonly string idPattern = @"\s+\d+\s|^\d+"; // whole indices are separated by white spaces multiple (at start of line cam be without white space)
        /// <summary>
        /// A value needs a decimal point, so integer ids never match here; surrounding whitespace
        /// becomes part of the match and is ignored by the conversion.
        /// </summary>
        private static readonly string valuesPattern = @"(\s*-?\d+\.\d+\s*)"; // doubles

        /// <summary>
        /// Invariant culture keeps "." as the decimal separator whatever the machine locale is.
        /// </summary>
        private static readonly Func<Match, double> convertToDouble = m => Convert.ToDouble(m.Value, CultureInfo.InvariantCulture);
        private static readonly Func<Match, int> convertToInt = m => Convert.ToInt32(m.Value);

        /// <summary>
        /// Returns the integers and the doubles found in one line, each list in order of
        /// appearance.
        /// </summary>
        private static KeyValuePair<List<int>, List<double>> ProcessLine(string s)
        {
            var idMatches = Regex.Matches(s, idPattern);
            var valuesMatches = Regex.Matches(s, valuesPattern);

            var values = new List<double>();
            var ints = new List<int>();

            foreach (Match match in idMatches)
            {
                ints.Add(convertToInt(match));
            }

            foreach (Match match in valuesMatches)
            {
                values.Add(convertToDouble(match));
            }

            return new KeyValuePair<List<int>, List<double>>(ints, values);
        }

        public static Dictionary<List<int>, List<double>> ParseOutFile(this List<string> toParse)
        {
            // If the marker line is missing, IndexOf gives -1 and Skip(-1) skips nothing, so the
            // search starts at the first line.
            int startIndex = toParse.IndexOf("Output data for request: REFERENCE_IP_COORDINATES");
            // Skips to the first line whose first token parses as an integer, then takes rows
            // until a blank line. For example, "   1   5  0.1 0.2" becomes key [1,5] with value
            // [0.1,0.2].
            return toParse.
                Skip(startIndex).
                SkipWhile(l => !int.TryParse(l.TrimStart().Split(' ')[0], out var i)).
                TakeWhile(s => !string.IsNullOrWhiteSpace(s)).
                Select(s => ProcessLine(s)).
                ToDictionary(k => k.Key, k => k.Value);
            // one item - two integer indices mean group number and element number, the rest are coordinates of IP's
        }

        /// <summary>
        /// Transposes toJoin so that row j holds the j-th value of every list, then appends row j
        /// to the j-th entry. For example, [[a1,a2],[b1,b2]] adds [a1,b1] to the first entry. Each
        /// list needs at least as many items as there are entries, or indexing converted throws.
        /// </summary>
        private static IEnumerable<KeyValuePair<List<int>, List<double>>> JoinFromLists(
            IEnumerable<KeyValuePair<List<int>, List<double>>> distValues,
            List<List<double>> toJoin)
        {
            int count = 0;
            int loopCount = toJoin.First().Count;
            List<List<double>> converted = Enumerable.Range(0, loopCount).Select(j => toJoin.Select(l => l[j]).ToList()).ToList();
            Dictionary<List<int>, List<double>> tempDict = new Dictionary<List<int>, List<double>>();
            foreach (var item in distValues)
            {   
                // The values are copied, so the caller's dictionary lists are not extended.
                tempDict[item.Key] = new List<double>(item.Value);
                tempDict[item.Key].AddRange(converted[count]);
                count += 1;
            }

            return tempDict;
        }

        private static List<string> GenerateCcpTemplate(int dimention, List<string> variableNames)
        {
            List<string> template = new List<string>
            {
                @"FILETYPE ATENA_COORDINATES",
                @"FILESUBTYPE INTERNAL_POINTS_WITH_RANDOM_VALUES",
                @"VERSION 0",
                string.Empty
            };

            // Each variable name is right-aligned in a 24-character column, matching the value
            // width used in GenerateCcpContent.
            string variables = string.Concat(variableNames.Select(n => n.PadLeft(24, ' ')));

            // Dimension 2 gives two coordinate columns; any other value gives three.
            if (2 == dimention)
            {
                template.Add(@"   Group    Elem.       IP   Coord.(1)   Coord.(2)" + variables);
                template.Add(@"   Units                             m           m" + variables);
                return template;
            }
            template.Add(@"   Group    Elem.       IP   Coord.(1)   Coord.(2)   Coord.(3)" + variables);
            template.Add(@"   Units                             m           m           m" + variables);
            return template;
        }

        private static List<string> GenerateCcpContent(IEnumerable<KeyValuePair<List<int>, List<double>>> afterMatchDict, 
                                                   List<string> ccpTemplate, int dimention)
        {
            List<string> tempList = new List<string>(ccpTemplate);

            foreach (var item in afterMatchDict)
            {
                // Ids take 8-character columns joined by a space, coordinates take 12 characters
                // and variables take 24; the first dimention values of each row are written as
                // coordinates.
                var indices = string.Join(" ", item.Key.Select(d => d.ToString().PadLeft(8, ' ')));
                var coords = string.Concat(item.Value.Take(dimention).Select(c => c.ToString(CultureInfo.InvariantCulture).PadLeft(12, ' ')));
                var variables = string.Concat(item.Value.Skip(dimention).Select(d => d.ToString(CultureInfo.InvariantCulture).PadLeft(24, ' ')));

                tempList.Add(indices + coords + variables);
            }

            return tempList;
        }

        // adds new variables defines as list of multiplied parameters to dictionary from output file
        // id specify group and element, default means all elements
        public static List<List<string>> AddToMatched(
            this Dictionary<List<int>, List<double>> dict, List<string> variableNames,
            List<List<List<double>>> toConvert, int id = -1)
        {
            logger.Debug("Adding random field values started");
            // Selects rows whose first index equals id; when none match, including the default -1,
            // every row is used.
            IEnumerable<KeyValuePair<List<int>, List<double>>> matchedKvp =
                    dict.Where(s => s.Key.First().Equals(id));

            if (0 == matchedKvp.Count())
            {
                logger.Debug("No id found, generating for all elements");
                matchedKvp = dict;
            }

            // Compares the row count with the value count of the first variable's first sample
            // only; null is returned when that count is smaller.
            if (toConvert[0][0].Count < matchedKvp.Count())
            {
                logger.Error("Size of list to convert doesn't contain enough elements");
                return null;
            }

            // The dimension is the value count of the first parsed row, taken before any random
            // values are joined.
            int dimention = dict.First().Value.Count;
            List<string> ccpTemplate = GenerateCcpTemplate(dimention, variableNames);

            // toConvert is indexed as [variable][sample][row]. For each sample index, one list per
            // variable is gathered, joined onto the rows and rendered, which gives one file's
            // lines per sample.
            return Enumerable.Range(0, toConvert[0].Count).
                    Select(sampleIdx => toConvert.Select(samples => samples[sampleIdx]).ToList()).ToList().
                    Select(c => GenerateCcpContent(JoinFromLists(matchedKvp, c), ccpTemplate, dimention)).
                    ToList();
        }
    }
}
