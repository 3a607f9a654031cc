/*
 * Native side of the post-processor: the constructor creates the native post-process object for a
 * model and sets the default cut-plane and 1D evolution scales, the size properties and static
 * queries go through NativeCore, and ReleaseNativeResources frees the native object. After release
 * the pointer is null, so the sizes read 0 and IntegrateStressOnCutPlane returns false. Stress
 * integration gets force and moment vectors on a plane from the native side and projects them onto
 * the plane's normal, tangent and up axes into the plane's annotation.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace AtenaStudio_CoreInterface
{
    public partial class PostProcess
    {
        unsafe public PostProcess(CCFEModel* feModel)
        {
            this.postProcessPtr = NativeCore.CreatePostProcess(feModel);
            this.cachedOutputItems = new List<int>();
            this.cutPlanes = new List<PlaneDefinition>();
            this.cutPlaneAnnotations = new Dictionary<PlaneDefinition, PlaneAnnotation>();
            this.cutPlanesGenerators = new Dictionary<PlaneDefinition, PlanesGenerator>();
            this.cutPlanes1DEvolutions = new Dictionary<PlanesGenerator, Planes1DEvolution>();
            this.cutPlaneAxisScale = 0.1;
            this.relativePlanesDelta = 0.1;
            this.useRelativePlanesDelta = true;
            this.evolutions1DScale_Nx = this.evolutions1DScale_Vy = this.evolutions1DScale_Vz = 1.0;
            this.evolutions1DScale_Mx = this.evolutions1DScale_My = this.evolutions1DScale_Mz = 1.0;
        }

        /// <summary>
        /// Index 0, 1 and 2 select the X, Y and Z extent; with no native object the size is 0.
        /// </summary>
        unsafe public double XSize { get { return postProcessPtr != null ? NativeCore.GetModelSize(postProcessPtr, 0) : 0.0; } }

        unsafe public double YSize { get { return postProcessPtr != null ? NativeCore.GetModelSize(postProcessPtr, 1) : 0.0; } }

        unsafe public double ZSize { get { return postProcessPtr != null ? NativeCore.GetModelSize(postProcessPtr, 2) : 0.0; } }

        public bool ScalarDrawIsoAreas { get; set; }
        public ColorScaleTypes ScalarColorScaleType { get; set; }
        public bool VectorDrawIsoAreas { get; set; }
        public ColorScaleTypes VectorColorScaleType { get; set; }
        public bool TensorDrawIsoAreas { get; set; }
        public ColorScaleTypes TensorColorScaleType { get; set; }

        public bool InvertBackgroundColor { get; set; }

        public bool Evolution1DIsFixedDisplacement { get; set; }

        /// <summary>Axis arrows of a cut plane are CutPlaneAxisScale of the largest model size.</summary>
        private double getArrowLengthOfFirstEnabledCutPlane()
        {
            // Only whether some plane is enabled matters; the length depends on the model size
            // alone. Example: scale 0.1 and sizes 2, 5 and 3 give 0.5.
            foreach (PlaneDefinition plane in this.cutPlanes)
                if (plane.IsEnabled)
                    return this.cutPlaneAxisScale * Math.Max(this.XSize, Math.Max(this.YSize, this.ZSize));

            // With no plane enabled, or no planes, the arrows get length 0.
            return 0.0;
        }

        public static List<string> GetDataTypesForLocation(string location, DataFormat format)
        {
            // The format is passed by its name, so renaming a DataFormat member changes the query.
            return NativeCore.GetDataTypes(location, format.ToString());
        }

        /// <summary>Reads the items under the model lock; lockTaken tells whether the lock was free.</summary>
        public static List<string> GetItemsForDataType(string dataType, string location, out bool lockTaken)
        {
            // TryEnter does not wait: if another thread holds ModelLocker the items are still
            // read, and lockTaken is false so the caller can tell.
            lockTaken = Monitor.TryEnter(Execution.ModelLocker);
            try
            {
                return NativeCore.GetDataItems(dataType, location);
            }
            finally
            {
                // Exiting a Monitor that is not held throws, so the exit depends on lockTaken.
                if (lockTaken)
                    Monitor.Exit(Execution.ModelLocker);
            }
        }

        public static int getRequestId(string dataType, string location)
        {
            return NativeCore.GetRequestId(dataType, location);
        }

        unsafe public void ReleaseNativeResources()
        {
            if (this.postProcessPtr != null)
            {
                NativeCore.ReleasePostProcess(this.postProcessPtr);
                // Nulling the pointer makes a second call do nothing and makes the native-backed
                // members here fall back to 0 or false.
                this.postProcessPtr = null;
            }
        }

        /// <summary>
        /// Integrates the stress of the model on the plane: forces and moments about the plane's point in its axes
        /// (normal, tangent, up), kept in the plane's annotation.
        /// </summary>
        unsafe public bool IntegrateStressOnCutPlane(PlaneDefinition plane, out PlaneAnnotation annotation)
        {
            annotation = null;
            if (this.postProcessPtr == null)
                return false;

            double[] normal = { plane.NormalX, plane.NormalY, plane.NormalZ };
            double[] force = new double[3], moment = new double[3];
            // A zero result means failure: the method returns false with annotation still null.
            if (NativeCore.IntegrateStressOnPlane(this.postProcessPtr, new[] { plane.X, plane.Y, plane.Z }, normal, force, moment) == 0)
                return false;

            double[] tangent = new double[3], up = new double[3];
            plane.GetTangentVector(out tangent[0], out tangent[1], out tangent[2]);
            plane.GetUpVector(out up[0], out up[1], out up[2]);

            // The dictionary is keyed by PlaneDefinition, which does not override Equals, so only
            // the same instance finds its annotation; a copy made with the copy constructor gets a
            // new one. Only a new annotation gets its legend position initialized.
            if (!this.cutPlaneAnnotations.TryGetValue(plane, out annotation))
            {
                annotation = new PlaneAnnotation(plane);
                initCutPlaneLegendPosition(annotation);
            }
            // Example: normal (1, 0, 0) gives tangent (0, 1, 0) and up (0, 0, 1), so force (10, 2,
            // 3) yields NormalForce 10, ShearForceY 2, ShearForceZ 3; moments project the same
            // way.
            annotation.NormalForce = dot(force, normal);
            annotation.ShearForceY = dot(force, tangent);
            annotation.ShearForceZ = dot(force, up);
            annotation.MomentX = dot(moment, normal);
            annotation.MomentY = dot(moment, tangent);
            annotation.MomentZ = dot(moment, up);
            return true;
        }

        /// <summary>
        /// Uses the first three elements only; shorter arrays throw.
        /// </summary>
        private static double dot(double[] a, double[] b)
        {
            return a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
        }
    }
}
