/*
 * Holds the inputs of the emergency spacing table: the calculation parameters, the mounting
 * heights, three text styles, the table line and the header texts. The default constructor takes
 * everything from the property initialisers. The copy constructor takes each value from the
 * interface after the base has copied the cell sizes.
 */
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// Spacing table of an escape-route luminaire on 800 x 600 px: a 2 m route, 1 lx on the centre
/// line, 0.5 lx on the half width, diversity 40:1, maintenance factor 0.8 and mounting heights 2.5,
/// 3, 4 and 6 m. Empty header texts are filled from Defaults when the table is drawn.
/// </summary>
public class EmergencySpacingTableSettings : DataTableSettings, IEmergencySpacingTableSettings
{
    public EmergencySpacingTableSettings() : base(800, 600)
    {
    }

    /// <summary>
    /// The text styles go through Settings.Copy. SpacingTableInputParams is assigned as it stands.
    /// </summary>
    public EmergencySpacingTableSettings(IEmergencySpacingTableSettings other) : base(other)
    {
        SpacingTableInputParams = other.SpacingTableInputParams;
        // A null list stays null. Otherwise the copy gets its own list, so editing its heights
        // leaves the source unchanged.
        LuminaireMountingHeights = other.LuminaireMountingHeights == null ? null : new List<double>(other.LuminaireMountingHeights);
        HeaderSubHeader = Copy(other.HeaderSubHeader);
        DrawTable = other.DrawTable;
        TextStyleTabelle = Copy(other.TextStyleTabelle);
        CollumHeaderTable = Copy(other.CollumHeaderTable);
        TableWidth = other.TableWidth;
        TableColor = other.TableColor;
        MaintenanceFactor = other.MaintenanceFactor;
        TextForHeader = other.TextForHeader;
        TextForMaintenanceFactor = other.TextForMaintenanceFactor;
        TextForEscapeRoutesCenter = other.TextForEscapeRoutesCenter;
        HeaderMountingHeight = other.HeaderMountingHeight;
        IsEscapeRoute = other.IsEscapeRoute;
    }

    /// <summary>
    /// Every instance gets its own parameter object from this initialiser.
    /// </summary>
    public SpacingTableInputParams SpacingTableInputParams { get; set; } = new()
    {
        EMinCenterLine = 1.0, EMinHalfWidth = 0.5, MaxDiversity = 40, EscapeRouteWidth = 2.0
    };

    /// <summary>
    /// Every instance gets its own list, so adding or removing a height affects only this settings
    /// object.
    /// </summary>
    public List<double> LuminaireMountingHeights { get; set; } = new() { 2.5, 3.0, 4.0, 6.0 };

    public TextStyle HeaderSubHeader { get; set; } = new()
    {
        FontSize = 12, FontWeight = FontWeight.Bold, TextAlignment = TextAlignment.Left, BoxOrigin = BoxOrigin.LeftTop
    };

    public bool DrawTable { get; set; } = true;

    public TextStyle TextStyleTabelle { get; set; } = new()
    {
        FontSize = 11, TextAlignment = TextAlignment.Left, BoxOrigin = BoxOrigin.LeftTop
    };

    public TextStyle CollumHeaderTable { get; set; } = new()
    {
        FontSize = 11, FontWeight = FontWeight.Bold, TextAlignment = TextAlignment.Left, BoxOrigin = BoxOrigin.LeftTop
    };

    public double TableWidth { get; set; } = 1;
    public DialColorWrapper TableColor { get; set; } = DialColors.Black;
    public double MaintenanceFactor { get; set; } = 0.8;
    /// <summary>
    /// The copy constructor carries empty texts over unchanged, so a copy falls back to Defaults in
    /// the same way as its source.
    /// </summary>
    public string TextForHeader { get; set; } = string.Empty;
    public string TextForMaintenanceFactor { get; set; } = string.Empty;
    public string TextForEscapeRoutesCenter { get; set; } = string.Empty;
    public string HeaderMountingHeight { get; set; } = string.Empty;
    public bool IsEscapeRoute { get; set; } = true;
}
