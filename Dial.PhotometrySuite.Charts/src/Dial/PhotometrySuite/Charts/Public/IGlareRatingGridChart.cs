namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// The glare ratings of a grid of observers.
    /// </summary>
    public interface IGlareRatingGridChart : IChart
    {
    }
}
