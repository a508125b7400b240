using Dial.PhotometrySuite.Charts.DataInterface.GlareRatingChart;

namespace Dial.PhotometrySuite.Charts.DataImpl.GlareRatingChart;

/// <summary>
/// The glare ratings of one observer, one per viewing direction (radians), and the index of the
/// largest, all as the calculation handed them over.
/// </summary>
public class GlareRatingCalcResult : IGlareRatingCalcResult
{
    public GlareRatingCalcResult(IEnumerable<double> glareRatingValues, IEnumerable<double> directions, int maxValueIndex)
    {
        GlareRatingValues = glareRatingValues.ToList();
        Directions = directions.ToList();
        MaxValueIndex = maxValueIndex;
    }

    public IEnumerable<double> GlareRatingValues { get; }
    public IEnumerable<double> Directions { get; }
    public int MaxValueIndex { get; }
}
