namespace GartaLia.Utils
{
    using System;
    using System.Runtime.InteropServices;

    public static class FreetUtils
    {
        /// <summary>
        /// This class contains unmanaged methods
        /// </summary>
        internal static class Methods
        {
            // Address to atena
            const string dll = @"C:\Program Files (x86)\CervenkaConsulting\AtenaV5\Freet.dll";

            /// <summary>
            /// Run new program
            /// </summary>
            /// <returns>True if sucessfully open</returns>
            [DllImport(dll, EntryPoint = "?LHSRunWnd@@YAHXZ")]
            public static extern bool RunWnd();

            /// <summary>
            /// Set number of categories
            /// </summary>
            /// <param name="num">Number of categories</param>
            [DllImport(dll, EntryPoint = "?LHSSetCountCategories@@YAXH@Z",CallingConvention =CallingConvention.Cdecl)]
            public static extern void SetCountCategories(int num);

            /// <summary>
            /// Set category
            /// </summary>
            /// <param name="c">index of category [>=1]</param>
            /// <param name="g">index of group</param>
            /// <param name="d">index detail</param>
            /// <param name="p">name of model parameters</param>
            [DllImport(dll, EntryPoint = "?LHSSetCategory@@YAXHHHPAD@Z", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetCategory(int c, int g, int d, string p);

            /// <summary>
            /// Set random variable
            /// </summary>
            /// <param name="numCat">Index of category [>=1]</param>
            /// <param name="numVar">index of random variable [>=1]</param>
            /// <param name="name">variable name</param>
            /// <param name="mean">mean value</param>
            /// <param name="std">standard deviation</param>
            /// <param name="dis">index of distribution (0..normal, 1..lognormal, 2..uniform)</param>
            [DllImport(dll, EntryPoint = "?LHSSetRandomVariable@@YAXHHPADNNH@Z", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetRandomVariable(int numCat, int numVar, string name, double mean, double std, int dis = 0);

            /// <summary>
            /// Set random field
            /// </summary>
            /// <param name="numCat">index of category [>=1]</param>
            /// <param name="numField">index of random field [>=1]</param>
            /// <param name="name">variable name</param>
            /// <param name="numPoints">number of field points (N)</param>
            /// <param name="points">pointer to points (N x 3) for three dimensional field (N x 2) for two dimensional field ((N x 1) for one dimensional field</param>
            /// <param name="mean">mean value</param>
            /// <param name="std">standard deviation</param>
            /// <param name="dx">correlation length in x-axes </param>
            /// <param name="dy">correlation length in y-axes </param>
            /// <param name="dz">correlation length in z-axes </param>
            [DllImport(dll, EntryPoint = "?LHSSetRandomField@@YAXHHPADHPANNNNNN@Z", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetRandomField(int numCat, int numField, string name, int numPoints, IntPtr points, double mean, double std, double dx, double dy, double dz);

            /// <summary>
            /// Return count of simulation
            /// </summary>
            [DllImport(dll, EntryPoint = "?LHSGetCountSimulations@@YAHXZ")]
            public static extern int GetCountSimulations();

            /// <summary>
            /// Get simulation value of random variable
            /// </summary>
            /// <param name="numCat">index of category</param>
            /// <param name="numVar">index of random variable</param>
            /// <param name="numSim">Index of simulation</param>
            /// <returns>Simulation value</returns>
            [DllImport(dll, EntryPoint = "?LHSGetSimulation@@YANHHH@Z", CallingConvention = CallingConvention.Cdecl)]
            public static extern double GetSimulation(int numCat, int numVar, int numSim);

            /// <summary>
            /// Get array simulation values of random field
            /// </summary>
            /// <param name="numCat">index of category</param>
            /// <param name="numField">index of random field</param>
            /// <param name="numSim">index of simulation</param>
            /// <param name="field">pointers to the data where the results will be saved in conventional order (p1_x0,y0,z0, p1_x0,y0,z1, ..., p2_x0,y0,z0,...)</param>
            [DllImport(dll, EntryPoint = "?LHSGetFieldSimulation@@YAXHHHPAN@Z", CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetFieldSimulation(int numCat, int numField, int numSim, IntPtr field);

            /// <summary>
            /// Set count results variables
            /// </summary>
            /// <param name="num">Number of result variables</param>
            [DllImport(dll, EntryPoint = "?LHSSetCountResultVariables@@YAXH@Z", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetCountResultVariables(int num);

            /// <summary>
            /// Set name of result variables
            /// </summary>
            /// <param name="numResVar">index of result variable [>=1]</param>
            /// <param name="name">name of result variable</param>
            [DllImport(dll, EntryPoint = "?LHSSetResultVariableName@@YAXHPAD@Z", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetResultVariableName(int numResVar,string name);

            /// <summary>
            /// Set result variables
            /// </summary>
            /// <param name="numResVar">index of result variable</param>
            /// <param name="numSim">index of simulation</param>
            /// <param name="val">value</param>
            [DllImport(dll, EntryPoint = "?LHSSetResultVariable@@YAXHHN@Z", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetResultVariable(int numResVar,int numSim,double val);

            /// <summary>
            /// Set seed for simulation
            /// </summary>
            /// <param name="seed">seed</param>
            [DllImport(dll, EntryPoint = "?LHSSetSeed@@YAXH@Z", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetSeed(int seed);

            /// <summary>
            /// Load LHS file
            /// </summary>
            /// <returns>True if sucessfully open</returns>
            [DllImport(dll, EntryPoint = "?LHSLoadFile@@YA_NPAD@Z", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern bool LoadFile(string  name);

            /// <summary>
            /// SaveLHS file
            /// </summary>
            [DllImport(dll, EntryPoint = "?LHSSaveFile@@YAXPAD@Z", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SaveFile(string name);
        }
    }
}
