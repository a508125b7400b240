namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// The light distribution curve in polar coordinates.
    /// </summary>
    public interface IPolarLdcChart : IPhotometryChart
    {
    }
}
