namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// The CIE 1960 UCS (u, v) diagram with the given coordinates.
    /// </summary>
    public interface ICieUcs1960Chart : IPhotometryChart
    {
    }
}
