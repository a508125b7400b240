namespace Dial.PhotometrySuite.Core.DataInterface;

/// <summary>
/// The drawing layer tells only plain and bold apart, so the callers' names for a light or small
/// weight stand for the plain one.
/// </summary>
public enum FontWeight
{
    Normal = 0,
    Bold = 1,

    // Names the callers use for the values above.
    Regular = Normal,
    LIGHT = Normal,
    Small = Normal
}
