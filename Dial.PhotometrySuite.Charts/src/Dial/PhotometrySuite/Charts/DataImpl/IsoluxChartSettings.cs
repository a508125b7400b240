using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// Isolux chart on 700 x 700 px. Grid, height, body and thresholds are left unset (zero, empty),
/// so the chart derives them from the photometry when it is made.
/// </summary>
public class IsoluxChartSettings : Settings, IIsoluxChartSettings
{
    public IsoluxChartSettings() : base(700, 700)
    {
    }

    /// <summary>
    /// Takes from the photometry what the chart cannot learn otherwise: whether it came from an
    /// IES file, whose planes are labelled H instead of C.
    /// </summary>
    public IsoluxChartSettings(IPhotometryData data) : this()
    {
        IsPhotometryFileIes = string.Equals(Path.GetExtension(data.Filename ?? string.Empty), ".ies", StringComparison.OrdinalIgnoreCase);
    }

    public double XLength { get; set; }
    public double YLength { get; set; }
    public int XCount { get; set; }
    public double LightCenterHeight { get; set; }
    public int YCount { get; set; }
    public LumPosition LumPosition { get; set; } = LumPosition.Undefined;
    public BodyShape BodyShape { get; set; } = BodyShape.Undefined;
    public double XLengthBody { get; set; }
    public double YLengthBody { get; set; }
    public List<double> IlluminanceThresholdValues { get; set; } = new();
    public List<PathSettings> PlaneConfiguration { get; set; } = new();
    public int LeftScaleWidth { get; set; } = 60;
    public int TopScaleHeight { get; set; } = 30;
    public bool IsPhotometryFileIes { get; set; }
    public bool ShouldBeRotated { get; set; }
    public bool DefaultValuesAleradyCalculated => false;
}
