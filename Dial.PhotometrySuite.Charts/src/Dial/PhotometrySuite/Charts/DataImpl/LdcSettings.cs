/*
 * Base of both light distribution curve settings. Holds the header options, the legend and label
 * switches, the scale and flux overrides, and the plane list. Derived classes pass their canvas
 * size to the first constructor. The copy constructor copies every property from the interface and
 * passes the plane list through Settings.Copy.
 */
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// What the polar and the cartesian light distribution curve share: planes C0/C180 (red, solid)
/// and C90/C270 (blue, dashed), the intensities, angles and the legend with unit, efficiency and
/// planes; the type of curve follows the photometry.
/// </summary>
public abstract class LdcSettings : Settings, ILdcSettings
{
    protected LdcSettings(int width, int height) : base(width, height)
    {
    }

    protected LdcSettings(ILdcSettings other) : base(other)
    {
        UserDefinedHeader = other.UserDefinedHeader;
        UseArticleNumberInHeader = other.UseArticleNumberInHeader;
        FontSizeProductDescriptionInPt = other.FontSizeProductDescriptionInPt;
        OtherFlux = other.OtherFlux;
        LdcType = other.LdcType;
        ShowPlaneIMax = other.ShowPlaneIMax;
        ShowValueUnit = other.ShowValueUnit;
        ShowEfficiency = other.ShowEfficiency;
        ShowEfficacy = other.ShowEfficacy;
        ShowPlanesLegend = other.ShowPlanesLegend;
        ShowAngles = other.ShowAngles;
        ShowIntensities = other.ShowIntensities;
        ShowIntensitiesInBold = other.ShowIntensitiesInBold;
        OtherIMaxForScale = other.OtherIMaxForScale;
        PlaneConfiguration = Copy(other.PlaneConfiguration);
        DoCreateEmptyChartWhenLuminaireFluxIsZero = other.DoCreateEmptyChartWhenLuminaireFluxIsZero;
    }

    public string UserDefinedHeader { get; set; } = string.Empty;
    public bool UseArticleNumberInHeader { get; set; }
    public double FontSizeProductDescriptionInPt { get; set; } = 12;
    public double OtherFlux { get; set; }
    public LdcType LdcType { get; set; } = LdcType.Unspecified;
    public bool ShowPlaneIMax { get; set; }
    public bool ShowValueUnit { get; set; } = true;
    public bool ShowEfficiency { get; set; } = true;
    public bool ShowEfficacy { get; set; }
    public bool ShowPlanesLegend { get; set; } = true;
    public bool ShowAngles { get; set; } = true;
    public bool ShowIntensities { get; set; } = true;
    public bool ShowIntensitiesInBold { get; set; }
    public double OtherIMaxForScale { get; set; }

    /// <summary>
    /// Every instance gets its own list of two entries. The second entry adds a DashStyle(8, 4) and
    /// LineType.Dashed to the colour, which the first entry leaves at the constructor's defaults.
    /// </summary>
    public List<PathSettings> PlaneConfiguration { get; set; } = new List<PathSettings>
    {
        new PathSettings(0, 2, DialColors.Red, DialColors.Transparent),
        new PathSettings(90, 2, DialColors.Blue, DialColors.Transparent, new DashStyle(8, 4), LineType.Dashed)
    };

    /// <summary>
    /// Defaults to false.
    /// </summary>
    public bool DoCreateEmptyChartWhenLuminaireFluxIsZero { get; set; }
}
