/*
 * Settings for the isolux chart: area lengths and point counts, the light center height, the
 * luminaire position and body shape and size, illuminance thresholds, planes, scale sizes, and IES
 * and rotation flags.
 */
using System.Collections.Generic;

namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface IIsoluxChartSettings : ISettings
{
    double XLength { get; set; }
    double YLength { get; set; }
    int XCount { get; set; }
    double LightCenterHeight { get; set; }
    int YCount { get; set; }
    /// <summary>
    /// Both position and shape have a None alias for Undefined, the names the isolux chart uses.
    /// </summary>
    LumPosition LumPosition { get; set; }
    BodyShape BodyShape { get; set; }
    double XLengthBody { get; set; }
    double YLengthBody { get; set; }
    /// <summary>
    /// The illuminance values at which lines are drawn, as a list of numbers.
    /// </summary>
    List<double> IlluminanceThresholdValues { get; set; }
    List<PathSettings> PlaneConfiguration { get; set; }
    int LeftScaleWidth { get; set; }
    int TopScaleHeight { get; set; }
    bool IsPhotometryFileIes { get; set; }
    bool ShouldBeRotated { get; set; }
    /// <summary>
    /// Read-only, so this flag cannot be set through this interface.
    /// </summary>
    bool DefaultValuesAleradyCalculated { get; }
}
