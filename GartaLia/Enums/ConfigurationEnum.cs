/*
 * Three marker kinds whose Description attributes each hold two comma-separated names.
 */
using System.ComponentModel;

namespace GartaLia.Enums
{
    public enum ConfigurationEnum
    {
        [Description("znacka1,mark1")]
        MARK_OPEN,
        [Description("znacka1A,mark1A")]
        MARK_APPEND,
        [Description("znacka2,mark2")]
        MARK_CLOSE
    }
}
