namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// The light distribution curve over the gamma angle in cartesian coordinates.
    /// </summary>
    public interface ICartesianLdcChart : IPhotometryChart
    {
    }
}
