/*
 * Exposes one observer's glare rating values, the directions that go with them, and an index
 * marking the largest value.
 */
using System.Collections.Generic;

namespace Dial.PhotometrySuite.Charts.DataInterface.GlareRatingChart;

public interface IGlareRatingCalcResult
{
    public IEnumerable<double> GlareRatingValues { get; }
    public IEnumerable<double> Directions        { get; }
    public int                 MaxValueIndex     { get; }
}
