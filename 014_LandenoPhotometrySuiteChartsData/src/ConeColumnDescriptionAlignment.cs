namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum ConeColumnDescriptionAlignment
{
    /// <summary>
    /// InsideLegend is the first member and therefore the default value.
    /// </summary>
    InsideLegend,
    InsideChart
}
