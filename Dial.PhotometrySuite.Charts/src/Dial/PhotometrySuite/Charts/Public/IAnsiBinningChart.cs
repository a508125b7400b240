namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// The ANSI C78.377 chromaticity quadrangles with the given coordinates.
    /// </summary>
    public interface IAnsiBinningChart : IPhotometryChart
    {
    }
}
