/*
 * Stores plot settings: a resolution that defaults to 10, a Min–Max range, and an Auto flag that
 * defaults to true.
 */
using System;

namespace GartaLia.CommonModels
{

    [Serializable()]
    public class PlotPreferences
    {
        #region PROPERTIES

        public int Resolution { get; set; } = 10;

        public double Min { get; set; }

        public double Max { get; set; }

        public bool Auto { get; set; } = true;

        #endregion


        #region CONSTRUCTORS

        public PlotPreferences()
        {
                
        }
        /// <summary>
        /// Copies all four settings from the source, which must not be null.
        /// </summary>
        public PlotPreferences(PlotPreferences plotPreferences)
        {
            this.Min = plotPreferences.Min;
            this.Max = plotPreferences.Max;
            this.Resolution = plotPreferences.Resolution;
            this.Auto = plotPreferences.Auto;
        }

        #endregion
    }
}
