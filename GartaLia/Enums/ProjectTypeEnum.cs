/*
 * Four project kinds, each tied by its Description to a name starting with CCStructures.
 */
using System.ComponentModel;

namespace GartaLia.Enums
{
    public enum ProjectTypeEnum
    {
        [Description("CCStructures")]
        Statics,
        [Description("CCStructuresDynamic")]
        Dynamics,
        [Description("CCStructuresTransport")]
        Transport,
        [Description("CCStructuresCreep")]
        Creep
    }
}
