/*
 * Option enums named for SWF object settings, all internal. Each reserves -1 as NotSet, apart from
 * the explicit choices numbered from 0, so code reading them can tell an untouched option from a
 * chosen one.
 */
using System.Web.UI.WebControls;
using System.Web.UI;

namespace GardaLix.SwiffChartGenerator
{
    internal enum SwfObjectAllowScriptAccess
    {
        NotSet = -1,
        Always = 0,
        Never = 1,
        SameDomain = 2
    }

    internal enum SwfObjectBool
    {
        NotSet = -1,
        False = 0,
        True = 1
    }

    internal enum SwfObjectQuality
    {
        NotSet = -1,
        Low = 0,
        Medium = 1,
        High = 2,
        AutoLow= 3,
        AutoHigh= 4,
        Best= 5
    }

    internal enum SwfObjectScale
    {
        NotSet = -1,
        NoScale= 0
    }

    internal enum SwfObjectWMode
    {
        NotSet = -1,
        Window = 0,
        Opaque= 1,
	    Transparent = 2
    }
}
