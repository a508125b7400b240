/*
 * Settings that glare rating charts share on top of the common chart settings. Only the target
 * size and the two rotations can be set through this interface. Canvas geometry, highlight and
 * min/max flags, colours, line widths and the viewport are read-only here. The settings are
 * written to and read from XML elements.
 */
using System.Xml.Linq;
using Dial.PhotometrySuite.Core.DataInterface;
using SkiaSharp;

namespace Dial.PhotometrySuite.Charts.DataInterface.GlareRatingChart;

public interface IGlareRatingChartSettings : ISettings
{
    int TargetSize { get; set; }

    /// <summary>
    /// The reference coordinate system's rotation about Z, kept apart from the building's rotation
    /// below.
    /// </summary>
    double RefCoordSysZRotation { get; set; }

    double BuildingRotation { get; set; }

    int Width { get; }
    int Height { get; }
    int Radius { get; }
    int ZeroPointOffset { get; }

    bool HighlightAngle { get; }
    bool HighlightGlobalMax { get; }
    bool ShowMin { get; }
    bool ShowMax { get; }

    int Scale { get; }
    /// <summary>
    /// Read-only ratio between size and line width, next to the explicit line widths below.
    /// </summary>
    double SizeToLineWidthRatio { get; }

    DialColorWrapper LineColor { get; }
    DialColorWrapper MaxValueColor { get; }
    DialColorWrapper MinValueColor { get; }
    DialColorWrapper HighlightAngleColor { get; }
    DialColorWrapper LimitCircleColor { get; }
    DialColorWrapper CriticalColor { get; }
    double LineWidth { get; }
    double CircleLineWidth { get; }
    double CriticalLineWidth { get; }
    double LineWidthMax { get; }
    double CriticalLineLength { get; }

    /// <summary>
    /// Returns the drawing area as an integer SkiaSharp rectangle.
    /// </summary>
    SKRectI GetViewport();

    /// <summary>
    /// Paired with FromXml to store these settings as an XML element and load them back.
    /// </summary>
    XElement ToXml();

    void FromXml(XElement elem);
}
