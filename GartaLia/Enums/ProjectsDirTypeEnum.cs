/*
 * Two path modes numbered from 1, so a default zero names neither.
 */
namespace GartaLia.Enums
{
    public enum ProjectsDirTypeEnum
    {
        PathRelative = 1,
        PathAbsolute = 2
    }
}
