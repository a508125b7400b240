/*
 * Glare rating settings for a grid of observers, with point counts per axis, per-axis adjust flags
 * and a rotation.
 */
using System.Collections.Generic;

namespace Dial.PhotometrySuite.Charts.DataInterface.GlareRatingChart;

public interface IGlareRatingGridChartSettings : IGlareRatingChartSettings
{
    IList<IGlareRatingObserverData> Observers { get; }

    bool AdjustOnX { get; set; }

    bool AdjustOnY { get; set; }

    int PointCountX { get; set; }

    int PointCountY { get; set; }

    double Rotation { get; set; }

    /// <summary>
    /// The distances between points have no setter, unlike the point counts, so callers cannot set
    /// them through this interface.
    /// </summary>
    int PointDistanceX { get; }

    int PointDistanceY { get; }

}
