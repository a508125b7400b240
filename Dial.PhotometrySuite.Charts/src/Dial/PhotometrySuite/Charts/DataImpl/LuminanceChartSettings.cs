using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// Luminance diagram on 600 x 600 px for gamma 65°, 75° and 85° over all C planes, scaled to the
/// largest luminance.
/// </summary>
public class LuminanceChartSettings : Settings, ILuminanceChartSettings
{
    public LuminanceChartSettings() : base(600, 600)
    {
    }

    public LuminanceChartSettings(ILuminanceChartSettings other) : base(other)
    {
        HintTextForIndirectOnly = other.HintTextForIndirectOnly;
        ShowValueUnit = other.ShowValueUnit;
        ShowAngles = other.ShowAngles;
        ShowLuminance = other.ShowLuminance;
        ShowPlanesLegend = other.ShowPlanesLegend;
        CustomLuminance = other.CustomLuminance;
        PlaneConfiguration = Copy(other.PlaneConfiguration);
    }

    public string HintTextForIndirectOnly { get; set; } = "Indirect light distribution only";
    public bool ShowValueUnit { get; set; } = true;
    public bool ShowAngles { get; set; } = true;
    public bool ShowLuminance { get; set; } = true;
    public bool ShowPlanesLegend { get; set; } = true;
    public int CustomLuminance { get; set; }

    /// <summary>
    /// The planes here are gamma angles: 65°, 75° and 85°, the angles of the luminance limits.
    /// </summary>
    public List<PathSettings> PlaneConfiguration { get; set; } = new List<PathSettings>
    {
        new PathSettings(65, 2, DialColors.Red, DialColors.Transparent),
        new PathSettings(75, 2, DialColors.Blue, DialColors.Transparent, new DashStyle(8, 4), LineType.Dashed),
        new PathSettings(85, 2, DialColors.Orange, DialColors.Transparent)
    };
}
