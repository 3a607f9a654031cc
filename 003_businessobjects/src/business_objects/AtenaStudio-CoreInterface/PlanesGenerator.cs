/*
 * Holds a reference plane, the list of generated planes derived from it, and the settings that
 * describe how they are laid out. Those settings are a start point, an end point, a direction, a
 * plane count, a whole-model option and a visibility option. The class computes nothing itself:
 * GeneratedPlanes returns the live list, so callers fill it in place. In this document,
 * Planes1DEvolution reads IsEnabled, IsValid, GeneratedPlanes and ReferencePlane to decide which
 * planes to integrate. The constructor leaves the generator disabled and invalid, with zero
 * coordinates, 10 planes, whole-model generation and visible planes.
 */
using System.Collections.Generic;

namespace AtenaStudio_CoreInterface
{
    public class PlanesGenerator
    {
        /// <summary>
        /// Fixed at construction and exposed only through a getter; it anchors where
        /// Planes1DEvolution inserts the reference result.
        /// </summary>
        private PlaneDefinition referencePlane;

        /// <summary>
        /// Created empty once and never reassigned here, so every caller shares and edits this same
        /// instance.
        /// </summary>
        private List<PlaneDefinition> generatedPlanes;


        /// <summary>
        /// Not assigned by the constructor, so these bounds start at 0.0 and have no property in
        /// this class.
        /// </summary>
        private double xMin;
        private double xMax;
        private double yMin;
        private double yMax;
        private double zMin;
        private double zMax;

        /// <summary>
        /// Planes1DEvolution integrates the generated planes only when both flags are true, but it
        /// checks only IsEnabled before reading the plane spacing.
        /// </summary>
        private bool isEnabled;
        private bool isValid;

        /// <summary>
        /// Plain flags with no logic here: callers set and clear them to signal that the layout or
        /// visibility needs handling.
        /// </summary>
        private bool wasDefinitionChanged;
        private bool wasVisibilityChanged;


        /// <summary>
        /// Start and end points default to the origin; nothing here checks that they differ or that
        /// the direction is non-zero.
        /// </summary>
        private double generateStartX;
        private double generateStartY;
        private double generateStartZ;
        private double generateEndX;
        private double generateEndY;
        private double generateEndZ;

        private double generateDirectionX;
        private double generateDirectionY;
        private double generateDirectionZ;


        /// <summary>
        /// The desired count, kept separately from GeneratedPlanes.Count, which only reflects what
        /// callers actually added to the list.
        /// </summary>
        private int planesToGenerate;

        private bool generateOverWholeModel;

        private bool showGeneratedPlanes;


        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public bool IsValid
        {
            get { return isValid; }
            set { isValid = value; }
        }

        public bool WasDefinitionChanged
        {
            get { return wasDefinitionChanged; }
            set { wasDefinitionChanged = value; }
        }

        public bool WasVisibilityChanged
        {
            get { return wasVisibilityChanged; }
            set { wasVisibilityChanged = value; }
        }

        public double GenerateStartX
        {
            get { return generateStartX; }
            set { generateStartX = value; }
        }

        public double GenerateStartY
        {
            get { return generateStartY; }
            set { generateStartY = value; }
        }

        public double GenerateStartZ
        {
            get { return generateStartZ; }
            set { generateStartZ = value; }
        }

        public double GenerateEndX
        {
            get { return generateEndX; }
            set { generateEndX = value; }
        }

        public double GenerateEndY
        {
            get { return generateEndY; }
            set { generateEndY = value; }
        }

        public double GenerateEndZ
        {
            get { return generateEndZ; }
            set { generateEndZ = value; }
        }

        public double GenerateDirectionX
        {
            get { return generateDirectionX; }
            set { generateDirectionX = value; }
        }

        public double GenerateDirectionY
        {
            get { return generateDirectionY; }
            set { generateDirectionY = value; }
        }

        public double GenerateDirectionZ
        {
            get { return generateDirectionZ; }
            set { generateDirectionZ = value; }
        }

        public bool GenerateOverWholeModel
        {
            get { return generateOverWholeModel; }
            set { generateOverWholeModel = value; }
        }

        public int PlanesToGenerate
        {
            get { return planesToGenerate; }
            set { planesToGenerate = value; }
        }

        public bool AreShownGeneratedPlanes
        {
            get { return showGeneratedPlanes; }
            set { showGeneratedPlanes = value; }
        }

        public PlaneDefinition ReferencePlane
        {
            get { return referencePlane; }
        }

        /// <summary>
        /// Planes1DEvolution measures the gap between items 0 and 1 as the spacing, so callers are
        /// expected to add planes in positional order.
        /// </summary>
        public List<PlaneDefinition> GeneratedPlanes
        {
            get { return generatedPlanes; }
        }


        public PlanesGenerator(PlaneDefinition referencePlane)
        {
            this.referencePlane = referencePlane;
            this.generatedPlanes = new List<PlaneDefinition>();

            this.isEnabled = false;
            this.isValid = false;
            this.wasVisibilityChanged = false;
            this.wasDefinitionChanged = false;

            this.generateDirectionX = 0.0;
            this.generateDirectionY = 0.0;
            this.generateDirectionZ = 0.0;

            this.generateStartX = 0.0;
            this.generateStartY = 0.0;
            this.generateStartZ = 0.0;
            this.generateEndX = 0.0;
            this.generateEndY = 0.0;
            this.generateEndZ = 0.0;

            this.planesToGenerate = 10;

            this.generateOverWholeModel = true;

            this.showGeneratedPlanes = true;
        }
    }
}
