namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// The CIE 1931 xy chromaticity diagram with the given coordinates.
    /// </summary>
    public interface ICieXyzChart : IPhotometryChart
    {
    }
}
