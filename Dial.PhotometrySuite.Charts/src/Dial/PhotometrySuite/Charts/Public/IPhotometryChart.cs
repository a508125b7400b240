namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// A chart drawn from one photometry data set.
    /// </summary>
    public interface IPhotometryChart : IChart
    {
    }
}
