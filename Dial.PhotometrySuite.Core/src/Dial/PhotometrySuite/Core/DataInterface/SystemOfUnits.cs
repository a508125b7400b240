namespace Dial.PhotometrySuite.Core.DataInterface;

/// <summary>
/// Units in which a chart labels lengths: metres (SI) or feet (Imperial).
/// </summary>
public enum SystemOfUnits
{
    SI = 0,
    Imperial = 1
}
