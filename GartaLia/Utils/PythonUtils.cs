/*
 * Hosts one IronPython engine, created in the static constructor, through which C# calls functions
 * in the VariationUtils Python scripts and gets their dynamic or Python-typed results back.
 */
using IronPython.Hosting;
using IronPython.Runtime;
using Microsoft.Scripting.Hosting;
using System.Collections.Generic;

namespace GartaLia.Utils
{
    public class PythonUtils
    {
        private static ScriptEngine pyEngine;
        static PythonUtils()
        {
            pyEngine = Python.CreateEngine();
            // Adding Lib and VariationUtils lets the scripts import from those folders.
            ICollection<string> paths = pyEngine.GetSearchPaths();
            paths.Add("Lib");
            paths.Add("VariationUtils");
            pyEngine.SetSearchPaths(paths);
        }

        public static dynamic InpToProjectVariables(string inpPath, string outDir) 
        {
            // Each call re-executes the script file in a new scope before calling its function, so
            // edits to the script take effect on the next call.
            dynamic py = pyEngine.ExecuteFile("VariationUtils/VariationUtils.py");
            return py.generate_variation_template(inpPath, outDir);
        }

        public static dynamic CheckSamples(string xmlPath, string outputs)
        {
            dynamic py = pyEngine.ExecuteFile("VariationUtils/utils/monitoring_utils.py");
            return py.map_candidates_to_mse(xmlPath, outputs);
        }

        public static PythonList GetCrossSectionAtTime(dynamic locations, double time, string outputs, dynamic meas)
        {
            dynamic py = pyEngine.ExecuteFile("VariationUtils/utils/monitoring_utils.py");
            return py.cross_section_at_time( locations, time, outputs, meas);
        }

        public static PythonTuple GetMonitorDefinitions( string xmlPath)
        {
            dynamic py = pyEngine.ExecuteFile("VariationUtils/utils/monitoring_utils.py");
            return py.parse_monitors_vs_measurements(xmlPath);
        }
    }
}
