/*
 * Turns the planes of a PlanesGenerator into a list of per-plane annotations by asking PostProcess
 * to integrate stress over each cut plane, and keeps the reference plane's annotation at its place
 * along the series. Display state is a set of flags plus a list of six coloured quantities, built
 * in a fixed order by the fresh constructor or copied from another instance. Private helpers map a
 * quantity to an annotation value, a scaled displacement, a direction taken from the plane and a
 * fixed offset, and one draws a polyline through coordinate arrays with raw OpenGL calls. The copy
 * constructor needs a generator whose planes already exist, since annotations are re-bound to them
 * by ID.
 */
using System;
using System.Collections.Generic;

using System.Runtime.InteropServices;

namespace AtenaStudio_CoreInterface
{
    public class Planes1DEvolution
    {
        /// <summary>
        /// Read by the displacement helper, the line colour choice and the stress integration, so
        /// it must be non-null before any of those run.
        /// </summary>
        PostProcess postProcess;
        PlanesGenerator planesGenerator;

        /// <summary>
        /// This class only ever replaces the list as a whole in ComputePlaneAnnotations, so a
        /// failed computation leaves the previous list in place.
        /// </summary>
        List<PlaneAnnotation> planeAnnotations;
        public Boolean IsShown { get { return _IsShown; } set { _IsShown = value; } } private Boolean _IsShown;
        public Boolean IsEnabled { get { return _IsEnabled; } set { _IsEnabled = value; } } private Boolean _IsEnabled;
        public Boolean WasChanged { get { return _WasChanged; } set { _WasChanged = value; } } private Boolean _WasChanged;
        public Boolean IncludeReferencePlane { get { return _IncludeReferencePlane; } set { _IncludeReferencePlane = value; } } private Boolean _IncludeReferencePlane;
        public List<IntegratedQuantityOnCutPlane> Quantities { get { return quantities; } set { quantities = value; } } private List<IntegratedQuantityOnCutPlane> quantities;
        public List<PlaneAnnotation> PlaneAnnotations { get { return planeAnnotations; } }

        /// <summary>
        /// Builds one enabled entry per non-None quantity, in the order NormalForce, ShearForceY,
        /// ShearForceZ, MomentX, MomentY, MomentZ, each with colour channels between 0 and 1; any
        /// existing list is replaced.
        /// </summary>
        private void setupQuantities() {
            quantities = new List<IntegratedQuantityOnCutPlane>();
            quantities.Add(new IntegratedQuantityOnCutPlane(
                IntegratedQuantitiesOnCutPlane.NormalForce,
                0.0,
                0.30196078431372547,
                0.34509803921568627
                ));
            quantities.Add(new IntegratedQuantityOnCutPlane(
                IntegratedQuantitiesOnCutPlane.ShearForceY,
                0.0,
                0.5411764705882353,
                0.42745098039215684
                ));
            quantities.Add(new IntegratedQuantityOnCutPlane(
                IntegratedQuantitiesOnCutPlane.ShearForceZ,
                0.3411764705882353,
                0.8588235294117647,
                0.0
                ));
            quantities.Add(new IntegratedQuantityOnCutPlane(
                IntegratedQuantitiesOnCutPlane.MomentX,
                0.8980392156862745,
                0.7294117647058823,
                0.0
                ));
            quantities.Add(new IntegratedQuantityOnCutPlane(
                IntegratedQuantitiesOnCutPlane.MomentY,
                0.9921568627450981,
                0.3254901960784314,
                0.0
                ));
            quantities.Add(new IntegratedQuantityOnCutPlane(
                IntegratedQuantitiesOnCutPlane.MomentZ,
                0.7607843137254902,
                0.0,
                0.0
                ));
        }

        /// <summary>
        /// Spreads totalNumber directions over half a turn: the angle is orderNumber times pi over
        /// totalNumber, its sine goes to one axis and its cosine to another. majorAxis -1, 0 or 1
        /// picks the pair (y and z, x and z, x and y) and the third stays zero. For example order 1
        /// of 4 gives pi/4, so both set components are about 0.707. Any other majorAxis throws.
        /// </summary>
        private void computeDisplacementDirection_Old(int orderNumber,
            int totalNumber,
            int majorAxis,
            out double x_dir,
            out double y_dir,
            out double z_dir) {

            double A, B;
            double angle = orderNumber * Math.PI / totalNumber;

            B = Math.Sin(angle);
            A = Math.Cos(angle);
            x_dir = 0.0;
            y_dir = 0.0;
            z_dir = 0.0;
            switch (majorAxis) {
                case -1:
                    y_dir = B;
                    z_dir = A;
                    break;
                case 0:
                    x_dir = B;
                    z_dir = A;
                    break;
                case 1:
                    x_dir = B;
                    y_dir = A;
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Takes the direction from the plane's own vectors: the tangent for NormalForce,
        /// ShearForceY and MomentX, the up vector for ShearForceZ and MomentY, and the reversed
        /// tangent for MomentZ. None or any other value yields a zero vector rather than an
        /// exception.
        /// </summary>
        private void computeDisplacementDirection(IntegratedQuantitiesOnCutPlane quantity, PlaneDefinition plane, out double x_dir, out double y_dir, out double z_dir) {
            switch (quantity) {
                case IntegratedQuantitiesOnCutPlane.NormalForce:
                case IntegratedQuantitiesOnCutPlane.ShearForceY:
                case IntegratedQuantitiesOnCutPlane.MomentX:
                    plane.GetTangentVector(out x_dir, out y_dir, out z_dir);
                    break;
                case IntegratedQuantitiesOnCutPlane.ShearForceZ:
                case IntegratedQuantitiesOnCutPlane.MomentY:
                    plane.GetUpVector(out x_dir, out y_dir, out z_dir);
                    break;
                case IntegratedQuantitiesOnCutPlane.MomentZ:
                    plane.GetTangentVector(out x_dir, out y_dir, out z_dir);
                    x_dir = -x_dir;
                    y_dir = -y_dir;
                    z_dir = -z_dir;
                    break;
                default:
                    x_dir = 0.0;
                    y_dir = 0.0;
                    z_dir = 0.0;
                    break;
            }
        }

        /// <summary>
        /// Draws the given points in one colour with two capabilities temporarily off. It reads
        /// elements 1 through num_of_coords of each array through CoordinateArray.ElementAt, so
        /// every array must hold that many entries from index 1; a count below 1 draws nothing.
        /// </summary>
        unsafe private void intersperseCentroidsWithLine(
            int num_of_coords,
            CoordinateArray* x_coords, CoordinateArray* y_coords, CoordinateArray* z_coords) {
            if (num_of_coords < 1)
                return;
            OpenGL.glMatrixMode(5888);
            // Each capability is switched off only if it was on, and switched back on at the end
            // only in that case, so the caller's state is returned as it was found.
            bool wasCullFaceEnabled = OpenGL.glIsEnabled(2884) != 0;
            if (wasCullFaceEnabled)
                OpenGL.glDisable(2884);
            bool wasLightingEnabled = OpenGL.glIsEnabled(2896) != 0;
            if (wasLightingEnabled)
                OpenGL.glDisable(2896);
            // White when PostProcess.InvertBackgroundColor is set, black otherwise, regardless of
            // any quantity colour.
            if (postProcess.InvertBackgroundColor)
                OpenGL.glColor3f(1.0f, 1.0f, 1.0f);
            else
                OpenGL.glColor3f(0.0f, 0.0f, 0.0f);
            // A single coordinate is sent as one vertex with primitive mode 0; two or more are
            // sent in array order from index 1 inside one mode 3 primitive.
            if (num_of_coords == 1)
            {
                OpenGL.glBegin(0);
                OpenGL.glVertex3d(*CoordinateArray.ElementAt(x_coords, 1), *CoordinateArray.ElementAt(y_coords, 1), *CoordinateArray.ElementAt(z_coords, 1));
                OpenGL.glEnd();
            }
            else
            {
                OpenGL.glBegin(3);
                for (int i = 1; i <= num_of_coords; i++)
                    OpenGL.glVertex3d(*CoordinateArray.ElementAt(x_coords, i), *CoordinateArray.ElementAt(y_coords, i), *CoordinateArray.ElementAt(z_coords, i));
                OpenGL.glEnd();
            }
            if (wasCullFaceEnabled)
                OpenGL.glEnable(2884);
            if (wasLightingEnabled)
                OpenGL.glEnable(2896);
        }

        /// <summary>
        /// Same mapping as PlaneAnnotation.GetValue, except that None and unknown values throw
        /// NotImplementedException instead of returning 0.0.
        /// </summary>
        private double getValueAccordingToQuantity(IntegratedQuantitiesOnCutPlane quantity, PlaneAnnotation annotation) {
            switch (quantity) {
                case IntegratedQuantitiesOnCutPlane.NormalForce:
                    return annotation.NormalForce;
                case IntegratedQuantitiesOnCutPlane.ShearForceY:
                    return annotation.ShearForceY;
                case IntegratedQuantitiesOnCutPlane.ShearForceZ:
                    return annotation.ShearForceZ;
                case IntegratedQuantitiesOnCutPlane.MomentX:
                    return annotation.MomentX;
                case IntegratedQuantitiesOnCutPlane.MomentY:
                    return annotation.MomentY;
                case IntegratedQuantitiesOnCutPlane.MomentZ:
                    return annotation.MomentZ;
                default:
                    break;
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the per-quantity scale times a displacement read from PostProcess.
        /// Evolution1DIsFixedDisplacement picks the fixed-displacement family or the plain one.
        /// Within either family, the three forces use the shared forces value when
        /// SameEvolution1DDisplacementForForces is set and the three moments use the shared moments
        /// value when SameEvolution1DDisplacementForMoments is set; otherwise each quantity uses
        /// its own. Example: fixed mode, forces shared, Evolutions1DScale_Vy 2 and shared forces
        /// value 0.5 give 1.0 for ShearForceY. None throws.
        /// </summary>
        private double getRelativeDisplacementAccordingToQuantity(IntegratedQuantitiesOnCutPlane quantity) {
            if (postProcess.Evolution1DIsFixedDisplacement) {
                switch (quantity) {
                    case IntegratedQuantitiesOnCutPlane.NormalForce:
                        if (postProcess.SameEvolution1DDisplacementForForces)
                            return postProcess.Evolutions1DScale_Nx * postProcess.Evolutions1DFixedDisplacement_Forces;
                        return postProcess.Evolutions1DScale_Nx * postProcess.Evolutions1DFixedDisplacement_Nx;
                    case IntegratedQuantitiesOnCutPlane.ShearForceY:
                        if (postProcess.SameEvolution1DDisplacementForForces)
                            return postProcess.Evolutions1DScale_Vy * postProcess.Evolutions1DFixedDisplacement_Forces;
                        return postProcess.Evolutions1DScale_Vy * postProcess.Evolutions1DFixedDisplacement_Vy;
                    case IntegratedQuantitiesOnCutPlane.ShearForceZ:
                        if (postProcess.SameEvolution1DDisplacementForForces)
                            return postProcess.Evolutions1DScale_Vz * postProcess.Evolutions1DFixedDisplacement_Forces;
                        return postProcess.Evolutions1DScale_Vz * postProcess.Evolutions1DFixedDisplacement_Vz;
                    case IntegratedQuantitiesOnCutPlane.MomentX:
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                            return postProcess.Evolutions1DScale_Mx * postProcess.Evolutions1DFixedDisplacement_Moments;
                        return postProcess.Evolutions1DScale_Mx * postProcess.Evolutions1DFixedDisplacement_Mx;
                    case IntegratedQuantitiesOnCutPlane.MomentY:
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                            return postProcess.Evolutions1DScale_My * postProcess.Evolutions1DFixedDisplacement_Moments;
                        return postProcess.Evolutions1DScale_My * postProcess.Evolutions1DFixedDisplacement_My;
                    case IntegratedQuantitiesOnCutPlane.MomentZ:
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                            return postProcess.Evolutions1DScale_Mz * postProcess.Evolutions1DFixedDisplacement_Moments;
                        return postProcess.Evolutions1DScale_Mz * postProcess.Evolutions1DFixedDisplacement_Mz;
                    default:
                        break;
                }
            }
            else {
                switch (quantity) {
                    case IntegratedQuantitiesOnCutPlane.NormalForce:
                        if (postProcess.SameEvolution1DDisplacementForForces)
                            return postProcess.Evolutions1DScale_Nx * postProcess.Evolutions1DDisplacement_Forces;
                        return postProcess.Evolutions1DScale_Nx * postProcess.Evolutions1DDisplacement_Nx;
                    case IntegratedQuantitiesOnCutPlane.ShearForceY:
                        if (postProcess.SameEvolution1DDisplacementForForces)
                            return postProcess.Evolutions1DScale_Vy * postProcess.Evolutions1DDisplacement_Forces;
                        return postProcess.Evolutions1DScale_Vy * postProcess.Evolutions1DDisplacement_Vy;
                    case IntegratedQuantitiesOnCutPlane.ShearForceZ:
                        if (postProcess.SameEvolution1DDisplacementForForces)
                            return postProcess.Evolutions1DScale_Vz * postProcess.Evolutions1DDisplacement_Forces;
                        return postProcess.Evolutions1DScale_Vz * postProcess.Evolutions1DDisplacement_Vz;
                    case IntegratedQuantitiesOnCutPlane.MomentX:
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                            return postProcess.Evolutions1DScale_Mx * postProcess.Evolutions1DDisplacement_Moments;
                        return postProcess.Evolutions1DScale_Mx * postProcess.Evolutions1DDisplacement_Mx;
                    case IntegratedQuantitiesOnCutPlane.MomentY:
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                            return postProcess.Evolutions1DScale_My * postProcess.Evolutions1DDisplacement_Moments;
                        return postProcess.Evolutions1DScale_My * postProcess.Evolutions1DDisplacement_My;
                    case IntegratedQuantitiesOnCutPlane.MomentZ:
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                            return postProcess.Evolutions1DScale_Mz * postProcess.Evolutions1DDisplacement_Moments;
                        return postProcess.Evolutions1DScale_Mz * postProcess.Evolutions1DDisplacement_Mz;
                    default:
                        break;
                }
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gives each quantity a fixed value, from 4.0 for NormalForce down to 1.0 for MomentY and
        /// MomentZ, with ShearForceZ and MomentX sharing 2.0; None or any other value throws
        /// ArgumentNullException.
        /// </summary>
        private double getAntiAliasingOffset(IntegratedQuantitiesOnCutPlane quantity) {
            switch (quantity) {
                case IntegratedQuantitiesOnCutPlane.NormalForce:
                    return 4.0;
                case IntegratedQuantitiesOnCutPlane.ShearForceY:
                    return 3.0;
                case IntegratedQuantitiesOnCutPlane.ShearForceZ:
                    return 2.0;
                case IntegratedQuantitiesOnCutPlane.MomentX:
                    return 2.0;
                case IntegratedQuantitiesOnCutPlane.MomentY:
                    return 1.0;
                case IntegratedQuantitiesOnCutPlane.MomentZ:
                    return 1.0;
                default:
                    break;
            }
            throw new ArgumentNullException();
        }

        /// <summary>
        /// Copies the flags and deep-copies the quantity list, but takes the generator and
        /// PostProcess from the arguments rather than from the source.
        /// </summary>
        public Planes1DEvolution(Planes1DEvolution evolution, PlanesGenerator generator, PostProcess postProcess) {
            this.planesGenerator = generator;
            this.postProcess = postProcess;
            this._IsShown = evolution._IsShown;
            this._IsEnabled = evolution._IsEnabled;
            this._WasChanged = evolution._WasChanged;
            this._IncludeReferencePlane = evolution._IncludeReferencePlane;
            quantities = new List<IntegratedQuantityOnCutPlane>();
            foreach (IntegratedQuantityOnCutPlane quantity in evolution.quantities) {
                quantities.Add(new IntegratedQuantityOnCutPlane(quantity));
            }
            this.planeAnnotations = new List<PlaneAnnotation>();
            // Each annotation is re-bound to the plane with the same ID in the new generator,
            // searching GeneratedPlanes first and then the reference plane. The first match wins,
            // so duplicated IDs resolve to the earliest generated plane. Annotations with no
            // matching ID are dropped, so the copy can hold fewer entries than the source.
            foreach (PlaneAnnotation annotation in evolution.planeAnnotations) {
                PlaneDefinition planeCopy = null;
                foreach (PlaneDefinition plane in generator.GeneratedPlanes) {
                    if (plane.ID == annotation.Plane.ID) {
                        planeCopy = plane;
                        break;
                    }
                }
                if (planeCopy == null) {
                    if (generator.ReferencePlane.ID == annotation.Plane.ID)
                        planeCopy = generator.ReferencePlane;
                    if (planeCopy == null)
                        continue;
                }
                planeAnnotations.Add(new PlaneAnnotation(annotation, planeCopy));
            }
        }

        /// <summary>
        /// A fresh instance starts hidden, disabled and unchanged, with no annotations, the
        /// reference plane included and the six default quantities.
        /// </summary>
        public Planes1DEvolution(PlanesGenerator planesGenerator, PostProcess postProcess) {
            this.planesGenerator = planesGenerator;
            this.postProcess = postProcess;
            this.planeAnnotations = new List<PlaneAnnotation>();
            this._IsShown = false;
            this._IsEnabled = false;
            this._WasChanged = false;
            this._IncludeReferencePlane = true;
            setupQuantities();
        }

        /// <summary>
        /// Rebuilds the annotation list from the current generator. Generated planes are integrated
        /// in GeneratedPlanes order only while the generator is both enabled and valid. Then, if
        /// IncludeReferencePlane is set, the reference plane is integrated and placed. Any failed
        /// integration returns false at once and leaves PlaneAnnotations unchanged, since the new
        /// list is assigned only at the end. A null generator returns true without touching
        /// anything.
        /// </summary>
        public Boolean ComputePlaneAnnotations() {
            int index;
            List<PlaneAnnotation> annotations;
            PlaneAnnotation annotation = null;
            PlaneAnnotation referenceAnnotation = null;
            if (planesGenerator != null) {
                annotations = new List<PlaneAnnotation>();
                if (planesGenerator.IsEnabled &&
                    planesGenerator.IsValid) {
                    foreach (PlaneDefinition plane in planesGenerator.GeneratedPlanes) {
                        if (!postProcess.IntegrateStressOnCutPlane(plane, out annotation))
                            return false;
                        annotations.Add(annotation);
                    }
                }
                if (this._IncludeReferencePlane) {
                    if (!postProcess.IntegrateStressOnCutPlane(planesGenerator.ReferencePlane, out referenceAnnotation))
                        return false;
                    // The gap between the first two generated planes serves as the spacing, and
                    // the reference annotation goes after the first consecutive pair whose planes
                    // both lie closer than that spacing to the reference plane. For example, with
                    // spacing 1: if planes 0 and 1 are 1.5 and 0.5 away, the pair is skipped; if
                    // planes 1 and 2 are both 0.5 away, it goes in at index 2, between their
                    // annotations.
                    if (planesGenerator.IsEnabled && planesGenerator.GeneratedPlanes.Count >= 2) {
                        double distance = PlaneDefinition.GetDistanceBetweenPlanes(
                            planesGenerator.GeneratedPlanes[0],
                            planesGenerator.GeneratedPlanes[1]);
                        PlaneDefinition referencePlane = planesGenerator.ReferencePlane;
                        bool isInserted = false;
                        for (index = 0; index < planesGenerator.GeneratedPlanes.Count - 1; index++) {
                            PlaneDefinition currentPlane = planesGenerator.GeneratedPlanes[index];
                            PlaneDefinition nextPlane = planesGenerator.GeneratedPlanes[index + 1];
                            double currentDistance = PlaneDefinition.GetDistanceBetweenPlanes(currentPlane, referencePlane);
                            double nextDistance = PlaneDefinition.GetDistanceBetweenPlanes(nextPlane, referencePlane);
                            if (currentDistance >= distance || nextDistance >= distance)
                                continue;
                            // index + 1 lines up with GeneratedPlanes because the loop above added
                            // one annotation per generated plane in the same order.
                            annotations.Insert(index + 1, referenceAnnotation);
                            isInserted = true;
                            break;
                        }

                        // No pair qualified, so the reference annotation goes first when its plane
                        // is closer to the first generated plane than to the last; otherwise it is
                        // appended, which includes a tie.
                        if (!isInserted) {
                            PlaneDefinition firstPlane = planesGenerator.GeneratedPlanes[0];
                            PlaneDefinition lastPlane = planesGenerator.GeneratedPlanes[planesGenerator.GeneratedPlanes.Count - 1];
                            double distanceToStart = PlaneDefinition.GetDistanceBetweenPlanes(firstPlane, referencePlane);
                            double distanceToEnd = PlaneDefinition.GetDistanceBetweenPlanes(lastPlane, referencePlane);
                            if (distanceToStart < distanceToEnd)
                                annotations.Insert(0, referenceAnnotation);
                            else
                                annotations.Add(referenceAnnotation);
                        }
                    }
                    else {
                        // The generator is disabled or has fewer than two planes, so there is no
                        // spacing to compare with and the reference annotation is simply appended.
                        annotations.Add(referenceAnnotation);
                    }
                }
                this.planeAnnotations = annotations;
            }
            return true;
        }
    }

    /// <summary>
    /// P/Invoke bindings into the system opengl32.dll for the few calls the line drawing needs;
    /// they act on whatever rendering context is current on the calling thread.
    /// </summary>
    internal static class OpenGL
    {
        [DllImport("opengl32.dll")]
        public static extern void glMatrixMode(uint mode);

        /// <summary>
        /// Returns a byte, and callers treat any non-zero value as enabled.
        /// </summary>
        [DllImport("opengl32.dll")]
        public static extern byte glIsEnabled(uint cap);

        [DllImport("opengl32.dll")]
        public static extern void glEnable(uint cap);

        [DllImport("opengl32.dll")]
        public static extern void glDisable(uint cap);

        [DllImport("opengl32.dll")]
        public static extern void glColor3f(float red, float green, float blue);

        [DllImport("opengl32.dll")]
        public static extern void glBegin(uint mode);

        [DllImport("opengl32.dll")]
        public static extern void glEnd();

        [DllImport("opengl32.dll")]
        public static extern void glVertex3d(double x, double y, double z);
    }
}
