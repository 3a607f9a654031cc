/*
 * Pushes a selection of project variables into the routines exposed through Methods and reads the
 * generated samples back. SortVariablesAndLoadToFreet flattens the selected tree and registers
 * categories, random variables and, when integration-point coordinates are given, random fields.
 * ExecuteFreetAndReturnSimulationCount then runs and saves, returning the simulation count.
 * GetRandomizedValues and GetRandomizedFields read the samples back, using the grouped list
 * returned by the load step and that count. Every category, variable, field and simulation index
 * passed to Methods is 1-based and taken from list positions, so the read methods depend on
 * getting the load step's list in the same order.
 */
using NLog;
using GartaLia.CommonModels;
using GartaLia.Enums;
using GartaLia.Utils;
using static GartaLia.Utils.FreetUtils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Unity.Interception.Utilities;

using static GartaLia.Impl.GraphBusinessLogic;

namespace GartaLia.Impl {
    class RandomizationBusinessLogic {

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();


        public static void LoadFileToFreet(string file) {
            logger.Debug("Loading file to Freet started");
            if (File.Exists(file)) {
                Methods.LoadFile(file);
                logger.Debug("File loaded");
            } else {
                logger.Debug("File does not exist");
            }
            logger.Debug("Loading file to Freet finished");
        }

        /// <summary>
        /// Each outer key's Value becomes a result variable name, and its Key is not used. Entries
        /// whose inner map is null are dropped before counting, so the count set first matches the
        /// number of names and values sent afterwards.
        /// </summary>
        public static void LoadResultsToFreet(Dictionary<KeyValuePair<string, string>, Dictionary<int, Dictionary<CommonModels.MonitorValue, double>>> monitorMap) {
            logger.Debug("Loading results to Freet started");
            var convertedRes = monitorMap.Where(m => m.Value != null)
                .ToDictionary(m => m.Key, m => GenerateHistogramValues(m.Value, HistogramTypeEnum.AbsMax, 0.0));
            Methods.SetCountResultVariables(convertedRes.Count);
            var i = 0;
            logger.Debug("Setting {0} result variables", convertedRes.Count);
            convertedRes.ToList().ForEach(entry => {
                // The pre-increment gives the first result variable index 1, and the lambdas below
                // share that counter.
                Methods.SetResultVariableName(++i, entry.Key.Value);
                entry.Value.ToList().ForEach(r => {
                    logger.Debug("Setting variable no. {0} with name {1} with value {2}", r.Key, entry.Key.Value, r.Value);
                    // r.Key, an integer key of the converted histogram map, is passed straight
                    // through as the second index.
                    Methods.SetResultVariable(i, r.Key, r.Value);
                });
            });
            logger.Debug("Loading results to Freet finished");
        }

        public static int ExecuteFreetAndReturnSimulationCount(string file) {
            logger.Debug("Executing Freet");
            try {
                // Both a false return here and any exception below are reported as -1 rather than
                // a simulation count.
                if (!Methods.RunWnd()) {
                    logger.Error("Could not run Freet");
                    return -1;
                }
                Methods.SaveFile(file);
                if (File.Exists(file)) {
                    // For example, "model.fre" is copied to "model_bkp.fre", replacing any earlier
                    // backup.
                    File.Copy(file, file.Replace(".fre", "_bkp.fre"), true);
                }
                logger.Debug("Freet execution finished");
                return Methods.GetCountSimulations();
            } catch (Exception e) {
                logger.Error(e);
                return -1;
            }
        }

        public static List<Dictionary<RandomizationTypeEnum, List<DirectoryItem>>> SortVariablesAndLoadToFreet(List<DirectoryItem> projectVariables, Dictionary<List<int>, List<double>> ipCoords) {
            logger.Debug("Loading variables to Freet started");
            // FlattenTree reassigns DataItems on the items it keeps, so it works on a deep clone
            // to leave the caller's tree untouched.
            var selectedItems = FlattenTree(FileUtils.DeepClone(projectVariables));
            var catCount = selectedItems.Count;
            // An empty selection is only logged, and zero categories are still registered.
            if (catCount == 0) {
                logger.Error("List of project variables empty");
            }
            Methods.SetCountCategories(catCount);
            if (ipCoords == null || ipCoords.Count == 0) {
                logger.Debug("Fields not available, loading selection as random variables");
                LoadSelectedVariablesToFreet(selectedItems);
                // With no coordinates, every category maps only its Variable list. The list order
                // matches the category indices used while loading.
                return selectedItems.Select(i => new Dictionary<RandomizationTypeEnum, List<DirectoryItem>> { { RandomizationTypeEnum.Variable, i.DataItems } }).ToList();
            }
            logger.Debug("Loading variables and fields");
            return LoadSelectedVariablesAndFields(selectedItems, ipCoords);
        }

        public static Dictionary<DirectoryItem, List<double>> GetRandomizedValues(List<Dictionary<RandomizationTypeEnum, List<DirectoryItem>>> selectedItems, int simulationCount) {
            logger.Debug("Reading ranodmized variables from FREET");
            var res = new Dictionary<DirectoryItem, List<double>>();
            selectedItems
                .Where(i => i.ContainsKey(RandomizationTypeEnum.Variable))
                .ForEach(i => {
                    i[RandomizationTypeEnum.Variable].ForEach(di => {
                        // Category index is the group's position plus one and variable index its
                        // position within the Variable list plus one, matching
                        // LoadRandomVariables. Dictionary.Add throws if the same item is met
                        // twice.
                        res.Add(di, GetAllGeneratedValues(selectedItems.IndexOf(i) + 1, i[RandomizationTypeEnum.Variable].IndexOf(di) + 1, simulationCount));
                    });
                });
            return res;
        }

        public static Dictionary<DirectoryItem, List<List<double>>> GetRandomizedFields(List<Dictionary<RandomizationTypeEnum, List<DirectoryItem>>> selectedItems, int simulationCount, Dictionary<List<int>, List<double>> ipCoords) {
            logger.Debug("Reading randomized fields from FREET");
            var res = new Dictionary<DirectoryItem, List<List<double>>>();
            if (ipCoords != null && ipCoords.Count != 0) {
                // One unmanaged buffer of ipCoords.Count doubles is reused for every field and
                // simulation. Each read is copied out before the next call overwrites it.
                IntPtr fields = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(double)) * ipCoords.Count);
                try {
                    selectedItems
                    .Where(i => i.ContainsKey(RandomizationTypeEnum.Field))
                    .ForEach(i => {
                        i[RandomizationTypeEnum.Field].ForEach(di => {
                            res.Add(di, GetAllGeneratedFields(selectedItems.IndexOf(i) + 1, i[RandomizationTypeEnum.Field].IndexOf(di) + 1, simulationCount, ipCoords.Count, fields));
                        });
                    });
                } finally {
                    Marshal.FreeHGlobal(fields);
                }
            }
            return res;
        }

        /// <summary>
        /// Recursive. A selected item with selected child groups is replaced by its flattened
        /// children, and its own data items are ignored. Otherwise it is kept only if it has
        /// selected data items, which are then trimmed to the selected ones. Selected items with
        /// neither are dropped.
        /// </summary>
        public static List<DirectoryItem> FlattenTree(List<DirectoryItem> itemList) {
            var selectedItems = FilterSelected(itemList);
            var res = new List<DirectoryItem>();
            selectedItems.ForEach(i => {
                if (HasSelectedGroups(i)) {
                    res.AddRange(FlattenTree(i.DirectoryItems));
                } else if (HasSelectedItems(i)) {
                    i.DataItems = FilterSelected(i.DataItems);
                    res.Add(i);
                }
            });
            return res;
        }

        private static void LoadSelectedVariablesToFreet(List<DirectoryItem> selectedItems) {
            selectedItems.ForEach(i => {
                    var catIndex = selectedItems.IndexOf(i) + 1;
                    Methods.SetCategory(catIndex, i.DataItems.Count, 0, i.Name);
                    LoadRandomVariables(catIndex, i.DataItems);
                });
        }

        private static List<Dictionary<RandomizationTypeEnum, List<DirectoryItem>>> LoadSelectedVariablesAndFields(List<DirectoryItem> selectedItems, Dictionary<List<int>, List<double>> ipCoords) {
            var zList = new List<double>() { 0 };
            // Only the first entry decides whether a zero is appended, and the decision applies to
            // all entries. For example, (1.5, 2.0) becomes (1.5, 2.0, 0.0), flattened into one
            // array of x, y, z triples.
            var coordArray = ipCoords.Values.SelectMany(coords => 2 == ipCoords.First().Value.Count ? coords.Concat(zList) : coords).ToArray();//if 2D ip points, add additional zero for z coord
            // Pinning keeps the array's address fixed while the pointer is handed to
            // SetRandomField. It is released in the finally block below.
            var pin = GCHandle.Alloc(coordArray, GCHandleType.Pinned);
            IntPtr points = Marshal.UnsafeAddrOfPinnedArrayElement(coordArray, 0);
            // Each category's data items are grouped by RandomizationType. Variables and fields
            // are then numbered from 1 separately within that category.
            var sorted = selectedItems.Select(i => new KeyValuePair<string, Dictionary<RandomizationTypeEnum, List<DirectoryItem>>>(i.Name, i.DataItems.GroupBy(d => d.RandomizationType).ToDictionary(e => e.Key, e => e.ToList()))).ToList();
            try {
                sorted.ForEach(i => {
                    var catIndex = sorted.IndexOf(i) + 1;
                    var variables = i.Value.ContainsKey(RandomizationTypeEnum.Variable) ? i.Value[RandomizationTypeEnum.Variable] : new List<DirectoryItem>();
                    var fields = i.Value.ContainsKey(RandomizationTypeEnum.Field) ? i.Value[RandomizationTypeEnum.Field] : new List<DirectoryItem>();
                    Methods.SetCategory(catIndex, variables.Count, fields.Count, i.Key);
                    LoadRandomVariables(catIndex, variables);
                    LoadRandomFields(catIndex, fields, ipCoords.Count, points);
                });
            } finally {
                pin.Free();
            }
            return sorted.Select(s => s.Value).ToList();
        }

        private static void LoadRandomFields(int categoryIndex, List<DirectoryItem> fields, int size, IntPtr points) {
            // Field value and a tenth of it are passed. For example, a value of 200 passes 200 and
            // 20. The same point pointer and size are shared by all fields.
            fields.ForEach(f => { Methods.SetRandomField(categoryIndex, fields.IndexOf(f) + 1, f.Name, size, points, f.Value.Value, 0.1 * f.Value.Value, 0.1, 0.1, 0.1); });
        }

        private static void LoadRandomVariables(int categoryIndex, List<DirectoryItem> variables) {
            // Same pattern as fields. A value of 50 passes 50 and 5.
            variables.ForEach(v => { Methods.SetRandomVariable(categoryIndex, variables.IndexOf(v) + 1, v.Name, v.Value.Value, 0.1 * v.Value.Value, 0); });
        }

        private static List<double> GetAllGeneratedValues(int numCat, int numVar, int simulationCount) {
            // Simulations are numbered 1 to simulationCount. A count of 0 gives an empty list, and
            // a negative count, such as the -1 failure result, makes Enumerable.Range throw.
            return Enumerable.Range(1, simulationCount).Select(i => Methods.GetSimulation(numCat, numVar, i)).ToList();
        }

        private static List<List<double>> GetAllGeneratedFields(int numCat, int numField, int simulationCount, int coordsCount, IntPtr fields) {
            var resList = new List<List<double>>();
            // One array is reused for every simulation. ToList copies it, so each simulation keeps
            // its own values.
            var coords = new double[coordsCount];
            // The loop is 0-based, but the simulation number passed on is 1-based.
            for (var simulation = 0; simulationCount > simulation; simulation++) {
                Methods.GetFieldSimulation(numCat, numField, simulation + 1, fields);
                Marshal.Copy(fields, coords, 0, coordsCount);
                resList.Add(coords.ToList());
            }
            return resList;
        }

        private static bool HasSelectedGroups(DirectoryItem item) {
            return item.DirectoryItems.Exists(i => i.IsSelected);
        }

        private static bool HasSelectedItems(DirectoryItem item) {
            return item.DataItems.Exists(i => i.IsSelected);
        }

        /// <summary>
        /// FindAll returns a new list, so callers can reassign it without changing the original
        /// list.
        /// </summary>
        private static List<T> FilterSelected<T>(List<T> allItems) where T : DirectoryItem {
            return allItems.FindAll(i => i.IsSelected);
        }

    }
}
