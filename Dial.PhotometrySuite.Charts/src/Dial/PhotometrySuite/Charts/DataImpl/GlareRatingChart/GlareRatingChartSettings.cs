using System.Globalization;
using System.Xml.Linq;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.DataInterface.GlareRatingChart;
using Dial.PhotometrySuite.Core.DataInterface;
using SkiaSharp;

namespace Dial.PhotometrySuite.Charts.DataImpl.GlareRatingChart;

/// <summary>
/// What both glare rating charts share. The chart is laid out in chart units: a glare rating of v
/// is drawn as a ray of (v - ZeroPointOffset) * Scale units, so the observer circle (Radius) holds
/// ratings up to 55 and the class circles 13 to 28 sit inside it. The chart units are mapped onto
/// TargetSize pixels along the longer side; line widths follow TargetSize.
/// </summary>
public abstract class GlareRatingChartSettings : Settings, IGlareRatingChartSettings
{
    private const int LargestDrawnRating = 55;

    protected GlareRatingChartSettings(int targetSize, double refCoordSysZRotation, double buildingRotation) : base(0, 0)
    {
        TargetSize = targetSize;
        RefCoordSysZRotation = refCoordSysZRotation;
        BuildingRotation = buildingRotation;
        DrawFrame = false;
    }

    public int TargetSize { get; set; }
    public double RefCoordSysZRotation { get; set; }
    public double BuildingRotation { get; set; }

    public abstract int Width { get; }
    public abstract int Height { get; }

    public int Radius => (LargestDrawnRating - ZeroPointOffset) * Scale;
    public int ZeroPointOffset => 10;

    public bool HighlightAngle => true;
    public bool HighlightGlobalMax => true;
    public bool ShowMin => false;
    public bool ShowMax => true;

    public int Scale => 10;
    public double SizeToLineWidthRatio => 400;

    public DialColorWrapper LineColor => DialColors.Black;
    public DialColorWrapper MaxValueColor => DialColors.Gray;
    public DialColorWrapper MinValueColor => DialColors.Blue;
    public DialColorWrapper HighlightAngleColor => new(255, 255, 200);
    public DialColorWrapper LimitCircleColor => DialColors.LightGray;
    public DialColorWrapper CriticalColor => DialColors.Red;
    public double LineWidth => Math.Max(1, TargetSize / SizeToLineWidthRatio);
    public double CircleLineWidth => LineWidth;
    public double CriticalLineWidth => 2 * LineWidth;
    public double LineWidthMax => 3 * LineWidth;
    public double CriticalLineLength => 5 * Scale;

    /// <summary>
    /// The room around an observer circle for the angle labels.
    /// </summary>
    protected int LabelMargin => Radius / 4;

    /// <summary>
    /// The picture's pixel size: TargetSize along the longer side of the viewport, the other side
    /// in proportion (as the chart maps it). Setting it sets TargetSize to the longer side.
    /// </summary>
    public override CanvasSize Dimensions
    {
        get
        {
            var width = Width <= 0 || Height <= 0 ? TargetSize : Width >= Height ? TargetSize : (int)((double)Width / Height * TargetSize);
            var height = Width <= 0 || Height <= 0 ? TargetSize : Height >= Width ? TargetSize : (int)((double)Height / Width * TargetSize);
            return new CanvasSize(width, height);
        }
        set => TargetSize = Math.Max(value.Width, value.Height);
    }

    public SKRectI GetViewport() => new(0, 0, Width, Height);

    public virtual XElement ToXml() => new(GetType().Name,
        new XAttribute(nameof(TargetSize), TargetSize),
        new XAttribute(nameof(RefCoordSysZRotation), RefCoordSysZRotation.ToString("R", CultureInfo.InvariantCulture)),
        new XAttribute(nameof(BuildingRotation), BuildingRotation.ToString("R", CultureInfo.InvariantCulture)));

    public virtual void FromXml(XElement elem)
    {
        TargetSize = (int)elem.Attribute(nameof(TargetSize));
        RefCoordSysZRotation = (double)elem.Attribute(nameof(RefCoordSysZRotation));
        BuildingRotation = (double)elem.Attribute(nameof(BuildingRotation));
    }
}
