/*
 * Computes and draws the evolution of six integrated internal quantities along a series of cut
 * planes. ComputePlaneAnnotations asks PostProcess to integrate stress on every plane produced by
 * PlanesGenerator and, optionally, on the reference plane. It then replaces the annotation list
 * with these results in plane order. For each quantity, private helpers pick the annotation value,
 * a display displacement taken from PostProcess settings, and an offset direction taken from the
 * plane's vectors. A helper then draws a black or white polyline through centroid coordinates with
 * raw OpenGL calls. The constructor builds the six coloured quantity entries, which start enabled.
 */
using System;
using System.Collections.Generic;

using System.Runtime.InteropServices;


namespace AtenaStudio_CoreInterface
{
    /// <summary>
    /// One plottable quantity, with an enable flag and a colour whose components are given on a 0–1
    /// scale by setupQuantites.
    /// </summary>
    public class IntegratedQuantityOnCutPlane
    {
        private IntegratedQuantitiesOnCutPlane quantity;
        private bool isEnabled;
        private double red;
        private double green;
        private double blue;


        public IntegratedQuantitiesOnCutPlane Quantity
        {
            get { return quantity; }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public double Red
        {
            get { return red; }
            set { red = value; }
        }

        public double Green
        {
            get { return green;}
            set { green = value; }
        }
        
        public double Blue
        {
            get { return blue; }
            set { blue = value; }
        }


        /// <summary>
        /// New entries start enabled; the quantity itself can't be changed after construction
        /// because its property has only a getter.
        /// </summary>
        public IntegratedQuantityOnCutPlane(IntegratedQuantitiesOnCutPlane quantity, 
                                            double red, double green, double blue)
        {
            this.quantity = quantity;
            this.isEnabled = true;

            this.red = red;
            this.green = green;
            this.blue = blue;
        }
    }


    public class Planes1DEvolution
    {
        /// <summary>
        /// Standard OpenGL enum values, passed to the imported functions below.
        /// </summary>
        private const uint GL_MODELVIEW = 0x1700;
        private const uint GL_CULL_FACE = 0x0B44;
        private const uint GL_LIGHTING = 0x0B50;
        private const uint GL_POINTS = 0x0000;
        private const uint GL_LINE_STRIP = 0x0003;

        /// <summary>
        /// These calls act on whatever OpenGL context is current on the calling thread, so drawing
        /// only works during rendering with a context bound.
        /// </summary>
        [DllImport("opengl32.dll")]
        private static extern void glMatrixMode(uint mode);

        [DllImport("opengl32.dll")]
        private static extern byte glIsEnabled(uint cap);

        [DllImport("opengl32.dll")]
        private static extern void glEnable(uint cap);

        [DllImport("opengl32.dll")]
        private static extern void glDisable(uint cap);

        [DllImport("opengl32.dll")]
        private static extern void glColor3f(float red, float green, float blue);

        [DllImport("opengl32.dll")]
        private static extern void glBegin(uint mode);

        [DllImport("opengl32.dll")]
        private static extern void glEnd();

        [DllImport("opengl32.dll")]
        private static extern void glVertex3d(double x, double y, double z);


        /// <summary>
        /// Supplies stress integration, the background-colour flag and every scale and displacement
        /// setting read by the helpers.
        /// </summary>
        private PostProcess postProcess;

        private PlanesGenerator planesGenerator;

        /// <summary>
        /// Replaced as a whole by ComputePlaneAnnotations instead of being edited in place, so a
        /// failed computation leaves the previous list intact.
        /// </summary>
        private List<PlaneAnnotation> planeAnnotations;


        private bool isShown;
        private bool isEnabled;
        private bool wasChanged;

        /// <summary>
        /// When true, ComputePlaneAnnotations also integrates on the reference plane and inserts
        /// that result among the generated ones; it defaults to true.
        /// </summary>
        private bool includeReferencePlane;


        private List<IntegratedQuantityOnCutPlane> quantities;



        /// <summary>
        /// One entry for each of the six quantities, in a fixed order. Each byte-style channel is
        /// divided by 255 so it falls in the 0–1 range that glColor3f expects; for example, 138/255
        /// is about 0.541.
        /// </summary>
        private void setupQuantites()
        {
            this.quantities = new List<IntegratedQuantityOnCutPlane>();

            quantities.Add(new IntegratedQuantityOnCutPlane(IntegratedQuantitiesOnCutPlane.NormalForce,
                                                            0.0, 77.0 / 255.0, 88.0 / 255.0));

            quantities.Add(new IntegratedQuantityOnCutPlane(IntegratedQuantitiesOnCutPlane.ShearForceY,
                                                            0.0, 138.0 / 255.0, 109.0 / 255.0));

            quantities.Add(new IntegratedQuantityOnCutPlane(IntegratedQuantitiesOnCutPlane.ShearForceZ,
                                                            87.0 / 255.0, 219.0 / 255.0, 0.0));

            quantities.Add(new IntegratedQuantityOnCutPlane(IntegratedQuantitiesOnCutPlane.MomentX,
                                                            229.0 / 255.0, 186.0 / 255.0, 0.0));

            quantities.Add(new IntegratedQuantityOnCutPlane(IntegratedQuantitiesOnCutPlane.MomentY,
                                                            253.0 / 255.0, 83.0 / 255.0, 0.0));

            quantities.Add(new IntegratedQuantityOnCutPlane(IntegratedQuantitiesOnCutPlane.MomentZ,
                                                            194.0 / 255.0, 0.0, 0.0));
        }

        /// <summary>
        /// Places item orderNumber of totalNumber on a half circle: angle =
        /// orderNumber·π/totalNumber. With majorAxis -1 the unit direction lies in the y–z plane;
        /// with 0 it lies in the x–z plane; with 1 it lies in the x–y plane.
        /// </summary>
        private void computeDisplacementDirection_Old(int orderNumber, int totalNumber, int majorAxis,
                                                      out double x_dir, out double y_dir, out double z_dir)
        {
            // Example: orderNumber 1 and totalNumber 4 give angle π/4, so sin and cos are both
            // about 0.707; with majorAxis -1 this yields y_dir = z_dir ≈ 0.707 and x_dir = 0.
            double angle = (double)orderNumber * Math.PI / (double)totalNumber;

            double sin_angle = Math.Sin(angle);
            double cos_angle = Math.Cos(angle);

            x_dir = 0.0;
            y_dir = 0.0;
            z_dir = 0.0;

            if (majorAxis == -1)
            /* Se non c'e' un asse principale ... 
               ... il quadro si dispone su un cilindro con asse in direzione x */
            {
                y_dir = sin_angle;
                z_dir = cos_angle;
            }
            else
            {
                switch(majorAxis)
                {
                    /* ... se qualcune delle sollecitazioni e' principale, allora ...
                       ...                     ... il quadro si dispone su un cilindro ... 
                       ...                     ... con asse in corrispondenza della sollecitazione principale */
                    default:
                        // Any majorAxis other than -1, 0 or 1 throws NotImplementedException.
                        throw new NotImplementedException();

                    case 0:
                        x_dir = sin_angle;
                        z_dir = cos_angle;
                        break;

                    case 1:
                        x_dir = sin_angle;
                        y_dir = cos_angle;
                        break;
                }
            }
        }

        /// <summary>
        /// Chooses the direction in which a quantity's curve is offset from the plane, using the
        /// plane's own tangent or up vector. The components come out of the plane untouched, except
        /// that MomentZ reverses them.
        /// </summary>
        private void computeDisplacementDirection(IntegratedQuantitiesOnCutPlane quantity, PlaneDefinition plane,
                                                  out double x_dir, out double y_dir, out double z_dir)
        {
            double x_cos, y_cos, z_cos;

            switch(quantity)
            {
                case IntegratedQuantitiesOnCutPlane.MomentX:
                case IntegratedQuantitiesOnCutPlane.ShearForceZ:
                    /* Se la quantita analizzata e' la sollecitazione di taglio agente nella direzione dell'asse z locale del piano, 
                       oppure e' il momento flettente agente attorno all'asse z locale del piano, ... */
                    plane.GetTangentVector(out x_cos, out y_cos, out z_cos);  /* ... tangent vector e' rivolto nella direzione y locale del piano */
                    break;

                case IntegratedQuantitiesOnCutPlane.MomentY:
                case IntegratedQuantitiesOnCutPlane.ShearForceY:
                    /* Se la quantita analizzata e' la sollecitazione di taglio agente nella direzione dell'asse y locale del piano, 
                       oppure e' il momento flettente agente attorno all'asse y locale del piano, ... */
                    plane.GetUpVector(out x_cos, out y_cos, out z_cos);  /* ... up vector e' rivolto nella direzione z locale del piano */
                    break;

                case IntegratedQuantitiesOnCutPlane.MomentZ:
                    /* Se la quantita analizzata e' il momento torcente applicato attorno all'asse x del piano, ... */
                    plane.GetTangentVector(out x_cos, out y_cos, out z_cos);  /* ... tangent vector e' rivolto nella direzione locale del piano */
                    
                    /* ... per i momenti torcenti il segno va invertito perche' immagina che questi si applichino ... 
                       ... in corrispondenza dell'estremo destro del piano per generare lo stesso effetto deformativo */
                    x_cos = -x_cos;
                    y_cos = -y_cos;
                    z_cos = -z_cos;
                    break;

                // A zero vector means normal force, or any unlisted value, gets no directional
                // offset at all.
                case IntegratedQuantitiesOnCutPlane.NormalForce:
                default:
                    /* ... per qualsiasi altra quantita, comprese le forze normali, valgono le seguenti assunzioni */
                    x_cos = 0.0;
                    y_cos = 0.0;
                    z_cos = 0.0;
                    break;
            }

            x_dir = x_cos;
            y_dir = y_cos;
            z_dir = z_cos;
        }

        /// <summary>
        /// Draws the centroids as one point, or as a connected line strip, over the current scene.
        /// The coordinate arrays are read from index 1 to num_of_coords, so each must hold at least
        /// num_of_coords + 1 doubles.
        /// </summary>
        private unsafe void intersperseCentroidsWithLine(int num_of_coords, double* x_coords, double* y_coords, double* z_coords)
        {
            int i;

            double x, y, z;
            byte cullfaceEnabled, lightingEnabled;


            // A count of zero or less draws nothing and leaves all OpenGL state untouched.
            if (num_of_coords >= 1)
            {

                // The matrix mode is switched to modelview and is not put back afterwards.
                glMatrixMode(GL_MODELVIEW);


                // Back-face culling and lighting are turned off only if they were on, and the
                // saved flags let exactly those states be turned back on at the end. Without
                // lighting, the flat glColor3f colour is used as given.
                cullfaceEnabled = glIsEnabled(GL_CULL_FACE);
                if (cullfaceEnabled != 0)
                {
                    glDisable(GL_CULL_FACE);
                }


                lightingEnabled = glIsEnabled(GL_LIGHTING);
                if (lightingEnabled != 0)
                {
                    glDisable(GL_LIGHTING);
                }


                // The line colour contrasts with the background: black normally, white when the
                // background is inverted.
                if (postProcess.InvertBackgroundColor == false)
                {
                    glColor3f(0.0f, 0.0f, 0.0f);
                }
                else
                {
                    glColor3f(1.0f, 1.0f, 1.0f);
                }


                // A single centroid can't form a line strip, so it is drawn as a point.
                if (num_of_coords == 1)
                {
                    glBegin(GL_POINTS);

                        // Index 0 + 1 reads the first real entry, because the arrays are used from
                        // index 1.
                        z = z_coords[0 + 1];
                        y = y_coords[0 + 1];
                        glVertex3d(x_coords[0 + 1],
                                   y, z);

                    glEnd();
                }
                else
                {
                    /* disegno un segmento che congiunge centroidi consecutivi */
                    glBegin(GL_LINE_STRIP);

                        // For example, num_of_coords 3 emits the vertices at indices 1, 2 and 3,
                        // giving two segments.
                        for (i = 0; i < num_of_coords; ++i)
                        {
                            z = z_coords[i + 1];
                            y = y_coords[i + 1];
                            glVertex3d(x_coords[i + 1],
                                       y, z);
                        }

                    glEnd();
                }


                // Restores only the capabilities this method disabled, so a state that was already
                // off stays off.
                if(cullfaceEnabled != 0)
                {
                    glEnable(GL_CULL_FACE);
                }

                if (lightingEnabled != 0)
                {
                    glEnable(GL_LIGHTING);
                }
            }
        }

        /// <summary>
        /// Maps a quantity to the matching resultant stored on the annotation; any value outside
        /// the six cases throws NotImplementedException.
        /// </summary>
        private double getValueAccordingToQuantity(IntegratedQuantitiesOnCutPlane quantity, PlaneAnnotation annotation)
        {
            switch(quantity)
            {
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
            }
            
            throw new NotImplementedException();
        }

        /// <summary>
        /// The result is the quantity's own scale multiplied by one of four displacement settings.
        /// Evolution1DIsFixedDisplacement chooses between the fixed and the plain displacement
        /// families. The "same" flag chooses a displacement shared by the group, Forces for N, Vy
        /// and Vz or Moments for Mx, My and Mz, over the quantity's own value.
        /// </summary>
        private double getRelativeDisplacementAccordingToQuantity(IntegratedQuantitiesOnCutPlane quantity)
        {
            // Example: ShearForceY with a fixed displacement and
            // SameEvolution1DDisplacementForForces true returns Evolutions1DScale_Vy ·
            // Evolutions1DFixedDisplacement_Forces. With that flag false, it returns
            // Evolutions1DScale_Vy · Evolutions1DFixedDisplacement_Vy.
            switch (quantity)
            {
                case IntegratedQuantitiesOnCutPlane.NormalForce:
                    if (postProcess.Evolution1DIsFixedDisplacement)
                    {
                        if (postProcess.SameEvolution1DDisplacementForForces)
                        {
                            return postProcess.Evolutions1DScale_Nx * postProcess.Evolutions1DFixedDisplacement_Forces;
                        }
                        else
                        {
                            return postProcess.Evolutions1DScale_Nx * postProcess.Evolutions1DFixedDisplacement_Nx;
                        }
                    }
                    else
                    {
                        if (postProcess.SameEvolution1DDisplacementForForces)
                        {
                            return postProcess.Evolutions1DScale_Nx * postProcess.Evolutions1DDisplacement_Forces;
                        }
                        else
                        {
                            return postProcess.Evolutions1DScale_Nx * postProcess.Evolutions1DDisplacement_Nx;
                        }
                    }

                case IntegratedQuantitiesOnCutPlane.ShearForceY:
                    if (postProcess.Evolution1DIsFixedDisplacement)
                    {
                        if (postProcess.SameEvolution1DDisplacementForForces)
                        {
                            return postProcess.Evolutions1DScale_Vy * postProcess.Evolutions1DFixedDisplacement_Forces;
                        }
                        else
                        {
                            return postProcess.Evolutions1DScale_Vy * postProcess.Evolutions1DFixedDisplacement_Vy;
                        }
                    }
                    else
                    {
                        if (postProcess.SameEvolution1DDisplacementForForces)
                        {
                            return postProcess.Evolutions1DScale_Vy * postProcess.Evolutions1DDisplacement_Forces;
                        }
                        else
                        {
                            return postProcess.Evolutions1DScale_Vy * postProcess.Evolutions1DDisplacement_Vy;
                        }
                    }

                case IntegratedQuantitiesOnCutPlane.ShearForceZ:
                    if (postProcess.Evolution1DIsFixedDisplacement)
                    {
                        if (postProcess.SameEvolution1DDisplacementForForces)
                        {
                            return postProcess.Evolutions1DScale_Vz * postProcess.Evolutions1DFixedDisplacement_Forces;
                        }
                        else
                        {
                            return postProcess.Evolutions1DScale_Vz * postProcess.Evolutions1DFixedDisplacement_Vz;
                        }
                    }
                    else
                    {
                        if (postProcess.SameEvolution1DDisplacementForForces)
                        {
                            return postProcess.Evolutions1DScale_Vz * postProcess.Evolutions1DDisplacement_Forces;
                        }
                        else
                        {
                            return postProcess.Evolutions1DScale_Vz * postProcess.Evolutions1DDisplacement_Vz;
                        }
                    }

                // Moments check the Moments "same" flag, not the Forces one, so the two groups can
                // share or separate their displacements independently.
                case IntegratedQuantitiesOnCutPlane.MomentX:
                    if (postProcess.Evolution1DIsFixedDisplacement)
                    {
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                        {
                            return postProcess.Evolutions1DScale_Mx * postProcess.Evolutions1DFixedDisplacement_Moments;
                        }
                        else
                        {
                            return postProcess.Evolutions1DScale_Mx * postProcess.Evolutions1DFixedDisplacement_Mx;
                        }
                    }
                    else
                    {
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                        {
                            return postProcess.Evolutions1DScale_Mx * postProcess.Evolutions1DDisplacement_Moments;
                        }
                        else
                        {
                            return postProcess.Evolutions1DScale_Mx * postProcess.Evolutions1DDisplacement_Mx;
                        }
                    }

                case IntegratedQuantitiesOnCutPlane.MomentY:
                    if (postProcess.Evolution1DIsFixedDisplacement)
                    {
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                        {
                            return postProcess.Evolutions1DScale_My * postProcess.Evolutions1DFixedDisplacement_Moments;
                        }
                        else
                        {
                            return postProcess.Evolutions1DScale_My * postProcess.Evolutions1DFixedDisplacement_My;
                        }
                    }
                    else
                    {
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                        {
                            return postProcess.Evolutions1DScale_My * postProcess.Evolutions1DDisplacement_Moments;
                        }
                        else
                        {
                            return postProcess.Evolutions1DScale_My * postProcess.Evolutions1DDisplacement_My;
                        }
                    }

                case IntegratedQuantitiesOnCutPlane.MomentZ:
                    if (postProcess.Evolution1DIsFixedDisplacement)
                    {
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                        {
                            return postProcess.Evolutions1DScale_Mz * postProcess.Evolutions1DFixedDisplacement_Moments;
                        }
                        else
                        {
                            return postProcess.Evolutions1DScale_Mz * postProcess.Evolutions1DFixedDisplacement_Mz;
                        }
                    }
                    else
                    {
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                        {
                            return postProcess.Evolutions1DScale_Mz * postProcess.Evolutions1DDisplacement_Moments;
                        }
                        else
                        {
                            return postProcess.Evolutions1DScale_Mz * postProcess.Evolutions1DDisplacement_Mz;
                        }
                    }
            }
            
            // Reached only for a value outside the six quantities.
            throw new NotImplementedException();
        }


        /// <summary>
        /// Gives each quantity a fixed offset: 4 for normal force, 3 and 2 for the shears, and 2, 1
        /// and 1 for the moments X, Y and Z. ShearForceZ shares its value with MomentX, and MomentY
        /// shares its value with MomentZ.
        /// </summary>
        private double getAntiAliasingOffset(IntegratedQuantitiesOnCutPlane quantity)
        {
            switch(quantity)
            {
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
            }

            // Any other value throws ArgumentNullException, although the argument is not null.
            throw new ArgumentNullException();
        }


        public bool IsShown
        {
            get { return isShown; }
            set { isShown = value; }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public bool WasChanged
        {
            get { return wasChanged; }
            set { wasChanged = value; }
        }

        public bool IncludeReferencePlane
        {
            get { return includeReferencePlane; }
            set { includeReferencePlane = value; }
        }

        /// <summary>
        /// The setter lets callers swap in a different list. Once replaced, the entries built by
        /// setupQuantites are no longer the ones held here.
        /// </summary>
        public List<IntegratedQuantityOnCutPlane> Quantities
        {
            get { return quantities; }
            set { quantities = value; }
        }

        /// <summary>
        /// Returns the list itself, not a copy; after each successful ComputePlaneAnnotations it is
        /// a different instance, so earlier references go stale.
        /// </summary>
        public List<PlaneAnnotation> PlaneAnnotations
        {
            get { return planeAnnotations; }
        }


        /// <summary>
        /// Both collaborators are stored as given. ComputePlaneAnnotations tolerates a null
        /// planesGenerator but dereferences postProcess whenever the generator is present.
        /// </summary>
        public Planes1DEvolution(PlanesGenerator planesGenerator, PostProcess postProcess)
        {
            this.planesGenerator = planesGenerator;
            this.postProcess = postProcess;

            this.planeAnnotations = new List<PlaneAnnotation>();

            this.isShown = false;
            this.isEnabled = false;
            this.wasChanged = false;
            // The reference-plane result is included by default, while display and enable flags
            // start false.
            this.includeReferencePlane = true;

            setupQuantites();
        }


        /// <summary>
        /// The return marshals as a single byte for native callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ComputePlaneAnnotations()
        {
            // The result is true on success, including when planesGenerator is null and nothing is
            // computed. The result is false as soon as any integration fails, and in that case
            // planeAnnotations keeps its old contents.
            int i;

            double totLen, currLen, nextLen;

            List<PlaneAnnotation> new_list;

            PlaneAnnotation annotation = null, ref_annotation = null;

            PlaneDefinition plane, plane_next, plane_ref;

            if (planesGenerator != null)
            {

                new_list = new List<PlaneAnnotation>();


                // Generated planes are integrated only when the generator is both enabled and
                // valid; otherwise new_list starts empty.
                if ((planesGenerator.IsEnabled == true) && (planesGenerator.IsValid == true))
                {
                    foreach (PlaneDefinition curr_plane in planesGenerator.GeneratedPlanes)
                    {
                        annotation = null;
                        // The first failed integration aborts the whole computation, so the list
                        // is never replaced with partial results.
                        if (postProcess.IntegrateStressOnCutPlane(curr_plane, out annotation) == false)
                        {
                            return false;
                        }

                        new_list.Add(annotation);
                    }
                }


                /* calcolo annotation relativa al piano di riferimento */
                if (includeReferencePlane == true)
                {
                    // The reference plane is integrated even when the generator is disabled; in
                    // that case its annotation is the only entry.
                    ref_annotation = null;
                    if (postProcess.IntegrateStressOnCutPlane(planesGenerator.ReferencePlane, out ref_annotation) == false)
                    {
                        return false;
                    }


                    if ((planesGenerator.IsEnabled == true)
                        && (planesGenerator.GeneratedPlanes.Count >= 2))
                    {
                        // The gap between the first two generated planes serves as the spacing
                        // against which the reference plane is placed.
                        totLen = PlaneDefinition.GetDistanceBetweenPlanes(planesGenerator.GeneratedPlanes[0], planesGenerator.GeneratedPlanes[1]);


                        plane_ref = planesGenerator.ReferencePlane;


                        /* cerco fra tutti i piani quello subito precedente il piano di riferimento, ... 
                           ... cosi aggiungo il risultato del piano stesso a questa posizione */
                        for (i = 0; i < planesGenerator.GeneratedPlanes.Count - 1; ++i)
                        {
                            // A pair matches when both of its planes lie strictly closer than
                            // totLen to the reference plane. Example: with planes at distances 1.4
                            // and 0.4 from the reference and totLen 1, pair 0 fails and pair 1
                            // matches. Distances 0 and totLen do not match, because both tests are
                            // strict.
                            plane = planesGenerator.GeneratedPlanes[i];
                            plane_next = planesGenerator.GeneratedPlanes[i + 1];

                            currLen = PlaneDefinition.GetDistanceBetweenPlanes(plane, plane_ref);
                            nextLen = PlaneDefinition.GetDistanceBetweenPlanes(plane_next, plane_ref);

                            if ((currLen < totLen)
                                && (nextLen < totLen))
                            {
                                // The annotations of the generated planes sit at the same indices
                                // as the planes, so i + 1 puts the reference result right after
                                // plane i.
                                new_list.Insert(i + 1, ref_annotation);
                                break;
                            }
                        }


                        /* se piano di riferimento non e' stato inserito nella lista ... */
                        if (i == planesGenerator.GeneratedPlanes.Count - 1)
                        {
                            // The loop counter equals Count - 1 only when no pair matched and the
                            // loop ran to its end. The reference result then goes to whichever end
                            // is nearer.
                            PlaneDefinition plane0, plane1;
                            double firstLen, lastLen;

                            plane0 = planesGenerator.GeneratedPlanes[0];
                            plane1 = planesGenerator.GeneratedPlanes[planesGenerator.GeneratedPlanes.Count - 1];

                            firstLen = PlaneDefinition.GetDistanceBetweenPlanes(plane0, plane_ref);
                            lastLen = PlaneDefinition.GetDistanceBetweenPlanes(plane1, plane_ref);
                            /* ... lo aggiungo al primo o all'ultimo posto in base al piu' vicino ... */
                            if (firstLen < lastLen)
                            {
                                // On a tie, firstLen is not less than lastLen, so the result is
                                // appended at the end.
                                new_list.Insert(0, ref_annotation);
                            }
                            else
                            {
                                // This is the same path taken when the reference plane is nearer
                                // the last generated plane.
                                new_list.Add(ref_annotation);
                            }
                        }
                    }
                    else
                    {
                        /* altrimenti aggiungo il risultato del piano di riferimento alla fine della lista */
                        new_list.Add(ref_annotation);
                    }
                }


                // Swapping in the fully built list at the end means readers never see a partially
                // filled list.
                planeAnnotations = new_list;
            }


            return true;
        }
    }
}
