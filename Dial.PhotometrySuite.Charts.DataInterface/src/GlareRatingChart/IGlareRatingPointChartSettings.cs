/*
 * Glare rating settings for a single settable observer, drawn around a read-only center point.
 */
using Dial.PhotometrySuite.Gfx.Interface;

namespace Dial.PhotometrySuite.Charts.DataInterface.GlareRatingChart;

public interface IGlareRatingPointChartSettings : IGlareRatingChartSettings
{
    IGlareRatingObserverData Observer { get; set; }

    Point2D Center { get; }
}
