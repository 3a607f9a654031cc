/*
 * Reads and rewrites marked values in input-file lines. Markers are built from an opening mark, an
 * append mark and a closing mark. A variable is the opening and append marks, a name, the closing
 * mark and then a number. InpToSrc lists categories and variables with their values.
 * ModifyInpValues writes new values back in the order they were found, counting across all lines,
 * and can also rewrite FILENAME clauses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace GartaLia.Utils
{
    public static class StringUtils
    {
        public static List<string> InpToSrc(this List<string> Inp, string MarkOpen, string MarkAppend, string MarkClose)
        {
            var Res = new List<string>();
            // A category needs at least two append marks after the opening mark, which separates
            // it from a variable's single append mark.
            var CategoryPattern = $"{Regex.Escape(MarkOpen)}({Regex.Escape(MarkAppend)}{{2,}})(\\s*\\S+?\\s*)+?{Regex.Escape(MarkClose)}";
            // The character class excludes every character of the opening and append marks, so a
            // name cannot contain any of them.
            var VariablePattern = $"{Regex.Escape(MarkOpen + MarkAppend)}[^{Regex.Escape(MarkOpen + MarkAppend)}]+{Regex.Escape(MarkClose)}\\s*[+-]?\\d*(\\.\\d*)?[Ee]?[+-]?\\d+";
            string VarValue;

            Inp.ForEach(x =>
            {
                if (Regex.IsMatch(x, CategoryPattern))
                    Res.Add(ExtractTrimAndParenthesize(x, MarkOpen + MarkAppend, MarkClose));
                else
                {
                    foreach (Match v in Regex.Matches(x, VariablePattern))
                    {
                        // Only matches whose trailing text parses as a number are listed; their
                        // output is the quoted name, three spaces and the value text.
                        if ((VarValue = ValidateAndExtractValue(v.Value, MarkClose)) != null)
                            Res.Add(ExtractTrimAndParenthesize(v.Value, MarkOpen + MarkAppend, MarkClose) + "   " + VarValue);
                    }
                }
            });

            return Res;
        }

        public static List<string> ExtractMonitorsInfoFromInpLines(List<string> Inp)
        {
            List<string> monitorLines = new List<string>();
            int lineIndex = -1;
            Inp.ForEach(l => {
                lineIndex++;
                // A monitor block can span lines, so following lines are joined on with no
                // separator until the text ends with ";" or "end" or the input runs out; the
                // joined lines are still visited later on their own.
                if (l.TrimStart().StartsWith("output name", StringComparison.CurrentCultureIgnoreCase))
                {
                    var i = lineIndex;
                    while (!l.TrimEnd().EndsWith(";") && !l.TrimEnd().EndsWith("end", StringComparison.CurrentCultureIgnoreCase) && Inp.Count > (i = i + 1))
                    {
                        l += Inp[i];
                    }
                    monitorLines.Add(l);
                }
            });

            return monitorLines;
        }

        public static List<string> ModifyInpValues(this List<string> Inp, string MarkOpen, string MarkAppend, string MarkClose, List<string> modifiedValues, string ccpPath)
        {
            var VariablePattern = $"{Regex.Escape(MarkOpen + MarkAppend)}[^{Regex.Escape(MarkOpen + MarkAppend)}]+{Regex.Escape(MarkClose)}\\s*[+-]?\\d*(\\.\\d*)?[Ee]?[+-]?\\d+";
            // Shared by reference across all lines so that modifiedValues is used in match order
            // over the whole input; ToList runs the lazy Select in line order.
            int valueIndex = 0;
            if (ccpPath != null)
                return Inp.Select(l => ModifyOrCopy(l, MarkClose, VariablePattern, modifiedValues, ref valueIndex, ccpPath)).ToList();
            else
                return Inp.Select(l => ModifyOrCopy(l, MarkClose, VariablePattern, modifiedValues, ref valueIndex)).ToList();
        }

        /// <summary>
        /// Takes the text between the first Open and the last Close; example: "[#a]" with "[#" and
        /// "]" gives o 0, start 2, c 3, so "a". Returns empty if either mark is absent or Close
        /// does not lie after Open.
        /// </summary>
        public static string SubStringBetween(string Input, string Open, string Close)
        {
            var o = Input.IndexOf(Open);
            var c = Input.LastIndexOf(Close);

            if (o < 0 || c < 0)
                return string.Empty;

            var start = o + Open.Length;
            if (c <= start) return string.Empty;
            else return Input.Substring(start, c - start);
        }

        private static string ExtractTrimAndParenthesize(string Input, string Open, string Close)
        {
            return "\"" + SubStringBetween(Input, Open, Close).Trim() + "\"";
        }

        private static string ValidateAndExtractValue(string Input, string Close)
        {
            // The value is everything after the last closing mark, including any leading spaces,
            // which are trimmed only from the returned text.
            var val = Input.Substring(Input.LastIndexOf(Close) + Close.Length);
            try
            {
                double.Parse(val, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture);
                return val.TrimStart();
            }
            catch (Exception) { }
            return null;
        }

        private static string ModifyOrCopy(string original, string markClose, string variablePattern, List<string> modifiedValues, ref int index)
        {
            string valueString;
            var result = original;
            // Matches hold positions in the original line, so each replacement's length change is
            // carried forward. Example: replacing "1.5" with "10.25" adds 2 to the start of every
            // later value.
            int shift = 0;
            foreach (Match v in Regex.Matches(original, variablePattern))
            {
                if ((valueString = ValidateAndExtractValue(v.Value, markClose)) != null)
                {
                    int start = v.Index + v.Length - valueString.Length + shift;
                    result = result.Remove(start, valueString.Length).Insert(start, modifiedValues[index]);
                    shift += modifiedValues[index++].Length - valueString.Length;
                }
            }
            return result;
        }

        private static string ModifyOrCopy(string original, string markClose, string variablePattern, List<string> modifiedValues, ref int index, string ccpPath)
        {
            // Any whitespace before FILENAME is consumed, and the optional quoted name is replaced
            // with the given path.
            var FilenamePattern = "\\s*FILENAME\\s*(\"[^\"]*\")?";
            string FilenameValue = $"  FILENAME \"{ccpPath}\"";
            return Regex.Replace(ModifyOrCopy(original, markClose, variablePattern, modifiedValues, ref index), FilenamePattern, FilenameValue);
        }
    }
}
