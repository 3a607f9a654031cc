/*
 * Orders PlaneDefinition instances by ascending ID, and equal IDs compare as 0.
 */
using System.Collections.Generic;


namespace AtenaStudio_CoreInterface
{
    public class PlaneDefinitionComparer : IComparer<PlaneDefinition>
    {
        public virtual int Compare(PlaneDefinition firstPlane, PlaneDefinition secondPlane)
        {
            int firstID, secondID;


            firstID = firstPlane.ID;
            secondID = secondPlane.ID;

            // Explicit comparisons, rather than subtracting the IDs, keep the result correct for
            // IDs of opposite sign near the int limits.
            if (firstID < secondID)
            {
                return -1;
            }
            else if (firstID > secondID)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }
}
