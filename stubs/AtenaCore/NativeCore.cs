// Stand-in for the Atena native core (solver, material library, OpenGL post-processor), which is a host program
// that can't be had here. It holds the native structs the managed layer points at and the functions it calls:
// a material point of isotropic linear elasticity (CC3DElastIsotropic), a model's functions (the elastic material uses
// none), a result model for the post-processor, a solver run of an .inp that writes its output files. Renderer calls
// draw nothing; the licence always reports expired.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>Native model: result points, each x, y, z, tributary area, then the stress tensor xx, yy, zz, xy, yz, xz.</summary>
public unsafe struct CCFEModel
{
    public const int PointSize = 10;
    public int PointCount;
    public double* Points;
}

public unsafe struct CCPostProcess
{
    public CCFEModel* Model;
    public fixed int ColorScaleTypes[4];
    public fixed byte DrawIsoAreas[4];
    public fixed double Extents[3];
}

public unsafe struct CoordinateArray
{
    public int Count;
    public double* Values;

    /// <summary>1-based access, as the native arrays are.</summary>
    public static double* ElementAt(CoordinateArray* array, int index)
    {
        return array->Values + (index - 1);
    }
}

public static unsafe class NativeCore
{
    public static int maxOutputRecordLength = 256;

    private static readonly string[][] dataCatalogue =
    {
        new[] { "NODES", "VECTOR", "Coordinates", "X", "Y", "Z" },
        new[] { "INTEGRATION_POINTS", "SCALAR", "Tributary Area", "A" },
        new[] { "INTEGRATION_POINTS", "TENSOR", "Stress", "sigma_xx", "sigma_yy", "sigma_zz", "tau_xy", "tau_yz", "tau_xz" },
    };

    /// <summary>Ids of the functions defined in each model</summary>
    private static readonly Dictionary<IntPtr, HashSet<int>> functionIds = new Dictionary<IntPtr, HashSet<int>>();

    public static byte IsLicenseExpired() { return 1; }

    public static void SetupTestModelImmediate() { }
    public static void RenderTestModelImmediate() { }
    public static void RenderTestModelDisplayLists() { }
    public static void RenderTestModelVertexArrays() { }
    public static void RenderTestModelVertexBufferObject() { }
    public static void RenderTestModelVboAndIbo() { }
    public static void ClearIntersectionInfo(CCPostProcess* postProcess, int id) { }
    public static void ChangeFlagForAllNodes(CCPostProcess* postProcess, uint flag, int setFlag, int recursive) { }

    public static CCFEModel* CreateFEModel()
    {
        CCFEModel* model = (CCFEModel*)Marshal.AllocHGlobal(sizeof(CCFEModel));
        model->PointCount = 0;
        model->Points = null;
        return model;
    }

    /// <param name="stress">xx, yy, zz, xy, yz, xz</param>
    public static void AddResultPoint(CCFEModel* model, double x, double y, double z, double area, double[] stress)
    {
        int size = (model->PointCount + 1) * CCFEModel.PointSize * sizeof(double);
        model->Points = (double*)(model->Points == null ? Marshal.AllocHGlobal(size) : Marshal.ReAllocHGlobal((IntPtr)model->Points, (IntPtr)size));
        double* p = model->Points + model->PointCount * CCFEModel.PointSize;
        p[0] = x; p[1] = y; p[2] = z; p[3] = area;
        for (int i = 0; i < 6; i++)
            p[4 + i] = stress[i];
        model->PointCount++;
    }

    /// <summary>Defines a function of the model; each id is defined once.</summary>
    public static bool AddFunction(CCFEModel* model, int id, string name, string type, string details, out string error)
    {
        HashSet<int> ids;
        if (!functionIds.TryGetValue((IntPtr)model, out ids))
            functionIds[(IntPtr)model] = ids = new HashSet<int>();
        error = ids.Add(id) ? null : "Function " + id + " (" + name + ") is already defined";
        return error == null;
    }

    public static void ReleaseFEModel(CCFEModel* model)
    {
        functionIds.Remove((IntPtr)model);
        if (model->Points != null)
            Marshal.FreeHGlobal((IntPtr)model->Points);
        Marshal.FreeHGlobal((IntPtr)model);
    }

    public static CCPostProcess* CreatePostProcess(CCFEModel* model)
    {
        CCPostProcess* postProcess = (CCPostProcess*)Marshal.AllocHGlobal(sizeof(CCPostProcess));
        *postProcess = default(CCPostProcess);
        postProcess->Model = model;
        RefreshFeModelDimension(postProcess);
        return postProcess;
    }

    public static void ReleasePostProcess(CCPostProcess* postProcess)
    {
        Marshal.FreeHGlobal((IntPtr)postProcess);
    }

    public static byte RefreshFeModelDimension(CCPostProcess* postProcess)
    {
        CCFEModel* model = postProcess->Model;
        if (model == null || model->PointCount == 0)
            return 0;
        for (int axis = 0; axis < 3; axis++)
        {
            double min = double.MaxValue, max = double.MinValue;
            for (int i = 0; i < model->PointCount; i++)
            {
                double value = model->Points[i * CCFEModel.PointSize + axis];
                min = Math.Min(min, value);
                max = Math.Max(max, value);
            }
            postProcess->Extents[axis] = max - min;
        }
        return 1;
    }

    public static double GetModelSize(CCPostProcess* postProcess, int axis)
    {
        return postProcess->Extents[axis];
    }

    public static void SetColorScale(CCPostProcess* postProcess, int resultType, int scaleType, bool drawIsoAreas)
    {
        postProcess->ColorScaleTypes[resultType] = scaleType;
        postProcess->DrawIsoAreas[resultType] = (byte)(drawIsoAreas ? 1 : 0);
    }

    public static void GetColorScale(CCPostProcess* postProcess, int resultType, out int scaleType, out bool drawIsoAreas)
    {
        scaleType = postProcess->ColorScaleTypes[resultType];
        drawIsoAreas = postProcess->DrawIsoAreas[resultType] != 0;
    }

    public static List<string> GetDataTypes(string location, string format)
    {
        return dataCatalogue.Where(d => d[0] == location && d[1] == format).Select(d => d[2]).ToList();
    }

    public static List<string> GetDataItems(string dataType, string location)
    {
        return dataCatalogue.Where(d => d[0] == location && d[2] == dataType).SelectMany(d => d.Skip(3)).ToList();
    }

    /// <returns>1-based place of the data type in the catalogue, 0 when unknown.</returns>
    public static int GetRequestId(string dataType, string location)
    {
        return Array.FindIndex(dataCatalogue, d => d[0] == location && d[2] == dataType) + 1;
    }

    /// <summary>Sums the tractions of the result points lying on the plane (origin o, unit normal n) into
    /// the force and the moment about o, both in global axes.</summary>
    public static byte IntegrateStressOnPlane(CCPostProcess* postProcess, double[] origin, double[] normal, double[] force, double[] moment)
    {
        CCFEModel* model = postProcess->Model;
        if (model == null)
            return 0;
        double tolerance = 1e-9 * (1.0 + postProcess->Extents[0] + postProcess->Extents[1] + postProcess->Extents[2]);
        for (int i = 0; i < model->PointCount; i++)
        {
            double* p = model->Points + i * CCFEModel.PointSize;
            double[] r = { p[0] - origin[0], p[1] - origin[1], p[2] - origin[2] };
            if (Math.Abs(r[0] * normal[0] + r[1] * normal[1] + r[2] * normal[2]) > tolerance)
                continue;
            double* s = p + 4;
            double[] t =
            {
                (s[0] * normal[0] + s[3] * normal[1] + s[5] * normal[2]) * p[3],
                (s[3] * normal[0] + s[1] * normal[1] + s[4] * normal[2]) * p[3],
                (s[5] * normal[0] + s[4] * normal[1] + s[2] * normal[2]) * p[3],
            };
            for (int k = 0; k < 3; k++)
            {
                force[k] += t[k];
                moment[k] += r[(k + 1) % 3] * t[(k + 2) % 3] - r[(k + 2) % 3] * t[(k + 1) % 3];
            }
        }
        return 1;
    }

    /// <summary>Solver run of an .inp: each command line is an iteration reported to onCommand; a STEP command
    /// starts a new step. The .out lists the commands by step, the .log the run, the .err what failed.</summary>
    public static bool RunInput(string inpFile, string outFile, string logFile, string errFile, Func<int, int, string, bool> onCommand)
    {
        List<string> commands = File.ReadAllLines(inpFile).Select(l => l.Trim())
            .Where(l => l.Length > 0 && !l.StartsWith("/*") && !l.StartsWith("#") && !l.StartsWith("//")).ToList();
        using (StreamWriter output = new StreamWriter(outFile), log = new StreamWriter(logFile), err = new StreamWriter(errFile))
        {
            int step = 0, iteration = 0;
            log.WriteLine("Input " + inpFile + ": " + commands.Count + " commands");
            foreach (string command in commands)
            {
                if (command.StartsWith("STEP", StringComparison.OrdinalIgnoreCase))
                {
                    step++;
                    iteration = 0;
                    output.WriteLine("STEP " + step.ToString(CultureInfo.InvariantCulture));
                }
                iteration++;
                output.WriteLine("  " + command);
                if (!onCommand(step, iteration, command))
                {
                    err.WriteLine("Execution stopped at step " + step + ", command: " + command);
                    log.WriteLine("Stopped");
                    return false;
                }
            }
            log.WriteLine("Finished: " + step + " steps");
        }
        return true;
    }

    public static bool RunCommand(CCFEModel* model, string command, Func<int, int, string, bool> onCommand)
    {
        return model != null && onCommand(0, 1, command);
    }
}
