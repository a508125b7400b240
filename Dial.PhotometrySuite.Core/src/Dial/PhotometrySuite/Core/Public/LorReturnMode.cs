/*
 * Two modes for returning a light output ratio; each further name is an alias of one of them.
 */
namespace Dial.PhotometrySuite.Core.Public;

public enum LorReturnMode
{
    /// <summary>
    /// No value is given, so it takes 0 and is the enum's default.
    /// </summary>
    OneIfAbsolute,
    CalculatedResult,

    // Names the callers use for the two modes above.
    WrappedResultWithAbsoluteDataLorOverride = OneIfAbsolute,
    CIE70_2004 = OneIfAbsolute,
    Perfect100 = OneIfAbsolute,
    RETURNS_ALMOST_NEVER_ZERO = OneIfAbsolute,
    ReturnNof0 = OneIfAbsolute,
    LorWildCard = OneIfAbsolute,
    PhotometrySum = CalculatedResult,
    ReturnUnchangedIfAbove100Percent = CalculatedResult
}
