/*
 * Pairs one integrated cut-plane quantity with an on/off flag and a red, green, blue colour
 * triple. The copy constructor duplicates all five values so an owner can clone its list without
 * sharing instances, and the value constructor always starts the entry enabled.
 */
using System;


namespace AtenaStudio_CoreInterface
{
    public class IntegratedQuantityOnCutPlane
    {
        public IntegratedQuantitiesOnCutPlane Quantity { get { return quantity; } } private IntegratedQuantitiesOnCutPlane quantity;
        public Boolean IsEnabled { get { return _IsEnabled; } set { _IsEnabled = value; } } private Boolean _IsEnabled;
        public double Red { get { return _Red; } set { _Red = value; } } private double _Red;
        public double Green { get { return _Green; } set { _Green = value; } } private double _Green;
        public double Blue { get { return _Blue; } set { _Blue = value; } } private double _Blue;

        /// <summary>
        /// Copies field by field, so the source must not be null or the first member access throws.
        /// </summary>
        public IntegratedQuantityOnCutPlane(IntegratedQuantityOnCutPlane quantity) {
            this.quantity = quantity.quantity;
            this._IsEnabled = quantity._IsEnabled;
            this._Red = quantity._Red;
            this._Green = quantity._Green;
            this._Blue = quantity._Blue;
        }

        public IntegratedQuantityOnCutPlane(IntegratedQuantitiesOnCutPlane quantity,
            double red,
            double green,
            double blue) {
            this.quantity = quantity;
            this._IsEnabled = true;
            this._Red = red;
            this._Green = green;
            this._Blue = blue;
        }
    }
}
