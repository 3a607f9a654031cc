// Stand-in for the Atena native material library (NMDNET): the structs the material driver interface points at and
// a material point of isotropic linear elasticity (CC3DElastIsotropic). Other material models are refused.
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace NMDNET
{
    public unsafe struct CCMaterial
    {
        public double E;
        public double Mu;
        public double CrackBand;
    }

    /// <summary>The point keeps its total strain (engineering) and stress: xx, yy, zz, xy, yz, xz.</summary>
    public unsafe struct CCSimpleMaterPoint
    {
        public CCMaterial* Material;
        public int ProblemSize;
        public fixed double Strain[6];
        public fixed double Stress[6];
    }

    /// <summary>1D material driver</summary>
    public unsafe struct RefHandle { public CCSimpleMaterPoint* Point; }
    /// <summary>2D interface material driver</summary>
    public unsafe struct LongHandle { public CCSimpleMaterPoint* Point; }
    /// <summary>plane stress material driver</summary>
    public unsafe struct TokenHandle { public CCSimpleMaterPoint* Point; }
    /// <summary>plane strain material driver</summary>
    public unsafe struct ScopeHandle { public CCSimpleMaterPoint* Point; }
    /// <summary>3D material driver</summary>
    public unsafe struct ValueHandle { public CCSimpleMaterPoint* Point; }

    public static unsafe class MaterialCore
    {
        public static readonly string[] StrainLabels = { "eps_xx", "eps_yy", "eps_zz", "gamma_xy", "gamma_yz", "gamma_xz" };
        public static readonly string[] StressLabels = { "sigma_xx", "sigma_yy", "sigma_zz", "tau_xy", "tau_yz", "tau_xz" };

        /// <summary>Places of the problem's components in the 3D vector (xx, yy, zz, xy, yz, xz).</summary>
        public static int[] ComponentMap(int problemSize)
        {
            switch (problemSize)
            {
                case 1: return new[] { 0 };
                case 2: return new[] { 0, 1 };
                case 3: return new[] { 0, 1, 3 };
                case 4: return new[] { 0, 1, 2, 3 };
                case 6: return new[] { 0, 1, 2, 3, 4, 5 };
                default: return null;
            }
        }

        public static CCMaterial* CreateMaterial(string name, string details, out string error)
        {
            error = null;
            if (name != "CC3DElastIsotropic")
            {
                error = "Material " + name + " is not available in this material library";
                return null;
            }
            string[] words = (details ?? "").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            double e = double.NaN, mu = double.NaN;
            for (int i = 0; i + 1 < words.Length; i += 2)
            {
                double value;
                if (!double.TryParse(words[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    error = "Material parameter " + words[i] + " has no numerical value: " + words[i + 1];
                    return null;
                }
                if (words[i] == "E") e = value;
                else if (words[i] == "mu") mu = value;
            }
            if (!(e > 0) || !(mu > -1 && mu < 0.5))
            {
                error = "Material " + name + " needs E > 0 and -1 < mu < 0.5";
                return null;
            }
            CCMaterial* material = (CCMaterial*)Marshal.AllocHGlobal(sizeof(CCMaterial));
            material->E = e;
            material->Mu = mu;
            material->CrackBand = 0;
            return material;
        }

        public static CCSimpleMaterPoint* CreateMaterPoint(CCMaterial* material, int problemSize)
        {
            CCSimpleMaterPoint* point = (CCSimpleMaterPoint*)Marshal.AllocHGlobal(sizeof(CCSimpleMaterPoint));
            *point = default(CCSimpleMaterPoint);
            point->Material = material;
            point->ProblemSize = problemSize;
            return point;
        }

        public static T* CreateDriver<T>(CCSimpleMaterPoint* point) where T : unmanaged
        {
            T* driver = (T*)Marshal.AllocHGlobal(sizeof(T));
            *(CCSimpleMaterPoint**)driver = point;
            return driver;
        }

        public static void Free(void* pointer)
        {
            if (pointer != null)
                Marshal.FreeHGlobal((IntPtr)pointer);
        }

        /// <summary>Solves one increment exactly: the components with fixedStrains true get the strain increment,
        /// the others the stress increment, the components outside the problem stay free of stress.</summary>
        public static bool Compute(CCSimpleMaterPoint* point, bool[] fixedStrains, double[] epsIncrement, double[] sigIncrement,
            double[] epsResult, double[] sigResult, double[] stressError)
        {
            int[] map = ComponentMap(point->ProblemSize);
            double[,] d = Stiffness(point->Material->E, point->Material->Mu);
            bool[] strainGiven = new bool[6];
            double[] de = new double[6], ds = new double[6];
            for (int i = 0; i < map.Length; i++)
            {
                strainGiven[map[i]] = fixedStrains[i];
                de[map[i]] = fixedStrains[i] ? epsIncrement[i] : 0;
                ds[map[i]] = fixedStrains[i] ? 0 : sigIncrement[i];
            }
            int[] free = new int[6];
            int n = 0;
            for (int i = 0; i < 6; i++)
                if (!strainGiven[i]) free[n++] = i;
            // D_ff de_f = ds_f - D_fg de_g
            double[,] a = new double[n, n + 1];
            for (int r = 0; r < n; r++)
            {
                a[r, n] = ds[free[r]];
                for (int c = 0; c < 6; c++)
                    if (strainGiven[c]) a[r, n] -= d[free[r], c] * de[c];
                for (int c = 0; c < n; c++)
                    a[r, c] = d[free[r], free[c]];
            }
            for (int k = 0; k < n; k++)
            {
                int pivot = k;
                for (int r = k + 1; r < n; r++)
                    if (Math.Abs(a[r, k]) > Math.Abs(a[pivot, k])) pivot = r;
                if (a[pivot, k] == 0) return false;
                for (int c = 0; c <= n; c++) { double t = a[k, c]; a[k, c] = a[pivot, c]; a[pivot, c] = t; }
                for (int r = 0; r < n; r++)
                {
                    if (r == k) continue;
                    double f = a[r, k] / a[k, k];
                    for (int c = k; c <= n; c++) a[r, c] -= f * a[k, c];
                }
            }
            for (int r = 0; r < n; r++)
                de[free[r]] = a[r, n] / a[r, r];
            double[] achieved = new double[6];
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 6; j++) achieved[i] += d[i, j] * de[j];
                if (strainGiven[i]) ds[i] = achieved[i];
                point->Strain[i] += de[i];
                point->Stress[i] += ds[i];
            }
            for (int i = 0; i < map.Length; i++)
            {
                epsResult[i] = de[map[i]];
                sigResult[i] = ds[map[i]];
                stressError[i] = ds[map[i]] - achieved[map[i]];
            }
            return true;
        }

        private static double[,] Stiffness(double e, double mu)
        {
            double lambda = e * mu / ((1 + mu) * (1 - 2 * mu)), g = e / (2 * (1 + mu));
            double[,] d = new double[6, 6];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++) d[i, j] = lambda;
                d[i, i] = lambda + 2 * g;
                d[i + 3, i + 3] = g;
            }
            return d;
        }
    }
}
