/*
 * Lists three program variants; each Description holds comma-separated names, one ending in each
 * PlatformEnum member.
 */
using System.ComponentModel;

namespace GartaLia.Enums
{
    public enum AtenaTypeEnum
    {
        [Description("AtenaConsole Win32,AtenaConsole x64")]
        AtenaConsole,
        [Description("AtenaWin Win32,AtenaWin x64")]
        AtenaWin,
        [Description("AtenaStudio Win32,AtenaStudio x64")]
        AtenaStudio
    }
}
