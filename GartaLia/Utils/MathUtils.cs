/*
 * Declares a public class with no fields, properties or methods.
 */
namespace GartaLia.Utils
{
    public class MathUtils
    {
    }
}
