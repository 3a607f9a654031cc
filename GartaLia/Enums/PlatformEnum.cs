/*
 * Two target platforms, matching the name suffixes in AtenaTypeEnum descriptions.
 */
namespace GartaLia.Enums
{
    public enum PlatformEnum
    {
        Win32,
        x64
    }
}
