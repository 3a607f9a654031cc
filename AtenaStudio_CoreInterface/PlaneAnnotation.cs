/*
 * Holds the six integrated results for one cut plane (normal force, two shear forces and three
 * moments) together with a legend position and display flags. One constructor starts an annotation
 * with all results and legend coordinates at zero, disabled and hidden, and flagged to restore its
 * legend position. The other copies every value from an existing annotation while binding it to a
 * plane the caller supplies. GetValue maps a quantity enum value to the matching stored result.
 */
using System;

namespace AtenaStudio_CoreInterface
{
    public class PlaneAnnotation
    {
        public PlaneDefinition Plane { get { return plane; } } private PlaneDefinition plane;
        public double NormalForce { get { return _NormalForce; } set { _NormalForce = value; } } private double _NormalForce;
        public double ShearForceY { get { return _ShearForceY; } set { _ShearForceY = value; } } private double _ShearForceY;
        public double ShearForceZ { get { return _ShearForceZ; } set { _ShearForceZ = value; } } private double _ShearForceZ;
        public double MomentX { get { return _MomentX; } set { _MomentX = value; } } private double _MomentX;
        public double MomentY { get { return _MomentY; } set { _MomentY = value; } } private double _MomentY;
        public double MomentZ { get { return _MomentZ; } set { _MomentZ = value; } } private double _MomentZ;
        public double LegendX { get { return _LegendX; } set { _LegendX = value; } } private double _LegendX;
        public double LegendY { get { return _LegendY; } set { _LegendY = value; } } private double _LegendY;
        public Boolean NeedToRestoreLegendPosition { get { return _NeedToRestoreLegendPosition; } set { _NeedToRestoreLegendPosition = value; } } private Boolean _NeedToRestoreLegendPosition;
        public Boolean IsEnabled { get { return _IsEnabled; } set { _IsEnabled = value; } } private Boolean _IsEnabled;
        public Boolean IsShown { get { return _IsShown; } set { _IsShown = value; } } private Boolean _IsShown;


        /// <summary>
        /// Takes the plane from the argument rather than from the source annotation, so a copy can
        /// be attached to a plane object owned by a different generator; every other field is
        /// copied as is.
        /// </summary>
        public PlaneAnnotation(PlaneAnnotation annotation, PlaneDefinition plane) {
            this.plane = plane;
            this._NormalForce = annotation._NormalForce;
            this._ShearForceY = annotation._ShearForceY;
            this._ShearForceZ = annotation._ShearForceZ;
            this._MomentX = annotation._MomentX;
            this._MomentY = annotation._MomentY;
            this._MomentZ = annotation._MomentZ;
            this._LegendX = annotation._LegendX;
            this._LegendY = annotation._LegendY;
            this._IsEnabled = annotation._IsEnabled;
            this._IsShown = annotation._IsShown;
            this._NeedToRestoreLegendPosition = annotation._NeedToRestoreLegendPosition;
        }

        public PlaneAnnotation(PlaneDefinition plane) {
            this.plane = plane;
            this._NormalForce = 0.0;
            this._ShearForceY = 0.0;
            this._ShearForceZ = 0.0;
            this._MomentX = 0.0;
            this._MomentY = 0.0;
            this._MomentZ = 0.0;
            this._LegendX = 0.0;
            this._LegendY = 0.0;
            this._IsEnabled = false;
            this._IsShown = false;
            // The only flag that starts out true.
            this._NeedToRestoreLegendPosition = true;
        }

        /// <summary>
        /// None and any value without a case of its own reach the default label, which shares the
        /// None branch and returns 0.0 instead of throwing; for example an out-of-range integer
        /// cast to the enum yields 0.0.
        /// </summary>
        public double GetValue(IntegratedQuantitiesOnCutPlane quantity) {
            switch (quantity) {
                default:
                case IntegratedQuantitiesOnCutPlane.None: return 0.0;
                case IntegratedQuantitiesOnCutPlane.NormalForce: return _NormalForce;
                case IntegratedQuantitiesOnCutPlane.ShearForceY: return _ShearForceY;
                case IntegratedQuantitiesOnCutPlane.ShearForceZ: return _ShearForceZ;
                case IntegratedQuantitiesOnCutPlane.MomentX: return _MomentX;
                case IntegratedQuantitiesOnCutPlane.MomentY: return _MomentY;
                case IntegratedQuantitiesOnCutPlane.MomentZ: return _MomentZ;
            }
        }
    }
}
