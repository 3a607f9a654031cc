/*
 * Holds the integrated stress resultants on one cut plane: a normal force, two shear forces and
 * three moments, along with a legend position and display flags. In this document, instances come
 * back as out arguments from PostProcess.IntegrateStressOnCutPlane. Planes1DEvolution collects
 * them in plane order and reads one resultant per plotted quantity. The constructor fixes the
 * plane, sets every value to zero, starts the annotation disabled and hidden, and marks the legend
 * position for restoring.
 */
namespace AtenaStudio_CoreInterface
{
    public class PlaneAnnotation
    {
        /// <summary>
        /// Set only by the constructor and exposed through a getter alone, so an annotation stays
        /// tied to one plane for its whole lifetime.
        /// </summary>
        private PlaneDefinition plane;

        /// <summary>
        /// Planes1DEvolution.getValueAccordingToQuantity selects one of these six values by
        /// quantity, so each resultant needs a matching case there.
        /// </summary>
        private double normalForce;
        private double shearForceY;
        private double shearForceZ;
        private double momentX;
        private double momentY;
        private double momentZ;

        private double legendX;
        private double legendY;
        /// <summary>
        /// Starts true while LegendX and LegendY are 0.0; nothing in this class clears it, so
        /// resetting it is left to callers.
        /// </summary>
        private bool needToRestoreLegendPosition;

        private bool isEnabled;
        private bool isShown;


        public PlaneDefinition Plane
        {
            get { return plane; }
        }

        public double NormalForce
        {
            get { return normalForce; }
            set { normalForce = value; }
        }

        public double ShearForceY
        {
            get { return shearForceY; }
            set { shearForceY = value; }
        }

        public double ShearForceZ
        {
            get { return shearForceZ; }
            set { shearForceZ = value; }
        }

        public double MomentX
        {
            get { return momentX; }
            set { momentX = value; }
        }

        public double MomentY
        {
            get { return momentY; }
            set { momentY = value; }
        }

        public double MomentZ
        {
            get { return momentZ; }
            set { momentZ = value; }
        }

        public double LegendX
        {
            get { return legendX; }
            set { legendX = value; }
        }

        public double LegendY
        {
            get { return legendY; }
            set { legendY = value; }
        }

        public bool NeedToRestoreLegendPosition
        {
            get { return needToRestoreLegendPosition; }
            set { needToRestoreLegendPosition = value; }
        }


        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public bool IsShown
        {
            get { return isShown; }
            set { isShown = value; }
        }


        public PlaneAnnotation(PlaneDefinition plane)
        {
            this.plane = plane;

            this.normalForce = 0.0;
            this.shearForceY = 0.0;
            this.shearForceZ = 0.0;
            this.momentX = 0.0;
            this.momentY = 0.0;
            this.momentZ = 0.0;

            this.legendX = 0.0;
            this.legendY = 0.0;

            this.isEnabled = false;
            this.isShown = false;

            this.needToRestoreLegendPosition = true;
        }
    }
}
