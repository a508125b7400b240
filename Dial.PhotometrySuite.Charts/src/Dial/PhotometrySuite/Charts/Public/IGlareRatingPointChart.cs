namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// The glare ratings of one observer over the viewing directions.
    /// </summary>
    public interface IGlareRatingPointChart : IChart
    {
    }
}
