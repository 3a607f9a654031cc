/*
 * Five histogram kinds, implicitly numbered 0 to 4 in declaration order.
 */
namespace GartaLia.Enums
{
    public enum HistogramTypeEnum
    {
        AbsMax,
        Max,
        Min,
        Step,
        Time
    }
}
