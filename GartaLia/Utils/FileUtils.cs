/*
 * Reads text and Excel sheets into semicolon-joined lines, parses them into number pairs, and
 * manages project folders under ProjectMetadata.ProjectPath. Each project folder holds a
 * BinaryFormatter-serialized project.meta, and the loaded list is cached in
 * ProjectsViewModel.CachedProjects. That cache is rebuilt on a background task after
 * DumpProjectDataToFile and after rename or delete events from the watcher. CacheLock keeps meta
 * writes and reloads from overlapping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using GartaLia.CommonModels;
using System.Runtime.Serialization.Formatters.Binary;
using GartaLia.ViewModels;
using System.Threading.Tasks;
using NLog;

namespace GartaLia.Utils
{
    public static class FileUtils
    {
        private static FileSystemWatcher watcher;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        public static List<string> FileToStringList(string path)
        {
            List<string> lines = new List<string>();
            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            using (StreamReader sr = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    lines.Add(line);
                }

                return lines;
            }
        }
        public static List<string> ExcelToStringList(string path)
        {
            using (ExcelPackage xlFile = new ExcelPackage(new FileInfo(path)))
            {
                ExcelWorksheet worksheet = xlFile.Workbook.Worksheets.First();
                List<string> lines = new List<string>();

                int rows = worksheet.Dimension.End.Row;
                int cols = worksheet.Dimension.End.Column;

                for (int i = 1; i <= rows; ++i)
                {
                    // Empty cells become empty strings so column positions survive the join; a row
                    // of 1, empty, 3 becomes "1;;3".
                    var enabled = from c in worksheet.Cells[i, 1, i, cols] select c.Value == null ? string.Empty : c.Value.ToString();
                    lines.Add(string.Join(";", enabled));
                }
                return lines;
            }
        }

        public static Dictionary<double, double> StringListToDouble(List<string> stringList)
        {
            // Each part parses with the current culture, failures becoming NaN; lines whose first
            // part is NaN, such as a header, are dropped. "0.5;2" gives 0.5 to 2, and repeated
            // keys make ToDictionary throw.
            return stringList.Select(l => l.Split(new[] { ";" }, StringSplitOptions.None))
                    .Select(l => l.Select(s => double.TryParse(s, out double d) ? d : double.NaN).ToList())
                    .Where(l => !l.First().Equals(double.NaN))
                    .ToDictionary(l => l[0], l => l[1]);
        }

        public static void ConfigurationToInitTxtFile(string directory, Configuration config, int languageIndex = 0)
        {
            File.WriteAllText(Path.Combine(directory, "init.txt"), config.ToKeyValueLines(languageIndex));
        }

        public static void DumpProjectDataToFile(ProjectMetadata objectToDump, bool append = false)
        {
            // The lock is released before AsyncCacheProjectList, whose task takes the same lock
            // itself.
            lock (CacheLock)
            using (Stream stream = File.Open(Path.Combine(objectToDump.AbsoluteProjectPath, "project.meta"), append ? FileMode.Append : FileMode.Create))
            {
                binaryFormatter.Serialize(stream, objectToDump);
            }
            AsyncCacheProjectList();
        }

        public static List<ProjectMetadata> LoadAndParseAllProjectFiles()
        {
            var allProjectFiles = GetProjectFiles();
            // Null means the project root could not be listed, unlike an empty list.
            if (allProjectFiles is null)
            {
                return null;
            }
            // Files are read in parallel, so result order is not fixed; unreadable files yield
            // null and are left out.
            return allProjectFiles
                        .AsParallel()
                        .Select(f => FromBinaryFileToObject(f))
                        .Where(p => p != null)
                        .ToList();
        }

        private static IEnumerable<string> GetProjectFiles()
        {
            try {
                // Only direct subfolders of the project root are searched for project.meta.
                return Directory.GetDirectories(ProjectMetadata.ProjectPath)
                        .AsParallel()
                        .SelectMany(d => Directory.GetFiles(d, "project.meta"));
            }
            catch (Exception)
            {
                return null;
            }
            
        }

        public static bool ClearResultFiles(string dirName)
        {
            logger.Debug($"Clearing result files at {dirName}");
            try
            {
                var resultFiles = Directory.GetFiles(dirName, "monitors.csv", SearchOption.AllDirectories).ToList();
                resultFiles.ForEach(f => File.Delete(f));
                // The search is recursive; true only when at least one file was found and deleted,
                // and files deleted before an error stay deleted.
                return 0 < resultFiles.Count;
            }
            catch (Exception e)
            {
                logger.Error(e.Message);
                return false;
            }
        }

        public static void DeleteProject(string directory)
        {
            Directory.Delete(directory, true);
        }

        public static IEnumerable<string> FetchInpVariants(ProjectMetadata project)
        {
            string originalInp = $"{project.BaseName}.inp";
            // Matches files starting with BaseName and drops BaseName.inp itself, so for BaseName
            // "beam", "beam.inp" is skipped and "beam7.inp" kept.
            return Directory.GetFiles(project.AbsoluteProjectPath, $"{project.BaseName}*.inp")
                            .Where(f => !f.EndsWith(originalInp));
        }

        /// <summary>
        /// Keys are the numeric suffix left after removing BaseName: "beam12.inp" maps to 12; a
        /// non-numeric suffix makes int.Parse throw.
        /// </summary>
        public static Dictionary<int, string> MapInpVariants(ProjectMetadata project) => FetchInpVariants(project).ToDictionary(k => int.Parse(Path.GetFileNameWithoutExtension(k)
                                                                                                                               .Replace(project.BaseName, string.Empty)),
                                                                                                                    v=> v);

        public static bool DeleteResultFolders(ProjectMetadata project)
        {
            try
            {
                // Every folder whose name starts with BaseName is removed recursively; a failure
                // returns false and leaves earlier deletions in place.
                Directory.GetDirectories(project.AbsoluteProjectPath, project.BaseName + "*")
                   .ToList()
                   .ForEach(d => Directory.Delete(d, true));

                return true;
            }
            catch
            {
                return false;
            }
        }

        public static void AsyncCacheProjectList()
        {
            // Runs on the thread pool holding CacheLock for the whole reload; a null result is
            // stored as is, and faults are only logged.
            Task.Run(() => {
                lock (CacheLock)
                {
                    var updated = LoadAndParseAllProjectFiles();
                    ProjectsViewModel.CachedProjects = updated;
                    return updated;
                }
            }).ContinueWith(t => logger.Error(t.Exception, "Reloading project files failed"), TaskContinuationOptions.OnlyOnFaulted);
        }

        public static void WatchForChanges()
        {
            // Watches only the project root, and only for renames and deletions.
            watcher = new FileSystemWatcher(ProjectMetadata.ProjectPath);
            watcher.Renamed += new RenamedEventHandler(Renamed);
            watcher.Deleted += new FileSystemEventHandler(Deleted);
            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Round-trips obj through BinaryFormatter, so every object in its graph must be
        /// serializable.
        /// </summary>
        public static T DeepClone<T>(this T obj)
        {
            using (var ms = new MemoryStream())
            {
                binaryFormatter.Serialize(ms, obj);
                ms.Position = 0;

                return (T)binaryFormatter.Deserialize(ms);
            }
        }

        private static readonly BinaryFormatter binaryFormatter = new BinaryFormatter();
        private static readonly object CacheLock = new object();

        private static ProjectMetadata FromBinaryFileToObject(string filePath)
        {
            logger.Debug("Deserializing binary file to object started");
            try
            {
                using (Stream stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    ProjectMetadata meta = (ProjectMetadata)binaryFormatter.Deserialize(stream);
                    // Directory comes from the containing folder, so ".../alpha/project.meta"
                    // gives "alpha"; it is set before SetAbsoluteProjectPath runs.
                    meta.Directory = Path.GetFileName(Path.GetDirectoryName(filePath));
                    meta.SetAbsoluteProjectPath();
                    return meta;
                }
            }
            catch(Exception e)
            {
                // Errors are logged and null returned so one bad file does not stop the load.
                logger.Error(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Watcher events arrive on a background thread; both handlers just start a reload.
        /// </summary>
        private static void Renamed(object sender, RenamedEventArgs e)
        {
            logger.Debug("Filesystem watcher caught remane event, reloading project files");
            AsyncCacheProjectList();
        }

        private static void Deleted(object sender, FileSystemEventArgs e)
        {
            logger.Debug("Filesystem watcher caught delete event, reloading project files");
            AsyncCacheProjectList();
        }
    }
}
