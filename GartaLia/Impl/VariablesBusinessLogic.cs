/*
 * Builds a project's variable tree, either as a deep copy of the variables already held in the
 * project metadata or by parsing the project's .src file into categories holding numeric
 * variables. LoadProjectVariables picks the source, and SrcToVariableModel reads the lines once.
 * While reading, it keeps a path list of the open categories from the root down to the current
 * one. Each category line trims that path to its own depth, and each value line attaches to the
 * deepest open category. Lines that are neither a category nor end in a number are skipped.
 */
using GartaLia.CommonModels;
using GartaLia.Enums;
using GartaLia.Utils;
using NLog;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GartaLia.Impl
{
    public static class VariablesBusinessLogic
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The project's variables: a copy of the selection kept in the project, else read from the project's .src file
        /// </summary>
        public static List<DirectoryItem> LoadProjectVariables(ProjectMetadata metadata)
        {
            if (metadata.ProjectVariables != null)
            {
                return FileUtils.DeepClone(metadata.ProjectVariables);
            }

            var srcPath = Path.Combine(metadata.AbsoluteProjectPath, metadata.BaseName + ".src");
            logger.Debug("Loading project variables from {0}", srcPath);
            // A project with no .src file gets an empty list rather than an error.
            return File.Exists(srcPath)
                ? FileUtils.FileToStringList(srcPath).SrcToVariableModel(metadata.ProjectConfig[ConfigurationEnum.MARK_APPEND])
                : new List<DirectoryItem>();
        }

        /// <summary>
        /// Turns .src lines into a tree: "##name" is a category at the depth of its leading marks,
        /// "name"   value is a variable of the last category
        /// </summary>
        public static List<DirectoryItem> SrcToVariableModel(this List<string> srcLines, string markAppend)
        {
            var roots = new List<DirectoryItem>();
            var path = new List<DirectoryItem>();

            // An index loop is used because each variable records the 0-based index of its line in
            // SrcLineNo.
            for (int lineNo = 0; lineNo < srcLines.Count; lineNo++)
            {
                var line = srcLines[lineNo];
                var name = StringUtils.SubStringBetween(line, "\"", "\"");
                // A line whose last non-blank character is a quote holds only a quoted name, so it
                // is a category; a variable line carries its number after the closing quote.
                if (line.TrimEnd().EndsWith("\""))
                {
                    var depth = 0;
                    // Counts leading mark characters in whole marks. With markAppend "#" and name
                    // "##Loads", depth reaches 2 and 2 / 1 gives 2; with "##" and "####X", depth
                    // reaches 4 and 4 / 2 gives 2.
                    while (name.Substring(depth).StartsWith(markAppend))
                    {
                        depth += markAppend.Length;
                    }
                    depth /= markAppend.Length;
                    var category = new DirectoryItem { Name = name.Substring(depth * markAppend.Length).Trim() };
                    // Keeps only the ancestors above this depth. A depth of 0 or 1 empties the
                    // path, making a root. A depth deeper than the open path keeps the path whole,
                    // so the category nests just one level below the last one. For example, path
                    // [A, B, C] and "##D" leave [A], and D goes under A.
                    path = path.Take(depth - 1).ToList();
                    if (path.Count == 0)
                    {
                        // Only root categories get an id here, from an empty prefix and their
                        // index among the roots.
                        category.GenerateItemId(string.Empty, roots.Count);
                        roots.Add(category);
                    }
                    else
                    {
                        category.Parent = path.Last();
                        path.Last().AddDirItem(category);
                    }
                    path.Add(category);
                }
                else if (path.Count > 0 && double.TryParse(line.Substring(line.LastIndexOf("\"") + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                {
                    // The number after the last quote is parsed with the invariant culture, so
                    // "2.5e3" gives 2500 on any machine. Value lines that come before any category
                    // are dropped.
                    path.Last().AddDataItem(new DirectoryItem { Name = name, Value = value, SrcLineNo = lineNo, Parent = path.Last() });
                }
            }

            return roots;
        }
    }
}
