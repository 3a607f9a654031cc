/*
 * Two randomization kinds, Variable as 0 and Field as 1.
 */
namespace GartaLia.Enums
{
    public enum RandomizationTypeEnum
    {
        Variable,
        Field
    }
}
