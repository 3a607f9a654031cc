/*
 * Orders plane definitions by ascending ID alone, returning -1, 0 or 1, so two planes with equal
 * IDs compare as equal whatever their geometry.
 */
using System.Collections.Generic;


namespace AtenaStudio_CoreInterface
{
    public class PlaneDefinitionComparer : IComparer<PlaneDefinition>
    {
        public virtual int Compare(PlaneDefinition firstPlane, PlaneDefinition secondPlane) {
            int first = firstPlane.ID;
            int second = secondPlane.ID;
            if (first < second)
                return -1;
            return first > second ? 1 : 0;
        }
    }
}
