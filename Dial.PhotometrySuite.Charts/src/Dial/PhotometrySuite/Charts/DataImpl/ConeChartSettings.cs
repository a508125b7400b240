/*
 * Settings of the cone diagram: the default constructor passes only the pixel size to the base,
 * the property initializers give every other default, and the copy constructor lets the base copy
 * its part before taking each own property from the source.
 */
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// Cone diagram on 800 x 600 px: planes C0 and C90, five steps down to 5 m, diameters, heights and
/// illuminances in their own column on the right.
/// </summary>
public class ConeChartSettings : Settings, IConeChartSettings
{
    public ConeChartSettings() : base(800, 600)
    {
    }

    /// <summary>
    /// All twenty own properties are taken from other; PlaneConfiguration, the one list, goes
    /// through Copy rather than a plain assignment.
    /// </summary>
    public ConeChartSettings(IConeChartSettings other) : base(other)
    {
        UserDefinedHeader = other.UserDefinedHeader;
        UseArticleNumberInHeader = other.UseArticleNumberInHeader;
        FontSizeProductDescriptionInPt = other.FontSizeProductDescriptionInPt;
        OtherFlux = other.OtherFlux;
        StepCount = other.StepCount;
        Height = other.Height;
        ShowPlaneLegend = other.ShowPlaneLegend;
        TextForBeamAngle = other.TextForBeamAngle;
        TextForHeightDistance = other.TextForHeightDistance;
        TextForConeDiameter = other.TextForConeDiameter;
        TextForIlluminance = other.TextForIlluminance;
        ShowDiameterValues = other.ShowDiameterValues;
        ShowHeightValues = other.ShowHeightValues;
        ShowDiameterValuesInBold = other.ShowDiameterValuesInBold;
        ShowIlluminanceValuesInBold = other.ShowIlluminanceValuesInBold;
        PlaneConfiguration = Copy(other.PlaneConfiguration);
        StepSize = other.StepSize;
        IlluminanceAlignment = other.IlluminanceAlignment;
        ColumnDescriptionAlignment = other.ColumnDescriptionAlignment;
        UnitSystem = other.UnitSystem;
    }

    public string UserDefinedHeader { get; set; } = string.Empty;
    public bool UseArticleNumberInHeader { get; set; }
    public double FontSizeProductDescriptionInPt { get; set; } = 12;
    public double OtherFlux { get; set; }
    public int StepCount { get; set; } = 5;
    public double Height { get; set; } = 5;
    public bool ShowPlaneLegend { get; set; } = true;
    public string TextForBeamAngle { get; set; } = "beam angle";
    /// <summary>
    /// These four labels are literal strings naming metres and lux; they fit the SI default of
    /// UnitSystem, but nothing here changes them when UnitSystem is set otherwise.
    /// </summary>
    public string TextForHeightDistance { get; set; } = "h [m]";
    public string TextForConeDiameter { get; set; } = "d [m]";
    public string TextForIlluminance { get; set; } = "E [lx]";
    public bool ShowDiameterValues { get; set; } = true;
    public bool ShowHeightValues { get; set; } = true;
    public bool ShowDiameterValuesInBold { get; set; }
    public bool ShowIlluminanceValuesInBold { get; set; }

    /// <summary>
    /// The 0 and 90 match the planes C0 and C90 of the summary; only the C90 entry gets a DashStyle
    /// and LineType.Dashed, so of the two defaults only it is drawn dashed.
    /// </summary>
    public List<PathSettings> PlaneConfiguration { get; set; } = new List<PathSettings>
    {
        new PathSettings(0, 2, DialColors.Red, DialColors.Transparent),
        new PathSettings(90, 2, DialColors.Blue, DialColors.Transparent, new DashStyle(8, 4), LineType.Dashed)
    };

    public ConeStepSize StepSize { get; set; } = ConeStepSize.Automatic;
    public ConeIlluminanceAlignment IlluminanceAlignment { get; set; } = ConeIlluminanceAlignment.RightInOwnColumn;
    public ConeColumnDescriptionAlignment ColumnDescriptionAlignment { get; set; } = ConeColumnDescriptionAlignment.BottomLeft;
    public SystemOfUnits UnitSystem { get; set; } = SystemOfUnits.SI;
}
