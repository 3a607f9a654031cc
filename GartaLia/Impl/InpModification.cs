/*
 * Adds random-field material blocks to a list of input-file lines and points element groups at
 * them. modifyInpFile runs only when no line already holds the "CCMaterialWithRandomFields" type.
 * findBlocks collects the existing material ids, and the new ids continue from the highest one.
 * Each generated block is inserted just before the "JOINT COORDINATES" line. swapId then rewrites
 * ELEMENT GROUP lines that used the base material, so they use the new id. The list passed in is
 * changed in place and returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NLog;


namespace GartaLia.Impl
{
    public class InpModification
    {
        static readonly Logger logger = LogManager.GetCurrentClassLogger();
        static string materialIdRegex = "^MATERIAL\\s+ID\\s+\\d+";
        static string idExtractRegex = "\\s\\d+";

        static string matchMaterialRegex = "MATERIAL\\s+{0}\\s";


        /// <summary>
        /// Maps the index of each "MATERIAL ID n" line to n. The key is looked up by the
        /// single-spaced text "MATERIAL ID " + n, so a line spaced any other way gets index -1.
        /// </summary>
        static Dictionary<int, int> findBlocks(List<string> fileLines)
        {
            return fileLines.Where(l => Regex.IsMatch(l, materialIdRegex)).Select(l => int.Parse(Regex.Match(l, idExtractRegex).Value)).ToDictionary(l => fileLines.IndexOf("MATERIAL ID " + l), l => l);
        }

        /// <summary>
        /// Always returns seven lines (blank line, header, four properties, terminator). The
        /// caller's 7 * index offset depends on this count.
        /// </summary>
        static List<string> generateBlock(int materialId, int baseValue)
        {
            return new List<string> { "", "MATERIAL ID " + materialId, "  NAME \"Material With Random Fields\"", "  TYPE \"CCMaterialWithRandomFields\"", "  BASE " + baseValue, "  FILENAME \"\"", " ;" };
        }

        /// <summary>
        /// Returns the index of the first line whose trimmed text equals "JOINT COORDINATES", or
        /// the list's Count if no line matches.
        /// </summary>
        static int findIndexToAdd(List<string> fileLines)
        {
            int addIndex = 0;
            foreach (var line in fileLines)
            {
                if (line.Trim() == "JOINT COORDINATES")
                {
                    break;
                }
                addIndex++;
            }

            return addIndex;
        }

        /// <summary>
        /// On ELEMENT GROUP lines only, replaces "MATERIAL &lt;baseValue&gt; " with the new id. For
        /// example, base 2 and new id 5 turn "MATERIAL 2 " into "MATERIAL 5 ".
        /// </summary>
        static void swapId(List<string> fileLines, int baseValue, int newId)
        {
            for (int i = 0; i < fileLines.Count; i++)
            {
                if (fileLines[i].Contains("ELEMENT GROUP") && Regex.IsMatch(fileLines[i], string.Format(matchMaterialRegex, baseValue)))
                {
                    fileLines[i] = Regex.Replace(fileLines[i], string.Format(matchMaterialRegex, baseValue), "MATERIAL " + newId + " ");
                }
            }
        }

        public static List<string> modifyInpFile(List<string> fileLines, List<int> baseValues)
        {
            logger.Debug("Modifying inp file started for {0} base values", baseValues.Count);

            // leave file untouched if block is already inserted
            if (!fileLines.Any(l => l.Contains("CCMaterialWithRandomFields")))
            {
                logger.Debug("CCMaterialWithRandomFields not found, block insertion started");

                //generate indexes for headers(top level blocks)
                var paths = findBlocks(fileLines);

                // New ids start one above the largest existing id. Max needs at least one material
                // block in the file.
                var lastOne = paths.Values.Max() + 1;

                var index = 0;
                string foundfield = fileLines.Find(l => l.TrimStart().StartsWith("JOINT COORDINATES"));
                int indexToAdd = fileLines.IndexOf(foundfield);
                foreach (var baseValue in baseValues)
                {
                    // Each block lands right after the ones inserted before it. With JOINT
                    // COORDINATES at index 40, block 0 fills 40–46 and block 1 starts at 47.
                    fileLines.InsertRange(indexToAdd + (7 * index), generateBlock(lastOne + index, baseValue));
                    swapId(fileLines, baseValue, lastOne + index);
                    index++;
                }
            }

            return fileLines;
        }
    }
}
