/*
 * Manages a project's files on disk: it creates a new project directory, imports inp and out
 * files, writes monitor data to a cco file and produces randomized sample files. Project creation
 * validates the metadata, resolves the absolute path, refuses an existing directory, then writes
 * the config, log, empty project file and dumped project data. Importing an inp file copies it in,
 * derives a src file and the variable and monitor models, writes the cco file, then deletes
 * earlier sample variants, out and fre files and clears IP coordinates. Sample generation reads
 * the src and inp files left by the import and writes per-sample files. Every public method reads
 * and mutates the ProjectMetadata passed in and persists it.
 */
using NLog;
using GartaLia.CommonModels;
using GartaLia.Enums;
using GartaLia.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GartaLia.Impl
{
    class ProjectFilesBusinessLogic
    {
        #region private props

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region private methods

        /// <summary>
        /// Builds the skeleton of a project: directory, config text file for the chosen language
        /// index, log file starting with the header, and an empty project.prj file.
        /// </summary>
        private static void InitializeProjectDirectory(string directory, Configuration config, int languageIndex = 0)
        {
            logger.Debug("Initializing project directory");

            // create directory
            Directory.CreateDirectory(directory);

            // create jalribex config file
            FileUtils.ConfigurationToInitTxtFile(directory, config, languageIndex);

            // create log file
            File.WriteAllLines(Path.Combine(directory, "project.log"), LogHeader());

            // create jalribex project file
            File.Create(Path.Combine(directory, "project.prj")).Dispose();
        }

        /// <summary>
        /// Checks the fields in a fixed order and stops at the first failure, so error holds only
        /// the first problem; a null metadata throws instead of returning false.
        /// </summary>
        private static bool ValidateCreateProjectInput(ProjectMetadata metadata, ref string error)
        {
            if (String.IsNullOrWhiteSpace(metadata.ProjectName))
            {
                error = "No name entered";
                return false;
            }

            if (String.IsNullOrWhiteSpace(metadata.Directory))
            {
                error = "No directory entered";
                return false;
            }

            if (String.IsNullOrWhiteSpace(metadata.BaseName))
            {
                error = "No base name entered";
                return false;
            }

            // Zero is accepted: PadLeft with width 0 leaves the sample number unpadded.
            if (0 > metadata.IndexLength)
            {
                error = "Invalid index length";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the cco header, whose COUNT equals the number of monitors, followed by one block
        /// per monitor in list order.
        /// </summary>
        private static List<string> MonitorsDataToCcoLines(List<MonitorData> monitors)
        {
            var allLines = new List<string>
            {
                "FILETYPE ATENA_MONITOR",
                "VERSION 0",
                "SPACE 2D",
                string.Empty,
                $"COUNT {monitors.Count}",
            };

            monitors.ForEach(m => { allLines.AddRange(MonitorToTextLines(m)); });

            return allLines;
        }

        /// <summary>
        /// Only id, name, value, unit and node come from the monitor; the other fields are fixed
        /// text. With null Values the values section stays empty but is still closed by " end" and
        /// the block by "END".
        /// </summary>
        private static List<string> MonitorToTextLines(MonitorData monitor)
        {
            var lines = new List<string>
            {
                string.Empty,
                "MONITOR",
                $" id {monitor.Id}",
                $" name {monitor.Name}",
                " coefficient 1.000",
                " location_type 1",
                " coordinates 1.1100 0.3500",
                " identification 7",
                $" value {monitor.Value}",
                " item Dof(2)",
                " index 2",
                $" unit {monitor.Unit}",
                $" location node {monitor.Node}",
                " values",
            };

            if (monitor.Values != null)
            {
                lines.AddRange(MonitorValuesToTextLines(monitor.Values));
            }

            lines.Add(" end");

            lines.Add("END");

            return lines;
        }

        /// <summary>
        /// One tab-separated line per entry in dictionary order, e.g. key Id 3, Step 1 with values
        /// [0.5, 2] gives "\t3\t1\t0.5\t2".
        /// </summary>
        private static List<string> MonitorValuesToTextLines(Dictionary<MonitorValue, List<double>> monitorValues)
        {
            return monitorValues.Select(v => $"\t{v.Key.Id}\t{v.Key.Step}\t{string.Join("\t", v.Value)}").ToList();
        }

        /// <summary>
        /// Writes the sample's src and randomized inp beside the project files, then copies both
        /// into a subfolder named after the sample; the ccp file is written only inside that
        /// subfolder.
        /// </summary>
        private static void WriteSampleFiles(List<string> generatedSrcLines, string sourceDirPath, string sampleName, Configuration config, List<string> inpLines, List<string> ccpLines)
        {
            var directoryPath = Path.Combine(sourceDirPath, sampleName);
            var srcPath = Path.Combine(sourceDirPath, sampleName + ".src");
            var inpPath = Path.Combine(sourceDirPath, sampleName + ".inp");
            string ccpPath = null;

            File.WriteAllLines(srcPath, generatedSrcLines);

            // Takes the text after the last quote on each line not ending in a quote, e.g. 'a "x"
            // 1.5e+000' gives "1.5e+000"; a line with no quote is kept whole, since LastIndexOf
            // returns -1 and the start becomes 0. These values drive ModifyInpValues.
            var srcComments = generatedSrcLines
                .FindAll(l => !l.TrimEnd().EndsWith("\""))
                .Select(v => v.Substring(v.LastIndexOf("\"") + "\"".Length).TrimStart())
                .ToList();

            Directory.CreateDirectory(directoryPath);

            if (ccpLines != null)
            {
                ccpPath = Path.Combine(directoryPath, sampleName + ".ccp");
                File.WriteAllLines(ccpPath, ccpLines);
            }

            GenerateRandomizedInpFile(
                config,
                inpLines,
                inpPath,
                srcComments,
                ccpPath);

            // Swapping the directory prefix points the copy into the sample subfolder; existing
            // copies are overwritten.
            File.Copy(srcPath, srcPath.Replace(sourceDirPath, directoryPath), true);
            File.Copy(inpPath, inpPath.Replace(sourceDirPath, directoryPath), true);
        }

        /// <summary>
        /// Sample indexes are zero-based, so one is added: BaseName "s", index 4, IndexLength 3
        /// gives "s005"; numbers longer than IndexLength are not cut.
        /// </summary>
        private static string GenerateSampleName(ProjectMetadata metadata, int sampleIndex)
        {
            return metadata.BaseName + (sampleIndex + 1).ToString().PadLeft(metadata.IndexLength, '0');
        }

        /// <summary>
        /// Uses the project's three mark settings to put the given values into the template inp
        /// lines, then writes the result to filePath.
        /// </summary>
        private static void GenerateRandomizedInpFile(Configuration config, List<string> inpLines, string filePath, List<string> modifiedValues, string ccpPath)
        {
            var resultingLines = inpLines.ModifyInpValues(
                config[ConfigurationEnum.MARK_OPEN],
                config[ConfigurationEnum.MARK_APPEND],
                config[ConfigurationEnum.MARK_CLOSE],
                modifiedValues,
                ccpPath);

            File.WriteAllLines(filePath, resultingLines);
        }

        /// <summary>
        /// The timestamp is local time formatted with the current culture.
        /// </summary>
        private static string[] LogHeader()
        {
            return new string[]
            {
                "-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-= -",
                "JALRIBEX Studio version BETA",
                $"Log started {DateTime.Now}"
            };
        }

        #endregion

        #region public methods

        /// <summary>
        /// The validation result is stored on the metadata before it is tested. The absolute path
        /// must be resolved before the existence check, which keeps an existing directory from
        /// being reused; any exception while writing files becomes false with an error message.
        /// </summary>
        public static bool InitializeProjectDirectory(ProjectMetadata metadata, ref string error)
        {
            if (!(metadata.IsValidCreateProjectInput = ValidateCreateProjectInput(metadata, ref error)))
            {
                logger.Error("Invalid create project input: {0}", error);
                return false;
            }

            metadata.SetAbsoluteProjectPath();

            logger.Debug("Initializing project directory {0}", metadata.AbsoluteProjectPath);

            if (Directory.Exists(metadata.AbsoluteProjectPath))
            {
                error = "Selected directory already exists";
                logger.Error("Directory {0} already exists", metadata.AbsoluteProjectPath);
                return false;
            }

            try
            {
                logger.Debug("Dumping project data do file");
                InitializeProjectDirectory(metadata.AbsoluteProjectPath, metadata.ProjectConfig, metadata.LanguageIndex);
                FileUtils.DumpProjectDataToFile(metadata, false);

                return true;
            }
            catch (Exception ex)
            {
                error = "Falied to initialize project directory";
                logger.Error(ex, error);

                return false;
            }
        }

        /// <summary>
        /// The inp is stored as BaseName.inp; copying is skipped when the source already is that
        /// path (ordinal, case-sensitive comparison). Exceptions are not caught here.
        /// </summary>
        public static void OnImportInpFile(string pathToSource, ProjectMetadata metadata)
        {
            var pathToInpFile = Path.Combine(metadata.AbsoluteProjectPath, metadata.BaseName + ".inp");

            logger.Debug("Importing inp file from path {0} started", pathToInpFile);

            if (!pathToSource.Equals(pathToInpFile))
            {
                File.Copy(pathToSource, pathToInpFile, true);
            }

            var inpLines = FileUtils.FileToStringList(pathToInpFile);

            var srcLines = inpLines.InpToSrc(
                metadata.ProjectConfig[ConfigurationEnum.MARK_OPEN],
                metadata.ProjectConfig[ConfigurationEnum.MARK_APPEND],
                metadata.ProjectConfig[ConfigurationEnum.MARK_CLOSE]);

            File.WriteAllLines(pathToInpFile.Replace(".inp", ".src"), srcLines);

            // Variables come from the src lines, monitors from the inp lines; Monitors must be set
            // before the cco file is written.
            metadata.ProjectVariables = srcLines.SrcToVariableModel(metadata.ProjectConfig[ConfigurationEnum.MARK_APPEND]);
            metadata.Monitors = inpLines.InpLinesToMonitorModels();

            logger.Debug("Writing monitors data to cco file");
            WriteMonitorsDataToCcoFile(metadata);

            // For each variant path returned, deletes the file and a directory of the same name
            // without ".inp", the layout WriteSampleFiles produces.
            FileUtils.FetchInpVariants(metadata)
                .ToList()
                .ForEach(f =>
                {
                    logger.Debug("Removing existing inp file {0}", f);

                    File.Delete(f);

                    var variantDirPath = f.Replace(".inp", string.Empty);

                    if (Directory.Exists(variantDirPath))
                    {
                        logger.Debug("Removing existing varinat directory {0}", variantDirPath);

                        Directory.Delete(variantDirPath, true);
                    }
                });

            if (metadata.OutFileLoaded)
            {
                File.Delete(Path.Combine(metadata.AbsoluteProjectPath, metadata.BaseName + ".out"));
            }

            Directory.GetFiles(metadata.AbsoluteProjectPath, "*.fre")
                .ToList()
                .ForEach(f => { File.Delete(f); });

            // IP coordinates are parsed from the out file, which may just have been deleted, so
            // they are cleared too.
            metadata.IpCoordinates = null;

            // Metadata is saved both as the project data file and as XML.
            FileUtils.DumpProjectDataToFile(metadata, false);
            XmlUtils.WriteXML(metadata);

            logger.Debug("OnImportInpFile finished");
        }

        /// <summary>
        /// Copies the out file in as BaseName.out unless it already is that path, parses it into
        /// IpCoordinates and saves the metadata.
        /// </summary>
        public static void OnImportOutFile(string pathToSource, ProjectMetadata metadata)
        {
            var pathToOutFile = Path.Combine(metadata.AbsoluteProjectPath, metadata.BaseName + ".out");

            logger.Debug("OnImportOutFile started");

            if (!pathToSource.Equals(pathToOutFile))
            {
                File.Copy(pathToSource, pathToOutFile, true);
            }

            var outLines = FileUtils.FileToStringList(pathToOutFile);

            logger.Debug("Parsing out file and assigning it to metadata");
            metadata.IpCoordinates = outLines.ParseOutFile();

            FileUtils.DumpProjectDataToFile(metadata, false);

            logger.Debug("OnImportOutFile finished");
        }

        /// <summary>
        /// Each list in randomizedValues and each field's list of lists needs at least sampleCount
        /// entries, or indexing throws; a sampleCount of zero writes no sample files.
        /// </summary>
        public static void GenerateRandomizedSampleFiles(
            ProjectMetadata metadata,
            Dictionary<DirectoryItem, List<double>> randomizedValues,
            Dictionary<DirectoryItem, List<List<double>>> randomFields,
            int sampleCount)
        {
            logger.Debug("Generating randomized sample files started");

            var srcPath = Path.Combine(metadata.AbsoluteProjectPath, metadata.BaseName + ".src");
            var inpPath = Path.Combine(metadata.AbsoluteProjectPath, metadata.BaseName + ".inp");
            var srcLines = FileUtils.FileToStringList(srcPath);
            var inpLines = FileUtils.FileToStringList(inpPath);
            // Enumerable.Repeat yields the same list each time, so each sample gets its own copy
            // and edits for one sample leave the others untouched.
            var targetLines = new List<List<string>>(Enumerable.Repeat(srcLines, sampleCount).Select(s => new List<string>(s)));
            List<List<string>> ccpLines = null;

            logger.Debug("Parsing src file");

            foreach (var randVarEntry in randomizedValues)
            {
                // The value is the last space-separated token of the variable's src line.
                var valueInFile = srcLines[randVarEntry.Key.SrcLineNo]
                    .Split(' ')
                    .Last()
                    .TrimStart();

                // Substitution happens only when that token parses and equals the value stored for
                // the variable, so a line that no longer matches is left unchanged.
                if (double.TryParse(valueInFile, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) &&
                    value == randVarEntry.Key.Value.Value)
                {
                    for (int i = 0; sampleCount > i; i++)
                    {
                        // Formats with "e" in invariant culture, e.g. 0.25 becomes
                        // "2.500000e-001".
                        targetLines[i][randVarEntry.Key.SrcLineNo] = srcLines[randVarEntry.Key.SrcLineNo]
                            .Replace(valueInFile, randVarEntry.Value[i].ToString("e", CultureInfo.InvariantCulture));
                    }
                }
            }

            // ccp lines are built only when random fields exist and IP coordinates are loaded;
            // field keys are named "Parent.Name" and the result is indexed by sample.
            if (0 < randomFields.Count &&
                metadata.IpCoordinates != null &&
                0 < metadata.IpCoordinates.Count)
            {
                var ipCoordinates = metadata.IpCoordinates;
                ccpLines = ipCoordinates.AddToMatched(
                    randomFields.Keys.Select(k => $"{k.Parent.Name}.{k.Name}").ToList(),
                    randomFields.Values.ToList());
            }

            logger.Debug("Generating sample files");

            targetLines.ForEach(x =>
            {
                // Each copy is a distinct list object, so IndexOf's reference match gives the
                // sample's position.
                var index = targetLines.IndexOf(x);
                var sampleName = GenerateSampleName(metadata, index);

                WriteSampleFiles(
                    x,
                    metadata.AbsoluteProjectPath,
                    sampleName,
                    metadata.ProjectConfig,
                    inpLines,
                    ccpLines?[index]);
            });

            logger.Debug("Generating randomized sample files finished");
        }

        /// <summary>
        /// Writes BaseName.cco from metadata.Monitors, which must not be null.
        /// </summary>
        public static void WriteMonitorsDataToCcoFile(ProjectMetadata metadata)
        {
            File.WriteAllLines(
                Path.Combine(metadata.AbsoluteProjectPath, metadata.BaseName + ".cco"),
                MonitorsDataToCcoLines(metadata.Monitors));
        }

        #endregion
    }
}
