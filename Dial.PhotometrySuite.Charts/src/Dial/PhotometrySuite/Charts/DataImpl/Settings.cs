using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Gfx.Interface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// The settings every chart shares, with defaults under which a chart draws: a thin black frame on
/// white, a grey coordinate system, 10/8/12 pt text and the five layers in drawing order.
/// </summary>
public abstract class Settings : ISettings
{
    protected Settings(int width, int height)
    {
        Dimensions = new CanvasSize(width, height);
    }

    /// <summary>
    /// Copies every shared setting of other; the layer order becomes a list of its own.
    /// </summary>
    protected Settings(ISettings other)
    {
        DrawFrame = other.DrawFrame;
        FrameWidth = other.FrameWidth;
        FrameColor = other.FrameColor;
        FrameFillColor = other.FrameFillColor;
        CoordSysWidth = other.CoordSysWidth;
        CoordSysColor = other.CoordSysColor;
        FontName = other.FontName;
        FontColor = other.FontColor;
        FontSizeNormalInPt = other.FontSizeNormalInPt;
        FontSizeSmallInPt = other.FontSizeSmallInPt;
        FontSizeHugeInPt = other.FontSizeHugeInPt;
        Unit = other.Unit;
        ShowLegend = other.ShowLegend;
        IgnoreFrameDistance = other.IgnoreFrameDistance;
        Layerorder = other.Layerorder == null ? null : new List<LayerType>(other.Layerorder);
        Dimensions = other.Dimensions;
        DoAutoscaleFontSizeAndLineThickness = other.DoAutoscaleFontSizeAndLineThickness;
        ScaleFactor = other.ScaleFactor;
    }

    public bool DrawFrame { get; set; } = true;
    public double FrameWidth { get; set; } = 1;
    public DialColorWrapper FrameColor { get; set; } = DialColors.Black;
    public DialColorWrapper FrameFillColor { get; set; } = DialColors.White;
    public double CoordSysWidth { get; set; } = 1;
    public DialColorWrapper CoordSysColor { get; set; } = DialColors.Gray;
    public string FontName { get; set; } = "Arial";
    public DialColorWrapper FontColor { get; set; } = DialColors.Black;
    public double FontSizeNormalInPt { get; set; } = 10;
    public double FontSizeSmallInPt { get; set; } = 8;
    public double FontSizeHugeInPt { get; set; } = 12;
    public RenderingUnit Unit { get; set; } = RenderingUnit.Pixels;
    public bool ShowLegend { get; set; } = true;
    public bool IgnoreFrameDistance { get; set; }

    public IList<LayerType> Layerorder { get; set; } = new List<LayerType>
    {
        LayerType.CoordSys, LayerType.CoordSysLabels, LayerType.Data, LayerType.Legend, LayerType.Frame
    };

    public virtual CanvasSize Dimensions { get; set; }
    public bool DoAutoscaleFontSizeAndLineThickness { get; set; }
    public double ScaleFactor { get; set; } = 1;

    /// <summary>
    /// The copy of a plane list, so a chart that trims its planes leaves the source alone.
    /// </summary>
    protected static List<PathSettings> Copy(List<PathSettings> planes) => planes == null ? null : new List<PathSettings>(planes);

    protected static TextStyle Copy(TextStyle style) => style == null ? null : new TextStyle(style);
}
